/// <summary>
/// The build's settings, read from Resources/BuildConfiguration.json by GameEngine.
/// </summary>
[System.Serializable]
public class BuildConfiguration
{
    public bool moreGamesSupported;
    public string appStoreURL;
    public string affiliateToken;
    public string platformURL;
    public string patchURL;
}
