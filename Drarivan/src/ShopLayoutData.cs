/*
 * Holds two lists of shelf layouts and can append a "もちもの" shelf to both. AddBoxItemCategory needs
 * both lists already set, so after the parameterless constructor both must be assigned before it
 * is called.
 */
using System.Collections.Generic;

/// <summary>
/// 倉庫に配置する１棚の設定情報
/// </summary>
public class ShopLayoutData
{
    /// <summary>
    /// 倉庫に配置する設定情報リスト
    /// </summary>
    public List<ShopLayoutModel> ShopLayoutList;
    public List<ShopLayoutModel> secondLayout;

    public ShopLayoutData()
    {
        // NONE
    }

    public ShopLayoutData(List<ShopLayoutModel> shopLayoutList, List<ShopLayoutModel> _secondLayout)
    {
        ShopLayoutList = shopLayoutList;
        secondLayout = _secondLayout;
    }


    /// <summary>
    /// サーバーから受け取る棚カテゴリの内側に「もちもの」カテゴリを追加する
    /// </summary>
    public void AddBoxItemCategory()
    {
        // Each list gets its own model instance, with its own copy of an empty item list and isBox
        // true, so changing the shelf in one list does not change the other.
        ShopLayoutList.Add(new ShopLayoutModel(ShopData.BOX_ITEM_CATEGORY_NAME, false, string.Empty,
            "NONE", "もちもの", "NONE", "SHELF3", string.Empty,
            new List<Drarivan.Models.StoreBuildingCategoryItemModel>(), true));

        secondLayout.Add(new ShopLayoutModel(ShopData.BOX_ITEM_CATEGORY_NAME, false, string.Empty,
            "NONE", "もちもの", "NONE", "SHELF3", string.Empty,
            new List<Drarivan.Models.StoreBuildingCategoryItemModel>(), true));

    }
}
