/*
 * Drives one character through a current state object plus a stack of coroutine contexts that the
 * state and tap reactions push. ChangeState builds a CharacterState_<name> instance by reflection.
 * It installs that state at once, unless the top context carries DelayMovedState, in which case
 * the state waits in nextStateParam. _Routine, started by Restart, steps the top context's
 * enumerator, pops finished ones, applies a pending state when allowed and falls back to
 * DefaultWalk when the stack is empty. Stopped characters sit in static sets so
 * CheckInterruptInactiveCharacter can still poll their interrupts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Character : MonoBehaviour
{
	/// <summary>
	/// Bit flags stored per context. _PushRoutine ORs a new routine's traits with those of the
	/// context below it, except LowLayerTapReactionNotUsed, so the other flags stay in force for
	/// every nested routine.
	/// </summary>
	public enum ROUTINE_TRAITS
	{
		None = 0x0,
		/// <summary>
		/// Not inherited: when set, a pushed routine without its own reaction does not take over
		/// the tap reaction of the context below.
		/// </summary>
		LowLayerTapReactionNotUsed = 0x1,
		DelayMovedState = 0x2,
		NoCheckInterrupt = 0x4,
		HideParameter = 0x8,
		PreventChangeDirection = 0x10,
		PreventRunAway = 0x20,
		DisableEscape = 0x40,
		DisableAutoWalk = 0x80,
		DisableSuspend = 0x100
	}

	/// <summary>
	/// One stack entry: the enumerator _Routine advances, its tap reaction, its effective traits
	/// and an optional callback. onCompleted is not readonly so _Routine can null it before
	/// invoking it.
	/// </summary>
	private class CONTEXT
	{
		public readonly IEnumerator routine;

		public readonly TapReactionContext reaction;

		public Action onCompleted;

		public readonly ROUTINE_TRAITS traits;

		public CONTEXT(IEnumerator context_, ROUTINE_TRAITS traits_, TapReactionContext reaction_, Action onCompleted_)
		{
			routine = context_;
			onCompleted = onCompleted_;
			traits = traits_;
			reaction = reaction_;
		}
	}

	/// <summary>
	/// A state that ChangeState deferred because the top context has DelayMovedState; _SetNextState
	/// applies it later.
	/// </summary>
	private class STATE_PARAM
	{
		public CharacterStateBase state;

		public object param;

		public bool resumed;

		public STATE_PARAM(CharacterStateBase state_, object param_, bool resumed_)
		{
			state = state_;
			param = param_;
			resumed = resumed_;
		}
	}

	/// <summary>
	/// Two independent bits: bit 0 is left/right (1 = right) and bit 1 is front/back (2 = back).
	/// Left, Front and FrontLeft all equal 0, BackRight is 3 = Back | Right, and Normal equals
	/// Right.
	/// </summary>
	public enum DIRECTION
	{
		Left = 0x0,
		Right = 0x1,
		Front = 0x0,
		Back = 0x2,
		LeftRightMask = 0x1,
		FrontBackMask = 0x2,
		FrontLeft = 0x0,
		FrontRight = 0x1,
		BackLeft = 0x2,
		BackRight = 0x3,
		Normal = 0x1
	}

	public enum CatType
	{
		NORMAL = 0x0,
		TRAVELER = 0x1,
		MY_TRAVELER = 0x2,
		MAX = 0x3
	}

	[SerializeField]
	public CatParam Param = new CatParam();

	protected CatType m_type;

	public Color m_charaColor = Color.white;

	/// <summary>
	/// Read once by InitStart and cleared there; when resuming it instead keeps the resumed state's
	/// param, which IsResumeFacility inspects.
	/// </summary>
	private object startParam;

	[EnumProperty("CharacterState")]
	[SerializeField]
	private CharacterStateProperty StartState = (CharacterStateProperty)CharacterState.Hide;

	private CharacterState startState;

	public string m_NName = string.Empty;

	public Vector2Int oldPosition = default(Vector2Int);

	public bool Mute;

	public CharacterAnimeManager animeManager;

	public int m_NId;

	public CharacterAccessoryManager m_AccessoryManager;

	private MeshRenderer currentRender;

	private bool animeToolFlag;

	public GameObject CharaAppearanceEffect;

	private bool isRendered;

	private OtherParamBase m_subParam;

	public bool RandomMoveSpped = true;

	public static readonly Vector3 JumpVector = new Vector3(0f, 1.73205f, 0f);

	private System.Action m_changeLoadState;

	public ObjectAnimationManager objectAnimeManager;

	private bool startResumed;

	public bool IsCheckInterruptInInactive;

	private CharacterStateBase currentState;

	/// <summary>
	/// Top entry is the routine being run; _SetState and Exit clear it without running the
	/// onCompleted callbacks.
	/// </summary>
	private Stack<CONTEXT> contextStack = new Stack<CONTEXT>();

	/// <summary>
	/// Non-null means a state change is pending; RequestingAbort reports exactly this.
	/// </summary>
	private STATE_PARAM nextStateParam;

	private bool m_FailedFlag;

	/// <summary>
	/// Set by SetLoadComplete and consumed once by _AfterExecuteRoutine, which then shows the
	/// character and, unless m_FailedFlag is set, its accessories.
	/// </summary>
	private bool m_LoadCompleteFlag;

	public float JumpHeight;

	public int UseDecopartsInterval;

	public long LastUseDecopartsTime;

	[NonSerialized]
	public bool Escaping;

	[NonSerialized]
	public DecopartsManager LastUseDecoparts;

	public DIRECTION Direction;

	public float WalkSpeed = 0.7f;

	public float RunningSpeed = 4f;

	public float CrawlSpeed = 0.5f;

	[SerializeField]
	public float slipAirParam1 = 0.5f;

	[SerializeField]
	public float slipAirParam2 = 0.5f;

	[SerializeField]
	public float slipParam1 = 0.5f;

	[SerializeField]
	public float slipMinDownTime = 0.5f;

	[SerializeField]
	public float slipMaxDownTime = 1.5f;

	[NonSerialized]
	public int ForceTryUseDcopartsFrame = -1;

	/// <summary>
	/// Assigned in Awake from the static counter, so the first character created gets 0;
	/// ResetStaticValues does not reset the counter.
	/// </summary>
	private int id = -1;

	private static int generateId = 0;

	/// <summary>
	/// Stopped characters whose interrupts may still be polled while inactive.
	/// </summary>
	private static HashSet<Character> inactiveCharacter = new HashSet<Character>();

	/// <summary>
	/// Removals queued for inactiveCharacter and applied in CheckInterruptInactiveCharacter, so the
	/// set is never changed while it is being enumerated.
	/// </summary>
	private static HashSet<Character> unregisterCharacter = new HashSet<Character>();

	public event Action OnAfterExecuteRoutine;

	public CatType charaType
	{
		get
		{
			return m_type;
		}
		set
		{
			m_type = value;
		}
	}

	public bool IsNormal()
	{
		return CheckType(CatType.NORMAL);
	}

	public bool IsTraveler()
	{
		return CheckType(CatType.TRAVELER);
	}

	public bool IsMyTraveler()
	{
		return CheckType(CatType.MY_TRAVELER);
	}

	private bool CheckType(CatType _type)
	{
		return m_type == _type;
	}

	public Color charaColor
	{
		get
		{
			return m_charaColor;
		}
		// Also pushes the colour to the two hand colours, but the body is only recoloured by
		// UpdateColor; animeManager must be non-null here.
		set
		{
			m_charaColor = value;
			animeManager.handMaskColor = value;
			animeManager.handFrontRightColor = value;
		}
	}

	public void UpdateColor(bool _isAll = false)
	{
		animeManager.SetColor(charaColor, _isAll);
	}

	/// <summary>
	/// Takes effect only at the next InitStart.
	/// </summary>
	public void SetStartState(CharacterState state, object param = null)
	{
		StartState = (CharacterStateProperty)state;
		startParam = param;
	}

	public bool IsRendered
	{
		get
		{
			return isRendered;
		}
	}

	public OtherParamBase SubParam
	{
		get
		{
			return m_subParam;
		}
		set
		{
			m_subParam = value;
		}
	}

	public void SetLoadStateAction(System.Action _act)
	{
		m_changeLoadState = _act;
	}

	public bool IsPlaying()
	{
		return currentState != null && currentState.IsPlayState();
	}

	public bool IsWorking()
	{
		return currentState != null && currentState.IsWorkState();
	}

	public void Destroy()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public void SetPositionByCoord(Vector2Int coord)
	{
		base.transform.localPosition = CharacterStateBase.GetPositionByCoord(coord);
	}

	/// <summary>
	/// Returns Vector2Int.minValue when there is no map, when the current state has no dynamic hit,
	/// or when no grid cell lies at the point sampled 0.1 units above the local position.
	/// </summary>
	public Vector2Int GetByCoord()
	{
		if (MapController.sInstance != null)
		{
			if (!MapController.IsDynamicHitState(State))
			{
				return Vector2Int.minValue;
			}
			Vector3 gridOffset = new Vector3(0f, 0.1f, 0f);
			MapGridController grid = MapController.sInstance.GetGrid(base.transform.localPosition + gridOffset);
			if (grid != null)
			{
				return grid.m_Coord;
			}
		}
		return Vector2Int.minValue;
	}

	/// <summary>
	/// Stopping all coroutines also halts _Routine; registration lets interrupts be checked while
	/// inactive if IsCheckInterruptInInactive is set.
	/// </summary>
	public void Stop()
	{
		StopAllCoroutines();
		base.gameObject.SetActive(false);
		_RegisterInactiveCharacter(this);
	}

	public bool IsStop()
	{
		return !base.gameObject.activeSelf;
	}

	/// <summary>
	/// Old coroutines are stopped first so only one _Routine runs. The new routine starts only when
	/// active in the hierarchy, because Unity cannot start coroutines on an inactive object.
	/// </summary>
	public void Restart(bool startFlag = false)
	{
		base.gameObject.SetActive(true);
		StopAllCoroutines();
		_UnregisterInactiveCharacter(this);
		if (startFlag)
		{
			ChangeState(CharacterState.Hide);
		}
		if (base.gameObject.activeInHierarchy)
		{
			StartCoroutine(_Routine());
		}
	}

	private void Awake()
	{
		CatController.Register(this);
		animeManager = GetComponent<CharacterAnimeManager>();
		animeManager.handMaskColor = charaColor;
		animeManager.handFrontRightColor = charaColor;
		objectAnimeManager = GetComponent<ObjectAnimationManager>();
		m_AccessoryManager = GetComponent<CharacterAccessoryManager>();
		// Both bits start at defaults, so this is front-right.
		Direction = DIRECTION.Right;
		id = generateId++;
	}

	public int Id
	{
		get
		{
			return id;
		}
	}

	private void Start()
	{
		InitStart(false);
	}

	public void InitStart(bool flag = true)
	{
		if (!base.gameObject.activeInHierarchy)
		{
			base.gameObject.SetActive(true);
		}
		// A full re-init: clears accessories and deactivates every active child before the state
		// is rebuilt.
		if (flag)
		{
			StopAllCoroutines();
			if (m_AccessoryManager != null)
			{
				m_AccessoryManager.UnSetAccessoryAll();
			}
			for (int i = 0; i < base.transform.childCount; i++)
			{
				GameObject child = base.transform.GetChild(i).gameObject;
				if (child != null && child.activeInHierarchy)
				{
					child.SetActive(false);
				}
			}
		}
		// Scales the current speeds, e.g. 0.7 × 1.05 = 0.735; a later InitStart scales that result
		// again.
		if (RandomMoveSpped)
		{
			WalkSpeed *= UnityEngine.Random.Range(0.9f, 1.1f);
			RunningSpeed *= UnityEngine.Random.Range(0.9f, 1.1f);
		}
		// A resumed character gets its state later, from Resume or WaitResume.
		if (!startResumed)
		{
			object stateParam = startParam;
			startParam = null;
			ChangeState((CharacterState)StartState, stateParam);
		}
		// Restart(true) sets Hide again, replacing any state just installed.
		if ((CharacterState)StartState == CharacterState.Hide)
		{
			Restart(true);
		}
		else
		{
			Restart();
		}
		currentRender = GetComponent<MeshRenderer>();
	}

	/// <summary>
	/// Three states are applied at once with resumed = true; all others wait for WaitResume.
	/// </summary>
	public void Resume(CharacterState state, object param)
	{
		startResumed = true;
		startParam = param;
		startState = state;
		if (state == CharacterState.ExtendCat || state == CharacterState.GateNyan || state == CharacterState.ExtendCat2)
		{
			ChangeState(state, param, true);
		}
	}

	/// <summary>
	/// True when the resumed param is a GameObject carrying a processing facility (checked first)
	/// or an event facility. loadComplete then tells whether that object's ObjectManager reports
	/// ready.
	/// </summary>
	public bool IsResumeFacility(out bool loadComplete)
	{
		if (startResumed && startParam != null && startParam is GameObject)
		{
			ProcessingFacilityManager processingFacility = ((GameObject)startParam).GetComponent<ProcessingFacilityManager>();
			if (processingFacility != null)
			{
				ObjectManager facilityObject = processingFacility.GetComponent<ObjectManager>();
				loadComplete = false;
				if (facilityObject != null && facilityObject.IsReady())
				{
					loadComplete = true;
				}
				return true;
			}
			EventFacilityManager eventFacility = ((GameObject)startParam).GetComponent<EventFacilityManager>();
			if (eventFacility != null)
			{
				ObjectManager eventFacilityObject = eventFacility.GetComponent<ObjectManager>();
				loadComplete = false;
				if (eventFacilityObject != null && eventFacilityObject.IsReady())
				{
					loadComplete = true;
				}
				return true;
			}
		}
		loadComplete = false;
		return false;
	}

	public void ResumeCatController()
	{
		if (startResumed)
		{
			// The instance is built only to ask IsWorkState; currentState is left unchanged.
			CharacterStateBase characterStateBase = _CreateState(startState.ToString(), startParam, true);
			if (characterStateBase.IsWorkState())
			{
				BeginWork(this, startState, startParam, true);
				HideResume(startState, this, startParam);
			}
		}
	}

	/// <summary>
	/// Priority order: the resumed state, then the load-state callback, then DefaultWalk if a state
	/// exists. The load flag is set in every case, so the next executed routine step makes the
	/// character visible.
	/// </summary>
	public virtual void WaitResume()
	{
		if (startResumed)
		{
			ChangeState(startState, startParam, true);
		}
		else if (m_changeLoadState != null)
		{
			m_changeLoadState();
		}
		else if (currentState != null)
		{
			DefaultWalk();
		}
		SetLoadComplete();
	}

	private void Update()
	{
		if (currentState != null)
		{
			currentState.Update();
		}
		// Cleared after the state update; OnWillRenderObject sets it again when the game camera
		// renders this object, so IsRendered means rendered since the last Update.
		isRendered = false;
		if (!IsNormal())
		{
			UpdateColor();
		}
		if (m_subParam != null)
		{
			m_subParam.UpdateParam();
		}
	}

	private void OnWillRenderObject()
	{
		if (Camera.current == GameCamera.Get() && animeManager != null)
		{
			isRendered = true;
		}
	}

	private void OnDestroy()
	{
		CatController.Unregister(this);
		_UnregisterInactiveCharacter(this);
	}

	public void UpdateImage()
	{
		animeManager.UpdateImage();
	}

	public void Release()
	{
		if (m_AccessoryManager != null)
		{
			m_AccessoryManager.CancelLoad();
		}
	}

	public GameObject CreateGameObject(UnityEngine.Object res)
	{
		return (GameObject)UnityEngine.Object.Instantiate(res);
	}

	public void DestroyGameObject(UnityEngine.Object obj)
	{
		UnityEngine.Object.Destroy(obj);
	}

	public static void ResetStaticValues()
	{
		inactiveCharacter.Clear();
		unregisterCharacter.Clear();
	}

	private static void _RegisterInactiveCharacter(Character character)
	{
		// Drops any queued removal so a Restart followed by Stop in the same frame still leaves
		// the character registered.
		unregisterCharacter.Remove(character);
		inactiveCharacter.Add(character);
	}

	private static void _UnregisterInactiveCharacter(Character character)
	{
		unregisterCharacter.Add(character);
	}

	public static void UpdateInactiveChara()
	{
		CheckInterruptInactiveCharacter();
	}

	public static void CheckInterruptInactiveCharacter()
	{
		// Pending removals are applied first. During the loop removals are only queued (destroyed
		// or reactivated characters), then applied again once the loop ends.
		inactiveCharacter.RemoveWhere((Character chara) => unregisterCharacter.Contains(chara));
		unregisterCharacter.Clear();
		foreach (Character item in inactiveCharacter)
		{
			if (item == null || !item.IsStop())
			{
				_UnregisterInactiveCharacter(item);
			}
			else if (item.IsCheckInterruptInInactive)
			{
				item._CheckInterrupt();
			}
		}
		inactiveCharacter.RemoveWhere((Character chara) => unregisterCharacter.Contains(chara));
		unregisterCharacter.Clear();
	}

	/// <summary>
	/// Skipped while the top context carries NoCheckInterrupt; with an empty stack the state is
	/// still checked.
	/// </summary>
	private void _CheckInterrupt()
	{
		if (currentState != null)
		{
			if (contextStack.Count <= 0 || (contextStack.Peek().traits & ROUTINE_TRAITS.NoCheckInterrupt) == 0)
			{
				currentState.CheckInterrupt();
			}
		}
	}

	public TapReactionContext lastTapReaction;

	public void ForceUpdateTapReaction()
	{
		lastTapReaction = (contextStack.Count > 0) ? contextStack.Peek().reaction : null;
	}

	/// <summary>
	/// An immediate callback wins. Otherwise the reaction's routine is pushed with
	/// LowLayerTapReactionNotUsed, so its context gets a null reaction and further taps do nothing
	/// until that routine ends.
	/// </summary>
	public void TapReaction()
	{
		if (contextStack.Count > 0)
		{
			CONTEXT context = contextStack.Peek();
			if (context != null)
			{
				TapReactionContext reaction = context.reaction;
				if (reaction != null)
				{
					lastTapReaction = reaction;
					if (reaction.ImmediateTapReaction != null)
					{
						reaction.ImmediateTapReaction();
					}
					else
					{
						_PushRoutine(reaction.Routine(), ROUTINE_TRAITS.LowLayerTapReactionNotUsed, null);
					}
				}
			}
		}
	}

	public void GoShopCounter(Vector3 pos)
	{
		CharacterState_ShopCat characterState_ShopCat = currentState as CharacterState_ShopCat;
		if (characterState_ShopCat != null)
		{
			characterState_ShopCat.GoShopCounter(pos);
		}
	}

	public bool SetStateParam(object param)
	{
		if (currentState != null)
		{
			currentState.SetParam(param);
			return true;
		}
		return false;
	}

	public State GetStateClass<State>() where State : CharacterStateBase
	{
		return currentState as State;
	}

	public void PlayLoopAnime(CharaAnime anime)
	{
		animeManager.PlayLoop(anime, false);
	}

	public void SetOption(CharaOption option)
	{
		animeManager.ActiveOption(option);
	}

	public CharacterStateBase CurrentState
	{
		get
		{
			return currentState;
		}
	}

	public void PushRoutine(IEnumerator context)
	{
		_PushRoutine(context, ROUTINE_TRAITS.None, null);
	}

	public void PushRoutine(IEnumerator context, ROUTINE_TRAITS traits, TapReactionContext tapReaction, Action onCompleted = null)
	{
		_PushRoutine(context, traits, tapReaction, onCompleted);
	}

	/// <summary>
	/// Example: Walk resolves to CharacterState_Walk, whose constructor must accept (Character,
	/// CharacterAnimeManager, object, bool).
	/// </summary>
	private CharacterStateBase _CreateState(string stateName, object param, bool resume = false)
	{
		Type type = Util.GetType("CharacterState_" + stateName);
		return (CharacterStateBase)Activator.CreateInstance(type, new object[4] { this, animeManager, param, resume });
	}

	private bool CheckRoutineTraits(ROUTINE_TRAITS traits)
	{
		if (contextStack.Count <= 0)
		{
			return false;
		}
		CONTEXT context = contextStack.Peek();
		return (context.traits & traits) != 0;
	}

	public void ChangeState(CharacterState state, object param = null, bool resumed = false)
	{
		CharacterStateBase characterStateBase = _CreateState(state.ToString(), param, resumed);
		if (contextStack.Count > 0)
		{
			CONTEXT context = contextStack.Peek();
			if (context != null && (context.traits & ROUTINE_TRAITS.DelayMovedState) != 0)
			{
				// A later call before the switch replaces this one. BeginWork fires now, which is
				// why _SetNextState passes beginWork = false.
				nextStateParam = new STATE_PARAM(characterStateBase, param, resumed);
				if (characterStateBase.IsWorkState())
				{
					BeginWork(this, state, param, resumed);
				}
				return;
			}
		}
		_SetState(characterStateBase, param, resumed);
	}

	public void ForceChangeState(CharacterState state, object param = null, bool resumed = false)
	{
		_SetState(_CreateState(state.ToString(), param, resumed), param, resumed);
	}

	/// <summary>
	/// Order: finish the old state, clear the stack, end old work (except Fishery), begin new work
	/// (except Purchase or when beginWork is false), then push the new routine with its traits and
	/// default reaction.
	/// </summary>
	private void _SetState(CharacterStateBase state, object param, bool resumed, bool beginWork = true)
	{
		if (currentState != null)
		{
			currentState.OnFinished();
		}
		contextStack.Clear();
		if (currentState != null && currentState.IsWorkState() && currentState.State != CharacterState.Fishery)
		{
			EndWork(this, currentState.State);
		}
		if (beginWork && state.IsWorkState() && state.State != CharacterState.Purchase)
		{
			BeginWork(this, state.State, param, resumed);
		}
		currentState = state;
		_PushRoutine(state.Routine(param, resumed), state.RoutineTraits, state.DefaultTapReaction);
	}

	public bool RequestingAbort()
	{
		return nextStateParam != null;
	}

	public bool IsNextStateWorking()
	{
		return nextStateParam != null && nextStateParam.state.IsWorkState();
	}

	/// <summary>
	/// Pops from the top and runs each callback in that order.
	/// </summary>
	private void _ClearStack(Stack<CONTEXT> stack)
	{
		while (stack.Count > 0)
		{
			CONTEXT context = stack.Pop();
			Action onCompleted = context.onCompleted;
			if (onCompleted != null)
			{
				onCompleted();
			}
		}
	}

	/// <summary>
	/// Only acts if state is still current; _Routine then sees an empty stack and applies a pending
	/// state or calls DefaultWalk.
	/// </summary>
	public void Exit(CharacterStateBase state)
	{
		if (currentState == state)
		{
			currentState.OnFinished();
			contextStack.Clear();
			currentState = null;
		}
	}

	/// <summary>
	/// Example: the lower traits are DelayMovedState|LowLayerTapReactionNotUsed (0x3) and the new
	/// traits are None, so the result is 0x2 and the lower reaction is inherited.
	/// </summary>
	private void _PushRoutine(IEnumerator routine, ROUTINE_TRAITS traits, TapReactionContext tapReaction, Action onCompleted = null)
	{
		if (contextStack.Count > 0)
		{
			CONTEXT context = contextStack.Peek();
			traits |= context.traits & ~ROUTINE_TRAITS.LowLayerTapReactionNotUsed;
			if (tapReaction == null && (traits & ROUTINE_TRAITS.LowLayerTapReactionNotUsed) == 0)
			{
				tapReaction = context.reaction;
			}
		}
		CONTEXT item = new CONTEXT(routine, traits, tapReaction, onCompleted);
		contextStack.Push(item);
	}

	private void _SetNextState()
	{
		_SetState(nextStateParam.state, nextStateParam.param, nextStateParam.resumed, false);
		nextStateParam = null;
	}

	/// <summary>
	/// Runs after each routine step that actually yields a frame.
	/// </summary>
	private void _AfterExecuteRoutine(bool force = false)
	{
		if (objectAnimeManager != null)
		{
			objectAnimeManager.Sync();
		}
		if (this.OnAfterExecuteRoutine != null)
		{
			this.OnAfterExecuteRoutine();
		}
		if (currentRender != null && currentRender.isVisible)
		{
			animeManager.SyncAccessoryAnime(false);
		}
		if (m_LoadCompleteFlag)
		{
			if (!m_FailedFlag)
			{
				m_AccessoryManager.ReqVisible();
				animeManager.SyncAccessoryAnime(false);
			}
			CurrentVisible(true);
			m_LoadCompleteFlag = false;
		}
	}

	public void SetLoadFailed()
	{
		m_FailedFlag = true;
	}

	public bool GetLoadFailed()
	{
		return m_FailedFlag;
	}

	public void SetLoadComplete()
	{
		m_LoadCompleteFlag = true;
	}

	public bool GetLoadComplete()
	{
		return m_LoadCompleteFlag;
	}

	public void CurrentVisible(bool visible, bool effect = false)
	{
		if (currentRender == null)
		{
			currentRender = GetComponent<MeshRenderer>();
		}
		if (currentRender != null)
		{
			currentRender.enabled = visible;
		}
		if (animeManager != null)
		{
			animeManager.SetActiveShadow(visible);
		}
		if (effect && CharaAppearanceEffect != null)
		{
			// The effect spawns whenever effect is true, even when hiding, at 1 unit up and 1 unit
			// less in z.
			GameObject appearanceEffect = UnityEngine.Object.Instantiate(CharaAppearanceEffect);
			if (appearanceEffect != null)
			{
				Vector3 position = base.transform.position;
				position.y += 1f;
				position.z -= 1f;
				appearanceEffect.transform.position = position;
			}
		}
	}

	private void OnBecameVisible()
	{
	}

	private void OnBecameInvisible()
	{
	}

	public bool IsVisible()
	{
		if (currentRender == null)
		{
			return false;
		}
		return currentRender.isVisible;
	}

	public CharacterState State
	{
		get
		{
			if (currentState == null)
			{
				return CharacterState.None;
			}
			return currentState.State;
		}
	}

	public void SetRight()
	{
		Direction &= ~DIRECTION.LeftRightMask;
		Direction |= DIRECTION.Right;
	}

	public void SetLeft()
	{
		Direction &= ~DIRECTION.LeftRightMask;
		Direction |= DIRECTION.Left;
	}

	public void SetFront()
	{
		Direction &= ~DIRECTION.FrontBackMask;
		Direction |= DIRECTION.Front;
	}

	public void SetBack()
	{
		Direction &= ~DIRECTION.FrontBackMask;
		Direction |= DIRECTION.Back;
	}

	public void SetLeftOrRight(bool left)
	{
		if (left)
		{
			SetLeft();
		}
		else
		{
			SetRight();
		}
	}

	public void SetFrontOrBack(bool front)
	{
		if (front)
		{
			SetFront();
		}
		else
		{
			SetBack();
		}
	}

	public void SetLeftOrRight()
	{
		if (UnityEngine.Random.Range(0, 2) == 0)
		{
			SetLeft();
		}
		else
		{
			SetRight();
		}
	}

	public void SetFrontOrBack()
	{
		if (UnityEngine.Random.Range(0, 2) == 0)
		{
			SetFront();
		}
		else
		{
			SetBack();
		}
	}

	public void FlipFB()
	{
		// XOR toggles only the front/back bit, e.g. FrontRight (1) becomes BackRight (3).
		Direction ^= DIRECTION.Back;
	}

	public void FlipLR()
	{
		Direction ^= DIRECTION.Right;
	}

	public bool IsFront()
	{
		return IsFront(Direction);
	}

	public bool IsBack()
	{
		return IsBack(Direction);
	}

	public bool IsLeft()
	{
		return IsLeft(Direction);
	}

	public bool IsRight()
	{
		return IsRight(Direction);
	}

	public static DIRECTION FlipFB(DIRECTION d)
	{
		return d ^ DIRECTION.Back;
	}

	public static DIRECTION FlipLR(DIRECTION d)
	{
		return d ^ DIRECTION.Right;
	}

	public static bool IsFront(DIRECTION direction)
	{
		return (direction & DIRECTION.Back) == 0;
	}

	public static bool IsBack(DIRECTION direction)
	{
		return (direction & DIRECTION.Back) == DIRECTION.Back;
	}

	public static bool IsLeft(DIRECTION direction)
	{
		return (direction & DIRECTION.Right) == 0;
	}

	public static bool IsRight(DIRECTION direction)
	{
		return (direction & DIRECTION.Right) == DIRECTION.Right;
	}

	public static bool IsEqualFrontBack(DIRECTION a, DIRECTION b)
	{
		return (a & DIRECTION.Back) == (b & DIRECTION.Back);
	}

	public static bool IsEqualLeftRight(DIRECTION a, DIRECTION b)
	{
		return (a & DIRECTION.Right) == (b & DIRECTION.Right);
	}

	public static DIRECTION IfLRTurn(DIRECTION dir, bool turn)
	{
		if (turn)
		{
			dir ^= DIRECTION.Right;
		}
		return dir;
	}

	public static DIRECTION IfTurn(DIRECTION dir, bool turn)
	{
		if (turn)
		{
			dir = Turn(dir);
		}
		return dir;
	}

	public static DIRECTION Turn(DIRECTION dir)
	{
		// Flips both bits, e.g. FrontLeft (0) becomes BackRight (3).
		return dir ^ DIRECTION.BackRight;
	}

	public void SetDirectionByVector(Vector3 v)
	{
		Direction = GetDirectionByVector(v);
	}

	public DIRECTION GetDirectionByVector(Vector3 v)
	{
		// A zero component keeps that axis unchanged, and y > 0 means Back. For example, (1, -1)
		// on a BackLeft character gives FrontRight.
		DIRECTION result = Direction;
		if (v.x > 0f)
		{
			result &= ~DIRECTION.LeftRightMask;
			result |= DIRECTION.Right;
		}
		else if (v.x < 0f)
		{
			result &= ~DIRECTION.LeftRightMask;
			result |= DIRECTION.Left;
		}
		if (v.y > 0f)
		{
			result &= ~DIRECTION.FrontBackMask;
			result |= DIRECTION.Back;
		}
		else if (v.y < 0f)
		{
			result &= ~DIRECTION.FrontBackMask;
			result |= DIRECTION.Front;
		}
		return result;
	}

	private IEnumerator _Routine()
	{
		int loopCount = 0;
		while (true)
		{
			// Up to 64 passes may run without yielding, covering state switches and finished
			// contexts; the 64th forces a frame wait so a chain of instantly finishing routines
			// cannot spin forever.
			if (++loopCount >= 64)
			{
				loopCount = 0;
				yield return null;
			}
			if (contextStack.Count <= 0)
			{
				if (nextStateParam != null)
				{
					_SetNextState();
					continue;
				}
				DefaultWalk();
				yield return null;
				continue;
			}
			_CheckInterrupt();
			CONTEXT context = contextStack.Peek();
			// A pending state preempts the top routine unless that routine delays state changes.
			if (nextStateParam != null && (context.traits & ROUTINE_TRAITS.DelayMovedState) == 0)
			{
				_SetNextState();
				continue;
			}
			IEnumerator routine = context.routine;
			if (!routine.MoveNext())
			{
				if (context.onCompleted != null)
				{
					Action completed = context.onCompleted;
					// Nulled before the call so it runs only once, even if the callback re-enters.
					context.onCompleted = null;
					completed();
				}
				// The callback may have pushed, cleared or changed state, so the context is popped
				// only if it is still on top.
				if (contextStack.Count > 0 && context == contextStack.Peek())
				{
					contextStack.Pop();
				}
				continue;
			}
			// If the step pushed a routine or switched state, the top has changed; the loop runs
			// the new top at once and drops this step's yield value.
			if (contextStack.Count <= 0 || context == contextStack.Peek())
			{
				_AfterExecuteRoutine();
				loopCount = 0;
				// The step's yield value, such as a Unity wait instruction, is passed through to
				// the coroutine scheduler.
				yield return routine.Current;
			}
		}
	}

	public virtual void BeginWork(Character chara, CharacterState state, object param, bool resumed)
	{
		CatController.BeginWork(chara, state, param, resumed);
	}

	public virtual void HideResume(CharacterState state, Character chara, object param)
	{
		CatController.HideResume(state, chara, param);
	}

	public virtual void EndWork(Character chara, CharacterState state)
	{
		CatController.EndWork(chara, state);
	}

	public virtual void GotoFreeCatToDecoparts(ObjectManager objManager, bool isSetup = false, int? callCount = null)
	{
		CatController.GotoFreeCatToDecoparts(objManager, isSetup, null);
	}

	/// <summary>
	/// Called by _Routine whenever the stack is empty and no state is pending.
	/// </summary>
	public virtual void DefaultWalk()
	{
		ChangeState(CharacterState.Walk);
	}

	public virtual void TapOpenShop()
	{
	}

	public virtual bool SetupRoutine()
	{
		return true;
	}
}
