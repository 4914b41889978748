using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Plays the seasons: one season a definition, a single round robin over the definition's teams
/// with a table, and for a European championship a final between the group's first two. The
/// seasons, their last finishing ranks, the trophies and the player's score are kept in
/// GameEngineStorage.
/// </summary>
public class SeasonManager : GameEngineSingleton<SeasonManager>
{
    public enum Trophy
    {
        Gold,
        Silver
    }

    /// <summary>
    /// A season in progress: the player's team, the rounds played (the group's, then the final)
    /// and the table.
    /// </summary>
    [System.Serializable]
    public class Season
    {
        public int playerTeam;
        public int round;
        public int finalWinner;     // team no, 0 until the final is played
        public List<SeasonTableRow> table = new List<SeasonTableRow>();
    }

    PList plist
    {
        get { return GameEngineSingleton<GameEngineStorage>.Instance.plist; }
    }

    /// <summary>
    /// Enters the player's match (team1 is the player's team), plays the round's other matches
    /// and moves on a round. After a finished season a new one starts.
    /// </summary>
    public void simuRound(SeasonDefinition def, TeamDefinition team1, TeamDefinition team2, Game.Team won, int score1, int score2)
    {
        Season season = Current(def);
        season.playerTeam = team1.no;

        if (season.round < GroupRounds(def))
        {
            Row(season, team1.no).Enter(score1, score2);
            Row(season, team2.no).Enter(score2, score1);
            foreach (int[] match in Matches(def, season, season.round))
            {
                if (match.Contains(team1.no) || match.Contains(team2.no))
                    continue;
                TeamDefinition home = Team(match[0]);
                TeamDefinition away = Team(match[1]);
                int goalsHome = SimulatedGoals(home, away);
                int goalsAway = SimulatedGoals(away, home);
                Row(season, home.no).Enter(goalsHome, goalsAway);
                Row(season, away.no).Enter(goalsAway, goalsHome);
            }
        }
        else
        {
            season.finalWinner = won == Game.Team.Team1 ? team1.no : team2.no;
        }
        season.round++;

        if (IsFinished(def, season))
        {
            plist.setInt("SeasonRank " + def.name, Rank(season, season.playerTeam));
        }
        plist.setString("Season " + def.name, JsonUtility.ToJson(season));
        GameEngineSingleton<GameEngineStorage>.Instance.Save();
    }

    public bool isSeasonFinished(SeasonDefinition def)
    {
        return IsFinished(def, Load(def));
    }

    /// <summary>
    /// The player's team's place when its season last finished; 0 before that.
    /// </summary>
    public int getSeasonLastFinishingRank(SeasonDefinition def)
    {
        return plist.getInt("SeasonRank " + def.name, 0);
    }

    /// <summary>
    /// The European championship's group is over and the player's team is among its first two.
    /// </summary>
    public bool qualifiedForKOphase(SeasonDefinition def)
    {
        Season season = Load(def);
        return season.round >= GroupRounds(def) && Place(season, season.playerTeam) <= 2;
    }

    /// <summary>
    /// The team's next match is the European championship's final, a knockout match.
    /// </summary>
    public bool isKOPhase(SeasonDefinition def, TeamDefinition team)
    {
        Season season = Load(def);
        return def.isEM && season.round == GroupRounds(def) && !IsFinished(def, season) && Place(season, team.no) <= 2;
    }

    /// <summary>
    /// The season's table, ranked by points, then goal difference, then goals scored.
    /// </summary>
    public List<SeasonTableRow> getTable(SeasonDefinition def)
    {
        return rankTable(Load(def).table);
    }

    /// <summary>
    /// The team's opponent in its next match: this round's fixture, the final, or the first
    /// round of a new season.
    /// </summary>
    public TeamDefinition getNextOpponent(SeasonDefinition def, TeamDefinition team)
    {
        Season season = Current(def);
        int[] match = Matches(def, season, season.round).Find(x => x.Contains(team.no));
        return Team(match[0] == team.no ? match[1] : match[0]);
    }

    /// <summary>
    /// The pairs of teams that meet in a round: the round robin's, then the final.
    /// </summary>
    public List<TeamDefinition[]> getMatches(SeasonDefinition def, int round)
    {
        return Matches(def, Load(def), round).Select(x => new TeamDefinition[] { Team(x[0]), Team(x[1]) }).ToList();
    }

    /// <summary>
    /// Adds goalDiff × (level + 1) to the player's score, reports it and unlocks the first win.
    /// </summary>
    public void submitScoreAndAchievement(TeamDefinition team1, TeamDefinition team2, int goalDiff, int level)
    {
        int score = plist.getInt("Score", 0) + goalDiff * (level + 1);
        plist.setInt("Score", score);
        GameEngineSingleton<GameEngineStorage>.Instance.Save();
        GameEngineSingleton<GameEngineGameCenter>.Instance.ReportScore(score, Defs.leaderboardScore);
        GameEngineSingleton<GameEngineGameCenter>.Instance.UnlockAchievement(Defs.achievementFirstWin);
    }

    /// <summary>
    /// Keeps the best trophy a team has won in a game mode.
    /// </summary>
    public void saveTrophy(GameModeDefinition modeDef, TeamDefinition team, Trophy trophy)
    {
        string key = "Trophy " + modeDef.name + " " + team.no;
        int best = plist.getInt(key, -1);
        if (best < 0 || (int)trophy < best)
        {
            plist.setInt(key, (int)trophy);
            GameEngineSingleton<GameEngineStorage>.Instance.Save();
        }
    }

    public Trophy? getTrophy(GameModeDefinition modeDef, TeamDefinition team)
    {
        int best = plist.getInt("Trophy " + modeDef.name + " " + team.no, -1);
        return best < 0 ? (Trophy?)null : (Trophy)best;
    }

    Season Load(SeasonDefinition def)
    {
        string json = plist.getString("Season " + def.name, null);
        return json == null ? NewSeason(def) : JsonUtility.FromJson<Season>(json);
    }

    // The season the next match belongs to: the saved one, or a new one once that has finished.
    Season Current(SeasonDefinition def)
    {
        Season season = Load(def);
        return IsFinished(def, season) ? NewSeason(def) : season;
    }

    Season NewSeason(SeasonDefinition def)
    {
        Season season = new Season();
        foreach (int no in def.teams)
        {
            SeasonTableRow row = new SeasonTableRow();
            row.team = no;
            season.table.Add(row);
        }
        return season;
    }

    int GroupRounds(SeasonDefinition def)
    {
        return def.teams.Length - 1;
    }

    bool IsFinished(SeasonDefinition def, Season season)
    {
        if (season.round < GroupRounds(def))
            return false;
        // A European championship goes on to the final when the player's team qualified.
        return !def.isEM || Place(season, season.playerTeam) > 2 || season.finalWinner != 0;
    }

    /// <summary>
    /// The round robin by the circle method: the first team stays, the others turn a place each
    /// round, and the first position meets the last, the second the last but one, and so on.
    /// After the group comes the final between the table's first two.
    /// </summary>
    List<int[]> Matches(SeasonDefinition def, Season season, int round)
    {
        List<int[]> matches = new List<int[]>();
        int n = def.teams.Length;
        if (round >= GroupRounds(def))
        {
            List<SeasonTableRow> table = rankTable(season.table);
            matches.Add(new int[] { table[0].team, table[1].team });
            return matches;
        }
        for (int i = 0; i < n / 2; i++)
        {
            matches.Add(new int[] { TeamAtPosition(def, round, i), TeamAtPosition(def, round, n - 1 - i) });
        }
        return matches;
    }

    int TeamAtPosition(SeasonDefinition def, int round, int position)
    {
        if (position == 0)
            return def.teams[0];
        return def.teams[(position - 1 + round) % (def.teams.Length - 1) + 1];
    }

    /// <summary>
    /// Rows ranked by points, then goal difference, then goals scored; rows equal in all three
    /// keep their order.
    /// </summary>
    public static List<SeasonTableRow> rankTable(IEnumerable<SeasonTableRow> table)
    {
        return table
            .OrderByDescending(x => x.points)
            .ThenByDescending(x => x.GoalDifference)
            .ThenByDescending(x => x.goalsFor)
            .ToList();
    }

    int Place(Season season, int team)
    {
        return rankTable(season.table).FindIndex(x => x.team == team) + 1;
    }

    int Rank(Season season, int team)
    {
        if (season.finalWinner != 0)
            return season.finalWinner == team ? 1 : 2;
        return Place(season, team);
    }

    SeasonTableRow Row(Season season, int team)
    {
        return season.table.Find(x => x.team == team);
    }

    TeamDefinition Team(int no)
    {
        return GameEngineSingleton<PlayerProfile>.Instance.teamDefinitions.Find(x => x.no == no);
    }

    /// <summary>
    /// Five chances, each scored more often the stronger the attack is against the defence and
    /// goalkeeper.
    /// </summary>
    int SimulatedGoals(TeamDefinition attack, TeamDefinition defend)
    {
        float chance = 0.1f + 0.3f * attack.offense / (attack.offense + (defend.defense + defend.goal) / 2f);
        int goals = 0;
        for (int i = 0; i < 5; i++)
        {
            if (Random.value < chance)
                goals++;
        }
        return goals;
    }
}
