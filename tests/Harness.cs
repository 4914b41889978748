using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts a test in one of the game's scenes (example/Scenes.cs) on a clean stand-in host, with
/// fresh storage and a fixed random seed, so every test runs alike.
/// </summary>
public static class Harness
{
    public static void Start(string scene)
    {
        Host.Reset();
        string path = Path.Combine(Path.GetTempPath(), "tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        Application.persistentDataPath = path;
        UnityEngine.Random.InitState(1);
        Scenes.Register();
        Application.LoadLevel(scene);
        Host.RunFrame();
    }

    /// <summary>
    /// The component T of the active object of that name (null when there is none).
    /// </summary>
    public static T Find<T>(string name) where T : Component
    {
        GameObject go = GameObject.Find(name);
        return go == null ? null : go.GetComponent<T>();
    }

    /// <summary>
    /// Clicks the button of the active object of that name, as a player would.
    /// </summary>
    public static void Press(string name)
    {
        Find<Button>(name).onClick.Invoke();
    }
}
