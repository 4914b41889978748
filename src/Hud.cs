/*
 * Runs the in-match HUD. Start fills team names, colours, score labels and the party-mode slot
 * from PlayerProfile. Each Update refreshes the replay button, party rank, scores, clock and
 * action-button icons, forwards the pause key and blocks joypad input while a menu is open. Pause,
 * replay, stats and season-done menus go through MenuManager with guards against showing one over
 * another. Tutor dialogs appear at most once per kind per HUD instance, can slow time before
 * opening, and on OK unpause the game and reset game.timer. The penalty board marks each shot with
 * a goal or miss sprite.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Hud : MonoBehaviour
{
    /// <summary>
    /// end serves as the entry count used to size shownInfo, so new tips must be placed before it.
    /// </summary>
    public enum TutorInfo
    {
        welcome,
        info1,
        info2,
        info3,
		easyGame,
        end
    }

    public Canvas canvas;
    public Menu menuPause;
    public MenuRecord menuRecord;
    public MenuSeasonDone menuSeasonDone;
    public DialogTutor prefabTutorDialog;
    public Transform hudScore;
    public Transform hudPause;
    public Transform hudPenalties;

    // penalties board
    public Image[] hudPenaltiesResult1 = new Image[6];
    public Image[] hudPenaltiesResult2 = new Image[6];
    public Sprite resultGoal;
    public Sprite resultMiss;

    MenuManager menuManager;

    // buttons and joypad
    public Image teamColor1;
    public Image teamColor2;
    public Image button1;
    public Image button2;
    public Sprite buttonDefend;
    public Sprite buttonPass;
    public Sprite buttonShoot;
    public Sprite buttonSlide;
    public Sprite controllerSpritePS;
    public Sprite controllerSpriteXBOX;
    public Image imageTutorController;

	public Transform[] partyPlayer = new Transform[4];
	public Text[] labelPartyPlayerName;
	public Text[] labelPartyPlayerScore;
    public Button buttonRecord;
    public Button buttonPause;

    Game game;

    /// <summary>
    /// score[0] and score[1] show game.stat_score[1] and [2]; team scores are indexed from 1.
    /// </summary>
    Text[] score;
    public Text time;
    bool[] shownInfo;
    /// <summary>
    /// Held in fields so the coroutine can read them later; a second ShowTutorDialog before the
    /// dialog opens replaces both texts.
    /// </summary>
    string _title = string.Empty;
    string _info = string.Empty;
    bool _pause;

    void Start()
    {
        game = GameObject.Find("Game").GetComponent<Game>();
        menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();

        // Spaces become line breaks and underscores become spaces, so an underscore keeps words on
        // one line: "AB_CD EF" shows as "AB CD" over "EF".
        string nameHome = PlayerProfile.Instance.selectedTeam1.nameShort.Replace(' ', '\n').Replace('_', ' ');
        string nameAway = PlayerProfile.Instance.selectedTeam2.nameShort.Replace(' ', '\n').Replace('_', ' ');

        var uiTeam1 = GameObject.Find("Name (1)").GetComponent<Text>();
        var uiTeam2 = GameObject.Find("Name (2)").GetComponent<Text>();

        uiTeam1.text = nameHome;
        uiTeam2.text = nameAway;

        teamColor1.color = PlayerProfile.Instance.GetTeamColor(0);
        teamColor2.color = PlayerProfile.Instance.GetTeamColor(1);

        score = new Text[2];
        for (int i = 1; i <= 2; i++)
        {
            score[i - 1] = GameObject.Find("Score (" + i + ")").GetComponent<Text>();
        }
        time = GameObject.Find("Time").GetComponent<Text>();

        game.joypad.UpdateControls();

        imageTutorController.gameObject.SetActive(false);

		// party mode
		foreach (var item in partyPlayer)
		{
			item.gameObject.SetActive(false);
		}
		if (PlayerProfile.Instance.selectedGameModeDefinition.partyMode)
		{
			partyPlayer[PlayerProfile.Instance.partyPlayer.index].gameObject.SetActive(true);
			labelPartyPlayerName[PlayerProfile.Instance.partyPlayer.index].text = PlayerProfile.Instance.partyPlayer.playerName;
			labelPartyPlayerScore[PlayerProfile.Instance.partyPlayer.index].text = string.Empty;
		}
    }

    void Update()
    {
        if (Game.playbackModeActive)
        {
            // no updates whilst playback
            return;
        }

        // show replay button?
        if (PlayerProfile.Instance.selectedGameModeDefinition.recordingSupported && Game.recorder.RecordSize() > Recorder.FRAMES_PER_SECOND)
        {
            buttonRecord.gameObject.SetActive(true);
        }
        else
        {
            buttonRecord.gameObject.SetActive(false);
        }

		// party mode update
		if (game.goal != 0 && PlayerProfile.Instance.selectedGameModeDefinition.partyMode)
		{
			string rankText = string.Empty;
			switch (PlayerProfile.Instance.ComputeRankingRound(PlayerProfile.Instance.partyPlayer))
			{
				case 1:
					rankText = "1st";
					break;
				case 2:
					rankText = "2nd";
					break;
				case 3:
					rankText = "3rd";
					break;
				case 4:
					rankText = "4th";
					break;
			}
			labelPartyPlayerScore[PlayerProfile.Instance.partyPlayer.index].text = rankText;
		}

        for (int i = 1; i <= 2; i++)
        {
            score[i - 1].text = game.stat_score[i].ToString();
        }

        // Game.time counts 3600 to a match minute.
        int minutes = (int)Game.time / 3600;
        int seconds = ((int)Game.time % 3600) / 60;
        if (game.timeAdd == 0)
            time.text = string.Format("{0}:{1:00}", minutes, seconds);
        else
            time.text = string.Format("{0}:{1:00} +{2}", minutes, seconds, game.timeAdd);

        // update buttons based on strategy
        if (!PlayerProfile.Instance.demo)
        {
            // Icons change only while someone holds the ball: pass/shoot when Team1 has it,
            // defend/slide otherwise; with a loose ball the last icons stay.
            Stick stick = game.HasBall();
            if (stick != null)
            {
                if (stick.team == Game.Team.Team1)
                {
                    button1.sprite = buttonPass;
                    button2.sprite = buttonShoot;
                }
                else
                {
                    button1.sprite = buttonDefend;
                    button2.sprite = buttonSlide;
                }
            }
        }

        // check keyboard shortcut
        if (GameEngineSingleton<GameEngineInput>.Instance.GetButtonDown("Pause"))
        {
            OnPauseClicked();
        }

        // Any open menu, including a tutor dialog, blocks player input.
        game.joypad.ignoreInput = menuManager.CurrentMenu != null;
    }

    public void OnPauseClicked()
    {
        // don't toggle pause whilst display any other menu than MenuPause or MenuHidden
        if (menuManager.CurrentMenu != null && menuManager.CurrentMenu != menuPause && Game.IsPause())
            return;

        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        game.joypad.ButtonReset(0);

        if (menuManager.CurrentMenu == menuPause)
        {
            menuManager.ShowMenu(null);
            GameEngineSingleton<GameEngine>.Instance.location = "Game";
        }
        else
            ShowPauseMenu(false);
    }

    public void OnRecordClicked()
    {
        // Ignored while the pause menu is open; otherwise toggles the replay menu, and closing it
        // ends playback and unpauses.
        if (menuManager.CurrentMenu == menuPause)
            return;

        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        if (menuManager.CurrentMenu == menuRecord)
        {
            menuRecord.OnPlayback(false);
            Game.SetPause(false);
            menuManager.ShowMenu(null);
            GameEngineSingleton<GameEngine>.Instance.location = "Game";
        }
        else
            ShowRecordMenu();
    }

    public void ShowRecordMenu()
    {
        menuRecord.OnPlayback(true);
        menuManager.ShowMenu(menuRecord);
    }

    public void ShowPauseMenu(bool setNoLocation)
    {
        // Avoids replacing the pause, season-done or replay menus; setNoLocation leaves the menu's
        // location null instead of "MenuPause".
        if (menuManager.CurrentMenu != menuPause
            && menuManager.CurrentMenu != menuSeasonDone
            && menuManager.CurrentMenu != menuRecord)
        {
            menuPause.location = setNoLocation ? null : "MenuPause";
            menuManager.ShowMenu(menuPause);
        }
    }

    public void HideSeasonDoneMenu()
    {
        ShowGameStats();
    }

    public void ShowSeasonDoneMenu()
    {
        menuSeasonDone.hud = this;
        menuManager.ShowMenu(menuSeasonDone);
    }

    public void ShowGameStats()
    {
        // Reuses the pause menu with location "MenuStats"; the cast requires menuPause to be a
        // MenuPause. The rating prompt runs even when the pause menu was already open.
        if (menuManager.CurrentMenu != menuPause)
        {
            menuPause.location = "MenuStats";
            menuManager.ShowMenu(menuPause);
            ((MenuPause)menuPause).HideResumeButtonAndDontPause();
        }

        GameEngineSingleton<GameEngine>.Instance.AskToRateApp();
    }

    public void ShowStatsAfterGame()
    {
        // The season-done menu appears only in season mode once the season is finished with rank
        // 1–3; for the European Championship it also needs qualification for the knockout phase.
        // Every other case falls through to the stats.
        if (PlayerProfile.Instance.selectedGameModeDefinition.gameMode == GameMode.Season     // only show in season game mode
            && SeasonManager.Instance.isSeasonFinished(PlayerProfile.Instance.selectedGameModeDefinition.seasonDefinition)
            )
        {
            int rank = SeasonManager.Instance.getSeasonLastFinishingRank(PlayerProfile.Instance.selectedGameModeDefinition.seasonDefinition);
            if (rank >= 1 && rank <= 3)
            {
                if (!PlayerProfile.Instance.selectedGameModeDefinition.seasonDefinition.isEM // for European Championship skip this if qualified for main phase
                    || SeasonManager.Instance.qualifiedForKOphase(PlayerProfile.Instance.selectedGameModeDefinition.seasonDefinition)
                    )
                {
                    ShowSeasonDoneMenu();
                    return;
                }
            }
        }

        ShowGameStats();
    }

    public void ShowTutor(TutorInfo info)
    {
        // Created on first use with one flag per tip, so each tip shows once per HUD instance.
        if (shownInfo == null)
            shownInfo = new bool[(int)TutorInfo.end];
        if (shownInfo[(int)info])
            return;
        switch (info)
        {
            case TutorInfo.welcome:
                ShowTutorDialog("欢迎", "你好，我是你的教练，\n我会教你游戏的基础知识。", false);
                break;
            case TutorInfo.info1:
                // Touch devices get stick and button wording; others get keyboard keys.
                if (GameEngineSingleton<GameEngineInput>.Instance.hasTouch)
                    ShowTutorDialog("奔跑", "使用左边的摇杆进行奔跑和射门。\n如果你使用自动奔跑，\n那只需要简单的触摸球员。", false);
                else
                    ShowTutorDialog("奔跑", "使用AWSD或光标键来控制奔跑和射门方向。", false);
                break;
            case TutorInfo.info2:
                if (GameEngineSingleton<GameEngineInput>.Instance.hasTouch)
                    ShowTutorDialog("进攻", "使用传球按钮将球传递。\n按下时间越长，球传得越远。", false);
                else
                    ShowTutorDialog("奔跑", "使用CTRL或,键传球。\nALT或.键进行射门。\n按下时间越长，越有力。", false);
                break;
            case TutorInfo.info3:
                if (GameEngineSingleton<GameEngineInput>.Instance.hasTouch)
                    ShowTutorDialog("防守", "使用切换键改变你的控制球员。\n使用滑动按钮硬攻阻止对手。", false);
                else
                    ShowTutorDialog("防守", "使用CTRL或,键更改你的控制球员。\n使用ALT或.键进行硬攻阻止对手。", false);
                break;
			case TutorInfo.easyGame:
                ShowTutorDialog("欢迎", "你正在进行容易难度游戏。\n一旦你熟悉基本操作，\n增加难度体验终极足球乐趣！", false);
                break;
        }

        // Set after the switch, so the tip counts as shown even though the dialog only opens in a
        // later coroutine step.
        shownInfo[(int)info] = true;
    }

    public void ShowTutorControllerImage()
    {
        if (!GameEngineSingleton<GameEngineInput>.Instance.IsControllerConnected())
            return;

        var name = GameEngineSingleton<GameEngineInput>.Instance.GetControllerName();

        if (name.Contains("XInput"))
        {
            imageTutorController.sprite = controllerSpriteXBOX;
        }
        else
        {
            imageTutorController.sprite = controllerSpritePS;
        }

        imageTutorController.gameObject.SetActive(true);
    }

    public void ShowTutorDialog(string title, string info, bool pause)
    {
        _title = title;
        _info = info;
        _pause = pause;

        StartCoroutine(TutorDialogDelayed(pause));
    }

    /// <summary>
    /// With pause, time runs at 0.1 for half a second of real time (realtimeSinceStartup ignores
    /// timeScale) before the dialog opens; the game is then paused.
    /// </summary>
    IEnumerator TutorDialogDelayed(bool pause)
    {
        if (pause)
        {
            Time.timeScale = 0.1f;
            float start = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup < start + 0.5f)
                yield return null;
        }

        DialogTutor dialog = Object.Instantiate(prefabTutorDialog.gameObject).GetComponent<DialogTutor>();
        dialog.labelButtonLeft.text = "确定";
        dialog.labelHeader.text = _title;
        dialog.labelTitle.text = _info;
        dialog.onLeftButton = OnOK;
        menuManager.PushMenu(dialog);
        Game.SetPause(true);

        ShowTutorControllerImage();
    }

    public void OnOK()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        // The return to play is delayed through a coroutine so that, when _pause is set, time
        // scale can be raised gradually before unpausing.
        StartCoroutine_Auto(TutorDialogEndDelayed());
    }

    IEnumerator TutorDialogEndDelayed()
    {
        float start = Time.realtimeSinceStartup;
        if (_pause)
        {
            // Adds 0.01 to the time scale per frame for 0.5 s of real time; at 60 frames per
            // second that is about 30 frames, or about +0.3.
            while (Time.realtimeSinceStartup < start + 0.5f)
            {
                Time.timeScale += 0.01f;
                yield return null;
            }
        }
        imageTutorController.gameObject.SetActive(false);
        Game.SetPause(false);
        // Resets the game's timer as play resumes.
        game.timer = 0;
    }

    public void ShowPenaltyScore(bool show)
    {
        hudPenalties.gameObject.SetActive(show);
    }

    /// <summary>
    /// shot runs from 0; values above 5 are written to slot 5 and, for team 1, team 2's slot 5 is
    /// cleared so each sudden-death round starts blank. Example: shot 7 by team 1 marks row 1 slot
    /// 5 and empties row 2 slot 5. Any team other than 1 writes to row 2.
    /// </summary>
    public void SetPenaltyResult(int team, bool goal, int shot)
    {
        hudPenalties.gameObject.SetActive(true);
        if (shot > 5)
        {
            shot = 5;
            if (team == 1)
                hudPenaltiesResult2[shot].overrideSprite = null;  // overflow sudden death
        }
        if (team == 1)
            hudPenaltiesResult1[shot].overrideSprite = goal ? resultGoal : resultMiss;
        else
            hudPenaltiesResult2[shot].overrideSprite = goal ? resultGoal : resultMiss;
    }
}
