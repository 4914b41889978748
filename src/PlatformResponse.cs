/// <summary>
/// What the platform server answers: the newest version of the game and whether to update.
/// </summary>
[System.Serializable]
public class PlatformResponse
{
    public const string STATUS_NO_UPDATE = "NO_UPDATE";

    [System.Serializable]
    public class PlatformVersion
    {
        public string version;
        public string status;
    }

    [System.Serializable]
    public class VersionInformation
    {
        public PlatformVersion desktop = new PlatformVersion();
    }

    public VersionInformation versionInformation = new VersionInformation();

    public PlatformResponse()
    {
    }

    public PlatformResponse(string version, string status)
    {
        versionInformation.desktop.version = version;
        versionInformation.desktop.status = status;
    }
}
