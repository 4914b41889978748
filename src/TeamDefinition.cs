using UnityEngine;

/// <summary>
/// A team as read from Resources/Teams.json: its names, its ratings (0 to 100) and its two kits.
/// In nameShort a space breaks the line and an underscore stands for a space on the HUD.
/// </summary>
[System.Serializable]
public class TeamDefinition
{
    public int no;
    public string name;
    public string nameShort;
    public int goal;
    public int defense;
    public int offense;
    public bool isWoman;
    public Color colPants1;
    public Color colShirt1;
    public Color colSocks1;
    public Color colPants2;
    public Color colShirt2;
    public Color colSocks2;
    public Sprite logo;

    /// <summary>
    /// Kit 1 with shirt and pants swapped, for a match against a team in a like kit.
    /// </summary>
    public void CalcAlternativeColor1(ref Color pants, ref Color shirt, ref Color socks)
    {
        pants = colShirt1;
        shirt = colPants1;
        socks = colPants1;
    }

    /// <summary>
    /// Kit 2 with shirt and pants swapped.
    /// </summary>
    public void CalcAlternativeColor2(ref Color pants, ref Color shirt, ref Color socks)
    {
        pants = colShirt2;
        shirt = colPants2;
        socks = colPants2;
    }
}
