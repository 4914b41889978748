using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The pause screen, with the match statistics of both teams. After the match it stays up as the
/// statistics screen, without its resume button and without pausing.
/// </summary>
public class MenuPause : Menu
{
	public GameObject buttonResume;
	public Text labelStatsTeam1;
	public Text labelStatsTeam2;

	Game game;
	Hud hud;
	bool dontPause;

	public override void Awake()
	{
		base.Awake();
		game = GameObject.Find("Game").GetComponent<Game>();
		hud = GameObject.Find("Hud").GetComponent<Hud>();
	}

	public override void OnMenuOpen()
	{
		base.OnMenuOpen();
		if (!dontPause)
		{
			buttonResume.SetActive(true);
			Game.SetPause(true);
		}
	}

	public override void OnMenuShow()
	{
		base.OnMenuShow();
		// Team 1's possession is rounded as Game rounds it for its achievement; before anyone
		// has had the ball it is even.
		int ballSum = game.stat_ball[1] + game.stat_ball[2];
		int possession1 = ballSum == 0 ? 50 : (int)((float)game.stat_ball[1] / ballSum * 100 + 0.5f);
		labelStatsTeam1.text = StatsText(1, possession1);
		labelStatsTeam2.text = StatsText(2, 100 - possession1);
	}

	public override void OnMenuClosed()
	{
		base.OnMenuClosed();
		Game.SetPause(false);
	}

	/// <summary>
	/// One figure a line: goals, possession, shots, passes (completed/played), corners, penalties.
	/// </summary>
	string StatsText(int team, int possession)
	{
		return game.stat_score[team] + "\n"
			+ possession + "%\n"
			+ game.stat_shots[team] + "\n"
			+ game.stat_passok[team] + "/" + game.stat_passes[team] + "\n"
			+ game.stat_corner[team] + "\n"
			+ game.stat_penalty[team];
	}

	public void HideResumeButtonAndDontPause()
	{
		dontPause = true;
		buttonResume.SetActive(false);
		Game.SetPause(false);
	}

	public void OnResumeClicked()
	{
		hud.OnPauseClicked();
	}

	public void OnQuitClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click();
		game.RemoveDelegates();
		Game.SetPause(false);
		Application.LoadLevel("Menu");
	}
}
