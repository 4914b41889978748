// Stand-ins for the third-party libraries the scripts name: Photon's MonoBehaviour base class (networking;
// no Photon member is used), the Rewired namespace (input; only imported) and GooglePlayDownloader (Android
// expansion-file plugin).
using System.IO;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
    }
}

namespace Rewired
{
    internal static class Placeholder
    {
    }
}

public static class GooglePlayDownloader
{
    /// <summary>The main expansion file ("main.*.obb") in that folder, or null.</summary>
    public static string GetMainOBBPath(string expansionFilePath)
    {
        if (expansionFilePath == null || !Directory.Exists(expansionFilePath)) return null;
        string[] found = Directory.GetFiles(expansionFilePath, "main.*.obb");
        if (found.Length == 0) return null;
        System.Array.Sort(found);
        return found[0];
    }
}
