/*
 * Runs a winter doll house decoration that characters enter by claiming one of its routines, and
 * drives the props those routines switch on: lights, fire, futon, kotatsu, doors, windows, smoke
 * and a roof-snow slide. IsUsable claims a routine by setting a bit in m_UseMask and raising
 * m_EnteringCount, and Finish releases both. Fire, lights, open doors and animation locks keep
 * counts, so nested on/off calls from several characters must be paired. Every live instance joins
 * the static decoHouses list in Awake and leaves it in OnDestroy. Update advances the snow slide
 * from SLIDE through FALL and FINISH back to READY.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class WinterDollHouse : DecopartsManager
{
	/// <summary>
	/// One routine a character can run: its entry, threshold and exit points, three waypoint
	/// routes, and a time range; index picks its bit in the use mask.
	/// </summary>
	[System.Serializable]
	public class RoutineParam : ICloneable
	{
		public ActionType actionType;
		public Vector3	entryPoint;
		public Vector3	thresholdPoint;
		public List<Vector3>	actionRoute1;
		public List<Vector3>	actionRoute2;
		public List<Vector3>	actionRoute3;
		public float	minActionTime;
		public float	maxActionTime;
		public Vector3	exitPoint;

		public int index;
		public int useMask = 0;

		/// <summary>
		/// MemberwiseClone leaves the copy sharing the original lists, and IsUsable rewrites routes
		/// in place, so fresh lists keep the serialized routes unchanged.
		/// </summary>
		public object Clone()
		{
			var instance = (RoutineParam)MemberwiseClone();
			instance.entryPoint = PosClone(entryPoint);
			instance.thresholdPoint = PosClone(thresholdPoint);
			instance.actionRoute1 = new List<Vector3>(actionRoute1);
			instance.actionRoute2 = new List<Vector3>(actionRoute2);
			instance.actionRoute3 = new List<Vector3>(actionRoute3);
			instance.exitPoint = PosClone(exitPoint);
			return instance;
		}

		static Vector3 PosClone( Vector3 pos )
		{
			return new Vector3(pos.x, pos.y, pos.z);
		}
	}

	public enum ActionType
	{
		KOTATSU = 0,
		CALENDAR,
		EAT,
		SLEEP,
		FUN,
		ROOF,
	}

	public enum LIGHT
	{
		F1_LEFT = 0,
		F1_RIGHT,
		F2_LEFT,
		F2_RIGHT,
		NUM,
	}
	public enum STATE
	{
		READY = 0,
		SLIDE,
		FALL,
		FINISH,
		NUM,
	}
	[SerializeField]
	private List<Vector3>	m_EntryPoints;

	[SerializeField] private ParticleEmitter	m_SnowFallParticle;
	[SerializeField] private Animation			m_SnowSildeAnim;
	[SerializeField] private exSprite			m_SnowSildeSprite;
	[SerializeField] private GameObject			m_SnowSlide;

	[SerializeField] private GameObject			m_FutonObj;
	[SerializeField] private GameObject			m_FireObj;
	[SerializeField] private GameObject			m_KotatsuMaskObj;
	[SerializeField] private GameObject			m_KotatsuObj;
	[SerializeField] private GameObject			m_KotatsuObjBase;
	[SerializeField] private ParticleEmitter	m_ParticleSmoke;

	[SerializeField] private static int				MAX_TREE_COUNT		= 2;
	[SerializeField] private static int				MAX_CALENDAR_COUNT	= 2;
	[SerializeField] private static int				MAX_EAT_COUNT		= 2;
	[SerializeField] private static int				MAX_SLEEP_COUNT		= 1;
	[SerializeField] private static int				MAX_FUN_COUNT		= 2;
	/// <summary>
	/// Sums to 9 with the values shown, which sizes offsetOfEachChara.
	/// </summary>
	static int				MAX_ACTION_COUNT	= MAX_TREE_COUNT + MAX_CALENDAR_COUNT + MAX_EAT_COUNT + MAX_SLEEP_COUNT + MAX_FUN_COUNT;
		
	[SerializeField]
	private float[]			offsetOfEachChara			= new float[MAX_ACTION_COUNT];

	private exSprite[]		m_Lights;
	/// <summary>
	/// Count of callers that want the fire lit; only the first on and the last off change what is
	/// shown.
	/// </summary>
	private int				m_FireRefCount;
	/// <summary>
	/// One count per LIGHT group, used the same way as m_FireRefCount.
	/// </summary>
	private int[]			LightRefCount = new int[(int)LIGHT.NUM];

	[SerializeField]
	private List<RoutineParam>		paramList;

	[SerializeField] private List<GameObject>	m_CloseDoorObjects;
	[SerializeField] private List<GameObject>	m_OpenDoorObjects;
	/// <summary>
	/// Pending OpenDoor calls; the doors close again only when this returns to zero.
	/// </summary>
	private int								m_OpenDoorRequestCount;
	[SerializeField] private List<ParticleEmitter>	m_SmokeParticles;

	/// <summary>
	/// Characters that have claimed a routine and not yet finished; SetSmog(false) leaves smoke on
	/// while it is above zero.
	/// </summary>
	private int								m_EnteringCount;
	/// <summary>
	/// Pending animation locks; PlayAnimation and PlayTapAnimation do nothing while it is positive.
	/// </summary>
	private int								m_LockRequestCount;

	[SerializeField] private List<GameObject>	m_CloseWindowObjects;
	[SerializeField] private List<GameObject>	m_OpenWindowObjects;

	[SerializeField] private List<string>	m_PhenomAnimationNames;
	[SerializeField] private List<string>	m_FeverAnimationNames;
	[SerializeField] private List<Animation>	tapAnimations;
	[SerializeField] private float	m_ExitRoomInterval = 1.0f;
	private float							m_LastExitTime;
	[SerializeField] private List<GameObject>	m_PhenomObjects;

	/// <summary>
	/// Bit n set means the routine with index n is in use.
	/// </summary>
	private int		m_UseMask;

	private Animation	decoAnimation;
	
	static List<WinterDollHouse>	decoHouses = new List<WinterDollHouse>();
	/// <summary>
	/// Picks uniformly among registered houses that are still alive, fixed in place and have a free
	/// slot; returns null when none qualify.
	/// </summary>
	public static	WinterDollHouse	GetRandomDecoHouse()
	{
		if ( decoHouses.Count == 0 )
			return null;

		var candidates = decoHouses.Where(house => house != null && house.objManager != null && house.objManager.IsFixed() && !house.IsAllBusy()).ToArray();
		if ( candidates.Length <= 0 )
			return null;

		return candidates[UnityEngine.Random.Range(0, candidates.Length)];
	}

	public override UnityEngine.Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints.ToArray());
	}

	public override bool IsBusy( )
	{
		return m_UseMask != 0;
	}

	public override bool IsAllBusy( )
	{
		// Mask with one bit per entry point, for example 3 entry points give 0b111 = 7, so the
		// house is full only when all of those bits are set.
		int all = (1 << m_EntryPoints.Count) - 1;
		return (m_UseMask & all) == all;
	}

	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		return (m_UseMask & (1 << entryPointIndex)) != 0;
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy( );
	}

	/// <summary>
	/// Returns null unless a randomly chosen routine is free and the character stands near that
	/// routine's exit point, so a call can fail even while other routines are free.
	/// </summary>
	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		if ( IsAllBusy() )
			return null;

		// Character position relative to the house, so it can be compared with the routine's
		// untransformed points.
		Vector3 charaPos = chara.transform.localPosition - (transform.localPosition );

		var _param = ArrayUtility_.RandomElement(paramList);
		int index = _param.index;

		// Bit n of m_UseMask marks routine n as in use; the routine's own index, not its list
		// position, picks the bit.
		int mask = 1 << index;
		if ( (m_UseMask & mask) != 0 )
			return null;

		// Work on a copy so the transforms below do not touch the entries stored in paramList.
		RoutineParam param = _param.Clone() as RoutineParam;
		// The character must be within about 0.71 units of the exit point (squared distance 0.5),
		// measured before the points are transformed.
		if ( ( RevisionTurn(param.exitPoint) - charaPos ).sqrMagnitude > 0.5f )
			return null;

		// The slot is claimed only after every check passes, so a null return leaves no state
		// behind.
		m_UseMask |= mask;
		m_EnteringCount++;

		param.entryPoint = TransformPoint(param.entryPoint);
		param.thresholdPoint = TransformPoint(param.thresholdPoint);
		param.exitPoint = TransformPoint(param.exitPoint);
		_NormalizePositions(param.actionRoute1);
		_NormalizePositions(param.actionRoute2);
		_NormalizePositions(param.actionRoute3);

		// Carried in the param so the caller can hand it back to Finish to free exactly this bit.
		param.useMask = mask;

		return CreateParam(CharacterState.Decoparts_WinterDollHouse, param);
	}

	void _NormalizePositions( Vector3 pos )
	{
		pos = TransformPoint(pos);
	}

	void _NormalizePositions( List<Vector3> poses )
	{
		for ( int i=0; i<poses.Count; i++) {
			poses[i] = TransformPoint(poses[i]);
		}	
	}

	/// <summary>
	/// Clears the given bits and drops the entering count; smoke stops only when the count reaches
	/// zero.
	/// </summary>
	public void Finish( int useMask )
	{
		m_UseMask &= ~useMask;
		m_EnteringCount--;
		SetSmog(false);
	}

	/// <summary>
	/// Stops whatever is playing, then plays one of the first two phenom clips at even odds; the
	/// "___turn" name is used when IsTurned() is true.
	/// </summary>
	public void PlayPhenomAnimation()
	{
		if (decoAnimation != null && m_PhenomAnimationNames.Count > 0) {
			if (decoAnimation.isPlaying) {
				decoAnimation.Stop();
			}
			if (UnityEngine.Random.value > 0.5f) {
				if (IsTurned()) {
					decoAnimation.Play(m_PhenomAnimationNames[0] + "___turn");
				} else {
					decoAnimation.Play(m_PhenomAnimationNames[0]);
				}
			} else {
				if (IsTurned()) {
					decoAnimation.Play(m_PhenomAnimationNames[1] + "___turn");
				} else {
					decoAnimation.Play(m_PhenomAnimationNames[1]);
				}
			}
		}
	}

	public void PlayFeverAnimation()
	{
		if (decoAnimation != null && m_FeverAnimationNames.Count > 0) {
			if (decoAnimation.isPlaying) {
				decoAnimation.Stop();
			}
			if (IsTurned()) {
				decoAnimation.Play(m_FeverAnimationNames[0] + "___turn");
			} else {
				decoAnimation.Play(m_FeverAnimationNames[0]);
			}
		}
	}

	public override bool IsAnimationEnable()
	{
		return !IsBusy( );
	}

	/// <summary>
	/// Each lock call must be matched by one isLock=false call, or animations stay blocked.
	/// </summary>
	public void RequestLockAnimation(bool isLock = true)
	{
		if (isLock) {
			m_LockRequestCount++;
		} else {
			m_LockRequestCount--;
		}
	}

	protected override void Awake()
	{
		base.Awake();
	
		m_UseMask = 0;
		m_EnteringCount = 0;

		decoHouses.Add(this);

		decoAnimation = GetComponent<Animation>();
		// m_Lights follows child order under Object/LightParent; LightActive indexes it up to 8,
		// so at least nine sprites are expected there.
		m_Lights = transform.FindChild("Object/LightParent").GetComponentsInChildren<exSprite>();
		Clear();
	}
	
	protected override void OnChangePosition()
	{
		Clear();
	}
	protected override void OnChangeTurn()
	{
		Clear();
	}

	/// <summary>
	/// Puts the house back to its idle look: roof snow shown, slide clip rewound and frozen, state
	/// READY, fire and all lights off with their counts zeroed, futon shown and kotatsu base shown.
	/// </summary>
	void Clear()
	{
		if(m_SnowSlide != null) {
			m_SnowSlide.SetActive( true );
		}

		if( m_SnowSildeAnim != null ) {
			m_SnowSildeAnim.Stop();
			if( m_SnowSildeAnim != null ) {
				m_SnowSildeAnim["RoofSnowFall"].normalizedTime = 0f;
				m_SnowSildeAnim["RoofSnowFall"].time  = 0f;
				m_SnowSildeAnim["RoofSnowFall"].speed = 0f;
			}
			exSprite sprite = m_SnowSildeSprite;
			if( sprite != null ) {
				sprite.color = new Color( 1f, 1f, 1f, 1f );
			}
			m_SnowSildeAnim.gameObject.SetActive( false );
		}

		m_State = STATE.READY;
		m_WaitTime = 0f;

		m_FireRefCount = 0;
		FireAct( false );
		for( int i=0; i<m_Lights.Length; i++) {
			m_Lights[i].gameObject.SetActive(false);
		}
		for( int j=0; j<LightRefCount.Length; j++) {
			LightRefCount[j] = 0;
		}

		FutonAct( true );
		KotatsuAct( true );
	}

	public void FutonAct( bool act )
	{
		if( m_FutonObj != null ) {
			m_FutonObj.SetActive( act );
		}
	}

	/// <summary>
	/// Reference counted: two on calls followed by one off call leave the count at 1 and the fire
	/// lit, and extra off calls clamp the count at 0.
	/// </summary>
	public void FireAct( bool act )
	{
		if( m_FireObj != null ) {
			if( act == true ) {
				m_FireRefCount++;
				if( m_FireRefCount == 1 ) {
					if( m_ParticleSmoke != null ) {
						m_ParticleSmoke.emit = true;
					}
					m_FireObj.SetActive( act );
				}
			} else {
				m_FireRefCount--;
				if( m_FireRefCount <= 0 ) {
					m_FireRefCount = 0;
					if( m_ParticleSmoke != null ) {
						m_ParticleSmoke.emit = false;
					}
					m_FireObj.SetActive( act );
				}
			}
		}
	}

	void OnDestroy()
	{
		decoHouses.Remove(this);
	}

	/// <summary>
	/// Adds the per-character z offset for index; an index past the end of offsetOfEachChara gets
	/// no offset.
	/// </summary>
	private Vector3 AdjustPos(Vector3 pos, int index)
	{
		float offset = 0;

		if (index < offsetOfEachChara.Length){
			offset = offsetOfEachChara.ElementAtOrDefault(index);
		}

		pos.z += offset;

		return pos;
	}

	private List<Vector3> AdjustPosList(List<Vector3> posList, int index)
	{
		List<Vector3> positionList = new List<Vector3>();

		foreach(Vector3 pos in posList){
			positionList.Add(AdjustPos(pos, index));
		}

		return positionList;
	}

	private Vector3[] AdjustPosArray(Vector3[] array, int index)
	{
		Vector3[] output = new Vector3[array.Length];

		for (int i=0; i<array.Length; i++){
			output[i] = AdjustPos(array[i], index);
		}
		
		return output;
	}

	/// <summary>
	/// Opens every time it is called, but each call must be matched by a CloseDoor before the doors
	/// shut.
	/// </summary>
	public void OpenDoor()
	{
		m_CloseDoorObjects.ForEach(o => o.SetActive(false));
		m_OpenDoorObjects.ForEach(o => o.SetActive(true));
		m_OpenDoorRequestCount++;
	}

	public void CloseDoor()
	{
		m_OpenDoorRequestCount--;

		if (m_OpenDoorRequestCount == 0) {
			m_CloseDoorObjects.ForEach(o => o.SetActive(true));
			m_OpenDoorObjects.ForEach(o => o.SetActive(false));
		}
	}

	/// <summary>
	/// Forces doors shut and smoke off, whatever the pending counts are.
	/// </summary>
	public void ResetDoor()
	{
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObjects.ForEach(o => o.SetActive(true));
		m_OpenDoorObjects.ForEach(o => o.SetActive(false));
		SetSmogForce(false);
	}

	public void ResetPhenomObject()
	{
		if (this.m_PhenomObjects.Count > 0) {
			m_PhenomObjects.ForEach(o => o.SetActive(false));
		}
		if (decoAnimation.isPlaying) {
			decoAnimation.Stop();
		}
	}

	public void OpenWindow()
	{
		m_CloseWindowObjects.ForEach(o => o.SetActive(false));
		m_OpenWindowObjects.ForEach(o => o.SetActive(true));
	}

	public void CloseWindow()
	{
		m_CloseWindowObjects.ForEach(o => o.SetActive(true));
		m_OpenWindowObjects.ForEach(o => o.SetActive(false));
	}

	/// <summary>
	/// Turning smoke on always applies; turning it off applies only when no character is inside.
	/// </summary>
	public void SetSmog(bool isEnable)
	{
		m_SmokeParticles.ForEach(smoke =>
			{
				if(isEnable){
					smoke.emit = true;
				}else if (!isEnable && m_EnteringCount == 0){
					smoke.emit = false;
				}
			});
	}

	void SetSmogForce(bool isEnable)
	{
		m_SmokeParticles.ForEach(smoke =>
			{
				smoke.emit = isEnable;
			});
	}

	/// <summary>
	/// Lets at most one exit through per interval. With an interval of 1.0, a call at 3.2 s
	/// succeeds, one at 3.9 s fails (0.7 s later), and one at 4.3 s succeeds (1.1 s after the last
	/// success).
	/// </summary>
	public bool CanExitRoom()
	{
		if (Time.time - m_LastExitTime > m_ExitRoomInterval) {
			m_LastExitTime = Time.time;
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Stops each tap animation first so every tap restarts it from the beginning.
	/// </summary>
	public override void TapAction()
	{
		base.TapAction();
		if (tapAnimations != null && tapAnimations.Count > 0) {
			for (int i=0;i<tapAnimations.Count;i++) {
				if (tapAnimations[i].isPlaying) {
					tapAnimations[i].Stop();
				}
				tapAnimations[i].Play();
			}
		}
	}

	public void PlayTapAnimation()
	{
		if (!this.IsAnimating() && !IsLockingAnimation()) {
			if (GetComponent<Animation>().GetClip("DecopartsTap") != null) {
				GetComponent<Animation>().Play("DecopartsTap");
			}
			if (GetComponent<Animation>().GetClip("DecopartsTap2") != null) {
				GetComponent<Animation>().Play("DecopartsTap2");
			}
		}
	}

	public void PlayAnimation()
	{
		if (!this.IsAnimating() && !IsLockingAnimation()) {
			// Random.Range with ints excludes the upper bound, so with 4 clips this gives 0 to 2
			// and plays DecoHouse0 to DecoHouse2.
			int index = UnityEngine.Random.Range(0, GetComponent<Animation>().GetClipCount()-1);
			GetComponent<Animation>().Play("DecoHouse" + index);
		}
	}

	/// <summary>
	/// A destroyed component compares equal to null under Unity's equality, so a destroyed house
	/// reports itself as animating and callers skip it.
	/// </summary>
	public bool IsAnimating()
	{
		if (this == null) {
			return true;
		}
		return decoAnimation.isPlaying;
	}

	bool IsLockingAnimation()
	{
		if (m_LockRequestCount > 0) {
			return true;
		} else {
			return false;
		}
	}
	

	//屋根雪.スライドして落ちる
	public void PlaySnowSlide()
	{
		// Ignored unless the previous slide has fully run through FINISH back to READY.
		if( m_State != STATE.READY ) {
			return;
		}
		if( m_SnowSildeAnim != null ) {
			m_SnowSildeAnim.gameObject.SetActive( true );
			exSprite sprite = m_SnowSildeSprite;
			if( sprite != null ) {
				sprite.color = new Color( 1f, 1f, 1f, 1f );
			}
			m_SnowSildeAnim["RoofSnowFall"].speed = 1f;
			m_SnowSildeAnim.Play();
		}
		if( m_SnowSlide != null ) {
			m_SnowSlide.SetActive( false );
		}
		m_State = STATE.SLIDE;
	}

	/// <summary>
	/// Near the end of the clip (95%) it plays the sound and bursts the falling-snow particles;
	/// without that particle emitter the state stays SLIDE.
	/// </summary>
	void	StateSlide()
	{
		if( m_SnowSildeAnim != null && m_SnowSildeAnim.isPlaying ) {
			if( m_SnowSildeAnim["RoofSnowFall"].normalizedTime >= 0.95f ) {
				if( m_SnowFallParticle != null ) {
					EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.BallPool );
					m_SnowFallParticle.ClearParticles();
					m_SnowFallParticle.Emit();
					m_State = STATE.FALL;
				}
			}
		}
	}

	/// <summary>
	/// When the clip reaches its end, the sliding sprite is made fully transparent so only the
	/// falling particles remain visible.
	/// </summary>
	void	StateFall()
	{
		if( m_SnowSildeAnim != null && m_SnowSildeAnim.isPlaying ) {
			if( m_SnowSildeAnim["RoofSnowFall"].normalizedTime >= 1f ) {
				exSprite sprite = m_SnowSildeSprite;
				if( sprite != null ) {
					sprite.color = new Color( 1f, 1f, 1f, 0f );
				}
				m_State = STATE.FINISH;
			}
		}
	}

	/// <summary>
	/// Waits 5 s, then keeps the clip rewound and frozen while raising sprite alpha by deltaTime
	/// each frame, so the fade-in takes about one second before the static roof snow returns and
	/// the state is READY.
	/// </summary>
	void	StateFinish()
	{
		m_WaitTime += Time.deltaTime;
		if( m_WaitTime >= 5f ) {
			if( m_SnowSildeAnim != null ) {
				m_SnowSildeAnim["RoofSnowFall"].normalizedTime = 0f;
				m_SnowSildeAnim["RoofSnowFall"].time  = 0f;
				m_SnowSildeAnim["RoofSnowFall"].speed = 0f;
			}
			exSprite sprite = m_SnowSildeSprite;
			if( sprite != null ) {
				Color color = sprite.color;
				color.a += Time.deltaTime;
				if( color.a >= 1f ) {
					if(m_SnowSlide != null) {
						m_SnowSlide.SetActive( true );
					}
					if( m_SnowSildeAnim != null ) {
						m_SnowSildeAnim.gameObject.SetActive( false );
					}
					m_WaitTime = 0f;
					color.a = 1f;
					m_State = STATE.READY;
				}
				sprite.color = color;
			}
		}
	}

	/// <summary>
	/// READY has no per-frame work; the snow slide only moves after PlaySnowSlide sets SLIDE.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		switch( m_State ) {
		case STATE.SLIDE:	StateSlide();	break;
		case STATE.FALL:	StateFall();	break;
		case STATE.FINISH:	StateFinish();	break;
		}
	}

	float	m_WaitTime;
	STATE	m_State;

	/// <summary>
	/// Counted per group like FireAct; only the 0 to 1 and 1 to 0 transitions toggle sprites. Each
	/// group maps to fixed indices in m_Lights, for example F2_LEFT drives sprites 0, 3 and 4.
	/// </summary>
	public void LightActive( LIGHT index, bool act = true )
	{
		if( act == true ) {
			LightRefCount[(int)index]++;
			if( LightRefCount[(int)index] != 1 )
				return;
		} else {
			LightRefCount[(int)index]--;
			if( LightRefCount[(int)index] > 0 )
				return;
			LightRefCount[(int)index] = 0;
		}
		if( index == LIGHT.F2_LEFT ) {
			m_Lights[0].gameObject.SetActive( act );
			m_Lights[3].gameObject.SetActive( act );
			m_Lights[4].gameObject.SetActive( act );
		}
		if( index == LIGHT.F1_LEFT ) {
			m_Lights[1].gameObject.SetActive( act );
			m_Lights[7].gameObject.SetActive( act );
		}
		if( index == LIGHT.F2_RIGHT ) {
			m_Lights[5].gameObject.SetActive( act );
			m_Lights[6].gameObject.SetActive( act );
			m_Lights[2].gameObject.SetActive( act );
		}
		if( index == LIGHT.F1_RIGHT ) {
			m_Lights[8].gameObject.SetActive( act );
		}
	}

	/// <summary>
	/// True shows the base kotatsu and hides the kotatsu object and its mask; false does the
	/// reverse.
	/// </summary>
	public void KotatsuAct( bool act )
	{
		if( m_KotatsuObj != null ) {
			m_KotatsuObj.SetActive( !act );
		}
		if( m_KotatsuMaskObj != null ) {
			m_KotatsuMaskObj.SetActive( !act );
		}
		if( m_KotatsuObjBase != null ) {
			m_KotatsuObjBase.SetActive( act );
		}
	}
}
