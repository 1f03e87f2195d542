/*
 * Reports whether a decoration item belongs to a fixed set of eight item ids, using a hash set for
 * constant-time lookup; every other item returns false.
 */
using System.Collections.Generic;

public static class IgnoreContinuousReposit
{
    private static readonly HashSet<ItemList> IgnoreContinuousRepositDecoList =
        new HashSet<ItemList>(){
            ItemList.PKIDSGACHATILE,
            ItemList.PKIDSMUKKUTILE,
            ItemList.PKIDSGACHAFENCE,
            ItemList.PKIDSMUKKUFENCE,
            ItemList.LAWSONNYANKOTILE1,
            ItemList.LAWSONNYANKOTILE2,
            ItemList.LAWSONNYANKOTILE3,
            ItemList.LAWSONNYANKOTILE4,
        };

    public static bool IsTarget(ItemList item)
    {
        return IgnoreContinuousRepositDecoList.Contains(item);
    }
}
