/*
 * Plays League and EuropeanChampionship seasons through the Game scene and checks the season
 * table, the finishing rank and the menu shown after the last match; it then tests rankTable's
 * ordering and the round-robin schedule directly. StartSeasonMatch enters earlier rounds with
 * simuRound against each next opponent, then sets the following opponent as team 2, so a test can
 * start partway through a season. Within one season, the next opponent is set on the profile and
 * Harness.Reload starts that match.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Seasons played through the Game scene, then the table's ranking rules and the round robin.
/// </summary>
public class SeasonTests
{
    static SeasonManager seasons { get { return SeasonManager.Instance; } }

    static SeasonDefinition Season(string mode)
    {
        return PlayerProfile.Instance.gameModeDefinitions.Find(x => x.name == mode).seasonDefinition;
    }

    static TeamDefinition Team(int no)
    {
        // Teams are looked up by their no field, not by their position in the list.
        return PlayerProfile.Instance.teamDefinitions.Find(x => x.no == no);
    }

    // The player's next season match with team no, after rounds already entered with that score.
    static Game StartSeasonMatch(string mode, int no, int rounds, int score1, int score2)
    {
        return Harness.StartMatch(mode, pp =>
        {
            SeasonDefinition def = Season(mode);
            pp.selectedTeam1 = Team(no);
            for (int i = 0; i < rounds; i++)
            {
                // getNextOpponent is asked again after each simulated round, so the rounds go
                // against successive opponents; the winner passed to simuRound is chosen by
                // comparing the two scores.
                TeamDefinition other = seasons.getNextOpponent(def, pp.selectedTeam1);
                seasons.simuRound(def, pp.selectedTeam1, other, score1 > score2 ? Game.Team.Team1 : Game.Team.Team2, score1, score2);
            }
            pp.selectedTeam2 = seasons.getNextOpponent(def, pp.selectedTeam1);
        });
    }

    /// <summary>
    /// The Hud is found again on each use, because Reload replaces the scene's objects.
    /// </summary>
    static Hud hud { get { return Harness.Find<Hud>("Hud"); } }

    [Fact]
    public void LeagueTableMovesWithEachMatchAndFinishesAfterThree()
    {
        Game game = StartSeasonMatch("League", 1, 0, 0, 0);
        PlayerProfile pp = PlayerProfile.Instance;
        SeasonDefinition def = Season("League");
        for (int round = 1; round <= 3; round++)
        {
            if (round > 1)
            {
                pp.selectedTeam2 = seasons.getNextOpponent(def, pp.selectedTeam1);
                game = Harness.Reload();
            }
            Assert.False(seasons.isSeasonFinished(def));
            // League matches never have overtime.
            Assert.False(game.overtime);
            Assert.True(Harness.PlayToEnd(game, 2, 0));
            List<SeasonTableRow> table = seasons.getTable(def);
            // Every row, not only the player's, shows the round count as played, so the other
            // teams' matches are entered along with each played match.
            Assert.All(table, row => Assert.Equal(round, row.played));
            // Each 2:0 win adds 3 points and 2 goals, so round 3 ends with 9 points and 6 goals
            // for team 1.
            Assert.Equal(3 * round, table.Find(x => x.team == 1).points);
            Assert.Equal(2 * round, table.Find(x => x.team == 1).goalsFor);
        }
        Assert.True(seasons.isSeasonFinished(def));
        Assert.Equal(1, seasons.getSeasonLastFinishingRank(def));
        Assert.Same(hud.menuSeasonDone, Harness.CurrentMenu());
    }

    [Fact]
    public void FourthPlaceShowsTheStatistics()
    {
        // Team 4 loses the first two rounds 0:5 and the played match too, finishing fourth; that
        // finish leads to the pause menu on its statistics page.
        Game game = StartSeasonMatch("League", 4, 2, 0, 5);
        SeasonDefinition def = Season("League");
        Assert.True(Harness.PlayToEnd(game, 0, 5));
        Assert.True(seasons.isSeasonFinished(def));
        Assert.Equal(4, seasons.getSeasonLastFinishingRank(def));
        Assert.Same(hud.menuPause, Harness.CurrentMenu());
        Assert.Equal("MenuStats", Harness.CurrentMenu().location);
    }

    [Fact]
    public void QualifiedTeamPlaysTheFinalWithOvertimePossible()
    {
        // After three rounds entered as 2:0 wins, team 3 has qualified for the knockout phase, so
        // this match is the final and overtime is possible.
        Game game = StartSeasonMatch("EuropeanChampionship", 3, 3, 2, 0);
        SeasonDefinition def = Season("EuropeanChampionship");
        Assert.True(seasons.qualifiedForKOphase(def));
        Assert.False(seasons.isSeasonFinished(def));
        Assert.True(game.overtime);
        // Winning the final 2:1 gives rank 1 and ends on the season-done menu.
        Assert.True(Harness.PlayToEnd(game, 2, 1));
        Assert.True(seasons.isSeasonFinished(def));
        Assert.Equal(1, seasons.getSeasonLastFinishingRank(def));
        Assert.Same(hud.menuSeasonDone, Harness.CurrentMenu());
    }

    [Fact]
    public void TeamThatDidNotQualifyIsOutAfterTheGroup()
    {
        // Third in the group: a top-three place, but out of the final, shows the statistics.
        Game game = StartSeasonMatch("EuropeanChampionship", 5, 2, 0, 1);
        SeasonDefinition def = Season("EuropeanChampionship");
        Assert.True(Harness.PlayToEnd(game, 1, 0));
        Assert.True(seasons.isSeasonFinished(def));
        Assert.False(seasons.qualifiedForKOphase(def));
        Assert.True(seasons.getSeasonLastFinishingRank(def) > 2);
        Assert.Same(hud.menuPause, Harness.CurrentMenu());

        // The next match opens a new group: no knockout, no overtime.
        PlayerProfile.Instance.selectedTeam2 = seasons.getNextOpponent(def, Team(5));
        game = Harness.Reload();
        Assert.False(game.overtime);
    }

    [Fact]
    public void TableRanksByPointsThenGoalDifferenceThenGoalsScored()
    {
        SeasonTableRow[] rows = new SeasonTableRow[4];
        int[][] results = { new[] { 1, 0 }, new[] { 3, 1 }, new[] { 2, 1 }, new[] { 4, 4 } };
        for (int i = 0; i < rows.Length; i++)
        {
            rows[i] = new SeasonTableRow();
            rows[i].team = i + 1;
            rows[i].Enter(results[i][0], results[i][1]);
        }
        rows[3].Enter(0, 0);   // two draws: 2 points, goal difference 0
        // Worked ranking: team 2 (3 points, +2) comes first; team 3 (3 points, +1, 2 scored) comes
        // ahead of team 1 (3 points, +1, 1 scored); team 4's two draws give 2 points and last
        // place.
        List<SeasonTableRow> table = SeasonManager.rankTable(rows);
        Assert.Equal(new[] { 2, 3, 1, 4 }, table.ConvertAll(x => x.team).ToArray());
        Assert.Equal(new[] { 3, 3, 3, 2 }, table.ConvertAll(x => x.points).ToArray());
    }

    [Fact]
    public void RoundRobinPairsEveryTwoTeamsOnce()
    {
        Harness.Start("Game");
        SeasonDefinition def = Season("League");
        HashSet<string> pairs = new HashSet<string>();
        // For four teams over three rounds, each round has each team playing exactly once, and the
        // six possible pairs each appear once across the rounds.
        for (int round = 0; round < 3; round++)
        {
            HashSet<int> playing = new HashSet<int>();
            foreach (TeamDefinition[] match in seasons.getMatches(def, round))
            {
                Assert.True(playing.Add(match[0].no) && playing.Add(match[1].no));
                // The pair key puts the smaller no first, so A-B and B-A count as the same pair.
                Assert.True(pairs.Add(Mathf.Min(match[0].no, match[1].no) + "-" + Mathf.Max(match[0].no, match[1].no)));
            }
            Assert.Equal(4, playing.Count);
        }
        Assert.Equal(6, pairs.Count);

        // Entered round by round, a season meets each opponent once and plays the others' matches.
        HashSet<int> opponents = new HashSet<int>();
        for (int round = 0; round < 3; round++)
        {
            TeamDefinition other = seasons.getNextOpponent(def, Team(2));
            Assert.True(opponents.Add(other.no));
            // Each round is entered as a 1:1 draw for team 2 with no winner set; since all rows
            // end at 3 played, the other match of each round is entered too.
            seasons.simuRound(def, Team(2), other, Game.Team.NotSet, 1, 1);
        }
        List<SeasonTableRow> table = seasons.getTable(def);
        Assert.All(table, row => Assert.Equal(3, row.played));
        // Goals for and against balance over the whole table, because each entered match adds the
        // same goals to both sides.
        Assert.Equal(table.Sum(x => x.goalsFor), table.Sum(x => x.goalsAgainst));
    }
}
