/// <summary>
/// ラスカルの家のデコパーツ
/// </summary>
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Decoration part that characters walk into through entry points. Entry point i owns bit 1
/// &lt;&lt; i in the used mask: IsUsable sets that bit and Finish clears it. Partner slots, door
/// counters and the fruit animations played on tap are also kept on this object.
/// </summary>
public class RascalWoodHouse : DecopartsManager {
	public enum CharaState {
		NONE,
		WAIT,
		RUN,
	}
	public enum ActionType {
		IN_HOUSE_ACT,
		SIDE_ACT,
		UPPER_TREE_ACT,
		BED_ACT,
		CYCLE_ACT,
		CYCLE_BACKWARD_ACT,
		ARCH_ACT,
		BOX_ACT,
	}
	[System.Serializable]
	public class Route : System.ICloneable {
		public enum SpriteActionType{
			None,
			Shadow,
			Smoke,
		}
		public enum LongActionType {
			None,
			Sleep,
			Rundom,
		}
		public Vector3 Point;
		public SpriteActionType type;
		public LongActionType actionType;
		public bool LateAction;
		public bool End;
		public bool SetWalk;
		public bool SpriteAction;
		public bool LongAction;
		public bool routeJump;
		public object Clone() { return this.MemberwiseClone(); }
	}

	[System.Serializable]
	public class RoutineParam : System.ICloneable {
		public Route[] aroundRoute;
		public Vector3 entryPoint;
		public Vector3 thresholdPoint;
		public Vector3 stayPoint;
		public Vector3 middlePoint;
		public Vector3 roofOffset;
		public Vector3 upperPoint;
		public Vector3 upperEndPoint;
		public ActionType actionType;
		public float stayAnimTime;
		public float thresholdPointReachTime;
		public float stayPointReachTime;
		public float waitActionInterval;
		public int index;
		public int useFlag;
		static Route[] RoutesClone(Route[] routes) {
			Route[] newRoutes = new Route[routes.Length];
			for(int i=0 ; i<newRoutes.Length ; i++) {
				newRoutes[i] = (Route)routes[i].Clone();
			}
			return newRoutes;
		}
		/// <summary>
		/// MemberwiseClone would share the aroundRoute array, so the array is replaced with
		/// element-wise clones. This lets _NormalizePoint rewrite the copy's points without
		/// changing the serialized m_DecoRoute template.
		/// </summary>
		public object Clone() {
			RoutineParam realCopy = (RoutineParam)this.MemberwiseClone();
			realCopy.aroundRoute = RoutesClone(this.aroundRoute);
			return realCopy;
		}
	}
	[System.Serializable]
	public class FruitsTip {
		public GameObject Tips;
		public Vector3 DefaultPosition;
		public Vector3 TurnDefaultPosition;
		public Vector3 BouncePosition;
		public Vector3 TurnBouncePosition;
		public Vector3 BezierOffset;
		public float bounceTime = 2f;
		public bool move { get; set; }
	}
	public Vector3[] EntryPoint;
	public Vector3[] ThresholdPoint;
	public Vector3[] MiddlePoint;
	public Vector3[] StayPoint;
	public Vector3 SitOffset;
	public Vector3 ThresholdPointReverseOffset;
	public float[] ThresholdPointReachTime;
	public float[] StayPointReachTime;
	public float[] WaitactionInterval;
	public float WaitTimeOnTop = 0.5f;
	public float StayAnimTime = 0.8f;
	[SerializeField]
	private float m_LateActionPercent = 25f;
	[SerializeField]
	private float m_TipsAliveAtTime = 6f;
	[SerializeField]
	private float m_EffectKeepTime = 1f;
	public float DelayTime = 2f;
	public float ReverseOffset;
	public float MinPlayTime = 10f;
	public float MaxPlayTime = 24f;
	public float ExitRoomInterval = 1f;
	[SerializeField]
	RoutineParam[] m_DecoRoute;
	[SerializeField]
	ActionType[] m_ActionType;
	[SerializeField]
	GameObject m_CloseDoorObject;
	[SerializeField]
	GameObject m_OpenDoorObject;
	[SerializeField]
	bool simultaneousUse;
	[SerializeField]
	float m_LastExitTime;
	[SerializeField]
	int m_LockRequestCount;
	[SerializeField]
	int m_OpenDoorRequestCount;

	/// <summary>
	/// Slot for one character, indexed by RoutineParam.index. Slots exist only when
	/// m_IsPartnerState is set (see Awake).
	/// </summary>
	class PartnerState {
		public CharacterState_Decoparts_RascalWoodHouse partner;
		public CharaState state;
	}
	/// <summary>
	/// Bit mask of occupied entry points, where bit i is set while entry point i is taken. For
	/// example, 1 means only entry 0 is in use and 3 means entries 0 and 1.
	/// </summary>
	int used;
	[SerializeField]
	List<PartnerState> m_AssignedCharacter = new List<PartnerState>();
	public CharacterState changeState = CharacterState.Decoparts_RascalWoodHouse;
	[SerializeField]
	ParticleEmitter[] m_TapEffect;
	[SerializeField]
	FruitsTip[] tips;
	[SerializeField]
	exSpriteAnimation m_CycleAnimation;
	[SerializeField]
	GameObject m_InaboxMiddleObject;
	[SerializeField]
	GameObject m_InaboxCloseObject;
	[SerializeField]
	exSpriteAnimation m_InaboxOpenObject;
	[SerializeField]
	ParticleEmitter m_InaboxEffect;
	[SerializeField]
	bool m_IsPartnerState;
	public float MaxWaitTimeSecond;
	public float LimitTime;
	public CharaAnime ActionAnime;
	[SerializeField]
	float m_SleepPercent;
	[SerializeField]
	bool enableBasePath;
	[SerializeField]
	bool enableFruitsTipPath;
	[SerializeField]
	bool enableRroundPath;

	/// <summary>
	/// Each house adds itself here in Awake and removes itself in OnDestroy, so GetRandomDecoHouse
	/// picks among live houses.
	/// </summary>
	public static List<RascalWoodHouse> decoHouses = new List<RascalWoodHouse>();
	public bool Playing { get; set; }
	public float SetTotalTime { get; set; }
	/// <summary>
	/// In partner mode, IsUsable uses this to refuse new characters while Playing is set.
	/// </summary>
	private bool CanArchState() {
		return m_AssignedCharacter.Count > 0 && m_IsPartnerState;
	}
	/// <summary>
	/// Assign, SetRunMode, GetPartnerState and Finish index m_AssignedCharacter, so they need
	/// m_IsPartnerState; without it the list stays empty.
	/// </summary>
	public void Assign(CharacterState_Decoparts_RascalWoodHouse chara, RoutineParam param) {
		m_AssignedCharacter[param.index].partner = chara;
		m_AssignedCharacter[param.index].state = CharaState.WAIT;
	}
	public void SetRunMode(RoutineParam param) {
		if(m_AssignedCharacter[param.index].partner != null) {
			m_AssignedCharacter[param.index].state = CharaState.RUN;
		}
	}
	public CharaState GetPartnerState(RoutineParam param) {
		if(m_AssignedCharacter[param.index].partner == null) {
			return CharaState.NONE;
		}
		return m_AssignedCharacter[param.index].state;
	}
	public CharacterState_Decoparts_RascalWoodHouse GetPartner(RoutineParam param) {
		// Reads the other slot through 1 - index, pairing slot 0 with slot 1, so this expects
		// exactly two slots.
		return m_AssignedCharacter[1 - param.index].partner;
	}
	bool IsRunning() {
		foreach(PartnerState state in m_AssignedCharacter) {
			if(state.state == CharaState.RUN) {
				return true;
			}
		}
		return false;
	}

	public CharaAnime GetRandomAnime() {
		// The integer overload excludes the upper bound, giving four equally likely cases, 0 to 3.
		// The pick is also stored in ActionAnime.
		switch(UnityEngine.Random.Range(0, 4)) {
		case 0: ActionAnime = CharaAnime.DrumNoTool; break;
		case 1: ActionAnime = CharaAnime.Glad; break;
		case 2: ActionAnime = CharaAnime.Sing; break;
		case 3: ActionAnime = CharaAnime.HipDance; break;
		}
		return ActionAnime;
	}
	public override Vector3[] GetEntryPoints() {
		return RevisionTurn(EntryPoint);
	}
	public override bool IsBusy() {
		return used != 0;
	}
	public override bool IsAllBusy() {
		// Without simultaneousUse, any occupant fills the house. With it, every entry bit must be
		// set; for example, three entry points need used == 7.
		return (( !simultaneousUse && used != 0) ||
			   (simultaneousUse && used == (( 1 << EntryPoint.Length) - 1)));
	}
	public override bool IsPlayingAnimation() {
		if(!simultaneousUse) {
			return IsBusy();
		} else {
			return IsAllBusy();
		}
	}
	//指定されたエントリポイントにキャラクターが入っているかどうか。
	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		if(simultaneousUse) {
			return ((1 << entryPointIndex) & used) != 0;
		}
		return used != 0;
	}
	public void Finish(int pIndex, RoutineParam pParam) {
		// pIndex is the bit flag (useFlag), not the slot index, so only that entry point's bit is
		// cleared.
		used &= ~pIndex;
		if(m_IsPartnerState) {
			// Playing is cleared only when the last occupant has left.
			if(used == 0 && Playing) {
				Playing = false;
			}
			LimitTime = 0;
			m_AssignedCharacter[pParam.index].partner = null;
			m_AssignedCharacter[pParam.index].state = CharaState.NONE;
		}
		InaboxOpen(false);
	}
	protected override void Awake() {
		base.Awake();
		decoHouses.Add(this);
		//フルーツの散乱設定
		_TipsSetup();
		//モジュールの設定
		if(m_IsPartnerState) {
			// One slot per entry point, created here so that Assign can index them later.
			for(int i = 0; i < EntryPoint.Length; i++) {
				m_AssignedCharacter.Add(new PartnerState());
			}
		}
	}

	public void Start() {
		SetCycleAnimation(false);
	}
	
	//眠る確率
	public bool CanSleep() {
		return UnityEngine.Random.Range(0, 100) < m_SleepPercent;	
	}

#region	FruitsTip
	private void _TipsSetup() {
		if(_CanTips()) {
			for(int i = 0; i < tips.Length; i++) {
				tips[i].DefaultPosition = tips[i].Tips.transform.localPosition;
				Vector3 turnPos = tips[i].DefaultPosition;
				turnPos.x *= -1;
				tips[i].TurnDefaultPosition = turnPos;
				
				Vector3 turnBPos = tips[i].BouncePosition;
				turnBPos.x *= -1;
				tips[i].TurnBouncePosition = turnBPos;
			}
		}
	}

	private bool _CanTips() {
		return tips != null && tips.Length > 0;
	}
	
	public void DecopartsMoved() {
		_InitTips();
		ResetDoor();
		SetCycleAnimation(false);
		InaboxOpen(false);
		_InaboxEffectStop();
	}

	private void _InitTips() {
		if(_CanTips()) {
			for(int i = 0; i < tips.Length; i++) {
				// Stops every coroutine on this component, including running fruit and box-effect
				// coroutines, before each tip is reset to its resting pose.
				StopAllCoroutines();
				exSprite sp = tips[i].Tips.GetComponent<exSprite>();
				sp.color = new UnityEngine.Color(1f, 1f, 1f, 1f);
				tips[i].Tips.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
				// A turned house mirrors on X, so the tip gets scale (-1, 1, 1) and its mirrored
				// rest position.
				tips[i].Tips.transform.localScale = !IsTurned() ? Vector3.one : new Vector3(-1, 1, 1);
				tips[i].Tips.transform.localPosition = !IsTurned() ? tips[i].DefaultPosition : tips[i].TurnDefaultPosition;
				tips[i].move = false;
			}
		}
	}

	public override void TapAction() {
		base.TapAction();
		if(_CanTips()) {
			// The upper bound is exclusive, so anywhere from zero to all tips fly. The first max
			// tips are chosen, each starting i/100 seconds after the previous one, and tips still
			// moving are skipped.
			int max = UnityEngine.Random.Range(0, tips.Length + 1);
			for(int i = 0; i < max; i++) {
				if(tips[i].move == false) {
					StartCoroutine(_RandomFruitsTipAction(tips[i], i / 100f));
				}
			}
		}
	}
	
	private IEnumerator _RandomFruitsTipAction(FruitsTip tips, float interval = 0f) {
		tips.move = true;
		yield return new WaitForSeconds(interval) ;
		exSprite sprite = tips.Tips.GetComponent<exSprite>();
		Vector3 jCurves = tips.BezierOffset;
		Vector3 startPosition = IsTurned() ? tips.TurnDefaultPosition : tips.DefaultPosition;
		Vector3 toPosition = IsTurned() ? tips.TurnBouncePosition : tips.BouncePosition;
		// Quadratic curve from the rest position to the bounce position. The control point is
		// (start + to + BezierOffset) scaled by bounceTime / 4; with the default bounceTime of 2
		// the factor is 0.5.
		Bezier2 bezier = new Bezier2(startPosition, (startPosition + toPosition + jCurves) * tips.bounceTime / 4f, toPosition);
		// The flight lasts bounceTime / 4 seconds (0.5 s by default). After the first third, time
		// advances twice as fast, so the tip lands sooner.
		float time = tips.bounceTime / 4f;
		float t = 0f;
		while(t < time)
		{
			float normalize = Mathf.Clamp01(t / time);
			tips.Tips.transform.localPosition = bezier.GetPointAtTime(normalize);
			if(t > time / 3f) {
				t += Time.deltaTime * 2f;
			} else {
				t += Time.deltaTime;
			}
			yield return null;
		}
		tips.Tips.transform.localPosition = toPosition;
		yield return null;
		
		float rotStart = 0f;
		// Spins to a random angle from 10 to 359 degrees at 100 degrees per second. The angles are
		// scaled by the start interval, so the tip at index 0 (interval 0) keeps zero rotation.
		float rotEnd = UnityEngine.Random.Range(10, 360);
		while(rotStart < rotEnd) {
			rotStart += Time.deltaTime * 100;
			tips.Tips.transform.rotation = Quaternion.Euler(0f - rotStart * interval / 2f, 0f, 0f + rotStart * interval);
			yield return null;
		}
		
		yield return new WaitForSeconds(m_TipsAliveAtTime / 4f);
		
		// Fades out over m_TipsAliveAtTime / 2 seconds with alpha = 1 - 2t / m_TipsAliveAtTime.
		// With the default 6 seconds, alpha reaches 0 at t = 3.
		for(float _t = 0; _t < m_TipsAliveAtTime / 2; _t += Time.deltaTime) {
			sprite.color = new UnityEngine.Color(1f, 1f, 1f, 1f - Mathf.Clamp01(_t / m_TipsAliveAtTime * 2));
			yield return null;
		}
		yield return StartCoroutine(_WaitOnFruitsTips(tips));
	}

	/// <summary>
	/// Snaps the tip back to rest at zero scale, then grows and fades it in. The move flag is
	/// cleared only at the end, which is what lets TapAction throw this tip again.
	/// </summary>
	private IEnumerator _WaitOnFruitsTips(FruitsTip tips) {
		tips.Tips.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
		tips.Tips.transform.localPosition = !IsTurned() ? tips.DefaultPosition : tips.TurnDefaultPosition;
		tips.Tips.transform.localScale = Vector3.zero;
		exSprite sprite = tips.Tips.GetComponent<exSprite>();
		yield return null;
		
		for(float _t = 0; _t < m_TipsAliveAtTime / 2; _t += Time.deltaTime) {
			// Reaches full size and opacity after m_TipsAliveAtTime / 15 seconds (0.4 s with the
			// default 6), then holds until the loop ends at half the alive time.
			float value = 0f + Mathf.Clamp01(_t / m_TipsAliveAtTime * 15);
			sprite.color = new UnityEngine.Color(1f, 1f, 1f, value);
			tips.Tips.transform.localScale = new Vector3(IsTurned() ? 0f - value : value, value, value);
			yield return null;
		}
		yield return null;
		sprite.color = new UnityEngine.Color(1f, 1f, 1f, 1f);
		tips.Tips.transform.localScale = !IsTurned() ? Vector3.one : new Vector3(-1, 1, 1);
		tips.move = false;
		yield return null;
	}
	
	void OnDestroy() {
		decoHouses.Remove(this);
	}
#endregion	

	/// <summary>
	/// 場にあるラスカルの家をランダムで取得
	/// </summary>
	public static RascalWoodHouse GetRandomDecoHouse() {
		if(decoHouses.Count == 0) {
			return null;
		}
		// Unity's null check drops destroyed houses. Houses whose objManager is not fixed, or
		// whose entries are all taken, are excluded as well.
		RascalWoodHouse[] houses = decoHouses.Where((house) => {
			if(house == null || house.objManager == null) {
				return false;
			}
			if(!house.objManager.IsFixed()) {
				return false;
			}
			if(house.IsAllBusy()) {
				return false;
			}
			return true;
		}).ToArray();
		if(houses.Length <= 0) {
			return null;
		}
		return houses[UnityEngine.Random.Range(0, houses.Length)];
	}



	// Check if this point is able to be used by Chara.
	protected override Param IsUsable(Character chara) {

		if(IsAllBusy() || (CanArchState() && Playing)) {
			return null;
		}

		// Distance is measured in the parent's local space, comparing the character's
		// localPosition offset with each turn-corrected entry point.
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		for(int i=0 ; i<EntryPoint.Length ; i++){
			Vector3 entryPoint = RevisionTurn(EntryPoint[i]);

			int key = 1 << i;
			if((key & used) != 0) { continue; }

			if((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			// The bit is claimed before the param is built. Later callers see this entry as taken
			// until Finish clears it.
			used |= key;

			// Working on a deep copy keeps the serialized template unchanged across uses.
			RoutineParam routineParam = (RoutineParam)m_DecoRoute[i].Clone();
			routineParam.entryPoint = RevisionTurn(EntryPoint[i]);
			routineParam.thresholdPoint = RevisionTurn(ThresholdPoint[i]);
			routineParam.stayPoint = RevisionTurn(StayPoint[i]);
			routineParam.middlePoint = RevisionTurn(MiddlePoint[i]);//真ん中
			routineParam.actionType = m_ActionType[i];
			routineParam.stayAnimTime = StayAnimTime;
			routineParam.index = i;
			routineParam.useFlag = key;
			routineParam.thresholdPointReachTime = ThresholdPointReachTime[i];
			routineParam.stayPointReachTime = StayPointReachTime[i];
			// Only ARCH_ACT uses the wait interval and the around route. The route's points are
			// converted in place with TransformPoint here.
			if(routineParam.actionType == ActionType.ARCH_ACT) {
				routineParam.waitActionInterval = WaitactionInterval[i];
				_NormalizePoint(routineParam.aroundRoute);
			}
			return CreateParam(changeState, routineParam);
		}

		return null;
	}
	/// <summary>
	/// Lock requests are counted, so each lock must be matched by one unlock. PlayTapAnimation does
	/// nothing while the count is above zero.
	/// </summary>
	public void RequestLockAnimation(bool isLock) {
		if(isLock) {
			++m_LockRequestCount;
		} else {
			--m_LockRequestCount;
		}
	}
	
	public float GetPlayTime() {
		return UnityEngine.Random.Range(MinPlayTime, MaxPlayTime);
	}

	bool HasDoorObject() {
		return m_CloseDoorObject != null && m_OpenDoorObject != null;
	}

	/// <summary>
	/// Each open request raises a counter. CloseDoor shows the closed door again only when the
	/// counter returns to zero, so two characters inside keep the door open until both have closed
	/// it.
	/// </summary>
	public void OpenDoor() {
		if(HasDoorObject()) {
			m_CloseDoorObject.SetActive(false);
			m_OpenDoorObject.SetActive(true);
			++m_OpenDoorRequestCount;
		}
	}
	public void CloseDoor() {
		if(HasDoorObject()) {
			--m_OpenDoorRequestCount;
			if(m_OpenDoorRequestCount == 0) {
				m_CloseDoorObject.SetActive(true);
				m_OpenDoorObject.SetActive(false);
			}
			ToggleLightUp();
		}
	}
	/// <summary>
	/// Forces the closed state and discards outstanding open requests. DecopartsMoved calls this.
	/// </summary>
	public void ResetDoor() {
		if(HasDoorObject()) {
			m_OpenDoorRequestCount = 0;
			m_CloseDoorObject.SetActive(true);
			m_OpenDoorObject.SetActive(false);
		}
	}

	public void ToggleLightUp(){}

	public void PlayTapAnimation(){
		// IsAnimating reports true when the component or its Animation is missing, so no clip
		// plays in that case.
		if(!IsAnimating() && !IsLockingAnimation()) {
			if(GetComponent<Animation>().GetClip("DecopartsTap") != null ) {
				GetComponent<Animation>().Play("DecopartsTap");
			}
			if(GetComponent<Animation>().GetClip("DecopartsTap2") != null ) {
				GetComponent<Animation>().Play("DecopartsTap2");
			}
		}
	}

	public virtual void PlayAnimation() {
	}

	public void SetCycleAnimation(bool pEnable) {
		if(m_CycleAnimation != null) {
			// The clip name is this object's name, then "_", then the animation object's name. The
			// frame is set before the animation is enabled or disabled.
			m_CycleAnimation.SetFrame(gameObject.name.ToString() + "_" + m_CycleAnimation.gameObject.name.ToString(), -1);
			m_CycleAnimation.enabled = pEnable;
			if(pEnable) {
				m_CycleAnimation.Play(gameObject.name.ToString() + "_" + m_CycleAnimation.gameObject.name.ToString());
			}
		}
	}
	private bool CanInaboxEvent() {
		return m_InaboxMiddleObject != null && m_InaboxOpenObject != null && m_InaboxCloseObject != null;
	}
	public void InaboxStart(bool pVisible = true) {
		if(CanInaboxEvent()) {
			m_InaboxMiddleObject.SetActive(!pVisible);
			m_InaboxCloseObject.SetActive(pVisible);
		}
	}
	/// <summary>
	/// Calls InaboxClose(false) to reset the open-box sprite and stop its animation, runs the
	/// callback, then shows either the open box or the middle object. The sound plays in both
	/// cases.
	/// </summary>
	public void InaboxOpen(bool pVisible = true, System.Action pCallback = null) {
		if(CanInaboxEvent()) {
			InaboxClose(false);
			if(pCallback != null) {
				pCallback();
			}
			m_InaboxMiddleObject.SetActive(!pVisible);
			m_InaboxCloseObject.SetActive(false);
			m_InaboxOpenObject.gameObject.SetActive(pVisible);
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.RASCAL6, -1);
		}
	}
	/// <summary>
	/// Sets the open-box sprite back to a fixed sprite by name and sets the frame of this object's
	/// "_box" clip. The clip plays only when pEnable is true.
	/// </summary>
	public void InaboxClose(bool pEnable = true) {
		if(CanInaboxEvent()) {
			string SpriteName = "3111_RASCALINABOX_1";
			exSprite _Sprite = m_InaboxOpenObject.gameObject.GetComponent<exSprite>();
			SpriteUtility.SetSpriteFromName(_Sprite, SpriteName, ItemMaterialType.Default);
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(_Sprite, SpriteName);
			m_InaboxOpenObject.SetFrame(gameObject.name.ToString() + "_box", -1);
			m_InaboxOpenObject.enabled = pEnable;
			m_InaboxOpenObject.playAutomatically = pEnable;
			if(pEnable) {
				m_InaboxOpenObject.Play(gameObject.name.ToString() + "_box");
			}
		}
	}

	public void InaboxEffect() {
		StartCoroutine(_InaboxEffect());
	}
	private void _InaboxEffectStop() {
		if(m_InaboxEffect != null) {
			m_InaboxEffect.emit = false;
		}
	}
	/// <summary>
	/// Emits for m_EffectKeepTime seconds, counted with deltaTime, then stops. _InaboxEffectStop
	/// also turns emission off directly.
	/// </summary>
	private IEnumerator _InaboxEffect() {
		if(m_InaboxEffect != null) {
			m_InaboxEffect.emit = true;
			float _t = 0.0f;
			while(_t < m_EffectKeepTime) {
				_t += Time.deltaTime;
				yield return null;
			}
			m_InaboxEffect.emit = false;
			yield return null;
		}
	}
	public bool IsAnimating() {
		if(this == null) {
			return true;
		}
		var anim = GetComponent<Animation>();
		
		if(anim == null) {
			return true;
		}
		
		return anim.isPlaying;
	}
	bool IsLockingAnimation() {
		return m_LockRequestCount > 0;
	}
	/// <summary>
	/// Converts each point in place with TransformPoint. IsUsable calls this only on a cloned
	/// route.
	/// </summary>
	void _NormalizePoint(Route[] pRoute) {
		for(int i = 0; i < pRoute.Length; i++) {
			pRoute[i].Point = TransformPoint(pRoute[i].Point);
		}
	}
}
