/*
 * Sets a sprite's name and, when given atlas lists, switches to the atlas that contains it.
 */
using UnityEngine;

public static class UISpriteExtensions
{
    public static void SetSpriteName(this UISprite sprite, string spriteName, UIAtlasList atlasList = null, bool useFoilEffect = false)
    {
        if (atlasList == null)
        {
            // With no list, only the name changes and the current atlas is kept.
            sprite.spriteName = spriteName;
            return;
        }

        UIAtlas[] atlases = useFoilEffect ? atlasList.FoilAtlases : atlasList.Atlases;

        // The first atlas in array order that has the sprite wins. If none has it, the sprite is
        // left unchanged and a warning is logged against it.
        foreach (var atlas in atlases)
        {
            if(atlas.GetSprite(spriteName) != null)
            {
                sprite.atlas = atlas;
                sprite.spriteName = spriteName;
                return;
            }
        }

        Debug.LogWarning("Could not find sprite named: " + spriteName, sprite);
    }
}
