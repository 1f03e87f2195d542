/*
 * Leads the player through an event facility: getting it as a gift, buying and placing it from the
 * decoration shop, tapping it on the field, starting a cook and using a ticket. Each WAIT_ENABLE
 * step saves progress and advances once Update sees level 10 or more and this facility among the
 * current events. Most active steps advance from game callbacks (shop dialog, popups, taps, object
 * placement) and jump back with MoveTutorial when their screen is missing. Init finds the facility
 * once and caches it and its transform for the arrow and ticket steps.
 */
using System.Linq;
using UnityEngine;

public class Tutorial_EventFacility1 : TutorialBase2<Tutorial_EventFacility1>
{
	/// <summary>
	/// State.
	/// </summary>
	public enum StateList
	{
		/// <summary>
		/// The values are explicit because Progress holds them as plain ints, and CheckEvent compares
		/// it against the raw 0.
		/// </summary>
		WAIT_ENABLE_EVENT1 = 0,
		SPEECH1 = 1,
		WAIT_ENABLE_EVENT2 = 2,
		SPEECH2 = 3,
		WAIT_ENABLE_EVENT3 = 4,
		PRESENT_ITEM = 5,
		WAIT_ENABLE_EVENT4 = 6,
		SHOP0 = 7,
		WAIT_ENABLE_EVENT5 = 8,
		SHOP1 = 9,
		WAIT_ENABLE_EVENT6 = 10,
		SHOP2 = 11,
		WAIT_ENABLE_EVENT7 = 12,
		SETMAP0 = 13,
		WAIT_ENABLE_EVENT8 = 14,
		SPEECH4 = 15,
		WAIT_ENABLE_EVENT_1 = 16,
		SETMAP2 = 17,
		WAIT_ENABLE_EVENT_2 = 18,
		COOK_BUTTON = 19,
		WAIT_ENABLE_EVENT_3 = 20,
		SPEECH3 = 21,
		WAIT_ENABLE_EVENT9 = 22,
		SPEECH5 = 23,
		WAIT_ENABLE_EVENT_5 = 24,
		SETMAP1 = 25,
		WAIT_ENABLE_EVENT10 = 26,
		TICKETUSE1 = 27,
		WAIT_ENABLE_EVENT12 = 28,
		TICKETUSE2 = 29,
		WAIT_ENABLE_EVENT_4 = 30,
		TICKETUSE3 = 31,
		WAIT_ENABLE_EVENT13 = 32,
	}

	//
	private static readonly EVENT_FACILITY_ID EVENT_ID = EVENT_FACILITY_ID.LAWSONSHOP;
	/// <summary>
	/// Item granted, bought and placed; OnRepositObject compares placed objects against it.
	/// </summary>
	private static readonly ItemList PRESENT_ITEMLIST = ItemList.LAWSONSHOP;

	//
	private EventFacilityManager m_EventFacility;
	/// <summary>
	/// Filled by Init from m_EventFacility and used as the field arrow target.
	/// </summary>
	private Transform m_EventFacilityTransform;
	private bool m_OnPushTicket;

	//
	private void Init()
	{
		// Looks up only while nothing is cached; if the facility is not found both fields stay
		// null and the callers fall back.
		if (m_EventFacility == null)
		{
			EventFacilityManager facility = TutorialUtility.GetEventFacilityByID(EVENT_ID);
			if (facility != null) {
				m_EventFacility = facility.GetComponent<EventFacilityManager>();
			}
		}

		if (m_EventFacilityTransform == null && m_EventFacility != null) {
			m_EventFacilityTransform = m_EventFacility.transform;
		}
	}

	public void WAIT_ENABLE_EVENT1()
	{
		SaveProgress();
	}

	public void SPEECH1()
	{
		Speech(SpeechCatType.CAT, 121, 0.0f, true);
	}

	public void WAIT_ENABLE_EVENT2()
	{
		SaveProgress();
	}

	public void SPEECH2()
	{
		Speech(SpeechCatType.CAT, 122, 0.0f, true);
	}

	public void WAIT_ENABLE_EVENT3()
	{
		SaveProgress();
	}

	public void PRESENT_ITEM()
	{
		// Both branches advance; the item is added to both the count and the box list only when
		// HasItemExists finds no copy anywhere.
		if (HasItemExists(PRESENT_ITEMLIST))
		{
			NextTutorial();
		}
		else
		{
			// アイテムを配布
			PlayerController.AddItemCount( PRESENT_ITEMLIST, 1);
			PlayerController.AddBoxItemList( PRESENT_ITEMLIST, 1);
			NextTutorial();
		}
	}

	public void WAIT_ENABLE_EVENT4()
	{
		SaveProgress();
	}

	public void SHOP0()
	{
		SetArrowOnShopButtonAndWait(ShopType.DECORATION);
	}

	public void WAIT_ENABLE_EVENT5()
	{
		SaveProgress();
	}

	public void SHOP1()
	{
		SetArrowOnShopTab();
	}

	public void WAIT_ENABLE_EVENT6()
	{
		SaveProgress();
	}

	public void SHOP2()
	{
		// If the facility is already placed there is nothing to buy, so the step is passed over.
		if (!MapController.sInstance.IsSetUp(PRESENT_ITEMLIST))
		{
			SetArrowOnShopItemAndWait(PRESENT_ITEMLIST.ToString(), true, false, false, true);
		}
		else
		{
			NextTutorial();
		}
	}

	public void WAIT_ENABLE_EVENT7()
	{
		SaveProgress();
	}

	public void SETMAP0()
	{
		// If the facility is not placed yet, progress returns to WAIT_ENABLE_EVENT6 (10), whose
		// advance reruns SHOP2 (11).
		if (MapController.sInstance.IsSetUp(PRESENT_ITEMLIST))
		{
			NextTutorial();
		}
		else
		{
			MoveTutorial((int)StateList.WAIT_ENABLE_EVENT6);
		}
	}

	public void WAIT_ENABLE_EVENT8()
	{
		SaveProgress();
	}

	public void SPEECH4()
	{
		Speech(SpeechCatType.AKINDO, 80, 0.0f, true);
	}

	public void WAIT_ENABLE_EVENT_1()
	{
		SaveProgress();
	}

	public void SETMAP2()
	{
		Init();
		if (m_EventFacilityTransform != null)
		{
			// The arrow floats 3 units above the facility; with no facility found the tutorial is
			// ended through OnTutorialQuit.
			ActiveArrowOnField2(m_EventFacilityTransform, Vector3.up * 3);
		}
		else
		{
			OnTutorialQuit();
		}
	}

	public void WAIT_ENABLE_EVENT_2()
	{
		SaveProgress();
	}

	/// <summary>
	/// Left empty; OnTapButton advances this step when FACILITY_COOK is tapped.
	/// </summary>
	public void COOK_BUTTON()
	{
	}

	public void WAIT_ENABLE_EVENT_3()
	{
		SaveProgress();
	}

	public void SPEECH3()
	{
		Speech(SpeechCatType.AKINDO, 78, 0.0f, true);
	}

	public void WAIT_ENABLE_EVENT9()
	{
		SaveProgress();
	}

	public void SPEECH5()
	{
		Speech(SpeechCatType.AKINDO, 81, 0.0f, true);
	}

	public void WAIT_ENABLE_EVENT_5()
	{
		SaveProgress();
	}

	public void SETMAP1()
	{
		Init();
		if (m_EventFacilityTransform != null)
		{
			ActiveArrowOnField2(m_EventFacilityTransform, Vector3.up * 3);
		}
		else
		{
			OnTutorialQuit();
		}
	}

	public void WAIT_ENABLE_EVENT10()
	{
		SaveProgress();
	}

	public void TICKETUSE1()
	{
		Init();
		if (m_EventFacility != null)
		{
			// The ticket arrow only shows while the facility is creating; otherwise progress
			// returns to WAIT_ENABLE_EVENT10 (26), whose advance retries this step. With no
			// facility found the step does nothing.
			if (m_EventFacility.IsCreating()) {
				ActiveArrowOnPopupItemAndWait(PopupType.EVENT_FACILITY, "Reserve/Ticket");
			} else {
				MoveTutorial((int)StateList.WAIT_ENABLE_EVENT10);
			}
		}
	}

	public void WAIT_ENABLE_EVENT12()
	{
		SaveProgress();
	}

	public void TICKETUSE2()
	{
		Init();

		// Each missing condition below returns to WAIT_ENABLE_EVENT12 (28), so this step is
		// retried after the next wait until the dialog is open.
		var dialog = UIController.GetDialog<UseEventFacilityTicketDialog>( "DialogUseEventFacilityTicket" );
		// ダイアログがない
		if (dialog == null) {
			MoveTutorial((int)StateList.WAIT_ENABLE_EVENT12);
			return;
		}

		// ボタンがない
		if (dialog.useButton == null) {
			MoveTutorial((int)StateList.WAIT_ENABLE_EVENT12);
			return;
		}

		// ダイアログが表示してない
		if (!dialog.gameObject.activeInHierarchy) {
			MoveTutorial((int)StateList.WAIT_ENABLE_EVENT12);
			return;
		}

		// ダイアログが押せない
		if (dialog.GetState() != PanelState.OPENED) {
			MoveTutorial((int)StateList.WAIT_ENABLE_EVENT12);
			return;
		}

		if (dialog != null && dialog.useButton != null)
		{
			DeactiveUIArrow();
			// The arrow is placed 96 units below the use button and turned 180 degrees about z.
			ActiveUIArrow(dialog.useButton.transform.position - Vector3.up * 96f, Quaternion.Euler(0f, 0f, 180f), null);
		}
	}

	public void WAIT_ENABLE_EVENT_4()
	{
		SaveProgress();
	}

	public void TICKETUSE3()
	{
		// The facility UI is closed before the closing speech.
		if (EventFacilityUI.sInstance != null)
		{
			EventFacilityUI.sInstance.CloseUI();
		}
		Speech(SpeechCatType.AKINDO, 79, 0.0f, true);
	}

	public void WAIT_ENABLE_EVENT13()
	{
		SaveProgress();
	}

	protected override void Update()
	{
		// CheckEvent runs before base.Update, so once the event is gone the tutorial quits without
		// running a step.
		if (!CheckEvent()) {
			QuitTutorial();
			return;
		}

		base.Update();

		// 起動直後
		if (Progress == (int)StateList.WAIT_ENABLE_EVENT1 ||
			Progress == (int)StateList.WAIT_ENABLE_EVENT2 ||
			Progress == (int)StateList.WAIT_ENABLE_EVENT3 ||
			Progress == (int)StateList.WAIT_ENABLE_EVENT4 ||
			Progress == (int)StateList.WAIT_ENABLE_EVENT5 ||
			Progress == (int)StateList.WAIT_ENABLE_EVENT6 ||
			Progress == (int)StateList.WAIT_ENABLE_EVENT7 ||
			Progress == (int)StateList.WAIT_ENABLE_EVENT8 ||
			Progress == (int)StateList.WAIT_ENABLE_EVENT9 ||
			Progress == (int)StateList.WAIT_ENABLE_EVENT10 ||
			Progress == (int)StateList.WAIT_ENABLE_EVENT12 ||
			Progress == (int)StateList.WAIT_ENABLE_EVENT13 ||
			Progress == (int)StateList.WAIT_ENABLE_EVENT_1 ||
			Progress == (int)StateList.WAIT_ENABLE_EVENT_2 ||
			Progress == (int)StateList.WAIT_ENABLE_EVENT_3 ||
			Progress == (int)StateList.WAIT_ENABLE_EVENT_4 ||
			Progress == (int)StateList.WAIT_ENABLE_EVENT_5
			)
		{
			// イベントがアクティブ
			var events = EventController.sInstance.eventFacility.GetCurrentEvent();
			// Both level 10 and a current event with this facility id are needed to leave any
			// WAIT_ENABLE step.
			if (PlayerController.sInstance.m_Level >= 10 && events.Any(m => m.eventData.id == (int)EVENT_ID))
			{
				NextTutorial();
			}
		}
	}

	/// <summary>
	/// 発動条件確認
	/// </summary>
	private bool CheckEvent()
	{
		// 最初は発動条件を満たす前からはじまる
		if (Progress == 0 || Progress == -1) {
			// Progress 0 or -1 always passes because the flow begins before the event is active;
			// missing controllers fail, while a null event list passes.
			return true;
		}

		// 必要な物がない
		if (EventController.sInstance == null) {
			return false;
		}

		if (EventController.sInstance.eventFacility == null) {
			return false;
		}

		// 自分が存在しない
		var events = EventController.sInstance.eventFacility.GetCurrentEvent();
		if (events == null) {
			return true;
		}

		if (events.Any(m => m.eventData.id == (int)EVENT_ID)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// 指定アイテムが有るか
	/// </summary>
	/// <param name="item">Item.</param>
	private bool HasItemExists(ItemList item)
	{
		// Counts as present if in the box, set on the current map, or stored in the other map's
		// saved object list.
		if (PlayerController.InBox(item))
		{
			return true;
		}

		// 既に配置済み
		if (MapController.sInstance.IsSetUp(item))
		{
			return true;
		}

		// 対応するマップの配置数を取得
		System.Collections.Generic.Dictionary<Vector2Int,int> objectList = null;
		// The other map's save is read; when the player is on neither map only the first two
		// checks apply.
		if (PlayerController.sInstance.IsFirstMap()) {
			objectList = SaveDataManager.GetObjectList(MAP_TYPE.SECOND_MAP);
		}
		else if (PlayerController.sInstance.IsSecondMap()) {
			objectList = SaveDataManager.GetObjectList(MAP_TYPE.FIRST_MAP);
		}

		if (objectList != null)
		{
			if (objectList.ContainsValue((int)item))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// タップされたときの対応
	/// </summary>
	/// <param name="type">Type.</param>
	public override void OnTapButton(Tutorial.ButtonType type)
	{
		if (type == ButtonType.FACILITY_COOK)
		{
			// The ticket is granted only at this step, so the use-ticket steps that follow have a
			// ticket to use.
			if (Progress == (int)StateList.COOK_BUTTON)
			{
				PlayerController.AddItemCount(ItemList.WELSATEC_TICKET, 1);
				DeactiveGameArrow();
				NextTutorial();

				if ( EventFacilityUI.sInstance != null )
				{
					EventFacilityUI.sInstance.CloseUI();
				}
			}
		}
		else if (type == ButtonType.FACILITY_USE_CLOSE)
		{
			// Closing the dialog at TICKETUSE2 goes back to the ticket button step.
			if (Progress == (int)StateList.TICKETUSE2)
			{
				DeactiveUIArrow();
				MoveTutorial((int)StateList.WAIT_ENABLE_EVENT10);
			}
		}
	}

	public override void OnOpenShopDialog()
	{
		// Opening the shop at SHOP0 jumps to WAIT_ENABLE_EVENT5 (8), whose advance runs SHOP1 (9);
		// at SHOP2 it steps back to SHOP1 so the tab arrow shows again.
		if (Progress == (int)StateList.SHOP0)
		{
			MoveTutorial((int)StateList.WAIT_ENABLE_EVENT5);
		}
		else if (Progress == (int)StateList.SHOP2)
		{
			MoveTutorial((int)StateList.SHOP1);
		}
	}

	/// <summary>
	/// ポップアップが開いたとき
	/// </summary>
	public override void OnPopUpOpen(PopupType type, string name)
	{
		// At the SETMAP steps, any popup opening counts as tapping the facility.
		if (Progress == (int)StateList.SETMAP2)
		{
			DeactiveGameArrow();
			NextTutorial();
		}
		else if (Progress == (int)StateList.SETMAP1)
		{
			DeactiveGameArrow();
			NextTutorial();
		}
	}

	public override void OnTapEventFacilityTicketButton (GameObject obj)
	{
		// A null object is ignored so no step is advanced by it.
		if (obj == null) {
			return;
		}

		if (Progress == (int)StateList.TICKETUSE1)
		{
			DeactiveUIArrow();
			DeactiveGameArrow();
			NextTutorial();
		}
	}

	public override void OnTapEventFacilityTicketUse (GameObject obj)
	{
		if (obj == null) {
			return;
		}

		if (Progress == (int)StateList.TICKETUSE2)
		{
			DeactiveUIArrow();
			DeactiveGameArrow();
			NextTutorial();

		}
	}

	public override void OnRepositObject(ObjectManager obj)
	{
		if (obj == null) {
			return;
		}

		// 施設設置
		if (Progress == (int)StateList.SHOP2 && obj.m_Item == PRESENT_ITEMLIST)
		{
			NextTutorial();
		}
	}
}
