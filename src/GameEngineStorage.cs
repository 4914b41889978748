using System.IO;
using UnityEngine;

/// <summary>
/// The game's saved settings and progress: a PList read at start from the persistent data
/// folder and written back by Save().
/// </summary>
public class GameEngineStorage : GameEngineSingleton<GameEngineStorage>
{
    public const string FILE_NAME = "plist.json";

    public PList plist;

    // Raised before the plist is written, so that the owners of data outside it put it in.
    public event System.Action onSave;

    public static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, FILE_NAME); }
    }

    void Awake()
    {
        plist = PList.Load(FilePath);
    }

    public void Save()
    {
        if (onSave != null)
            onSave();
        plist.Save(FilePath);
    }
}
