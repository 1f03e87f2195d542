using System;
using System.Collections.Generic;
using System.Linq;
using Drarivan;
using Drarivan.Models.Apis.Responses;
using UnityEngine;

namespace Drarivan.Models
{
    /// <summary>
    /// Event facility
    /// </summary>
    public class EventFacilityModel
    {
        [SerializableField("id", "イベント加工施設ID")]
        protected int m_id;

        [SerializableField("itemId", "アイテムID")]
        protected int m_itemId;

        [SerializableField("buttonName", "ボタンのファイル名")]
        protected string m_buttonName;

        [SerializableField("buttonScale", "ボタンの大きさ")]
        protected Vector2 m_buttonScale;

        [SerializableField("pointId", "ポイントID")]
        protected int m_pointId;

        [SerializableField("remainingTime", "残り時間")]
        protected long m_remainingTime;

        public EventFacilityModel() { }

        public int id { get { return m_id; } }

        public int itemId { get { return m_itemId; } }

        /// <summary>
        /// Maps the server item id to ItemList; NONE when GameController is absent.
        /// </summary>
        public ItemList item { get { return GameController.sInstance != null ? GameController.sInstance.objectsItemList[m_itemId] : ItemList.NONE; } }

        public ItemListParam.InnerClass param { get { return GameController.GetItemParam(item); } }

        public string buttonName { get { return m_buttonName; } }

        public Vector2 buttonScale { get { return m_buttonScale; } }

        public int pointId { get { return m_pointId; } }

        /// <summary>
        /// Same lookup as item, applied to the point id.
        /// </summary>
        public ItemList point { get { return GameController.sInstance != null ? GameController.sInstance.objectsItemList[m_pointId] : ItemList.NONE; } }

        public ItemListParam.InnerClass pointParam { get { return GameController.GetItemParam(point); } }

        public long remainingTime { get { return m_remainingTime; } }
    }
}

[Serializable]
public class FlowerPointEventRecvModel : BaseModel<FlowerPointEventRecvModel>
{

    /// <summary>
    /// 回収結果のキー
    /// </summary>
    public string key;

    /// <summary>
    /// クリア済み数
    /// </summary>
    public int alreadyGotPresentNum;
}

[Serializable]
public class FlowerSeedGetItemModel : BaseModel<FlowerSeedGetItemModel>
{

    public int type;
    public int itemId;
    public int count;

    /// <summary>
    /// 商品アイテムのタイプを取得する
    /// </summary>
    public ItemList GetItemType()
    {

        // Type 1 and 2 are fixed currencies; any other type is looked up by item id in the item
        // table.
        if (type == 1)
        {
            return ItemList.RUBY;
        }
        else if (type == 2)
        {
            return ItemList.COIN;
        }
        else
        {
            // FirstOrDefault returns null when no entry matches, and then reading ObjectName
            // throws.
            var itemData = GameController.sInstance.m_ItemList.Param.FirstOrDefault(c => c.ObjectId == itemId);
            return itemData.ObjectName;
        }
    }
}

[Serializable]
public class FishingEventModel : BaseModel<FishingEventModel>
{
    public int versionId; // 釣りのバージョンID
    public int alreadyGotPresentNum; // お魚回収数
}

[Serializable]
public class FishingAchievementModel : BaseModel<FishingAchievementModel>
{
    /// <summary>
    /// Four plain counters; the achieve fields are numbered slots with no meaning given here.
    /// </summary>
    public int acceptCount;
    public int achieve1;
    public int achieve2;
    public int achieve3;
}

[Serializable]
public class ExplorerPointEventRecvModel : BaseModel<ExplorerPointEventRecvModel>
{

    /// <summary>
    /// 回収結果のキー
    /// </summary>
    public string key;

    /// <summary>
    /// クリア済み数
    /// </summary>
    public int alreadyGotPresentNum;
}

[Serializable]
public class ExplorerRubyLotteryModel : BaseModel<ExplorerRubyLotteryModel>
{

    /// <summary>
    /// 当選判定
    /// </summary>
    public bool IS_WIN;

    /// <summary>
    /// 当選したルビー
    /// </summary>
    public int RUBY_COUNT;
}

[Serializable]
public class EventCurrencyStatusModel : BaseModel<EventCurrencyStatusModel>
{
    public int eventId;

    /// <summary>
    /// ポイントのアイテムID
    /// </summary>
    public int itemId;

    /// <summary>
    /// 所持しているポイント数
    /// </summary>
    public int count;

    /// <summary>
    /// 獲得済みのポイント総数
    /// </summary>
    public int totalCount;

}

/// <summary>
/// ねこ交換所の交換データ
/// </summary>
public class ExchangeDataModel
{
	public class Layout
	{
		/// <summary>
		/// 背景のアイコンアイテム
		/// </summary>
		[SerializableField("iconId", "iconId")]
		protected int m_srcItemID;

		/// <summary>
		/// フォントのカラー
		/// </summary>
		[SerializableField("fontColor", "font色")]
		protected string m_fontColor;

		public Layout() { }

		/// <summary>
		/// NONE when GameController is absent.
		/// </summary>
		public ItemList srcItem { get { return GameController.sInstance != null ? GameController.sInstance.objectsItemList[m_srcItemID] : ItemList.NONE; } }

		/// <summary>
		/// The enum value of the mapped item, not the raw server id; the two differ.
		/// </summary>
		public int srcItemID { get { return (int)srcItem; } }

		public Color fontColor
		{
			get
			{
				// The '#' is prepended before parsing; a failed parse yields pale yellow, and
				// alpha is forced to 1.
				var isDecode = ColorUtility.TryParseHtmlString("#" + m_fontColor, out Color color);
				if (!isDecode)
				{
					color = new Color(255.0f / 255.0f, 254.0f / 255.0f, 169.0f / 255.0f);
				}

				color.a = 1.0f;
				return color;
			}
		}
	}

	public ExchangeDataModel() { }

	/// <summary>
	/// id
	/// </summary>
	[SerializableField("id", "ID")]
	protected int m_id;

	/// <summary>
	/// ねこ交換所の交換データ
	/// </summary>
	[SerializableField("categories", "交換リスト")]
	protected List<ExchangeGroup> m_groupList;

	public int id { get { return m_id; } }

	public List<ExchangeGroup> groupList { get { return m_groupList; } }

	/// <summary>
	/// ねこ交換所の背景のデータ
	/// </summary>
	public Layout layout;
}
