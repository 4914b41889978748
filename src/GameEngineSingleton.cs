using UnityEngine;

/// <summary>
/// Base of the game's managers: one GameObject named after T that carries T and lives across
/// scene loads. Instance creates it on first use; Initialize creates it when absent.
/// </summary>
public class GameEngineSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            Initialize();
            return instance;
        }
    }

    public static void Initialize()
    {
        if (instance != null)
            return;

        // The object is activated only after instance is set, so Awake of T (and of anything
        // it reaches) already finds the one instance.
        GameObject go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        instance = go.AddComponent<T>();
        DontDestroyOnLoad(go);
        go.SetActive(true);
    }
}
