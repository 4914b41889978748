/// <summary>
/// One team's line in a season's table.
/// </summary>
[System.Serializable]
public class SeasonTableRow
{
    public int team;
    public int played;
    public int won;
    public int drawn;
    public int lost;
    public int goalsFor;
    public int goalsAgainst;
    public int points;

    public int GoalDifference
    {
        get { return goalsFor - goalsAgainst; }
    }

    /// <summary>
    /// Records one finished match from this team's side: a win adds 3 points, a draw 1, a loss
    /// none. Enter(2, 1), for example, adds 1 to played and won, 2 to goalsFor, 1 to goalsAgainst
    /// and 3 to points.
    /// </summary>
    public void Enter(int goalsSelf, int goalsOther)
    {
        played++;
        goalsFor += goalsSelf;
        goalsAgainst += goalsOther;
        if (goalsSelf > goalsOther)
        {
            won++;
            points += 3;
        }
        else if (goalsSelf == goalsOther)
        {
            drawn++;
            points += 1;
        }
        else
        {
            lost++;
        }
    }
}
