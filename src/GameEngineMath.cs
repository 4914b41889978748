using UnityEngine;

public static class GameEngineMath
{
    /// <summary>
    /// True in percent out of 100 calls.
    /// </summary>
    public static bool GetRandomBool(int percent)
    {
        return Random.Range(0, 100) < percent;
    }
}
