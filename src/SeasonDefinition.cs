/// <summary>
/// A season as read from Resources/GameModes.json: its kind (European championship, league or
/// season) and the numbers (TeamDefinition.no) of the teams that play it.
/// </summary>
[System.Serializable]
public class SeasonDefinition
{
    public string name;
    public bool isEM;
    public bool isLeague;
    public bool isSeason;
    public int[] teams;
}
