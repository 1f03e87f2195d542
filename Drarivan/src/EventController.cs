/*
 * Holds the client's state for timed in-game events and campaigns as a singleton, mostly in static
 * fields. Server data enters through SetServerEventParameters, which copies the event fields,
 * saves several lists to prefs or local save files for offline starts, and passes them on to the
 * shop, drop, reward and UI controllers. Initialize and ResetCampaignParameter restore some of
 * that cached data. Each frame, Update counts every remaining time down by the frame delta,
 * re-registers bonus drops or reward rates when one of them runs out, and recomputes the active
 * flags from those times. Event currency is kept per id in a string-keyed dictionary behind static
 * helpers, and every static member that goes through sInstance needs Initialize to have run first.
 */
using Drarivan;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Drarivan.Models;
using Drarivan.Models.Apis.Responses;
using UnityEngine;


public class EventController : EL_Singleton<EventController>
{
	#region public メンバ変数

	/// <summary>
	/// Set by Initialize. Every static method that reads or writes instance data through it
	/// (currency, server parameters, upgrade and facility events) depends on Initialize having run;
	/// only IsActiveEventFacility checks it for null.
	/// </summary>
	public static EventController sInstance;

	// ------------------------------------------------------------------
	// 釣り

	public static bool IS_FISHING_CAMPAIGN = false; //Fishing関連GameObjectの状態管理
	public static int FISHING_EVENT_VERSION = 2;// 新イベント切り替えフラグ

	public static float FISHING_EVENT_TIME_REMAINING = 0; // フィシングイベント残り時間
	/// <summary>
	/// Replaced with the server's array in SetServerEventParameters, and with the five-entry
	/// default in InitCampaignParameter and ResetCampaignParameter.
	/// </summary>
	public static int[] FISHING_EVENT_AIM_VALUE_ARRAY; // フィシングイベント目標値
	public static int Fishing_Event_Score = 0;

	// ------------------------------------------------------------------
	//イベント専用通貨

	public static int TICKET_EVENT_ID = 0;		//チケットID

	// ------------------------------------------------------------------
	// シーズンデコパーツキャンペーン

	public static bool IS_ACTIVE_CAMPAIGN_DECOPARTS = false;
	public static string CAMPAIGN_DECOPARTS_NAME = string.Empty;
	/// <summary>
	/// Counted down each frame in Update. CheckCampaignDecopartsFlag derives
	/// IS_ACTIVE_CAMPAIGN_DECOPARTS from it on every frame, so the flag copied from the server
	/// lasts only until the next Update.
	/// </summary>
	public static float CAMPAIGN_DECOPARTS_TIME_REMAINING = 0;
	public static List<ShopDecoPartsModel> CAMPAIGN_DECOPARTS_ITEM_LIST = null;

	// ------------------------------------------------------------------
	//オーダープレゼントイベント

	public static float ORDER_PRESENT_EVENT_REMAINING = 0;        // オーダープレゼントイベント残り時間

	// ------------------------------------------------------------------
	//オーダー数カウントイベント

	public static List<OrderCountEventServerModel> ORDER_COUNT_EVENT_LIST; // オーダー数カウントイベント情報格納用リスト

	// ------------------------------------------------------------------
	//フィッシュ図鑑イベント

	public static float EVENT_FISH_DICTIONARY_REMAINING = 0;      // フィッシュ図鑑イベント残り時間

	// ------------------------------------------------------------------
	//アイテム獲得数カウントイベント

	public static Dictionary<int, ItemGetCountEventMasterServerModel> ITEM_GET_COUNT_EVENT_LIST; // アイテム獲得数カウントイベント情報格納用リスト

	// ------------------------------------------------------------------
	//トップページのスコアイベント

	public static Dictionary<int, ScoreEventMasterServerModel> SCORE_EVENT_INFO_LIST; // スコアイベントリスト
	/// <summary>
	/// SetServerEventParameters and Initialize reset this to an empty dictionary and never fill it;
	/// the received point data goes to ScoreEventPrefsAccessor instead.
	/// </summary>
	public static Dictionary<int, ScoreEventItemPointMasterServerModel> SCORE_EVENT_INFO_POINT_LIST; // スコアイベントアイテムポイントリスト

	// ------------------------------------------------------------------
	//施設建造時間短縮イベント

	// key: ItemList
	public static Dictionary<ItemList, FacilityShortBuildingEventServerModel> FACILITY_SHORT_BUILDING_EVENT_INFO_LIST; // 施設建造時間短縮イベント情報格納用リスト

	// ------------------------------------------------------------------
	//アクセサリー

	public static List<BuyableAccessoryListModel> SHOP_ACCESSORY = new List<BuyableAccessoryListModel> { new BuyableAccessoryListModel(1486, true, float.MaxValue) };
	/// <summary>
	/// Rebuilt from SHOP_ACCESSORY, keyed by accessory id, whenever that list is replaced.
	/// Dictionary.Add throws on a repeated id, so each list must hold distinct ids.
	/// </summary>
	public static Dictionary<int, BuyableAccessoryListModel> SHOP_ACCESSORY_DICTIONARY = new Dictionary<int, BuyableAccessoryListModel>();
	public static int ACCESSORY_NEW_RELEASE_VERSION = 0;

	// ------------------------------------------------------------------
	//花イベント

	public static FlowerPointEventModel FLOWER_POINT_EVENT = new FlowerPointEventModel();

	// ------------------------------------------------------------------
	// エクスプローラーイベント

	public static ExplorerPointEventModel EXPLORER_POINT_EVENT = new ExplorerPointEventModel();

	// ------------------------------------------------------------------
	// イベントボードの有効設定

	public static bool IS_EVENT_BOARD_ENABLE = false; //イベントボード有効
	public static bool IS_EVENT_BALLOON_ENABLE = false; //イベントボードバルーン表記有効

	// オーダーリスト
	public List<OrderListPartsModel> ORDER_LISTPARTS = new List<OrderListPartsModel>();

	// アップグレードイベント
	public List<UpgradeEventModel> upgradeEvent = new List<UpgradeEventModel>();

	// イベント施設
	public List<EventFacilityModel> eventFacility = new List<EventFacilityModel>();

	/// <summary>
	/// Last value UpdateOrderLineButton sent to the UI. It starts false, so the first frame on
	/// which IsOrderPresentEvent is true triggers a UI update.
	/// </summary>
	private bool m_IsOrderPresentEventEnableBefore;

	//依頼ボードイベント
	private List<BoardOrderEventModel> m_boardOrderEventList; // お知らせイベント
	/// <summary>
	/// Returns the list stored by SetServerEventParameters. It is null until then, and Update skips
	/// its countdown while it is null.
	/// </summary>
	public List<BoardOrderEventModel> GetBoardOrderEvent() { return m_boardOrderEventList; }

	/// <summary>
	/// Returns a new five-element array on every call, each target 1000000000, so changing one
	/// result leaves later defaults unchanged.
	/// </summary>
	public static int[] getDefaultAimValueArray()
	{
		return new int[]{
			1000000000,
			1000000000,
			1000000000,
			1000000000,
			1000000000
		};
	}

	#endregion

	#region パズル景品イベント.

	private PuzzleEventModel m_puzzleEvent = new PuzzleEventModel();	// パズル景品イベント情報格納用
	/// <summary>
	/// Seconds gathered across frames for the accessory countdown in Update, which applies the
	/// total once it passes 1 second and then resets it.
	/// </summary>
	private float m_TotalDelta = 0;

	public PuzzleEventModel GetPuzzleEvent() { return m_puzzleEvent; }
	/// <summary>
	/// True only when a puzzle event is stored and it lists at least one bonus item; it does not
	/// check whether those items have expired.
	/// </summary>
	public bool IsPuzzleEvent() { return m_puzzleEvent != null && 0 < m_puzzleEvent.bonusItemList.Count; }

	#endregion

	#region ドロップアイテムイベント.

	private List<BonusItemModel> m_bonusDropItemEvent = new List<BonusItemModel>();		// ボーナスドロップ用アイテムイベント情報格納用

	public List<BonusItemModel> GetBonusDropItemEvent() { return m_bonusDropItemEvent; }

	#endregion

	#region ショップ割引イベント.

	private List<ItemDiscountModel> m_discounts = new List<ItemDiscountModel>();    // 割引イベント情報格納用

	public List<ItemDiscountModel> GetDiscounts() { return m_discounts; }

	#endregion

	#region オーダー完了ボーナスイベント

	private List<OrderRewardModel> m_orderReward = new List<OrderRewardModel>();  // オーダー完了ボーナスイベント情報格納

	public List<OrderRewardModel> GetOrderReward() { return m_orderReward; }

	#endregion

	#region コイン/経験値増加イベント

	private List<OrderCoinUpModel> m_coinupEvent = new List<OrderCoinUpModel>();   // 報酬コイン増加イベント情報格納

	public List<OrderCoinUpModel> GetCoinUpEvent() { return m_coinupEvent; }

	private List<OrderExpUpModel> m_expupEvent = new List<OrderExpUpModel>();     // 報酬経験値倍増イベント情報格納

	public List<OrderExpUpModel> GetExpUpEvent() { return m_expupEvent; }

	#endregion

	#region イベント専用通貨

	/// <summary>
	/// Older int-keyed currency record. ConvertRecord moves its entries into m_NewCurrencyData and
	/// then empties it.
	/// </summary>
	public Dictionary<int, int> m_CurrencyData = new Dictionary<int, int>();	//	EventCurrencyModel の形でサーバーから渡される

	/// <summary>
	/// Current currency record, keyed by the id's decimal string; for example, id 12 is stored
	/// under "12".
	/// </summary>
	public Dictionary<string, int> m_NewCurrencyData = new Dictionary<string, int>();	//	NewEventCurrencyModel の形でサーバーから渡される

	/// <summary>
	/// イベント専用通貨を追加・消費する関数
	/// </summary>
	/// <param name="id">int id.</param>
	/// <param name="count">int count.</param>
	public static void AddEventCurrency( int id, int count )
	{
		// Adds count to the held amount, with a negative count for spending. Example: holding 5 of
		// id 3, a count of -2 stores 3. With no entry, GetEventCurrency yields 0, so the new entry
		// is just count. No lower bound is applied here; HasEventCurrency is the check for that.
		string key = id.ToString ();
		int value = count + GetEventCurrency (id);

		// 現在の所持数に count を足す
		if( sInstance.m_NewCurrencyData.ContainsKey( key ) ) {
			sInstance.m_NewCurrencyData [ key ] = value;
		}
		else {
			sInstance.m_NewCurrencyData.Add( key, count );
		}
		// Refreshes the shown amount. A spend (count below zero) then asks AutoSave to save on the
		// next frame; a gain does not trigger a save here.
		UIController.SetEventCurrency (id);
		if ( count < 0) {
			AutoSave.SaveWhenNextFrame(true);
		}
	}

	/// <summary>
	/// イベント専用通貨の所持数を返す関数
	/// </summary>
	/// <returns>int.</returns>
	/// <param name="id">int id.</param>
	public static int GetEventCurrency( int id )
	{
		// Ids with no entry read as 0.
		string key = id.ToString ();

		if( sInstance.m_NewCurrencyData.ContainsKey( key ) ) {
			return sInstance.m_NewCurrencyData[ key ];
		}
		return 0;
	}

	/// <summary>
	/// 値がマイナスにならないか検査する
	/// </summary>
	/// <param name="id">int id.</param>
	/// <param name="price">int price.</param>
	public static bool HasEventCurrency (int id, int price)
	{
		// price is added to the held amount, so a cost is passed as a negative number. Holding 3,
		// price -5 gives -2 and false, while price -3 gives 0 and true. An id with no entry
		// returns false even when price is zero or positive.
		string key = id.ToString ();

		if ( sInstance.m_NewCurrencyData.ContainsKey ( key ) &&
			sInstance.m_NewCurrencyData[ key ] + price >= 0 ) {
			return true;
		}
		return false;
	}

	public static void SetEventCurrencyModel( EventCurrencyModel model )
	{
		sInstance.m_CurrencyData = model.data;
	}

	public static EventCurrencyModel GetEventCurrencyModel()
	{
		EventCurrencyModel temp = new EventCurrencyModel();
		temp.data = sInstance.m_CurrencyData;
		return temp;
	}

	public static void SetNewEventCurrencyModel( NewEventCurrencyModel model )
	{
		sInstance.m_NewCurrencyData = model.data;
	}

	public static NewEventCurrencyModel GetNewEventCurrencyModel()
	{
		NewEventCurrencyModel temp = new NewEventCurrencyModel ();
		temp.data = sInstance.m_NewCurrencyData;
		return temp;
	}

	/// <summary>
	/// 今までの所持数をイベント専用通貨ハッシュに移し替える
	/// </summary>
	public static void ConvertRecord ()
	{
		// Keys are turned into strings to match m_NewCurrencyData. An id already present there
		// keeps its current value, and the old value is dropped.
		foreach (KeyValuePair<int, int> eventCurrency in sInstance.m_CurrencyData) {
			if (!sInstance.m_NewCurrencyData.ContainsKey (eventCurrency.Key.ToString ())){
				sInstance.m_NewCurrencyData.Add (eventCurrency.Key.ToString (), eventCurrency.Value);
			}
		}
		// The old record is emptied after the copy, so a second call adds nothing.
		sInstance.m_CurrencyData = new Dictionary<int, int>();
	}

	#endregion

	// ---------------------------------------------------------------------------
	//キャンペーンパラメータ初期化
	public void InitCampaignParameter()
	{
		// Run from Initialize. It sets every campaign field to its idle value and also empties
		// both currency records, which ResetCampaignParameter leaves alone.
		IS_FISHING_CAMPAIGN = false;
		FISHING_EVENT_VERSION = 2;
		FISHING_EVENT_TIME_REMAINING = 0;
		FISHING_EVENT_AIM_VALUE_ARRAY = getDefaultAimValueArray();

		m_CurrencyData = new Dictionary<int, int>();
		m_NewCurrencyData = new Dictionary<string, int>();


		IS_ACTIVE_CAMPAIGN_DECOPARTS = false;
		CAMPAIGN_DECOPARTS_NAME = string.Empty;
		CAMPAIGN_DECOPARTS_TIME_REMAINING = 0;
		CAMPAIGN_DECOPARTS_ITEM_LIST = null;
		CampaignDecoPartsController.UpdateShopTypeCampaingDecoparts();

		ORDER_PRESENT_EVENT_REMAINING = 0;                // オーダープレゼントイベント残り時間
		ORDER_COUNT_EVENT_LIST = null;                    // オーダー数カウントイベント情報格納用リスト
		ITEM_GET_COUNT_EVENT_LIST = null;                 // アイテム獲得数カウントイベント情報格納用リスト
		SCORE_EVENT_INFO_LIST = null;                     // スコアイベントリスト
		SCORE_EVENT_INFO_POINT_LIST = null;               // スコアイベントアイテムポイントリスト
		FACILITY_SHORT_BUILDING_EVENT_INFO_LIST = null;   //施設建造時間短縮イベント情報格納用リスト
		EVENT_FISH_DICTIONARY_REMAINING = 0;              // フィッシュ図鑑イベント残り時間

		//デコパーツ
		CampaignDecoPartsController.CheckSnoopyDecoparts();          // サーバーと通信が行われていない場合現在日時で判定

		//花壇
		FlowerBedSettingsModel.IsEnable = false;

		//花イベント
		FLOWER_POINT_EVENT = new FlowerPointEventModel();

		//エクスプローラーイベント
		EXPLORER_POINT_EVENT = new ExplorerPointEventModel();

		IS_EVENT_BOARD_ENABLE = false; //イベントボード有効
		IS_EVENT_BALLOON_ENABLE = false; //イベントボードバルーン表記有効

		//アクセサリー
		ACCESSORY_NEW_RELEASE_VERSION = 0;
	}

	/// <summary>
	/// Returns campaign state to idle values without touching currency. It also re-seeds several
	/// controllers: the accessory shop goes back to one default entry, the discount and coin-up
	/// lists become empty lists that are forwarded, and upgrade and facility events are restored
	/// from local saves when they are empty.
	/// </summary>
	public void ResetCampaignParameter()
	{
		//フィシングイベント残り時間=0になるとフィシングイベント終了
		//ゲーム遷移後にキャンペーン情報を初期化しないと終了しない
		IS_FISHING_CAMPAIGN = false;
		FISHING_EVENT_VERSION = 2;
		FISHING_EVENT_TIME_REMAINING = 0;
		FISHING_EVENT_AIM_VALUE_ARRAY = getDefaultAimValueArray();

		//デコパーツイベント

		IS_ACTIVE_CAMPAIGN_DECOPARTS = false;
		CAMPAIGN_DECOPARTS_NAME = string.Empty;
		CAMPAIGN_DECOPARTS_TIME_REMAINING = 0;
		CAMPAIGN_DECOPARTS_ITEM_LIST = null;
		CampaignDecoPartsController.UpdateShopTypeCampaingDecoparts();

		// アクセサリーイベント
		AccessoryManager.GetInstance().ResetItemList();
		SHOP_ACCESSORY = new List<BuyableAccessoryListModel>() { new BuyableAccessoryListModel(1486, true, float.MaxValue) };
		SHOP_ACCESSORY_DICTIONARY = new Dictionary<int, BuyableAccessoryListModel>();
		// The dictionary is refilled from the one-entry default list, whose remaining time is
		// float.MaxValue. That list is then pushed to AccessoryManager after its item list was
		// reset above.
		foreach( BuyableAccessoryListModel accessory in SHOP_ACCESSORY) {
			SHOP_ACCESSORY_DICTIONARY.Add( accessory.id, accessory );
		}
		UpdateShopAccessory( SHOP_ACCESSORY );

		// Empty lists are passed, not null, because both setters return early on null. An empty
		// list replaces the stored list and is forwarded.
		SetShopItemDiscount(new List<ItemDiscountModel>());
		SetCoinUpEvent(new List<OrderCoinUpModel>());

		CampaignDecoPartsController.CheckSnoopyDecoparts();          // サーバーと通信が行われていない場合現在日時で判定

		//花壇
		FlowerBedSettingsModel.IsEnable = false;

		//リソースイベント
		FACILITY_SHORT_BUILDING_EVENT_INFO_LIST = null;

		//花イベント
		FLOWER_POINT_EVENT = new FlowerPointEventModel();

		//エクスプローラーイベント
		EXPLORER_POINT_EVENT = new ExplorerPointEventModel();

		IS_EVENT_BOARD_ENABLE = false; //イベントボード有効
		IS_EVENT_BALLOON_ENABLE = false; //イベントボードバルーン表記有効

		ACCESSORY_NEW_RELEASE_VERSION = 0;

		// Boost flags are turned off on the existing score event objects. The dictionary itself is
		// kept here, unlike InitCampaignParameter, which sets it to null.
		if (SCORE_EVENT_INFO_LIST != null)
		{
			// スコアイベントのブーストをオフにする
			foreach (ScoreEventMasterServerModel scoreEventModel in SCORE_EVENT_INFO_LIST.Values)
			{
				scoreEventModel.isBoostEnable = false;
			}
		}

		// UpgradeEvent
		if (upgradeEvent == null || !upgradeEvent.Any())
		{
			// When no upgrade events are in memory, the copy saved by UpgradeEventUpdateMasterData
			// is loaded and applied. Applying it saves it again and hands it to GameController.
			List<UpgradeEventResModel> loaded = UpgradeEventLocalSaveManager.LoadMaster();
			if (loaded != null)
			{
				UpgradeEventUpdateMasterData(loaded);
			}
		}

		// EventFacility
		if (eventFacility == null || !eventFacility.Any())
		{
			// Same restore path for event facilities, using EventFacilityLocalSaveManager.
			List<EventFacilityResModel> loaded = EventFacilityLocalSaveManager.LoadMaster();
			if (loaded != null)
			{
				EventFacilityUpdateMasterData(loaded);
			}
		}
	}

	#region サーバー通信関係

	/// <summary>
	/// サーバーパラメーターの中からキャンペーン関係のものだけ分離し更新
	/// </summary>
	/// <param name="parameters"></param>
	public static void SetServerEventParameters(ServerParameterModel parameters)
	{
		// Fishing values are copied as sent. IS_FISHING_CAMPAIGN is recomputed by
		// CheckFishingEventFlag on every Update, so the server flag mainly drives the signboard
		// setup below.
		IS_FISHING_CAMPAIGN = parameters.IS_FISHING_CAMPAIGN;
		FISHING_EVENT_VERSION = parameters.FISHING_EVENT_VERSION;
		FISHING_EVENT_TIME_REMAINING = parameters.FISHING_EVENT_TIME_REMAINING;
		FISHING_EVENT_AIM_VALUE_ARRAY = parameters.FISHING_EVENT_AIM_VALUE_ARRAY;
		FishingController.CheckFishingEventNumber(FISHING_EVENT_VERSION);

		//キャンペーン対象かつチュートリアル終了している場合
		if (parameters.IS_FISHING_CAMPAIGN && TutorialController.IsTutorialEnd("LetsFishing"))
		{
			//看板取得
			var board = FishingController.GetSignBoard();
			// With the campaign on and the fishing tutorial finished, the signboard's children are
			// shown without particles and the camera is moved. A missing board or controller only
			// logs a message.
			if (board != null)
			{
				var controller = board.GetComponent<SignboardController>();
				if (controller != null)
				{
					controller.SetEnabledAllChildren(true);
					controller.SetEnabledParticle(false);

					// カメラ移動
					FishingController.EventMoveCamera();
				}
				else
				{
					Debug.Log("sign is Null");
				}
			}
			else
			{
				Debug.Log("FishingController.GetSignBoard is Null");
			}
		}
		else//キャンペーン対象外
		{
			// Otherwise the signboard's children are hidden, as long as the board and its
			// controller exist.
			Transform board = FishingController.GetSignBoard();
			if (board != null)
			{
				SignboardController controller = board.GetComponent<SignboardController>();
				if (controller != null)
					controller.SetEnabledAllChildren(false);
			}
		}

		// 新年イベント開始終了後のクリーンアップ
		CampaignDecoPartsController.NewYearDecoPartsToNonSeason();
		CampaignDecoPartsController.NewYearDecoPartsToSeason();

		// シーズンデコパーツ
		IS_ACTIVE_CAMPAIGN_DECOPARTS = parameters.IS_ACTIVE_CAMPAIGN_DECOPARTS;
		CAMPAIGN_DECOPARTS_NAME = parameters.CAMPAIGN_DECOPARTS_NAME;
		CAMPAIGN_DECOPARTS_TIME_REMAINING = parameters.CAMPAIGN_DECOPARTS_TIME_REMAINING;
		CAMPAIGN_DECOPARTS_ITEM_LIST = parameters.CAMPAIGN_DECOPARTS_ITEM_LIST;

		// シーズンイベントの看板新着バッジ表示チェック
		if (!FriendIslandController.In() && 10 <= PlayerController.GetLevel() && IS_ACTIVE_CAMPAIGN_DECOPARTS && !PrefsAccessor.HasCampaingBadgeShown(CAMPAIGN_DECOPARTS_NAME))
		{
			// The badge shows once per campaign name, because the name is recorded in prefs first.
			// It needs level 10 or more, the player's own island and an active campaign. Only the
			// name "PKIDS" turns on a shop badge.
			PrefsAccessor.EnableCampaignBadgeShown(CAMPAIGN_DECOPARTS_NAME);

			if (CAMPAIGN_DECOPARTS_NAME == "PKIDS")
				UIController.ShopPKidsBadgeOn();
		}

		// オーダープレゼントイベント
		ORDER_PRESENT_EVENT_REMAINING = parameters.ORDER_PRESENT_EVENT_REMAINING;
		// The buttons are set straight from IsOrderPresentEvent here. UpdateOrderLineButton in
		// Update resends only when the result differs from the last value it stored.
		UIController.sInstance.SetUpOrderLineButtonIsland1(IsOrderPresentEvent());
		UIController.sInstance.SetUpOrderLineButtonIsland2(IsOrderPresentEvent());

		// オーダー数カウントイベント
		ORDER_COUNT_EVENT_LIST = parameters.ORDER_COUNT_EVENT_LIST;

		// 魚図鑑イベント
		EVENT_FISH_DICTIONARY_REMAINING = parameters.EVENT_FISH_DICTIONARY_REMAINING;

		// アイテム獲得数カウントイベント
		ITEM_GET_COUNT_EVENT_LIST = new Dictionary<int, ItemGetCountEventMasterServerModel>();
		// Flattens the events into a lookup by target item id. An event listing items 10 and 11
		// appears under both keys as the same object. If two events list the same item, the first
		// one in the server list keeps it.
		if ( parameters.ITEM_GET_COUNT_EVENT_LIST != null && parameters.ITEM_GET_COUNT_EVENT_LIST.Count != 0 ) {
			foreach ( var itemGetCountEvent in parameters.ITEM_GET_COUNT_EVENT_LIST ) {
				foreach ( var itemId in itemGetCountEvent.targetItems ) {
					if ( !ITEM_GET_COUNT_EVENT_LIST.ContainsKey( itemId ) ) {
						Debug.Log ("@@@ [" + itemGetCountEvent.eventId + "]" + itemId );
						ITEM_GET_COUNT_EVENT_LIST.Add( itemId, itemGetCountEvent );
					}
				}
			}
		}

		// スコアイベント
		SCORE_EVENT_INFO_LIST = new Dictionary<int, ScoreEventMasterServerModel>();
		// When scoreEventId values repeat, the first entry is kept. Each stored entry is also
		// written to ScoreEventPrefsAccessor.
		if (parameters.SCORE_EVENT_INFO_LIST != null && parameters.SCORE_EVENT_INFO_LIST.Count != 0)
		{
			foreach (var scoreEventInfo in parameters.SCORE_EVENT_INFO_LIST)
			{
				if (!SCORE_EVENT_INFO_LIST.ContainsKey(scoreEventInfo.scoreEventId))
				{
					SCORE_EVENT_INFO_LIST.Add(scoreEventInfo.scoreEventId, scoreEventInfo);
					ScoreEventPrefsAccessor.SetScoreEventMasterServerModel(scoreEventInfo);
				}
			}
		}

		// スコアイベントアイテム獲得ごとのポイント情報
		SCORE_EVENT_INFO_POINT_LIST = new Dictionary<int, ScoreEventItemPointMasterServerModel>();
		// Only a non-empty list is written, so an empty or missing list leaves the saved point
		// data as it was.
		if (parameters.SCORE_EVENT_INFO_POINT_LIST != null && parameters.SCORE_EVENT_INFO_POINT_LIST.Count != 0 )
		{
			ScoreEventPrefsAccessor.SetScoreEventItemPointMasterServerModel  (parameters.SCORE_EVENT_INFO_POINT_LIST);
		}

		// 施設建造時間短縮イベント
		FACILITY_SHORT_BUILDING_EVENT_INFO_LIST = new Dictionary<ItemList, FacilityShortBuildingEventServerModel>();
		if (parameters.FACILITY_SHORT_BUILDING_EVENT_INFO_LIST != null)
		{
			foreach (var eventInfo in parameters.FACILITY_SHORT_BUILDING_EVENT_INFO_LIST)
			{
				// Only entries with itemId below 3900 are kept, cast to the ItemList enum for the
				// key. A repeated itemId in that range would make Dictionary.Add throw.
				if (eventInfo.itemId < 3900 )
				{
					ItemList key = (ItemList) eventInfo.itemId;
					FACILITY_SHORT_BUILDING_EVENT_INFO_LIST.Add(key, eventInfo);
				}
			}
		}

		//デコパーツ
		List<ShopDecoPartsModel> shopDecoParts = parameters.SHOP_DECOPARTS;
		// Each deco part is applied, then kept as one JSON line. The joined text is saved even
		// when empty, so a response without deco parts clears the saved list that
		// ShopDecoPartsUpdateForOffline reads.
		List<string> serializedShopDecoParts = new List<string>();
		if (shopDecoParts != null)
		{
			foreach (var instance in shopDecoParts)
			{
				CampaignDecoPartsController.ShopDecoPartsUpdate(instance.id, instance.isSeason);

				// サーバー接続失敗した時に利用するため保存する ※シリアライズできる粒度でながさないといけない
				serializedShopDecoParts.Add(JSONSerializer.Serialize(instance));
			}
		}
		PrefsAccessor.SetShopDecoPartsList(string.Join("\n", serializedShopDecoParts.ToArray()));

		// オーダープレゼントイベントのパラメータをキャッシュする
		sInstance.ORDER_LISTPARTS = parameters.ORDER_LISTPARTS;
		// The order list replaces the cached one even when null, but it is applied to
		// OrderListUtil only when present.
		if ( sInstance.ORDER_LISTPARTS != null ) {
			DumpOrderListParts("SetServerParamters");
			OrderListUtil.UpdateOrderList( sInstance.ORDER_LISTPARTS );
		}

		//アクセサリー
		SHOP_ACCESSORY = parameters.SHOP_ACCESSORY;
		// SHOP_ACCESSORY is enumerated without a null check, so the response must carry a list,
		// and its ids must be distinct for the dictionary Add.
		SHOP_ACCESSORY_DICTIONARY.Clear();
		foreach ( BuyableAccessoryListModel accessory in SHOP_ACCESSORY ) {
			SHOP_ACCESSORY_DICTIONARY.Add( accessory.id, accessory );
		}
		UpdateShopAccessory( SHOP_ACCESSORY );

		//アクセサリー並び順位置
		List<AccessoryCoordinateShelfModel> acceCoord = parameters.ACCESSORY_COORDINATE_SPACE;
		// Each shelf list follows the deco part pattern: one JSON line per entry, joined by
		// newlines and saved even when empty.
		List<string> serializedAccesCoord = new List<string>();
		if (acceCoord != null)
		{
			foreach (AccessoryCoordinateShelfModel instance in acceCoord)
			{	// サーバー接続失敗した時に利用するため保存する ※シリアライズできる粒度でながさないといけない
				serializedAccesCoord.Add(JSONSerializer.Serialize(instance));
			}
		}
		PrefsAccessor.SetAccessoryCoordinateSpaceList(string.Join("\n", serializedAccesCoord.ToArray()));

		List<AccessoryRecommendShelfModel> acceReco = parameters.ACCESSORY_RECOMMEND_SPACE;
		List<string> serializedAccesReco = new List<string>();
		if (acceReco != null)
		{
			foreach (AccessoryRecommendShelfModel instance in acceReco)
			{	// サーバー接続失敗した時に利用するため保存する ※シリアライズできる粒度でながさないといけない
				serializedAccesReco.Add(JSONSerializer.Serialize(instance));
			}
		}
		PrefsAccessor.SetAccessoryRecommendSpaceList(string.Join("\n", serializedAccesReco.ToArray()));

		List<AccessoryHeadShelfModel> acceHead = parameters.ACCESSORY_HEAD_SPACE;
		List<string> serializedAccesHead = new List<string>();
		if (acceHead != null)
		{
			foreach (AccessoryHeadShelfModel instance in acceHead)
			{	// サーバー接続失敗した時に利用するため保存する ※シリアライズできる粒度でながさないといけない
				serializedAccesHead.Add(JSONSerializer.Serialize(instance));
			}
		}
		PrefsAccessor.SetAccessoryHeadSpaceList(string.Join("\n", serializedAccesHead.ToArray()));

		List<AccessoryBodyShelfModel> acceBody = parameters.ACCESSORY_BODY_SPACE;
		List<string> serializedAccesBody = new List<string>();
		if (acceBody != null)
		{
			foreach (AccessoryBodyShelfModel instance in acceBody)
			{	// サーバー接続失敗した時に利用するため保存する ※シリアライズできる粒度でながさないといけない
				serializedAccesBody.Add(JSONSerializer.Serialize(instance));
			}
		}
		PrefsAccessor.SetAccessoryBodySpaceList(string.Join("\n", serializedAccesBody.ToArray()));

		AccessoryNetworkHelper.m_IsShowAccessoryNews = parameters.IS_SHOW_ACCESSORY_NEWS;
		ACCESSORY_NEW_RELEASE_VERSION = parameters.ACCESSORY_NEW_RELEASE_VERSION;

		//花イベント
		FLOWER_POINT_EVENT = parameters.FLOWER_POINT_EVENT;

		//エクスプローラーイベント
		EXPLORER_POINT_EVENT = parameters.EXPLORER_POINT_EVENT;

        // トラベラー
        SetTraveler(parameters.traveler);

		// アップグレードイベント
		UpgradeEventUpdateMasterData(parameters.upgradeEvent);

		// イベント施設
		EventFacilityUpdateMasterData(parameters.eventFacility);

		// パズル景品イベント
		SetPuzzleEvent(parameters.puzzleEvent);

		// ショップ割引イベント
		SetShopItemDiscount(parameters.discounts);

		// オーダー完了ボーナスイベント
		SetCoinUpEvent(parameters.coinupEvent);

		// 報酬経験値倍増イベント
		SetExpUpEvent(parameters.expupEvent);

		// ボーナスドロップアップイベント
		SetBonusDropItemEvent(parameters.bonusDropEvents);

		// 依頼完了ボーナスイベント
		sInstance.UpdateOrderReward(parameters.orderRewards);

		// おしらせイベント
		sInstance.m_boardOrderEventList = parameters.boardOrderEvent;
		IS_EVENT_BOARD_ENABLE = parameters.IS_EVENT_BOARD_ENABLE; //イベントボート有効
		IS_EVENT_BALLOON_ENABLE = parameters.IS_EVENT_BALLOON_ENABLE; //イベントボートバルーン表記有効

		// イベント周りのUI初期化
		sInstance.UpdateFlowerPointEventObjects();
		// Both event UI refreshes run after every event field above is stored, because they read
		// FLOWER_POINT_EVENT and EXPLORER_POINT_EVENT.
		sInstance.UpdateExplorerPointEventObjects();

		// Default UI positions are restored only on the player's own island, and only while
		// neither a fishing point nor the fishing popup is active.
		if ( !FriendIslandController.In() ) {
			if ( !FishingPoint.IsActive && !FishingPopup.IsOpening ) {
				UIWindowInGameSceneSwitcher.I.SetUpDefaultUIPosition();
			}
		}
	}

	/// <summary>
	/// UpgradeEventMasterData 更新
	/// </summary>
	/// <param name="paramters">The paramters.</param>
	public static void UpgradeEventUpdateMasterData(List<UpgradeEventResModel> paramters)
	{
		// A non-empty list is saved locally and merged by event id: matching events get the new
		// data, unknown ids are added, and events missing from the new list stay. Example: holding
		// ids 1 and 2 and receiving 2 and 3 leaves 1, an updated 2, and 3. A null or empty list
		// clears both the save and the list.
		if (paramters != null && paramters.Any())
		{
			UpgradeEventLocalSaveManager.SaveMaster(paramters);
			if (sInstance.upgradeEvent == null || !sInstance.upgradeEvent.Any())
			{
				sInstance.upgradeEvent = paramters.Select(x => new UpgradeEventModel(x)).ToList();
			}
			else
			{
				foreach (var master in paramters)
				{
					UpgradeEventModel instance = sInstance.upgradeEvent.FirstOrDefault(x => x.eventData.id == master.id);
					if (instance != null)
					{
						instance.SetEventData(new UpgradeEventData(master));
					}
					else
					{
						sInstance.upgradeEvent.Add(new UpgradeEventModel(master));
					}
				}
			}
		}
		else
		{
			UpgradeEventLocalSaveManager.ClearSave();
			sInstance.upgradeEvent.Clear();
		}

		// GameController receives the resulting list only if it exists at this point.
		if (GameController.sInstance)
		{
			GameController.sInstance.SetServerUpgradeEvent(sInstance.upgradeEvent);
		}
	}

	/// <summary>
	///アップグレードイベント開催中かどうか
	/// </summary>
	public bool IsUpgradeEvent()
	{
		return upgradeEvent != null && upgradeEvent.Any();
	}

	/// <summary>
	/// アップグレードイベント開催中の該当アイテムリスト取得
	/// </summary>
	/// <returns></returns>
	public List<ItemList> GetUpgradeEventItems()
	{
		// Returns null, not an empty list, when there are no events or no target items. Every
		// target item id is added, so an id shared by several events appears more than once.
		if (upgradeEvent == null || !upgradeEvent.Any())
		{
			return null;
		}
		List<ItemList> result = null;
		foreach (var item in upgradeEvent)
		{
			foreach (var target in item.eventData.targets)
			{
				foreach (var items in target.items)
				{
					if (result == null)
					{
						result = new List<ItemList>();
					}
					result.Add((ItemList)items.itemId);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// EventFacilityMasterData 更新
	/// </summary>
	/// <param name="paramters">The paramters.</param>
	public static void EventFacilityUpdateMasterData(List<EventFacilityResModel> paramters)
	{
		// Same save-and-merge-by-id steps as UpgradeEventUpdateMasterData, without the
		// GameController step.
		if (paramters != null && paramters.Any())
		{
			EventFacilityLocalSaveManager.SaveMaster(paramters);
			if (sInstance.eventFacility == null || !sInstance.eventFacility.Any())
			{
				sInstance.eventFacility = paramters.Select(x => new EventFacilityModel(x)).ToList();
			}
			else
			{
				foreach (var master in paramters)
				{
					EventFacilityModel instance = sInstance.eventFacility.FirstOrDefault(x => x.eventData.id == master.id);
					if (instance != null)
					{
						instance.SetEventData(new EventFacilityData(master));
					}
					else
					{
						sInstance.eventFacility.Add(new EventFacilityModel(master));
					}
				}
			}
		}
		else
		{
			EventFacilityLocalSaveManager.ClearSave();
			sInstance.eventFacility.Clear();
		}
	}

	/// <summary>
	/// EventFacilityイベント開催中かどうか
	/// 1件でも該当があればtrue
	/// </summary>
	/// <returns><c>true</c>, if n masters were set, <c>false</c> otherwise.</returns>
	public bool IsEventFacility()
	{
		return eventFacility != null && eventFacility.Any();
	}

	/// <summary>
	/// デコパーツ反映処理(DecoPartsEventModel をシリアライズ可能な粒度にして再登録)
	/// </summary>
	public void ShopDecoPartsUpdateForOffline()
	{
		// String.Split with no arguments splits on every whitespace character, including the
		// newline used when saving. Blank pieces, such as those from an empty saved string, are
		// skipped before deserializing.
		var shopDecoParts = new List<string>(PrefsAccessor.GetShopDecoPartsList().Split());
		List<ShopDecoPartsModel> serializedShopDecoParts = new List<ShopDecoPartsModel>();
		if (shopDecoParts != null && shopDecoParts.Count > 0)
		{
			foreach (var instance in shopDecoParts)
			{
				if ( instance != null && instance != string.Empty ) {
					serializedShopDecoParts.Add(JSONSerializer.Deserialize<ShopDecoPartsModel>(instance));
				}
			}
		}
		if (serializedShopDecoParts != null)
		{
			foreach (var instance in serializedShopDecoParts)
			{
				// Each restored part goes through the same ShopDecoPartsUpdate call that
				// SetServerEventParameters makes, so a start without a server reply sees the last
				// received deco state.
				CampaignDecoPartsController.ShopDecoPartsUpdate(instance.id, instance.isSeason);
			}
		}
	}
	#endregion

	/// <summary>
	/// Update
	/// </summary>
	void Update()
	{
		// Every remaining time is counted down before the flag checks near the end, so those
		// checks see this frame's values.
		CountDownTimer(ref FISHING_EVENT_TIME_REMAINING);   // フィシングイベント残り時間
		CountDownTimer(ref ORDER_PRESENT_EVENT_REMAINING);  // オーダープレゼントイベント残り時間

		// オーダー数カウントイベント
		if (ORDER_COUNT_EVENT_LIST != null)
		{
			for (int i = 0; i < ORDER_COUNT_EVENT_LIST.Count; i++)
			{
				CountDownTimer( ref ORDER_COUNT_EVENT_LIST[i].remaining); // オーダー数カウントイベント残り時間
			}
		}

		// アイテム獲得数カウントイベント
		if (ITEM_GET_COUNT_EVENT_LIST != null)
		{
			// Distinct is needed because one event object sits under several item keys. Without
			// it, an event with three target items would lose three frames of time on each frame.
			foreach (var itemGetCountEvent in ITEM_GET_COUNT_EVENT_LIST.Values.Distinct())
			{
				CountDownTimer( ref itemGetCountEvent.remaining); // アイテム獲得数カウントイベント残り時間
			}
		}

		// スコアイベント
		if (SCORE_EVENT_INFO_LIST != null)
		{
			foreach (var scoreEventInfo in SCORE_EVENT_INFO_LIST.Values)
			{
				CountDownTimer(ref scoreEventInfo.eventRemaining);
				CountDownTimer(ref scoreEventInfo.playableRemaining);
			}
		}

		// 施設建造時間短縮イベント
		if (FACILITY_SHORT_BUILDING_EVENT_INFO_LIST != null)
		{
			foreach (var eventInfo in FACILITY_SHORT_BUILDING_EVENT_INFO_LIST.Values)
			{
				CountDownTimer(ref eventInfo.eventRemaining); // 残り時間
			}
		}

		// フィシュ図鑑イベント
		CountDownTimer(ref EVENT_FISH_DICTIONARY_REMAINING);   // 表示イベント終了残り時間

		//花イベント
		CountDownTimer(ref FLOWER_POINT_EVENT.e_remaining);   // フラワー　終了残り時間
		CountDownTimer(ref FLOWER_POINT_EVENT.b_remaining);   // フラワー　表記終了残り時間

		//エクスプローラーイベント
		CountDownTimer(ref EXPLORER_POINT_EVENT.e_remaining);   // エクスプローラー　終了残り時間
		CountDownTimer(ref EXPLORER_POINT_EVENT.b_remaining);   // エクスプローラー　表記終了残り時間

		//依頼ボードイベント
		if (m_boardOrderEventList != null)
		{
			for (int i = 0; i < m_boardOrderEventList.Count; i++)
			{
				CountDownTimer(ref m_boardOrderEventList[i].remaining); // バルーン表示イベント終了残り時間
			}
		}

		//アップグレードイベントの残り時間
		for (int i = 0; i < upgradeEvent.Count; i++)
		{
			// upgradeEvent is read without a null check; UpgradeEventUpdateMasterData keeps it a
			// list, clearing it rather than setting it to null.
			CountDownTimer(ref upgradeEvent[i].eventData.remainingEndTime);
		}

		// Each of these counts down its own list and reacts when an item's time crosses to zero.
		UpdatePuzzleEvent();
		UpdateBonusDropItemEvent();
		UpdateCoinEvent();
		UpdateExpEvent();

		CountDownTimer(ref CAMPAIGN_DECOPARTS_TIME_REMAINING); // シーズンコパーツイベント残り時間

		CheckFishingEventFlag();            //　フィシングイベントフラグチェック
		UpdateOrderLineButton();
		CheckFlowerPointEventFlag();        //花イベントフラグチェック
		CheckExplorerPointEventFlag();      //エクスプローラーイベントフラグチェック
		CheckCampaignDecopartsFlag();       //シーズンデコパーツキャンペーン
		CheckEventFishDictionary();	        //フィッシュ図鑑イベント

		// Accessory times are cut once a second instead of every frame. For example, after 1.2 s
		// of frames, each buyable item's rem drops by 1.2, floored at 0.
		m_TotalDelta += Time.deltaTime;
		if( 1.0f < m_TotalDelta ) {

			bool update = false;

			for (int i = 0; i < SHOP_ACCESSORY.Count; i++) {
				BuyableAccessoryListModel item = SHOP_ACCESSORY[i];
				if( item.isBuyable ) {
					item.rem = Mathf.Max( item.rem - m_TotalDelta, 0.0f );
					// Any buyable item at zero, including one already at zero from an earlier
					// pass, causes the whole list to be sent to AccessoryManager again.
					if( item.rem == 0.0f ) {
						update = true;
					}
				}
			}

			if ( update ) {
				UpdateShopAccessory( SHOP_ACCESSORY );
			}

			m_TotalDelta = 0;
		}

	}

	/// <summary>
	/// Counts a timer down by the frame time while it is 0 or more; below zero it is set to 0. So
	/// 0.01 with a 0.016 s frame becomes -0.006, then 0 on the next frame, then -0.016 again.
	/// Readers test with &lt;= 0 or &gt; 0, so both values count as ended.
	/// </summary>
	public void CountDownTimer(ref float timer)
	{
		if (0 <= timer)
		{
			timer -= Time.deltaTime;
		}
		else
		{
			timer = 0;
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Initialize()
	{
		// sInstance is set before anything else, so the static calls below and all later ones can
		// use it.
		EventController.sInstance = this;
		this.InitCampaignParameter();

		// 通信が失敗しているとき、かつ、前回起動時に通信が成功しているときのみ、
		// キャッシュから orderList / scoreEvent を再取得する
		if (ServerParameterController.I != null &&
			ServerParameterLoadState.m_IsServerRequestSuccess)
		{
			// The cached order list and score events are read again from
			// ServerParameterController. Score events follow the same first-id-wins rule as
			// SetServerEventParameters, but only when both the event and point lists are present.
			ServerParameterController.I.SetParameters();

			sInstance.ORDER_LISTPARTS = ServerParameterController.I.ORDER_LIST_CSV_MODEL_PARAM.ORDER_LISTPARTS;
			if ( sInstance.ORDER_LISTPARTS != null ) {
				DumpOrderListParts("Initialize");
				OrderListUtil.UpdateOrderList( sInstance.ORDER_LISTPARTS );
			}

			SCORE_EVENT_INFO_LIST = new Dictionary<int, ScoreEventMasterServerModel>();
			SCORE_EVENT_INFO_POINT_LIST = new Dictionary<int, ScoreEventItemPointMasterServerModel>();
            if ( ServerParameterController.I.SCORE_EVENT_PARAM != null &&
				ServerParameterController.I.SCORE_EVENT_PARAM.EVENT_LISTPARTS != null &&
				ServerParameterController.I.SCORE_EVENT_PARAM.POINT_LISTPARTS != null) {
				foreach (var scoreEvent in ServerParameterController.I.SCORE_EVENT_PARAM.EVENT_LISTPARTS) {
					if (!SCORE_EVENT_INFO_LIST.ContainsKey(scoreEvent.scoreEventId)) {
						SCORE_EVENT_INFO_LIST.Add(scoreEvent.scoreEventId, scoreEvent);
						ScoreEventPrefsAccessor.SetScoreEventMasterServerModel(scoreEvent);
					}
				}
				ScoreEventPrefsAccessor.SetScoreEventItemPointMasterServerModel( ServerParameterController.I.SCORE_EVENT_PARAM.POINT_LISTPARTS );
            }
        }
	}

	//　フィシングイベントフラグチェック
	public void CheckFishingEventFlag()
	{
		// The flag is overwritten every frame. It is true only while fishing time remains and the
		// fishing tutorial is done, whatever the server sent.
		IS_FISHING_CAMPAIGN = false;
		if (FISHING_EVENT_TIME_REMAINING > 0
			&& TutorialController.IsTutorialEnd("LetsFishing"))
		{
			IS_FISHING_CAMPAIGN = true;
		}
		else
		{
			IS_FISHING_CAMPAIGN = false;
		}
	}

	public void UpdateOrderLineButton()
	{
		bool orderPresentEventFlag = IsOrderPresentEvent();
		// Edge-triggered: the UI is touched only on frames where the result differs from the last
		// one sent.
		if ( orderPresentEventFlag != m_IsOrderPresentEventEnableBefore ) {
			m_IsOrderPresentEventEnableBefore = orderPresentEventFlag;
			UIController.sInstance.SetUpOrderLineButtonIsland1( orderPresentEventFlag );
			UIController.sInstance.SetUpOrderLineButtonIsland2( orderPresentEventFlag );
		}
	}

	public static bool IsOrderPresentEvent()
	{
		// Needs both a positive remaining time and loaded rate parameters.
		if ( ORDER_PRESENT_EVENT_REMAINING <= 0 || OrderPresentSettingsModel.ORDER_PRESENT_RATE_PARAMS == null ) {
			return false;
		}
		return true;
	}

	//　スヌーピーフラグチェック
	public void CheckSnoopyDecopartsFlag()
	{
	}

	public void CheckFunassyiDecopartsFlag()
	{
	}

	/// <summary>
	/// シーズンデコパーツキャンペーンフラグチェック
	/// </summary>
	public void CheckCampaignDecopartsFlag()
	{
		// Rebuilt each frame from the time left and a player level of at least 10, so the server
		// value copied in SetServerEventParameters is replaced on the next Update.
		if (0 < CAMPAIGN_DECOPARTS_TIME_REMAINING && 10 <= PlayerController.GetLevel())
		{
			IS_ACTIVE_CAMPAIGN_DECOPARTS = true;
		}
		else
		{
			IS_ACTIVE_CAMPAIGN_DECOPARTS = false;
		}
	}

	/// <summary>
	/// 花イベント開催フラグ
	/// </summary>
	/// <returns><c>true</c>, if flower point event enable was ised, <c>false</c> otherwise.</returns>
	public static bool IsFlowerPointEventEnable()
	{
		// Needs the flowerbed unlock level, a stored event with a non-empty key, and a positive
		// e_remaining. IsFlowerPointEventBoardEnable is the same except that it reads b_remaining,
		// so the board follows its own end time.
		if (PlayerController.GetLevel() < FlowerBedSettings.FLOWERBED_UNLOCK_LV
		    || FLOWER_POINT_EVENT == null
		    || string.IsNullOrEmpty(FLOWER_POINT_EVENT.key)
		    || FLOWER_POINT_EVENT.e_remaining <= 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// 花イベント掲示板開催フラグ
	/// </summary>
	/// <returns><c>true</c>, if flower point event enable was ised, <c>false</c> otherwise.</returns>
	public static bool IsFlowerPointEventBoardEnable()
	{
		if (PlayerController.GetLevel() < FlowerBedSettings.FLOWERBED_UNLOCK_LV
		    || FLOWER_POINT_EVENT == null
		    || string.IsNullOrEmpty(FLOWER_POINT_EVENT.key)
		    || FLOWER_POINT_EVENT.b_remaining <= 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// エクスプローラーイベント開催フラグ
	/// </summary>
	/// <returns><c>true</c>, if explorer point event is enabled, <c>false</c> otherwise.</returns>
	public static bool IsExplorerPointEventEnable()
	{
		// Same rule for the explorer event, using its own unlock level; its board variant reads
		// b_remaining instead.
		if (PlayerController.GetLevel() < ExplorerParameterSettings.EXPLORER_UNLOCK_LV
		    || EXPLORER_POINT_EVENT == null
		    || string.IsNullOrEmpty(EXPLORER_POINT_EVENT.key)
		    || EXPLORER_POINT_EVENT.e_remaining <= 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// エクスプローラーイベント掲示板開催フラグ
	/// </summary>
	/// <returns><c>true</c>, if explorer point event board is enabled, <c>false</c> otherwise.</returns>
	public static bool IsExplorerPointEventBoardEnable()
	{
		if (PlayerController.GetLevel() < ExplorerParameterSettings.EXPLORER_UNLOCK_LV
		    || EXPLORER_POINT_EVENT == null
		    || string.IsNullOrEmpty(EXPLORER_POINT_EVENT.key)
		    || EXPLORER_POINT_EVENT.b_remaining <= 0)
		{
			return false;
		}
		return true;
	}

	public static bool IsFunassyiOrderEventTimeUp()
	{
		return true;
	}

	public static bool IsFunassyiOrderEventEnable()
	{
		return false;
	}

	public static bool IsFunassyiPearEventTimeUp()
	{
		return true;
	}

	public static bool IsFunassyiPearEventEnable()
	{
		return false;
	}

	public static bool IsFunassyiPearTradeEnable()
	{
		return false;
	}

	public static bool IsPKidsOrderEventTimeUp()
	{
		return true;
	}

	public static bool IsPKidsOrderEventEnable()
	{
		return false;
	}

	public static bool IsPKidsCoinEventEnable()
	{
		return false;
	}

	public static bool IsPKidsCoinTradeEnable()
	{
		return false;
	}

	//花イベントフラグチェック
	public void CheckFlowerPointEventFlag()
	{
		// While either point event is running, this does nothing. Otherwise the event currency UI
		// is hidden, except on a friend's island.
		if (IsFlowerPointEventEnable() || IsExplorerPointEventEnable())
		{
			return;
		}

		// The event currency UI is the island's: none in the boot scene, where this lasting controller wakes.
		if (!FriendIslandController.In() && UIController.sInstance != null)
		{
			UIController.sInstance.DisableEventCurrencyUI();
		}
	}

	//エクスプローラーイベントフラグチェック
	public void CheckExplorerPointEventFlag()
	{
		// Mirrors CheckFlowerPointEventFlag with the two checks swapped. The result is the same:
		// the currency UI is hidden only when neither event runs.
		if (IsExplorerPointEventEnable() || IsFlowerPointEventEnable())
		{
			return;
		}

		// The event currency UI is the island's: none in the boot scene, where this lasting controller wakes.
		if (!FriendIslandController.In() && UIController.sInstance != null)
		{
			UIController.sInstance.DisableEventCurrencyUI();
		}
	}

	public void CheckFunassyiOrderEventFlag()
	{
	}

	public void CheckFunassyiPearTradeFlag()
	{
	}

	public void CheckPKidsCoinTradeFlag()
	{
	}

	/// <summary>
	/// フィッシュ表記フラグチェック
	/// </summary>
	public void CheckEventFishDictionary()
	{
		//表示判定
		if (EventFishDictionarySettings.I.IsEventEnable())
		{
			// While the fish dictionary event is on, nothing changes. Otherwise the event flag on
			// the dictionary object, if that object exists, is hidden on every frame.
			return;
		}

		if (FishDictionaryObject.sInstance != null)
		{
			FishDictionaryObject.sInstance.SetEventFlagVisible(false);
		}
	}

	private static void UpdateShopAccessory( List<BuyableAccessoryListModel> shopAccessory )
	{
		// The update flag is set even for a null list. Each entry's id, buyable state and
		// remaining seconds are pushed to AccessoryManager.
		AccessoryNetworkHelper.m_HasUpdateBuyableAccessoryList = true;
		if (shopAccessory != null)
		{
			foreach (BuyableAccessoryListModel item in shopAccessory)
			{
				AccessoryManager.GetInstance().UpdateItemLIst(item.id, item.isBuyable, item.rem);
			}
		}
	}

	private IEnumerator _ReSetFlowerEventCurrencyText()
	{
		while (EventCurrencyCounterManager.sInstance == null)
		{
			yield return new WaitForSeconds(0.5f);
		}

		yield return null;
	}

	private IEnumerator _ReSetExplorerEventCurrencyText()
	{
		// Polls every half second until the counter manager exists, then shows the saved explorer
		// points. Started from UpdateExplorerPointEventObjects.
		while (EventCurrencyCounterManager.sInstance == null)
		{
			yield return new WaitForSeconds(0.5f);
		}

		EventCurrencyCounterManager.sInstance.SetEventCurrencyText(ExplorerPointEventController.I.m_SaveData.point.ToString());
		yield return null;
	}

	private IEnumerator _ReSetFunassyiPearEventCurrencyText()
	{
		yield break;
	}

	private IEnumerator _ReSetPKidsCoinEventCurrencyText()
	{
		yield break;
	}

	//花イベントUI初期化
	private void UpdateFlowerPointEventObjects()
	{
		if (!IsFlowerPointEventEnable())
		{
			return;
		}

		// The flower controller is set up again only when the key names an event it reports as
		// new. The coroutine runs on sInstance in either case.
		if (FlowerPointEventController.I.IsNewEvent(FLOWER_POINT_EVENT.key))
		{
			FlowerPointEventController.I.Initialize(FLOWER_POINT_EVENT.key);
		}

		sInstance.StartCoroutine(sInstance._ReSetFlowerEventCurrencyText());
	}

	//エクスプローラーイベントUI初期化
	private void UpdateExplorerPointEventObjects()
	{
		if (!IsExplorerPointEventEnable())
		{
			return;
		}

		if (ExplorerPointEventController.I.IsNewEvent(EXPLORER_POINT_EVENT.key))
		{
			ExplorerPointEventController.I.Initialize(EXPLORER_POINT_EVENT.key);
		}

		sInstance.StartCoroutine(sInstance._ReSetExplorerEventCurrencyText());
	}

	private void UpdateFunassyiPearEventObjects()
	{
	}

	private void UpdatePKidsCoinEventObjects()
	{
	}

	public void UpdateEventUI()
	{
		// Refreshes the event objects outside a server update, then resets the default UI
		// positions unless on a friend's island. Unlike SetServerEventParameters, it does not
		// check the fishing state first.
		UpdateFlowerPointEventObjects();
		UpdateExplorerPointEventObjects();
		UpdateFunassyiPearEventObjects();
		UpdatePKidsCoinEventObjects();

		if (!FriendIslandController.In() )
		{
			UIWindowInGameSceneSwitcher.I.SetUpDefaultUIPosition();
		}
	}

	private static void DumpOrderListParts( string methodName ) {
	}

    public static void SetTraveler(Drarivan.Models.Apis.Responses.Traveler traveler)
    {
        // Writes the book item ids and the colour ids to prefs as comma-separated lists with no
        // trailing comma. Ids 3, 7 and 9 give "3,7,9", a single id gives "3", and no ids give an
        // empty string.
        System.Text.StringBuilder temp = new System.Text.StringBuilder();
        int i;
        for (i = 0; i < traveler.bookItems.Count(); i++)
        {
            if (i == traveler.bookItems.Count() - 1)
            {
                temp.Append(traveler.bookItems[i].id);
            }
            else
            {
                temp.Append(traveler.bookItems[i].id).Append(",");
            }
        }
        PrefsAccessor.SetTravelerCollection(temp.ToString());

        System.Text.StringBuilder tempColors = new System.Text.StringBuilder();
        for (int j = 0; j < traveler.colors.Count(); j++)
        {
            if (j == traveler.colors.Count() - 1)
            {
                tempColors.Append(traveler.colors[j].id);
            }
            else
            {
                tempColors.Append(traveler.colors[j].id).Append(",");
            }
        }
        PrefsAccessor.SetTravelerColors(tempColors.ToString());
    }

	public static void SetPuzzleEvent(PuzzleEventModel _param)
	{
		// コモンリクエスト内で渡ってきたイベントライブ情報を格納.

		if (_param == null) return;

		// A null argument keeps the previous event. Otherwise every PUZZLE_EVENT drop condition is
		// removed for every DropType, and only items with remaining time above 0 register theirs
		// again, so expired items drop out.
		sInstance.m_puzzleEvent = _param;

		// ドロップ用イベントアイテムのコンディションを再登録する.
		if (EL_Singleton<BonusItemController>.I != null)
		{
			foreach (BonusItemController.DropType type in System.Enum.GetValues(typeof(BonusItemController.DropType)))
			{
				EL_Singleton<BonusItemController>.I.UnregistAll(
					type, BonusItemController.UserType.PUZZLE_EVENT);
			}

			if (sInstance.m_puzzleEvent != null && sInstance.m_puzzleEvent.bonusItemList != null)
			{
				foreach (BonusItemModel bonusItem in sInstance.m_puzzleEvent.bonusItemList)
				{
					if (0 < bonusItem.remainingTime)
					{
						// 開催中なら登録.
						foreach (BonusItemModel.ConditionParam condition in bonusItem.conditionList)
						{
							EL_Singleton<BonusItemController>.I.Regist(
								(BonusItemController.DropType)condition.dropType,
								condition.itemID,
								condition.count,
								condition.prob,
								BonusItemController.UserType.PUZZLE_EVENT,
								condition.subType,
								condition.isSilent
								);
						}
					}
				}
			}
		}

		// 解放パズルを保存する.
		if (_param.puzzleUnlockList != null && 0 < _param.puzzleUnlockList.Count)
		{
			// Unlocked puzzle ids are merged into the save data, creating the containers when
			// missing and skipping ids already held. Nothing is written when there is no save or
			// common data.
			SaveDataModel_2 save = SaveDataManager.GetSaveData();
			if (save != null && save.m_commonData != null)
			{
				foreach (int unlockPuzzle in _param.puzzleUnlockList)
				{
					if (save.m_commonData.puzzleData == null)
					{
						save.m_commonData.puzzleData = new PuzzleDataModel();
					}

					if (save.m_commonData.puzzleData.unlockPuzzle == null)
					{
						save.m_commonData.puzzleData.unlockPuzzle = new List<int>();
					}

					if (!save.m_commonData.puzzleData.unlockPuzzle.Contains(unlockPuzzle))
					{
						save.m_commonData.puzzleData.unlockPuzzle.Add(unlockPuzzle);
					}
				}
			}
		}
	}

	private void UpdatePuzzleEvent()
	{
		if (m_puzzleEvent == null ||
			m_puzzleEvent.bonusItemList == null ||
			m_puzzleEvent.bonusItemList.Count <= 0) return;

		bool setup = false;
		foreach (BonusItemModel bonusItem in m_puzzleEvent.bonusItemList)
		{
			// Records the time before the countdown so the frame on which an item goes from
			// positive to 0 or below is caught. The conditions are rebuilt only on such a frame.
			float old = bonusItem.remainingTime;

			CountDownTimer(ref bonusItem.m_remainingTime);

			if (bonusItem.remainingTime <= 0 &&
				old > 0)
			{
				setup = true;
			}
		}

		// The rebuild matches SetPuzzleEvent: clear all PUZZLE_EVENT conditions, then register
		// those of the items still running.
		if (setup &&
			EL_Singleton<BonusItemController>.I != null)
		{
			foreach (BonusItemController.DropType type in System.Enum.GetValues(typeof(BonusItemController.DropType)))
			{
				EL_Singleton<BonusItemController>.I.UnregistAll(
					type, BonusItemController.UserType.PUZZLE_EVENT);
			}

			foreach (BonusItemModel bonusItem in sInstance.m_puzzleEvent.bonusItemList)
			{
				if (0 < bonusItem.remainingTime)
				{
					// 開催中なら登録.
					foreach (BonusItemModel.ConditionParam condition in bonusItem.conditionList)
					{
						EL_Singleton<BonusItemController>.I.Regist(
							(BonusItemController.DropType)condition.dropType,
							condition.itemID,
							condition.count,
							condition.prob,
							BonusItemController.UserType.PUZZLE_EVENT,
							condition.subType,
							condition.isSilent
							);
					}
				}
			}
		}
	}

	/// <summary>
	/// オーダー完了ボーナスイベント情報更新
	/// </summary>
	/// <param name="data"></param>
	public void UpdateOrderReward(List<OrderRewardModel> data)
	{
		// Stores the list as given, null included, without forwarding it to another controller.
		m_orderReward = data;
	}

	/// <summary>
	/// ボーナスドロップ用アイテムイベント情報格納
	/// </summary>
	public static void SetBonusDropItemEvent(List<BonusItemModel> _param)
	{
		if (_param == null) return;

		// Same replace-and-reregister steps as SetPuzzleEvent, under the BONUS_DROP_EVENT user
		// type.
		sInstance.m_bonusDropItemEvent = _param;

		// ボーナスドロップ用アイテムイベントのコンディションを再登録する.
		if (EL_Singleton<BonusItemController>.I != null)
		{
			foreach (BonusItemController.DropType type in System.Enum.GetValues(typeof(BonusItemController.DropType)))
			{
				EL_Singleton<BonusItemController>.I.UnregistAll(
					type, BonusItemController.UserType.BONUS_DROP_EVENT);
			}

			if (sInstance.m_bonusDropItemEvent != null)
			{
				foreach (BonusItemModel bonusItem in sInstance.m_bonusDropItemEvent)
				{
					if (0 < bonusItem.remainingTime)
					{
						// 開催中なら登録.
						foreach (BonusItemModel.ConditionParam condition in bonusItem.conditionList)
						{
							EL_Singleton<BonusItemController>.I.Regist(
								(BonusItemController.DropType)condition.dropType,
								condition.itemID,
								condition.count,
								condition.prob,
								BonusItemController.UserType.BONUS_DROP_EVENT,
								condition.subType,
								condition.isSilent
								);
						}
					}
				}
			}
		}
	}

	private void UpdateBonusDropItemEvent()
	{
		if (m_bonusDropItemEvent == null || 0 >= m_bonusDropItemEvent.Count) return;

		bool setup = false;
		foreach (BonusItemModel bonusItem in m_bonusDropItemEvent)
		{
			float old = bonusItem.remainingTime;

			CountDownTimer(ref bonusItem.m_remainingTime);

			if (bonusItem.remainingTime <= 0 &&
				0 < old)
			{
				setup = true;
				// The loop stops at the first item that expired this frame, so items after it are
				// not counted down on that frame.
				break;
			}
		}

		if (setup &&
			EL_Singleton<BonusItemController>.I != null)
		{
			foreach (BonusItemController.DropType type in System.Enum.GetValues(typeof(BonusItemController.DropType)))
			{
				EL_Singleton<BonusItemController>.I.UnregistAll(
					type, BonusItemController.UserType.BONUS_DROP_EVENT);
			}

			foreach (BonusItemModel bonusItem in sInstance.m_bonusDropItemEvent)
			{
				if (0 < bonusItem.remainingTime)
				{
					// 開催中なら登録.
					foreach (BonusItemModel.ConditionParam condition in bonusItem.conditionList)
					{
						EL_Singleton<BonusItemController>.I.Regist(
							(BonusItemController.DropType)condition.dropType,
							condition.itemID,
							condition.count,
							condition.prob,
							BonusItemController.UserType.BONUS_DROP_EVENT,
							condition.subType,
							condition.isSilent
							);
					}
				}
			}
		}
	}

	/// <summary>
	/// ショップ割引イベント情報格納
	/// </summary>
	public static void SetShopItemDiscount(List<ItemDiscountModel> _param)
	{
		if (_param == null) return;

		// A null list is ignored; otherwise the list is stored and passed on to
		// ShopItemDiscountController.
		sInstance.m_discounts = _param;

		ShopItemDiscountController.I.SetParameter (sInstance.m_discounts);
	}

	/// <summary>
	/// コインUPイベント情報格納
	/// </summary>
	public static void SetCoinUpEvent(List<OrderCoinUpModel> _param)
	{
		if (_param == null) return;

		sInstance.m_coinupEvent = _param;

		OrderCoinExpController.I.SetCoinUpParameter (sInstance.m_coinupEvent);
	}

	/// <summary>
	/// 経験値UPイベント情報格納
	/// </summary>
	public static void SetExpUpEvent(List<OrderExpUpModel> _param)
	{
		if (_param == null) return;

		sInstance.m_expupEvent = _param;

		OrderCoinExpController.I.SetExpUpParameter (sInstance.m_expupEvent);
	}

	/// <summary>
	/// コインUPイベント更新
	/// </summary>
	private void UpdateCoinEvent()
	{
		// Returns early while OrderCoinExpController is missing, so coin-up times do not run down
		// until it exists.
		if (m_coinupEvent == null || 0 >= m_coinupEvent.Count || OrderCoinExpController.I == null ) return;

		foreach (OrderCoinUpModel coinEvent in m_coinupEvent)
		{
			float old = coinEvent.remainingTime;

			CountDownTimer(ref coinEvent.m_remainingTime);

			if (coinEvent.remainingTime <= 0 &&
				0 < old)
			{
				// When any coin-up event runs out this frame, the whole list is sent to
				// OrderCoinExpController again and the loop stops, so later entries wait a frame
				// for their countdown.
				OrderCoinExpController.I.SetCoinUpParameter(sInstance.m_coinupEvent);
				break;
			}
		}
	}

	private void UpdateExpEvent()
	{
		if (m_expupEvent == null || 0 >= m_expupEvent.Count || OrderCoinExpController.I == null ) return;

		foreach (OrderExpUpModel coinEvent in m_expupEvent)
		{
			float old = coinEvent.remainingTime;

			CountDownTimer( ref coinEvent.m_remainingTime );

			if ( coinEvent.remainingTime <= 0 &&
				0 < old )
			{
				// Same pattern for experience-up events, resending the full list through
				// SetExpUpParameter.
				OrderCoinExpController.I.SetExpUpParameter( sInstance.m_expupEvent );
				break;
			}
		}
	}

	/// <summary>
	/// EventFacility 有効判定
	/// </summary>
	/// <param name="id">施設Id</param>
	/// <returns></returns>
	public bool isActiveEventFacility(EVENT_FACILITY_ID id)
	{
		//無い時点でfalse
		if (eventFacility == null)
		{
			return false;
		}
		//必要分データあるか
		if (eventFacility.Count() <= 0)
		{
			return false;
		}

		//現在発動しているイベント絞り込み
		var current = eventFacility.GetCurrentEvent();
		if (current == null)
		{
			return false;
		}

		// Works over the entries GetCurrentEvent returned, skipping nulls. The first entry whose
		// id matches and whose IsActiveEvent is true makes the result true.
		for (int i=0; i<current.Count(); i++)
		{
			EventFacilityModel target = current.ElementAt(i);
			if (target == null)
			{	//nullの要素はスルー
				continue;
			}
			if (target.eventData.id != (int)id)
			{	//指定イベントでない時はスルー
				continue;
			}
			if (target.IsActiveEvent())
			{	//一つでも有効なら有効と判定
				return true;
			}
		}

		//ここまで来たら無し判定
		return false;
	}

	public static bool IsActiveEventFacility(EVENT_FACILITY_ID id)
	{
		// Static entry point that returns false until Initialize has set sInstance.
		if (sInstance == null)
		{
			return false;
		}
		return sInstance.isActiveEventFacility(id);
	}
}
