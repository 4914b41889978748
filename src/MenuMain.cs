/*
 * Drives the main menu. On wake it initializes the engine, starts background music and hides the
 * more-games button when the build does not support it. Each showing syncs the sound icons and, if
 * the player profile names a menu from backToMenus, jumps straight there and hides itself. Once
 * opened, it may push a new-version dialog. Button handlers go through the MenuManager found by
 * name to show menus, toggle mute, start a demo match or open a quit dialog tracked by
 * quitDialogOpen.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using System;

public class MenuMain : Menu
{
	public Dialog prefabDialog;
	public Image imageSoundOn;
	public Image imageSoundOff;
	public GameEngineMoreGamesMenu menuMoreGames;
	public MenuGameMode menuGameMode;
	private MenuManager menuManager;
	public Background background;
	public Menu[] backToMenus;
	public Button buttonPlay;
	public Button buttonMoreGames;
	public bool quitDialogOpen;

	public override void Awake()
	{
		GameEngine.Initialize();
		GameEnginePatch.Initialize();
		base.Awake();
		menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
		GameEngineAudio.Instance.PlayBackgroundMusic();
		GameEngineAudio.Instance.audioSourceBackground.volume = 1.0f;

		background.backgroundMain.gameObject.SetActive(true);
		background.background.gameObject.SetActive(false);

		// Disable MoreGames button if not supported
		if ( GameEngine.buildConfiguration.moreGamesSupported == false )
		{
			buttonMoreGames.gameObject.SetActive(false);
		}
	}

	public override void OnMenuShow()
	{
		background.backgroundMain.gameObject.SetActive(true);
		background.background.gameObject.SetActive(false);

		base.OnMenuShow();
		UpdateOptions();

		PlayerProfile playerProfile = PlayerProfile.Instance;
		// A null value also passes this test, since null differs from string.Empty. No menu name
		// matches null, so it ends at the clear below. Only string.Empty skips the redirect.
		if(playerProfile.returnToMenuAfterGame != string.Empty)
		{
			foreach(Menu menu in backToMenus)
			{
				if ( menu.name == playerProfile.returnToMenuAfterGame )
				{
					// Cleared before switching so the next showing of this menu does not redirect
					// again.
					playerProfile.returnToMenuAfterGame = null;

					background.backgroundMain.gameObject.SetActive(false);
					background.background.gameObject.SetActive(true);
					menuManager.ShowMenu(menu, true);
					this.gameObject.SetActive(false);  	// Hide self so we don't return to this screen from the next screen
					return;
				}
			}

			// If returnToMenuAfterGame points to missing menu, clear it
			playerProfile.returnToMenuAfterGame = null;
		}
	}

	public override void OnMenuClosed()
	{
		base.OnMenuClosed();

		background.backgroundMain.gameObject.SetActive(false);
		background.background.gameObject.SetActive(true);
	}

	public override void OnMenuOpen()
	{
		GameEngine.Instance.location = "MenuMain";
		base.OnMenuOpen ();
	}

	public override void OnMenuOpened()
	{
		base.OnMenuOpened();

		// System.Version compares each component as a number, so 1.2.0 is older than 1.10.0 even
		// though it sorts later as text. A string that does not parse makes the constructor throw.
		Version currentVersion = new Version(PlayerProfile.VERSION);
		Version serverVersion = new Version(GameEngine.platformResponse.versionInformation.desktop.version);

		// The dialog appears only when the server is newer and reports UPDATE_AVAILABLE. Its
		// single button leads into play, not to a download.
		if (currentVersion < serverVersion && GameEngine.platformResponse.versionInformation.desktop.status == "UPDATE_AVAILABLE")
		{
			Dialog prefab = menuManager.prefabDialogVersionWarning;
			Dialog dialog = GameObject.Instantiate(prefab.gameObject).GetComponent<Dialog>();
			dialog.labelTitle.text = LocalizationManager.Instance.GetText("New Version Title");
			dialog.labelText.text = LocalizationManager.Instance.GetText("New Version Text");
			dialog.labelButtonLeft.text = LocalizationManager.Instance.GetText("Play Now");
			dialog.onLeftButton = OnPlayClicked;
			dialog.panelButtonRight.SetActive(false);
			menuManager.PushMenu(dialog);
		}
	}

	public void OnDownloadNewVersion()
	{
		GameEngineAudio.Instance.Click();

		string appStoreURL = GameEngine.buildConfiguration.appStoreURL;
		if (appStoreURL == null || appStoreURL == string.Empty) return;
		if (Application.isEditor && appStoreURL.Contains("market://")) appStoreURL = appStoreURL.Replace("market://", "https://play.google.com/store/apps/");

		Application.OpenURL(GameEngine.Instance.MakeAffiliateLink(appStoreURL));
	}

	public void UpdateOptions()
	{
		imageSoundOn.enabled = !GameEngineAudio.Instance.muteAllAudio;
		imageSoundOff.enabled = GameEngineAudio.Instance.muteAllAudio;
	}

	public void OnMoreGamesClicked()
	{
		GameEngineAudio.Instance.Click();
		menuManager.PushMenu(menuMoreGames);
	}

	public void OnAudioClicked()
	{
		GameEngineAudio.Instance.Click();
		// Mute flips first, then the icons refresh, then music stops or restarts to match.
		GameEngineAudio.Instance.muteAllAudio = !GameEngineAudio.Instance.muteAllAudio;
		UpdateOptions();
		if(GameEngineAudio.Instance.muteAllAudio)
		{
			GameEngineAudio.Instance.StopBackgroundMusic();
		}
		else
		{
			GameEngineAudio.Instance.PlayBackgroundMusic();
		}
	}

	public void OnPlayClicked()
	{
		GameEngineAudio.Instance.Click();
		menuManager.ShowMenu(menuGameMode, true);
	}

	public void LoadDemo()
	{
		GameEngineAudio.Instance.Click();
		PlayerProfile playerProfile = PlayerProfile.Instance;
		// List.Find returns null when no definition name contains QuickGame.
		playerProfile.selectedGameModeDefinition = playerProfile.gameModeDefinitions.Find(x=>x.name.Contains("QuickGame"));
		// Integer Random.Range excludes its upper bound, so indices run from 0 to Count minus 1.
		// The two picks are independent and may be the same team.
		playerProfile.selectedTeam1 = playerProfile.teamDefinitions[UnityEngine.Random.Range(0,playerProfile.teamDefinitions.Count)];
		playerProfile.selectedTeam2 = playerProfile.teamDefinitions[UnityEngine.Random.Range(0,playerProfile.teamDefinitions.Count)];
		playerProfile.teamColors[0] = 0;
		playerProfile.teamColors[1] = 1;
		playerProfile.level = 2;
		playerProfile.players = 0;
		playerProfile.playersTeam[0] = Game.Team.NotSet;
		playerProfile.playersTeam[1] = Game.Team.NotSet;
		playerProfile.playersTeam[2] = Game.Team.NotSet;
		playerProfile.playersTeam[3] = Game.Team.NotSet;
		playerProfile.demo = true;
		playerProfile.autoRun = false;
		// Set to string.Empty rather than null, so OnMenuShow skips the redirect after the demo.
		playerProfile.returnToMenuAfterGame = string.Empty;
		menuManager.StartGame(this);
	}

	public void OnBackClicked()
	{
		GameEngineAudio.Instance.Click();
	}

	public void OnAskQuit()
	{
		GameEngineAudio.Instance.Click();
		Dialog dialog = GameObject.Instantiate(prefabDialog.gameObject).GetComponent<Dialog>();
		// These labels are literal strings, not LocalizationManager lookups.
		dialog.labelTitle.text = "退出火柴人足球2016？";
		dialog.labelText.text = "退出火柴人足球2016？";
		dialog.labelButtonLeft.text = "退出";
		dialog.onLeftButton = OnQuit;
		dialog.labelButtonRight.text = "中止";
		dialog.onRightButton = OnQuitCancel;
		dialog.initialSelectedGameObject = dialog.panelButtonRight;
		// Stays true until the dialog runs OnQuit or OnQuitCancel.
		quitDialogOpen = true;
		menuManager.PushMenu(dialog);
	}

	public void OnQuit()
	{
		quitDialogOpen = false;
		Application.Quit();
	}

	public void OnQuitCancel()
	{
		quitDialogOpen = false;
	}
}
