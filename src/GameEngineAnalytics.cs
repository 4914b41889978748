using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// Game events, handed on to Unity Analytics. Category and action name the event for the
/// trackers that group events that way; Unity Analytics takes the name and parameters.
/// </summary>
public class GameEngineAnalytics : GameEngineSingleton<GameEngineAnalytics>
{
    public void LogEvent(string name, Dictionary<string, object> parameters, string category = null, string action = null)
    {
        Analytics.CustomEvent(name, parameters);
    }
}
