/*
 * Represents one cat customer built on Character. A static constructor fills PartsDictionary,
 * which maps each colour-part index to the prefab part name that gets coloured. CreateUI or
 * outside code calls Setup with a cat setting record, which resets the per-customer state.
 * SetupRoutine is then polled to apply one colour part or accessory per call. State begin, resume
 * and end hooks are forwarded to static CustomerManager methods, and the order flags here decide
 * whether a customer counts as waiting or cancelled.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Linq;

using Mathf = UnityEngine.Mathf;

public class Customer : Character
{
	//=========================================================
	//	enum定義
	//=========================================================
	/// <summary>
	/// キャラクターの色分けパーツのID
	/// </summary>
	public enum COLOR_PARTS
	{
		/// <summary>
		/// The numeric values double as indexes into EnableParts and PartsColor and as
		/// PartsDictionary keys, running from BASE = 0 to LEG_FRONT = 15, so reordering or
		/// inserting members shifts every later part.
		/// </summary>
		BASE = 0,
		ARM_R,
		LEG_R,
		TAIL_BASE,
		SABI_LEFT,
		EAR_RIGHT,
		CHEEKS_RIGHT,

		HACHI,
		TORA_HEAD,
		TORA_BACK,
		TORA_TAIL_1,
		BODY_2_BASE,
		BACK_SPECK_1,
		BACK_SPECK_2,
		EYE,
		LEG_FRONT,

		/// <summary>
		/// NUM equals 16, the count of parts, and the static constructor registers all 16.
		/// </summary>
		NUM,
	}

	/// <summary>
	/// キャラクターID
	/// </summary>
	public enum CUSTOMER_ID
	{
		NONE = 0,
		/// <summary>
		/// Each group counts up from its explicit start: PATTERN021 is 21, CELEB020 is 519, RARE020
		/// is 1019 and MONO010 is 1509, so inserting a member renumbers the rest of its group.
		/// </summary>
		PATTERN001 = 1,
		PATTERN002,
		PATTERN003,
		PATTERN004,
		PATTERN005,
		PATTERN006,
		PATTERN007,
		PATTERN008,
		PATTERN009,
		PATTERN010,
		PATTERN011,
		PATTERN012,
		PATTERN013,
		PATTERN014,
		PATTERN015,
		PATTERN016,
		PATTERN017,
		PATTERN018,
		PATTERN019,
		PATTERN020,
		PATTERN021,
		CELEB001 = 500,
		CELEB002,
		CELEB003,
		CELEB004,
		CELEB005,
		CELEB006,
		CELEB007,
		CELEB008,
		CELEB009,
		CELEB010,
		CELEB011,
		CELEB012,
		CELEB013,
		CELEB014,
		CELEB015,
		CELEB016,
		CELEB017,
		CELEB018,
		CELEB019,
		CELEB020,

		RARE001 = 1000,
		RARE002,
		RARE003,
		RARE004,
		RARE005,
		RARE006,
		RARE007,
		RARE008,
		RARE009,
		RARE010,
		RARE011,
		RARE012,
		RARE013,
		RARE014,
		RARE015,
		RARE016,
		RARE017,
		RARE018,
		RARE019,
		RARE020,

		MONO001 = 1500,
		MONO002,
		MONO003,
		MONO004,
		MONO005,
		MONO006,
		MONO007,
		MONO008,
		MONO009,
		MONO010,
	}

	public enum RARITY
	{
		NONE = -1,
		MONO = 0,	// 3匹
		PATTERN = 1,	// 20匹(通常)
		RARE = 2,	// 20匹(レア)
		CELEB = 3,	// 20匹(有名人)
	}

	/// <summary>
	/// 初期化タイプ
	/// </summary>
	public enum INITAILIZE_TYPE
	{
		NONE = 0,
		GAME_CENTERPARK,	// ゲーム中の広場
		GAME_SHIP,			// ゲーム中のクルーズ船
		EVENT_NEWCUSTOMER,	// イベント新規客
		UI,					// UI上
		NUM,
	}

	/// <summary>
	/// 台詞分類
	/// </summary>
	public enum SERIF_GENRE
	{
		NONE = -1,
		ITEM_DEPENDENT = 0,		// アイテム依存
		FRIENDLY = 1,			// 人なつこい
		SELFISH = 2,			// わがまま
		MYPACE = 3,				// マイペース
		SERIOUS = 4,			// 生真面目

		// アイテム依存
		FOODWARM = 50,			// 温かいフード
		FOODCOLD = 51,			// 冷えてるフード
		FOODDESSERT = 52,		// デザート
		FOODSTAPLE = 53,		// 主食
		FOODFISH = 54,			// 魚介

		// 有名ねこ
		CELEB001 = 500,
		CELEB002 = 501,
		CELEB003 = 502,
		CELEB004 = 503,
		CELEB005 = 504,
		CELEB006 = 505,
		CELEB007 = 506,
		CELEB008 = 507,
		CELEB009 = 508,
		CELEB010 = 509,
		CELEB011 = 510,
		CELEB012 = 511,
		CELEB013 = 512,
		CELEB014 = 513,
		CELEB015 = 514,
		CELEB016 = 515,
		CELEB017 = 516,
		CELEB018 = 517,
		CELEB019 = 518,
		CELEB020 = 519,

		// 常連ねこ
		RARE001 = 1000,
		RARE002 = 1001,
		RARE003 = 1002,
		RARE004 = 1003,
		RARE005 = 1004,
		RARE006 = 1005,
		RARE007 = 1006,
		RARE008 = 1007,
		RARE009 = 1008,
		RARE010 = 1009,
		RARE011 = 1010,
		RARE012 = 1011,
		RARE013 = 1012,
		RARE014 = 1013,
		RARE015 = 1014,
		RARE016 = 1015,
		RARE017 = 1016,
		RARE018 = 1017,
		RARE019 = 1018,
		RARE020 = 1019,
	}

	//=========================================================
	//	定数定義
	//=========================================================
	/// <summary>
	/// 換毛期モードの色
	/// </summary>
	public static Color SILHOUETTE_COLOR = new Color(0.1f, 0.1f, 0.1f);
	
	//=========================================================
	//	プロパティ
	//=========================================================
	public static bool TapDisableFlag = true;   // タッチ受付開始フラグ
	public static bool TapEnableFlag = false;   // タッチ受付を許可しているかフラグ

	//=========================================================
	//	定義
	//=========================================================
	// キャラクター色分けパーツとそのプレファブ名の対応付けクラス
	public struct PartsParamter
	{
		/// <summary>
		/// Holds the same value as the dictionary key; SyncColorPartsSetting and SetupRoutine read
		/// it back to index PartsColor.
		/// </summary>
		public COLOR_PARTS Parts;
		public string PrefabName;
	}

	//=========================================================
	//	static変数
	//=========================================================
	static public Dictionary<int, PartsParamter> PartsDictionary = new Dictionary<int, PartsParamter>();

	/// <summary>
	/// 広場エリア入時刻点
	/// </summary>
	static public Vector2Int CenterParkEntrance = new Vector2Int(13, 10);
	/// <summary>
	/// 広場エリア出時刻点
	/// </summary>
	static public Vector2Int CenterParkExit = new Vector2Int(13, 9);
	/// <summary>
	/// 船着き場エリア入時刻点
	/// </summary>
	static public Vector2Int PortEntrance = new Vector2Int(0, 9);
	/// <summary>
	/// 船着き場エリア出時刻点
	/// </summary>
	static public Vector2Int PortExit = new Vector2Int(0, 10);

	//=========================================================
	//	private変数
	//=========================================================
	CUSTOMER_ID m_CustomerId = CUSTOMER_ID.NONE;	// キャラクターID
	INITAILIZE_TYPE m_InitializeType = INITAILIZE_TYPE.NONE;	// 初期化タイプ
	/// <summary>
	/// -1 means no order; Setup overwrites it with its orderId argument.
	/// </summary>
	int m_OrderId = -1;		// 注文リストID
	bool m_IsOnline = false;		// オンライン注文フラグ
	/// <summary>
	/// While this holds default(CharacterState), DefaultWalk falls back to the state chosen from
	/// the initialize type.
	/// </summary>
	CharacterState m_EventState;	// 固有のイベント時に使用するステート

	List<string> m_OptionList = new List<string>();					// 注文した味付けオプション
	/// <summary>
	/// GetSaveData hands out this same list instance rather than a copy, and so does the property
	/// getter.
	/// </summary>
	List<OrderShopModel.SpecialPresent> m_SpecialItemList = new List<OrderShopModel.SpecialPresent>();	// 注文した特別アイテム(上限3種類メインの補正あり)

	CustomerCatSetting.InnerClass m_CatSetting = null;		// ねこの設定情報
	bool m_Silhouette = false;		// 換毛期モードのシルエットで表示するフラグ

	/// <summary>
	/// These are cursors for SetupRoutine, counting colour parts and accessories already applied;
	/// Setup resets both to 0.
	/// </summary>
	int m_SeqColorParts;
	int m_SeqEquipCloth;

	/// <summary>
	/// オーダーする施設
	/// </summary>
	ItemList m_TargetFacility = ItemList.NONE;

	// 3島のお客様用
	int m_Island2StackInfoIndex = -1;	// 3島のお客様の場合のスタックインフォの管理番号
	bool m_LandingFlag = false;			// 着陸フラグ
	bool m_OrderSuccessFlag = false;	// オーダー受注フラグ
	bool m_OrderCancelFlag = false;		// オーダーキャンセルフラグ
	bool m_GladWait = false;			// ごきげん待機フラグ
	Vector3 m_NewCustomerPos = Vector3.zero;	// 新規客の出現座標

	// 島3のお客様イベント用
	int m_CruiseShipWaitIndex = -1;		// クルーズ船の順番待ち場所
	//=========================================================
	//	メソッド
	//=========================================================
	static Customer()
	{
		// Runs once before the class is first used; because Dictionary.Add throws on a duplicate
		// key, a later AddParts call for an already registered part throws.
		Customer.AddParts("BASE", COLOR_PARTS.BASE);
		Customer.AddParts("CLCOLOR_EYE", COLOR_PARTS.EYE);
		Customer.AddParts("CLCOLOR_ARM_R", COLOR_PARTS.ARM_R);
		Customer.AddParts("CLCOLOR_LEG_R", COLOR_PARTS.LEG_R);
		Customer.AddParts("CLCOLOR_SABI_L", COLOR_PARTS.SABI_LEFT);
		Customer.AddParts("CLCOLOR_EAR_R", COLOR_PARTS.EAR_RIGHT);
		Customer.AddParts("CLCOLOR_CHEEKS_R", COLOR_PARTS.CHEEKS_RIGHT);
		Customer.AddParts("CLCOLOR_TORA_BACK", COLOR_PARTS.TORA_BACK);
		Customer.AddParts("CLCOLOR_TORA_HEAD", COLOR_PARTS.TORA_HEAD);
		Customer.AddParts("CLCOLOR_TORA_TAIL_1", COLOR_PARTS.TORA_TAIL_1);
		Customer.AddParts("CLCOLOR_HACHI", COLOR_PARTS.HACHI);
		Customer.AddParts("CLCOLOR_TAIL_BASE", COLOR_PARTS.TAIL_BASE);
		Customer.AddParts("CLCOLOR_BODY_2_BASE", COLOR_PARTS.BODY_2_BASE);
		Customer.AddParts("CLCOLOR_BACK_SPECK_1", COLOR_PARTS.BACK_SPECK_1);
		Customer.AddParts("CLCOLOR_BACK_SPECK_2", COLOR_PARTS.BACK_SPECK_2);
		Customer.AddParts("CLCOLOR_LEG_FRONT", COLOR_PARTS.LEG_FRONT);
	}
	
	// キャラクター色分けパーツとそのプレファブ名を対応付けるメソッド
	public static void AddParts(string name, COLOR_PARTS parts)
	{
		// Both struct fields are assigned before use, so the local counts as definitely assigned
		// without new.
		PartsParamter param;
		param.PrefabName = name;
		param.Parts = parts;
		Customer.PartsDictionary.Add((int)parts, param);
	}

	// PartsDictionaryの内容をvalueで配列に吐き出すメソッド
	public static List<KeyValuePair<int, PartsParamter>> GetColorPartsList()
	{
		// ToList copies the pairs, so editing the returned list does not change PartsDictionary.
		return PartsDictionary.ToList();
	}

	// プレファブを生成するメソッド
	public static Customer CreateUI(CUSTOMER_ID customerId, bool silhouette = false)
	{
		// データが生成されていないのでエラー
		if (CustomerManager.sInstance == null)
		{
			// Every failure logs the same message and returns null; nothing has been instantiated
			// yet at this point, so there is nothing to destroy.
			Debug.LogError("CreateUI Error");
			return null;
		}

		// プレファブが設定されていないのでエラー
		if (CustomerManager.sInstance.characterPrefab == null)
		{
			Debug.LogError("CreateUI Error");
			return null;
		}

		// プレファブの生成
		GameObject customerObject = Instantiate(CustomerManager.sInstance.characterPrefab);

		// 生成失敗でエラー
		if (customerObject == null)
		{
			Debug.LogError("CreateUI Error");
			return null;
		}

		// 本スクリプトを取得
		Customer customer = customerObject.GetComponent<Customer>();
		if (customer == null)
		{
			Debug.LogError("CreateUI Error");
			// From here on each failure destroys the freshly instantiated object, so a failed call
			// leaves no stray instance in the scene.
			Destroy(customerObject);
			return null;
		}

		//--------------
		//	本体ではコライダーを使用しない
		//--------------
		BoxCollider collider = customerObject.GetComponent<BoxCollider>();
		// Turning the collider off keeps the UI copy out of physics raycasts and collisions.
		if (collider != null)
			collider.enabled = false;

		// ねこの設定情報を取得
		CustomerCatSetting.InnerClass param = CustomerManager.sInstance.GetCustomerSetting(customerId);
		// 取得失敗でエラー
		if (param == null)
		{
			Debug.LogError("CreateUI Error");
			Destroy(customerObject);
			return null;
		}

		// 初期化に失敗したのでエラー
		if (!customer.Setup(param, INITAILIZE_TYPE.UI, -1, silhouette))
		{
			Debug.LogError("CreateUI Error");
			Destroy(customerObject);
			return null;
		}

		return customer;
	}

	// 色分けパーツの色取得メソッド
	static public bool GetPartsColor(CUSTOMER_ID customerId, COLOR_PARTS partsId, out Color color)
	{
		// 外部から取り出し
		CustomerCatSetting.InnerClass catSetting = CustomerManager.sInstance.GetCustomerSetting(customerId);
		// color is assigned on every path; a missing setting or a disabled part yields white with
		// false.
		if (catSetting == null)
		{
			color = Color.white;
			return false;
		}

		// 有効チェック
		if (catSetting.EnableParts[(int)partsId] == false)
		{
			color = Color.white;
			return false;
		}

		color = catSetting.PartsColor[(int)partsId];
		return true;
	}

	/// <summary>
	/// ボディ下地色分けパーツの色反映メソッド
	/// 色を反映できた場合true
	/// </summary>
	static public bool SyncColorPartsSetting(Character chara, Customer.CUSTOMER_ID customerId)
	{
		if (chara == null)
		{
			return false;
		}

		CustomerCatSetting.InnerClass customerSetting = CustomerManager.sInstance.GetCustomerSetting(customerId);
		if (customerSetting == null)
		{
			return false;
		}

		if (chara.m_AccessoryManager == null)
		{
			return false;
		}

		// Only indexes that are enabled and registered in PartsDictionary are coloured, and the
		// rest are skipped silently; the method still returns true even if no part was coloured.
		for (int i = 0; i < customerSetting.EnableParts.Length; i++)
		{
			PartsParamter partsParam;
			if (!customerSetting.EnableParts[i])
			{
				continue;
			}
			if (!Customer.PartsDictionary.TryGetValue(i, out partsParam))
			{
				continue;
			}
			chara.m_AccessoryManager.SetCatColorParts(partsParam.PrefabName, customerSetting.PartsColor[(int)partsParam.Parts], isGameLayer: true);
		}
		return true;
	}

	public int OrderId
	{
		get { return m_OrderId; }
		set { m_OrderId = value; }
	}

	public CUSTOMER_ID CustomerId
	{
		get { return m_CustomerId; }
		set { m_CustomerId = value; }
	}

	public INITAILIZE_TYPE InitializeType
	{
		get { return m_InitializeType; }
		set { m_InitializeType = value; }
	}

	public bool IsOnline
	{
		get { return m_IsOnline; }
		set { m_IsOnline = value; }
	}

	public List<OrderShopModel.SpecialPresent> SpecialItemList
	{
		get { return m_SpecialItemList; }
		set { m_SpecialItemList = value; }
	}

	public ItemList TargetFacility
	{
		get { return m_TargetFacility; }
		set { m_TargetFacility = value; }
	}

	public int Island2StackInfoIndex
	{
		get { return m_Island2StackInfoIndex; }
		set { m_Island2StackInfoIndex = value; }
	}

	public bool LandingFlag
	{
		get { return m_LandingFlag; }
		set { m_LandingFlag = value; }
	}

	public bool OrderSuccessFlag
	{
		get { return m_OrderSuccessFlag; }
		set { m_OrderSuccessFlag = value; }
	}

	public bool OrderCancelFlag
	{
		get { return m_OrderCancelFlag; }
		set { m_OrderCancelFlag = value; }
	}

	public bool GladWait
	{
		get { return m_GladWait; }
		set { m_GladWait = value; }
	}

	public int CruiseShipWaitIndex
	{
		get { return m_CruiseShipWaitIndex; }
		set { m_CruiseShipWaitIndex = value; }
	}

	public Vector3 NewCustomerPos
	{
		get { return m_NewCustomerPos; }
		set { m_NewCustomerPos = value; }
	}

	//===================================================
	// 客用にメソッドオーバーライド
	//===================================================
	public OrderShopModel.CustomerData GetSaveData()
	{
		// The option and special item lists are shared by reference, so later changes to this
		// customer's lists show up in the returned data.
		OrderShopModel.CustomerData ret = new OrderShopModel.CustomerData();
		ret.OrderId = m_OrderId;
		ret.CustomerId = m_CustomerId;
		ret.Name = m_NName;
		ret.OptionList = m_OptionList;
		ret.SpecialItems = m_SpecialItemList;
		ret.IsOnline = m_IsOnline;
		return ret;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="data">外部データベース情報(リファレンス渡し)</param>
	/// <param name="type">初期化タイプ</param>
	/// <param name="orderId">注文データマスターID</param>
	/// <param name="silhouette">換毛期シルエットモード</param>
	public bool Setup(CustomerCatSetting.InnerClass data, INITAILIZE_TYPE type, int orderId = -1, bool silhouette = false)
	{
		// 引数からキャラクター情報を取得
		m_CustomerId = data.CustomerId;
		// Fields are reset before the accessory check below, so a false return still leaves the
		// customer re-initialized.
		m_InitializeType = type;

		// 基本情報初期化
		m_NId = 0;
		m_NName = string.Empty;
		m_OrderId = orderId;
		m_Silhouette = silhouette;

		m_CatSetting = data;

		m_SeqColorParts = 0;
		m_SeqEquipCloth = 0;
		m_LandingFlag = false;
		m_OrderSuccessFlag = false;
		m_OrderCancelFlag = false;

		// 元の場所に戻った時に、アニメーションを再開するのでフラグを立てておく
		if (animeManager != null)
		{
			animeManager.CustomerFlag = true;
		}

		//--------------
		//	広場なら座標をランダムにする
		//--------------
		if (m_InitializeType == INITAILIZE_TYPE.GAME_CENTERPARK)
		{
			// Random.Range with ints excludes the maximum, so x falls in 11..16 and y in 7..12,
			// for example (11, 12) at the extremes.
			Vector2Int randomCoord = new Vector2Int(Random.Range(11, 17), Random.Range(7, 13));
			SetPositionByCoord(randomCoord);
		}

		// アタッチパーツの設定が完了していなければ抜ける
		if (m_AccessoryManager == null)
			return false;

		// 目蓋の色設定
		if (data.EnableParts[(int)COLOR_PARTS.BASE])
			animeManager.SetCustomerMabuta(data.PartsColor[(int)COLOR_PARTS.BASE]);

		return true;
	}

	/// <summary>
	/// 島2用最寄りの道を取得
	/// </summary>
	public Vector2Int GetIsland2NearRoad()
	{
		// The x value is clamped to 1..10 and y is forced to 10, so a nearest coord of (14, 7)
		// becomes (10, 10) and (0, 3) becomes (1, 10).
		Vector2Int coord = MapController.sInstance.GetNearCoord(this.transform.localPosition, 0.5f, 0.5f);

		// 調整
		if (coord.x < 1)
		{
			coord.x = 1;
		}
		if (coord.x > 10)
		{
			coord.x = 10;
		}

		coord.y = 10;
		return coord;
	}

	/// <summary>
	/// お客様の注文が施設指定の場合はtrueを返す
	/// </summary>
	/// <returns>指定施設到達フラグ</returns>
	public bool IsFacilityOrder(ref ItemList targetFacility, ref DecopartsManager.Param decoParam, ref CharacterState state)
	{
		// Only the first order item is examined. Facility ids 29, 30, 31, 32 and 36 choose the
		// donut, soup, crepe, ramen or gelato shop. For any other id, or a missing order or item,
		// the ref arguments are left as passed. The result is true whenever decoParam is non-null
		// afterwards, which includes a value the caller passed in.
		ItemListParam.InnerClass itemParam = null;
		OrderListIsland2.InnerClass orderParam = OrderUtilIsland2.sInstance.GetOrderListIsland2(m_OrderId);
		if (orderParam != null)
		{
			itemParam = GameController.GetItemParam(orderParam.GetOrderItem(0));
		}

		if (itemParam != null)
		{
			if (itemParam.FacilityId == 29)
			{
				decoParam = DecopartsManager.GetUsableDecoparts(this, ItemList.DONUTSHOP);
				state = CharacterState.Decoparts_Customer_EatDonutShop;
				targetFacility = ItemList.DONUTSHOP;
			}
			else if (itemParam.FacilityId == 30)
			{
				decoParam = DecopartsManager.GetUsableDecoparts(this, ItemList.SOUPSHOP);
				state = CharacterState.Decoparts_Customer_EatSoupShop;
				targetFacility = ItemList.SOUPSHOP;
			}
			else if (itemParam.FacilityId == 32)
			{
				decoParam = DecopartsManager.GetUsableDecoparts(this, ItemList.RAMENSHOP);
				state = CharacterState.Decoparts_Customer_EatRamenShop;
				targetFacility = ItemList.RAMENSHOP;
			}
			else if (itemParam.FacilityId == 31)
			{
				decoParam = DecopartsManager.GetUsableDecoparts(this, ItemList.CREPESHOP);
				state = CharacterState.Decoparts_Customer_EatCrepeShop;
				targetFacility = ItemList.CREPESHOP;
			}
			else if (itemParam.FacilityId == 36)
			{
				decoParam = DecopartsManager.GetUsableDecoparts(this, ItemList.GELATOSHOP);
				state = CharacterState.Decoparts_Customer_EatSecondFacilityShop;
				targetFacility = ItemList.GELATOSHOP;
			}
		}

		if (decoParam != null)
			return true;

		return false;
	}

	//===================================================
	// Routine関連
	//===================================================
	/// <summary>
	/// ステートが開始されるタイミングで行われる処理
	/// </summary>
	public override void BeginWork(Character chara, CharacterState state, object param, bool resumed)
	{
		// These hooks forward the Customer component of the chara argument, not this, to the
		// matching static CustomerManager method.
		CustomerManager.BeginWork(chara.GetComponent<Customer>(), state, param, resumed);
	}

	/// <summary>
	/// ステートの再開後に非表示状態に対して行われる処理
	/// </summary>
	public override void HideResume(CharacterState state, Character chara, object param)
	{
		CustomerManager.HideResume(state, chara.GetComponent<Customer>(), param);
	}

	/// <summary>
	/// ステートが終了するタイミングで行われる処理
	/// </summary>
	public override void EndWork(Character chara, CharacterState state)
	{
		CustomerManager.EndWork(chara.GetComponent<Customer>(), state);
	}

	/// <summary>
	/// 待機ステートに遷移する時に行われる処理
	/// </summary>
	public override void WaitResume()
	{
		// The UI copy goes straight to Customer_UI, and every other type goes through DefaultWalk;
		// SetLoadComplete runs in both cases.
		if (m_InitializeType == INITAILIZE_TYPE.UI)
		{
			this.ChangeState(CharacterState.Customer_UI);
		}

		// 広場に出現する
		else
		{
			DefaultWalk();
		}

		// ロード完了
		this.SetLoadComplete();
	}

	/// <summary>
	/// 通常訪問者イベントで徘徊に戻る処理
	/// </summary>
	public override void DefaultWalk()
	{
		// 訪問者固有のイベントステータスがある場合はそちらに遷移する
		if(m_EventState != default(CharacterState))
		{
			ChangeState(m_EventState);
			return;
		}

		// イベントステータスがない時は初期化する

		if (m_InitializeType == INITAILIZE_TYPE.GAME_SHIP)
		{
			ChangeState(CharacterState.Customer_CruiseShipGo);
		}
		else if (m_InitializeType == INITAILIZE_TYPE.EVENT_NEWCUSTOMER)
		{
			ChangeState(CharacterState.Customer_EventNewCustomerWait);
		}
		else
		{
			ChangeState(CharacterState.Customer_Wait);
		}
	}

	/// <summary>
	/// タップ時のオーダー画面ポップアップ処理
	/// </summary>
	public override void TapOpenShop()
	{
		// 受付可能判定
		OrderShopModel.CustomerData data = CustomerManager.sInstance.GetCustomerData(m_CustomerId);
		// Without customer data for this id the tap does nothing: no tutorial notice, sound or
		// dialog.
		if (data == null)
			return;

		// チュートリアル通知
		TutorialController.OnTapOrderChara();

		// サウンド再生
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice1, -1);

		// ショップ注文ダイアログを開く
		UIController.OpenShopOrderDialog(data);
	}

	//=====================================================//
	//	疑似コルーチン
	//=====================================================//
	// ゲーム開始時の初期化処理
	public override bool SetupRoutine()
	{
		// 設定情報が無ければ終了
		if (m_CatSetting == null)
			return true;

		// UI用の色変え速度を調整
		bool isPlayAnime = true;
		if (m_InitializeType == INITAILIZE_TYPE.UI)
		{
			// The UI copy passes false so colours and clothes are applied without playing the
			// change animation.
			isPlayAnime = false;
		}

		if (m_SeqColorParts < m_CatSetting.EnableParts.Length)
		{
			PartsParamter param;
			if (!m_CatSetting.EnableParts[m_SeqColorParts])
			{
				m_SeqColorParts++;
				return false;
			}
			if (!Customer.PartsDictionary.TryGetValue(m_SeqColorParts, out param))
			{
				m_SeqColorParts++;
				return false;
			}
			// In silhouette mode every part gets SILHOUETTE_COLOR instead of its own colour.
			if (m_Silhouette)
			{
				// 換毛期モードのシルエット色
				m_AccessoryManager.SetCatColorParts(param.PrefabName, SILHOUETTE_COLOR, isPlayAnime);
				m_SeqColorParts++;
				return false;
			}

			m_AccessoryManager.SetCatColorParts(param.PrefabName, m_CatSetting.PartsColor[(int)param.Parts], isPlayAnime);
			m_SeqColorParts++;
			return false;
		}

		// 服のセットアップ
		if (m_SeqEquipCloth < m_CatSetting.EquipAccessroy.Length)
		{
			if (m_Silhouette)
			{
				m_AccessoryManager.SetWearAccessory(m_CatSetting.EquipAccessroy[m_SeqEquipCloth], isPlayAnime, SILHOUETTE_COLOR);
			}
			else
			{
				m_AccessoryManager.SetWearAccessory(m_CatSetting.EquipAccessroy[m_SeqEquipCloth], isPlayAnime);
			}
			m_SeqEquipCloth++;
			return false;
		}

		return true;
	}

	/// <summary>
	/// お客様が帰る
	/// </summary>
	public void OrderCancel()
	{
		// The cancel flag is set even before landing, which makes IsWaiting false. The state only
		// changes once the customer has landed.
		m_OrderCancelFlag = true;

		// 着陸済みの場合
		if (m_LandingFlag)
		{
			if (State == CharacterState.Customer_WaitLine && CurrentState != null)
			{
				// A customer standing in line has its current state's Exit called before switching
				// to Customer_OrderCancel.
				CurrentState.Exit();
			}

			ChangeState(CharacterState.Customer_OrderCancel);
		}
	}

	/// <summary>
	/// お客様が待機しているか
	/// </summary>
	public bool IsWaiting()
	{
		// A customer counts as waiting only in the WaitLine or WaitStand state, and only while
		// neither order flag is set.
		if(m_OrderCancelFlag || m_OrderSuccessFlag)
		{
			return false;
		}

		if(State == CharacterState.Customer_WaitLine || State == CharacterState.Customer_WaitStand)
		{
			return true;
		}

		return false;
	}
}
