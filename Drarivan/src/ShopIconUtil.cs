/*
 * Computes a uniform scale that fits an item icon sprite's larger side to 160 units, and resets
 * the sprite's offset as a side effect.
 */
using UnityEngine;

public static class ShopIconUtil
{
    public static Vector2 GetItemIconScale(ItemList item, exSprite itemIcon)
    {
        Vector2 scale = Vector2.one * 2f;

        itemIcon.offset = Vector2.zero;
        itemIcon.useTextureOffset = true;

        float shortEdge = 0.0f;
        float magnification = 0.0f;
        // Picks the larger of width and height. Example: 80 by 40 gives 160/80 = 2, and a zero
        // size is treated as 1, giving 160.
        if ((itemIcon.width - itemIcon.height) < 0)
        {
            shortEdge = itemIcon.height;
        }
        else
        {
            shortEdge = itemIcon.width;
        }
        if (shortEdge == 0)
        {
            shortEdge = 1f;
        }
        magnification = 160f / shortEdge;

        return new Vector2(magnification, magnification);

    }
}
