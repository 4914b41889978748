/*
 * Registers one builder per scene name with the host and sets the project's gravity; a builder
 * runs when the host loads its scene, so Register must come before the first
 * Application.LoadLevel. Every builder makes its top objects through Root, so they stay inactive,
 * and unfindable by GameObject.Find, while fields and button listeners are wired. It then hands
 * them to Activate, which switches them on in the listed order. Screen pieces come from Ui, Label,
 * Picture and Press, which place a RectTransform at a pixel position under a UiRoot canvas.
 * Physical pieces come from Make, Box and Bone, and placeholder sprites and clips come from
 * BlankSprite and Clip.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The game's three scenes, "Loading", "Menu" and "Game", built in code as the engine would load
/// them: every object the scripts find by name or take as a field, and the buttons wired to the
/// handlers they call. Art and sound are blank placeholders. Each scene's root objects are built
/// inactive and activated when complete, in an order in which every Awake finds what it looks up.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Nothing is built here; the scenes are built only when the host loads them by name.
    /// </summary>
    public static void Register()
    {
        // The project's physics setting. The scripts' kicks are made for a strong gravity: a shot
        // leaves at 30 to 50 units a second with a lift of 15 and must dip under the 3-unit
        // crossbar within about 20 units; under Unity's default -9.81 every shot clears it.
        Physics.gravity = new Vector3(0, -40, 0);
        // The names must match those passed to Application.LoadLevel and compared with
        // Application.loadedLevelName: Program loads "Loading" and waits for "Game" and "Menu".
        Host.RegisterScene("Loading", BuildLoading);
        Host.RegisterScene("Menu", BuildMenu);
        Host.RegisterScene("Game", BuildGame);
    }

    // ---------------------------------------------------------------- Loading

    static void BuildLoading()
    {
        // MenuManager comes before Canvas in the Activate call below, so it wakes first.
        GameObject manager = Root("MenuManager");
        manager.AddComponent<MenuManager>();

        GameObject canvas = Root("Canvas");
        UiRoot(canvas);
        GameObject loading = Ui("MenuLoading", canvas.transform);
        MenuLoading menuLoading = loading.AddComponent<MenuLoading>();
        // The label starts empty at (640, 200) and is handed to MenuLoading through its field.
        menuLoading.labelText = Label(loading.transform, "Text", string.Empty, 640, 200);

        Activate(manager, canvas);
    }

    // ---------------------------------------------------------------- Menu

    static void BuildMenu()
    {
        GameObject manager = Root("MenuManager");
        MenuManager menuManager = manager.AddComponent<MenuManager>();

        GameObject canvas = Root("Canvas");
        UiRoot(canvas);

        GameObject backgroundGo = Ui("Background", canvas.transform);
        Background background = backgroundGo.AddComponent<Background>();
        background.backgroundMain = Picture(backgroundGo.transform, "BackgroundMain", 640, 360, 1280, 720);
        background.background = Picture(backgroundGo.transform, "BackgroundMenus", 640, 360, 1280, 720);

        GameObject mainGo = Ui("MenuMain", canvas.transform);
        // Made inactive, so activating the canvas does not wake MenuMain; menuManager.firstMenu,
        // set below, points at it, and Program waits for the manager's CurrentMenu to be a
        // MenuMain.
        mainGo.SetActive(false);
        MenuMain menuMain = mainGo.AddComponent<MenuMain>();
        // Each menu's location is set to its own object name.
        menuMain.location = "MenuMain";

        GameObject gameModeGo = Ui("MenuGameMode", canvas.transform);
        gameModeGo.SetActive(false);
        MenuGameMode menuGameMode = gameModeGo.AddComponent<MenuGameMode>();
        menuGameMode.location = "MenuGameMode";
        // The Back button gets two listeners, which run in the order Press adds them:
        // menuMain.OnBackClicked first, then ShowMenu(menuMain).
        Press(gameModeGo.transform, "ButtonBackGameMode", 100, 650, menuMain.OnBackClicked, () => menuManager.ShowMenu(menuMain));

        GameObject moreGamesGo = Ui("MenuMoreGames", canvas.transform);
        moreGamesGo.SetActive(false);
        GameEngineMoreGamesMenu menuMoreGames = moreGamesGo.AddComponent<GameEngineMoreGamesMenu>();
        menuMoreGames.location = "MenuMoreGames";
        Press(moreGamesGo.transform, "ButtonBackMoreGames", 100, 650, menuMain.OnBackClicked, () => menuManager.ShowMenu(menuMain));

        // BuildDialog returns an inactive root that is never passed to Activate, so the dialog
        // stays a template.
        menuMain.prefabDialog = BuildDialog<Dialog>("Dialog");
        menuMain.menuGameMode = menuGameMode;
        menuMain.menuMoreGames = menuMoreGames;
        menuMain.background = background;
        menuMain.backToMenus = new Menu[] { menuGameMode, menuMoreGames };
        // Play and More Games are kept on MenuMain. Demo is not kept; Program finds it by its
        // object name "ButtonDemo" and invokes its onClick, which reaches LoadDemo.
        menuMain.buttonPlay = Press(mainGo.transform, "ButtonPlay", 640, 420, menuMain.OnPlayClicked);
        Press(mainGo.transform, "ButtonDemo", 640, 320, menuMain.LoadDemo);
        menuMain.buttonMoreGames = Press(mainGo.transform, "ButtonMoreGames", 640, 220, menuMain.OnMoreGamesClicked);
        // Both sound images are 64x64 children at the button's own position, one on top of the
        // other.
        Button audio = Press(mainGo.transform, "ButtonAudio", 1180, 650, menuMain.OnAudioClicked);
        menuMain.imageSoundOn = Picture(audio.transform, "ImageSoundOn", 0, 0, 64, 64);
        menuMain.imageSoundOff = Picture(audio.transform, "ImageSoundOff", 0, 0, 64, 64);
        // Quit sits at (100, 650), the same spot as the Back buttons, but in a different menu
        // object.
        Press(mainGo.transform, "ButtonQuit", 100, 650, menuMain.OnAskQuit);
        Press(mainGo.transform, "ButtonDownloadNewVersion", 1100, 80, menuMain.OnDownloadNewVersion);

        menuManager.firstMenu = menuMain;
        menuManager.prefabDialogVersionWarning = BuildDialog<Dialog>("DialogVersionWarning");

        // Only these two roots are activated; the dialog templates stay inactive.
        Activate(manager, canvas);
    }

    // ---------------------------------------------------------------- Game

    static void BuildGame()
    {
        // the match: Game with its listener, clips, cameras and dance music
        GameObject gameGo = Root("Game");
        // The Game root is first in the Activate list below, so Game wakes before every other
        // object in the scene.
        Game game = gameGo.AddComponent<Game>();
        gameGo.AddComponent<AudioListener>();
        game.audioClipCrowdExcite = Clip("CrowdExcite", 3);
        // Clip's second argument is the length in seconds. WhistleKickOff at 1 s gives 44100
        // samples of placeholder audio.
        game.audioClipWhistle = new AudioClip[] { Clip("WhistleKickOff", 1), Clip("Whistle1", 0.5f), Clip("Whistle2", 0.5f), Clip("WhistleEndOfMatch", 2) };
        game.audioClipWhistleEnd = Clip("WhistleEnd", 2);
        game.audioClipCrowdFew = Clip("CrowdFew", 3);
        game.audioClipCrowdGoal = Clip("CrowdGoal", 4);
        game.audioClipCrowdAuuu = Clip("CrowdAuuu", 2);
        game.audioClipCrowdDrums = Clip("CrowdDrums", 5);
        game.audioClipCrowdSing = Clip("CrowdSing", 8);
        game.audioClipGlittergun = Clip("Glittergun", 1);
        // DanceMusic is a child of Game, and playOnAwake is off, so activating the Game root does
        // not start it.
        AudioSource dance = Make("DanceMusic", gameGo.transform).AddComponent<AudioSource>();
        dance.clip = Clip("DanceMusic", 10);
        dance.playOnAwake = false;
        game.audioSourceDance = dance;

        GameObject cameraGo = Root("Main Camera");
        Vector3 basePos = new Vector3(0, 20, -30);
        cameraGo.transform.position = basePos;
        // The camera looks from (0, 20, -30) towards the origin along (0, -20, 30), which tilts it
        // about 34 degrees below the horizontal; CameraMove gets the same base position.
        cameraGo.transform.rotation = Quaternion.LookRotation(Vector3.zero - basePos);
        game.mainCamera = cameraGo.AddComponent<Camera>();
        game.mainCamera.fieldOfView = 40;
        cameraGo.AddComponent<CameraMove>().basePos = basePos;
        // cameraGoal1 looks into the left goal, cameraGoal2 into the right one
        game.cameraGoal1 = GoalCamera("CameraGoal1", -1);
        game.cameraGoal2 = GoalCamera("CameraGoal2", 1);

        GameObject manager = Root("MenuManager");
        // The match has its own MenuManager, separate from the Menu scene's.
        manager.AddComponent<MenuManager>();

        GameObject recorder = Root("Recorder");
        recorder.AddComponent<Recorder>();

        GameObject hudGo = Root("Hud");
        // BuildHud fills game.hud before anything is active, so Game can use it when it wakes.
        game.hud = BuildHud(hudGo);

        GameObject locations = BuildLocations();

        GameObject grasParticle = Root("GrasParticle");
        grasParticle.AddComponent<ParticleSystem>();
        GameObject glitter = Root("Glitter");
        glitter.transform.position = new Vector3(-12, 0, -18);
        glitter.transform.rotation = Quaternion.Euler(300, 0, 0);
        glitter.AddComponent<ParticleSystem>();
        GameObject flagLeft = TeamFlag("TeamFlagLeft", -15);
        GameObject flagRight = TeamFlag("TeamFlagRight", 15);

        GameObject lawn = Root("LawnPhysic");
        BoxCollider lawnBox = lawn.AddComponent<BoxCollider>();
        lawnBox.center = new Vector3(0, -0.5f, 0);
        // The top face is at y 0, because the box is 1 thick and centred 0.5 below. It reaches 20
        // units past MAXX and MAXZ on every side.
        lawnBox.size = new Vector3(2 * Game.MAXX + 40, 1, 2 * Game.MAXZ + 40);
        lawnBox.material = Bounce("Lawn", 0.6f);
        GameObject goalLeft = BuildGoal("GoalLeft", -1);
        GameObject goalRight = BuildGoal("GoalRight", 1);
        GameObject boards = BuildBoards();

        GameObject ball = BuildBall();
        GameObject stickman = BuildStickman();

        // The roots wake in this order, from Game first to the Stickman last.
        Activate(gameGo, cameraGo, game.cameraGoal1.gameObject, game.cameraGoal2.gameObject, manager, recorder, hudGo,
            locations, grasParticle, glitter, flagLeft, flagRight, lawn, goalLeft, goalRight, boards, ball, stickman);
    }

    static Camera GoalCamera(string name, int sideX)
    {
        GameObject go = Root(name);
        // The camera stands 11 units beyond its goal line on the outer side, 5 up and 4 towards
        // -z. It looks at the middle of the goal mouth, (sideX * HALFX, GOALY / 2, 0).
        go.transform.position = new Vector3(sideX * (Game.HALFX + 11), 5, -4);
        go.transform.rotation = Quaternion.LookRotation(new Vector3(sideX * Game.HALFX, Game.GOALY * 0.5f, 0) - go.transform.position);
        Camera camera = go.AddComponent<Camera>();
        camera.fieldOfView = 40;
        return camera;
    }

    static Hud BuildHud(GameObject hudGo)
    {
        // The Hud and Joypad components below share the one Canvas that UiRoot adds to this root.
        UiRoot(hudGo);
        Hud hud = hudGo.AddComponent<Hud>();
        Joypad joypad = hudGo.AddComponent<Joypad>();
        Canvas canvas = hudGo.GetComponent<Canvas>();
        hud.canvas = canvas;
        joypad.canvas = canvas;

        // score board
        GameObject score = Ui("HudScore", hudGo.transform);
        hud.hudScore = score.transform;
        // Program reads these four labels by name with GameObject.Find. The scores start at "0",
        // and the names start empty.
        Label(score.transform, "Name (1)", string.Empty, 520, 690);
        Label(score.transform, "Name (2)", string.Empty, 760, 690);
        Label(score.transform, "Score (1)", "0", 600, 690);
        Label(score.transform, "Score (2)", "0", 680, 690);
        // The clock starts at "0:00". Program splits it at ':' and treats a change in the first
        // part as a new minute.
        hud.time = Label(score.transform, "Time", "0:00", 640, 650);
        hud.teamColor1 = Picture(score.transform, "TeamColor (1)", 450, 690, 24, 24);
        hud.teamColor2 = Picture(score.transform, "TeamColor (2)", 830, 690, 24, 24);

        // pause and replay buttons
        GameObject pause = Ui("HudPause", hudGo.transform);
        hud.hudPause = pause.transform;
        hud.buttonPause = Press(pause.transform, "ButtonPause", 1220, 680, hud.OnPauseClicked);
        hud.buttonRecord = Press(pause.transform, "ButtonRecord", 1140, 680, hud.OnRecordClicked);

        // penalty board: six shots a team
        GameObject penalties = Ui("HudPenalties", hudGo.transform);
        hud.hudPenalties = penalties.transform;
        // The indices 0 to 5 are written into arrays that Hud must already hold, at least six
        // long; this code does not create them. Shot i sits at x 480 + 30i for team 1, so i = 5
        // gives 630, and at 620 + 30i for team 2.
        for (int i = 0; i < 6; i++)
        {
            hud.hudPenaltiesResult1[i] = Picture(penalties.transform, "Result1 (" + i + ")", 480 + i * 30, 620, 24, 24);
            hud.hudPenaltiesResult2[i] = Picture(penalties.transform, "Result2 (" + i + ")", 620 + i * 30, 620, 24, 24);
        }
        hud.resultGoal = BlankSprite("ResultGoal", 32, 32);
        hud.resultMiss = BlankSprite("ResultMiss", 32, 32);

        // on-screen controls: the stick on the left, the two buttons on the right (screen pixels)
        GameObject controls = Ui("Controls", hudGo.transform);
        // The stick's back and front share the centre (170, 170): 240 and 100 pixels across.
        joypad.joyBack = Ui("JoyBack", controls.transform, 170, 170, 240, 240);
        joypad.joyBack.AddComponent<Image>().sprite = BlankSprite("JoyBack", 256, 256);
        joypad.joyFront = Ui("JoyFront", controls.transform, 170, 170, 100, 100);
        joypad.joyFront.AddComponent<Image>().sprite = BlankSprite("JoyFront", 128, 128);
        hud.button1 = Picture(controls.transform, "Button1", 1010, 130, 140, 140);
        hud.button2 = Picture(controls.transform, "Button2", 1160, 240, 140, 140);
        // Joypad gets the same objects as Hud's Button1 and Button2, so both components act on one
        // image.
        joypad.button1go = hud.button1.gameObject;
        joypad.button2go = hud.button2.gameObject;
        hud.buttonDefend = BlankSprite("ButtonDefend", 128, 128);
        hud.buttonPass = BlankSprite("ButtonPass", 128, 128);
        hud.buttonShoot = BlankSprite("ButtonShoot", 128, 128);
        hud.buttonSlide = BlankSprite("ButtonSlide", 128, 128);
        // Until Hud swaps them, the buttons show the pass and shoot sprites.
        hud.button1.sprite = hud.buttonPass;
        hud.button2.sprite = hud.buttonShoot;

        hud.imageTutorController = Picture(hudGo.transform, "ImageTutorController", 640, 200, 256, 128);
        hud.controllerSpritePS = BlankSprite("ControllerPS", 256, 128);
        hud.controllerSpriteXBOX = BlankSprite("ControllerXBOX", 256, 128);

        // party mode: a slot for each of the four party players
        hud.labelPartyPlayerName = new Text[4];
        hud.labelPartyPlayerScore = new Text[4];
        for (int i = 0; i < 4; i++)
        {
            // The slots sit at x 80, 240, 400 and 560, with a 10-pixel gap between 150-wide slots.
            GameObject slot = Ui("PartyPlayer (" + (i + 1) + ")", hudGo.transform, 80 + i * 160, 600, 150, 60);
            hud.partyPlayer[i] = slot.transform;
            hud.labelPartyPlayerName[i] = Label(slot.transform, "PartyName", string.Empty, 0, 12);
            hud.labelPartyPlayerScore[i] = Label(slot.transform, "PartyScore", string.Empty, 0, -12);
        }

        // the menus of the match
        GameObject pauseGo = Ui("MenuPause", hudGo.transform);
        // GameObject.Find does not return inactive objects, so Program's PauseMenuUp is false
        // until something activates MenuPause.
        pauseGo.SetActive(false);
        MenuPause menuPause = pauseGo.AddComponent<MenuPause>();
        Label(pauseGo.transform, "LabelPauseTitle", "暂停", 640, 620);
        // Six rows, one statistic per line. Program splits this text and the two team labels at
        // '\n' and prints them row by row.
        Label(pauseGo.transform, "LabelStatsNames", "进球\n控球率\n射门\n传球\n角球\n点球", 520, 400);
        menuPause.labelStatsTeam1 = Label(pauseGo.transform, "LabelStatsTeam1", string.Empty, 640, 400);
        menuPause.labelStatsTeam2 = Label(pauseGo.transform, "LabelStatsTeam2", string.Empty, 760, 400);
        // Program tells the statistics screen from a break by whether ButtonResume can be found:
        // when the button's object is inactive, only Quit remains.
        menuPause.buttonResume = Press(pauseGo.transform, "ButtonResume", 540, 180, menuPause.OnResumeClicked).gameObject;
        Press(pauseGo.transform, "ButtonQuitMatch", 740, 180, menuPause.OnQuitClicked);
        hud.menuPause = menuPause;

        GameObject recordGo = Ui("MenuRecord", hudGo.transform);
        recordGo.SetActive(false);
        hud.menuRecord = recordGo.AddComponent<MenuRecord>();
        // The Back button in the record menu calls the same OnRecordClicked as ButtonRecord.
        Press(recordGo.transform, "ButtonRecordBack", 1140, 680, hud.OnRecordClicked);

        GameObject seasonGo = Ui("MenuSeasonDone", hudGo.transform);
        seasonGo.SetActive(false);
        // MenuSeasonDone gets a reference back to the Hud that holds it.
        MenuSeasonDone menuSeasonDone = seasonGo.AddComponent<MenuSeasonDone>();
        menuSeasonDone.hud = hud;
        menuSeasonDone.labelResult = Label(seasonGo.transform, "LabelResult", string.Empty, 640, 400);
        Press(seasonGo.transform, "ButtonContinue", 640, 180, menuSeasonDone.OnContinueClicked);
        hud.menuSeasonDone = menuSeasonDone;

        DialogTutor tutor = BuildDialog<DialogTutor>("DialogTutor");
        // The header is the one label that BuildDialog does not give every dialog. It is placed
        // 150 up inside the tutor template.
        tutor.labelHeader = Label(tutor.transform, "Header", string.Empty, 0, 150);
        hud.prefabTutorDialog = tutor;

        return hud;
    }

    // The pitch backgrounds: Location 0 is space, 1 to 5 the stadiums; each a flat sprite under the pitch.
    static GameObject BuildLocations()
    {
        GameObject locations = Root("Locations");
        // no runs from 0 to 5 inclusive, so six Location objects share one parent.
        for (int no = 0; no <= 5; no++)
        {
            GameObject go = Make("Location" + no, locations.transform);
            // It sits 0.01 below y 0, the lawn's top face, and the 90-degree turn about x lays the
            // sprite flat on the ground.
            go.transform.localPosition = new Vector3(0, -0.01f, 0);
            go.transform.localRotation = Quaternion.Euler(90, 0, 0);
            go.transform.localScale = new Vector3(10, 10, 1);
            go.AddComponent<Location>().no = no;
            SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
            // 12 x 7 units at scale 10 cover the whole pitch and its surroundings
            sr.sprite = BlankSprite("Pitch" + no, 1200, 700);
            sr.sharedMaterial = new Material("Sprites-Default");
            // A sorting order of -10 draws these sprites behind sprites with a higher order.
            sr.sortingOrder = -10;
        }
        return locations;
    }

    static GameObject TeamFlag(string name, float x)
    {
        GameObject go = Root(name);
        // The flag stands 3 units inside the -z edge at HALFZ, on the camera's side. Its logo is 2
        // up and 0.1 further towards -z.
        go.transform.position = new Vector3(x, 0, -Game.HALFZ + 3);
        go.AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material("Flag");
        GameObject logo = Make("Logo", go.transform);
        logo.transform.localPosition = new Vector3(0, 2, -0.1f);
        logo.AddComponent<SpriteRenderer>().sprite = BlankSprite("Logo", 256, 256);
        return go;
    }

    // A goal on side -1 (left) or 1 (right): posts and crossbar "Pole…", the back net "NetBack" (the
    // Goal's net) and the side and top nets "Net", all box colliders around the goal mouth.
    static GameObject BuildGoal(string name, int sideX)
    {
        GameObject go = Root(name);
        // The root sits on the goal line at x = sideX * HALFX. Everything below is local to it, so
        // one sign flips the goal to the other side.
        go.transform.position = new Vector3(sideX * Game.HALFX, 0, 0);
        Goal goal = go.AddComponent<Goal>();
        const float pole = 0.2f;
        float depth = Game.GOALX;
        // Each post is centred half a pole outside ±GOALZ, so its inner face is exactly on the
        // edge of the mouth, which is 2 * GOALZ wide. The crossbar's underside is at GOALY. The
        // frame bounces at 0.8, and the nets at 0.1.
        Box(go.transform, "PoleLeft", new Vector3(0, Game.GOALY * 0.5f, Game.GOALZ + pole * 0.5f), new Vector3(pole, Game.GOALY, pole), 0.8f);
        Box(go.transform, "PoleRight", new Vector3(0, Game.GOALY * 0.5f, -Game.GOALZ - pole * 0.5f), new Vector3(pole, Game.GOALY, pole), 0.8f);
        Box(go.transform, "PoleTop", new Vector3(0, Game.GOALY + pole * 0.5f, 0), new Vector3(pole, pole, 2 * Game.GOALZ + 2 * pole), 0.8f);
        // The back net stands GOALX past the line on the outer side. For sideX = -1 it is at world
        // x -(HALFX + GOALX), and it is the Transform that Goal gets.
        goal.net = Box(go.transform, "NetBack", new Vector3(sideX * depth, Game.GOALY * 0.5f, 0), new Vector3(0.1f, Game.GOALY, 2 * Game.GOALZ), 0.1f).transform;
        // The side and top nets are centred at half the depth, so each spans from the goal line to
        // the back net.
        Box(go.transform, "Net", new Vector3(sideX * depth * 0.5f, Game.GOALY * 0.5f, Game.GOALZ + 0.05f), new Vector3(depth, Game.GOALY, 0.1f), 0.1f);
        Box(go.transform, "Net", new Vector3(sideX * depth * 0.5f, Game.GOALY * 0.5f, -Game.GOALZ - 0.05f), new Vector3(depth, Game.GOALY, 0.1f), 0.1f);
        Box(go.transform, "Net", new Vector3(sideX * depth * 0.5f, Game.GOALY + 0.05f, 0), new Vector3(depth, 0.1f, 2 * Game.GOALZ), 0.1f);
        return go;
    }

    // The boards round the pitch, at the bounds the players keep to (MAXX, MAXZ), so a ball played
    // out stops where a player can fetch it. Low enough for the camera to look over them.
    static GameObject BuildBoards()
    {
        GameObject go = Root("Boards");
        const float height = 3;
        // Each board is 1 thick and centred half a unit outside MAXX or MAXZ, so its inner face
        // lies exactly on the bound. The long boards are 2 longer than the field to close the
        // corners.
        Box(go.transform, "Board", new Vector3(0, height * 0.5f, Game.MAXZ + 0.5f), new Vector3(2 * Game.MAXX + 2, height, 1), 0.3f);
        Box(go.transform, "Board", new Vector3(0, height * 0.5f, -Game.MAXZ - 0.5f), new Vector3(2 * Game.MAXX + 2, height, 1), 0.3f);
        Box(go.transform, "Board", new Vector3(Game.MAXX + 0.5f, height * 0.5f, 0), new Vector3(1, height, 2 * Game.MAXZ + 2), 0.3f);
        Box(go.transform, "Board", new Vector3(-Game.MAXX - 0.5f, height * 0.5f, 0), new Vector3(1, height, 2 * Game.MAXZ + 2), 0.3f);
        return go;
    }

    static GameObject BuildBall()
    {
        GameObject go = Root("Ball");
        // The ball starts at y 0.375, its own radius, so it rests on the lawn's top face at y 0.
        go.transform.position = new Vector3(0, 0.375f, 0);
        Rigidbody rigid = go.AddComponent<Rigidbody>();
        rigid.mass = 0.45f;
        rigid.drag = 0.6f;
        rigid.angularDrag = 1;
        go.AddComponent<SphereCollider>().radius = 0.375f;
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material("Ball");
        TrailRenderer trail = go.AddComponent<TrailRenderer>();
        trail.sharedMaterial = new Material("BallTrail");
        trail.time = 0.3f;
        Ball ball = go.AddComponent<Ball>();
        // The three sprites are children of the ball at its centre (see Shadow), so they move with
        // it.
        ball.shadow1 = Shadow(go.transform, "Shadow1", 0.5f);
        ball.shadow2 = Shadow(go.transform, "Shadow2", 0.8f);
        ball.landspot = Shadow(go.transform, "Landspot", 0.6f);
        ball.audioClipBallKick = Clip("BallKick", 0.3f);
        ball.audioClipBallBounce = Clip("BallBounce", 0.3f);
        ball.audioClipBallPole = Clip("BallPole", 0.5f);
        ball.audioClipBallNet = Clip("BallNet", 0.5f);
        ball.audioClipBallStop = Clip("BallStop", 0.3f);
        return go;
    }

    // A flat sprite on the ground under its parent.
    static Transform Shadow(Transform parent, string name, float size)
    {
        GameObject go = Make(name, parent);
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.Euler(90, 0, 0);
        go.transform.localScale = new Vector3(size, size, 1);
        go.AddComponent<SpriteRenderer>().sprite = BlankSprite(name, 64, 64);
        return go.transform;
    }

    // ---------------------------------------------------------------- the Stickman

    // One player: Stick with its Animator (the "ThrowIn" clip releases the ball), the four
    // character models of which the role keeps one, and the parts drawn on the ground.
    static GameObject BuildStickman()
    {
        GameObject go = Root("Stickman");
        Animator animator = go.AddComponent<Animator>();
        animator.AddEvent("ThrowIn", 0.5f, "throwInReleaseBallEvent");
        Stick stick = go.AddComponent<Stick>();
        // The flags are (girl, goalie): Player (false, false), Goalie (false, true), PlayerGirl
        // (true, false), GoalieGirl (true, true).
        stick.animatedCharacterPlayer = BuildCharacter(go.transform, "Player", false, false);
        stick.animatedCharacterGoalie = BuildCharacter(go.transform, "Goalie", false, true);
        stick.animatedCharacterPlayerGirl = BuildCharacter(go.transform, "PlayerGirl", true, false);
        stick.animatedCharacterGoalieGirl = BuildCharacter(go.transform, "GoalieGirl", true, true);

        GameObject visual = Make("VisualParts", go.transform);
        stick.visualParts = visual.transform;
        stick.shadow1 = Shadow(visual.transform, "Shadow1", 1.2f);
        stick.shadow2 = Shadow(visual.transform, "Shadow2", 1.6f);
        stick.control = Shadow(visual.transform, "Control", 2);
        stick.arrow = Shadow(visual.transform, "Arrow", 1);
        // Shadow set the arrow's scale to 1; it is then enlarged to 4.
        stick.arrow.localScale = new Vector3(4, 4, 1);
        Make("GrasParticleRun", visual.transform).AddComponent<ParticleSystem>();

        stick.audioClipGrunt1 = Clip("Grunt1", 0.5f);
        stick.audioClipGrunt2 = Clip("Grunt2", 0.5f);
        stick.audioClipGrunt3 = Clip("Grunt3", 0.5f);
        stick.audioClipPain = Clip("Pain", 1);
        stick.audioClipGrunt1girl = Clip("Grunt1Girl", 0.5f);
        stick.audioClipGrunt2girl = Clip("Grunt2Girl", 0.5f);
        stick.audioClipGrunt3girl = Clip("Grunt3Girl", 0.5f);
        stick.audioClipPaingirl = Clip("PainGirl", 1);
        return go;
    }

    // A character model with its skeleton (pelvis at hip height, feet 0.15 above the model's
    // origin), a ragdoll body on each main bone, and a skinned mesh wearing the kit materials.
    static GameEngineAnimatedCharacter BuildCharacter(Transform parent, string name, bool girl, bool goalie)
    {
        GameObject go = Make(name, parent);
        GameEngineAnimatedCharacter character = go.AddComponent<GameEngineAnimatedCharacter>();
        character.avatar = new Avatar();
        character.avatar.name = girl ? "StickgirlAvatar" : "StickmanAvatar";
        // Every bone offset below is multiplied by this scale. For a girl the hips sit at 1.05 *
        // 0.95 = 0.9975 instead of 1.05.
        float scale = girl ? 0.95f : 1;

        // The bodies are heavy where a body is: pelvis and chest; the pelvis's strong drag keeps the
        // launch of a foul to a short hop, the limbs' drag lets them trail behind.
        Rigidbody pelvis = Bone(go.transform, "Hips", new Vector3(0, 1.05f, 0) * scale, 12, 60, 0.15f);
        Rigidbody chest = Bone(pelvis.transform, "Chest", new Vector3(0, 0.4f, 0) * scale, 10, 30, 0.15f);
        Rigidbody head = Bone(chest.transform, "Head", new Vector3(0, 0.35f, 0) * scale, 5, 15, 0.12f);
        Rigidbody leftThigh = Bone(pelvis.transform, "LeftUpLeg", new Vector3(-0.1f, -0.05f, 0) * scale, 7, 30, 0.08f);
        Rigidbody leftKnee = Bone(leftThigh.transform, "LeftLeg", new Vector3(0, -0.45f, 0) * scale, 4, 30, 0.06f);
        // Down the leg, 1.05 - 0.05 - 0.45 - 0.4 = 0.15 places each foot. Feet and hands are plain
        // transforms with no body.
        Transform leftFoot = Make("LeftFoot", leftKnee.transform).transform;
        leftFoot.localPosition = new Vector3(0, -0.4f, 0) * scale;
        Rigidbody rightThigh = Bone(pelvis.transform, "RightUpLeg", new Vector3(0.1f, -0.05f, 0) * scale, 7, 30, 0.08f);
        Rigidbody rightKnee = Bone(rightThigh.transform, "RightLeg", new Vector3(0, -0.45f, 0) * scale, 4, 30, 0.06f);
        Transform rightFoot = Make("RightFoot", rightKnee.transform).transform;
        rightFoot.localPosition = new Vector3(0, -0.4f, 0) * scale;
        Rigidbody leftArm = Bone(chest.transform, "LeftArm", new Vector3(-0.2f, 0.25f, 0) * scale, 2.5f, 20, 0.05f);
        Rigidbody leftForeArm = Bone(leftArm.transform, "LeftForeArm", new Vector3(-0.3f, 0, 0) * scale, 1.5f, 20, 0.05f);
        Transform leftHand = Make("LeftHand", leftForeArm.transform).transform;
        leftHand.localPosition = new Vector3(-0.25f, 0, 0) * scale;
        Rigidbody rightArm = Bone(chest.transform, "RightArm", new Vector3(0.2f, 0.25f, 0) * scale, 2.5f, 20, 0.05f);
        Rigidbody rightForeArm = Bone(rightArm.transform, "RightForeArm", new Vector3(0.3f, 0, 0) * scale, 1.5f, 20, 0.05f);
        Transform rightHand = Make("RightHand", rightForeArm.transform).transform;
        rightHand.localPosition = new Vector3(0.25f, 0, 0) * scale;

        character.bodyPelvis = pelvis;
        character.bodyHead = head;
        character.bodyLeftKnee = leftKnee;
        character.bodyRightKnee = rightKnee;
        // The eleven bodies made by Bone: the hands and feet are not among them.
        character.ragdollBodyParts = new Rigidbody[] { pelvis, chest, head, leftThigh, leftKnee, rightThigh, rightKnee, leftArm, leftForeArm, rightArm, rightForeArm };
        character.transformLeftFoot = leftFoot;
        character.transformRightFoot = rightFoot;
        character.transformLeftHand = leftHand;
        character.transformRightHand = rightHand;

        SkinnedMeshRenderer mesh = Make(girl ? "StickgirlMesh" : "StickmanMesh", go.transform).AddComponent<SkinnedMeshRenderer>();
        // There are five material slots, and the last is Gloves for a goalie and Shoes otherwise.
        mesh.sharedMaterials = new Material[] { new Material("Skin"), new Material("Pants"), new Material("Shirt"), new Material("Socks"), new Material(goalie ? "Gloves" : "Shoes") };
        return character;
    }

    // A bone carrying a ragdoll body, kinematic while the animation drives it.
    static Rigidbody Bone(Transform parent, string name, Vector3 localPosition, float mass, float drag, float radius)
    {
        GameObject go = Make(name, parent);
        go.transform.localPosition = localPosition;
        Rigidbody body = go.AddComponent<Rigidbody>();
        body.mass = mass;
        body.drag = drag;
        body.angularDrag = 5;
        // The body is kinematic, so physics does not move it until something clears isKinematic.
        body.isKinematic = true;
        // A radius of 0 would give a body with no collider. Every caller here passes a positive
        // radius.
        if (radius > 0)
            go.AddComponent<SphereCollider>().radius = radius;
        return body;
    }

    // ---------------------------------------------------------------- building blocks

    // A root object, inactive until its scene is complete.
    static GameObject Root(string name)
    {
        GameObject go = new GameObject(name);
        // Inactive objects are neither found by GameObject.Find nor woken, so wiring order inside
        // a builder does not matter; only the Activate order does.
        go.SetActive(false);
        return go;
    }

    // A child placed in its parent's space.
    static GameObject Make(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        // Passing false keeps the child's local values, so the new object starts at its parent's
        // origin.
        go.transform.SetParent(parent, false);
        return go;
    }

    static void Activate(params GameObject[] roots)
    {
        // SetActive(true) wakes each root in turn, so a root can find by name every root listed
        // before it.
        foreach (GameObject go in roots)
            go.SetActive(true);
    }

    // A screen-space canvas of the screen's size; its children are placed in screen pixels.
    static void UiRoot(GameObject go)
    {
        RectTransform rect = go.AddComponent<RectTransform>();
        // The canvas is sized from Screen.width and Screen.height once, when it is built.
        rect.pivot = Vector2.zero;
        rect.sizeDelta = new Vector2(Screen.width, Screen.height);
        go.AddComponent<Canvas>();
    }

    static GameObject Ui(string name, Transform parent, float x = 0, float y = 0, float width = 0, float height = 0)
    {
        GameObject go = Make(name, parent);
        RectTransform rect = go.AddComponent<RectTransform>();
        rect.anchoredPosition = new Vector2(x, y);
        // A width of 0 keeps the default size; the height is applied only together with a positive
        // width.
        if (width > 0)
            rect.sizeDelta = new Vector2(width, height);
        return go;
    }

    static Text Label(Transform parent, string name, string text, float x, float y)
    {
        // Every label gets the same 200x40 box, whatever its text.
        Text label = Ui(name, parent, x, y, 200, 40).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Image Picture(Transform parent, string name, float x, float y, float width, float height)
    {
        Image image = Ui(name, parent, x, y, width, height).AddComponent<Image>();
        // The placeholder texture is the picture's size, truncated to whole pixels.
        image.sprite = BlankSprite(name, (int)width, (int)height);
        return image;
    }

    static Button Press(Transform parent, string name, float x, float y, params UnityAction[] onClick)
    {
        GameObject go = Ui(name, parent, x, y, 160, 60);
        go.AddComponent<Image>().sprite = BlankSprite(name, 160, 60);
        // Listeners are added in argument order, and onClick calls them in that order.
        Button button = go.AddComponent<Button>();
        foreach (UnityAction action in onClick)
            button.onClick.AddListener(action);
        // The child's text is the name without "Button", so "ButtonDemo" shows "Demo". Program
        // finds buttons by object name, not by this text.
        Label(go.transform, "Label", name.Replace("Button", string.Empty), 0, 0);
        return button;
    }

    // A dialog template, inactive (a prefab): callers show copies. Its buttons call its handlers.
    static T BuildDialog<T>(string name) where T : Dialog
    {
        // The root is made through Root and not activated here: callers show copies of it.
        GameObject go = Root(name);
        UiRoot(go);
        T dialog = go.AddComponent<T>();
        dialog.labelTitle = Label(go.transform, "Title", string.Empty, 640, 460);
        dialog.labelText = Label(go.transform, "Text", string.Empty, 640, 380);
        Button left = Press(go.transform, "ButtonLeft", 540, 260, dialog.OnLeftButtonClicked);
        Button right = Press(go.transform, "ButtonRight", 740, 260, dialog.OnRightButtonClicked);
        dialog.panelButtonLeft = left.gameObject;
        dialog.panelButtonRight = right.gameObject;
        // Passing true includes inactive children. The first Text found is the "Label" child that
        // Press adds, because the button itself carries an Image and no Text.
        dialog.labelButtonLeft = left.GetComponentInChildren<Text>(true);
        dialog.labelButtonRight = right.GetComponentInChildren<Text>(true);
        return dialog;
    }

    static GameObject Box(Transform parent, string name, Vector3 localPosition, Vector3 size, float bounciness)
    {
        GameObject go = Make(name, parent);
        go.transform.localPosition = localPosition;
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        // Each box gets its own material, named after the object.
        box.material = Bounce(name, bounciness);
        return go;
    }

    static PhysicMaterial Bounce(string name, float bounciness)
    {
        PhysicMaterial material = new PhysicMaterial(name);
        // Only bounciness is set; the other PhysicMaterial values are left at their defaults.
        material.bounciness = bounciness;
        return material;
    }

    static Sprite BlankSprite(string name, int width, int height)
    {
        // The pivot is the centre. The texture is new and its pixels are never filled in.
        Sprite sprite = Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    static AudioClip Clip(string name, float seconds)
    {
        // The length is truncated to whole samples at 44100 Hz, mono, not streamed.
        // Clip("BallKick", 0.3f) gives 13230 samples.
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }
}
