/*
 * The abstract base for tutorial components. The factories resolve the component type from the
 * name "Tutorial_" plus the tutorial name, put it on a new GameObject and copy the unlock
 * settings. Initialize binds the TutorialLine, and BaseSetup runs Setup only when the player's
 * current map type matches. A static semaphore counts the instances that currently hold a lock
 * across all tutorials. The many empty virtual hooks let each subclass react to only the game
 * events it needs.
 */
using System;
using UnityEngine;

public abstract class TutorialBase : Tutorial
{
    protected static readonly float DEFAULT_CAMERA_SIZE = 10.0f;
    protected static readonly float NEAR_CAMERA_SIZE = 6.0f;

    protected static readonly Vector3 GAME_ARROW_OFFSET_ON_FIELD = new Vector3(0, 3, -15);

    protected TutorialLine line;

    public enum State
    {
        NONE,
        INITIALIZED,
        WAITING_LVUP,
        RUNNING
    }

    /// <summary>
    /// Within this class only Initialize moves the state, from NONE to INITIALIZED.
    /// </summary>
    public State CurrentState = State.NONE;

    public int UnlockLevel { get; private set; }
    public int UnlockShopLevel { get; private set; }
    public float Delay { get; private set; }
	public int AkindoShopOpen { get; private set; }
	public string Name { get; private set; }
	public int MapType { get; private set; }

    protected static readonly int[] INIT_FIELD_ID = { 2, 3, 1, 0 };

    /// <summary>
    /// Shared by every tutorial instance; each instance holding a lock adds one, and _IsLocked is
    /// true while any lock is held.
    /// </summary>
    protected static int semaphore = 0;
    protected static int arrowCountOnShopButton = 0;
    protected static bool activeArrowOnCatShop = false;

    /// <summary>
    /// The stored int is cast to MAP_TYPE. Subclasses may override this to fix the map instead.
    /// </summary>
    protected virtual MAP_TYPE GetMapType()
    {
        return (MAP_TYPE)MapType;
    }

    public static TutorialBase CreateFromParam(TutorialList.InnerClass param)
    {
        // For example, Name "WaitShopOpen" yields the component Tutorial_WaitShopOpen on a
        // GameObject named "Tutorial: Tutorial_WaitShopOpen".
        System.Type type = Util.GetType("Tutorial_" + param.Name);
        GameObject go = new GameObject("Tutorial: " + type.Name);
        TutorialBase t = (TutorialBase)go.AddComponent(type);
        t.UnlockLevel = param.UnlockLevel;
        t.UnlockShopLevel = param.UnlockShopLevel;
        t.Delay = param.Delay;
		t.AkindoShopOpen = param.AkindoShopOpen;
		t.Name = param.Name;
		t.MapType = param.MapType;
        return t;
    }

    public static TutorialBase CreateFromType(System.Type type)
    {
        GameObject go = new GameObject("Tutorial: " + type.Name);
        TutorialBase t = (TutorialBase)go.AddComponent(type);
        // These are defaults for tutorials created without list data. MapType is not assigned and
        // stays at int's default of 0.
        t.UnlockLevel = 0;
        t.UnlockShopLevel = -1;
        t.Delay = 0.0f;
        t.AkindoShopOpen = -1;
        // The first nine characters ("Tutorial_") are stripped, so typeof(Tutorial_WaitShopOpen)
        // gives "WaitShopOpen". A type name shorter than nine characters makes Substring throw
        // ArgumentOutOfRangeException.
        t.Name = type.Name.Substring("Tutorial_".Length);

        return t;
    }

    /// <summary>
    /// Returns all shared counters and flags to their starting values; the per-instance locked
    /// flags are not touched.
    /// </summary>
    public static void ResetStaticValues()
    {
        semaphore = 0;
        arrowCountOnShopButton = 0;
        activeArrowOnCatShop = false;
    }

    public virtual void Initialize(TutorialLine line) {
        this.line = line;
        CurrentState = State.INITIALIZED;
    }

    /// <summary>
    /// If the player's map does not match, only a log is written and Setup is never called for that
    /// progress.
    /// </summary>
    public void BaseSetup(int progress)
    {
		//まず自分でチェック
		if (PlayerController.I.GetMapType() == GetMapType())
		{
			Setup (progress);
		}
		else
		{
			Debug.Log ("@@ " + name + " isn't match maptype.");
		}
	}

    protected bool _IsLocked()
    {
        return semaphore > 0;
    }

    /// <summary>
    /// Records whether this instance holds one count in the semaphore. _IfUnlock gives back exactly
    /// one count and does nothing when there is no hold, so _Lock should not be repeated before
    /// unlocking.
    /// </summary>
    private bool locked = false;

    protected void _Lock()
    {
        semaphore++;
        locked = true;
    }

    protected void _IfUnlock()
    {
        if (locked)
        {
            semaphore--;
            locked = false;
        }
    }

    /// <summary>
    /// Receives the tutorial's current progress value; subclasses start the matching step here.
    /// </summary>
    public virtual void Setup(int progress) {
    }

    public virtual void OnOpenShopDialog() {
    }

    public virtual void OnCloseShopDialog() {
    }

    public virtual void OnOpenShopTab(ShopType type) {
    }

    public virtual void OnShopButtonReleased(string buttonName, string name, bool purchase) {
    }

    public virtual void OnShopTabButtonReleased(string buttonName)
    {
    }

    public virtual void OnAssistButtonCancel(ObjectManager target) {
    }

    public virtual void OnAssistButtonDecide(ObjectManager target) {
    }

    public virtual void OnCloseButtonOnPanel() {
    }

    public virtual void OnMoveTargetObject(ObjectManager obj) {
    }

    public virtual void OnFinishBGOpen() {
    }
    
    public virtual void OnHarvest(FieldManager field) {
    }

    public virtual void OnTapField(FieldManager field ) {
    }

    public virtual void OnPopUpOpen( Tutorial.PopupType type, string name ) {
    }
    
    public virtual void OnPopUpClose( Tutorial.PopupType type ) {
    }
    
    public virtual void OnSeed( FieldManager field, ItemList item ) {
    }

    public virtual void OnTapPopupItem(string itemName) {
    }

    public virtual void OnOpenPlayerShop() {
    }

    public virtual void OnPreOpenPlayerShop()
    {
    }

    public virtual void OnTapOrderChara() {
    }

    public virtual void OnClearOrder( OrderIsland1CharaManager cat ) {
    }

    public virtual void OnCancelOrder( OrderIsland1CharaManager cat ) {
    }

    public virtual void OnCancelOrder(OrderShopModel.CustomerData cat)
    {
    }

    public virtual void OnCloseShopOrderDialog() {
    }

    public virtual void OnGrowth( AnimalManager animal ) {
    }
    
    public virtual void OnGrowth(TreeManager tree) {
    }

    public virtual void OnFeed( AnimalManager animal ) {
    }

    public virtual void OnCompletionItem(ItemList item) {
    }

    public virtual void OnBuildCompletion(Tutorial.BuildingType type)
    {
    }

    public virtual void OnTapButton(Tutorial.ButtonType type)
    {
    }

    public virtual void OnOrderShopFinishOpen(OrderIsland1CharaManager cat)
    {
    }

    public virtual void OnOrderShopIsland2FinishOpen(OrderShopModel.CustomerData cat)
    {
    }

    public virtual void OnFruitCut(ItemList item)
    {
    }

    public virtual void OnTreeGrowStart(TreeManager tree)
    {
    }

    public virtual void OnTapExtendField(ExtendFieldManager extend)
    {
    }

    public virtual void OnGetItem(ItemList itemType,int count)
    {
    }

    public virtual void OnGoCat(string type)
    {
    }

    public virtual void OnFinishOpenDialog(string name)
    {
    }

    public virtual void OnPurchaseNewCat(Character chara)
    {
    }

    public virtual void OnPurchaseObject(ObjectManager name)
    {
    }

    public virtual void OnRepositObject(ObjectManager name)
    {
    }

    public virtual void OnPushOkRubyDialog()
    {
    }

    public virtual void OnStartEffect()
    {
    }

    public virtual void OnStopEffect()
    {
    }

    public virtual void OnOpenObjectMoveAssist(GameObject obj)
    {
    }

    //同じチュートリアルをメモリに持つと、アプリで参照が残って
    //下手すると、アイテムの追加などを行ってしまうので
    public virtual bool IsAbort()
    {
        return false;
    }

    public virtual void OnTutorialStart()
    {
    }

    public virtual void OnTutorialQuit()
    {
    }

    public virtual void OnTutorialResume(int progress)
    {
    }

    public virtual void OnTutorialSkipFromServer()
    {
    }

    public virtual void OnTapEventFacilityTicketButton(GameObject obj)
    {
    }

    public virtual void OnTapEventFacilityTicketUse(GameObject obj)
    {
    }
}
