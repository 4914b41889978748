/*
 * Drives the Game scene through Harness and Host to check what the player profile feeds into a
 * match: default team selection and kit colours, party players' goal counts and ranks, trophies
 * and score reports, persistence across a restart, and the Tutorial, Space, Shootout and overtime
 * modes. A test starts a scene or match through Harness and changes PlayerProfile.Instance fields,
 * either directly or in the callback given to StartMatch. It then advances frames with Host and
 * reads the Hud or the Game state. Profile changes made after a scene has loaded reach the match
 * only through Harness.Reload, which is why tests reload and look the Hud up again.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The profile's jobs, played through the Game scene: each match is a 2-minute one whose
/// periods are skipped to their last minute.
/// </summary>
public class ProfileTests
{
    [Fact]
    public void QuickGameWithoutMenuShowsTheFirstTwoTeams()
    {
        Harness.Start("Game");
        // One frame lets the scene's start-up code run, so the profile's defaults and the Hud
        // labels are filled before they are read.
        Host.RunFrame();
        PlayerProfile pp = PlayerProfile.Instance;
        Hud hud = Harness.Find<Hud>("Hud");
        Assert.Equal("QuickGame", pp.selectedGameModeDefinition.name);
        // With no menu choosing teams, the first two entries of teamDefinitions are selected as
        // the same objects, not as copies.
        Assert.Same(pp.teamDefinitions[0], pp.selectedTeam1);
        Assert.Same(pp.teamDefinitions[1], pp.selectedTeam2);
        Assert.Equal("北京\n龙队", Harness.Find<Text>("Name (1)").text);
        Assert.Equal("上海\n虎队", Harness.Find<Text>("Name (2)").text);
        // In the default kits, team 1 shows colShirt1 and team 2 shows colShirt2.
        Assert.Equal(pp.selectedTeam1.colShirt1, hud.teamColor1.color);
        Assert.Equal(pp.selectedTeam2.colShirt2, hud.teamColor2.color);

        // The alternative kits: kit 1's pants colour becomes the shirt, and kit 2's.
        pp.teamColors = new int[] { 2, 3 };
        pp.selectedTeam2 = pp.teamDefinitions[5];
        // The Hud is looked up again after Reload, because the Hud found earlier belongs to the
        // scene before the reload.
        Harness.Reload();
        hud = Harness.Find<Hud>("Hud");
        Assert.Equal(pp.selectedTeam1.colPants1, hud.teamColor1.color);
        // teamColors {2, 3} chooses the alternative kits: index 2 gives team 1 colPants1, and
        // index 3 gives team 2 colPants2, here for the newly chosen teamDefinitions[5].
        Assert.Equal(pp.teamDefinitions[5].colPants2, hud.teamColor2.color);
        Assert.Equal("武汉\n玫瑰 女足", Harness.Find<Text>("Name (2)").text);
    }

    [Fact]
    public void PartyQuickGameCountsThePartyPlayersGoalsAndShowsItsRank()
    {
        // The callback gives party player 0 one goal this round and makes the third party player
        // (index 2) the active one, so that player has someone to be ranked against.
        Game game = Harness.StartMatch("PartyQuickGame", pp =>
        {
            pp.partyPlayers[0].goalsSelfRound = 1;
            pp.partyPlayer = pp.partyPlayers[2];
        });
        Hud hud = Harness.Find<Hud>("Hud");
        PartyPlayer player = PlayerProfile.Instance.partyPlayers[2];
        Assert.True(hud.partyPlayer[2].gameObject.activeSelf);
        Assert.Equal("玩家3", hud.labelPartyPlayerName[2].text);

        // A Team1 goal counts as the active party player's own goal, in both the round counter and
        // the total counter.
        Harness.ScoreGoal(game, Game.Team.Team1);
        Host.RunFrame();
        Assert.Equal(1, player.goalsSelfRound);
        Assert.Equal(1, player.goalsSelfTotal);
        // One goal ties with player 0's seeded goal, and the tie still shows as 1st.
        Assert.Equal("1st", hud.labelPartyPlayerScore[2].text);

        // The second goal waits until game.goal is back to 0 within RunUntil's limit, so it is not
        // scored while the first goal is still being handled.
        Assert.True(Host.RunUntil(() => game.goal == 0, 2000));
        Harness.ScoreGoal(game, Game.Team.Team2);
        Host.RunFrame();
        Assert.Equal(1, player.goalsOtherRound);
        Assert.Equal(1, player.goalsOtherTotal);
        // With one goal for and one against, the player falls behind player 0, who has one for and
        // none against, and shows 2nd.
        Assert.Equal("2nd", hud.labelPartyPlayerScore[2].text);
    }

    [Fact]
    public void WonQuickGameKeepsGoldLostSilverAndAWinSubmitsAScore()
    {
        Game game = Harness.StartMatch("QuickGame");
        PlayerProfile pp = PlayerProfile.Instance;
        // Score and achievement reports are checked as text written to the console, so Console.Out
        // is swapped for a StringWriter; the finally block puts the real writer back even when an
        // assertion fails.
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            // A 0:2 loss stores Silver for this mode and team and reports no score.
            Assert.True(Harness.PlayToEnd(game, 0, 2));
            Assert.Equal(SeasonManager.Trophy.Silver, SeasonManager.Instance.getTrophy(pp.selectedGameModeDefinition, pp.selectedTeam1));
            Assert.DoesNotContain("Social.ReportScore", log.ToString());
            // Reload replays the same mode and teams, and the 3:0 win raises the trophy to Gold.
            Assert.True(Harness.PlayToEnd(Harness.Reload(), 3, 0));
        }
        finally
        {
            Console.SetOut(console);
        }
        // The best trophy is kept.
        SeasonManager.Instance.saveTrophy(pp.selectedGameModeDefinition, pp.selectedTeam1, SeasonManager.Trophy.Silver);
        Assert.Equal(SeasonManager.Trophy.Gold, SeasonManager.Instance.getTrophy(pp.selectedGameModeDefinition, pp.selectedTeam1));
        // 3 goals ahead at level 1: 3 × 2 points.
        Assert.Contains("Social.ReportScore: 6 " + Defs.leaderboardScore, log.ToString());
        // The win also reports progress on the first-win achievement.
        Assert.Contains("Social.ReportProgress: " + Defs.achievementFirstWin, log.ToString());
    }

    [Fact]
    public void PartyTotalsAndTheSeasonSurviveARestart()
    {
        Harness.Start("Game");
        PlayerProfile pp = PlayerProfile.Instance;
        SeasonDefinition league = pp.gameModeDefinitions.Find(x => x.name == "League").seasonDefinition;
        pp.partyPlayers[3].goalsSelfTotal = 7;
        pp.partyPlayers[3].goalsOtherTotal = 2;
        // The season round is entered after this Save, so the test also checks that the table
        // survives the restart without a further explicit save.
        GameEngineStorage.Instance.Save();
        // teamDefinitions[0], the row with team 1, beats teamDefinitions[3] 2:1, which is worth 3
        // points from one match played.
        SeasonManager.Instance.simuRound(league, pp.teamDefinitions[0], pp.teamDefinitions[3], Game.Team.Team1, 2, 1);

        Harness.Restart();

        // The profile is fetched again after Restart instead of reusing the reference taken before
        // it.
        pp = PlayerProfile.Instance;
        Assert.Equal(7, pp.partyPlayers[3].goalsSelfTotal);
        Assert.Equal(2, pp.partyPlayers[3].goalsOtherTotal);
        SeasonTableRow row = SeasonManager.Instance.getTable(league).Find(x => x.team == 1);
        Assert.Equal(3, row.points);
        Assert.Equal(1, row.played);
    }

    [Fact]
    public void TutorialShowsItsHintsOneAfterAnother()
    {
        Harness.StartMatch("Tutorial");
        string[] hints = new string[3];
        // Each hint pauses the game while its DialogTutor is shown. ButtonLeft dismisses it, and
        // play must resume before the next hint is awaited.
        for (int i = 0; i < hints.Length; i++)
        {
            Assert.True(Host.RunUntil(() => Harness.CurrentMenu() is DialogTutor, 600));
            hints[i] = ((DialogTutor)Harness.CurrentMenu()).labelTitle.text;
            Assert.True(Game.IsPause());
            Harness.Press("ButtonLeft");
            Assert.True(Host.RunUntil(() => !Game.IsPause(), 600));
        }
        Assert.StartsWith("你好", hints[0]);
        // Three different titles show that each press moved on to a new hint rather than showing
        // the same one again.
        Assert.Equal(3, new System.Collections.Generic.HashSet<string>(hints).Count);
    }

    // A team2 corner in the tutorial goes to a stick the tutorial leaves inactive. The tutorial's
    // own rule, team2 holding the ball deep in team1's half, restarts play with a kick-off instead.
    [Fact]
    public void TutorialRestartsWithAKickoffAfterTeam1PlaysTheBallOverItsOwnLine()
    {
        Game game = Harness.StartMatch("Tutorial");
        // The three opening hints are dismissed so that normal play can start.
        for (int i = 0; i < 3; i++)
        {
            Assert.True(Host.RunUntil(() => Harness.CurrentMenu() is DialogTutor, 600));
            Harness.Press("ButtonLeft");
        }
        Assert.True(Host.RunUntil(() => game.start != 0 && game.isGameRunning, 3000));
        game.hadBall = 9;   // team1's stick played it last
        // The ball is placed one unit beyond HALFX, on the end that game.side picks, and at GOALZ
        // + 3, outside the goal mouth.
        Harness.Find<Ball>("Ball").reset(game.side * (Game.HALFX + 1), 0.5f, Game.GOALZ + 3);
        Assert.True(Host.RunUntil(() => game.out_ == (int)Game.Out.Corner2, 5));
        // The Corner2 out is then replaced by a kick-off, and out_ is cleared back to 0.
        Assert.True(Host.RunUntil(() => game.kickoff != 0, 600));
        Assert.Equal(0, game.out_);
    }

    [Fact]
    public void SpacePlaysWithFewSticksAndNoOuts()
    {
        Game game = Harness.StartMatch("Space");
        Assert.Equal(10, Array.FindAll(UnityEngine.Object.FindObjectsOfType<Stick>(), x => x.active).Length);
        Assert.True(Host.RunUntil(() => game.start != 0 && game.isGameRunning, 3000));
        // The ball is placed 2 units beyond HALFZ, yet out_ stays 0 after five frames.
        Harness.Find<Ball>("Ball").reset(0, 0.5f, Game.HALFZ + 2);
        Host.RunFrames(5);
        Assert.Equal(0, game.out_);
    }

    [Fact]
    public void ShootoutFillsItsBoardUntilATeamHasWon()
    {
        Game game = Harness.StartMatch("Shootout");
        Hud hud = Harness.Find<Hud>("Hud");
        int shots = 0;  // the shoot-out's last shot: it counts from 1 until the end sets it to 0
        // The match is played until endMatch reaches 3, keeping the highest game.shootout value
        // seen on each check before the end resets it.
        Assert.True(Harness.Play(game, () => { shots = Math.Max(shots, game.shootout); return game.endMatch >= 3; }));
        Assert.NotEqual(Game.Team.NotSet, game.won);
        // Counts the Hud slots whose overrideSprite is the given mark.
        Func<Image[], Sprite, int> marked = (slots, mark) => Array.FindAll(slots, x => x.overrideSprite == mark).Length;
        Assert.Equal(game.stat_score[1], marked(hud.hudPenaltiesResult1, hud.resultGoal));
        Assert.Equal(game.stat_score[2], marked(hud.hudPenaltiesResult2, hud.resultGoal));
        // Each shot taken fills exactly one slot with a goal or a miss, across both teams' boards.
        Assert.Equal(shots, marked(hud.hudPenaltiesResult1, hud.resultGoal) + marked(hud.hudPenaltiesResult1, hud.resultMiss)
            + marked(hud.hudPenaltiesResult2, hud.resultGoal) + marked(hud.hudPenaltiesResult2, hud.resultMiss));
        Assert.Equal(game.won == Game.Team.Team1, game.stat_score[1] > game.stat_score[2]);
    }

    [Fact]
    public void DrawnQuickGameGoesToOvertimeThenToAShootout()
    {
        Game game = Harness.StartMatch("QuickGame");
        // QuickGame allows overtime, so a draw at full time does not end the match.
        Assert.True(game.overtime);
        Assert.True(Harness.Play(game, () => game.period == 3, 1, 1));
        // Still level after overtime, the match goes on to a shoot-out instead of ending (endMatch
        // stays 0), and the penalty board is shown.
        Assert.True(Harness.Play(game, () => game.shootout != 0, 1, 1));
        Assert.Equal(0, game.endMatch);
        Assert.True(Harness.Find<Hud>("Hud").hudPenalties.gameObject.activeSelf);
    }
}
