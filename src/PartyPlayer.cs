/// <summary>
/// One of the party's four players: the goals scored and let in during this round and in total.
/// </summary>
[System.Serializable]
public class PartyPlayer
{
    public int index;
    public string playerName;
    public int goalsSelfRound;
    public int goalsSelfTotal;
    public int goalsOtherRound;
    public int goalsOtherTotal;
}
