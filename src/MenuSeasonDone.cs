using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown after the match that finished a season with a top-three place: the player's team's final
/// place, then on to the statistics.
/// </summary>
public class MenuSeasonDone : Menu
{
	public Hud hud;
	public Text labelResult;

	public override void OnMenuShow()
	{
		base.OnMenuShow();
		int rank = SeasonManager.Instance.getSeasonLastFinishingRank(PlayerProfile.Instance.selectedGameModeDefinition.seasonDefinition);
		labelResult.text = "第" + rank + "名";
	}

	public void OnContinueClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click();
		hud.HideSeasonDoneMenu();
	}
}
