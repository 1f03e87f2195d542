using System.Collections.Generic;

#region BoatParam
/// <summary>
/// Not marked Serializable, unlike the server models above, so Unity's serializer will not fill it.
/// </summary>
public class FisheryBoatParamSettingsModel
{
    public string Name;
    public int UnlockFishingLevel;
    public int MaxUseCount;
    public int RepairTime;
    public int MinResultCount;
    public int MaxResultCount;
    /// <summary>
    /// Rich1 to Rich3 are copied as given; the constructor checks no range and no order against
    /// each other.
    /// </summary>
    public int Rich1;
    public int Rich2;
    public int Rich3;

    public FisheryBoatParamSettingsModel() { }

    /// <summary>
    /// Parameter names match the fields, so this. is required; without it each assignment would
    /// write to the parameter.
    /// </summary>
    public FisheryBoatParamSettingsModel(string Name, int UnlockFishingLevel, int MaxUseCount, int RepairTime, int MinResultCount, int MaxResultCount, int Rich1, int Rich2, int Rich3)
    {
        this.Name = Name;
        this.UnlockFishingLevel = UnlockFishingLevel;
        this.MaxUseCount = MaxUseCount;
        this.RepairTime = RepairTime;
        this.MinResultCount = MinResultCount;
        this.MaxResultCount = MaxResultCount;
        this.Rich1 = Rich1;
        this.Rich2 = Rich2;
        this.Rich3 = Rich3;
    }
}
#endregion

#region RouteParam
public class FisheryRouteParamSettingsModel
{
    public int Id;
    public string Name;
    public string BoatName;
    /// <summary>
    /// The crew count and the time this route takes are stored unchecked.
    /// </summary>
    public int NeedPeople;
    public int FisheryTime;

    public FisheryRouteParamSettingsModel() { }

    public FisheryRouteParamSettingsModel(int Id, string Name, string BoatName, int NeedPeople, int FisheryTime)
    {
        this.Id = Id;
        this.Name = Name;
        this.BoatName = BoatName;
        this.NeedPeople = NeedPeople;
        this.FisheryTime = FisheryTime;
    }
}
#endregion

#region ResultParam
public class FisheryResultParamSettingsModel
{
    public int Id;
    public string Name;
    public string FishName;
    /// <summary>
    /// The rate is stored as given; nothing here requires the rates of one sea to sum to 1.
    /// </summary>
    public float Rate;
    public int Sea;

    public FisheryResultParamSettingsModel() { }

    public FisheryResultParamSettingsModel(int Id, string Name, string FishName, float Rate, int Sea)
    {
        this.Id = Id;
        this.Name = Name;
        this.FishName = FishName;
        this.Rate = Rate;
        this.Sea = Sea;
    }
}
#endregion




//////////////////////////////////////////////////////////////////////////////////////////////////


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

    /// <summary>
    /// Both lists are stored by reference; AddBoxItemCategory will later mutate the caller's lists.
    /// </summary>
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
        // Appends to the end of each list, so the "もちもの" shelf comes after every shelf from the
        // server. Both lists must be non-null, and calling this twice adds the shelf twice.
        ShopLayoutList.Add(new ShopLayoutModel(ShopData.BOX_ITEM_CATEGORY_NAME, false, string.Empty,
            "NONE", "もちもの", "NONE", "SHELF3", string.Empty,
            new List<Drarivan.Models.StoreBuildingCategoryItemModel>(), true));

        // The second layout gets its own new instance, so the two shelves never share state.
        secondLayout.Add(new ShopLayoutModel(ShopData.BOX_ITEM_CATEGORY_NAME, false, string.Empty,
            "NONE", "もちもの", "NONE", "SHELF3", string.Empty,
            new List<Drarivan.Models.StoreBuildingCategoryItemModel>(), true));

    }
}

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

    public ShopLayoutModel()
    {
        // NONE
    }

    /// <summary>
    /// Defaults to not a box shelf and converts the numeric id to the string category.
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

        if (_items != null)
        {
            // Copies the item list so later changes to the caller's list do not reach this shelf.
            // A null argument leaves items null.
            items = new List<Drarivan.Models.StoreBuildingCategoryItemModel>(_items);
        }
        isBox = _isBox;
    }
}
/// <summary>
/// 取得履歴
/// api名：eventFishDictionary
/// api概要：イベントの図鑑から取得履歴情報を取得します。
/// for 2nd Anniversary NPCShop
/// </summary>
[System.Serializable]
public class EventFishDictionaryServerModel : BaseModel<EventFishDictionaryServerModel>
{
	public string EventName = string.Empty;
    public List<EventFishDictionaryFishModel> record = new List<EventFishDictionaryFishModel>();
}


[System.Serializable]
public class EventFishDictionaryFishModel
{
    public int id;
    public int c;
    public float s;
    public int a1s;
    public int a2s;
    public int a3s;
    public bool n;
}
