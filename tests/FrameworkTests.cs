using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The game's framework: loading and patch, music and mute, the platform's new-version
/// notice, store links, adverts at half time, controllers, achievements, analytics, storage, input.
/// </summary>
public class FrameworkTests : IDisposable
{
    /// <summary>
    /// Collects everything written to Console while one test runs; xUnit makes a new instance for
    /// each test, so each test reads only its own lines.
    /// </summary>
    readonly StringWriter log = new StringWriter();
    /// <summary>
    /// The writer that was in place before the test; Dispose puts it back so the runner and later
    /// code write to the real output again.
    /// </summary>
    readonly TextWriter console = Console.Out;

    public FrameworkTests()
    {
        Console.SetOut(log);
    }

    public void Dispose()
    {
        Console.SetOut(console);
    }

    /// <summary>
    /// Writes the text to a new .json file in the temp folder and returns its full path; the GUID
    /// in "N" form (32 hex digits, no dashes) gives each call its own file name.
    /// </summary>
    static string TempFile(string text)
    {
        string path = Path.Combine(Path.GetTempPath(), "framework-" + Guid.NewGuid().ToString("N") + ".json");
        File.WriteAllText(path, text);
        return path;
    }

    /// <summary>
    /// True once the Menu scene is loaded and the harness reports a current menu of any kind;
    /// LoadToMainMenu runs frames until this holds.
    /// </summary>
    static bool MainMenuUp()
    {
        return Application.loadedLevelName == "Menu" && Harness.CurrentMenu() != null;
    }

    // Starts at the loading screen with the given server settings and runs until the main menu is up.
    static void LoadToMainMenu(string patchURL, string platformURL)
    {
        Harness.Start("Loading");
        GameEngine.Initialize();
        // The addresses go onto the build configuration after Initialize and before any frame has
        // run; an empty string leaves that server without an address.
        GameEngine.buildConfiguration.patchURL = patchURL;
        GameEngine.buildConfiguration.platformURL = platformURL;
        Assert.True(Host.RunUntil(MainMenuUp, 120));
    }

    static void StartMatch()
    {
        Harness.Start("Game");
        Host.RunFrames(2);
    }

    [Fact]
    public void LoadingReachesMainMenuWithoutPatchServer()
    {
        // With neither server set, loading must still reach the main menu, logging that the patch
        // failed to download.
        LoadToMainMenu(string.Empty, string.Empty);
        Assert.IsType<MenuMain>(Harness.CurrentMenu());
        Assert.False(GameEngineSingleton<Patch>.Instance.hasDownloaded);
        Assert.Contains("MenuLoading: Patch failed to download", log.ToString());
    }

    [Fact]
    public void LoadingDownloadsPatchFromFile()
    {
        string patch = TempFile("{\"patch\":1}");
        LoadToMainMenu("file://" + patch, string.Empty);
        Assert.Contains("MenuLoading: Patch downloaded", log.ToString());
        // The singleton accessor and the component on the scene object named Patch must be the
        // same instance.
        Assert.Same(GameEngineSingleton<Patch>.Instance, GameObject.Find("Patch").GetComponent<Patch>());
        // The downloaded patch is stored in persistentDataPath under its source's file name, with
        // its content unchanged.
        string downloaded = Path.Combine(Application.persistentDataPath, Path.GetFileName(patch));
        Assert.Equal("{\"patch\":1}", File.ReadAllText(downloaded));
    }

    [Fact]
    public void MissingPatchFileCountsAsFailedDownload()
    {
        LoadToMainMenu("file:///nonexistent/patch.zip", string.Empty);
        // Both flags are false: a failed download is neither left marked as in progress nor
        // counted as done.
        Assert.False(Patch.Instance.isDownloading);
        Assert.False(Patch.Instance.hasDownloaded);
        Assert.Contains("MenuLoading: Patch failed to download", log.ToString());
    }

    [Fact]
    public void MainMenuPlaysMusicAndSoundButtonMutes()
    {
        Harness.Start("Menu");
        // One frame lets the menu start its music before the test checks it.
        Host.RunFrame();
        MenuMain menu = Harness.Find<MenuMain>("MenuMain");
        AudioSource music = GameEngineAudio.Instance.audioSourceBackground;
        Assert.True(music.isPlaying);
        Assert.True(music.loop);
        Assert.True(menu.imageSoundOn.enabled);
        Assert.False(menu.imageSoundOff.enabled);

        // The first press mutes: the music stops, the listener volume drops to 0 and the two sound
        // icons swap. The second press reverses all of it.
        Harness.Press("ButtonAudio");
        Assert.False(music.isPlaying);
        Assert.Equal(0f, AudioListener.volume);
        Assert.False(menu.imageSoundOn.enabled);
        Assert.True(menu.imageSoundOff.enabled);

        Harness.Press("ButtonAudio");
        Assert.True(music.isPlaying);
        Assert.Equal(1f, AudioListener.volume);
        Assert.True(menu.imageSoundOn.enabled);
    }

    [Fact]
    public void MuteOutlivesRestart()
    {
        Harness.Start("Menu");
        Host.RunFrame();
        Harness.Press("ButtonAudio");

        // The mute set by the press must hold after Harness.Restart and a new load of Menu, with
        // the music silent and the sound-off icon shown.
        Harness.Restart();
        Application.LoadLevel("Menu");
        Host.RunFrames(2);
        Assert.True(GameEngineAudio.Instance.muteAllAudio);
        Assert.False(GameEngineAudio.Instance.audioSourceBackground.isPlaying);
        Assert.True(Harness.Find<MenuMain>("MenuMain").imageSoundOff.enabled);
    }

    // The answer arrives while the main menu is up; the player then opens it again from the game modes.
    static void ReopenMainMenuAfterPlatformAnswers(string version, string status)
    {
        // Builds a platform answer that has only the desktop entry; version "1.10" with status
        // "UPDATE_AVAILABLE" gives
        // {"versionInformation":{"desktop":{"version":"1.10","status":"UPDATE_AVAILABLE"}}}.
        string answer = TempFile("{\"versionInformation\":{\"desktop\":{\"version\":\"" + version + "\",\"status\":\"" + status + "\"}}}");
        LoadToMainMenu(string.Empty, "file://" + answer);
        // Waits until the parsed status is on GameEngine.platformResponse before the main menu is
        // reopened.
        Assert.True(Host.RunUntil(() => GameEngine.platformResponse.versionInformation.desktop.status == status, 10));
        // Going to the game modes and back opens the main menu again; the callers then look at
        // which menu is current.
        Harness.Press("ButtonPlay");
        Host.RunFrame();
        Harness.Press("ButtonBackGameMode");
        Host.RunFrame();
    }

    [Fact]
    public void NewerVersionShowsDialogLeadingToGameModes()
    {
        // UPDATE_AVAILABLE with a version the game counts as newer makes the reopened main menu
        // give way to a dialog.
        ReopenMainMenuAfterPlatformAnswers("1.10", "UPDATE_AVAILABLE");
        Dialog dialog = Assert.IsType<Dialog>(Harness.CurrentMenu());
        Assert.Equal(LocalizationManager.Instance.GetText("New Version Title"), dialog.labelTitle.text);
        // Besides matching the localized "New Version Title", the title and left button are
        // checked against fixed Chinese texts, the language these runs use.
        Assert.Equal("新版本", dialog.labelTitle.text);
        Assert.Equal("开始游戏", dialog.labelButtonLeft.text);
        // Only the left button is offered.
        Assert.False(dialog.panelButtonRight.activeSelf);

        // Invokes the button's onClick directly, since the UI stub draws nothing to click; the
        // left button leads to the game modes.
        dialog.panelButtonLeft.GetComponent<Button>().onClick.Invoke();
        Host.RunFrame();
        Assert.IsType<MenuGameMode>(Harness.CurrentMenu());
    }

    /// <summary>
    /// Cases that must leave the main menu showing: a lower version, "1.0.0", which the game does
    /// not count as newer, and a higher version whose status is not UPDATE_AVAILABLE.
    /// </summary>
    [Theory]
    [InlineData("0.9", "UPDATE_AVAILABLE")]
    [InlineData("1.0.0", "UPDATE_AVAILABLE")]
    [InlineData("9.0", "UPDATE_REQUIRED")]
    public void OlderVersionOrOtherStatusShowsNoDialog(string version, string status)
    {
        ReopenMainMenuAfterPlatformAnswers(version, status);
        // The version checks show that the answer was read, so no dialog appears even though the
        // request succeeded.
        Assert.Equal(version, GameEngine.platformResponse.versionInformation.desktop.version);
        Assert.IsType<MenuMain>(Harness.CurrentMenu());
    }

    [Fact]
    public void UnreachablePlatformKeepsOwnVersion()
    {
        LoadToMainMenu(string.Empty, "file:///nonexistent/platform.json");
        // With no answer, the desktop version stays the game's own PlayerProfile.VERSION, and the
        // main menu stays current.
        Assert.Equal(PlayerProfile.VERSION, GameEngine.platformResponse.versionInformation.desktop.version);
        Assert.IsType<MenuMain>(Harness.CurrentMenu());
    }

    [Fact]
    public void DownloadLinkOpensStoreWithAffiliateToken()
    {
        Harness.Start("Menu");
        Host.RunFrame();
        Harness.Press("ButtonDownloadNewVersion");
        // Without a token the store URL is opened bare; matching the newline right after it rules
        // out any appended query.
        Assert.Contains("OpenURL: market://details?id=com.example.footballgame" + Environment.NewLine, log.ToString());

        GameEngine.buildConfiguration.affiliateToken = "t 1";
        Harness.Press("ButtonDownloadNewVersion");
        // The token is URL-escaped and appended as at=: "t 1" becomes at=t%201, joined with &
        // after the existing ?id= query, or with ? onto a URL that has no query.
        Assert.Contains("OpenURL: market://details?id=com.example.footballgame&at=t%201", log.ToString());
        Assert.Equal("https://store.example/app?at=t%201", GameEngine.Instance.MakeAffiliateLink("https://store.example/app"));

        // With the store URL empty, the button must open nothing.
        GameEngine.buildConfiguration.appStoreURL = string.Empty;
        // Splitting on "OpenURL" gives one more piece than there are occurrences, so an unchanged
        // count means no new OpenURL line.
        int before = log.ToString().Split("OpenURL").Length;
        Harness.Press("ButtonDownloadNewVersion");
        Assert.Equal(before, log.ToString().Split("OpenURL").Length);
    }

    [Fact]
    public void HalfTimeShowsInterstitialAndPauseMenu()
    {
        StartMatch();
        Hud hud = Harness.Find<Hud>("Hud");
        // The advert stub logs "Advertisement.Show", so the log shows when the interstitial was
        // requested. By then the HUD's pause menu must be current and the location must read
        // HalfTime.
        Assert.True(Host.RunUntil(() => log.ToString().Contains("Advertisement.Show"), 60 * 60 * 10));
        Assert.Same(hud.menuPause, Harness.CurrentMenu());
        Assert.Equal("HalfTime", GameEngine.Instance.location);
    }

    [Fact]
    public void LostControllerShowsTutorDialog()
    {
        StartMatch();
        // A non-empty joystick name counts as a connected controller; two frames let the input
        // code pick it up.
        Input.SetJoystickNames(new string[] { "XInput Controller" });
        Host.RunFrames(2);
        Assert.True(GameEngineInput.Instance.IsControllerConnected());
        Assert.Equal("XInput Controller", GameEngineInput.Instance.GetControllerName());

        // An empty name in the same slot counts as disconnected. It must bring up the tutor dialog
        // with its header and leave the game paused.
        Input.SetJoystickNames(new string[] { string.Empty });
        Assert.True(Host.RunUntil(() => Harness.CurrentMenu() is DialogTutor, 10));
        Assert.Equal("CONTROLLER DISCONNECTED", ((DialogTutor)Harness.CurrentMenu()).labelHeader.text);
        Assert.False(GameEngineInput.Instance.IsControllerConnected());
        Assert.True(Game.IsPause());
    }

    [Fact]
    public void FirstGoalAchievementIsReportedAtTheNextKickoffOnce()
    {
        Game game = Harness.StartMatch("QuickGame");
        // The line the Social stub writes for the first-goal achievement at progress 100.
        string first = "Social.ReportProgress: " + Defs.achievementFirstGoal + " 100";
        Harness.ScoreGoal(game, Game.Team.Team1);
        // Not reported yet right after the goal: the report comes once game.goal is back to 0 at
        // the next kickoff, and exactly one log line starts with it.
        Assert.DoesNotContain(first, log.ToString());
        Assert.True(Host.RunUntil(() => game.goal == 0, 2000));
        Assert.Single(log.ToString().Split('\n'), l => l.StartsWith(first));

        // A second goal must not report again; stat_score[1] reaching 2 shows that both goals
        // counted for Team1.
        Harness.ScoreGoal(game, Game.Team.Team1);
        Assert.True(Host.RunUntil(() => game.goal == 0, 2000));
        Assert.Equal(2, game.stat_score[1]);
        Assert.Single(log.ToString().Split('\n'), l => l.StartsWith(first));
    }

    [Fact]
    public void MatchLogsAnalyticsEvents()
    {
        StartMatch();
        string text = log.ToString();
        // The Analytics stub writes each entry as Key=Value, joined by ", " inside braces in the
        // order the dictionary gives them. These lines describe the default match: quick
        // multiplayer game, manual running, 4 minutes, normal difficulty, 2 players.
        Assert.Contains("Analytics.CustomEvent: Game Play {Type=Quick Game Multiplayer}", text);
        Assert.Contains("Analytics.CustomEvent: Game Settings {Running=Manual, Time=4 min, Difficulty=Normal, Players=2}", text);
    }

    [Fact]
    public void StorageKeepsValuesAcrossRestart()
    {
        Harness.Start("Loading");
        PList plist = GameEngineStorage.Instance.plist;
        plist.setInt("Score", 12);
        plist.setString("Name", "玩家");
        plist.setBool("ShowControls", true);
        // Setting Score again overwrites 12, so 15 is the value saved.
        plist.setInt("Score", 15);
        GameEngineStorage.Instance.Save();
        // Set after Save, so it must be gone after the restart.
        plist.setInt("Unsaved", 1);

        Harness.Restart();
        plist = GameEngineStorage.Instance.plist;
        // Each getter returns its second argument when the key is missing, so lost values would
        // read back as 0, null, false or -1.
        Assert.Equal(15, plist.getInt("Score", 0));
        Assert.Equal("玩家", plist.getString("Name", null));
        Assert.True(plist.getBool("ShowControls", false));
        Assert.Equal(-1, plist.getInt("Unsaved", -1));
    }

    [Fact]
    public void KeyboardAndJoysticksFeedTheSlots()
    {
        Harness.Start("Loading");
        GameEngineInput input = GameEngineInput.Instance;
        Input.SetKey(KeyCode.W, true);
        Input.SetKey(KeyCode.RightArrow, true);
        // W and RightArrow push slot 0 up and right; the diagonal has length 1, so each axis is
        // √0.5 ≈ 0.7071, compared to 4 decimal places.
        Vector2 joy = input.GetJoy(0);
        Assert.Equal((float)Math.Sqrt(0.5), joy.x, 4);
        Assert.Equal((float)Math.Sqrt(0.5), joy.y, 4);
        Assert.Equal(Vector2.zero, input.GetJoy(1));

        Input.SetKey(KeyCode.Comma, true);
        // Comma is slot 0's button 1. Joystick 3 feeds slot 2: its Button1 reads as slot 2's
        // button 2, and its Joy3X axis as slot 2's x. Other slots and buttons stay unaffected.
        Input.SetKey(KeyCode.Joystick3Button1, true);
        Input.SetAxis("Joy3X", -0.5f);
        Assert.True(input.GetButton(0, 1));
        Assert.False(input.GetButton(0, 2));
        Assert.True(input.GetButton(2, 2));
        Assert.False(input.GetButton(1, 2));
        Assert.Equal(new Vector2(-0.5f, 0), input.GetJoy(2));

        Input.SetKey(KeyCode.Escape, true);
        // Escape reads as Pause only in the frame it went down, so after one more frame
        // GetButtonDown is false. A name with no mapping, such as Jump, throws ArgumentException.
        Assert.True(input.GetButtonDown("Pause"));
        Assert.False(input.GetButtonDown("Submit"));
        Host.RunFrame();
        Assert.False(input.GetButtonDown("Pause"));
        Assert.Throws<ArgumentException>(() => input.GetButtonDown("Jump"));
    }

    [Fact]
    public void UnknownTextAnswersKey()
    {
        Harness.Start("Loading");
        // A key with no translation comes back unchanged, and both singleton accessors give the
        // same object.
        Assert.Equal("Play Now?", LocalizationManager.Instance.GetText("Play Now?"));
        Assert.Same(LocalizationManager.Instance, GameEngineSingleton<LocalizationManager>.Instance);
    }

    [Fact]
    public void SpriteShowsItsPartOfTheAtlas()
    {
        Harness.Start("Loading");
        Texture2D atlas = new Texture2D(512, 256);
        Sprite sprite = Sprite.Create(atlas, new Rect(128, 64, 64, 128), new Vector2(0.5f, 0.5f));
        Material material = new Material("Flag");
        // The offset is the rect's corner over the atlas size, 128/512 = 0.25 and 64/256 = 0.25;
        // the scale is the rect's size over it, 64/512 = 0.125 and 128/256 = 0.5. The material's
        // texture is the atlas itself.
        GameEngineMisc.SpriteFromAtlasToMaterial(sprite, material);
        Assert.Same(atlas, material.mainTexture);
        Assert.Equal(new Vector2(0.25f, 0.25f), material.mainTextureOffset);
        Assert.Equal(new Vector2(0.125f, 0.5f), material.mainTextureScale);
    }
}
