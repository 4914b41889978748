using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
#if UNITY_IOS || UNITY_ANDROID
using Rewired;
#endif

public class Game : Photon.MonoBehaviour {

  public enum Team {
    NotSet  = 0,
    Team1   = 1,
    Team2   = 2,
  }
  public enum Role {
    Goal = 1,
    Def  = 2,
    Mid  = 3,
    Off  = 4,
  };
  
  public const float HALFX = 45;
  public const float HALFZ = 25;
  public const float BLOCKX = 5;
  public const float BLOCKZ = 5;
  public const float MAXX = 53;
  public const float MAXZ = 31;
  public const float BALLD = 0.25f;
  public const float GOALX = 2.3f;
  public const float GOALY = 3;
  public const float GOALZ = 3.75f;
  public const int distanceTableSize = 450;
  
  public enum Out {
    Goalkick1   = 1,
    Goalkick2   = 2,
    Corner1     = 10,
    Corner2     = 11,
    Throwin1    = 20,
    Throwin2    = 21,
    ThrowinDone = 24,
    PenaltyMiss = 30,
  };
  public enum Reason {
    Goal,
    OutGoal,
    OutCorner,
    OutThrowin,
    Foul,
    HalfTime,
    GameEnd,
    Goalie,
  }
  public static Recorder recorder;
  static string logText = string.Empty;
  
  public int sticks = 3 * 3 + 2 + 11;
  float[] pref_goalie;
  float[] pref_defense;
  float[] pref_offense;   
  Stick[] stick;
  Ball ball;  
  PlayerProfile pp;

  // --- global game data
  public Hud hud;
  public int period = 0;
  public bool overtime = false;  // overtime in progress
  public int hasBall = -1;      // who player this one has the ball
  public int hadBall = -1;      // who players this one hat the ball before
  public int getBall = -1;      // who players should get the ball
  public int lastTouch = -1;    // who played the ball last
  public int passTarget = -1;
  public int chearer = -1;      // stick that cheers after a penalty

  public static float time;             // time of current game in sec
  public float timeStep;
  
  public int timeAdd = 0;       // random add in sec to half time
  public int side;               // which side is defended, left -1 or right 1
  public int goal = 0;           // goal 1 = left side 2 = right side
  public int out_ = 0;           // out 1 = statement for goalkick, 2 = corner
  public int start = 0;          // the match has been started
  public int end = 0;            // the match has been finished
  public int endMatch = 0;      // the whole match has been finished
  public Team won = Team.NotSet;    // who won the game, if !=-1
  public Vector3 outPos;         // coordinates of the ball when it wen't out
  public float timer = 0;               // time in sec for the current ball state
  public float timerSound = 0;          // time for managing crowd sounds
  public float life = 0;                // time for giving sticks some live
  public float timeSincePrepareKickoff = 0;
    
  bool skipIntro;
  public int intro;
  public int kickoff = 0;   // -1 after goal 1 player has ball +1 first kickoff +2 2nd half kickoff +3 overtimekickoff
  public int goalkick = 0;  // 1 or 2 if goalkick is active for 1st. or 2nd. team
  public int corner = 0;    // 1 or 2 if corner  is active for 1st. or 2nd. team
  public int throwin = 0;   // 1 or 2 if throwin is active for 1st. or 2nd. team
  public int penalty = 0;   // 1 or 2 if penalty is active for 1st. or 2nd. team
  public int penaltyStep = 0;
  public int shootout = 0;   // 1st shot begins, 17 shootout ended
  public int foul = 0;       // 1 or 2 if a foul which ends in a penalty was made
  
  // --- player/stick data
  public int[]    hasCtrl;                // 0-3 -> demo|team1|team2|4 players, 4 = currentJoypad for writing into, -1 = autorun
  public float    evalRun  = 0;           // time to reevaluate the run direction
  public float    evalCtrl = 0;           // time to reevaluate the controlling character
  public float    dribbel  = 0;           // seperate drippel for ball
  public float    timeBall = 0;           // time a player has the ball

  // --- extra feature data
  public float    goalieDelay = 0;        // used to prevent goalie from immediately reacting
  public int      goalChearType;

  bool isTutor;
  bool isFastGame;
  bool isSpace;
  bool isShootout;
  bool isSeason;
  bool isParty;
  bool isMultiplayer;
  bool isRecordingSupported;

  Vector3 touchEndNodeSpace = Vector3.zero;
  Vector3 touchEndNodeSpaceSaved = Vector3.zero;
  int touchEndPassTo;

  const int PASS_ = 1;

  const int SHOT_ = 2;

  int direct = 0;
  bool header = false;

  Vector2[]       joyRunTo = new Vector2[5];      // player moves from player-current pos to this pos
  
  int             lastButtonPushed = 0;
  float           lastButtonTime = 0;

  float throwinPassX;
  float throwinPassZ;
  int   throwinPassTo;

  string unlockAchievementAtNextKickoff;
  float deltaTimeForAnalyticsSum = 0;
  int deltaTimeForAnalyticsCount = 0;

  bool userQuit;
  int tutorShown;
  int easyShown;

  public Joypad joypad;
  
  [HideInInspector]
  public int[] stat_score;
  [HideInInspector]
  public int[] stat_ball;
  [HideInInspector]
  public int[] stat_shots;
  [HideInInspector]
  public int[] stat_passes;
  [HideInInspector]
  public int[] stat_passok;
  [HideInInspector]
  public int[] stat_corner;
  [HideInInspector]
  public int[] stat_penalty;
  
  // camera
  public Camera mainCamera;
  public Camera cameraGoal1;
  public Camera cameraGoal2;
  CameraMove cameraMove;
  float cameraShiftX = 0;
  
  float[,] distanceTable;

  // audio
  [Header("Audio Clips")]
  public AudioClip audioClipCrowdExcite;
  public AudioClip[] audioClipWhistle;  // 0=kickOff, 3=endOfMatch
  public AudioClip audioClipWhistleEnd;
  public AudioClip audioClipCrowdFew;
  public AudioClip audioClipCrowdGoal;
  public AudioClip audioClipCrowdAuuu;
  public AudioClip audioClipCrowdDrums;
  public AudioClip audioClipCrowdSing;
  public AudioClip audioClipGlittergun;
  public AudioSource audioSourceDance;

  public GameModeDefinition defaultGameModeDefinition = null;

  public static bool playbackModeActive = false;
  private bool recordedFrame;

  Ball[] balls = null;
  int testBall = 0;
  int testInx = 0;
  
  static Game() {
    logText = string.Empty;
  }

  public static void PlayRecordableAudioClip(AudioClip clip, Vector3 pos, float volume = 1) {
    if (GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.recordingSupported) {
      recorder.RecordAudioClip(clip, volume);
    }
    AudioSource.PlayClipAtPoint(clip, Vector3.zero, volume);
  }

  public void RemoveDelegates() {
    GameEngineAds.OnShowInterstitial -= OnShowInterstitial;
    GameEngineInput.onControllerDisconnected -= OnControllerDisconnected;
  }

  // delegates
  public void OnShowInterstitial() {
    hud.ShowPauseMenu(true);
  }
  
  public void OnControllerDisconnected() {
    hud.ShowTutorDialog("CONTROLLER DISCONNECTED", "Please reconnect the controller and continue with OK.", false);
  }
  
  
  // ------------------------------------------------------------------------------------------------------
	public static void SetPause(bool pause) {
    Time.timeScale = pause ? 0.0f : 1.0f;
  }
  
  // ------------------------------------------------------------------------------------------------------
	public static bool IsPause() {
    return Time.timeScale == 0.0f;
  }  
  
  // ------------------------------------------------------------------------------------------------------
  void Awake() {
    recordedFrame = false;
    
    Resources.UnloadUnusedAssets();
    System.GC.Collect();
  }

  // ------------------------------------------------------------------------------------------------------
  void Start() {
    float[]           matchDuration = new float[] { 4,6,8,16,2 };

    recorder = GameObject.Find("Recorder").GetComponent<Recorder>();
    joypad = GameObject.Find("Hud").GetComponent<Joypad>();
    GameEngineSingleton<GameEngine>.Initialize();
    GameEngineSingleton<GameEngineAudio>.Instance.StopBackgroundMusic();

    GameEngineAds.OnShowInterstitial += OnShowInterstitial;
    GameEngineInput.onControllerDisconnected += OnControllerDisconnected;

    pp = GameEngineSingleton<PlayerProfile>.Instance;
    GameEngineSingleton<GameEngine>.Instance.location = "Game";

    // no controlling player for now     
    hasCtrl = new int[] { -1,-1,-1,-1,-1 };   // 0-3 -> team1, team2, 4 players, (4 = currentJoypad for writing into)

    // called directly from editor? -> set default values
    if (pp.selectedGameModeDefinition == null) {
      Debug.Log("*** test without menu ***");
      if (pp.selectedGameModeDefinition == null) {
        pp.selectedGameModeDefinition = defaultGameModeDefinition;
      }
      pp.selectedGameModeDefinition = pp.gameModeDefinitions.Find(x => x.name.Contains("QuickGame"));
      pp.demo = false;
      pp.level = 1;
      pp.autoRun = false;
      pp.time = 0;
      skipIntro = true;
      pp.players = 2;
      pp.playersTeam[0] = Team.Team1;
      pp.playersTeam[1] = Team.Team1;
    }
    isTutor = pp.selectedGameModeDefinition.gameMode == GameMode.Tutorial;
    isFastGame = pp.selectedGameModeDefinition.gameMode == GameMode.QuickGame;
    isSpace = pp.selectedGameModeDefinition.gameMode == GameMode.Space;
    isShootout = pp.selectedGameModeDefinition.gameMode == GameMode.Shootout;
    isSeason = pp.selectedGameModeDefinition.gameMode == GameMode.Season;
    isParty = pp.selectedGameModeDefinition.partyMode;
    isMultiplayer = pp.players > 1;
    isRecordingSupported = pp.selectedGameModeDefinition.recordingSupported;

    if (isFastGame) {
      if (isParty) {
        GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play", new Dictionary<string, object>() { { "Type", "Quick Game Party" } }, "Play", "Quick Game Party");
      } else if (isMultiplayer) {
        GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play", new Dictionary<string, object>() { { "Type", "Quick Game Multiplayer" } }, "Play", "Quick Game Multiplayer");
      } else {
        GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play", new Dictionary<string, object>() { { "Type", "快速游戏" } }, "Play", "快速游戏");
      }
    }

    if (isTutor) {
      GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play", new Dictionary<string, object>() { { "Type", "教程" } }, "Play", "教程");
    }
    
    if (isShootout) {
      GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play", new Dictionary<string, object>() { { "Type", "Shootout" } }, "Play", "Shootout");
    }

    if (isSeason) {
      if (pp.selectedGameModeDefinition.seasonDefinition.isEM) {
        GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play", new Dictionary<string, object>() { { "Type", "EM" } }, "Play", "EM");
      }
      if (pp.selectedGameModeDefinition.seasonDefinition.isLeague) {
        GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play", new Dictionary<string, object>() { { "Type", "League" } }, "Play", "League");
      }
      if (pp.selectedGameModeDefinition.seasonDefinition.isSeason) {
        GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play", new Dictionary<string, object>() { { "Type", "Season" } }, "Play", "Season");
      }
    }
    
    if (isFastGame || isTutor || isSeason) {
      string difficulty = "Easy";
      switch (pp.level) {
      case 1:
        difficulty = "Normal";
        break;
      case 2:
        difficulty = "Hard";
        break;
      case 3:
        difficulty = "Pro";
        break;
      }
      
      GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Settings",
                               new Dictionary<string, object>() { 
          { "Running", pp.autoRun ? "Automatic" : "Manual" },
          { "Time", ((int)matchDuration[pp.time]) + " min" },
          { "Difficulty", difficulty },
          { "Players", string.Empty + GameEngineSingleton<PlayerProfile>.Instance.players }
        });
    }

    if (isTutor || isShootout) {
      skipIntro = true;
    }

      
    // select default teams, but only first time
    if (pp.selectedTeam1 == null) { 
      pp.selectedTeam1 = pp.teamDefinitions[0];
      pp.selectedTeam2 = pp.teamDefinitions[1];
    }

    // set the background images,  1-5
    int partner = pp.selectedTeam1.no % 5 + 1;
    if (!pp.homeMatch) partner = pp.selectedTeam2.no % 5 + 1;
    if (isSpace) partner = 0;
    
    GameObject locations = GameObject.Find("Locations");
    Location[] loc = locations.transform.GetComponentsInChildren<Location>(true);
    Transform back = null;
    foreach (Location l in loc) {
      l.gameObject.SetActive(false);           // first disable all
      if (l.no == partner) {
        back = l.transform;
      }
    }
    
    // create generated pitch out of bit map  -----------------------------------
    int x_splits = 20;
    int y_splits = 10;
   
    SpriteRenderer sr = back.GetComponent<SpriteRenderer>();
    float width = sr.sprite.bounds.size.x * back.localScale.x;
    float blockWidth = width/x_splits;

    float height = sr.sprite.bounds.size.y * back.localScale.y;
    float blockHeight = height/y_splits;
 
    for (int x=0; x<x_splits; x++) {
      for (int y=0; y<y_splits; y++)  {
        GameObject sprite = new GameObject("Field."+x+"."+y);
        sprite.transform.SetParent(locations.transform);
        sprite.transform.position = new Vector3((-width*0.5f+blockWidth*0.5f + x*blockWidth), back.position.y, (-height*0.5f+blockHeight*0.5f + y*blockHeight));
        sprite.transform.rotation = Quaternion.Euler(90,0,0);
        sprite.transform.localScale = new Vector3(back.localScale.x+0.01f, back.localScale.y+0.01f, back.localScale.z+0.01f);
        sprite.AddComponent<SpriteRenderer>();
        SpriteRenderer psr = sprite.GetComponent<SpriteRenderer>();
        psr.sortingOrder = sr.sortingOrder;
        
        
        float bsx = sr.sprite.rect.width/x_splits;
        float bsy = sr.sprite.rect.height/y_splits;
        Rect brect = new Rect(x*bsx, y*bsy, bsx,bsy);
        psr.sprite = Sprite.Create(sr.sprite.texture, brect, new Vector2(0.5f, 0.5f));
        psr.material = sr.material;
      }
    }
   
    
    // create the sticks  ------------------------------------------------------------
    stick = new Stick[sticks];
    stick[0] = GameObject.Find("Stickman").GetComponent<Stick>();

    for (int i=0; i<sticks; i++) {
      if (i!=0) {
        stick[i] = Instantiate(stick[0]);
      }
      stick[i].KI = i;
      stick[i].life = i * 0.015f;  // leb zeit, so dass nicht alle auf einmal reagieren
      stick[i].timerEvalRun = i * 0.015f;  // leb zeit, so dass nicht alle auf einmal reagieren
      
      stick[i].team = i <= 10 ? Team.Team1 : Team.Team2;
      stick[i].rot3d = stick[i].team == Team.Team1 ? 0 : 180;

      stick[i].active = !isSpace && !isTutor;
      if (isSpace && (i == 0 || i == 2 || i == 3 || i == 8 || i == 9 || i == 11 || i == 13 || i == 14 || i == 19 || i == 20)) {
        stick[i].active = true;
      }
      if (isTutor && (i == 5 || i == 6 || i == 8 || i == 9 || i == 10 || i == 11 || i == 13 || i == 14)) {
        stick[i].active = true;
      }
      stick[i].name = "Stickman/"+stick[i].team+"/KI:"+stick[i].KI;
      stick[i].doStand();

      if (isRecordingSupported) {
        recorder.AddObject(stick[i].transform, RecordObject.RecordFlags.RecordDefaults);
        recorder.AddObject(stick[i].visualParts, RecordObject.RecordFlags.RecordDefaults);
        recorder.AddObject(stick[i].arrow, RecordObject.RecordFlags.RecordTransform | RecordObject.RecordFlags.RecordVisibility | RecordObject.RecordFlags.RecordMaterial);
        recorder.AddObject(stick[i].control, RecordObject.RecordFlags.RecordTransform | RecordObject.RecordFlags.RecordVisibility | RecordObject.RecordFlags.RecordMaterial);
      }
    }                

    // create the ball  ------------------------------------------------------------
    ball = GameObject.Find("Ball").GetComponent<Ball>();

    
    // use the camera
    cameraMove = mainCamera.GetComponent<CameraMove>();
    cameraMove.transform.position = new Vector3(0, cameraMove.basePos.y*1.4f, cameraMove.basePos.z*1.4f);
    cameraGoal1.gameObject.SetActive(false);
    cameraGoal2.gameObject.SetActive(false);

    // set the player abilities
    pref_goalie   = new float[3];
    pref_defense  = new float[3];
    pref_offense  = new float[3];
    float abil = 0.2f;
    if (pp.level==1) abil = 0.25f;
    if (pp.level==2) abil = 0.38f;
    if (pp.level==3) abil = 0.5f;
    
    pref_goalie [1] = (pp.selectedTeam1.goal / 100f) * 0.6f + abil;
    pref_defense[1] = (pp.selectedTeam1.defense / 100f) * 0.6f + abil;
    pref_offense[1] = (pp.selectedTeam1.offense / 100f) * 0.6f + abil;
    
    pref_goalie [2] = (pp.selectedTeam2.goal / 100f) * 0.6f + abil;
    pref_defense[2] = (pp.selectedTeam2.defense / 100f) * 0.6f + abil;
    pref_offense[2] = (pp.selectedTeam2.offense / 100f) * 0.6f + abil;
    
    
    // overtime possible?
    overtime = ((isFastGame && !isParty)
                || isSeason && GameEngineSingleton<SeasonManager>.Instance.isKOPhase(pp.selectedGameModeDefinition.seasonDefinition, pp.selectedTeam1));
    
    
    GameEngineSingleton<GameEngineAudio>.Instance.audioListener = GetComponent<AudioListener>();
    GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.volume = 1;
    

    // init game
    logText = string.Empty;
    
    stat_score    = new int[3];
    stat_ball     = new int[3];
    stat_shots    = new int[3];
    stat_passes   = new int[3];
    stat_passok   = new int[3];
    stat_corner   = new int[3];
    stat_penalty  = new int[3];
        
    intro = 1;
    timeStep = 90 / matchDuration[pp.time];
    
    InitDistanceTable();
   
    preparePeriod();
    if (!isShootout) {
      prepareKickoff();
      hud.ShowPenaltyScore(false);
    } else {
      period = 5;
      preparePenalty();
      hud.ShowPenaltyScore(true);
      shootout = 1;
      foreach (Stick s in stick) {
        s.basePos = s.pos3d = s.runTo;  // move all to penalty positions
      }
    }
    
    if (skipIntro) {
      intro = 0;
      foreach (Stick s in stick) {
        s.pos3d = s.basePos;
      }
      GameObject.Find("TeamFlagLeft").SetActive(false);
      GameObject.Find("TeamFlagRight").SetActive(false);
    }

    if (isRecordingSupported) {
      for (int s=0; s<sticks; s++) {
        foreach (Rigidbody rb in stick[s].animatedCharacter.ragdollBodyParts) {
          recorder.AddObject(rb.transform, RecordObject.RecordFlags.RecordDefaults);
        }
      }
      recorder.AddObject(ball.transform, RecordObject.RecordFlags.Position | RecordObject.RecordFlags.Rotation | RecordObject.RecordFlags.Waypoint);
      recorder.AddObject(ball.shadow1.transform, RecordObject.RecordFlags.RecordDefaults);
      recorder.AddObject(ball.shadow2.transform, RecordObject.RecordFlags.RecordDefaults);
      recorder.AddObject(mainCamera.transform, RecordObject.RecordFlags.RecordDefaults);
    }
  }
  
  public bool isSpecial { get {return kickoff!=0 || goalkick!=0 || corner!=0 || throwin!=0 || foul!=0 || penalty !=0 || shootout != 0 ; }}
  public bool isGameRunning { get { return !isSpecial && out_==0 && goal == 0;} }

  // ------------------------------------------------------------------------------------------------------
  void Update() {
    timer += deltaTime;
    timerSound += deltaTime;
    life  += deltaTime;
    timeSincePrepareKickoff += deltaTime;
    
    if (pp.autoRun) {
      joypad.showControls = false;
      getAutoRunTouch();
    }
    
    if (intro != 0 ) {
      doIntro();  
    } else if (!playbackModeActive) {  
      // game is ready to start
      moveCamera();
      gameStarters();
      checkBall();
      changeControl();
      handlePenalty();
      updateSticks();
      updateTime();
      endPeriodAndGame();
      
      if (isTutor) {
        ShowTutor();
      } else if (pp.level == 0 && !isShootout) {
        ShowEasyGameInfo();
      }

      if (isRecordingSupported && (!IsPause()) && (timeSincePrepareKickoff >= 1)) {
        recordedFrame = true;
        recorder.Record (time, deltaTime);
      }
    }
 }
  
  //-------------------------------------------------------
  // physics System time call, but using the current timestep
  void FixedUpdate() {
    DribbelBall();
  }

  // ------------------------------------------------------------------------------------------------
  // Camera does a call before the next Update();
  public void LateUpdate() {
    if (recordedFrame && isRecordingSupported) {
        recordedFrame = false;
        recorder.RecordNextFrame();
    }
  }
  
  // ------------------------------------------------------------------------------------------------------
  public void TestPhysic() {
    if (hasBall!=-1) {
      stick[hasBall].doFaint();
      getBall = -1;
      hadBall = hasBall;
      hasBall = -1;
      timer = 0;
    }
  }
  
  
  void Tests() {
    cameraMove.Follow(ball.gameObject, 0, cameraMove.basePos.y, cameraMove.basePos.z);
    if(balls == null) {
      balls = new Ball[32];
      balls[0] = ball;
      for (int i=1; i<32; i++) {
        balls[i] = Instantiate(ball);
      }
      for (int i=1; i<16; i++) {
        balls[i].reset(-30, 0, -10 + i*1.5f);
      }
      for (int i=16; i<32; i++) {
        balls[i].reset(-25, 0, -10 + (i-16)*1.5f);
      }
    }
    if (life>=1.2f && testBall < 32) {
      balls[testBall++].shotTo(-HALFX, rnd(-2.2f, 2.2f), 1.8f, false, false);
      life = 0;
    }
  }

  public void OnPlayback(bool playbackMode) {
    if (playbackMode) {
      recorder.SaveObjects();

      for (int s = 0; s < sticks; s ++) {
        stick[s].OnPlayback(playbackMode);
      }

      ball.OnPlayback(playbackMode);
      audioSourceDance.Stop();
    } else {
      recorder.RestoreObjects();

      for (int s = 0; s < sticks; s ++) {
        stick[s].OnPlayback(playbackMode);
      }

      ball.OnPlayback(playbackMode);
    }
    playbackModeActive = playbackMode;
  }

  // -------------------------------------------------------------------------------------------------------------
  void moveCamera() {
    // set the lateral shift for the camera
    if (kickoff!=0) {
      cameraShiftX *= 0.5f;
    } else if (hadBall!=-1) {
      float f = side * -1;
      if ((stick[hadBall].team == Team.Team1 && f > 0 && stick[hadBall].runDir.x < 0) ||
          (stick[hadBall].team == Team.Team1 && f < 0 && stick[hadBall].runDir.x > 0) ) {
        cameraShiftX *= BALLD;
      } else {
        cameraShiftX += ((stick[hadBall].team == Team.Team1 ? 0.5f : -0.5f) * f);
      }
    } 
    cameraShiftX = Mathf.Clamp(cameraShiftX, -12, 12);
    
    if (won != Team.NotSet && timer > 2) {
      cameraMove.Follow(won == Team.Team1 ? stick[6].gameObject : stick[17].gameObject, 0, cameraMove.basePos.y, cameraMove.basePos.z);  
    } else if (penalty != 0 || shootout != 0 || won != Team.NotSet) { 
      cameraMove.Follow(ball.gameObject, 0, cameraMove.basePos.y, cameraMove.basePos.z);  
    } else if (goal != 0) {
      // Camera Goal view
      if (cameraMove.follow != null) {
        Camera next = goal == 1 && side == -1 || goal == 2 && side == 1 ? cameraGoal2 : cameraGoal1;
        cameraMove.TransformTo(next.transform);
      }
    } else {
      // normal camera handling
      cameraMove.Follow(ball.gameObject, cameraShiftX, cameraMove.basePos.y, cameraMove.basePos.z);  
    }
  }

  // -------------------------------------------------------------------------------------------------------------
  void checkBall() {
    if (goal == 0 && out_ == 0 && end == 0 && throwin == 0) {
      if (hadBall!=-1) lastTouch = hadBall;                  
      if (lastTouch==-1) lastTouch = 0;                      // maybe ball was kicked in the match start
      
      // check for goal or ball out on the long side -------------------------------------        
      if (Mathf.Abs(ball.x)>(HALFX+0.375f)) {
        if (Mathf.Abs(ball.x)<=(HALFX+GOALX) && Mathf.Abs(ball.z)<=GOALZ && ball.y<=GOALY) {
          // goal!!
          if (shootout == 0) {
            goal = (side == -1 && ball.x>0) || (side == 1 && ball.x<0) ? 1 : 2;
          } else {
            goal = penalty;
          }
          timerSound = 0;
        } else if (shootout == 0) {
          if (side == -1 && ball.x>0) out_ = stick[lastTouch].team == Team.Team1 ? (int)Out.Goalkick2 : (int)Out.Corner1;
          if (side == -1 && ball.x<0) out_ = stick[lastTouch].team == Team.Team2 ? (int)Out.Goalkick1 : (int)Out.Corner2;
          if (side == 1  && ball.x<0) out_ = stick[lastTouch].team == Team.Team1 ? (int)Out.Goalkick2 : (int)Out.Corner1;
          if (side == 1  && ball.x>0) out_ = stick[lastTouch].team == Team.Team2 ? (int)Out.Goalkick1 : (int)Out.Corner2;
        }
        if (out_ == (int)Out.Corner1 || out_ == (int)Out.Corner2) {
          PlayWhistle(Whistle.Intervention);
        }
      }

      // check for ball out on the short side  -------------------------------------        
      if (ball.z>(HALFZ+BALLD) || ball.z<-(HALFZ+BALLD)) {
        if (shootout == 0) out_ = stick[lastTouch].team == Team.Team1 ? (int)Out.Throwin2 : (int)Out.Throwin1;   
      }
      
      if (isSpace) out_ = 0;
      if (out_!=0 || goal!=0) {
        timer = 0;
        outPos = new Vector3(ball.x, 0, ball.z);
        for (int i=0; i<sticks; i++) {
          stick[i].dontRun = true;        
        }

        if (goal != 0) {
          if (penalty == 1) {
            stat_score[1]++;
            if (!pp.demo && !isTutor && !isShootout && !isParty && !isMultiplayer) {
              unlockAchievementAtNextKickoff = Defs.achievementPenaltyGoal;
            }
          } else if (penalty == 2) {
            stat_score[2]++;
          } else if (goal == 1) {
            stat_score[1]++;
            if (!pp.demo && !isTutor && !isShootout && !isParty && !isMultiplayer) {
              if (stat_score[1] == 1) {
                unlockAchievementAtNextKickoff = Defs.achievementFirstGoal;
              } else if (stat_score[1] == 3) {
                unlockAchievementAtNextKickoff = Defs.achievement3GoalsInGame;
              } else if (stat_score[1] == 5) {
                unlockAchievementAtNextKickoff = Defs.achievement5GoalsInGame;
              }
            }
          } else if (goal == 2) {
            stat_score[2]++;
          }
          if (isParty) {
            if (goal == 1) {
              pp.partyPlayer.goalsSelfRound++;
              pp.partyPlayer.goalsSelfTotal++;
            } else if (goal == 2) {
              pp.partyPlayer.goalsOtherRound++;
              pp.partyPlayer.goalsOtherTotal++;
            }
            GameEngineSingleton<GameEngineStorage>.Instance.Save();
          }
          if (isSpace) {
            PlayRecordableAudioClip(audioClipCrowdFew, Vector3.zero, 1);
          } else if (!isTutor) {
            PlayRecordableAudioClip(audioClipCrowdGoal, Vector3.zero, 1);
            if (!isShootout && shootout == 0) {
              audioSourceDance.PlayDelayed(1);
              recorder.RecordAudioClip(audioSourceDance.clip, 1);
            }
          }
        }
        if ((out_ == (int)Out.Goalkick1 || out_ == (int)Out.Goalkick2)) {
          if (!isTutor && !isSpace) { 
            PlayRecordableAudioClip(audioClipCrowdAuuu, Vector3.zero, 1);
          }
        }
      }
    }

    if (ball.hitPole && isGameRunning) {
      ball.hitPole = false;
      if (!isTutor && !isSpace) { 
        PlayRecordableAudioClip(audioClipCrowdAuuu, Vector3.zero, 1);
      }
      if (hadBall != -1) {
        lastTouch = hadBall;
      }
      getBall = hasBall = hadBall = -1;
    }
  }
  

  // -------------------------------------------------------------------------------------------------------
  void gameStarters() {
    
    HasCtrl(hasBall);
    
    // goal active -> wait for the ball to fall into mid and restart
    if (goal !=0 && end == 0) {                        // set the trigger to end camera at the time  1.4
      if (timer>2) {
        endCam(Reason.Goal);
      }

      // Button press on first controller is enough if there are two human controllers
      Team winner = Team.NotSet;
      if (HasPlayers(Team.Team1) && HasPlayers(Team.Team2)) {
        winner = (Team)goal;
      }

      if (timer>15 || (timer>1 && joypad.ButtonPush(0, true, winner))) {
        endCam(Reason.Goal);
        if (shootout == 0) prepareKickoff();      // new kickoff
      }
    }
    
    // ball is out -> wait for the ball to be in mid and restart
    if (out_!=0 && end == 0) {
      float waitTime = out_==(int)Out.Throwin1 || out_==(int)Out.Throwin2 ? 1 : 3;

      // Button press on first controller is enough if there are two human controllers
      Team winner = Team.NotSet;
      if (out_ == (int)Out.Goalkick1 || out_ == (int)Out.Corner1 || out_ == (int)Out.Throwin1) { // team 1 should restart
        winner = Team.Team1;      
      } else {
        winner = Team.Team2;
      }
      
      if (timer>waitTime || (timer>1 && joypad.ButtonPush(0, true, winner))) {
        if (out_==(int)Out.Goalkick1 || out_==(int)Out.Goalkick2) { 
          endCam(Reason.OutGoal);
          prepareGoalkick(); 
        } else if (out_==(int)Out.Corner1 || out_==(int)Out.Corner2) { 
          endCam(Reason.OutCorner);
          prepareCorner(); 
        } else if (out_==(int)Out.Throwin1 || out_==(int)Out.Throwin2) { 
          endCam(Reason.OutThrowin);
          prepareThrowin(); 
        }
      }
    }
        
    // foul action -> wait until playing players have shown activity
    if (foul!=0 && end==0) {
      if (timer>0.25f && timer < 0.75f) {
        timer += 0.5f;
        PlayWhistle(Whistle.Intervention);
      }
      if (timer>1)  {  
        endCam(Reason.Foul);
      }
      if (timer>2.5f) { 
        penalty = (foul==1 ? 2 : 1); preparePenalty();
      }      
    }
    
    if (isTutor && hadBall != -1 && stick[hadBall].team == Team.Team2 && ball.x < -15) {
      prepareKickoff();
    }
    
    // kickoff ongoing, second player has ball and runs forward
    if (kickoff!=0 || penalty!=0) {
      if (timer > 0.9f) {
        startCam();
      }
    }
    if (kickoff!=0 && timer>=1.0f && timer<1.5f) {
      timer = 1.5f;     
      start = 1;        
      joypad.ButtonReset(0, true);
      PlayWhistle(Whistle.KickOff);
    }  
    
    // allow all players to move into position on side change
    if (period > 1 && kickoff != 0 && start == 0 && joypad.ButtonPush(0, true, Team.NotSet)) {
      foreach (Stick s in stick) {
        s.pos3d = s.runTo;
      }
    }
    
    if (kickoff!=0 || goalkick!=0 || corner!=0 || throwin!=0 || penalty!=0) {
      if (distToRunTo(hasBall) > 0.5f) {
        timer = 0;
      }
      if ((!pp.demo && timer <= 0.5f) || (!HasCtrl(hasBall) && timer <= 2) || (start == 0 && penalty == 0)) {
        joypad.ButtonReset(0, false);  // ignore any buttons for the first frames
        touchEndNodeSpace = Vector3.zero;
      } else {
        // Allow button presses by controlling player or force timeout with real or virtual pass button.
        if (pp.demo || !HasCtrl(hasBall) || timer > 10) {  // start with button, too long processed => just started or started virtual with pass button
          joypad.button1 = Joypad.PUSH_END;  // virtual button for demo mode, autorun or button timeout
        }
      }
    }
    
    if (penalty!=0 && penaltyStep == 0) {
      joypad.ButtonReset(0, false);  // ignore any buttons for the first frames
      touchEndNodeSpace = Vector3.zero;
      int inx = penalty == 1 ? 0 : 11;
      int kickerInx = inx + 9;
      if (distToRunTo(inx) < 0.5f && distToRunTo(kickerInx) < 0.5f) {
        penaltyStep = 1;
      }
      if (penaltyStep == 1) { 
        PlayWhistle(Whistle.KickOff);
      }
      timer = 0;
      out_ = 0;
    }
  }

  // -------------------------------------------------------------------------------------------------------
  void PlayWhistle(Whistle whistle) {
    PlayWhistle(whistle, Vector3.zero);
  }

  // -------------------------------------------------------------------------------------------------------
  void PlayWhistle(Whistle whistle, Vector3 point) {
    switch (whistle) {
    case Whistle.GameEnd:
      PlayRecordableAudioClip(audioClipWhistleEnd, point, 1);
      break;
    case Whistle.KickOff:
      PlayRecordableAudioClip(audioClipWhistle[0], point, 1);
      break;
    case Whistle.Intervention:
      int soundInx = 0;
      if (GameEngineMath.GetRandomBool(90)) { // mostly play an additional random whistle
        int len = audioClipWhistle.Length;
        soundInx = UnityEngine.Random.Range(1, len-1);
      }
      AudioClip clip = audioClipWhistle[soundInx];
      PlayRecordableAudioClip(clip, point, 1);
      break;
    }
  }

  //-------------------------------------------------------
  void changeControl() {
    pp = GameEngineSingleton<PlayerProfile>.Instance;
    // care for human controlling player
    for (int j=0; j<pp.players; j++) {
      if (pp.playersTeam[j] == 0) continue;
      joypad.currentJoypad = j; // for writing into the next core.Joypad
      bool switchToOtherStick = false;
      if (start != 0 && joypad.ButtonPushEnd(1)) { // taste abgelassen?
        switchToOtherStick = joypad.buttonPressTime > 0.0333f && joypad.buttonPressTime < 0.5f;
      }
      if (!isMultiplayer) evalCtrl += deltaTime;
      if (hasBall != hasCtrl[j])         // ball now with another player
      {
        if (evalCtrl >= 2 || switchToOtherStick)   
        {                                   // time has run out since last change, allow free switch of controlling player
                              // or user pressed "2" while no players run to the ball
          if (penalty == 0) { // not in penalty mode -> select the closest player to the ball
            float runForwardFactor = side * -1;
            if (pp.playersTeam[j] == Team.Team2)  runForwardFactor = -runForwardFactor;

            float closest = 9999;
            int closestStickIndex = -1;

            int    firstStickIndex = pp.playersTeam[j] == Team.Team1 ? 0 : 11;
            for (int i=1 + firstStickIndex; i<(11 + firstStickIndex); i++) { // always auto selection but goal keeper                          
              if (!stick[i].active) continue;
              if (switchToOtherStick && HasCtrl(i, false)) continue;  // do not use already controlled stick
              
              float distance = distToBall(i);

              // team already must be home then
              if (hasBall != -1) {
                if (stick[hasBall].team != pp.playersTeam[j]) {
                  if (stick[i].pos3d.x * runForwardFactor > ball.x * runForwardFactor + 5) distance += 20;
                } else {
                  if (stick[i].pos3d.x * runForwardFactor < ball.x * runForwardFactor + 5) distance += 20;
                }
              }      
              
              distance += Mathf.Abs(stick[i].pos3d.z - ball.z) * 1;
                
              if (distance < closest) {
                closest = distance;
                closestStickIndex = i;           
              }
            }
            if (closestStickIndex != -1) SetCtrl(closestStickIndex, j);       
          
            if (!pp.autoRun && switchToOtherStick) {
              joypad.ButtonReset(0, false); // allow the button to be pressed again, maybe with timeout
            }
          }
        }
      }
    }
  }

  //-------------------------------------------------------
  void handlePenalty() {
    if (penalty != 0 && penaltyStep >= 2) {  // penalty is in action
      penaltyStep++;
      int inx = penalty == 1 ? 11 : 0; 
      bool ballGrabbed = false;
      if (!ballGrabbed && Mathf.Abs(stick[inx].pos3d.x - ball.x) < 5*0.08f && Mathf.Abs(stick[inx].pos3d.z - ball.z) < 5*0.25f) {
        if ((ball.x >  0 && ball.velocityX >  0) || (ball.x < 0 && ball.velocityX < 0)) ball.velocityX *= -0.2f;
        ballGrabbed = true;

        // Play sound only once 
        if (chearer == -1) {
          PlayRecordableAudioClip(ball.audioClipBallStop, Vector3.zero, 1);
          PlayRecordableAudioClip(ball.audioClipBallStop, Vector3.zero, 1);
        }
      }
      if (chearer == -1 && shootout != 0 && (ball.flyTime >= 1 || goal != 0 || ballGrabbed || out_ != 0 || ball.x > HALFX+0.5f)) {
        if (goal == 0) {
          PlayRecordableAudioClip(audioClipCrowdGoal, Vector3.zero, 1);
          out_ = (int)Out.PenaltyMiss;
        }

        hud.SetPenaltyResult(penalty, goal != 0, (shootout-1) / 2);
        
        if (goal != 0) {
          chearer = penalty == 1 ? 9 : 20; // current penaltyPlayer
        } else {
          chearer = penalty == 1 ? 11 : 0; // current penaltyGoalie
        }
        
        timer = 0;
        if (stick[chearer].role != Role.Goal) {
          if (shootout != 0 ) {
            RunToBase (chearer);
          } else {
            stick[chearer].runTo.z -= 10;
            for (int i=0; i<sticks; i++) { // step back and chear
              if (goal != 0 && (int)stick[i].team == penalty && stick[i].role != Role.Goal) { // goal chear only
                stick[i].runTo = stick[chearer].pos3d;
                stick[i].runTo.z -= 5;
              } else {
                RunToBase(i);
              }
            }
          }
        }
      }
      if (shootout == 0 && (ball.flyTime >= 1 || ball.hitPole || ballGrabbed)) {
        joypad.Reset();
        penalty = 0;      // penalty Action ends

      }
      
      if (shootout != 0 && ball.flyTime > 2.8f) {
        period++;
        preparePenalty();
        shootout++;
      }
    }
  }
  
  //-------------------------------------------------------
  void updateSticks() {  
    passTarget = -1;
    if (HasCtrl(hasBall) && penalty == 0) {                           // show passline for the player
      passTarget = StickOnUserPassline(hasBall);
    }
    
    // check if ball was brought back into the field, then reset the normal bounce velocity
    if (ball.fixedPos != Vector3.zero) {
      if (out_!=0 || goal!=0) { 
        ball.setVelocity(ball.dir.x*20, 0, ball.dir.z*20); 
      }
    }
    ball.fixedPos = Vector3.zero;      // if there is no stick holing it, it stays free again
    
    // update KI's
    for (int i=0; i<sticks; i++) {
      if (!stick[i].active) {
        int[] co = new int[] {4, 1,8, 3,6, 3,7, 2,9, 5,4, 8,3, 7,1, 4,6, 2,9, 5,2, 3, 0,0,0}; //hintere reihe cl->cr vorne 
        stick[i].pos3d.x = -18.2f + i * 5 * 0.35f  - co[i] * 5 * 0.02f;
        stick[i].pos3d.z = -30 + co[i] * 5 * 0.02f + (isTutor ? 1.75f : isSpace ? -1.75f : 0);
        stick[i].runTo = stick[i].pos3d;
        stick[i].doStand();
        continue;
      } 
      
      if (intro != 0) continue;
      
      if (chearer != -1) { // spieler die zum chearen ihre Positionen eingenommen haben
        if (i == chearer && CCRANDOM_0_1()<0.1f) stick[i].doChear(0);
      } else if (goal != 0) { // chear after a goal
        if (!isTutor) {
          if (i==0 && timerSound>4) {  // generate crow goal noice
            timerSound = 0;
            if (isSpace) {
              PlayRecordableAudioClip(audioClipCrowdFew, Vector3.zero, 1);
            } else {
              PlayRecordableAudioClip(audioClipCrowdExcite, Vector3.zero, 1);
            }
          }
        
          stick[i].dontRun = false;
          if ((int)stick[i].team == goal && stick[i].role != Role.Goal) { // scoring team steps forward 
            if (stick[i].life > 1) {                      // run every 1 sec. to a new place
              stick[i].life = 0;
              stick[i].runTo.Set((ball.x<0 ? -HALFX+7.5f : HALFX-7.5f) + Mathf.Sin(stick[i].KI) * 5 * 1, 0,
                                 -BLOCKZ*2 + Mathf.Sin(stick[i].KI * 1.2f) * 5 * 0.5f);
              if (goalChearType != 0 && distToRunTo(i) < 5) {    // show happyness
                stick[i].doChear(goalChearType);
              }
            }
            if (goalChearType == 0 && CCRANDOM_0_1() < 0.035f) {   // small chance for do show happyness in moving
              stick[i].doChear(0);
            }  
          }
          else {                                          // opposite team stays back
            stick[i].dontRun = true;
            stick[i].defend = 0;
            RunToBase(i);
          }
        } else {
          stick[i].dontRun = true;
          stick[i].defend = 0;
          RunToBase(i);          
        }
      }
      else {
        if (end != 0) continue;
                
        // calculate running directions   -------------------------------------------------------------------------- 
        if (isSpecial) {                    // Special situation -> block everything else before
          SpecialAI(i);                     // set runDir for special case
        } else if (out_==0) {               // player have ball and run forward
          GameAI(i);                        // set runDir for game
        }
        if (!isSpecial && stick[i].faint == 0 && stick[i].trip == 0 && stick[i].standup == 0 && stick[i].goaljump == 0 && stick[i].pass == 0 && stick[i].kick == 0 && stick[i].throwin == 0) {
          Intercept(i);                     // player tries to kick the ball (and maybe get it)?
        }
      }
    }
    
    // if no stick has the ball the next one goes for it
    if (!isSpecial && out_ == 0 && goal==0 && end==0 && hasBall == -1) { 
      GoForBall();
    }
    // if a stick has the ball others chase for it
    if (!isSpecial && out_ == 0 && goal==0 && end==0 && hasBall != -1) {
      Defend();
    } 
  }

  //-------------------------------------------------------
  void updateTime() {  
    // count time for posession
    if (hadBall != -1 && start>0 && end == 0 && !IsPause()) {
      stat_ball[(int)stick[hadBall].team]++;
    }
    
    // wait for first starter, goalie diving, after ball out, wait for kickoff, halftime or in between goal run time
    if (start == 0 || end != 0 || isTutor || shootout != 0 || IsPause()) { // keeping same time
    } else if (isGameRunning) {
      time += (timeStep * deltaTimeFactor);
      deltaTimeForAnalyticsSum += deltaTime;
      ++deltaTimeForAnalyticsCount;
    }  else  { 
      ++time;
    }
      
    // first half is ended -> play half time
    if (period == 1 && end==0 && time >= (45+timeAdd) * 3600) {   
      if (timeAdd == 0) {         // random seconds after ending first half
        timeAdd = (int)(period + CCRANDOM_0_1() * 3.99f);
      } else {
        end = 1;
        timer = 0;
        kickoff = goalkick = corner = throwin = foul = penalty = 0;
        time = (45+timeAdd) * 3600;
        PlayWhistle(Whistle.KickOff);
      }
    }
    float[] minutes = new float[] { 0, 45, 90, 105, 120 };

    // end of a match part is reached
    if (period >= 2 && period <= 4 && end==0 && time >= (minutes[period]+timeAdd) * 3600) {   
      if (timeAdd == 0) {         // random seconds after ending first half
        if (period == 2) {                       // shorter random time for 15 min break
          timeAdd = (int)(period + CCRANDOM_0_1() * 3.99f);
        } else {
          timeAdd = (int)(1 + CCRANDOM_0_1() * 1.99f);
        }
      } else {
        end = 1;
        timer = 0;
        timerSound = 0;
        kickoff = goalkick = corner = throwin = foul = penalty = 0;
        time = (minutes[period]+timeAdd) * 3600;
        if (!overtime || (period == 2 && stat_score[1] != stat_score[2] || period == 4  && stat_score[1] != stat_score[2])) { // end of game
          PlayWhistle(Whistle.GameEnd);
          endMatch = 1;
        } else {  // ongoing game
          PlayWhistle(Whistle.KickOff);
        }
      }
    }
    
    // end of penalty shootout
    if (period >= 5) {
      if ((goal != 0 || out_ != 0)) {
        bool isUnreachable = false;
        if (shootout >= 6 && shootout <= 9) {
          int maxShootoutTeam2GoalsAfter9ShootoutRounds = 5 - (shootout+1) / 2;
          int maxShootoutTeam1GoalsAfter9ShootoutRounds = 5 - shootout / 2;
          if ( stat_score[1] > stat_score[2] + maxShootoutTeam1GoalsAfter9ShootoutRounds 
            || stat_score[2] > stat_score[1] + maxShootoutTeam2GoalsAfter9ShootoutRounds ){
            isUnreachable = true;
          }
        }
        if (((shootout >= 10) && (shootout % 2 == 0)) || isUnreachable) {
          if (stat_score[1] != stat_score[2]) {
            PlayRecordableAudioClip(audioClipWhistleEnd, Vector3.zero, 1);
            shootout = 0;
            end = 1;
            penalty = 0;
            penaltyStep = 0;
            timer = 0;
            timerSound = 0;
            endMatch = 1;
          }
        }
        ball.hitPole = false; // can be set, but we ignore post hit, while end of penalty
      }
    }
    
    // playing game sound
    if (end == 0 && !isTutor) { 
      if (timerSound>5 && timerSound<6) {  // generate crowd noice
        timerSound++;
        PlayRecordableAudioClip(audioClipCrowdSing, Vector3.zero, 1);
      } else if (timerSound>20 && timerSound<21) {  // generate some drumming audiences
        timerSound++;
        PlayRecordableAudioClip(audioClipCrowdDrums, Vector3.zero, 1);
      } else if (timerSound>30) {  // reset timerSound
        timerSound = 0;
      }
    }
  }
  
  //-------------------------------------------------------
  void endPeriodAndGame() {
    // calculate the end game effects
    if (endMatch == 1) {
      endMatch++;
      if (stat_score[1] > stat_score[2]) won = Team.Team1;
      else if (stat_score[2] > stat_score[1]) won = Team.Team2;
      else won = Team.NotSet;  
      
      if (won == Team.Team1 && !pp.demo && !isTutor && !isShootout && !isParty && !isMultiplayer) {
        GameEngineSingleton<SeasonManager>.Instance.submitScoreAndAchievement(pp.selectedTeam1, pp.selectedTeam2, stat_score[1] - stat_score[2], pp.level);
      }
      
        if ((isFastGame || isSpace || isShootout) && !isMultiplayer) {
        GameEngineSingleton<SeasonManager>.Instance.saveTrophy(pp.selectedGameModeDefinition, pp.selectedTeam1, won == Team.Team1 ? SeasonManager.Trophy.Gold : SeasonManager.Trophy.Silver);
      }

      if (!pp.demo && !isTutor && !isShootout && !isParty && !isMultiplayer) {
        float sum = stat_ball [1] + stat_ball [2];
        float ballSide = stat_ball[1];
        float result = ballSide/sum* 100 + 0.5f;
        if (result >= 70f) {
          GameEngineSingleton<GameEngineGameCenter>.Instance.UnlockAchievement(Defs.achievementBallPossession);
        }
      }

      if (isSeason) {
        GameEngineSingleton<SeasonManager>.Instance.simuRound(pp.selectedGameModeDefinition.seasonDefinition, pp.selectedTeam1, pp.selectedTeam2, won, stat_score[1], stat_score[2]);
      }
      
      if (deltaTimeForAnalyticsCount != 0) {
        int avgFPS = (int)(1 / (deltaTimeForAnalyticsSum / deltaTimeForAnalyticsCount));
        avgFPS /= 5;
        avgFPS *= 5;
        GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent(
          "Quality",
          new Dictionary<string, object>() { 
            { "AvgFPS", avgFPS + " FPS" }, 
            { "Quality", "Quality " + GameEngineSingleton<GameEngineQuality>.Instance.GetQualityLevel() }
          }
        );    
      }
    }
    
    // end of game -> wait 2 sec and start chearing show
    if (endMatch == 2 && timer >2) { 
      endMatch++;      
      endCam(Reason.GameEnd); 
      hud.ShowStatsAfterGame();
    }
    
    // show duration with game speed 
    if (end!=0) {
      end++;
      if (timerSound>3) {  // generate crowd noice
        timerSound = 0;
        if (isSpace) {
          PlayRecordableAudioClip(audioClipCrowdFew, Vector3.zero, 1);
        } else {
          PlayRecordableAudioClip(audioClipCrowdExcite, Vector3.zero, 1);
        }
      }
    }
    
    // wait for next half
    if (period >= 1 && end != 0 && endMatch == 0) {
      if (timer > 10 || (timer > 1 && joypad.ButtonPush(0, true, Team.NotSet))) {
        endCam(Reason.HalfTime);
        preparePeriod();
        if (period <= 4) { 
          prepareKickoff(); // for overtime too
        } else  {
          preparePenalty();
          hud.ShowPenaltyScore(true);
          shootout = 1;
        }
        end = 0;
        start = 0;
        // Show Advertising on half time
        if (period == 2 || (overtime && period == 3)) {
          GameEngineSingleton<GameEngine>.Instance.location = "HalfTime";
        }
      }
    }
    
    // ending game actions
    if (end != 0) {
      for (int i=0; i<sticks; i++) {
        if (!stick[i].active) continue;   
          
        stick[i].defend = 0;
        if (period == 1 || stick[i].team != won) { // first half or loosing team walk fast back
          stick[i].dontRun = true;
          if (end > 15+((int)stick[i].role*10)+i*10) {
            if (!isSpace) {
              if (Mathf.Abs(stick[i].pos3d.x) < BLOCKX) { // special case move to mid, if sticks are mid and do not want to walk home
                stick[i].runTo.Set(0, 0, -BLOCKZ*10 - i*5*BALLD);
              } else {
                stick[i].runTo.Set(0, 0, -BLOCKZ*5*1.1f - i*5*BALLD);
              }
            } else {
              stick[i].runTo.Set(-9.1f + i*5*0.18f, 0, -BLOCKZ*2.34f);
            }
          }
        } else if (period >= 2 && won != Team.NotSet) { // second half and winning team doing happy dance
          stick[i].dontRun = false;
          if (stick[i].team == won) {                      // winning team steps forward 
            if (stick[i].life > 1) {                      // run every 1 sec. to a new place
              stick[i].life = 0;
              stick[i].runTo.Set(Mathf.Sin(stick[i].KI) * 5 * 0.75f, 0,
                                 -BLOCKZ + Mathf.Sin(stick[i].KI * 1.2f) * 5 * 0.75f);
            }
            if (CCRANDOM_0_1() < 0.035f) {                      // small chance for do show happyness in moving
              stick[i].doChear(0);
            }  
          }
        }
      }
    }
    
  }
  
  //-------------------------------------------------------
  void preparePeriod() {
    intro = isTutor ? 0 : isSpace ? 0 : 1;
    if (period!=0) intro = 0;

    // base positions (x,z) of the players for kickoff 
    float[] pos = new float[] 
    { 
      0,0,
      -BLOCKZ*5.5f,  -BLOCKZ*3.2f,
      -BLOCKZ*6,  -BLOCKZ*1,
      -BLOCKZ*6,   BLOCKZ*1,
      -BLOCKZ*5.5f,   BLOCKZ*3.2f, 
      -BLOCKZ*3.5f,  -BLOCKZ*2.8f,
      -BLOCKZ*3,  -BLOCKZ*0,
      -BLOCKZ*3.5f,   BLOCKZ*2.8f, 
      -BLOCKZ*1,  -BLOCKZ*2.5f, 
      -BLOCKZ*1,  -BLOCKZ*0,
      -BLOCKZ*1,   BLOCKZ*2.5f,
    };
    pos[0] = -BLOCKZ* (isSpace ? 8.7f : 8.8f); // Keeper position
    Role[] role = new Role[] 
    { 
      Role.Goal, 
      Role.Def, Role.Def, Role.Def, Role.Def,
      Role.Mid, Role.Mid, Role.Mid, 
      Role.Off, Role.Off, Role.Off
    };
    float[] minutes = new float[] { 0, 45, 90, 105, 120 };

    if (period <= 4) time = minutes[period] * 3600;   // in sec.
    period++;
    side = (period % 2 == 1 ? -1 : 1);
    joypad.Reset();
    timeAdd= 0;

    // all sticks start beside the pitch
    for (int i=0; i<11; i++) {
      stick[i].pos3d.Set(   11.85f, 0, -BLOCKZ*8.5f - i*BLOCKZ*0.2f);
      stick[i+11].pos3d.Set(-11.85f, 0, -BLOCKZ*9.0f - i*BLOCKZ*0.2f);
      if (isSpace && period == 1) {
        stick[i].pos3d.Set(-BLOCKZ*0.36f - i*BLOCKZ*0.09f, 0, 0 + i*BLOCKZ*0.2f);
        stick[i+11].pos3d.Set(BLOCKZ*0.36f + i*BLOCKZ*0.09f, 0, 0 - i*BLOCKZ*0.2f);
      }
        
      float scatter = 2;
      if (i==0 || i==11) scatter = 0;
      if (period == 1) {
        stick[i].role = role[i];
        stick[i+11].role = role[i];
      } 
      
      // running to preferred area
      stick[i].runTo.Set(       -pos[i*2]*side + CCRANDOM_MINUS1_1()*scatter, 0, pos[i*2+1] + CCRANDOM_MINUS1_1()*scatter);
      stick[i+11].runTo.Set(     pos[i*2]*side + CCRANDOM_MINUS1_1()*scatter, 0, pos[i*2+1] + CCRANDOM_MINUS1_1()*scatter);

      stick[i].basePos.Set(     -pos[i*2]*side, 0, pos[i*2+1]);
      stick[i+11].basePos.Set(   pos[i*2]*side, 0, pos[i*2+1]);
    }
    
    // set player speed
    for (int i=0; i<sticks; i++) {
      if (stick[i].role == Role.Def || stick[i].role == Role.Mid) {
        stick[i].speed = 0.8f + pref_defense[(int)stick[i].team] * 0.2f;
      } else if (stick[i].role == Role.Off) {
        stick[i].speed = 0.8f + pref_offense[(int)stick[i].team] * 0.2f;
      } else {
        stick[i].speed = 1;
      }
      if (pp.level == 0) {
        stick[i].speed -= 0.15f;
      }
      if (pp.level == 3) {
        stick[i].speed += 0.1f;
      }
    }
  }

  //-------------------------------------------------------
  void prepareKickoff() {

    audioSourceDance.Stop();
    timeSincePrepareKickoff = 0;
    
    if (!string.IsNullOrEmpty(unlockAchievementAtNextKickoff)) {
      GameEngineSingleton<GameEngineGameCenter>.Instance.UnlockAchievement(unlockAchievementAtNextKickoff);
      unlockAchievementAtNextKickoff = string.Empty;
    }
    
    recorder.Reset ();
    for (int i=0; i<sticks; i++) {
      stick[i].doStand();
      stick[i].dontRun = false;
      stick[i].defend = 0;
      RunToBase(i);
      if (goal!=0) { 
        stick[i].pos3d.Set(stick[i].runTo.x, 0, stick[i].runTo.z); // inside football field
      }
    }

    float f = side * -1;
    if (goal == 0 && side == -1 || goal == 2 || isTutor) { // ball goes to the right
      stick[9].runTo.Set(-BLOCKZ*0.25f*f, 0, 0);
      stick[8].runTo.Set(-BLOCKZ*0.15f*f, 0, -BLOCKZ*1.1f);
      stick[20].runTo.Set(  BLOCKZ*2.5f*f, 0, 0);
      if (isSpace) {
        stick[20].runTo.Set(  BLOCKZ*3.5f*f, 0, BLOCKZ*0.5f);
        stick[19].runTo.Set(  BLOCKZ*3.7f*f, 0, -BLOCKZ*0.7f);
      }
      hasBall = 9;  
      hadBall = hasBall;         
      getBall = -1;       
      kickoff = 1;      // team1 has kickoff
      SetCtrl(hasBall);    // first touch control
    } else if (goal == 0 && side ==  1 || goal == 1) { // ball goes to the left
      stick[20].runTo.Set( BLOCKZ*0.25f*f, 0, 0);
      stick[19].runTo.Set( BLOCKZ*0.15f*f, 0, -BLOCKZ*1.1f);
      stick[9].runTo.Set(-BLOCKZ*2.5f*f, 0, 0);
      if (isSpace) {
        stick[9].runTo.Set(-BLOCKZ*3.5f*f, 0, BLOCKZ*0.5f);
        stick[8].runTo.Set(-BLOCKZ*3.7f*f, 0, -BLOCKZ*0.7f);
      }
      hasBall = 20;
      hadBall = hasBall;         
      getBall = -1;      
      kickoff = 2;      // team2 has kickoff
      SetCtrl(hasBall);    // first touch control   
    }
    
    // preset the startup controls
    hasCtrl = new int[] { -1,-1,-1,-1,-1 };   // 0-3 -> demo|team1|team2|4 players
    SetCtrls(new int[] { 9,8, 10,7 });
    SetCtrls(new int[] { 20,21, 19,18 });

    ball.reset(0,0,0);
    
    // replace camera if goal was seen
    if (goal != 0) {
      cameraMove.Reset(); 
    }
    
    // reset values
    goal = out_ = 0;
    goalkick = corner = throwin = 0;
    penalty = penaltyStep = 0;
    timer = 0;
    goalChearType = UnityEngine.Mathf.Clamp(UnityEngine.Random.Range(-1, 3), 0, 3);
  }
  
  //-------------------------------------------------------
  void prepareGoalkick() {
    for (int i=0; i<sticks; i++) {
      stick[i].dontRun = false;
      stick[i].defend = 0;
      RunToBase(i);
    }      
    
    float f = side * -1;
    float Z = (outPos.z>0 ? BLOCKZ : -BLOCKZ)*1.2f;    // keep star 20% inside the field  
    if (out_ == (int)Out.Goalkick1) {
      ball.reset(-(HALFX-5)*f, 0, Z);
      stick[0].runTo.Set(-(HALFX-0.5f)*f, 0,  Z*0.9f);
      hasBall = 0;  
      hadBall = hasBall;         
      SetCtrl(hasBall);
    } else if (out_ == (int)Out.Goalkick2) {
      ball.reset((HALFX-5)*f, 0, Z);
      stick[11].runTo.Set((HALFX-0.5f)*f, 0,  Z*0.9f);      
      hasBall = 11;      
      hadBall = hasBall;         
      SetCtrl(hasBall);
    }

    // reset values      
    goalkick = out_;
    goal = out_ = 0; 
    timer = 0;
    chearer = -1;
  }
  
  //-------------------------------------------------------
  void prepareCorner() {
    // Adjust direction to team which has out of ball. 
    float f = side * -1;
    if (out_ == (int)Out.Corner2) f = -f;

    
    // step back all sticks
    for (int i=0; i<sticks; i++) {
      stick[i].dontRun = false;
      stick[i].defend = 0;
      
      if (stick[i].role == Role.Goal) {
        RunToBase(i);
      } else {
        float back = 0;
        if ((stick[i].team == Team.Team1 && out_ == (int)Out.Corner1) || (stick[i].team == Team.Team2 && out_ == (int)Out.Corner2)) { // outTeam1 goes back to goal
          if (stick[i].role == Role.Def) back = (HALFX-2.5f) * f;
          if (stick[i].role == Role.Mid) back = (HALFX+2.5f) * f;
          if (stick[i].role == Role.Off) back = (HALFX-5) * f;
        }
        if ((stick[i].team == Team.Team1 && out_ == (int)Out.Corner2) || (stick[i].team == Team.Team2 && out_ == (int)Out.Corner1)) { // outTeam2 goes to mid
          if (stick[i].role == Role.Def) back = 10 * f;
          if (stick[i].role == Role.Mid) back = 15 * f;
          if (stick[i].role == Role.Off) back = 15 * f;
        }
  
        float ph = 2;
        float nx = (stick[i].basePos.x + CCRANDOM_MINUS1_1() * ph + back);
        float nz = (stick[i].basePos.z + CCRANDOM_MINUS1_1() * ph);

        stick[i].runTo.Set(nx, 0, nz);
      }
    }

    
    // take away ball as corner, stick will run to position
    float Z = (outPos.z>0 ? BLOCKZ : -BLOCKZ)*4.9f;  // distance from outPos, keep 10% inside the field  
    int sInx = Z > 0 ? 7 : 5;
    if (isSpace) sInx = Z > 0 ? 9 : 8;
    if (isTutor) sInx = Z > 0 ? 6 : 5;
    if (out_ == (int)Out.Corner2) sInx+=11;  // team2
    
    f = side * -1;
    if (out_ == (int)Out.Corner1) {
      ball.reset((HALFX-0.5f)*f, 0, Z);
      stick[sInx].runTo.Set((HALFX+0.5f)*f, 0,  Z*1.1f);
      hasBall = sInx; 
      hadBall = hasBall;         
      SetCtrl(hasBall);              // corner stick -> first touch
      SetCtrl(Z < 0 ? 13 : 14);   // next corner stick
    } else if (out_ == (int)Out.Corner2) {
      ball.reset(-(HALFX-0.5f)*f, 0, Z);
      stick[sInx].runTo.Set(-(HALFX+0.5f)*f, 0,  Z*1.1f);      
      hasBall = sInx; 
      hadBall = hasBall;         
      SetCtrl(hasBall);              // corner stick -> first touch
      SetCtrl(Z < 0 ? 2 : 3);     // next corner stick
    }

    // reset values      
    corner = out_;
    goal = out_ = 0; 
    timer = 0;
    chearer = -1;
  }
  
  //-------------------------------------------------------
  void prepareThrowin() {
    for (int i=0; i<sticks; i++) {
      stick[i].dontRun = false;
      stick[i].defend = 0;
      
      if (stick[i].role == Role.Goal) {
        RunToBase(i);
      } else {
        float back = outPos.x;
        int j = 6;
        if (stick[i].team == Team.Team2) j += 11;
        back = outPos.x - stick[j].basePos.x;

        int k = 8;
        if ((outPos.x < 0 && stick[j].basePos.x < 0) || (outPos.x > 0 && stick[j].basePos.x > 0)) k = 3;
        if (back > BLOCKX*k) back = BLOCKX*k;
        if (back < -BLOCKX*k) back = -BLOCKX*k;

        if (stick[i].role == Role.Mid) back *= 0.8f;
        else if (stick[i].role == Role.Def) back *= 0.7f;
          
        float front = 0;
        if ((stick[i].team == Team.Team1 && out_ == (int)Out.Throwin1) || (stick[i].team == Team.Team2 && out_ == (int)Out.Throwin2)) { // out side is team2 and ball comes from Team1
          front = 5;
        } else { // out side Team1 and ball comes from Team2
          front = -2.5f;
        }
        if (outPos.z < 0) front = -front; // revert diff movements
          
        float ph = 2;
        float nx = (stick[i].basePos.x + CCRANDOM_MINUS1_1() * ph + back);
        float nz = (stick[i].basePos.z + CCRANDOM_MINUS1_1() * ph + front);

        if (nz > HALFZ-BLOCKZ) nz = nz-BLOCKZ; else if (nz < -HALFZ+BLOCKZ) nz = nz+BLOCKZ; // do not allow out of bounce side field

        stick[i].runTo.Set(nx, 0, nz);
      }
    }

    // take away ball as throwin, stick will run to position
    float X = outPos.x;
    float Z = (outPos.z>0 ? BLOCKZ : -BLOCKZ)*6.0f;  // distance from outPos, keep 20% inside the field  
    int kStart = (out_ == (int)Out.Throwin1 ? 1 : 12);
    
    // select the closes team
    float closest = 9999;
    int closestIndex = -1;
    for (int i=kStart; i<(kStart+7); i++) {
      if (!stick[i].active) continue;
      float dist = distance(X, Z, stick[i].pos3d.x, stick[i].pos3d.z);
      if (dist < closest) { closest = dist; closestIndex = i; }
    }
    
    stick[closestIndex].runTo.Set(X, 0,  Z);
    ball.reset(X, 0, Z*0.95f);
    hasBall = closestIndex; 
    hadBall = hasBall;         
    SetCtrl(hasBall);              // throw in stick -> first touch

    // reset values      
    throwin = out_;
    goal = out_ = 0; 
    timer = 0;
  }
  
  //-------------------------------------------------------
  void preparePenalty() {
    int side = 1;
    
    if (foul != 0) { // foul action kicks in
      penalty = foul == 1 ? 2 : 1;
      if (penalty == 1 && this.side == 1) side = -1;
      if (penalty == 2 && this.side == -1) side = -1;
      for (int i=0; i<sticks; i++) {
        if (stick[i].role == Role.Goal) continue;
        float space = Mathf.Abs(stick[i].runTo.z) < BLOCKZ*1.5f ? 5.1f : 5.8f;
        if ((int)stick[i].team == penalty && stick[i].role == Role.Def) space = BLOCKZ*0.8f;
        stick[i].runTo.x = (5 * space + CCRANDOM_MINUS1_1() * 5 * 0.09f) * side;
      }
      
    } else { // normal penalty move to penalty line 
      penalty = (period % 2 == 1 ? 1 : 2);      // left or right side will be punished
      for (int i=0; i<11; i++)  {
        stick[i].runTo.Set(BLOCKX*4.7f+i*5*0.1f + CCRANDOM_MINUS1_1() * 5 * 0.1f, 0, GOALZ + i*5*0.19f + CCRANDOM_MINUS1_1()*5*0.05f);      // bunched side
        stick[i+11].runTo.Set(BLOCKX*4.7f+i*5*0.1f + CCRANDOM_MINUS1_1() * 5 * 0.1f, 0, -BLOCKZ*0.75f - i*5*0.19f + CCRANDOM_MINUS1_1()*5*0.05f);      // bunched side
      }
    }

    // reset positions    
    int goalInx = penalty == 1 ? 0 : 11;
    int kickerNo = 9 + goalInx;
    stick[kickerNo].runTo.Set(MAXZ * side, 0, 0);                // wait for ball
    stick[11-goalInx].runTo.Set((HALFX-1)*side, 0, 0);           // goalie
    
    ball.reset(BLOCKX*7*side, 0, 0);
    
    for (int i=0; i<sticks; i++) {
      stick[i].dontRun = false;
      stick[i].defend = 0;        
    }
    hasBall = kickerNo;   
    hadBall = hasBall;         
    if (penalty == 1) {
      SetCtrl(kickerNo);              // first touch control
      SetCtrl(11);                    // goal caer control
    } else {
      SetCtrl(kickerNo);              // first touch control
      SetCtrl(0);                     // goal caer control
    }

    // reset values      
    foul = 0; goal = out_ = 0; 
    timer = 0;
    penaltyStep = 0;
    chearer = -1;
  }
  
  //-------------------------------------------------------
  int StickOnUserPassline(int who) {
    if (pp.autoRun) {
      return touchEndPassTo;
    }

    Vector2    joy   = joypad.joy;
    joy.Normalize();

    float pasStep = BLOCKX*0.5f;
    float evalStep = 0.1f;
    float minOthers = 1; // radius of player accepting the pass
    float minOwn = pasStep; // radius to decline the pass, if it's own player

    for (int pass=0; pass<2; pass++) {        // first enemy then own team

      float x = stick[who].pos3d.x; float z = stick[who].pos3d.z;
      for (int i=1; i<10; i++) {              // ball step 5/3=1.776, search has to be 10 times in size for accuracy
        x += joy.x * (pasStep + i * evalStep);
        z += joy.y * (pasStep + i *  evalStep);
        float onLine = pass==0 ? minOthers + minOthers * i : minOwn * i;            // minimum allowed distance righthand of the line

        float closest = 9999;
        int    firstStick = stick[who].team == Team.Team1 ? 0 : 11;
        for (int j=0+firstStick; j<(11+firstStick); j++) {
          if (j == who || !stick[j].canRun()) continue;

          float dist = distance(x, z, stick[j].pos3d.x, stick[j].pos3d.z);
          if (dist < onLine) {           
            closest = dist;
            return j;
          }
        } 
      }
    }
    
    return -1;        // not found any suitable stick on the users way to pass the ball
  }

  //-------------------------------------------------------
  void RunToBase(int who) {
    float scatter = 2.5f;
    if (stick[who].role == Role.Goal) scatter = 0;
    
    float nx = (stick[who].basePos.x + CCRANDOM_MINUS1_1() * scatter);
    float nz = (stick[who].basePos.z + CCRANDOM_MINUS1_1() * scatter);

    if (Mathf.Abs(stick[who].runTo.x - nx) > BLOCKX || Mathf.Abs(stick[who].runTo.z - nz) > BLOCKX) {
      stick[who].runTo.Set(nx, 0, nz);
    }
  }
  
  //-------------------------------------------------------
  void getAutoRunTouch() {
    touchEndNodeSpace = Vector3.zero; 
    touchEndPassTo = -1;
    foreach(Touch touch in GameEngineSingleton<GameEngineInput>.Instance.touches) {
      if (touch.phase == TouchPhase.Ended) {
        Vector2 touchEnd = touch.position;
        Ray ray = mainCamera.ScreenPointToRay(touchEnd);
        RaycastHit hit;
        Physics.Raycast(ray, out hit);
        touchEndNodeSpace = hit.point;
        
        for (int i=0; i<BLOCKX*2+1; i++) {             // while to the picked stick
          if (!stick[i].active || i == hasCtrl[0]) continue;   // allow all except for controlling players
          if (distance(stick[i].pos3d.x, stick[i].pos3d.z, touchEndNodeSpace.x, touchEndNodeSpace.z) < BLOCKX) {
            touchEndPassTo=i;
            break;
          }
        }
      }
    }
  }

  //-------------------------------------------------------
  void SpecialAI(int who) {

    HasCtrl(hasBall);
    
    int side = -this.side;
    if (stick[who].team == Team.Team2) side = -side;
    int team = (int)stick[who].team;
    int first = team == 1 ? 0 : 11;
    int last  = team == 1 ? 11 : 0;
    

    if (pp.autoRun) {
      // allow a second press to lengthen the pass
      if (touchEndNodeSpace.x != 0 || touchEndNodeSpace.y != 0) {
        joypad.button2 = Joypad.PUSH_END;
        touchEndNodeSpaceSaved = touchEndNodeSpace;
      }
    }

    // kickoff pass back to next stick
    if (who == hasBall && joypad.ButtonPushEnd(0) && kickoff != 0) {
      int passTo = (kickoff == 1 ? 8 : 19);
      ball.passTo(stick[passTo].pos3d.x, stick[passTo].pos3d.z, 0.6f);
      stat_passes[(int)stick[hasBall].team] ++;

      stick[hasBall].doPass();

      kickoff = 0;                       // kickoff done
      getBall = passTo;         
      hadBall = hasBall;                 // new holder is old runner (kickoff place)
      hasBall = -1;  

      SetCtrl(getBall, joypad.currentJoypad);           // pass back -> first touch
      return;
    }
    
    // Goalkick 
    if (who == hasBall && goalkick!=0) {
      if (joypad.ButtonPushEnd(0) || lastButtonPushed != 0) {
        if (lastButtonPushed == 0) {
          lastButtonPushed = joypad.ButtonPushEnd(1) ? 1 : 2;
          lastButtonTime = joypad.buttonPressTime;
        }
        stick[hasBall].runTo = new Vector3(ball.x, 0, ball.z);    
        hadBall = hasBall;
        if (Mathf.Abs(stick[hasBall].pos3d.x - ball.x) < 0.5f)  {
          int passTo = hasBall;
          if (HasCtrl(hasBall)) {   
            // switch between own goal kick or random 
            if (lastButtonPushed == 2) {  
              passTo = -1;
            } else {
              passTo = StickOnUserPassline(who);                    
            }
          } else {
            // switch between random or highpass 
            if (CCRANDOM_0_1() < 0.5f) { 
              passTo = -1;
            } else {   // pick another stick
              while (passTo==hasBall || !stick[passTo].active) passTo = (int)(CCRANDOM_0_1() * 9.99f) + (goalkick == (int)Out.Goalkick1 ? 1 : 12);
            }
          }
          

          if (passTo != -1) {
            float dist = 0.9f + CCRANDOM_0_1() * 0.2f;
            // For own player, vary the distance by the push duration, 0 for no push, 1 for max push
            if (!pp.autoRun && HasCtrl(hasBall)) {
              float varyDistance = Mathf.Min(0.5f, lastButtonTime / 0.666f * 0.5f);
              dist += varyDistance;
            } else {
              dist += CCRANDOM_0_1() * 0.5f;
            }
            ball.passTo(stick[passTo].pos3d.x, stick[passTo].pos3d.z, dist, true);
            stat_passes[(int)stick[hasBall].team] ++;
          } else {
            float dist = 1.3f;
            
            // User to pick, higher direct distance for high passes
            if (!pp.autoRun && HasCtrl(hasBall)) {
              float higherPassX = stick[hasBall].pos3d.x + joypad.joy.x * 5 * 6;
              float higherPassZ = stick[hasBall].pos3d.z + joypad.joy.y * 5 * 6;
              
              // Add upto 0.5f by the push duration for own team, 0 for no push, 1 for max push
              float varyDistance = Mathf.Min(0.5f, lastButtonTime / 0.666f * 0.5f);
              dist += varyDistance;
              ball.passHigh(higherPassX, higherPassZ, dist);
            } else { 
              dist += CCRANDOM_0_1() * 0.5f;
              ball.passHigh(0, CCRANDOM_MINUS1_1() * HALFZ*0.75f, dist);
            }
          }
          
          stick[hasBall].doPass();
          goalkick = 0;                    // kickoff done
          lastButtonPushed = 0;
          getBall = passTo;         
          hadBall = hasBall;                 // new holder is old runner (kickoff place)
          hasBall = -1;  
          
          SetCtrl(getBall, joypad.currentJoypad);           // pass back -> first touch
        }
        startCam();
        return;
      }
    }
    

    // corner kick -> player runs forward and gets pass
    if (who == hasBall && corner!=0) {
      if (joypad.ButtonPushEnd(0) || lastButtonPushed != 0) {
        if (lastButtonPushed == 0) {
          lastButtonPushed = joypad.ButtonPushEnd(1) ? 1 : 2;
          lastButtonTime = joypad.buttonPressTime;
        }
        if ((corner == (int)Out.Corner1 && joypad.ButtonPushEnd(2)) ||      // team2 pressed head while Cornerkick from team1 
            (corner == (int)Out.Corner2 && UnityEngine.Random.value < 0.75)) {    // headshot in 75% for opposite Team 
          header = true;                                  // -> opponent gets fly
        }
        
        stick[hasBall].runTo = new Vector3(ball.x, 0, ball.z);    
        hadBall = hasBall;  
        if (distToBall(hasBall) < 0.5f)  {
          int passTo = hasBall;
          if (header) {                                   // (opposite team always gets header)
            float closest = 9999;                         // closest to pole
            for (int i=first+5; i<=first+10; i++) {
              float close = Mathf.Abs(stick[i].pos3d.z);
              if (close < closest && stick[i].pos3d.x * side > 30) { closest = close; passTo = i; header = true; } 
            }
          } else if (!pp.autoRun && HasCtrl(hasBall)) {     // choose, who's flying?
            passTo = StickOnUserPassline(who);
            if (passTo != -1 && Mathf.Abs(stick[passTo].pos3d.z) < BLOCKZ*3) { 
              header = true;                                // own stick bounces, is allowed to head 
            }
          } else { // choose a random stick
            while (passTo==hasBall || !stick[passTo].active) passTo = (int)(CCRANDOM_0_1() * 5.99f) + (corner == (int)Out.Corner1 ? 5 : 16);
          }
          
          if (passTo != -1) {
            // pass at 70% distance of center when player runs to the pole otherwise header 
            if (Mathf.Abs(stick[passTo].pos3d.z) > BLOCKZ*2.5f) {
              ball.passTo(stick[passTo].pos3d.x, stick[passTo].pos3d.z, 0.7f + CCRANDOM_0_1()*0.2f, true);
            } else {
              ball.passHeader(stick[passTo].pos3d.x, stick[passTo].pos3d.z);
            }
            stat_passes[(int)stick[hasBall].team] ++;
          } else {
            float ex = 0;
            if (joypad.joy.x == 0) {
              if (joypad.joy.y == 0) ex = ball.z < 0 ? 0.1f : -0.1f;
            }
            float passX = stick[hasBall].pos3d.x + (joypad.joy.x) * 5 * 3;
            float passZ = stick[hasBall].pos3d.z + (joypad.joy.y + ex) * 5 * 3;
            ball.passTo(passX, passZ, 0.7f + CCRANDOM_0_1()*0.2f, true);
          }
          stick[hasBall].doPass();
          stat_corner[(int)stick[hasBall].team]++;

          corner = 0;                    // corner done
          lastButtonPushed = 0;
          getBall = passTo;         
          hadBall = hasBall;                 // new holder is old runner (corner place)
          hasBall = -1;  
          
          SetCtrl(getBall, joypad.currentJoypad);           // pass -> first touch
        }
        startCam();
        return;
      }
    }

    // throw-in -> player runs forward and gets pass
    if (who == hasBall && throwin!=0 && throwin!=(int)Out.ThrowinDone && distToBall(hasBall) < 0.5f*3.3f) { // stick has ball in the hand
      ball.fixedPos = new Vector3((stick[hasBall].animatedCharacter.transformLeftHand.position.x + 
                                   stick[hasBall].animatedCharacter.transformRightHand.position.x) * 0.5f,
                                  ball.y,
                                  (stick[hasBall].animatedCharacter.transformLeftHand.position.z + 
                                   stick[hasBall].animatedCharacter.transformRightHand.position.z) * 0.5f * 0.98f);  // fly behind the stick
      ball.fixedHeight = (stick[hasBall].animatedCharacter.transformLeftHand.position.y + 
                               stick[hasBall].animatedCharacter.transformRightHand.position.y) * 0.5f;
      
      if (throwin == (int)Out.Throwin1 || throwin == (int)Out.Throwin2) {       // inverse y movement for back/front toss
        stick[hasBall].holdingBall = true;       
      }
    }

    if (who == hasBall && throwin!=0 ) {
      if (joypad.ButtonPushEnd(0) || lastButtonPushed != 0) {
        if (lastButtonPushed == 0) {
          lastButtonPushed = joypad.ButtonPushEnd(1) ? 1 : 2;
          lastButtonTime = joypad.buttonPressTime;

          throwinPassTo = 0;  // no pass
          if (HasCtrl(hasBall)) {   
            throwinPassTo = StickOnUserPassline(who);                   // select user or random player
          } else {
            float disX = 999;
            for (float minDist = 4; disX > BLOCKX * minDist; minDist += 0.1f) {
              throwinPassTo = hasBall;
              while (throwinPassTo==hasBall || !stick[throwinPassTo].active) throwinPassTo = (int)(CCRANDOM_0_1() * 9.99f) + (throwin == (int)Out.Throwin1 ? 1 : 12);
              disX = dist2Sticks(hasBall, throwinPassTo);
            }
          }
          
          if (throwinPassTo != -1) {
            throwinPassX = stick[throwinPassTo].pos3d.x;
            throwinPassZ = stick[throwinPassTo].pos3d.z;
          } else {
            float ex = 0;
            if (joypad.joy.x == 0) {
              if (joypad.joy.y == 0) ex = ball.z < 0 ? 0.1f : -0.1f;
            }
            throwinPassX = stick[hasBall].pos3d.x + (joypad.joy.x) * 5 * 3;
            throwinPassZ = stick[hasBall].pos3d.z + (joypad.joy.y + ex) * 5 * 3;

            if (Mathf.Abs(throwinPassX) > HALFX) throwinPassX = 0;
            else if (Mathf.Abs(throwinPassZ) > HALFZ) throwinPassZ = 0;
          }
          
          // look to the pass direction
          stick[hasBall].runTo.x += new Vector2(throwinPassX-stick[hasBall].pos3d.x, throwinPassZ-stick[hasBall].pos3d.z).normalized.x*5;
          stick[hasBall].runTo.z = (stick[hasBall].pos3d.z < 0 ? -BLOCKZ : BLOCKZ)*5.2f;
          
          stick[hasBall].doThrowin();

          stick[hasBall].holdingBall = false;
        }
        if (stick[hasBall].throwin == 2) {          // player was realy releasong the ball
          ball.passTo(throwinPassX, throwinPassZ, 0.7f + CCRANDOM_0_1()*0.2f, false, false);
          stat_passes[(int)stick[hasBall].team] ++;

          getBall = throwinPassTo;
          hadBall = hasBall;                 // new holder is old runner (corner place)
          hasBall = -1;  
          
          throwin = (int)Out.ThrowinDone;                      // do nothing, run to position while beeing ball owner
          SetCtrl(getBall, joypad.currentJoypad);           // pass back -> first touch
        }
        startCam();
        return;
      }
    }
    
    
    if (throwin == (int)Out.ThrowinDone) {  // while player run to position, wait for ball get in
      if (Mathf.Abs(ball.z) < HALFZ && stick[hadBall].throwin == 0) { // thrown after run up ?
        throwin = 0;
        lastButtonPushed = 0;
      }
      return;
    }
    
    
    // penalty Xick -> player runs towards goal and shoots ball
    if(penalty == 1 && timer < 0.5f) joypad.ButtonReset(0, false);  // ignore joypad buttons for first keeper player
    if (who == hasBall && penalty!=0 && penaltyStep == 1) {
      if (joypad.ButtonPushEnd(0) || lastButtonPushed != 0) {
        if (lastButtonPushed == 0) {
          lastButtonPushed = joypad.ButtonPushEnd(1) ? 1 : 2;
          lastButtonTime = joypad.buttonPressTime;
        }
        // HauptElfmeter HauptElfmeter *******************
        stick[hasBall].runTo = new Vector3(ball.x, 0, ball.z);    
        hadBall = hasBall; 
        startCam();
        if (distToBall(hasBall) < 0.5f)  {
          penaltyStep = 2;    // 2: penalty move with holding ball, 1: see single "Goalkick"
          bool isShoot = true;           // 1:15% pass 85% shoot
          float dist    = 0.7f;
          float goalPos;
          
          stat_penalty[team] ++;
          if(HasCtrl(hasBall)) {
            if (lastButtonPushed == 1) isShoot = false;
            float varyDistance = Mathf.Min(0.8f, lastButtonTime / 0.666f * 0.8f);
            dist += varyDistance; 
            if (!pp.autoRun) {
              goalPos = (joypad.joy.y*1.2f + CCRANDOM_MINUS1_1() * 0.2f) * GOALZ;
            } else {
              goalPos = ((touchEndNodeSpaceSaved.z>0 ? 1 : -1) * 0.7f + 0.3f * CCRANDOM_0_1()) * GOALZ;
              dist += 0.2f + CCRANDOM_0_1()*0.5f;
              isShoot = true; // force ball fly
            }
          } else {
            if (CCRANDOM_0_1()<0.3f) isShoot = false; // 70% shoot 30% pass
            
            // manhattan point in the corner (better chance) 50% otherwise
            if (CCRANDOM_0_1()*1.5f < pref_offense[(int)stick[hasBall].team]) {
              goalPos = 3.375f;
              if (CCRANDOM_0_1()>0.5f) goalPos = - goalPos;
            } else { 
              goalPos = GOALZ * CCRANDOM_MINUS1_1();
            }
            
            dist += 0.2f + CCRANDOM_0_1()*0.5f;
          }
          
          
          bool go = false;
          if (dist > 1.3f) { goalPos*=1.5f; go = isShoot; }
                     
          float directionSign = ball.x < 0 ? -1 : 1;
          if (isShoot) {
            ball.shotTo(HALFX * directionSign, goalPos, dist, false, false);          
            if (go) ball.velocityY *= 1.75f;
            stick[hasBall].doKick(false);
          } else {
            ball.passTo(HALFX * directionSign, goalPos, dist, false);
            stick[hasBall].doPass();
          }
          
          getBall = -1;       
          hadBall = hasBall;                 // new holder is old runner
          hasBall = -1;  
          joypad.buttonPressTime = 0;
          lastButtonPushed = 0;
  
          // prepare goalkeeper     
          int goaler = penalty == 1 ? 11 : 0; // other stick
          if (HasCtrl(goaler)) {
            if (!pp.autoRun) {
              goalPos = Mathf.Min(joypad.joy.y, 1) * GOALZ;
            } else {
              goalPos = ((touchEndNodeSpaceSaved.z>0 ? 1 : -1) * 0.7f + 0.3f * CCRANDOM_0_1()) * GOALZ;
            }
          } else {
            bool direct = false;
            if (dist<0.8f && Mathf.Abs(goalPos)<0.8f && !isShoot) {
              direct = true;
            }
            goalPos = (0.5f + CCRANDOM_0_1() * 0.5f) * GOALZ; // random height of the edge
            float dir = CCRANDOM_0_1();
            if (direct) { goalPos = 0; 
            } else if (dir < 0.4f) { goalPos = - goalPos; 
            } else if (dir > 0.6f) { goalPos =   goalPos; 
            } else                 { goalPos *= 0.2f;  }  // in the middle
          }

          
          stick[goaler].runTo.z = goalPos; 
          stick[goaler].doGoalJump(3*0.75f);
        }
        return;
      }
    }
    
    return;
  }

  //-------------------------------------------------------
  void GameAI(int who) {
    int doPass = 0;
  
    // runnow computer player
    if (who != hasBall && who != getBall) {
      RunNoBall(who);
    }
    
    // for for ball
    if (who == hasBall) {
      doPass = RunWithBall(who);
    }
    
    // DO shot / pass
    if (who == hasBall) {
      DoShotPass(who, doPass);
    }     
    
    // Make a header shot
    if (header && getBall != -1) {
      DoHeaderShot(getBall);
    }
        
    // who is happy to get the ball
    if (who == getBall) {
      RunReceive(who);
    }
    
    // check if goalie should run back to loign
    if (getBall == -1 && stick[who].role == Role.Goal) {
      CheckGoalLine(who);
    }
  }

  void RunNoBall(int who) {
    int side = -this.side;
    if (stick[who].team == Team.Team2) side = -side;

    int team = (int)stick[who].team;
    int first = team == 1 ? 0 : 11;
    int last  = team == 1 ? 11 : 0;
    
    float stickX = stick[who].pos3d.x * side;
    float stickZ = stick[who].pos3d.z;
    
    // Reset defend if ball is unknown or in team playing
    if (hasBall == -1 || stick[hasBall].team == stick[who].team) {
      stick[who].defend = 0;
    }
    

    if (stick[who].role == Role.Goal && stick[who].timerEvalRun > 0.15f) {
      // compute running direction of goal keeper  ------------------
      stick[who].timerEvalRun -= 0.15f;
      if (stick[who].goaljump == 0 && stick[who].standup == 0) {
        stick[who].runTo.x = stick[who].basePos.x;
        float goalside = Mathf.Abs(ball.x) > HALFX-7.5f ? 0.6f : 0.3f; // go earlyer to corner
        if (ball.z > BLOCKZ) {
          stick[who].runTo.z = BLOCKZ * goalside;         // increasing value
        } else  if (ball.z < -BLOCKZ) {
          stick[who].runTo.z = -BLOCKZ * goalside;
        } else {
          stick[who].runTo.z = 0;
        }
      }
    }


    // compute other running directions   -------------------- 
    if (stick[who].role != Role.Goal && stick[who].timerEvalRun > 0.3f) {
      stick[who].timerEvalRun -= 0.3f;
      float ballX     = ball.x * side;
      float ballZ     = ball.z; // in middle
      
      // Determine team state
      bool  isMyStick = false;
      bool  isOthers = false;
      if (hadBall != -1) {
        isMyStick = stick[who].team == stick[hadBall].team;
        isOthers = ! isMyStick;
      }
      stick[who].dontWalk = false;
      
      
      // no wingsrun anymore, but keep variable sites
      float onPoles     = 20;     // start space from goal for pole pressing
      float defScreen   = 0;     // follow the ball side of the field (defensive)
      float offScreen   = 0;
      
      
      // others player that have not ball
      float space       = CCRANDOM_0_1() * 5;   // space for player ausweichung
      if (isOthers) {                            // others stick have ball    
        space *= -1;                             // up to 5m, walk normal to ball
        if (stick[who].role == Role.Def) {
          defScreen = -30; offScreen = -20;
        } else if (stick[who].role == Role.Mid) {
          defScreen = -20; offScreen = -5;
        } else if (stick[who].role == Role.Off) {
          defScreen = -10; offScreen =  5;
        }
      } else if (isMyStick) {                    // team player has ball
        if (stick[who].role == Role.Def) {
          defScreen = -30; offScreen =    0;
        } else if (stick[who].role == Role.Mid) {
          space +=  5;
          defScreen = -15; offScreen =  15;
        } else if (stick[who].role == Role.Off) {
          space += 10;
          defScreen = -5; offScreen =  HALFZ;
        }
      }
      
      // walk hor. to ball, if parner (others) or opp. has ball
      if (isOthers || isMyStick) {
        float newX = stickX + ballX/onPoles*(offScreen - defScreen) + space;
        if (              newX > offScreen) newX = offScreen + space;  // left border
        if (              newX < defScreen) newX = defScreen + space;  // right border
        float oldX = stick[who].runTo.x * side;
        if ((isMyStick && (oldX < (newX-5) || oldX > (newX+onPoles))) || 
            (isOthers && (oldX < (newX-onPoles) || oldX > (newX+5)))) {
          stick[who].runTo.x = newX * side;  // too far in front or behind -> rerun
        }
      }      


      // corner sticks in the back
      if (stick[who].role == Role.Off) {
        float Xmax = 0;
        for (int i=last+1; i<last+5; i++) {
          float x = stick[i].pos3d.x * side;
          if (x > Xmax) Xmax = x;
        }
        if (hasBall == -1 && ball.x * side > Xmax) {
          Xmax = 999;
        }        
        if (hadBall != -1 && stick[hadBall].team == stick[who].team) {
          float Xmax2 = stick[hadBall].pos3d.x * side;
          if (Xmax2 > Xmax) Xmax = Xmax2;
        }
        if (stick[who].runTo.x * side > Xmax) 
          stick[who].runTo.x = (Xmax - 0.5f) * side;  // move one step back
      } 
     
      // running to z position
      if (distToBall(who) < onPoles) { // go all out, i'm the next guy for the ball 
        float min         = stick[who].basePos.z-BLOCKZ*1.5f;
        float max         = stick[who].basePos.z+BLOCKZ*1.5f;
        float newZ        = stickZ + ballZ/50*(max-min);   // may go out of top or bottom field scale, see below
        if (newZ > max) newZ = max;
        if (newZ < min) newZ = min;
          
        // update when not already near
        float oldZ        = stick[who].runTo.z;
        if (oldZ < (newZ-2.5f) || oldZ > (newZ+2.5f)) stick[who].runTo.z = newZ;
      }
      else  {   // running to base position, if not already near  
        float oldZ = stick[who].runTo.z;
        float newZ = stick[who].basePos.z + CCRANDOM_MINUS1_1() * 5 * 0.5f;  // some scatter on way back
        if (oldZ < (newZ-2.5f) || oldZ > (newZ+2.5f)) stick[who].runTo.z = newZ; 
      }     
    }
    
    // correct with joypad direction
    if (stick[who].role != Role.Goal && HasCtrl(who) && kickoff==0 && !pp.autoRun) {
      // if controlling player is not near support ball
      if (joypad.joy.x!=0 || joypad.joy.y != 0) {
        // overwrite ti to use the direction
        float newRunX = stick[who].pos3d.x + joypad.joy.x * 5 * BLOCKX/2;
        float newRunZ = stick[who].pos3d.z + joypad.joy.y * 5 * BLOCKZ/2; // dafuer sorgen kurz vor dem lauf, einmal zu errechnen
        stick[who].runTo.Set(newRunX, 0, newRunZ);
        joyRunTo[joypad.currentJoypad] = new Vector2(stick[who].pos3d.x + joypad.joy.x * 5 * BALLD, stick[who].pos3d.z + joypad.joy.y * 5 * BALLD);
      } else if (joyRunTo[joypad.currentJoypad].x!=0 || joyRunTo[joypad.currentJoypad].y != 0) {
        stick[who].runTo.Set(joyRunTo[joypad.currentJoypad].x, 0, joyRunTo[joypad.currentJoypad].y);
        stick[who].dontWalk = false;
      } else {
        stick[who].runTo = stick[who].pos3d;
      }
    }
  }
    
  int RunWithBall(int who) {
    int side = -this.side;
    if (stick[who].team == Team.Team2) side = -side;
    int team = (int)stick[who].team;
    int first = team == 1 ? 0 : 11;
    int last  = team == 1 ? 11 : 0;

    float stickX = stick[who].pos3d.x * side;
    float stickZ = stick[who].pos3d.z;
    
    int   doPass = 0;

    if (stick[hasBall].receive == 0 && stick[hasBall].kick == 0) {   // only play further if stick is not still running to a person
      timeBall += deltaTime;
      stick[hasBall].dontWalk = true;       // run at normal speed with ball
      evalRun -= deltaTime;
      
      bool isAttacking = CCRANDOM_0_1() <= pref_offense[team]/4;
      float shootMinX = BLOCKX * ((isAttacking ? 3.5f : 5) + CCRANDOM_0_1());     // random 3.5 or 5 till 6 or 7 before the pole
      if (stick[hasBall].role == Role.Goal) {
        if (timeBall > 1.5f || Mathf.Abs(stickX) < 40) {   // after 2 sec
          if (UnityEngine.Random.value < 0.5f) { doPass = PASS_; } else { doPass = SHOT_; }
        }
      } else if (evalRun <= 0 && stickX > shootMinX && stickX < (HALFX-2.5f) && Mathf.Abs(stickZ) < BLOCKZ*3) {
        doPass = SHOT_;
      } else if (evalRun <= 0 && CCRANDOM_0_1() * ((int)stick[hasBall].role*1.0f) < timeBall) {
        // check for shorter mid range pass
        for (int i=first; i<first+11; i++) {    
          if (i == who || !stick[i].active) continue;
          if (stick[i].pos3d.x * side > stickX) {
            doPass = PASS_;
            break;
          }
        }
        if (stickX >= (HALFX - 10) && Mathf.Abs(stickZ) > BLOCKZ*3) { 
          doPass = PASS_; 
        }
      } else if (evalRun <= 0 && stickX > (HALFX - 15)) {
        doPass = PASS_;
      } else if (evalRun <= 0) {
        evalRun = 0.333f;                                  // delay runpath calculation
        // candidate run steps (x,z), 999 terminates the list
        int[] step = new int[] {  30,0,  
                                 29,5,  29,-5,  26,10,  26,-10,
                                 22,15,  22,-15,  17,21,  17,-21,  10,27,  10,-27,
                                 0,30,  0,-30,  -22,15,  -22,-15,  -30,0,  999,999 
                                };

        if (stickX > HALFZ) {
          float dir = 0.5f;
          if (stickX > BLOCKZ*7) dir = 1;
          if (stickZ > 0) dir *= -1;                              // -=negative degree
        
          for (int i=0; step[i]!=999; i+=2) {
            float x = step[i];
            float y = step[i+1];
            step[i]   = (int)(Mathf.Cos(dir) * x - Mathf.Sin(dir) * y);
            step[i+1] = (int)(Mathf.Sin(dir) * x + Mathf.Cos(dir) * y);
          }
                                  
        } else {
          int runY = (int)(stick[hasBall].runDir.y * 5 * BALLD);      // i'm running normal toward the pole
          for (int i=0; step[i]!=999; i+=2) {
            if (stickZ > 0) {
              step[i+1] -= runY;
              step[i+1] *= -1;
            } else {
              step[i+1] += runY;
            }
          }
        }
        
        bool isHigherGoal = false;
        if ((stick[hasBall].role == Role.Def && stickX > 10) ||
            (stick[hasBall].role == Role.Mid && stickX > 20) ||
            (stick[hasBall].role == Role.Off && stickX > 35)) {
          isHigherGoal = true;
        }       
        
        int sel = -1;
        for (int i=0; step[i]!=999; i+=2) {
          float offX = step[i] * 5 * 0.033f;       
          float offZ = step[i+1] * 5 * 0.033f;
          if (isHigherGoal && step[i] > 17) continue; // only allow short steps forward
          if (Mathf.Abs(stickX + offX) > (HALFX-2.5f))     continue;  // over right border
          if (Mathf.Abs(stickZ + offZ) > (HALFZ-2.5f))       continue;  // over upper border
          float minDist = 9999;
          for (int j=last; j<last+11; j++) {
            float distInit = distance(stickX+offX, stickZ+offZ, stick[j].pos3d.x*side, stick[j].pos3d.z);
            if (distInit < minDist && dist2Sticks(hasBall, j) > distInit) {
              minDist = distInit;
            }
          }
          if (minDist > 3.5f) {   // check for foes
            sel = i;
            break; 
          }
        }
        
        if (sel != -1) { // found free spot
          float shift = 0; 
          if (pp.level != 0) {  // Shift to the left/right if close to foe on left or right
            float minDistL = 9999;
            float minDistR = 9999;
            for (int j=last+1; j<last+11; j++) {
              float x = stick[j].pos3d.x*side - stickX;           // only near player or in front of it a chance
              if (x > 0 && x < 2.5f) {
                float z = stick[hasBall].pos3d.z - stick[j].pos3d.z;
                if (z < 0 && Mathf.Abs(z) < minDistL) minDistL = Mathf.Abs(z);
                if (z > 0 && Mathf.Abs(z) < minDistR) minDistR = z;
              }
            }
            if      (minDistL < minDistR && minDistL < BLOCKZ) shift = -BLOCKZ;          // nearer do foe (left)
            else if (minDistR < minDistL && minDistR < BLOCKZ) shift =  BLOCKZ;
            if (pp.level == 1) shift *= 0.5f;
            else if (pp.level == 2) shift *= 0.75f;
          }

          stick[hasBall].runTo.Set(stick[hasBall].pos3d.x + step[sel] * side * 5 * 0.05f, 
                       0, 
                       stick[hasBall].pos3d.z + step[sel+1] * 5 * 0.05f + shift);
        } else {
          doPass = PASS_;
        }
      }

      if (stick[hasBall].role == Role.Goal && stick[hasBall].goaljump == 0) {
        if (pp.autoRun || !HasCtrl(hasBall)) {          // autorun or not controller player
          if (evalRun < 0) {
            stick[hasBall].runTo.Set(stick[hasBall].pos3d.x + 5*side, 0, stick[hasBall].pos3d.z);  // goalie step forwards 
            if (pp.autoRun && HasCtrl(hasBall) && stick[hasBall].runTo.x > BLOCKX * -8) { // fix in AutoRun: no bumping
              stick[hasBall].runTo.x = BLOCKX * -8;                                     
            }
          }
        }
      }
    } 
          
    // play the ball dribbeling when normal running or receiving or kicking
    if (stick[hasBall].receive!=0) { 
      dribbel = Mathf.PI * 0.5f;
    } else if (dribbel <= Mathf.PI) {
      dribbel += deltaTime * 10;
    } else if (stick[hasBall].run != 0) { 
      dribbel -= Mathf.PI;
      if (stick[hadBall].curSpeed > 0.1f) {
        PlayRecordableAudioClip(ball.audioClipBallKick, Vector3.zero, 0.3f);
      }
    }

    // goalkepper moves with the ball, jumping around
    if (isGameRunning && stick[hasBall].role == Role.Goal && stick[hasBall].goaljump != 0) {
      ball.fixedPos = new Vector3((stick[hasBall].animatedCharacter.transformLeftHand.position.x + 
                                   stick[hasBall].animatedCharacter.transformRightHand.position.x) * 0.5f,
                                  ball.y,
                                  (stick[hasBall].animatedCharacter.transformLeftHand.position.z + 
                                   stick[hasBall].animatedCharacter.transformRightHand.position.z) * 0.5f * 0.98f);  // fly behind the stick
      ball.fixedHeight = (stick[hasBall].animatedCharacter.transformLeftHand.position.y + 
                               stick[hasBall].animatedCharacter.transformRightHand.position.y) * 0.5f;
    }

    // users movement over joypad too, if he has the ball 
    if (!pp.autoRun && stick[hasBall].receive == 0 && stick[hasBall].kick == 0 && stick[hasBall].goaljump == 0 && HasCtrl(who)) {
      // joypad change running directions  
      if ((joypad.joy.x!=0 || joypad.joy.y!=0 || joypad.ButtonPushStart(0)) && !joypad.ButtonPushAfterStart(0)) {
        float newRunX = stick[who].pos3d.x + joypad.joy.x * 5 * BLOCKX*0.5f;
        float newRunZ = stick[who].pos3d.z + joypad.joy.y * 5 * BLOCKZ*0.5f; 
        stick[who].runTo.Set(newRunX, 0, newRunZ);
        // button pushed towards button direction
        float inverseBallSpeed = joypad.ButtonPush(0, false, Team.NotSet) ? 90 : 2.5f;
        joyRunTo[joypad.currentJoypad] = new Vector2(stick[who].pos3d.x + joypad.joy.x * inverseBallSpeed, stick[who].pos3d.z + joypad.joy.y * inverseBallSpeed);
      } else if (joyRunTo[joypad.currentJoypad].x!=0 || joyRunTo[joypad.currentJoypad].y != 0) {
        stick[who].runTo.Set(joyRunTo[joypad.currentJoypad].x, 0, joyRunTo[joypad.currentJoypad].y);
        stick[who].dontWalk = false;
      } else {
        stick[who].runTo = stick[who].pos3d;
      }
    }
    
    return doPass;    
  }
    
  //-------------------------------------------------------
  // keep the ball in front of the dribbling stick
  void DribbelBall() {
    if (isGameRunning && hasBall != -1) {
      if (stick[hasBall].run!=0 || stick[hasBall].receive!=0 || stick[hasBall].pass!=0 || stick[hasBall].kick!=0) {
        float radius = BLOCKX*0.12f;
        ball.fixedPos = new Vector3((ball.x  + stick[hasBall].pos3d.x + Mathf.Cos(CC_DEGREES_TO_RADIANS(stick[hasBall].rot3dnow)) * (radius + Mathf.Sin(dribbel) * radius)) * 0.5f,
                                     ball.y, 
                                    (ball.z + stick[hasBall].pos3d.z - Mathf.Sin(CC_DEGREES_TO_RADIANS(stick[hasBall].rot3dnow)) * (radius + Mathf.Sin(dribbel) * radius)) * 0.5f);

        ball.fixedHeight = BALLD * 1.5f;

        if (stick[hasBall].role == Role.Goal && Mathf.Abs(ball.fixedPos.z) < GOALZ) { // restrict sticks in goal
          ball.fixedPos.x = Mathf.Clamp(ball.fixedPos.x, -44.55f, 44.55f);
        }
      }
    }
  }
  

  //-------------------------------------------------------
  void DoShotPass(int who, int doPass) {
    int side = -this.side;
    if (stick[who].team == Team.Team2) side = -side;
    int team = (int)stick[who].team;
    int first = team == 1 ? 0 : 11;
    int last  = team == 1 ? 11 : 0;
    
    float stickX = stick[who].pos3d.x * side;
    float stickZ = stick[who].pos3d.z;
    
    if (HasCtrl(hasBall)) {
      doPass = 0;
      if (!pp.autoRun) {                       // force action for test
        if (joypad.ButtonPushEnd(0)) {                // release (stick can stop, if in run state would be better)
          if (stick[hasBall].canRun()) {
            if (joypad.ButtonPushEnd(1)) {
              doPass = PASS_;
            } else if (joypad.ButtonPushEnd(2)) {
              doPass = SHOT_;
            }
            joypad.ButtonReset(0, false);
            direct = 0;
          }
        }
        if (direct > 0) {
          if (direct == 1) {
            doPass = PASS_;
          } else if (direct == 2) {
            doPass = SHOT_;
          }
          joypad.ButtonReset(0, false);
          direct = 0;
        }
      } else {
        if (touchEndNodeSpace.x != 0 || touchEndNodeSpace.y != 0) {
          if ((side == 1 && touchEndNodeSpace.x > HALFX) || (side == -1 && touchEndNodeSpace.x < -HALFX)) {
            doPass = SHOT_;
          } else if (touchEndPassTo != -1) {
            doPass = PASS_;
          }
          touchEndNodeSpaceSaved = touchEndNodeSpace;
        }
      }
    }
    if (doPass == SHOT_ && stick[hasBall].kick == 0) {
      stick[hasBall].doKick(ball.y > 2.4f); // how high is the ball when player wants to shoot it?
      
    } else if (stick[hasBall].kick!=0 && stick[hasBall].timer > 0.1f) {
      float goalX = HALFX * side;     // X-cords of your target goal
      float goalZ = 0;
      if (HasCtrl(hasBall)) {       // his horizontal position should influence goalZ
        if (!pp.autoRun) {
          goalZ = Mathf.Clamp(joypad.joy.y * 1.75f, -1, 1) * GOALZ*0.9f;
        } else {
          goalZ = ((touchEndNodeSpaceSaved.z>0 ? 1 : -1) * 0.6f + 0.3f * CCRANDOM_MINUS1_1() ) * GOALZ;
        }
      } else {  
        if (CCRANDOM_0_1()*1.5f <  pref_offense[team]) {
          goalZ = 3.375f;  
          if (stickZ < 0) goalZ = -goalZ;
          if (CCRANDOM_0_1()>0.7f) goalZ = -goalZ;                 // 30% get edge of the manhatten point
        } else { 
          goalZ = GOALZ * CCRANDOM_MINUS1_1();  
        }        
      }

      // increase chance of success by kicking the ball when its nicer located
      float dis = distance(stick[hasBall].pos3d.x, stick[hasBall].pos3d.z, goalX, goalZ);
      dis *= 0.1f;
      // kick distance (random)
      float newShootDistance     = 0.8f + timeBall * 1 ;       // the longer ball owner, the better the shot
      float maxDistance          = 0.8f + pref_offense[team] * 0.6f;  // better offense the better acutal max kick distance
      if (newShootDistance > maxDistance) newShootDistance = maxDistance;  // clip the bonus for a long dribbel
      
      if (HasCtrl(hasBall) && !pp.autoRun) {
        float varyDistance = Mathf.Min(0.5f, joypad.buttonPressTime / 0.666f * 0.5f);
        newShootDistance += varyDistance;
      } else {
        newShootDistance += Mathf.Clamp(timeBall * BALLD, 0, 0.5f); // up to 0.5 for AI-Opponent
      }

      // precision of shot depends by "offence knowledge" of player
      float precision = (1.5f - pref_offense[team]) * newShootDistance;

      // Shoot power is lower  when running into a direction
      bool isMoveAhead = false;
      if        (team == (int)Team.Team1) {
        if ((stick[hasBall].runDir.x < -0.1f && this.side < 0) ||
            (stick[hasBall].runDir.x >  0.1f && this.side > 0) ) {
          isMoveAhead = true;
        }
      } else if (team == (int)Team.Team2) {
        if ((stick[hasBall].runDir.x > -0.1f && this.side < 0) ||
            (stick[hasBall].runDir.x <  0.1f && this.side > 0) ) {
          isMoveAhead = true;
        }
      }
      if (Mathf.Abs(ball.x - goalX) < 30) {
        if (isMoveAhead) newShootDistance *= 0.75f;
        
        bool goalLine = false;
        float dist = (Mathf.Abs(ball.x - goalX) - (BLOCKZ*3)) / 35;
        if (newShootDistance > 1.2f && CCRANDOM_0_1() < dist) {
          goalLine = true;
        }
        
        // accuracy on pass/kick
        float z = goalZ + CCRANDOM_MINUS1_1() * dis * precision;
        ball.shotTo(goalX, z, newShootDistance, false, goalLine);          // Shooting to the goal
                
        stat_shots[(int)stick[hasBall].team]++;
        
        if (!isTutor && !isSpace) {
          PlayRecordableAudioClip(audioClipCrowdExcite, Vector3.zero, 1);
        }
        
        int other = team == 1 ? 11 : 0;     
        getBall = other;
        
        if (who == hasBall) {
          hadBall = who;
          hasBall = -1;
        }
        
        goalieDelay = 0.1f + CCRANDOM_0_1() * (1.2f - pref_goalie[team]) * 0.2f;   // delay reaction with an offset 10% (of toughness) often delay
        if (CCRANDOM_0_1()>0.95f) goalieDelay += 0.1f;                            // additionaly delay in 5% of deflections to simulate 
        
      } else {
        // too far from goal -> high pass forward
        float passX = side; float passZ = UnityEngine.Random.value * 0.75f;      // random pass forward
        if (HasCtrl(hasBall)) {
          if (joypad.joy.x == 0) {
            if (joypad.joy.y == 0) joypad.joy = new Vector2(side, joypad.joy.y);
          }
          passX = joypad.joy.x;
          passZ = joypad.joy.y;
        }
        float overlineX = stick[hasBall].pos3d.x + passX * 5 * 5.5f;
        float overlineZ = stick[hasBall].pos3d.z + passZ * 5 * 5.5f;
        ball.passHigh(overlineX, overlineZ, newShootDistance);
        getBall = -1;
        // normal pass does instant switch to receiving side
        hadBall = hasBall;
        hasBall = -1;      // new holder is old runner
      }
      
      if (stick[hadBall].role == Role.Goal) {
        endCam(Reason.Goalie);
        startCam();
      }

      
      // PASS passreceive control goes to r.oldrunner -> new runner 
    } 
    if (doPass == PASS_) {
      int passTo = -1;                              // first all sticks are candidates
      header = false;
      // header try in the opponent half near the side line
      if (stick[hasBall].pos3d.x * side > 20 &&
          Mathf.Abs(stick[hasBall].pos3d.z) > BLOCKZ*3) {
        bool up   = stick[hasBall].pos3d.z < 0 && joypad.joy.y >  BLOCKZ/10;    // north player runs in positiv z direction
        bool down = stick[hasBall].pos3d.z > 0 && joypad.joy.y < -BLOCKZ/10;    // south player runs in negativ z direction
        if (!HasCtrl(hasBall) || up || down) {
          float closest = 9999;                         // select the stick that's next to the opp. goalkick
          for (int i=first+5; i<=first+10; i++) {
            if (i == hasBall || !stick[i].active) continue;
            float close = Mathf.Abs(stick[i].pos3d.z);
            if (close < closest && stick[i].pos3d.x * side > 30) { closest = close; passTo = i; header = true; }
          }
        }
      }      
      
      if (passTo == -1 && HasCtrl(hasBall)) {
        passTo = StickOnUserPassline(who);
      } else if (passTo == -1) {
        // general target list
        float closest = 9999;                         // select the stick that's closest to the ball      
        float farthest = 0;                           // select the stick that's farthest away from the ball      
        bool isLong = CCRANDOM_0_1() <= pref_offense[team]/2 &&  !(stick[hasBall].role == Role.Off);  // random long ball by prefs 
        for (int i=first+1; i<(first+11); i++) {
          if (i == who || !stick[i].active) continue;
          
          if (stick[hasBall].role == Role.Off || stick[i].role >= stick[hasBall].role || isLong) {       // prevents passing backwards
            if (stick[i].pos3d.x * side >= stickX) {                       // only to a stick that's more in front
              float distance = dist2Sticks(who, i);
              if (!isLong && distance < closest && distance > GOALZ) { closest = distance; passTo = i; }
              else if (isLong && distance > farthest && distance < 40 ) { farthest = distance; passTo = i; }
            }
          }
        }
        
        // select another stick
        if (passTo == -1) {
          closest = 9999;
          for (int i=first+1; i<(first+11); i++) {
            if (i == who || !stick[i].active) continue;
            
            if (stick[i].role <= stick[hasBall].role + 1) {
              float distance = dist2Sticks(who, i);
              if (distance < closest) { closest = distance; passTo = i; }
            }
          }
        }
      }
            
      stick[hasBall].doPass();
      float varyDistance = Mathf.Min(0.75f, joypad.buttonPressTime / 0.666f * 0.75f);

      if (passTo != -1) {
         // Pass accuracy can be better when defender kicks off the ball
        float dis = dist2Sticks(hasBall, passTo);
        dis *= BALLD;
        float newShootDistance = 0.4f + timeBall * 1;                 // the longer ball owner, the better the shoot is
        
        float maxDistance      = 0.6f + pref_offense[team] * 0.5f;    // better offense the better acutal max kick distance
        if (stick[hasBall].role == Role.Goal) maxDistance = 0.7f; // limit keeper shot to 14m max, avoid own goals
        if (newShootDistance > maxDistance) newShootDistance = maxDistance;  // clip the bonus for a long dribbel

        float precision = 1.5f - pref_offense[team]; // 50-150%
        
        if (HasCtrl(hasBall) && !pp.autoRun) {
          precision = 0.5f;  // good pass into a direction
          newShootDistance += varyDistance;
        } else {
          newShootDistance += Mathf.Clamp(timeBall * BALLD, 0, 0.5f); // up to 0.5 for AI-Opponent
        }
        float passX = 0;
        if (!header) {
          passX = dis * side * 2.5f / newShootDistance;  // default: add x Meters in front
          if (Mathf.Abs(ball.x - stick[passTo].pos3d.x) < Mathf.Abs(ball.z - stick[passTo].pos3d.z)) passX*=BALLD;  // add less N-S Pass is to diagonal (16->4) 
          passX = Mathf.Clamp(passX, -10, 10);  
        }                 

        float x = stick[passTo].pos3d.x + CCRANDOM_MINUS1_1() * dis * precision + passX;
        float z = stick[passTo].pos3d.z + CCRANDOM_MINUS1_1() * dis * precision;

        if (!header) {
          ball.passTo(x, z, newShootDistance); 
        } else {
          ball.passHeader(x, z);
        }
        stat_passes[(int)stick[hasBall].team] ++;
      } else {                                        // Find new goal into the screen direction with an offset from the player for a max pass distance
        float bx, bz;
        float newShootDistance = 0.7f + CCRANDOM_0_1() * 0.2f;
        if (HasCtrl(hasBall) ) {
          bx = stick[hasBall].pos3d.x + joypad.joy.x * 5 * 3;
          bz = stick[hasBall].pos3d.z + joypad.joy.y * 5 * 3;
          newShootDistance += varyDistance;
        } else {                                         // find forward passing direction (thinking in X Direction)
          bx = stick[hasBall].pos3d.x + (5) * side;
          bz = CCRANDOM_MINUS1_1() * 5 * BALLD;
        }
        ball.passTo(bx, bz, newShootDistance, false);
      }
      
      // PASS passreceive control goes to r.oldrunner -> new runner 
      getBall = passTo;        // getBall is cleared in RunReceive
      hadBall = hasBall;
      hasBall = -1;      // new holder is old runner

      SetCtrl(getBall, joypad.currentJoypad);  // maybe controller switch
      
      if (stick[hadBall].role == Role.Goal) {
        endCam(Reason.Goalie);
        startCam();
      }
    }
  }
  
  //-------------------------------------------------------
  void DoHeaderShot(int who) {
    int side = -this.side;
    if (stick[who].team == Team.Team2) side = -side;
    int team = (int)stick[who].team;
    int first = team == 1 ? 0 : 11;
    int last  = team == 1 ? 11 : 0;
    
    float stickX = stick[who].pos3d.x * side;
    float stickZ = stick[who].pos3d.z;

    if (stick[who].kick == 2 && stick[who].timer > 0.3f && distToBall(who)<BLOCKX*0.2f && ball.y > GOALY*0.9f && ball.y < GOALY*1.5f) {
      
      float goalX = HALFX * side;     // X-cords of your target goal
      float goalZ = 0;
      if (!pp.autoRun && HasCtrl(who)) {       // his horizontal position should influence goalZ
        goalZ = Mathf.Clamp(joypad.joy.y * 1.75f, -1, 1) * GOALZ*0.9f;
      } else {  
        if (CCRANDOM_0_1()*1.5f <  pref_offense[team]) {
          goalZ = 3.375f;  
          if (stickZ < 0) goalZ = -goalZ;
          if (CCRANDOM_0_1()>0.7f) goalZ = -goalZ;                 // 30% get edge of the manhatten point
        } else { 
          goalZ = GOALZ * CCRANDOM_MINUS1_1();  
        }        
      }
      
      ball.shotTo(goalX, goalZ, 1.2f, CCRANDOM_0_1() * 1.2f < pref_offense[team], false);          // Shooting to the goal
      stat_shots[(int)stick[who].team]++;
      
      if (!isTutor && !isSpace) {
        PlayRecordableAudioClip(audioClipCrowdExcite, Vector3.zero, 1);
      }
      
      int other = team == 1 ? 11 : 0;
      getBall = other;
      hadBall = who;
      hasBall = -1;
      
      goalieDelay = 0.1f + CCRANDOM_0_1() * (1.2f - pref_goalie[team]) * 0.2f;   // delay reaction with an offset up to 200ms, because he's jumping in the air
      if (CCRANDOM_0_1()>0.95f) goalieDelay += 0.1f;                            // additionaly delay in 5% of deflections to simulate
      
      header = false;          // player has no more danger of headed a ball
    } 
    
    if (ball.flyTime > 1 && ball.bounce) {
      header = false;          // ball can not be headed anymore
    }
    
  }
  
  //-------------------------------------------------------
  void RunReceive(int who) {
    int side = -this.side;
    if (stick[who].team == Team.Team2) side = -side;
    int team = (int)stick[who].team;
    

    // select "goal stick" -- make him wait at the closest point to his current position, where later the trajectory will really meet the goal line    
    float stickX = stick[who].pos3d.x * side;
    float stickZ = stick[who].pos3d.z;
   
    if (out_ == 0) {
      // check receive timepoints  -------------------------------------------------
      float closestDistance  = 999;
      int   closest          = -1;
      for (int i=0; i<Ball.PREV_STEPS; i+=5) {
        // ball hits goal line on precitable runtime  -> must do erlyer -> -1
        float dist = distance(stick[getBall].pos3d.x, stick[getBall].pos3d.z, ball.preview[i].x, ball.preview[i].z);
        if (stick[getBall].role == Role.Goal) { 
          if (Mathf.Abs(ball.preview[i].x) > HALFX || dist < 0.25f*5) {
            closest = i-1;
            break;
          }
        } else {
          float spaceX = Mathf.Abs(stick[getBall].pos3d.x - ball.preview[i].x);  // distance between potential and real XZ direction
          float spaceZ = Mathf.Abs(stick[getBall].pos3d.z - ball.preview[i].z);        
          dist += spaceZ * 10;                                                // smallest XZ distance shall get preference (walk straigth to ball)
          // prefer a shorter the way (sprit the departe) when runninf in Z side, 
          if (ball.preview[i].x * side < stick[getBall].pos3d.x * side) {
            if (spaceX > spaceZ && ball.speed > 15) {
              dist += 5;
            } 
          }

          if (dist < closestDistance) {
            closestDistance = dist;
            closest = i;
          }
        }
      }
      
      // handle goalie who jumps to ball -----------------------------------------
      if (stick[getBall].role == Role.Goal) {
        goalieDelay -= deltaTime;                                // delay his reaction time
        if (goalieDelay <= 0 && closest >= 0) {             // when delay is over and ball is determinable
          stick[getBall].runTo.Set(ball.preview[closest].x, 0, ball.preview[closest].z);     // jump to ball
          stick[getBall].dontWalk = true;                                             // run at double speed
          float gap = BLOCKX*0.15f;                 // jump to 2.5 middle before goal
          stick[getBall].runTo.x = Mathf.Clamp(stick[getBall].runTo.x, -BLOCKX*9 + gap, HALFX-gap);
          stick[getBall].runTo.z = Mathf.Clamp(stick[getBall].runTo.z, -BLOCKZ, BLOCKZ);
          if (closest < 25) stick[getBall].doGoalJump(0);          // do jump by run distance
        }
        
        // enough close to ball height -> catching with big chance / STRENGTH +? increase chance for deflect
        if (distToBall(getBall) < 1 && ball.y<3.6f) {
          bool caught = false;
          // stick and ball height similar -> do catch & hold it with "ball saver" chance (GOALIE higher value)
          if (ball.speed < 35 || CCRANDOM_0_1() < pref_goalie[team] * 0.4f) {
            if (ball.y<3) {
              ball.velocityX = 0; ball.velocityY = 0; ball.velocityZ = 0;
              getBall = -1;
              hasBall = who;
              hadBall = who;
              SetCtrl(hasBall);
              caught = true;
            }
          }
          
          // Do manhattan defense
          if (!caught && CCRANDOM_0_1() < 0.9f) {
            float randX = rnd(-0.2f, 0.2f);
            float randZ = rnd(-0.2f, 0.2f);

            // should a goal keeper deflect the ball straight forward or dead forward?
            bool isWake = CCRANDOM_0_1() < pref_goalie[team] - 0.1f; // the higher the less flaw he'll do 
          
            if (isWake) {      // push deflections manhatten
              if (CCRANDOM_0_1() < 0.75f) {  // push near a corner
                ball.velocityX *= -0.3f + randX;                  
                if (ball.z < 0) ball.velocityZ = -Mathf.Abs(ball.velocityX) - randZ;   
                else            ball.velocityZ =  Mathf.Abs(ball.velocityX) + randZ;                 
                ball.velocityY *= 1.2f + rnd(-0.2f, 0.2f);             //  and higher
              } else {                       // push diagonal
                ball.velocityX *= 0.3f; ball.velocityZ *= 0.3f;
                ball.velocityY = HALFZ;                             // and high
              }
            } else {          // inverted push deflection gets oposite of intention
              bool isWorse = CCRANDOM_0_1() < pref_goalie[team] - 0.1f; // the higher the less flaw he'll do 
              if (isWorse) {  // push near a corner on the wrong side
                ball.velocityX *= 0.1f + randX;
                ball.velocityZ *= 1.2f - randZ;
              } else {      // almost stop the ball
                ball.velocityX *= BALLD + randX;
                ball.velocityZ *= BALLD + randZ;      // the higher the more he corrects the ball
              }
              ball.velocityY *= 1.2f + rnd(-0.2f, 0.2f);
            }            
            lastTouch = who;
            getBall = -1;
            hasBall = -1;
            hadBall = -1;
              
          }
          if (HasCtrl(who)) { direct = 0; joypad.ButtonReset(0, false); }  // remove pending shoot / pass actions
          
          PlayRecordableAudioClip(ball.audioClipBallStop, Vector3.zero, 1);
          
          timeBall =  0;
          evalRun  = 0;
        }

      } else {   
        stick[getBall].runTo.Set(ball.preview[closest].x, 0, ball.preview[closest].z);  
        stick[getBall].dontWalk = (closest < 20);             // close in run normal
        if (stick[getBall].receive == 0 && stick[getBall].kick == 0) {
          bool doIt = false;          
          for (int i=(header ? 15 : 10); i>0; i-=5) {        // try slightly backward position of ball if no success hit forward
            if (distance(stick[getBall].pos3d.x, stick[getBall].pos3d.z, ball.preview[i].x, ball.preview[i].z) < 1) {
              doIt = true;
            }
          }
          if (header && !pp.autoRun && HasCtrl(getBall)) { // for controlling player 
            doIt = joypad.ButtonPushStart(0);
          }
          if (doIt) {
            bool high = ball.y > GOALY;
            if (header) {           // Action: kick before pass or UserButton
              stick[getBall].doKick(header);     //  true -> for goal HeadKick (fly) else header pass to another stick (drop down)
            } else {                // Action: Receive the ball before normal pass
              stick[getBall].doReceive(high);                 // sample 0=down or 1=up (1.5m) catch
            }
          }
        }
        
        if (distToBall(getBall) < 1 && ball.y<4.5f && stick[getBall].receive  > 0) {
          
          if (stick[getBall].jump > 0) {
            ball.velocityX = 0; ball.velocityY = 0; ball.velocityZ = 0;
          } else {
            ball.velocityX *= -0.1f; 
            ball.velocityY = 0; 
            ball.velocityZ *= -0.1f;
          }
          if (stick[getBall].role != Role.Goal) {
            stat_passok[(int)stick[getBall].team]++;
          }
          
          PlayRecordableAudioClip(ball.audioClipBallStop, Vector3.zero, 1);

          if (joypad.ButtonPushEnd(0)) {     // (maybe) give already pressed kickbutton the latency for Pass / Shot 
            direct = joypad.ButtonPushEnd(1) ? 1 : 2;
          }
          
          getBall = -1;
          hasBall = who;
          hadBall = who; 
          timeBall = direct != 0 ? 0.15f : 0;  // 0.15 sec Latency for kickoff
          evalRun  = 0;
          SetCtrl(hasBall);             // allow control change on first touch  
        }    
      }
    }
  }

  //-------------------------------------------------------
  void CheckGoalLine(int who) {
    int goal = -1;
    for (int i=0; i<Ball.PREV_STEPS; i+=5) {
      if (Mathf.Abs(ball.preview[i].x)>HALFX && Mathf.Abs(ball.preview[i].z)<GOALZ*1.2f) { // time to kick goalie?
        goal = i-1;
        break;
      }
    }
    if (goal >= 0) {
      stick[who].runTo.Set(ball.preview[goal].x, 0, ball.preview[goal].z);
    }
  }    
  
  //-------------------------------------------------------
  void Intercept(int who) {
    
    // Iterception can be done by all free running field player
    
    // no intercept neccessary// slow movement decreases intercept range
    if (hasBall != who && (hasBall == -1 || stick[who].team != stick[hasBall].team) &&
        (ball.flyTime > BALLD || ball.speed >= 40)) {

      float radius = 1;

      // extend interception range while go to runto and not started by other player for long time since
      if (distToRunTo(who) < 0.5f && timeBall>2) { // in interception, close to run target with low trainging on 2 m/s
        radius += timeBall * BLOCKX * 0.1f;
      }

      // count the time the stick stays within interception range
      if (distToBall(who) <= radius) {
        stick[who].interceptCnt += deltaTime;
      } else if (stick[who].interceptCnt > 0) {
        stick[who].interceptCnt -= deltaTime;
      }

      bool isClose = distToBall(who) <= 1;
      bool isAbsorb = hasBall != -1 && dist2Sticks(who, hasBall)<=1;
      if ((isClose || isAbsorb) && ball.y < 3.375f) { // close enough and ball low enough
        if (hasBall != -1 && stick[hasBall].role == Role.Goal && Mathf.Abs(stick[hasBall].pos3d.x)>=HALFX-10 && timeBall<5) {
          // goalie do not rush to get own defenders goal shoot (at least not in the last 5 Seconds)
          return;
        }          
        if (hadBall != -1 && stick[hadBall].role == Role.Goal && ball.flyTime<1) {
          // if the ball is fresh from the post, others can get it
          return;
        }
                    
        if (hasBall != -1 && ball.speed < 40 && 
          stick[who].slide == 0 && stick[who].defend == 0 &&
          stick[who].interceptCnt < (3-pp.level)*0.0333f) return;             // sticks intercept only after some time in range
        
        // Does the stick make a slide or kick?
        int sticksInSlide = 0;
        for (int i=0; i<22; i++) {
          sticksInSlide += stick[i].isPhysics() ? 1 : 0;
        }
        
        if (hasBall != -1) {   // there was another having the ball shortly before
          // handle the slide kick of other player
          if (stick[who].slide > 0 && stick[who].timer < 0.3f && sticksInSlide <= 2) {
            stick[hasBall].doFaint();     // the better the faster
          } else {
            stick[hasBall].doTrip();
          }
          
          bool isFree = !isSpace && !isTutor && CCRANDOM_0_1()<0.9f;
          if (stick[who].slide != 0 && isFree && 
              Mathf.Abs(stick[hasBall].pos3d.x) > 30.5f && Mathf.Abs(stick[hasBall].pos3d.z) < 14.5f) { // stick in the penalty area 
            if (stick[hasBall].team == Team.Team1 && this.side == -1 && ball.x>0 ||
                stick[hasBall].team == Team.Team1 && this.side ==  1 && ball.x<0 ||
                stick[hasBall].team == Team.Team2 && this.side == -1 && ball.x<0 || 
                stick[hasBall].team == Team.Team2 && this.side ==  1 && ball.x>0) {
              foul = (int)stick[who].team;
              timer = 0;
            }
          }
          PlayRecordableAudioClip(ball.audioClipBallStop, Vector3.zero, 1);
        }                                  
          
        // finally catch the ball after do kick
        if (ball.speed < 40 && stick[who].receive == 0 || stick[who].role == Role.Goal) { // only for slow moving balls are possible, not if diving
          if (stick[who].slide == 0) {
            stick[who].doReceive(ball.y > GOALY && !(stick[who].role == Role.Goal));
          }
          
          // absorb force while receiving
          ball.velocityY = ball.velocityZ = ball.velocityX = 0;

          // move ball back in the field (limited to stupid overshot or bad corner shots)
          if (ball.x >= HALFX) ball.x = HALFX-1;
          if (ball.x <= -HALFX) ball.x = -(HALFX-1);
          
          
          // take ball as control stick (after receive time)
          if (stick[who].slide == 0) {           // nondiving
            getBall = -1;  
            hasBall = who;     
            hadBall = who; 
            if (joypad.ButtonPushEnd(0)) {     // (maybe) give already pressed kickbutton the latency for Pass / Shot 
              direct = joypad.ButtonPushEnd(1) ? 1 : 2;
            }
            SetCtrl(hasBall);             // allow control change on first touch  
            if (HasCtrl(who) && stick[who].role == Role.Goal) {
              direct = 0; joypad.ButtonReset(0, false);  // remove pending shoot / pass actions
            }
          } else { // sliding stick only kicks the ball away
            getBall = -1;  
            hasBall = -1;     
            hadBall = -1; 
          }
          
          if (stick[who].slide == 0) {
            PlayRecordableAudioClip(ball.audioClipBallStop, Vector3.zero, 1);
          }
          
        } else if (stick[who].slide == 0 && hadBall != -1 && stick[hadBall].team != stick[who].team) {
          
          // single foreign stick will be tagled by chance
          if (sticksInSlide < 2) {
            stick[who].doFaint();     // the better the faster
          } else {
            // multi tackling has a mere chance of success
            stick[who].doTrip();
          }
          
          // out of slide, high speed
          float angle = CCRANDOM_MINUS1_1()/10;
          ball.velocityX *= -0.2f+angle; ball.velocityZ *=  0.2f; ball.velocityY *=  1.2f;

          lastTouch = who;
          
          getBall = -1;  
          hasBall = -1;     
          hadBall = -1; 
          
          PlayRecordableAudioClip(ball.audioClipBallStop, Vector3.zero, 1);
        }
        
        timeBall = direct != 0 ? 0.15f : 0;  // 0.15 sec Latency for kickoff
        evalRun  = 0;
        
        if (stick[who].defend != 0) {
          joypad.ButtonReset(0, false);  // remove travel steps
          stick[who].defend = 0;
        }
        
      } else if (hasBall!=-1 && !HasCtrl(who) && stick[who].role != Role.Goal && CCRANDOM_0_1() < pref_defense[(int)stick[who].team]/33.3f) { // KI tries to slide
        float liteKi = CCRANDOM_0_1();
        if (pp.level == 0 || (pp.level == 1 && liteKi < 0.33f || Mathf.Abs(stick[who].pos3d.x)>30 && liteKi < 0.8f+stat_penalty[(int)stick[who].team] * 0.1f)) { // more miss at easy
          return;
        }
          
        float dis = dist2Sticks(who ,hasBall);
        if (stick[who].canRun()  && ball.y < 2.7f && dis>2.5f && dis < 3.2f ) {
          stick[who].runTo.Set(stick[hasBall].pos3d.x + stick[hasBall].runDir.x * 5 * 0.3f, 0, stick[hasBall].pos3d.z + stick[hasBall].runDir.y * 5 * 0.12f);
          stick[who].doSlide();
        }
      } else if (hasBall != -1 && HasCtrl(who) && joypad.ButtonPush(2, false, Team.NotSet) && stick[who].canRun()) {     // tackling at user button X
        stick[who].runTo.Set(stick[hasBall].pos3d.x + stick[hasBall].runDir.x * 5 * 0.3f, 0, stick[hasBall].pos3d.z + stick[hasBall].runDir.y * 5 * 0.12f);
        stick[who].doSlide();
        direct = 0;
        joypad.ButtonReset(0, false);  // remove pending shoot / pass actions
      }
    }
  }

  //-------------------------------------------------------
  void GoForBall() {

    // decide for team if two stick (1 player) should interrupt for the ball 
    float recvDistance1 = 999;
    int receive1 = 0;
    int inx1 = 0;
    for (int i=0; i<11; i++) {
      if (!stick[i].canRun()) continue;
      float dist  = distance(stick[i].pos3d.x, stick[i].pos3d.z, ball.preview[inx1].x, ball.preview[inx1].z);
      if (dist < recvDistance1) { recvDistance1 = dist; receive1 = i; }
    }
    float recvDistance2 = 999;
    int receive2 = 0;
    int inx2 = 0;
    for (int i=11; i<22; i++) {
      if (!stick[i].canRun()) continue;
      float dist  = distance(stick[i].pos3d.x, stick[i].pos3d.z, ball.preview[inx2].x, ball.preview[inx2].z);
      if (dist < recvDistance2) { recvDistance2 = dist; receive2 = i; }
    }
    
    // turn the bool receive1and2 into true/false -> one stick left or right
    if (stick[receive1].role == Role.Goal) {
      if (recvDistance1 > recvDistance2) receive1 = -1;
    }
    if (stick[receive2].role == Role.Goal) {
      if (recvDistance2 > recvDistance1) receive2 = -1;
    }

    
    float ballDistFactor = ball.speed / 70;      // 0..1..? runners car be 0.8 to 2 m/s
    
    if (receive1 != -1 && receive1 == getBall && stick[receive1].role != Role.Goal && ballDistFactor > stick[receive1].curSpeed) {
      receive1 = -1;   // getBall keeps its title also when anouther player meets the ball closer then a strong ball would bounce away
    }
    if (receive2 != -1 && receive2 == getBall && stick[receive2].role != Role.Goal && ballDistFactor > stick[receive2].curSpeed) {
      receive2 = -1;
    }
    
    if (receive1 != -1 && Mathf.Abs(ball.preview[inx1].x) < 45.9) {
      stick[receive1].runTo.Set(ball.preview[inx1].x, 0, ball.preview[inx1].z);  // send stick to ball
      stick[receive1].dontWalk = true;
    }
    if (receive2 != -1 && Mathf.Abs(ball.preview[inx2].x) < 45.9) {
      if (pp.level == 0 && hasBall != -1 && !HasCtrl(receive2)) { // easy level 0, do not support perfect
        return;
      }
      stick[receive2].runTo.Set(ball.preview[inx2].x, 0, ball.preview[inx2].z);  // send stick to ball
      stick[receive2].dontWalk = true;
    }

    return;
  }

  //-------------------------------------------------------
  void Defend() {
    
    // compute field toughness (not essential)
    stick[hasBall].defend = 0;

    // opposing goalie with the ball near his goal is not attacked within the first 5 seconds
    if (stick[hasBall].role == Role.Goal && Mathf.Abs(stick[hasBall].pos3d.x)>(HALFX-10) && timeBall<5) {
      return;
    }
    
    // search mailbox stick in player circle
    float closest = 999;
    int receive = -1;

    int last  = 0;
    if (stick[hasBall].team == Team.Team1) {
      last  = 11;
    }
    
    int side = -this.side;
    if (stick[hasBall].team == Team.Team2) side = -side;

    float stickX = stick[hasBall].pos3d.x * side;
    float stickZ = stick[hasBall].pos3d.z;
    
    // when ball with mid or striker close to goal line or outside of farest player then select goalie
    int startFrom = 1; // check deactivate: 1=field player only, 0=goalies too
    if (Mathf.Abs(stickX) > HALFX-7.5f && Mathf.Abs(stickZ) < BLOCKX+0.75f && stick[hasBall].role != Role.Goal) {
      startFrom = 0;  // activate goalie to run to post
    }

    // select stick close between ball range 0 and ballRange needed to go for ball
    for (int i=last+startFrom; i<last+11; i++) { 
      if (!stick[i].canRun()) continue;
      if (stick[i].pos3d.x * side < stickX || stick[i].pos3d.x * side > stickX+BLOCKX*3) continue;
      float distance  = dist2Sticks(hasBall, i);
      if (distance < closest) {
        closest = distance; 
        receive = i; 
      }
    } 
    
    if (receive == -1) { // no candidates found
      closest = 999;
      for (int i=last+startFrom; i<last+11; i++) {  // allow goalie
        if (!stick[i].canRun()) continue;
        float distance = dist2Sticks(hasBall, i);
        if (distance <= closest) { closest = distance; receive = i; } 
      }
    }
            
    if (HasCtrl(receive)) {
      // wait until the player presses travel button to activate sprint
      if (!joypad.ButtonPush(1, false, Team.NotSet) && !pp.autoRun) {
        for (int i=0; i<11; i++) {  
          stick[i].defend = 0;       // as long until player
        }
        return;
      }
    } else {
      if (receive == -1) {
        return;
      }
      
      if (stick[receive].defend == 0) {
        for (int i=0; i<22; i++) {  
          stick[i].defend = 0;       // restart crunch timing for all other KI's            
        }
        if (stick[receive].role != Role.Goal) {   // goalie does not care for slackers (degrease crunchTime)
          if (pp.level == 0 && timeBall<5 || (pp.level == 1 && CCRANDOM_0_1() < 0.5f)) { // easy peasy
            return;
          }
          if (CCRANDOM_0_1() * 1.5f > pref_defense[(int)stick[receive].team]) {  
            return;
          }
        }
      }
    }
    stick[receive].defend += (pp.level == 3 ? 2 : 1) * deltaTime; // can sprint = 2
    if (pp.level == 3) {          // profi
      stick[receive].dontWalk = true;
    }
    
    if (pp.level >= 2 && (stick[receive].role == Role.Mid)) {           // greater extra chance to cruch ball
      stick[receive].defend += deltaTime;
    } else if (pp.level >= 2 && (stick[receive].role == Role.Def)) {
      stick[receive].defend += deltaTime;
      stick[receive].dontWalk = true;
    }
    
    float distToGoal = 1 - (stick[receive].defend / 2.5f);              // try to crunch after 2.5s  or 1.333
    if (distToGoal < 0.01f) distToGoal = 0.01f;
    
    float defX = Mathf.Clamp(stick[hasBall].pos3d.x + (BLOCKX) * side * distToGoal, -HALFX*0.95f, HALFX*0.95f);
    stick[receive].runTo.Set(defX, 0, stick[hasBall].pos3d.z * 0.98f); // on way to goal
  }
  
  void nextStep(ref int state) {
    state++;
    timer = 0;
  }

  void prepareStartup() {
    for (int i=0; i<11; i++) {
      if (!isSpace) {
        stick[i].pos3d.Set((-3.2f + (i * BALLD) + CCRANDOM_MINUS1_1() * 0.02f) * BLOCKZ, 0,  (-1 + CCRANDOM_MINUS1_1() * 0.03f) * BLOCKZ);   // left team
        stick[i+11].pos3d.Set(( 3.2f - (i * BALLD) + CCRANDOM_MINUS1_1() * 0.02f) * BLOCKZ, 0,  (-1 + CCRANDOM_MINUS1_1() * 0.03f) * BLOCKZ);   // right team
        stick[i].runTo = stick[i].pos3d;
        stick[i+11].runTo = stick[i+11].pos3d;
      }
    }
  }

  void doIntro() {
    int n = 1;
    if (intro == n++)  {
      cameraMove.Follow(ball.gameObject, 0, cameraMove.basePos.y, cameraMove.basePos.z);

      prepareStartup();      
      foreach (Stick s in stick) {
        s.rot3d = s.rot3dnow = 90;      // slowly extend the rotation to that variable
        s.rotationFixed = true;         // just show the front side
      }
      
      // use the current team logo for it's surface
      GameObject go = GameObject.Find("TeamFlagLeft");
      if (pp.selectedTeam1.logo != null) GameEngineMisc.SpriteFromAtlasToMaterial(pp.selectedTeam1.logo, go.GetComponent<SkinnedMeshRenderer>().material);
      
      go = GameObject.Find("TeamFlagRight");
      if (pp.selectedTeam2.logo != null) GameEngineMisc.SpriteFromAtlasToMaterial(pp.selectedTeam2.logo, go.GetComponent<SkinnedMeshRenderer>().material);
      
      nextStep(ref intro);        // shall be done before the next step happens, manual increment of intro var
    }
    if (intro == n++ && timer>1.8f) { 
      AudioSource.PlayClipAtPoint(audioClipCrowdExcite, Vector3.zero);
      nextStep(ref intro);
    }
    if (intro == n++) {
      cameraMove.Follow(ball.gameObject, -BLOCKZ*2, cameraMove.basePos.y*0.8f, cameraMove.basePos.z*0.75f);
      nextStep(ref intro);
    }
    if (intro == n++ && timer>1.5f) {
      ParticleSystem glit = GameObject.Find("Glitter").GetComponent<ParticleSystem>();
      glit.Play();
      AudioSource.PlayClipAtPoint(audioClipGlittergun, Vector3.zero);
      nextStep(ref intro);
    }
    if (intro == n++ && timer>0.4f) {
      for (int i = 0; i < 3; i++) {
        stick[rnd(0,10)].doChearJump();   // left team
      }
      AudioSource.PlayClipAtPoint(audioClipCrowdGoal, Vector3.zero);
      nextStep(ref intro);
    }
    if (intro == n++ && timer>1.5f) {
      nextStep(ref intro);
    }
    if (intro == n++) {
      cameraMove.Follow(ball.gameObject, BLOCKZ*2, cameraMove.basePos.y*0.8f, cameraMove.basePos.z*0.75f);
      nextStep(ref intro);
    }
    if (intro == n++ && timer>1.5f) {
      ParticleSystem glit = GameObject.Find("Glitter").GetComponent<ParticleSystem>();  
      glit.transform.position = new Vector3(-glit.transform.position.x, glit.transform.position.y, glit.transform.position.z);
      glit.transform.rotation = Quaternion.Euler(glit.transform.rotation.eulerAngles.x, glit.transform.rotation.eulerAngles.y-10, glit.transform.rotation.eulerAngles.z);
      glit.Play();
      AudioSource.PlayClipAtPoint(audioClipGlittergun, Vector3.zero);
      nextStep(ref intro);
    }
    if (intro == n++ && timer>0.4f) {
      for (int i = 0; i < 3; i++) {
        stick[rnd(11,22)].doChearJump();   // right team
      }
      AudioSource.PlayClipAtPoint(audioClipCrowdGoal, Vector3.zero);
      nextStep(ref intro);
    }
    if (intro == n++ && timer>1.7f) {
      nextStep(ref intro);
    }

    if (intro <= 2 && timer < 1) { 
      joypad.ButtonReset(0, true);      // first wait until button outside screen is released
    }
    if (intro >= 2 && intro < n && joypad.ButtonPush(0, true, Team.NotSet)) { // button is already pushed when state 0 is left
      userQuit = true;
      intro = n; timer = 1;             // escape from animation
      foreach (Stick s in stick) {
        s.pos3d = s.runTo = s.basePos;
      }
    }

    // end of intro
    if (intro == n++) {                 // start game normal
      cameraMove.Follow(ball.gameObject, 0, cameraMove.basePos.y, cameraMove.basePos.z);  
      GameObject go = GameObject.Find("TeamFlagRight");
      StartCoroutine(FadeOut(0, go, go.GetComponent<SkinnedMeshRenderer>().material));
      StartCoroutine(FadeOut(0, go.GetComponentInChildren<SpriteRenderer>()));
      go = GameObject.Find("TeamFlagLeft");
      StartCoroutine(FadeOut(0, go, go.GetComponent<SkinnedMeshRenderer>().material));
      StartCoroutine(FadeOut(0, go.GetComponentInChildren<SpriteRenderer>()));
      
      
      // allow movement
      foreach (Stick s in stick) {
        s.dontRun = false;        // start running after intro
        s.rotationFixed = false;
      }
      nextStep(ref intro);
    }    
    if (intro == n++ && timer>0.1f || userQuit) {
      intro = 0;
      timer = 0;
      prepareKickoff();       // put into place after 0.1 seconds (continue of wait until time and %GameMode)
      if (userQuit) {
        foreach (Stick s in stick) {
          s.pos3d = s.runTo;
        }
      }
    }
  }
  
  void ShowTutor() {
    if (timer > 0.5f && tutorShown == 0) {
      tutorShown++;
      hud.ShowTutor(Hud.TutorInfo.welcome);
    } else if (timer > 0.5f && !IsPause() && tutorShown == 1) {
      tutorShown++;
      hud.ShowTutor(Hud.TutorInfo.info1);
    } else if (timer > 0.5f && !IsPause() && tutorShown == 2) {
      tutorShown++;
      hud.ShowTutor(Hud.TutorInfo.info2);
    } else if (hasBall != -1 && stick[hasBall].team == Team.Team2 && tutorShown == 3)  {
      tutorShown++;
      hud.ShowTutor(Hud.TutorInfo.info3);
    }
  }
  
  void ShowEasyGameInfo() {
    if (timer > 0.5f && easyShown == 0) {
      easyShown++;
      hud.ShowTutor(Hud.TutorInfo.easyGame);
    }
  }

  #region service functions
  // -------------------------------------------------------------------------
// public overload getters
  public static float deltaTimeFactor { get {
    return deltaTime / (1f/60);  // > 1 => frame took too long, < 1 frame was faster than normal
    } 
  }
  public static float deltaTime {  get {
    return Time.deltaTime;
    } 
  }
  public float distToRunTo(Stick stick) {
    return distance(stick.pos3d.x, stick.pos3d.z, stick.runTo.x, stick.runTo.z);
  }
  private float distToRunTo(int who) {
    if (who == -1) return 0; 
    return distToRunTo(stick[who]);
  }

  public float dist2Sticks(Stick who, Stick check) {
    return distance(who.pos3d.x, who.pos3d.z, check.pos3d.x, check.pos3d.z);
  }
  private float dist2Sticks(int who, int check) {
    return dist2Sticks(stick[who], stick[check]);
  }

  public float distToBall(int who) {
    return distToBall(stick[who]);
  }
  
  public float distToBall(Stick who) { 
    return distance(who.pos3d.x, who.pos3d.z, ball.x, ball.z);
  }

  public float distToPos(Stick who, Vector3 pos) { 
    return distance(who.pos3d.x, who.pos3d.z, pos.x, pos.z);
  }

  private void InitDistanceTable() {
    distanceTable = new float[distanceTableSize, distanceTableSize];
    
    for (int x = 0; x < distanceTableSize; x ++) {
      for (int z = 0; z < distanceTableSize; z ++) {
        distanceTable[x, z] = new Vector2(x * 0.1f, z * 0.1f).magnitude;
      }
    }
  }

  public float distance(float x1, float z1, float x2, float z2) {
    int last = distanceTableSize - 1;
    int x = Mathf.Min((int)(Mathf.Abs(x1 - x2) * 10), last);
    int z = Mathf.Min((int)(Mathf.Abs(z1 - z2) * 10), last);

    if (x == last) {  // in extreme cases make z matching to x
      z = last;
    }

    return distanceTable[x, z];
  }
  
  public float rnd(float min, float max) { return UnityEngine.Random.Range(min, max); }
  public int   rnd(int min, int max)     { return UnityEngine.Random.Range(min, max); }
  public float CCRANDOM_0_1()            { return UnityEngine.Random.Range(0f, 1.0f); }
  public float CCRANDOM_MINUS1_1()       { return UnityEngine.Random.Range(-1f, 1.0f); }
  private float CC_DEGREES_TO_RADIANS(float deg) { return deg * Mathf.Deg2Rad; }
  
  
  // ------------------------------------------------------------------------------------------------------
  public static void Log(string txt) {
    logText = logText + txt + "\n";
    
    int lines = 0;
    int inx = 0;
    while (inx != -1) {
      inx = logText.IndexOf('\n', inx+1);
      if (inx!=-1) lines++;
    }
    if (lines > 20) { 
      logText = logText.Substring(logText.IndexOf('\n') + 1);
    }
  }
  
  #endregion
    
  void SetCtrl(int who, bool resetJoy = true) {
    if (resetJoy) joypad.buttonPressTime = 0;
    if (who == -1 || pp.demo) return; 
    
    // do not use same stick twice
    if (CtrlUsed(who)) return;

    // find next stick of same team
    int id = -1;
    for (int i=0; i<4; i++) { 
      if (pp.playersTeam[i] == stick[who].team) {
        id = i;
        break;
      }
    }
    if (id == -1) return;     // stick is not controlled by human
    
    SetCtrl(who, id, resetJoy);    // for controller 0..4= team1 first        (, team2, 4players)
  }
  
  void SetCtrl(int who, int player, bool resetJoy = true) {
    if (resetJoy) {
      joyRunTo[player] = Vector2.zero;
      joypad.buttonPressTime = 0;
    }
    if (who == -1 || pp.demo) return; 
    
    // only take ca. 2 sec for soccertRun, hardShot, kickfollow, receivebetters
    evalCtrl = 0;

    // do not use same stick twice
    if (CtrlUsed(who)) return;

    hasCtrl[player] = who;
  }
  
  void SetCtrls(int[] list) {
    Team[] team = new Team[pp.playersTeam.Length];
    pp.playersTeam.CopyTo(team, 0);

    foreach (int inx in list) {
      if (CtrlUsed(inx)) 
        continue;                    // already in use
      
      for (int j=0; j<team.Length; j++) {
        if (stick[inx].team == team[j]) {           // human player on that stick's team
          hasCtrl[j] = inx;
          team[j] = Team.NotSet;                    // team already defined
          break;
        }
      }
    }
  }
  
  
  bool CtrlUsed(int who) {
    for (int i=0; i<4; i++) {
      if (hasCtrl[i] == who) return true;
    }
    return false;
  }
  
  // returns usually a hasBall state, but is also used for checking a player during "touch-end" before pressing start for a goal
  public bool HasCtrl(int check, bool setCurrentJoypad=true) {
    if (setCurrentJoypad) joypad.currentJoypad = 4; // currentJoypad is the unit id that has control of the stick
    if (check == -1) return false;
    for (int i=0; i<4; i++) {     // human players control 0..<max 4 for demo
      if (pp.playersTeam[i] == 0) continue;
      if (hasCtrl[i] == check) {
        if (setCurrentJoypad) joypad.currentJoypad = i;
        return true;
      }
    }
    return false;
  }
  
  public bool HasPlayers(Team team) {
    for (int i=0; i<4; i++) {     // human players control 0..<max 4 for demo
      if (pp.playersTeam[i] == team) {
        return true;
      }
    }
    return false;
  }

  public Stick HasBall() {
    if (hasBall == -1) return null;
    return stick[hasBall];
  }

  // -------------------------------------------------------------------------------------------------------------
  public static void Swap<T>(ref T lhs, ref T rhs) {
    T temp = lhs;
    lhs = rhs;
    rhs = temp;
  }

	public static float angleDiff(Stick stick, float point1x, float point1y, float point2x, float point2y) {
    // subract stick-center from points so that I can compare the angle from the player 
    // (regardless where is is on the pitch, the compare happens from orign
    return Vector2.Angle(new Vector2(point1x - stick.pos3d.x, point1y - stick.pos3d.z), 
                                          new Vector2(point2x    - stick.pos3d.x, point2y    - stick.pos3d.z));
    
    }
    
  // -------------------------------------------------------------------------------------------------------------
  public enum Whistle {
    KickOff,
    Intervention,
    GameEnd,
  }
  
  public void startCam() {
  }
  
  public void endCam(Reason reason) {
  }
  
  
  System.Collections.IEnumerator FadeOut(float waitTime, SpriteRenderer sprite) {
    sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1);
    sprite.enabled = true;
    yield return new WaitForSeconds(waitTime);
    while (sprite.color.a > 0.05f) {
      sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, Mathf.Clamp01(sprite.color.a - deltaTime * 2)); // do not simly multiply, so that 1 "second" would always work
      yield return null;
    }
    sprite.enabled = false;
  }

  System.Collections.IEnumerator FadeOut(float waitTime, GameObject go, Material material) {
    material.color = new Color(material.color.r, material.color.g, material.color.b, 1);
    yield return new WaitForSeconds(waitTime);
    while (material.color.a > 0.05f) {
      material.color = new Color(material.color.r, material.color.g, material.color.b, Mathf.Clamp01(material.color.a - deltaTime * 2)); // do not simly multiply, so that 1 "second" would always work
      yield return null;
    }
    go.SetActive(false); 
    
  }
}
