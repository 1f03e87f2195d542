/*
 * Abstract base for popup dialogs that drives each dialog through open and close phases, one step
 * per frame in Update, and answers touch and mouse input for its contents. Update advances only
 * while DialogManager reports this dialog as forefront, calling an overridable hook for each phase
 * and handing the DialogManager its start and finish points. CheckTouch turns one touch or mouse
 * press into a touch phase by raycasting from the UI camera. It then fires button callbacks, drags
 * UIObject items, or drags m_ScrollObj, and leaves either an inertia speed or a flick page target
 * that UpdateReverb and OverLimitCheck apply on later calls. Material textures are retained when
 * an open starts and released at the end of a close or on destroy.
 */
using UnityEngine;

using System;

public abstract class DialogBase : MonoBehaviour
{
	/// <summary>
	/// Overwritten by every Awake, so it holds the most recently awoken dialog, not necessarily the
	/// one showing.
	/// </summary>
	public static DialogBase sInstance;

	/// <summary>
	/// Current phase; Update reads it each frame, and PlayOpenAnimation, PlayCloseAnimation and
	/// CloseNonAnimation set it from outside.
	/// </summary>
	private PanelState m_State;
	/// <summary>
	/// Name of the open or close clip; the OPEN and CLOSE phases poll it to know when the animation
	/// has finished.
	/// </summary>
	private string m_NowPlayAnimName;
	/// <summary>
	/// Runs once at FINISH_CLOSE and is then cleared; passing null to a close method keeps any
	/// action stored earlier.
	/// </summary>
	private Action m_AfterCloseAction;
	private exSpriteBorder uiSpriteBorder;
	private float m_AlphaTimer;

	/// <summary>
	/// Falls back to TitleCamera whenever UICamera.Get() returns null, so the same raycast code
	/// works on both screens.
	/// </summary>
	protected Camera m_UICamera	{ get {
			return UICamera.Get() != null ? UICamera.Get() : TitleCamera.Get();
		}
	}

	protected Vector3 m_PrevInputPosition;		//入力イベントの終端位置を記録
	/// <summary>
	/// World-space point where the current press began; both scroll drags and UIObject drags
	/// measure their offset from it.
	/// </summary>
	protected Vector3 m_ScrollTouchBeganPos;
	protected Vector3	m_ScrollTouchNowPos;
	protected Vector3	m_TouchObjBeganPos;		//タッチしたオブジェクトの開始位置
	/// <summary>
	/// World position from the previous Moved or Stationary frame, used for the per-frame distance
	/// tests in CheckTouch.
	/// </summary>
	protected Vector3	m_ScrollTouchOldNowPos;
	protected Vector3	m_ScrollTouchDiffPos;
	protected float		m_Reverb_X;				//リバーブ調整 X
	protected float		m_Reverb_Y;				//リバーブ調整 Y
	protected int		m_TouchMoveCount;		//起動開始からの動いていると思しき値
	protected int		m_TouchStayCount;		//起動開始からの動いていないと思しき値
	protected float		m_Limit;				//スクロール限界値(移動幅)
	protected bool		m_ScrollFlag;			//スクロール可能かのフラグ
	private bool m_ShowBg;
	private bool m_DialogEnable;

	/// <summary>
	/// True while a UIObject is being dragged; it sends Moved and Ended frames into the
	/// item-passing branches instead of the scroll and button branches.
	/// </summary>
	protected bool		m_MoveUIFlag = false;
	protected Vector3	m_MoveUIBeganPos;
	protected Vector3	m_MoveUITouchNowPos;
	/// <summary>
	/// While true, CheckTouch returns at once, so user input cannot fight an iTween scroll;
	/// OnCompleteAutoScroll clears it.
	/// </summary>
	protected bool		m_IsAutoScrolling = false;

	/// <summary>
	/// Inertia decay per UpdateReverb call: a speed of 10 becomes 9, then 8.1, and so on.
	/// </summary>
	protected float m_ReverbRate = 0.9f;	// リバーブ
	public GameObject m_LastTouchObj;	// 前にタッチしたゲームオブジェクト
	/// <summary>
	/// Bit flags: CheckTouch and UpdateReverb move on each axis whose bit is set, while
	/// StartAutoScroll handles only exactly WIDTH or exactly HEIGHT.
	/// </summary>
	public ScrollState m_ScrollState;	// スクロールできるゲームオブジェクトの状態
	public GameObject m_ScrollObj;		// スクロールさせたいゲームオブジェクト
	public FlickerParam m_Flick;		// フリック情報

	public bool m_TutorialFlag;         // インタースティシャルチュートリアル用
	public Material[] m_usedMaterial;

	private Vector3 m_TargetPos = Vector3.zero;
	/// <summary>
	/// Child object named "CloseButton" that is created in Start; OnEscape passes its ButtonManager
	/// to ButtonReleased, so the back key reaches the same handler as a tapped button.
	/// </summary>
	private GameObject dummyBackKeyButton;

	/// <summary>
	/// Seconds the current UIObject has been held; it resets to 0 on every press.
	/// </summary>
	protected float m_LongTouchUIObjectTimer;
	/// <summary>
	/// Timer value when an item was last passed; the next pass waits until the timer is more than
	/// 0.1 s past it.
	/// </summary>
	protected float m_LastAddUIObjectTime;

	/// <summary>
	/// Serializable so its page and flick settings can be set on the component in the inspector.
	/// </summary>
	[Serializable]
	public class FlickerParam
	{
		public bool m_IsFlickEnable;                        // フリックが有効かどうか
		public float m_EnableFlickCount = 10f;				// フリックが有効になるカウント数(この数値より小さいとフリック発生)
		public float m_EnableFlickTravel = 100f;			// 有効フリックの最低移動距離
		public float m_ExcursionTime = 1f;					// 移動にかかる時間

		public int m_MaxPageNum;							// アイコンページの総個数
		public float m_PageSize;							// フリックで移動する距離
		public int m_PageIndex;								// アイコンページインデックス
		public float m_TargetPos;							// フリックの移動先
		public float m_StoreTime;							// フリックの溜め時間
	}

	/// <summary>
	/// Passed to DialogManager.StartOpenDialog when an open starts.
	/// </summary>
	public abstract bool IsMoneyEnable ();

	public static void ResetStaticValues ()
	{
		Singleton<DialogManager>.I.ResetStaticValues();
	}

	protected virtual void Awake ()
	{
		sInstance = this;
	}

	protected virtual void Start ()
	{
		// The dummy button's callback target is this dialog's game object, and it is parented
		// under the dialog so it is destroyed with it.
		dummyBackKeyButton = new GameObject("CloseButton");
		ButtonManager buttonMgr = dummyBackKeyButton.AddComponent<ButtonManager>();
		buttonMgr.CallBackClass = gameObject;
		dummyBackKeyButton.transform.parent = gameObject.transform;
	}

	protected virtual void Update()
	{
		// Dialogs that are not on top stay frozen in their current phase until they come back to
		// the front.
		if (!Singleton<DialogManager>.I.IsForefront(this)) {
			return;
		}
		switch (m_State) {
		case PanelState.START_OPEN:
			Singleton<DialogManager>.I.StartOpenDialog (IsMoneyEnable (), IsBackgroundEnable (), IsShowBack());
			UIController.CloseShutter (true);//下のボタンをタッチできなくする
			// IsTouchable is false by default, so global touch stays off from here until
			// FINISH_CLOSE turns it back on.
			if (!IsTouchable ()) {
				TouchController.m_TouchableFlag = false;
			}
			StartOpen ();
			ResetReverb ();
			SetState (PanelState.OPEN);
			break;
		case PanelState.OPEN:
			Open ();
			// With no Animation component, the OPEN phase ends after one frame; otherwise it waits
			// until the open clip stops playing.
			if (GetComponent<Animation>() == null || !GetComponent<Animation>().IsPlaying(m_NowPlayAnimName)) {
				SetState (PanelState.FINISH_OPEN);
			}
			break;
		case PanelState.FINISH_OPEN:
			// FINISH_OPEN runs once; after it, OPENED calls Opened every frame until a close is
			// requested.
			FinishOpen ();
			SetState (PanelState.OPENED);
			TutorialController.OnFinishOpenDialog(name);
			break;
		case PanelState.OPENED:
			Opened ();
			break;
		case PanelState.START_CLOSE:
			StartClose();
			Singleton<DialogManager>.I.StartCloseDialog();
			SetState (PanelState.CLOSE);
			break;
		case PanelState.CLOSE:
			Close ();
			// Uses the overridable IsCloseAnimationPlaying, so a subclass can keep the dialog in
			// CLOSE for longer than the clip.
			if (GetComponent<Animation>() == null || !IsCloseAnimationPlaying) {
				SetState (PanelState.FINISH_CLOSE);
			}
			break;
		case PanelState.FINISH_CLOSE:
			// Touch is restored only when no speech is running and no extended shop purchase is
			// under way.
			if (!SpeechManager.m_SpeechingFlag && !ShopDialog.m_BuyExtendShop) {
				TouchController.m_TouchableFlag = true;
			}
			// The state stays FINISH_CLOSE; clearing the action after calling it keeps it from
			// running a second time if this case is reached again.
			FinishClose ();
			Singleton<DialogManager>.I.FinishCloseDialog();
			_UnloadTexture();
			if (m_AfterCloseAction != null) {
				m_AfterCloseAction();
				m_AfterCloseAction = null;
			}
			break;
		}
	}

	public void SetState (PanelState state)
	{
		m_State = state;
	}

	public PanelState GetState ()
	{
		return m_State;
	}

	public void PlayOpenAnimation (string animationName, DialogBase panel)
	{
		// Textures are retained before any animation starts; they are released in FINISH_CLOSE or
		// in OnDestroy.
		_LoadTexture();

		// A null animation name, and the two named shop-order dialogs, open through ReplaceOpen
		// with no clip; all others play the clip and go through DialogManager.Open.
		if (animationName != null) {
			//ポップアップ開くアニメーション系なら
			if (panel.name == "DialogShopOrder" || panel.name == "DialogShopOrderIsland2")
			{
				ReplaceOpenWithNoneAnime(panel);
			}
			else
			{
				Open(animationName, panel);
			}
		}
		else
		{
			ReplaceOpenWithNoneAnime(panel);
		}
	}

	private void ReplaceOpenWithNoneAnime(DialogBase panel)
	{
		Singleton<DialogManager>.I.ReplaceOpen(panel);
		SetState (PanelState.START_OPEN);
	}

	private void Open(string animationName, DialogBase panel)
	{
		m_NowPlayAnimName = animationName;

		if (!DontPlayOpenAnimation) {
			GetComponent<Animation>().Play(m_NowPlayAnimName);
		}
		Singleton<DialogManager>.I.Open(panel);
		SetState (PanelState.START_OPEN);
	}

	public void PlayCloseAnimation (string animationName, Action afterAct = null)
	{
		// Only a non-null action replaces the stored one; with a null animation name the close
		// still begins but plays no clip.
		if (afterAct != null) {
			m_AfterCloseAction = afterAct;
		}
		if (animationName != null) {
			m_NowPlayAnimName = animationName;
			if (!DontPlayCloseAnimation) {
				GetComponent<Animation>().Play(m_NowPlayAnimName);
			}
		}
		SetState (PanelState.START_CLOSE);
	}

	public void CloseNonAnimation (Action afterAct = null)
	{
		if (afterAct != null) {
			m_AfterCloseAction = afterAct;
		}
		SetState (PanelState.START_CLOSE);
		// Unlike PlayCloseAnimation, this also calls BackGroundAnimation.sInstance.SetBg(false,
		// true) right away.
		BackGroundAnimation.sInstance.SetBg (false, true);
	}

	public bool IsShowing()
	{
		// Checks the static sInstance, so the answer is about the last awoken dialog rather than
		// about this object.
		return Singleton<DialogManager>.I.IsForefront (sInstance);
	}

	public virtual bool IsBackgroundEnable ()
	{
		return true;
	}

	public virtual bool IsShowBack ()
	{
		return true;
	}

	public virtual bool IsTouchable()
	{
		return false;
	}

	public virtual bool IsPanelStackEnable {
		get { return true; }
	}

	protected virtual bool DontPlayOpenAnimation {
		get { return false; }
	}

	protected virtual bool DontPlayCloseAnimation {
		get { return false; }
	}

	/// <summary>
	/// Polled in the CLOSE phase; it assumes an Animation component, which Update checks for before
	/// reading this.
	/// </summary>
	protected virtual bool IsCloseAnimationPlaying {
		get { return GetComponent<Animation>().IsPlaying(m_NowPlayAnimName); }
	}

	/// <summary>
	/// Phase hooks called by Update: StartOpen, FinishOpen, StartClose and FinishClose once each,
	/// and Open, Opened and Close every frame while in their phase.
	/// </summary>
	protected virtual void StartOpen()	{}	
	protected virtual void Open()	{}
	protected virtual void FinishOpen()	{}
	protected virtual void Opened()	{}
	protected virtual void StartClose()	{}
	protected virtual void Close()	{}
	protected virtual void FinishClose()	{}
	public virtual void ButtonReleased (ButtonManager iButton)	{}

	protected virtual void CheckTouch()
	{
		// Escape handling at the end is skipped too while an auto scroll runs.
		if (m_IsAutoScrolling) return;

		Ray ray = m_UICamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		// Nothing below runs when the ray hits no collider, so a release over empty space gets no
		// Ended handling.
		if (Physics.Raycast(ray, out hit)) {	// ブーリアンで当たり判定
			// Canceled is the default, so a frame that matches no branch below passes through
			// every phase handler unchanged.
			TouchPhase inputType = TouchPhase.Canceled;
			Vector3 inputPosition = Vector3.zero;

			// A touch takes priority over the mouse; for a mouse press or release, inputPosition
			// stays zero.
			if(Input.touchCount>0){
				inputType = Input.GetTouch(0).phase;
				inputPosition = Input.GetTouch(0).position;
			}
			else if (Input.GetMouseButtonDown(0)) {
				inputType = TouchPhase.Began;		// クリック開始
				m_PrevInputPosition = Input.mousePosition;
			} else if (m_PrevInputPosition == Input.mousePosition && Input.GetMouseButton(0)) {
				inputType = TouchPhase.Stationary;	// クリックずっと押している
				inputPosition = Input.mousePosition;
			} else if (m_PrevInputPosition != Input.mousePosition && Input.GetMouseButton(0)) {
				inputType = TouchPhase.Moved;		// クリックし続けたまま移動中
				inputPosition = Input.mousePosition;
			} else if (Input.GetMouseButtonUp(0)) {
				inputType = TouchPhase.Ended;		// クリック終了
			}


			if (inputType == TouchPhase.Began) {		// クリック開始

				ButtonManager button = hit.transform.GetComponent<ButtonManager>();
				m_LastTouchObj = hit.transform.gameObject;

				// タッチ中のタッチポジションがズレないように、現在のタッチポジションを保持しておく
				if(Input.touchCount>0)
				{
					m_PrevInputPosition = inputPosition;
				}

				m_ScrollTouchBeganPos = m_UICamera.ScreenToWorldPoint(m_PrevInputPosition);
				if (m_ScrollState != ScrollState.NONE && m_ScrollObj != null) {
					m_TouchObjBeganPos = m_ScrollObj.transform.localPosition;
				}
				// Button and ScrollerButton play the press animation; NonAnimButton and
				// TransparentButton fire the same callback with no animation.
				switch (hit.transform.tag) {
				case "Button":
				case "ScrollerButton":
					if (button != null) {
						ButtonCheck(button, "Began");
					}
					break;
				case "NonAnimButton":
				case "TransparentButton":
					if (button != null) {
						ButtonCheck(button, "Began", true);
					}
					break;
				case "UIObject":
					// tutorial中はUIObject立ち上げない
					if(!TutorialController.PlayingOrderTutorial())
					{
						m_MoveUIFlag = true;
						m_MoveUIBeganPos = m_LastTouchObj.transform.localPosition;
						m_LastTouchObj.GetComponent<Animation>().Play("SelectObjectAnimation");
						
						OrderUserItem ouitem = m_LastTouchObj.transform.GetComponent<OrderUserItem>();
						if(ouitem != null) 
						{
							ouitem.SetVisiblity(true);
						}

						OrderUserItemIsland2 ouitem2 = m_LastTouchObj.transform.GetComponent<OrderUserItemIsland2>();
						if(ouitem2 != null) 
						{
							ouitem2.SetVisiblity(true);
						}
					}
					break;
				}
				// Per-press reset: move counts, inertia and the scroll flag all start over so the
				// last gesture cannot leak into this one.
				m_TouchMoveCount = 0;
				m_TouchStayCount = 0;
				m_Reverb_X = 0f;
				m_Reverb_Y = 0f;
				m_ScrollFlag = false;

				// UIObjectをタッチしたときの時間を記録
				m_LongTouchUIObjectTimer = 0f;
				// With the start value 0.1, the first item passes once the hold passes 0.2 s, and
				// each later one comes 0.1 s after the last: passes at 0.21 s and then past 0.31
				// s.
				m_LastAddUIObjectTime =  0.1f;

				// ResetFlick sets the flick time to float.MaxValue, which stops UpdateReverb's
				// page slide while the finger is down.
				ResetFlick();

				OnTouchBegin(m_PrevInputPosition, hit);
			} else if (inputType == TouchPhase.Moved || inputType == TouchPhase.Stationary) {	// クリックし続けてます

				if (m_MoveUIFlag) {

					// 最後にタッチしたオブジェクトが無くなってたらもう終わり
					if(m_LastTouchObj.tag != "UIObject")
					{
						m_MoveUIFlag = false;
					}
					else
					{
						// New position = position at the press + world drag offset, raised 30 on y
						// so the item sits above the finger.
						m_MoveUITouchNowPos = m_UICamera.ScreenToWorldPoint(inputPosition);
						Vector3 diff = m_MoveUITouchNowPos - m_ScrollTouchBeganPos;
						float x = diff.x + m_MoveUIBeganPos.x;
						float y = diff.y + m_MoveUIBeganPos.y + 30f;
						if (m_LastTouchObj != null) {
							// UIObjectをタッチしたときの時間を記録
							m_LongTouchUIObjectTimer += Time.deltaTime;

							m_LastTouchObj.transform.localPosition = new Vector3(x, y, m_MoveUIBeganPos.z);
							
							// UIObjectを長押ししていたら、UIObjectを渡す 移動幅100以下＆0.2秒以上
							if(Vector3.Distance(m_MoveUITouchNowPos, m_ScrollTouchBeganPos) < 100f
							   && m_LongTouchUIObjectTimer > m_LastAddUIObjectTime + 0.1f)
							{
								OrderUserItem ouitem = m_LastTouchObj.GetComponent<OrderUserItem>();
								if (ouitem != null) {
									ouitem.AddItemSingle();
								}

								OrderUserItemIsland2 ouitem2 = m_LastTouchObj.GetComponent<OrderUserItemIsland2>();
								if (ouitem2 != null) {
									ouitem2.AddItemSingle();
								}
								
								// 前に渡した時間を記録
								m_LastAddUIObjectTime = m_LongTouchUIObjectTimer;
							}
						}
					}
					OnTouchMove(inputPosition, hit);
				} else {
					ButtonManager b = hit.transform.GetComponent<ButtonManager>();
					m_ScrollTouchNowPos = m_UICamera.ScreenToWorldPoint(inputPosition);
					Vector3 diff = m_ScrollTouchNowPos - m_ScrollTouchBeganPos;
					// When the drag slides onto a different scroller button, the previous one
					// plays its Release animation and becomes the last touched object.
					if (hit.transform.tag == "Scroller" || hit.transform.tag == "ScrollerButton") {
						if (b != null) {
							if (m_LastTouchObj != hit.transform.gameObject) {
								if (m_LastTouchObj != null) {
									ButtonManager lb = m_LastTouchObj.GetComponent<ButtonManager>();
									if(lb != null){
										lb.StartAnimation("Release");
									}
								}
								m_LastTouchObj = hit.transform.gameObject;
							}
							b.OnTouchMoveCallBack();
						}
						// m_ScrollState == (m_ScrollState | WIDTH) holds exactly when the WIDTH
						// bit is set; only the x coordinate follows the finger.
						if ((m_ScrollState == (m_ScrollState | ScrollState.WIDTH)) && m_ScrollObj != null) {
							float x = diff.x + m_TouchObjBeganPos.x;
							m_ScrollObj.transform.localPosition = new Vector3(x, m_ScrollObj.transform.localPosition.y, m_ScrollObj.transform.localPosition.z);
							if (m_Flick.m_IsFlickEnable) {
								// Rounds the drag to the nearest page. With a page size of 200, x
								// = -450 leaves a remainder of 50, so index 2; x = -550 leaves 150
								// (more than 100), so index 3. The index is then clamped to the
								// range 0 to MaxPageNum-1.
								if (x < 0f) {
									float remainder = Mathf.Abs(x) % Mathf.Abs(m_Flick.m_PageSize);
									if (remainder > Mathf.Abs(m_Flick.m_PageSize) / 2f) {
										m_Flick.m_PageIndex = Mathf.FloorToInt(Mathf.Abs(x) / Mathf.Abs(m_Flick.m_PageSize));
										m_Flick.m_PageIndex += 1;
									} else {
										m_Flick.m_PageIndex = Mathf.FloorToInt(Mathf.Abs(x) / Mathf.Abs(m_Flick.m_PageSize));
									}
									//範囲修正
									if (m_Flick.m_PageIndex < 0) {
										m_Flick.m_PageIndex = 0;
									}
									if (m_Flick.m_MaxPageNum <= m_Flick.m_PageIndex) {
										m_Flick.m_PageIndex = m_Flick.m_MaxPageNum - 1;
									}
								} else {
									m_Flick.m_PageIndex = 0;
								}
							}
						}
						if ((m_ScrollState == (m_ScrollState | ScrollState.HEIGHT)) && m_ScrollObj != null) {
							// The local named x holds the new y coordinate here.
							float x = diff.y + m_TouchObjBeganPos.y;
							m_ScrollObj.transform.localPosition = new Vector3(m_ScrollObj.transform.localPosition.x, x, m_ScrollObj.transform.localPosition.z);
						}
					} else {
						// When the finger leaves the last touched button for a non-scroller
						// object, that button is forgotten and, if FocusOutIsReleaseFlag is set,
						// gets a Moved release.
						if (m_LastTouchObj != hit.transform.gameObject && m_LastTouchObj != null) {
							ButtonManager lastButton = m_LastTouchObj.GetComponent<ButtonManager>();
							if(lastButton != null){
								m_LastTouchObj = null;

								if(lastButton.FocusOutIsReleaseFlag)
								{
									ButtonCheck(lastButton, "Moved", lastButton.gameObject.tag == "NonAnimButton");
								}
							}
						}
					}
					// Each frame adds 1; a frame that moves less than 0.3 adds 1000 more and
					// counts as a stay. Example: after 3 moving frames the count is 3; one still
					// frame makes it 1004 with stay 1; the next frame moving more than 1 sets it
					// back to 1. A fresh move after a pause therefore starts a new short count.
					m_TouchMoveCount ++;		// ボタン上を移動している時間を記録
					if (Vector2.Distance(m_ScrollTouchOldNowPos, m_ScrollTouchNowPos) < 0.3f) {
						m_TouchMoveCount += 1000;
						m_TouchStayCount ++;
					}
					
					if (1f < Vector2.Distance(m_ScrollTouchOldNowPos, m_ScrollTouchNowPos) && 1000 < m_TouchMoveCount) {
						m_TouchMoveCount = m_TouchStayCount;
					}
					// Once the finger has travelled 100 world units from the start, the press
					// counts as a scroll until the next press.
					if (100f < Vector2.Distance(m_ScrollTouchBeganPos, m_ScrollTouchNowPos)) {
						m_ScrollFlag = true;
					}
					m_ScrollTouchDiffPos = m_ScrollTouchOldNowPos - m_ScrollTouchNowPos;
					m_ScrollTouchOldNowPos = m_ScrollTouchNowPos;
					OnTouchMove(inputPosition, hit);
				}
			} else if (inputType == TouchPhase.Ended) {		// クリック終了
				// Releasing a dragged item passes one more, then returns it to its place with the
				// release animation.
				if (m_MoveUIFlag) {	
					if (m_LastTouchObj != null) {
						// UIObjectを渡す
						OrderUserItem ouitem = m_LastTouchObj.GetComponent<OrderUserItem>();
						if (ouitem != null) {
							ouitem.AddItemSingle();
							ouitem.ResetPosition();
							m_LastTouchObj.GetComponent<Animation>().Play("ReleaseObjectAnimation");
						}
						
						OrderUserItemIsland2 ouitem2 = m_LastTouchObj.GetComponent<OrderUserItemIsland2>();
						if (ouitem2 != null) {
							ouitem2.AddItemSingle();
							ouitem2.ResetPosition();
							m_LastTouchObj.GetComponent<Animation>().Play("ReleaseObjectAnimation");
						}

					}
					m_MoveUIFlag = false;
				} else {
					ButtonManager button = hit.transform.GetComponent<ButtonManager>();
					// The scrolled branch leaves out ScrollerButton and TransparentButton, so
					// dragging across a scroller does not trigger them.
					if (!m_ScrollFlag) {
						switch (hit.transform.tag) {
						case "Button":
							if (button != null && m_LastTouchObj != null && m_LastTouchObj == hit.transform.gameObject) {
								m_LastTouchObj = null;
								ButtonCheck(button, "Ended", false);
							}
							break;
						case "NonAnimButton":
							if (button != null && m_LastTouchObj != null && m_LastTouchObj == hit.transform.gameObject) {
								m_LastTouchObj = null;
								ButtonCheck(button, "Ended", true);
							}
							break;
						case "ScrollerButton":
							if (button != null) {
								m_LastTouchObj = null;
								ButtonCheck(button, "Ended", false);
							}
							break;
						case "TransparentButton":
							if (button != null) {
								button.OnTouchEndCallBack();
							}
							break;
						case "UIObject":
							if (m_LastTouchObj != null) {
								// UIObjectを持っていないなら戻る
								OrderUserItem ouitem = m_LastTouchObj.GetComponent<OrderUserItem>();
								if (ouitem != null) {
									ouitem.ResetPosition();
								}
								
								OrderUserItemIsland2 ouitem2 = m_LastTouchObj.GetComponent<OrderUserItemIsland2>();
								if (ouitem2 != null) {
									ouitem2.ResetPosition();
								}
							}
							break;
						}
					} else {
						switch (hit.transform.tag) {
						case "Button":
							if (button != null && m_LastTouchObj != null && m_LastTouchObj == hit.transform.gameObject) {
								m_LastTouchObj = null;
								ButtonCheck(button, "Ended", false);
							}
							break;
						case "NonAnimButton":
							if (button != null && m_LastTouchObj != null && m_LastTouchObj == hit.transform.gameObject) {
								m_LastTouchObj = null;
								ButtonCheck(button, "Ended", true);
							}
							break;
						case "UIObject":
							if (m_LastTouchObj != null) {
								// UIObjectを持っていないなら戻る
								OrderUserItem ouitem = m_LastTouchObj.GetComponent<OrderUserItem>();
								if (ouitem != null) {
									ouitem.ResetPosition();
								}

								OrderUserItemIsland2 ouitem2 = m_LastTouchObj.GetComponent<OrderUserItemIsland2>();
								if (ouitem2 != null) {
									ouitem2.ResetPosition();
								}
							}
							break;
						}
					}
					if (m_LastTouchObj != null) {
						if (m_LastTouchObj.tag != "Chara") {
							// Touched objects are set back to scale 1 on release, except those
							// tagged "Chara".
							m_LastTouchObj.transform.localScale = Vector3.one;
						}
						m_LastTouchObj = null;
					}
					if (0 != m_TouchMoveCount) {
						if (m_Flick.m_IsFlickEnable) {
							// A quick swipe (count under m_EnableFlickCount) moves one page when
							// the offset from the current page passes m_EnableFlickTravel. With
							// page size -200, index 1 and scroll x -320: -320 + 200 = -120, which
							// is past 100, so index 2 and target -400. Slower drags just snap to
							// the index chosen while dragging.
							if (m_TouchMoveCount < m_Flick.m_EnableFlickCount) {
								float x = m_ScrollObj.transform.localPosition.x - m_Flick.m_PageIndex * m_Flick.m_PageSize;
								if (x < 0 && Mathf.Abs(x) > m_Flick.m_EnableFlickTravel) {
									m_Flick.m_PageIndex += 1;
								} else if (x > 0 && Mathf.Abs(x) > m_Flick.m_EnableFlickTravel) {
									m_Flick.m_PageIndex--;
								}
								//範囲修正
								if (m_Flick.m_PageIndex < 0) {
									m_Flick.m_PageIndex = 0;
								}
								if (m_Flick.m_MaxPageNum <= m_Flick.m_PageIndex) {
									m_Flick.m_PageIndex = m_Flick.m_MaxPageNum - 1;
								}
							}
							m_Flick.m_TargetPos = m_Flick.m_PageIndex * m_Flick.m_PageSize;
							m_Flick.m_StoreTime = 0f;
						} else {
							// Inertia speed = total drag / frame count: 300 units over 6 frames
							// gives 50 per call. A count raised by a pause shrinks it to almost
							// nothing.
							m_Reverb_X = (m_ScrollTouchNowPos.x - m_ScrollTouchBeganPos.x) / m_TouchMoveCount;
							m_Reverb_Y = (m_ScrollTouchNowPos.y - m_ScrollTouchBeganPos.y) / m_TouchMoveCount;
						}
					}
				}
				OnTouchEnd(inputPosition, hit);
			}
		}
		// The back key is checked on every call, hit or not.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			OnEscape();
		}
	}

	protected virtual void OnTouchBegin (Vector3 pos, RaycastHit obj) {}
	protected virtual void OnTouchMove (Vector3 pos, RaycastHit obj) {}
	protected virtual void OnTouchEnd (Vector3 pos, RaycastHit obj) {}

	/// <summary>
	/// Each phase calls its callback only when the matching method is set; with nonAnim true, the
	/// Press and Release animations are skipped.
	/// </summary>
	public void ButtonCheck(ButtonManager button, string touchType, bool nonAnim = false)
	{
		if (button != null) {
			switch (touchType) {
			case "Began":
				if (button.MethodToInvoke != null) {
					button.OnTouchBeganCallBack();
				}
				if (!nonAnim) {
					button.StartAnimation("Press");
				}
				break;
			case "Moved":
				if (button.MethodToMoved != null) {
					button.OnTouchMoveCallBack();
				}
				if (!nonAnim) {
					button.StartAnimation("Release");
				}
				break;
			case "Ended":
				if (button.MethodToEnded != null) {
					button.OnTouchEndCallBack();
				}
				if (!nonAnim) {
					button.StartAnimation("Release");
				}
				break;
			}
		}
	}

	protected void UpdateReverb()
	{
		// フリック有効なら慣性を無視して座標を移動する
		if (m_Flick.m_IsFlickEnable) {
			// Each call lerps from the current position by StoreTime/ExcursionTime, so the slide
			// eases out and lands on the target once the ratio reaches 1; the MaxValue from
			// ResetFlick keeps it idle.
			if (m_Flick.m_StoreTime < m_Flick.m_ExcursionTime) {
				m_Flick.m_StoreTime += Time.deltaTime;
				Vector3 now = m_ScrollObj.transform.localPosition;
				Vector3 start = now;
				Vector3 end = new Vector3(m_Flick.m_TargetPos, now.y, now.z);
				m_ScrollObj.transform.localPosition = Vector3.Lerp(start, end, m_Flick.m_StoreTime/m_Flick.m_ExcursionTime);
			}
		} else {	// スクロールさせる

			float x = 0f;
			float y = 0f;
			// Adds the current speed on each enabled axis and then decays it by m_ReverbRate, so
			// callers must call this every frame to get a smooth glide.
			if (m_ScrollState == (m_ScrollState | ScrollState.WIDTH) && m_ScrollObj != null) {
				Vector3 tmpPosition = m_ScrollObj.transform.localPosition;
				x = tmpPosition.x + m_Reverb_X;
				m_ScrollObj.transform.localPosition = new Vector3(x, m_ScrollObj.transform.localPosition.y, m_ScrollObj.transform.localPosition.z);
				m_Reverb_X *= m_ReverbRate;
			}
			if (m_ScrollState == (m_ScrollState | ScrollState.HEIGHT) && m_ScrollObj != null) {
				Vector3 tmpPosition = m_ScrollObj.transform.localPosition;
				y = tmpPosition.y + m_Reverb_Y;
				m_ScrollObj.transform.localPosition = new Vector3(m_ScrollObj.transform.localPosition.x, y, m_ScrollObj.transform.localPosition.z);
				m_Reverb_Y *= m_ReverbRate;
			}
		}
	}

	protected void ResetFlick()
	{
		m_Flick.m_TargetPos = 0f;
		m_Flick.m_StoreTime = float.MaxValue;
	}

	protected void ResetReverb()
	{
		m_Reverb_X = 0f;
		m_Reverb_Y = 0f;
	}

	/// <summary>
	/// Returns a 1-based page number, or 0 when flick is off.
	/// </summary>
	protected int GetPageIndex()
	{
		if (m_Flick.m_IsFlickEnable) {
			return m_Flick.m_PageIndex+1;
		}
		return 0;
	}

	protected void PrevPage()
	{
		if (m_Flick.m_IsFlickEnable) {
			m_Flick.m_PageIndex--;
			// Goes through SetPageIndex for clamping and to restart the slide.
			SetPageIndex(m_Flick.m_PageIndex);
		}
	}

	protected void NextPage()
	{
		if (m_Flick.m_IsFlickEnable) {
			m_Flick.m_PageIndex++;
			SetPageIndex(m_Flick.m_PageIndex);
		}
	}

	protected void SetPageIndex(int index)
	{
		if (m_Flick.m_IsFlickEnable) {
			m_Flick.m_PageIndex = index;
			// ページ数を超えないように
			if (m_Flick.m_PageIndex < 0) {
				m_Flick.m_PageIndex = 0;
			}
			if (m_Flick.m_MaxPageNum <= m_Flick.m_PageIndex) {
				m_Flick.m_PageIndex = m_Flick.m_MaxPageNum - 1;
			}
			// Setting StoreTime to 0 starts the UpdateReverb slide toward the new page.
			m_Flick.m_TargetPos = m_Flick.m_PageIndex * m_Flick.m_PageSize;
			m_Flick.m_StoreTime = 0f;
		}
	}

	protected void SetLimit(float limit)
	{
		m_Limit = limit;
	}

	/// <summary>
	/// One shared m_Limit bounds both axes: x is kept between m_Limit and 0.1, and y between -0.1
	/// and m_Limit.
	/// </summary>
	protected void OverLimitCheck()
	{
		if (m_ScrollObj != null) {
			Vector3 startPos = m_ScrollObj.transform.localPosition;
			Vector3 endPos = Vector3.zero;
			float x = 0f;
			float y = 0f;
			if ((m_ScrollState & ScrollState.WIDTH) != 0) {
				x = m_Limit;
				if (m_ScrollObj.transform.localPosition.x > 0.1f) {
					endPos = new Vector3(0f, startPos.y, startPos.z);
					// Inside each branch the ternary test is false, so every call pulls 30% of the
					// way back: x = 50 becomes 35, then 24.5.
					m_ScrollObj.transform.localPosition = Vector3.Lerp(startPos, endPos, startPos.x < 0.1f ? 1f : 0.3f);
				} else if (m_ScrollObj.transform.localPosition.x < x) {
					endPos = new Vector3(x, startPos.y, startPos.z);
					m_ScrollObj.transform.localPosition = Vector3.Lerp(startPos, endPos, startPos.x > x ? 1f : 0.3f);
				}
			}
			if ((m_ScrollState & ScrollState.HEIGHT) != 0) {
				y = m_Limit;
				if (m_ScrollObj.transform.localPosition.y < -0.1f) {
					endPos = new Vector3(startPos.x, 0f, startPos.z);
					m_ScrollObj.transform.localPosition = Vector3.Lerp(startPos, endPos, startPos.y > -0.1 ? 1f : 0.3f);
				} else if (m_ScrollObj.transform.localPosition.y > y) {
					endPos = new Vector3(startPos.x, y, startPos.z);
					m_ScrollObj.transform.localPosition = Vector3.Lerp(startPos, endPos, startPos.y < y ? 1f : 0.3f);
				}
			}
		}
	}

	protected void Clipping (exClipping clipObj, Transform clipping)
	{
		// Walks all descendants depth-first and adds every exPlane whose name does not begin with
		// "Tutorial".
		foreach (Transform child in clipping) {
			exPlane plane = child.GetComponent<exPlane>();
			if (plane != null && plane.name.IndexOf("Tutorial") != 0) {
				clipObj.AddPlane(plane);
			}
			Clipping(clipObj, child);
		}
	}

	public void StartAutoScroll(Vector3 targetPos, float offset, Action callback)
	{
		// Only exactly HEIGHT or exactly WIDTH scrolls; a combined state leaves m_IsAutoScrolling
		// false and does nothing.
		if (m_ScrollObj == null || m_ScrollState == ScrollState.NONE) return;

		m_IsAutoScrolling = m_ScrollState == ScrollState.HEIGHT || m_ScrollState == ScrollState.WIDTH;

		//自動スクロール
		if (m_ScrollState == ScrollState.HEIGHT) {
			// Stops any running tween first, then moves by a relative offset: target y 500, camera
			// y 0 and offset 100 give a move of -400, so the target ends up 100 from the camera.
			// iTween finds the completion method by its string name, so OnCompleteAutoScroll must
			// stay public and keep that name.
			iTween.Stop(m_ScrollObj);
			iTween.MoveBy(m_ScrollObj, iTween.Hash(
				"y", -(targetPos.y - m_UICamera.transform.position.y - offset),
				"time", 1f,
				"easetype", "easeOutCubic",
				"oncomplete", "OnCompleteAutoScroll",
				"oncompletetarget", gameObject,
				"oncompleteparams", callback)
				);
		}
		else if (m_ScrollState == ScrollState.WIDTH) {
			iTween.Stop(m_ScrollObj);
			iTween.MoveBy(m_ScrollObj, iTween.Hash(
				"x", -(targetPos.x - m_UICamera.transform.position.x - offset),
				"time", 1f,
				"easetype", "easeOutCubic",
				"oncomplete", "OnCompleteAutoScroll",
				"oncompletetarget", gameObject,
				"oncompleteparams", callback)
				);
		}
	}
	
	public void OnCompleteAutoScroll(Action callback)
	{
		// Input is unblocked before the callback runs, so the callback can start another scroll.
		m_IsAutoScrolling = false;
		if (callback != null) {
			callback();
		}
	}

	protected void _LoadTexture()
	{
		// Every retain here is paired with a release in _UnloadTexture; the flag lets OnDestroy
		// release only what is still held.
		foreach (Material m in m_usedMaterial) {
			TextureManager.Retain(m);
		}
		m_loadedTextures = true;
	}

	protected bool m_loadedTextures = false;

	protected virtual void OnDestroy()
	{
		if (m_loadedTextures) {
			_UnloadTexture();
		}
	}

	protected void _UnloadTexture()
	{
		// Clearing the flag first stops OnDestroy from releasing the same materials again after
		// FINISH_CLOSE.
		m_loadedTextures = false;
		foreach (Material m in m_usedMaterial) {
			TextureManager.Release(m);
		}
	}

	public virtual void OnEscape()
	{
		if (dummyBackKeyButton != null) {
			// The back key is handled as a press of the hidden "CloseButton" child.
			ButtonReleased(dummyBackKeyButton.GetComponent<ButtonManager>());
		}
	}

	public virtual bool UpdateOrderLine() {
		return true;
	}
}
