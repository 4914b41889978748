/// <summary>
/// Ids of the achievements and the leaderboard.
/// </summary>
public static class Defs
{
    /// <summary>
    /// An id given to GameEngineGameCenter.UnlockAchievement is also its storage key after
    /// "Achievement ", so a renamed id counts as not yet unlocked.
    /// </summary>
    public const string achievementFirstGoal = "achievement_first_goal";
    public const string achievement3GoalsInGame = "achievement_3_goals_in_game";
    public const string achievement5GoalsInGame = "achievement_5_goals_in_game";
    public const string achievementPenaltyGoal = "achievement_penalty_goal";
    public const string achievementBallPossession = "achievement_ball_possession";
    public const string achievementFirstWin = "achievement_first_win";
    /// <summary>
    /// Passed unchanged as ReportScore's leaderboardId, and never stored.
    /// </summary>
    public const string leaderboardScore = "leaderboard_score";
}
