using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts a test in one of the game's scenes (example/Scenes.cs) on a clean stand-in host, with
/// fresh storage and a fixed random seed, so every test runs alike.
/// </summary>
public static class Harness
{
    public static void Start(string scene)
    {
        Host.Reset();
        string path = Path.Combine(Path.GetTempPath(), "tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        Application.persistentDataPath = path;
        UnityEngine.Random.InitState(1);
        Scenes.Register();
        Application.LoadLevel(scene);
        Host.RunFrame();
    }

    /// <summary>
    /// The game started again on the same storage, as after quitting: every object is gone.
    /// </summary>
    public static void Restart()
    {
        string path = Application.persistentDataPath;
        Host.Reset();
        Application.persistentDataPath = path;
    }

    static readonly float[] periodEnds = { 0, 45, 90, 105, 120 };

    // The Game scene as a menu starts it: the profile set between the scene's Awake and Start,
    // one player for Team1, normal level, 2 minutes.
    public static Game StartMatch(string mode, Action<PlayerProfile> setup = null)
    {
        Start("Game");
        PlayerProfile pp = PlayerProfile.Instance;
        pp.selectedGameModeDefinition = pp.gameModeDefinitions.Find(x => x.name == mode);
        pp.time = 4;
        pp.level = 1;
        pp.players = 1;
        pp.playersTeam[0] = Game.Team.Team1;
        if (setup != null) setup(pp);
        Host.RunFrame();
        return Find<Game>("Game");
    }

    public static Game Reload()
    {
        Application.LoadLevel("Game");
        Host.RunFrames(2);
        return Find<Game>("Game");
    }

    // Runs the match until done, each period skipped to its last minute; score1 >= 0 holds the
    // score there. The player resumes from the half-time pause.
    public static bool Play(Game game, Func<bool> done, int score1 = -1, int score2 = -1)
    {
        for (int i = 0; i < 20000; i++)
        {
            if (done()) return true;
            if (game.period >= 1 && game.period <= 4 && game.end == 0)
            {
                Game.time = Mathf.Max(Game.time, (periodEnds[game.period] - 1) * 3600);
                if (score1 >= 0)
                {
                    game.stat_score[1] = score1;
                    game.stat_score[2] = score2;
                }
            }
            if (Game.IsPause() && GameObject.Find("ButtonResume") != null)
                Press("ButtonResume");
            Host.RunFrame();
        }
        return false;
    }

    // Puts the ball into a goal while it is in play.
    public static void ScoreGoal(Game game, Game.Team scorer)
    {
        Assert.True(Host.RunUntil(() => game.start != 0 && game.isGameRunning, 3000));
        float x = (scorer == Game.Team.Team1 ? -game.side : game.side) * (Game.HALFX + 1);
        Find<Ball>("Ball").reset(x, 0.5f, 0);
        Assert.True(Host.RunUntil(() => game.goal != 0, 5));
    }

    public static bool PlayToEnd(Game game, int score1, int score2)
    {
        return Play(game, () => game.endMatch >= 3, score1, score2);   // the menu after the match is open
    }

    /// <summary>
    /// Game's sticks (its private stick array).
    /// </summary>
    public static Stick[] Sticks(Game game)
    {
        return (Stick[])typeof(Game).GetField("stick", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
    }

    /// <summary>
    /// The menu MenuManager shows (null when there is no MenuManager or no menu).
    /// </summary>
    public static Menu CurrentMenu()
    {
        MenuManager manager = Find<MenuManager>("MenuManager");
        return manager == null ? null : manager.CurrentMenu;
    }

    /// <summary>
    /// The component T of the active object of that name (null when there is none).
    /// </summary>
    public static T Find<T>(string name) where T : Component
    {
        GameObject go = GameObject.Find(name);
        return go == null ? null : go.GetComponent<T>();
    }

    /// <summary>
    /// Clicks the button of the active object of that name, as a player would.
    /// </summary>
    public static void Press(string name)
    {
        Find<Button>(name).onClick.Invoke();
    }
}
