using UnityEngine;

/// <summary>
/// The graphics quality level the game runs at.
/// </summary>
public class GameEngineQuality : GameEngineSingleton<GameEngineQuality>
{
    public int GetQualityLevel()
    {
        return QualitySettings.GetQualityLevel();
    }
}
