/// <summary>
/// The patch service as the menus reach it: the same object as GameEngineSingleton&lt;Patch&gt;.
/// </summary>
public static class GameEnginePatch
{
    public static void Initialize()
    {
        GameEngineSingleton<Patch>.Initialize();
    }
}
