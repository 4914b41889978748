using UnityEngine;

public static class GameEngineMisc
{
    /// <summary>
    /// Makes the material show exactly the sprite's part of its atlas texture.
    /// </summary>
    public static void SpriteFromAtlasToMaterial(Sprite sprite, Material material)
    {
        Texture2D texture = sprite.texture;
        Rect rect = sprite.textureRect;
        material.mainTexture = texture;
        material.mainTextureOffset = new Vector2(rect.x / texture.width, rect.y / texture.height);
        material.mainTextureScale = new Vector2(rect.width / texture.width, rect.height / texture.height);
    }
}
