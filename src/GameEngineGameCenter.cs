using UnityEngine;

/// <summary>
/// Achievements and leaderboards, handed on to UnityEngine.Social. Each achievement is reported
/// once: an unlocked one is remembered in storage.
/// </summary>
public class GameEngineGameCenter : GameEngineSingleton<GameEngineGameCenter>
{
    public void UnlockAchievement(string id)
    {
        string key = "Achievement " + id;
        if (GameEngineStorage.Instance.plist.getBool(key, false))
            return;

        Social.ReportProgress(id, 100.0, success =>
        {
            if (success)
            {
                GameEngineStorage.Instance.plist.setBool(key, true);
                GameEngineStorage.Instance.Save();
            }
        });
    }

    public void ReportScore(long score, string leaderboardId)
    {
        Social.ReportScore(score, leaderboardId, success => { });
    }
}
