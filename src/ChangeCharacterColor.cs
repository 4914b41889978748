using UnityEngine;

/// <summary>
/// Dresses a character model in its team's kit: the model's materials named "Pants", "Shirt" and
/// "Socks" take the given colours.
/// </summary>
public static class ChangeCharacterColor
{
    /// <summary>
    /// A goalkeeper wears his team's shirt colour inverted, so he stands out from his team.
    /// </summary>
    public static void SetColor(GameEngineAnimatedCharacter character, Color pants, Color shirt, Color socks, bool isGoalie)
    {
        if (isGoalie)
            shirt = new Color(1 - shirt.r, 1 - shirt.g, 1 - shirt.b, shirt.a);

        foreach (SkinnedMeshRenderer r in character.GetComponentsInChildren<SkinnedMeshRenderer>(true))
        {
            foreach (Material m in r.materials)
            {
                // Unity names a renderer's own copy of a material "<name> (Instance)".
                if (m.name.StartsWith("Pants"))
                    m.color = pants;
                else if (m.name.StartsWith("Shirt"))
                    m.color = shirt;
                else if (m.name.StartsWith("Socks"))
                    m.color = socks;
            }
        }
    }
}
