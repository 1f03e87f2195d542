using System.Collections;
using System.Collections.Generic;
using Drarivan;
using Drarivan.Networking;
using Drarivan.Models.Apis;
using Drarivan.Models.Apis.Responses;
using Drarivan.Models;
using UnityEngine;

namespace Drarivan.Models.Apis
{
    /// <summary>
    /// Login
    /// </summary>
    [EntryPoint("/user/login")]
    public class Login : Api<Responses.Login>
    {
        /// <summary>
        /// Sent as the "force" post parameter; it stays false unless the overwrite constructor is
        /// used.
        /// </summary>
        [PostParam("force")]
        protected bool m_force;

        /// <summary>
        /// Leaves force at false, so a plain login does not ask to overwrite.
        /// </summary>
        public Login() { }

        public Login(bool forceOverWrite)
        {
            m_force = forceOverWrite;
        }
    }

    /// <summary>
    /// 引き継ぎキー発行 & 継続ログイン
    /// </summary>
    [EntryPoint("/user/refresh")]
    public class Refresh : Api<Responses.Refresh> { }

    /// <summary>
    /// setting_cmn_002 はじめるボタンタップ
    /// </summary>
    [EntryPoint("/actionlog/pushstart")]
    public class PushStart : Api<Null> { }

    /// <summary>
    /// 旅人一覧取得
    /// </summary>
    [EntryPoint("/data/travel-nya-book")]
    public class GetTravelerBook : Api<List<TravelerBookItemModel>> { }

    /// <summary>
    /// 旅人報酬情報取得
    /// </summary>
    [EntryPoint("/user-travel-nya-book-achievement/index")]
    public class GetTravelerBookAchievement : Api<TravelerBookItemAchievementModel> { }

    /// <summary>
    /// バージョン情報取得
    /// </summary>
    [EntryPoint("/ver/index")]
    public class GetVers : Api<VerModel> { }

    /// <summary>
    /// 旅人報酬取得
    /// </summary>
    [EntryPoint("/user-travel-nya-book/reward")]
    public class RewardTravelerBook : Api<List<RewardModel>> { }

    /// <summary>
    /// 旅人報酬取得
    /// </summary>
    [EntryPoint("/user-travel-nya-book-item-achievement/reward")]
    public class RewardTravelerBookAchievement : Api<ItemRewardModel>
    {
        [PostParam("itemId")]
        protected int m_itemId;
        [PostParam("itemCount")]
        protected int m_itemCount;

        public RewardTravelerBookAchievement() { }

        public RewardTravelerBookAchievement(ItemList item, int itemCount)
        {
            // An item with no parameter entry sends id 0 instead of throwing, so the request still
            // goes out with a zero item id.
            var itemData = GameController.GetItemParam(item);
            m_itemId = itemData == null ? 0 : (int)itemData.ObjectId;
            m_itemCount = itemCount;
        }
    }

    /// <summary>
    /// かくれんぼするボタン押下
    /// </summary>
    [EntryPoint("/user-hide-seek/seek")]
    public class HideSeekEventSeek : Api<HideSeekEventSeekModel>
    {
        /// <summary>
        /// The second argument is a readable label for the field; the wire name is the first.
        /// </summary>
        [PostParam("hideSeekObjectId", "かくれんぼobjectID")]
        protected int m_hideSeekObjectId;
        [PostParam("islandId", "島ID")]
        protected int m_islandId;
		
        public HideSeekEventSeek() { }

        /// <summary>
        /// The object must not be null; its id is read directly.
        /// </summary>
        public HideSeekEventSeek(UserHideSeekEventObjectModel hideSeekObject, int islandId)
        {
            m_hideSeekObjectId = hideSeekObject.id;
            m_islandId = islandId;
        }
    }

	/// <summary>
	/// 引退する(返す)
	/// </summary>
	[EntryPoint("/user-travel-nya/back")]
	public class ReturnTraveler : Api<UserTravelerModel> { }
	
	/// <summary>
	/// ねこ交換所の交換情報を取得
	/// </summary>
	[EntryPoint("/exchange/show")]
	public class ShowExchange : Api<ExchangeDataModel>
	{
		/// <summary>
		/// ねこ交換所のID
		/// </summary>
		[PostParam("exchangeId")]
		protected int m_exchangeId;

		/// <summary>
		/// This endpoint has only this constructor, so every request carries an explicit exchange
		/// id.
		/// </summary>
		public ShowExchange(int exchangeId)
		{
            m_exchangeId = exchangeId;
		}
	}

	/// <summary>
	/// 仲間の情報を取得
	/// </summary>
	[EntryPoint("/user/show")]
	public class ShowFriend : Api<Responses.Friend>
	{
		[PostParam("userId")]
		protected int m_userId;

		public ShowFriend() { }

		public ShowFriend(int userId)
		{
			m_userId = userId;
		}
	}

	/// <summary>
	/// チャレンジボードアップデート
	/// </summary>
	[EntryPoint("/mission/update")]
	public class UpdateMissions : Api<ChallengeBoardModel>
	{
		/// <summary>
		/// ミッションデータ
		/// </summary>
		[PostParam("missions")]
		protected List<MissionProgressModel> m_missions;

		/// <summary>
		/// ネコレベル
		/// </summary>
		[PostParam("level")]
		protected int m_level;

		/// <summary>
		///釣り堀レベル
		/// </summary>
		[PostParam("fishLevel")]
		protected int m_fishLevel;

		/// <summary>
		/// 施設データBits
		/// </summary>
		[PostParam("facilities")]
		protected string m_facilities;

		public UpdateMissions() { }

		/// <summary>
		/// Each mission is converted in enumeration order, so the posted list keeps the order of
		/// the input sequence.
		/// </summary>
		public UpdateMissions(IEnumerable<global::MissionModel> models, int level, int fishLevel, Bits facilities)
		{
			// A fresh list is built on every call, so the request never shares the caller's
			// collection.
			m_missions = new List<MissionProgressModel>();
			foreach (var m in models)
			{
				m_missions.Add(new MissionProgressModel(m));
			}
			m_level = level;
			m_fishLevel = fishLevel;
			// The facility bits are posted as their string form, not as a number.
			m_facilities = facilities.ToString();
		}
	}

	/// <summary>
	/// よかったねボタン押下
	/// </summary>
	[EntryPoint("/user-travel-nya/nice")]
	public class GoodTraveler : Api<List<ItemRewardModel>>
	{
		[PostParam("userTravelNyaId")]
		protected int m_userTravelNyaId;

		public GoodTraveler() { }

		public GoodTraveler(int userTravelNyaId)
		{
			m_userTravelNyaId = userTravelNyaId;
		}
	}

	/// <summary>
	/// たびとのメールを閲覧済みにする
	/// </summary>
	[EntryPoint("/user-travel-nya-message/lock")]
	public class LockTravelerMail : Api<Null>
	{
		[PostParam("userTravelNyaMessageId")]
		protected long m_userTravelNyaMessageId;

		public LockTravelerMail() { }

		public LockTravelerMail(long userTravelNyaMessageId)
		{
			m_userTravelNyaMessageId = userTravelNyaMessageId;
		}
	}

	/// <summary>
	/// たびとのメールを未読にする
	/// </summary>
	[EntryPoint("/user-travel-nya-message/unlock")]
	public class UnLockTravelerMail : Api<Null>
	{
		[PostParam("userTravelNyaMessageId")]
		protected long m_userTravelNyaMessageId;

		public UnLockTravelerMail() { }

		public UnLockTravelerMail(long userTravelNyaMessageId)
		{
			m_userTravelNyaMessageId = userTravelNyaMessageId;
		}
	}

	/// <summary>
	/// たびの演出が完了しかつ引退する
	/// </summary>
	[EntryPoint("/user-travel-nya-port/receive")]
	public class ReceiveTravelerAction : Api<Null>
	{
		[PostParam("userTravelNyaId")]
		protected int m_userTravelNyaId;
		/// <summary>
		/// The enum value is posted as this request's action type.
		/// </summary>
		[PostParam("actionType")]
		protected UserTravelerActionTypeModel m_actionType;

		public ReceiveTravelerAction() { }

		/// <summary>
		/// Marks a traveler's trip as received with the given action type.
		/// </summary>
		public ReceiveTravelerAction(int userTravelNyaId, UserTravelerActionTypeModel actionType)
		{
			m_userTravelNyaId = userTravelNyaId;
			m_actionType = actionType;
		}
	}
}

namespace Drarivan.Models.Apis.Responses
{
	/// <summary>
	/// ミッション情報
	/// </summary>
	public class MissionProgressModel
	{
		[SerializableField("id")]
		protected int m_id;
		[SerializableField("type")]
		protected MissionCategory m_category;
		[SerializableField("count")]
		protected long m_progressCount;

		public MissionProgressModel() { }

		/// <summary>
		/// Maps a client mission onto the server category enum by name.
		/// </summary>
		public MissionProgressModel(global::MissionModel model)
		{
			m_id = model.mid;

			// Social event missions are reported under SOCIAL rather than EVENT; every other
			// mission sends its own category name.
			var type = model.category == global::MissionModel.Category.EVENT && model.isSocial ? MissionCategory.SOCIAL.ToString() : model.category.ToString();

			// A category name with no matching MissionCategory member throws inside Enum.Parse; it
			// is caught and sent as NONE so the update can still be posted.
			try
			{
				var category = (MissionCategory)System.Enum.Parse(typeof(MissionCategory), type);
				m_category = category;
			}
			catch (System.Exception)
			{
				m_category = MissionCategory.NONE;
			}

			m_progressCount = model.count;
		}

		public int id { get { return m_id; } }

		public MissionCategory category { get { return m_category; } }

		public long progressCount { get { return m_progressCount; } }
	}
	
	/// <summary>
	/// 交換先(報酬)
	/// </summary>
	public class ExchangeRewardModel
	{
		[SerializableField("rewards", "交換先アイテム")]
		protected List<ExchangeItem.ItemData> m_rewards;

		[SerializableField("limitCount", "残交換上限")]
		protected int m_limitCount;

		public ExchangeRewardModel(){}

		public List<ExchangeItem.ItemData> destinationItem { get { return m_rewards; } }

		/// <summary>
		/// 残交換上限
		/// </summary>
		public int limitCount { get { return m_limitCount; } }

		/// <summary>
		/// 交換上限に達しているか
		/// </summary>
		public bool isLimit { get { return m_limitCount == 0; } }

		/// <summary>
		/// 交換上限が無いか
		/// </summary>
		public bool unlimited { get { return m_limitCount == -1; } }
	}

	/// <summary>
	/// Challenge Board response
	/// </summary>
	public class ChallengeBoardModel
	{
		[SerializableField("missions")]
		protected List<MissionModel> m_missions;

		[SerializableField("title")]
		protected MissionTitleModel m_title;

		[SerializableField("nextCount")]
		protected long m_nextCount;

		public ChallengeBoardModel() { }

		public List<MissionModel> missions { get { return m_missions; } }

		public MissionTitleModel title { get { return m_title; } }

		public long nextCount { get { return m_nextCount; } }
	}

	/// <summary>
	/// ログインモデル.
	/// </summary>
	public class Login
	{
		[SerializableField("user")]
		protected UserModel m_user;

		[SerializableField("logger")]
		protected bool m_logger;

		public Login() { }

		public UserModel user { get { return m_user; } }

		public bool logger { get { return m_logger; } }
	}

	public class Refresh
	{
		[SerializableField("travelNya")]
		protected UserTravelerModel m_traveler;
		/// <summary>
		/// When the server omits this field the list stays empty rather than null.
		/// </summary>
		[Optional]
		[SerializableField("hideSeeks")]
		protected List<UserHideSeekEventModel> m_hideSeeks = new List<UserHideSeekEventModel>();

		public Refresh() { }

		public UserTravelerModel traveler { get { return m_traveler; } }

		public List<UserHideSeekEventModel> hideSeeks { get { return m_hideSeeks; } }
	}

	/// <summary>
	/// 仲間の情報
	/// </summary>
	public class Friend
	{
		[SerializableField("user")]
		protected UserModel m_user;

		[SerializableField("liked")]
		protected bool m_liked;

		[SerializableField("isFriend")]
		protected bool m_isFriend;

		[SerializableField("catfoods")]
		protected List<string> m_catfoods;

		[SerializableField("isButterfly")]
		protected bool m_isButterfly;

		public Friend() { }

		public UserModel user { get { return m_user; } }

		public bool liked { get { return m_liked; } }

		public bool isFriend { get { return m_isFriend; } }

		public List<string> catfoods { get { return m_catfoods; } }

		public bool isButterfly { get { return m_isButterfly; } }
	}

	/// <summary>
	/// かくれんぼ結果
	/// </summary>
	public class HideSeekEventSeekModel
	{
		[SerializableField("id", "かくれんぼID")]
		protected int m_hideSeekEventId;

		[SerializableField("reward", "報酬")]
		protected ItemRewardModel m_reward;

		[SerializableField("seeks", "叩ける残り叩ける回数")]
		protected List<UserHideSeekEventRemainingModel> m_seeks;

		public HideSeekEventSeekModel() { }

		public int hideSeekEventId { get { return m_hideSeekEventId; } }

		public ItemRewardModel reward { get { return m_reward; } }

		public List<UserHideSeekEventRemainingModel> seeks { get { return m_seeks; } }
	}

	/// <summary>
	/// 達成報酬
	/// </summary>
	public class AchievementReward
	{
		[SerializableField("items")]
		protected List<UserItemModel> m_items;

		[SerializableField("colors")]
		protected List<UserTravelerColorModel> m_colors;

		public AchievementReward() { }

		public List<UserItemModel> items { get { return m_items; } }

		public List<UserTravelerColorModel> colors { get { return m_colors; } }

		/// <summary>
		/// Throws if either list was left null by the response; two empty lists give false.
		/// </summary>
		public bool hasReward { get { return m_items.Count + m_colors.Count > 0; } }
	}

	/// <summary>
	/// 旅人データ
	/// </summary>
	public class Traveler
	{
		/// <summary>
		/// Both lists start empty so readers never see null when a field is absent.
		/// </summary>
		[SerializableField("colors")]
		protected List<TravelerColorModel> m_colors = new List<TravelerColorModel>();

		[Optional]
		[SerializableField("bookItems")]
		protected List<TravelerBookItemModel> m_bookItems = new List<TravelerBookItemModel>();

		public Traveler() { }

		public List<TravelerColorModel> colors { get { return m_colors; } }

		public List<TravelerBookItemModel> bookItems { get { return m_bookItems; } }
	}
}

/// <summary>
/// 交換元
/// </summary>
public class ExchangeItem
{
	/// <summary>
	/// 交換元(消費)
	/// </summary>
	[SerializableField("items", "交換元アイテム")]
	protected List<ItemData> m_items;

	/// <summary>
	/// 交換先(報酬)
	/// </summary>
	[SerializableField("rewards", "交換先アイテム")]
	protected List<ItemData> m_rewards;

	public ExchangeItem() { }

	public List<ItemData> sourceItems { get { return m_items; } }

	public List<ItemData> destinationItem { get { return m_rewards; } }

	/// <summary>
	/// アイテム情報
	/// </summary>
	public class ItemData
	{
		/// <summary>
		/// アイテムID
		/// </summary>
		[SerializableField("itemId", "アイテム")]
		protected int m_itemId;

		/// <summary>
		/// アイテム個数
		/// </summary>
		[SerializableField("itemCount", "アイテム数")]
		protected int m_count;

		public ItemData() { }

		/// <summary>
		/// Without a GameController instance this yields NONE instead of indexing the item table.
		/// </summary>
		public ItemList itemID { get { return GameController.sInstance != null ? GameController.sInstance.objectsItemList[m_itemId] : ItemList.NONE; } }

		/// <summary>
		/// Follows itemID, so it depends on GameController too.
		/// </summary>
		public ItemListParam.InnerClass param { get { return GameController.GetItemParam(itemID); } }

		public int count { get { return m_count; } }
	}
}

/// <summary>
/// ねこ交換のバダーリーのベース部分
/// </summary>
public class ExchangeObject
{
	/// <summary>
	/// バッジの項目データ
	/// </summary>
	public class Layout
	{
		/// <summary>
		/// バッジのアイコンアイテム
		/// </summary>
		[SerializableField("itemId", "表示用アイテム")]
		public int m_itemId;

		public Layout() { }

		/// <summary>
		/// Same guard as ItemData: NONE when no GameController exists.
		/// </summary>
		public ItemList showID { get { return GameController.sInstance != null ? GameController.sInstance.objectsItemList[m_itemId] : ItemList.NONE; } }
	}

	/// <summary>
	/// ねこ交換所でのオブジェクトのID
	/// </summary>
	[SerializableField("id", "交換ID")]
	protected int m_id;

	/// <summary>
	/// バッジの項目データ
	/// </summary>
	[SerializableField("layout", "layout")]
	protected Layout m_layout;

	/// <summary>
	/// 交換データ
	/// </summary>
	[SerializableField("trade", "交換データ")]
	public ExchangeItem itemList;

	/// <summary>
	/// 残交換上限
	/// </summary>
	[SerializableField("limitCount", "残交換上限")]
	protected int m_limitCount;

	public ExchangeObject() { }

	/// <summary>
	/// ねこ交換所でのオブジェクトのID
	/// </summary>
	public int id { get { return m_id; } }

	public Layout layout { get { return m_layout; } }

	/// <summary>
	/// 残交換上限
	/// </summary>
	public int limitCount { get { return m_limitCount; } set { m_limitCount = value; } }

	/// <summary>
	/// 交換上限に達しているか
	/// </summary>
	public bool isLimit { get { return m_limitCount == 0; } }

	/// <summary>
	/// 交換上限が無いか
	/// </summary>
	public bool unlimited { get { return m_limitCount == -1; } }
}

/// <summary>
/// ネコ交換所のデータ行
/// </summary>
public class ExchangeLine
{
	/// <summary>
	/// 行の項目データ
	/// </summary>
	public class Layout
	{
		/// <summary>
		/// 編成種類
		/// </summary>
		public enum AlignType
		{
			LEFT,
			CENTER,
			RIGHT,
		}

		/// <summary>
		/// 棚の配置タイプ
		/// </summary>
		[SerializableField("align", "align")]
		protected AlignType m_align;

		public Layout() { }

		/// <summary>
		/// Exposes the align enum as its ordinal: LEFT 0, CENTER 1, RIGHT 2; reordering the enum
		/// changes these numbers.
		/// </summary>
		public int layoutType { get { return (int)m_align; } }
	}

	/// <summary>
	/// 棚の配置データ
	/// </summary>
	[SerializableField("layout", "layout")]
	protected Layout m_layout;

	/// <summary>
	/// 棚の配置で表示するオブジェクトの配置リスト
	/// </summary>
	[SerializableField("trades", "カテゴリリスト")]
	protected List<ExchangeObject> m_objList;

	public ExchangeLine() { }

	/// <summary>
	/// 棚の配置データ
	/// </summary>
	public Layout layout { get { return m_layout; } }

	/// <summary>
	/// 棚の配置で表示するオブジェクトの配置リスト
	/// </summary>
	public List<ExchangeObject> objList { get { return m_objList; } }
}

public class ExchangeGroup
{
	public class Layout
	{
		/// <summary>
		/// 棚のUIテクスチャ名
		/// </summary>
		[SerializableField("fileName", "棚のテクスチャ名(UI Atlas)")]
		protected string m_shelfName;

		/// <summary>
		/// 棚のカラー(web色指定のString)
		/// </summary>
		[SerializableField("color", "棚の色")]
		protected string m_color;

		/// <summary>
		/// バッジのUIテクスチャ名
		/// </summary>
		[SerializableField("badgeFileName", "バッジのテクスチャ名(UI Atlas)")]
		protected string m_badgeName;

		/// <summary>
		/// バッジのカラー(web色指定のString)
		/// </summary>
		[SerializableField("badgeColor", "バッジの色")]
		protected string m_badgeColorCode;

		/// <summary>
		/// バッジのアイコンのUIテクスチャ名
		/// </summary>
		[SerializableField("badgeIconName", "バッジのアイコンテクスチャ名(UI Atlas)")]
		protected string m_badgeIconName;

		/// <summary>
		/// バッジのテキスト
		/// </summary>
		[SerializableField("badgeText", "バッジのテキスト")]
		public string badgeText;

		/// <summary>
		/// バッジのテキストカラー(web色指定のString)
		/// </summary>
		[SerializableField("badgeTextColor", "バッジのテキスト色")]
		protected string m_badgeTextColorCode;

		/// <summary>
		/// 棚上に描かれるラベルテキスト
		/// </summary>
		[SerializableField("labelText", "ラベルのテキスト")]
		protected string m_labelText;

		/// <summary>
		/// ラベルテキストの色(web色指定のString)
		/// </summary>
		[SerializableField("labelTextColor", "ラベルのテキスト色")]
		protected string m_labelTextColorCode;

		public Layout() { }

		public string shelfName { get { return m_shelfName; } }

		/// <summary>
		/// The stored code has no leading '#', so one is prepended before parsing.
		/// </summary>
		public Color color
		{
			get
			{
				var isDecode = ColorUtility.TryParseHtmlString("#" + m_color, out Color color);
				if (!isDecode)
				{
					// Unparseable or missing codes fall back to a fixed pale yellow, and alpha is
					// always forced to 1 so the shelf is never transparent.
					color = new Color(255.0f / 255.0f, 254.0f / 255.0f, 169.0f / 255.0f);
				}

				color.a = 1.0f;
				return color;
			}
		}

		public string badgeName { get { return m_badgeName; } }

		/// <summary>
		/// Same parsing and pale yellow fallback as color.
		/// </summary>
		public Color badgeColor
		{
			get
			{
				var isDecode = ColorUtility.TryParseHtmlString("#" + m_badgeColorCode, out Color color);
				if (!isDecode)
				{
					color = new Color(255.0f / 255.0f, 254.0f / 255.0f, 169.0f / 255.0f);
				}

				color.a = 1.0f;
				return color;
			}
		}

		public string badgeIconName { get { return m_badgeIconName; } }

		/// <summary>
		/// Same parsing and pale yellow fallback as color.
		/// </summary>
		public Color badgeTextColor
		{
			get
			{
				var isDecode = ColorUtility.TryParseHtmlString("#" + m_badgeTextColorCode, out Color color);
				if (!isDecode)
				{
					color = new Color(255.0f / 255.0f, 254.0f / 255.0f, 169.0f / 255.0f);
				}

				color.a = 1.0f;
				return color;
			}
		}

		public string labelText { get { return m_labelText; } }

		/// <summary>
		/// Same parsing and pale yellow fallback as color.
		/// </summary>
		public Color labelTextColor
		{
			get
			{
				var isDecode = ColorUtility.TryParseHtmlString("#" + m_labelTextColorCode, out Color color);
				if (!isDecode)
				{
					color = new Color(255.0f / 255.0f, 254.0f / 255.0f, 169.0f / 255.0f);
				}

				color.a = 1.0f;
				return color;
			}
		}
	}

	/// <summary>
	/// 棚のデータ
	/// </summary>
	[SerializableField("layout", "layout")]
	protected Layout m_layout;

	/// <summary>
	/// 棚に並ぶ行のリスト
	/// </summary>
	[SerializableField("lines", "交換リスト")]
	protected List<ExchangeLine> m_lineList;

	public ExchangeGroup() { }

	public Layout layout { get { return m_layout; } }

	public List<ExchangeLine> lineList { get { return m_lineList; } }
}
