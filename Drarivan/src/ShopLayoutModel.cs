/*
 * Plain settings for one shelf: its category, signboard text and look, badge and label types,
 * shelf type and items. Every constructor except the parameterless one passes down a chain to the
 * string-category constructor, which fills every field.
 */
using System.Collections.Generic;

/// <summary>
/// 倉庫下部の１棚の設定情報
/// </summary>
public class ShopLayoutModel
{
    /// <summary>
    /// カテゴリの種類
    /// </summary>
    public string Category;

    /// <summary>
    /// 看板を表示するかどうか
    /// </summary>
    public bool IsDeploy;

    /// <summary>
    /// 看板に表示
    /// </summary>
    public string Name;

    /// <summary>
    /// " new" アイコン表示の設定
    /// </summary>
    public string BadgeType;

    /// <summary>
    /// 看板のテキスト
    /// NONE = なし、直接文字を記入する、".../.../..."（別階表示）
    /// </summary>
    public string LabelName;

    /// <summary>
    /// " HOT" アイコン表示の「ラベル」の設定
    /// </summary>
    public string LabelType;

    /// <summary>
    /// 棚の種類、SHELF1またはSHELF2
    /// Memo:OLDは2種類の棚
    /// SHELF0,SHELF1,SHELF2,SHELF3,SHELF4
    /// </summary>
    public string ShelfType;

    /// <summary>
    /// 看板のビジュアルの指定
    /// </summary>
    public string fileName;

    /// <summary>
    /// 棚に配置するアイテム
    /// </summary>
    public List<Drarivan.Models.StoreBuildingCategoryItemModel> items;

    /// <summary>
    /// 「もちもの」カテゴリかどうか
    /// </summary>
    public bool isBox;

    /// <summary>
    /// Leaves every field at its default, so items and all the strings stay null until they are
    /// set.
    /// </summary>
    public ShopLayoutModel()
    {
        // NONE
    }

    /// <summary>
    /// The int-id overloads pass into the string one: the id becomes Category through ToString, so
    /// id 7 gives "7". This overload sets isBox false, so only callers that pass true mark a box
    /// shelf.
    /// </summary>
    public ShopLayoutModel(int _id, bool _isDeploy, string _name, string _badgeType, string _labelName, string _labelType, string _shelfType, string _fileName, List<Drarivan.Models.StoreBuildingCategoryItemModel> _items)
        : this(_id, _isDeploy, _name, _badgeType, _labelName, _labelType, _shelfType, _fileName, _items, false)
    {
        // NONE
    }
    public ShopLayoutModel(int _id, bool _isDeploy, string _name, string _badgeType, string _labelName, string _labelType, string _shelfType, string _fileName, List<Drarivan.Models.StoreBuildingCategoryItemModel> _items, bool _isBox)
        : this(_id.ToString(), _isDeploy, _name, _badgeType, _labelName, _labelType, _shelfType, _fileName, _items, _isBox)
    {
        // NONE
    }

    public ShopLayoutModel(string _category, bool _isDeploy, string _name, string _badgeType, string _labelName, string _labelType, string _shelfType, string _fileName, List<Drarivan.Models.StoreBuildingCategoryItemModel> _items, bool _isBox)
    {
        Category = _category;
        IsDeploy = _isDeploy;

        Name = _name;
        BadgeType = _badgeType;
        LabelName = _labelName;
        LabelType = _labelType;
        ShelfType = _shelfType;

        fileName = _fileName;

        // The item list is copied, so later changes to the caller's list do not reach the shelf. A
        // null list leaves items null rather than empty.
        if (_items != null)
        {
            items = new List<Drarivan.Models.StoreBuildingCategoryItemModel>(_items);
        }
        // ShopLayoutData.AddBoxItemCategory passes true here, with ShopData.BOX_ITEM_CATEGORY_NAME
        // as the category.
        isBox = _isBox;
    }
}
