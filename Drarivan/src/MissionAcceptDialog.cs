/*
 * Shows the outcome of accepting a mission: either a success view whose reward icons sit in a
 * present box, or a network error view. SetUp picks the message and view, reuses or creates one
 * icon sprite per reward, positions and scales them, then calls Init to restart icon loading.
 * Update drives the STATE machine from there: INIT_WAIT starts the loads, LOADING waits until
 * every icon is loaded and blitted, and VISIBLE turns the renderers on. FixedUpdate reports
 * finished loads to DynamicSpriteManager on its own schedule. The close button passes the callback
 * from SetUp on to UIController.CloseDialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DynamicAtlas;

public class MissionAcceptDialog : DialogBase
{
	/// <summary>
	/// Chooses which child view SetUp activates and which message key it shows.
	/// </summary>
	public enum AcceptType
	{
		Accept,
		NetworkError
	}


	private TextMeshHelper m_Text;
	private GameObject m_AcceptObject;
	private GameObject m_Presentbox;
	private GameObject m_NetworkErrorObject;
	[SerializeField]
	private UnityEngine.Object m_rewardItemPrefab;
	private Action m_AfterFunction;
	/// <summary>
	/// Icons are reused by index across SetUp calls and never removed, so the list only grows to
	/// the largest reward count seen so far.
	/// </summary>
	private List<exSprite> rewardIcons = new List<exSprite> ();

	/// <summary>
	/// Init sets INIT_WAIT, and Update moves through LOADING and VISIBLE to READY, where it idles;
	/// WAIT also idles until Init is called.
	/// </summary>
	public enum STATE
	{
		WAIT = 0,
		INIT_WAIT,
		LOADING,
		VISIBLE,
		READY,
		NUM
	}
	private STATE m_SpriteState = STATE.WAIT;
	protected override void Update()
	{
		base.Update();

		switch(m_SpriteState)
		{
		case STATE.WAIT:
			break;
		case STATE.INIT_WAIT:
			SpriteLoad();
			m_SpriteState = STATE.LOADING;
			break;
		case STATE.LOADING:
			StateLoading();
			break;
		case STATE.VISIBLE:
			StateVisible();
			break;
		case STATE.READY:
			break;
		default:
			break;
		}
	}
	/// <summary>
	/// Every physics step, each icon whose load has finished is reported to DynamicSpriteManager,
	/// separately from the polling in StateLoading.
	/// </summary>
	private void FixedUpdate()
	{
		//ItemIcon
		if (rewardIcons != null) {
			foreach (var item in rewardIcons) {
				if (item.IsLoadComplete ()) {
					DynamicSpriteManager.NotifyBlitComplete (item);
				}
			}
		}
	}
	protected override void StartOpen()
	{
	}
	
	protected override void Open()
	{
	}
	
	protected override void FinishOpen()
	{
	}
	
	protected override void Opened()
	{
		CheckTouch();
	}
	
	protected override void StartClose()
	{
	}
	
	protected override void Close()
	{
	}
		
	protected override void FinishClose()
	{
		gameObject.SetActive(false);
	}
	
	public override void ButtonReleased( ButtonManager iButton )
	{		
		switch (iButton.name) {
		//CloseButton(top)
		case "CloseButton":
			// Passing m_AfterFunction makes the callback given to SetUp run when the dialog
			// closes.
			UIController.CloseDialog (name,m_AfterFunction);
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Child objects are looked up once and cached, so SetUp can be called again on the same
	/// instance with another mission or result.
	/// </summary>
	public void SetUp(AcceptType type,MissionModel mission,Action afterAct)
	{
		m_AfterFunction = afterAct;
		if (m_Text == null) {
			m_Text = transform.FindChild ("MessageText").GetComponent<TextMeshHelper> ();
		}
		switch (type) {
		case AcceptType.Accept:
			m_Text.SetTextByKeyString("MISSION_CLEAR");
			break;
		case AcceptType.NetworkError:
			m_Text.SetTextByKeyString("MISSION_ERROR");
			break;
		default:
			break;
		}

		if (m_AcceptObject == null) {
			m_AcceptObject = transform.FindChild ("AchieveAccept").gameObject;
		}

		if (m_NetworkErrorObject == null) {
			m_NetworkErrorObject = transform.FindChild ("AchieveNetworkError").gameObject;
		}

		if (m_Presentbox == null) {
			m_Presentbox = m_AcceptObject.transform.FindChild ("Presentbox").gameObject;
		}

		// For the two enum values exactly one view is active; any other value would hide both.
		m_AcceptObject.SetActive (type == AcceptType.Accept);
		m_NetworkErrorObject.SetActive (type == AcceptType.NetworkError);

		//報酬がある場合
		if (type == AcceptType.Accept) {
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.RodGet,-1);
			if (mission != null) {
				if(mission.rewards != null && mission.rewards.Count > 0){
					//報酬の数
					int rewardCount = mission.rewards.Count;
					// Every existing icon is cancelled and hidden first; those with an index below
					// rewardCount are reactivated in the loop below, the rest stay hidden.
					foreach (var item in rewardIcons) {
						item.CancelLoad ();
						item.transform.gameObject.SetActive (false);
					}
					for (int i = 0; i < rewardCount; ++i) {
						GameObject iconObject;
						exSprite sprite;

						ItemList itemId = GameController.GetItemParamByObjectId(mission.rewards[i].id).ObjectName;
						if (rewardIcons.Count > i) {
							iconObject = rewardIcons [i].transform.gameObject;
							iconObject.SetActive (true);
							// The renderer stays off until StateVisible turns it on, so icons are
							// not drawn while partly loaded.
							iconObject.GetComponent<Renderer> ().enabled = false;
							sprite = rewardIcons [i];
						} else {
							iconObject = (GameObject)Instantiate (m_rewardItemPrefab);
							//親を指定する
							iconObject.transform.parent = m_Presentbox.transform;
							iconObject.SetActive (true);
							iconObject.GetComponent<Renderer> ().enabled = false;
							sprite = iconObject.gameObject.GetComponent<exSprite> ();
							rewardIcons.Add (sprite);
						}

						//アイテムのテクスチャ指定
						SetRewardIcon (sprite, itemId);
						// A single reward sits at (17, 99, -2) unrotated. With several rewards,
						// i=0 sits at (112, 98, -2) turned 15°, and every i>0 sits at (-9, 123,
						// -2) turned 15+30i degrees, e.g. 45° for i=1.
						iconObject.transform.localPosition = new Vector3 (17, 99, -2);
						iconObject.transform.localRotation = Quaternion.AngleAxis (0, iconObject.transform.forward);

						sprite.color = Color.white;
						GameController.ColorVariationDeco (itemId, sprite);

						if (rewardCount > 1) {
							iconObject.transform.localPosition = new Vector3 (112, 98, -2);
							iconObject.transform.localRotation = Quaternion.AngleAxis (15 - -30 * i, iconObject.transform.forward);
							if(i > 0)
							{
								float addX = -121f;
								float addY = 25f;
								
								iconObject.transform.localPosition = new Vector3 (iconObject.transform.localPosition.x + addX, iconObject.transform.localPosition.y + addY, iconObject.transform.localPosition.z);
							}
						}
						
						// Ruby and coin are fitted so their longer side maps to 145, e.g. a
						// 290×100 sprite gets scale 0.5; other items use a fixed scale of 2.2.
						if (itemId != ItemList.RUBY &&
							itemId != ItemList.COIN) {
							sprite.scale = new Vector2 (2.2f, 2.2f);
						} else {
							sprite.offset = Vector2.zero;
							sprite.useTextureOffset = true;
							
							float checkWidth = 0;
							float newScale = 0;
							if( sprite.width - sprite.height < 0){
								checkWidth = sprite.height;
							}else{	
								checkWidth = sprite.width;
							}
							
							// Avoids division by zero when the sprite reports no size.
							if(checkWidth == 0){
								checkWidth = 1;
							}
							
							newScale = 145f / checkWidth;
							
							sprite.scale = new Vector2(newScale,newScale);
						}
					}
					// Reached only with at least one reward; otherwise the state stays as it was
					// and no icon loading restarts.
					Init ();
				}
			}
		}

	}

	/// <summary>
	/// Sets the reward icon.
	/// </summary>
	/// <param name="sprite">アイコンスプライトのオブジェクト</param>
	/// <param name="itemId">アイテムID</param>
	private void SetRewardIcon(exSprite sprite , ItemList itemId) {
		
		// Any pending load is cancelled before the new texture is assigned and loaded at once;
		// SpriteLoad loads every icon again once the state machine reaches INIT_WAIT.
		sprite.CancelLoad();
		//アイテムのテクスチャ指定
		SpriteUtility.SetItemSprite3(sprite, GameController.GetItemParam(itemId).ObjectName, ItemMaterialType.Default);

		sprite.LoadDynamicSprite(ResourceLoader.PRIORITY.IMMEDIATE);
	}

	public override bool IsMoneyEnable ()
	{
		return false;
	}

	private void Init()
	{
		// Pending loads are cancelled and icons hidden before the next Update starts loading from
		// INIT_WAIT.
		Clear();
		m_SpriteState = STATE.INIT_WAIT;
	}
	
	public void Clear()
	{
		CancelLoad();
		SetVisible(false);
	}

	//アイコンスプライトのリソースロードをキャンセルする。
	private void CancelLoad()
	{
		if( rewardIcons != null )
		{
			foreach( var item in rewardIcons )
				item.CancelLoad();
		}
	}

	//アイコンスプライトのリソースロード変数を初期化する
	public void InitSprite()
	{
		if (rewardIcons != null) {
			foreach (var item in rewardIcons) {
				item.loadAsync = true;
				item.dynamicAtlasAutoLoad = false;
			}
		}
	}
	//アイコンスプライトのリソースロードを開始する
	private void SpriteLoad()
	{
		if (rewardIcons != null) {
			foreach (var item in rewardIcons) {
				item.LoadDynamicSprite (ResourceLoader.PRIORITY.IMMEDIATE);
			}
		}
	}
	
	//アイコンスプライトをダイナミックアトラスに読み込む
	private void ApplyBlitComplete()
	{
		if( rewardIcons != null )
		{
			foreach( var item in rewardIcons )
				item.UpdateDynamicAtlasMesh();
		}
	}
	
	//アイコンスプライトの表示可否
	private void SetVisible(bool visible)
	{
		if( rewardIcons != null )
		{
			foreach( var item in rewardIcons )
				item.GetComponent<Renderer>().enabled = visible;
		}
	}

	//アイコンスプライトのロードの完了具合を取得し、必要ならば優先度を設定する。
	private bool IsLoading()
	{
		// Returns true only when every icon reports its load complete; each unfinished icon is
		// raised to HIGH priority on every call.
		bool isComplete = true;

		if( rewardIcons != null )
		{
			foreach( var item in rewardIcons )
				if( !item.IsLoadComplete() ) 
			{
				item.SetDynamicSpritePriority(ResourceLoader.PRIORITY.HIGH);
				isComplete = false;
			}
		}
		return isComplete;
	}
	
	//アイコンスプライトの準備具合を確認する
	private bool CheckBlitComplete()
	{
		// Returns false at the first icon not yet blitted, so later icons are checked only after
		// earlier ones pass.
		if( rewardIcons != null )
		{
			foreach( var item in rewardIcons )
				if( !DynamicSpriteManager.NotifyBlitComplete(item) ) return false;
		}
		return true;
	}
	
	/// <summary>
	/// Runs on every Update while LOADING; each early return is retried on the next frame.
	/// </summary>
	private void StateLoading()
	{
		//ロード開始
		if( !IsLoading() ) return;
		
		//ロード完了後miscAtlasに転送されるまで待つ
		if( !CheckBlitComplete() ) return;
		
		//リソース適用
		ApplyBlitComplete();
		
		//状態変化
		m_SpriteState = STATE.VISIBLE;
	}
	
	private void StateVisible()
	{
		//スプライト表示
		SetVisible(true);
		//状態変化(通常状態へ遷移)
		m_SpriteState = STATE.READY;
	}
}
