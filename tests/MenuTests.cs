/*
 * Exercises the menus as a player does, through buttons and keys in the Menu and Game scenes. It
 * then checks MenuManager's own rules with CountingMenu objects created in code. StartMenu and
 * StartGame bring up a scene and wait until the main menu or the in-game record button exists. The
 * tests then read MenuManager.CurrentMenu, Game's pause state and the profile to see where control
 * went. Closed dialog copies are checked with Unity's null comparison, which is true for destroyed
 * objects.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The menus as the player uses them in the "Menu" and "Game" scenes, then MenuManager's rules.
/// </summary>
public class MenuTests
{
    // A menu that counts what MenuManager tells it.
    class CountingMenu : Menu
    {
        /// <summary>
        /// These count the four callbacks. A first ShowMenu is expected to raise each count to 1
        /// except closed.
        /// </summary>
        public int opened, shown, openedDone, closed;
        public override void OnMenuOpen() { opened++; }
        public override void OnMenuShow() { shown++; }
        public override void OnMenuOpened() { openedDone++; }
        public override void OnMenuClosed() { closed++; }
    }

    static MenuManager Manager()
    {
        return Harness.Find<MenuManager>("MenuManager");
    }

    // The "Menu" scene with the main menu up.
    static MenuManager StartMenu()
    {
        Harness.Start("Menu");
        Host.RunFrame();
        return Manager();
    }

    // The "Game" scene's match (with no mode given, Game's own quick game with two players),
    // run until it has been recorded for a second.
    static Game StartGame(string mode = null)
    {
        Harness.Start("Game");
        if (mode != null)
        {
            PlayerProfile pp = PlayerProfile.Instance;
            pp.selectedGameModeDefinition = pp.gameModeDefinitions.Find(x => x.name == mode);
            pp.players = 0;  // the computer plays both teams
            pp.level = 1;
        }
        // Waits up to 3000 frames for more than 60 recorded frames, so that a replay has frames to
        // play.
        Assert.True(Host.RunUntil(() => Game.recorder != null && Game.recorder.RecordSize() > 60, 3000));
        Host.RunFrame();
        Assert.NotNull(GameObject.Find("ButtonRecord"));
        return Harness.Find<Game>("Game");
    }

    /// <summary>
    /// Holds the key for one frame, then leaves it released for one frame.
    /// </summary>
    static void PressKey(KeyCode key)
    {
        Input.SetKey(key, true);
        Host.RunFrame();
        Input.SetKey(key, false);
        Host.RunFrame();
    }

    static void Click(GameObject buttonObject)
    {
        buttonObject.GetComponent<Button>().onClick.Invoke();
    }

    static CountingMenu AddCountingMenu(string name)
    {
        GameObject go = new GameObject(name);
        // The object is created inactive, so the tests can check through activeSelf that ShowMenu
        // activates it.
        go.SetActive(false);
        return go.AddComponent<CountingMenu>();
    }

    // ---------------------------------------------------------------- jobs

    [Fact]
    public void PlayOpensGameModeMenuAndMoreGamesItsMenu()
    {
        MenuManager manager = StartMenu();
        Assert.IsType<MenuMain>(manager.CurrentMenu);

        Harness.Press("ButtonPlay");
        Assert.IsType<MenuGameMode>(manager.CurrentMenu);
        // Opening the game mode menu also sets GameEngine's location to that menu's name.
        Assert.Equal("MenuGameMode", GameEngine.Instance.location);

        // Back returns to the main menu, where More Games can then be pressed.
        Harness.Press("ButtonBackGameMode");
        Harness.Press("ButtonMoreGames");
        Assert.IsType<GameEngineMoreGamesMenu>(manager.CurrentMenu);
        Assert.True(manager.CurrentMenu.gameObject.activeSelf);
    }

    [Fact]
    public void QuitDialogQuits()
    {
        MenuManager manager = StartMenu();
        Harness.Press("ButtonQuit");
        Dialog dialog = Assert.IsType<Dialog>(manager.CurrentMenu);

        // The left button confirms, and Host.quit records the request to quit.
        Click(dialog.panelButtonLeft);
        Assert.True(Host.quit);
    }

    [Fact]
    public void QuitDialogCancelAndConfirmPressClose()
    {
        MenuManager manager = StartMenu();
        MenuMain main = (MenuMain)manager.CurrentMenu;

        Harness.Press("ButtonQuit");
        Dialog dialog = (Dialog)manager.CurrentMenu;
        // The right button closes the dialog. After one frame the main menu is current again,
        // quitDialogOpen is cleared and the dialog copy is destroyed.
        Click(dialog.panelButtonRight);
        Host.RunFrame();
        Assert.Same(main, manager.CurrentMenu);
        Assert.False(main.quitDialogOpen);
        Assert.True(dialog == null);  // the copy is destroyed

        // the cancel button is the selected one
        Harness.Press("ButtonQuit");
        dialog = (Dialog)manager.CurrentMenu;
        PressKey(KeyCode.Return);
        Assert.Same(main, manager.CurrentMenu);
        Assert.True(dialog == null);
        Assert.False(Host.quit);
    }

    [Fact]
    public void ReturnToMenuAfterGameOpensThatMenu()
    {
        Harness.Start("Menu");
        // The field is set after Harness.Start's first frame and read on the next one. The named
        // menu opens in place of MenuMain, and the field is cleared.
        PlayerProfile.Instance.returnToMenuAfterGame = "MenuGameMode";
        Host.RunFrame();
        Assert.IsType<MenuGameMode>(Harness.CurrentMenu());
        Assert.Null(GameObject.Find("MenuMain"));
        Assert.Null(PlayerProfile.Instance.returnToMenuAfterGame);
    }

    [Fact]
    public void ReturnToMenuAfterGameNamingNoMenuIsCleared()
    {
        Harness.Start("Menu");
        // A name that matches no menu is still cleared, and MenuMain opens.
        PlayerProfile.Instance.returnToMenuAfterGame = "MenuNowhere";
        Host.RunFrame();
        Assert.IsType<MenuMain>(Harness.CurrentMenu());
        Assert.Null(PlayerProfile.Instance.returnToMenuAfterGame);
    }

    [Fact]
    public void PauseButtonAndEscapePauseAndResume()
    {
        StartGame();
        MenuManager manager = Manager();

        Harness.Press("ButtonPause");
        Assert.True(Game.IsPause());
        Assert.IsType<MenuPause>(manager.CurrentMenu);
        Assert.NotNull(GameObject.Find("ButtonResume"));
        // Resume unpauses the game and leaves no current menu.
        Harness.Press("ButtonResume");
        Assert.False(Game.IsPause());
        Assert.Null(manager.CurrentMenu);

        PressKey(KeyCode.Escape);
        Assert.True(Game.IsPause());
        float time = Game.time;
        Host.RunFrames(30);
        // Game.time must not move across 30 paused frames.
        Assert.Equal(time, Game.time);
        PressKey(KeyCode.Escape);
        Assert.False(Game.IsPause());
        Assert.Null(manager.CurrentMenu);
    }

    [Fact]
    public void FullTimeShowsStatisticsAndQuitLeadsToMainMenu()
    {
        // A league match has no overtime; its clock is put on to the end of each half.
        Game game = StartGame("League");
        MenuManager manager = Manager();
        MenuPause pause = (MenuPause)Harness.Find<Hud>("Hud").menuPause;
        // The clock counts 3600 per minute, so (45 - 0.1) * 3600 sets it 0.1 minute, or 360,
        // before half time.
        Game.time = (45 - 0.1f) * 3600;
        Assert.True(Host.RunUntil(() => game.period == 2, 3000));
        Host.RunFrame();
        // At half time the pause menu is current and the game is paused. Resume carries the match
        // on into the second half.
        Assert.Same(pause, manager.CurrentMenu);  // the half-time interstitial's pause menu
        Assert.True(Game.IsPause());
        Harness.Press("ButtonResume");
        Game.time = (90 - 0.1f) * 3600;
        // After full time the same MenuPause object returns as a statistics view, with no pause
        // and no Resume button.
        Assert.True(Host.RunUntil(() => manager.CurrentMenu == pause, 6000));

        Assert.False(Game.IsPause());
        Assert.Null(GameObject.Find("ButtonResume"));
        string[] team1 = pause.labelStatsTeam1.text.Split('\n');
        string[] team2 = pause.labelStatsTeam2.text.Split('\n');
        // Team 1's possession is its share of stat_ball, rounded to the nearest whole number. For
        // example, 2 and 1 give 66.67 + 0.5, which becomes 67, and team 2 shows 100 - 67 = 33.
        int possession1 = (int)((float)game.stat_ball[1] / (game.stat_ball[1] + game.stat_ball[2]) * 100 + 0.5f);
        // Each label holds one line per statistic in this order: score, possession, shots,
        // successful passes over passes, corners and penalties.
        Assert.Equal(new[] { game.stat_score[1] + "", possession1 + "%", game.stat_shots[1] + "",
            game.stat_passok[1] + "/" + game.stat_passes[1], game.stat_corner[1] + "", game.stat_penalty[1] + "" }, team1);
        Assert.Equal(new[] { game.stat_score[2] + "", (100 - possession1) + "%", game.stat_shots[2] + "",
            game.stat_passok[2] + "/" + game.stat_passes[2], game.stat_corner[2] + "", game.stat_penalty[2] + "" }, team2);

        Harness.Press("ButtonQuitMatch");
        Host.RunFrames(2);
        // Quitting the match loads the Menu scene within two frames and shows the main menu.
        Assert.Equal("Menu", Application.loadedLevelName);
        Assert.IsType<MenuMain>(Harness.CurrentMenu());
    }

    [Fact]
    public void ReplayPlaysRecordedFramesAndResumePutsMatchBack()
    {
        StartGame();
        Transform ball = Harness.Find<Ball>("Ball").transform;
        Vector3 kickoff = ball.position;
        // Waits until the ball is more than 3 units from the kick-off spot, so the recording holds
        // movement. live keeps the ball's position at the moment the replay starts.
        Assert.True(Host.RunUntil(() => (ball.position - kickoff).magnitude > 3, 3000));
        Vector3 live = ball.position;

        Harness.Press("ButtonRecord");
        Assert.IsType<MenuRecord>(Harness.CurrentMenu());
        Assert.True(Game.playbackModeActive);
        int size = Game.recorder.RecordSize();
        var shown = new System.Collections.Generic.HashSet<Vector3>();
        Host.RunFrame();
        Vector3 first = ball.position;
        // Playback moves on one recorded frame per host frame. After size frames from the first
        // shown frame, the ball is back at that frame, which shows the replay loops.
        for (int i = 0; i < size; i++)
        {
            shown.Add(ball.position);
            Host.RunFrame();
        }
        Assert.True(shown.Count > 10);  // the ball moves as recorded
        Assert.Equal(first, ball.position);  // from the first again after the last

        Harness.Press("ButtonRecordBack");
        Assert.False(Game.playbackModeActive);
        Assert.False(Game.IsPause());
        Assert.Null(Harness.CurrentMenu());
        // Leaving the replay puts the ball back at its live position and clears both the pause and
        // the menu.
        Assert.Equal(live, ball.position);
    }

    [Fact]
    public void SeasonDoneShowsPlaceAndContinueShowsStatistics()
    {
        StartGame();
        PlayerProfile pp = PlayerProfile.Instance;
        pp.selectedGameModeDefinition = pp.gameModeDefinitions.Find(x => x.name == "League");
        SeasonDefinition season = pp.selectedGameModeDefinition.seasonDefinition;
        // Switches the profile to League after the match has started and simulates three rounds
        // for the selected team. After them the season must count as finished.
        for (int round = 0; round < 3; round++)
            SeasonManager.Instance.simuRound(season, pp.selectedTeam1,
                SeasonManager.Instance.getNextOpponent(season, pp.selectedTeam1), Game.Team.Team1, 9, 0);
        Assert.True(SeasonManager.Instance.isSeasonFinished(season));

        Hud hud = Harness.Find<Hud>("Hud");
        // The season-done menu is opened directly rather than by finishing a match.
        hud.ShowSeasonDoneMenu();
        Assert.Same(hud.menuSeasonDone, Harness.CurrentMenu());
        Assert.Equal("第1名", hud.menuSeasonDone.labelResult.text);

        // Continue moves to the pause menu as a statistics view, with location MenuStats and no
        // Resume button.
        Harness.Press("ButtonContinue");
        Assert.Same(hud.menuPause, Harness.CurrentMenu());
        Assert.Equal("MenuStats", GameEngine.Instance.location);
        Assert.Null(GameObject.Find("ButtonResume"));
    }

    // ---------------------------------------------------------------- MenuManager's rules

    [Fact]
    public void ShowMenuHidesThePreviousUnlessKept()
    {
        MenuManager manager = StartMenu();
        CountingMenu a = AddCountingMenu("A");
        CountingMenu b = AddCountingMenu("B");
        manager.ShowMenu(a);
        Assert.Equal(new[] { 1, 1, 1, 0 }, new[] { a.opened, a.shown, a.openedDone, a.closed });

        // Passing true keeps a active while it still receives OnMenuClosed, and b becomes current.
        manager.ShowMenu(b, true);
        Assert.Equal(1, a.closed);
        Assert.True(a.gameObject.activeSelf);
        Assert.Same(b, manager.CurrentMenu);

        // Without the flag, b is closed and deactivated when a is shown again.
        manager.ShowMenu(a);
        Assert.Equal(1, b.closed);
        Assert.False(b.gameObject.activeSelf);
        Assert.True(a.gameObject.activeSelf);
    }

    [Fact]
    public void ShowMenuNullClosesTheCurrentMenu()
    {
        MenuManager manager = StartMenu();
        MenuMain main = (MenuMain)manager.CurrentMenu;
        // Passing null closes and deactivates the current menu and leaves none current.
        manager.ShowMenu(null);
        Assert.Null(manager.CurrentMenu);
        Assert.False(main.gameObject.activeSelf);
    }

    [Fact]
    public void TheCurrentMenuIsOpenedOnlyOnce()
    {
        MenuManager manager = StartMenu();
        CountingMenu a = AddCountingMenu("A");
        manager.ShowMenu(a);
        // Showing the current menu again, kept or not, neither opens nor closes it a second time.
        manager.ShowMenu(a);
        manager.ShowMenu(a, true);
        Assert.Equal(1, a.opened);
        Assert.Equal(0, a.closed);
    }

    [Fact]
    public void ClosingAPushedDialogReturnsToTheMenuUnderIt()
    {
        MenuManager manager = StartMenu();
        CountingMenu a = AddCountingMenu("A");
        manager.ShowMenu(a);
        // Two copies of the version warning dialog serve as stacked dialogs over a.
        Dialog prefab = manager.prefabDialogVersionWarning;

        Dialog first = Object.Instantiate(prefab.gameObject).GetComponent<Dialog>();
        bool leftCalled = false;
        // The callback records whether a was current when it ran, which proves the dialog had
        // already closed.
        first.onLeftButton = () => leftCalled = (manager.CurrentMenu == a);
        manager.PushMenu(first);
        Dialog second = Object.Instantiate(prefab.gameObject).GetComponent<Dialog>();
        manager.PushMenu(second);
        Assert.Same(second, manager.CurrentMenu);

        Click(second.panelButtonRight);
        // Closing the top dialog makes the one under it current and active again.
        Assert.Same(first, manager.CurrentMenu);
        Assert.True(first.gameObject.activeSelf);
        Click(first.panelButtonLeft);
        Assert.True(leftCalled);  // called after the dialog closed
        Assert.Same(a, manager.CurrentMenu);
        // The pushed dialogs neither reopened a nor closed it.
        Assert.Equal(new[] { 1, 0 }, new[] { a.opened, a.closed });
        Host.RunFrame();
        // By the next frame both dialog copies are destroyed.
        Assert.True(first == null && second == null);
    }
}
