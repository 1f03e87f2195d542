/*
 * Drives a ship prop that rests at an anchorage, plays an enter-port or start-voyage clip, and
 * bobs continuously through an iTween loop. SetEnableShip, StartEnterPort and StartVoyage set
 * m_CurrentState and start clips. Each frame, Update polls the Animation component and falls back
 * to ANCHORAGE, snapping the position, once neither clip is playing. Completion callbacks are
 * stored for each run and fired once through the public OnReach and OnFinish methods. OnPushShip
 * handles a tap, then notifies every listener in a static keyed registry that Awake creates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShipController : Singleton<ShipController>
{
	public delegate void OnPushShipCallback();

	private enum ShipState
	{
		HIDE,
		ANCHORAGE,
		ENTER_PORT,
		START_VOYAGE,
	}

	/// <summary>
	/// Awake replaces this registry, so listeners must register after Awake, and any registered
	/// earlier are dropped.
	/// </summary>
	private static Dictionary<string, OnPushShipCallback> sm_OnPushShips;

	[SerializeField]
	private GameObject m_ShipObject;
	[SerializeField]
	private SailorCatLoopAnimation m_SailorCat;
	[SerializeField]
	private Transform m_CameraAnchor;

	private Transform m_CachedTrans;
	private Transform m_ShipCachedTrans;
	private ShipState m_CurrentState;
	private System.Action m_OnFinishEnterPort;
	private System.Action m_OnReachRelayPointVoyage;
	private System.Action m_OnFinishVoyage;

	private readonly Vector3 HIDE_POSITION = new Vector3(-6.0f, -49.0f, -30.0f);
	private readonly Vector3 ANCHORAGE_POSITION = new Vector3(-45.0f, -24.0f, -30.0f);
	private readonly Vector3 ANCHORAGE_POS_ISLAND2 = new Vector3(-66.95f, 18.80f, -30.0f);

	/// <summary>
	/// Indexed by (int)ShipState, so entries must stay in enum order; only the ENTER_PORT and
	/// START_VOYAGE slots are looked up.
	/// </summary>
	private readonly string[] AnimationName = new string[]{
		string.Empty,
		string.Empty,
		"ShipEnterPort",
		"ShipStartVoyage",
	};

	/// <summary>
	/// Endpoints of the bob that _Bobbing lerps between; for example, value 0.5 gives (0, -0.375,
	/// 35).
	/// </summary>
	[SerializeField]
	// ワールドマップがオフセットずらされているので補正値
	private Vector3[] WaveMotion = new Vector3[]{
		new Vector3(0.0f, -0.25f, 35.0f),
		new Vector3(0.0f, -0.50f, 35.0f),
	};

	protected override void Initialize()
	{
	}

	void Awake()
	{
		transform.localPosition = HIDE_POSITION;
		m_CachedTrans = transform;
		m_ShipCachedTrans = m_ShipObject.transform;

		sm_OnPushShips = new Dictionary<string, OnPushShipCallback>();
		sm_OnPushShips.Clear();	
	}

	/// <summary>
	/// Parent's starting local position, captured in Start. The second-map offset is always added
	/// to this base, so it doesn't accumulate frame after frame.
	/// </summary>
	private Vector3 m_parentPos = Vector3.zero;

	void Start()
	{
		if (m_CachedTrans.parent != null) {
			m_parentPos = m_CachedTrans.parent.localPosition;
		}
		
		StartBobbing();
		SetEnableShip(FriendIslandController.In());
	}

	void Update()
	{
		// エフェクト再生終了待ち.
		switch (m_CurrentState)
		{
		case ShipState.ANCHORAGE:
		case ShipState.ENTER_PORT:
		case ShipState.START_VOYAGE:
			// Any non-hidden state is re-derived from whichever clip is playing, so the states set
			// by StartVoyage or StartEnterPort last only while their clip runs.
			if (GetComponent<Animation>().IsPlaying(AnimationName[(int)ShipState.ENTER_PORT]))
			{
				m_CurrentState = ShipState.ENTER_PORT;
			}
			else if (GetComponent<Animation>().IsPlaying(AnimationName[(int)ShipState.START_VOYAGE]))
			{
				m_CurrentState = ShipState.START_VOYAGE;
			}
			else
			{
				// With no clip playing, the ship is pinned to the anchorage every frame. On the
				// second map the parent sits at its start plus ANCHORAGE_POS_ISLAND2 -
				// ANCHORAGE_POSITION = (-21.95, 42.8, 0).
				m_CurrentState = ShipState.ANCHORAGE;
				m_CachedTrans.localPosition = ANCHORAGE_POSITION;
				if (PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP) {
					m_CachedTrans.parent.localPosition = m_parentPos + ANCHORAGE_POS_ISLAND2 - ANCHORAGE_POSITION;
				}
            }
			break;
		case ShipState.HIDE:
			break;
		}
	}

	public static void RegisterOnPushShip(string key, OnPushShipCallback callback)
	{
		// Throws if Awake hasn't created the registry yet or if the key is already registered.
		sm_OnPushShips.Add(key, callback);
	}

	public static void UnregisterOnPushShip(string key)
	{
		// Removing an unknown key does nothing.
		sm_OnPushShips.Remove(key);
	}

	public void SetEnableShip(bool isEnable)
	{
		if (isEnable)
		{
			m_CurrentState = ShipState.ANCHORAGE;
			m_CachedTrans.localPosition = ANCHORAGE_POSITION;
			if (PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP) {
				m_CachedTrans.parent.localPosition = m_parentPos + ANCHORAGE_POS_ISLAND2 - ANCHORAGE_POSITION;
			}
			m_SailorCat.StartWaitFront();
		}
		else
		{
			m_CurrentState = ShipState.HIDE;
			m_SailorCat.StartStayBack();
		}
	}

	public void StartVoyage(System.Action onReachRelayPoint, System.Action onFinish)
	{
		// Ignored unless anchored, so a second tap mid-voyage neither restarts the clip nor
		// overwrites pending callbacks.
		if (m_CurrentState == ShipState.ANCHORAGE)
		{
			FishingController.AbortFishing();
			m_CurrentState = ShipState.START_VOYAGE;
			m_OnReachRelayPointVoyage = onReachRelayPoint;
			m_OnFinishVoyage = onFinish;
			GetComponent<Animation>().Play(AnimationName[(int)ShipState.START_VOYAGE]);
			m_SailorCat.StartGladBackLoop();
		}
	}

	public void OnReachRelayPointVoyage()
	{
		// Each callback is cleared after firing, so it runs at most once per run.
		if (m_OnReachRelayPointVoyage != null)
		{
			m_OnReachRelayPointVoyage();
			m_OnReachRelayPointVoyage = null;
		}
	}

	public void OnFinishStartVoyage()
	{
		if (m_OnFinishVoyage != null)
		{
			m_OnFinishVoyage();
			m_OnFinishVoyage = null;
		}
		m_SailorCat.StartWaitFront();
	}

	public void StartEnterPort(System.Action onFinish)
	{
		// Only a hidden ship can enter port.
		if (m_CurrentState == ShipState.HIDE)
		{
			m_CurrentState = ShipState.ENTER_PORT;
			m_OnFinishEnterPort = onFinish;
			GetComponent<Animation>().Play(AnimationName[(int)ShipState.ENTER_PORT]);
			m_SailorCat.StartGladBack();
		}
	}

	public void OnFinishEnterPort()
	{
		if (m_OnFinishEnterPort != null)
		{
			m_OnFinishEnterPort();
			m_OnFinishEnterPort = null;
		}
		m_SailorCat.StartWaitFront();
	}

	public void OnPushShip()
	{
		if (m_CurrentState == ShipState.ANCHORAGE)
		{
			bool isInFriendIsland = FriendIslandController.In();
			Tutorial_InputIslandName inputTutorial = null;
    		// A newcomer outside a friend island with no island-name tutorial is marked registered
    		// and saved, so they fall through to the voyage branch below.
    		if (!isInFriendIsland && !FriendIslandController.HasRegisterFinished) {
				inputTutorial = TutorialController.GetTutorial<Tutorial_InputIslandName>();
				if (inputTutorial == null) {
					FriendIslandController.HasRegisterFinished = true;
					AutoSave.SaveWhenNextFrame(true);
				}
			}
				
			if (FriendIslandController.HasRegisterFinished || isInFriendIsland) {//新人でない or 帰宅済み（入力強制済み）の時は普通に帰宅
				if (isInFriendIsland) {
					Tutorial_InFriendIsland.OnTapShip();
					UIController.OpenDialog("DialogMoveFriendIsland");
				} else {
					MoveFriendIslandDialog.ClearRecommendIsland();
					EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.EnterPort);
					// Touch stays off until the relay-point callback turns it back on.
					TouchController.m_TouchableFlag = false;
					GameCamera.StartTrackingHighSpeed(m_CameraAnchor, new Vector2(0, 0), -1.0f);
					StartVoyage(
						() => {
							UIController.OpenDialog("DialogMoveFriendIsland");
							TouchController.m_TouchableFlag = true;
						},
						() => {
							GameCamera.StopTracking();
							if (PlayerController.sInstance.IsFirstMap()) {
								GameCamera.InstantMove(GameCamera.POSITION_SEASIDE, -1.0f);
							} else {
								GameCamera.InstantMove(GameCamera.POSITION_SEASIDE_ISLAND2, -1.0f);
							}
						}
					);
                }
			} else {
				// Reached only when the tutorial lookup returned an instance, because a null
				// result sets HasRegisterFinished.
				inputTutorial.ResumeInputIslandName();
			}
			// Copying the values lets a listener register or unregister during the loop without
			// breaking dictionary enumeration.
			List<OnPushShipCallback> onPushShips = new List<OnPushShipCallback>(sm_OnPushShips.Values);
			for (int i = 0; i < onPushShips.Count; i++)
			{
				onPushShips[i]();
			}
		}
	}

	private IEnumerator _BackToMyIsland()
	{
		yield return new WaitForSeconds(0.25f);
		FriendIslandController.BackToHome();
	}

	private void StartBobbing()
	{
		// Runs 0 to 1 and back every 1.5 s; onupdate calls _Bobbing by name, so that method must
		// keep its name.
		iTween.ValueTo(
			gameObject,
			iTween.Hash(
				"from", 0.0f,
				"to", 1.0f,
				"time", 1.5f,
				"easetype", "easeInQuad",
				"looptype", iTween.LoopType.pingPong,
				"onupdate", "_Bobbing" // 値が変わった時に呼ぶ関数
			)
		);
	}

	private void _Bobbing(float value)
	{
		m_ShipCachedTrans.localPosition = Vector3.Lerp(WaveMotion[0], WaveMotion[1], value);
	}
}
