using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Downloads the build's patch (GameEngine.buildConfiguration.patchURL) into the persistent
/// data folder as soon as it is created. With no patch URL there is nothing to download.
/// </summary>
public class Patch : GameEngineSingleton<Patch>
{
    public bool isDownloading;
    public bool hasDownloaded;

    void Awake()
    {
        GameEngine.Initialize();
        string url = GameEngine.buildConfiguration.patchURL;
        if (!string.IsNullOrEmpty(url))
        {
            isDownloading = true;
            StartCoroutine(Download(url));
        }
    }

    IEnumerator Download(string url)
    {
        WWW www = new WWW(url);
        yield return www;

        if (www.error == null)
        {
            string path = Path.Combine(Application.persistentDataPath, Path.GetFileName(new System.Uri(url).LocalPath));
            File.WriteAllBytes(path, www.bytes);
            hasDownloaded = true;
        }
        else
        {
            Debug.Log("Patch: download failed " + www.error);
        }
        isDownloading = false;
    }
}
