using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts by key, read from Resources/Localization.json.
/// </summary>
public class LocalizationManager : GameEngineSingleton<LocalizationManager>
{
    [System.Serializable]
    public class LocalizedText
    {
        public string key;
        public string text;
    }

    [System.Serializable]
    public class LocalizationData
    {
        public LocalizedText[] texts;
    }

    private Dictionary<string, string> texts = new Dictionary<string, string>();

    void Awake()
    {
        TextAsset textAsset = Resources.Load<TextAsset>("Localization");
        LocalizationData data = JsonUtility.FromJson<LocalizationData>(textAsset.text);
        foreach (LocalizedText localizedText in data.texts)
        {
            texts[localizedText.key] = localizedText.text;
        }
    }

    /// <summary>
    /// The text for key; an unknown key answers the key itself.
    /// </summary>
    public string GetText(string key)
    {
        string text;
        return texts.TryGetValue(key, out text) ? text : key;
    }
}
