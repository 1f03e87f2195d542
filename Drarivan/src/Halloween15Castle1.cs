/*
 * Lets characters use a castle decoration through numbered entry slots, and drives its doors,
 * windows, lights, smoke and animations while they do. IsUsable claims a free entry point near a
 * character, sets that slot's bit in m_UseMask, raises m_EnteringCount and returns a converted
 * copy of the matching route; Finish later clears the bit and lowers the count. Door opening and
 * animation locking are counted, so each OpenDoor is paired with a CloseDoor and each lock request
 * with an unlock. Lights and smoke switch off only once no character is counted inside, while
 * ResetDoor forces everything closed and off. A static list of live castles lets
 * GetRandomDecoHouse pick one that still has a free slot.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class Halloween15Castle1 : DecopartsManager
{
	/// <summary>
	/// Chosen in IsUsable from the slot index: window slots come first, then entering slots, then
	/// riding slots.
	/// </summary>
	public enum ActionType
	{
		RIDE			= 0,
		WINDOW,
		ENTERING,
	}

	/// <summary>
	/// Route template in the castle's own coordinates; IsUsable clones it for each character before
	/// offsetting and converting its points.
	/// </summary>
	[Serializable]
	public class EnteringAndWindow : System.ICloneable
	{
		public List<Vector3>	toDoorPoints;
		public List<Vector3>	thresholdPoints;
		public Vector3 			stayPoint;
		public Vector3			windowFromPoint;
		public Vector3			windowThresholdPoint;
		public Vector3 			windowToPoint;
		public bool				isLieProne	= false;
		public int	minViewSec				= 10;
		public int	maxViewSec				= 30;
		
		/// <summary>
		/// MemberwiseClone copies the Vector3 fields but shares the lists with the template, so
		/// callers replace the lists with new ones rather than editing them in place.
		/// </summary>
		public object Clone ()
		{
			return this.MemberwiseClone ();
		}
	}
	
	[Serializable]
	public class Entering : System.ICloneable
	{
		public List<Vector3>	toDoorPoints;
		public List<Vector3>	thresholdPoints;
		public Vector3 			stayPoint;
		public int	minStaySec				= 3;
		public int	maxStaySec				= 5;
		
		public object Clone ()
		{
			return this.MemberwiseClone ();
		}
	}
	
	[Serializable]
	public class Riding : System.ICloneable
	{
		/// <summary>
		/// Shared with the template after Clone, so AdjustPosArray builds a new array instead of
		/// writing into this one.
		/// </summary>
		public Vector3[]	landingPoints;
		public Vector3		sleepPoint;
		public int	minSleepSec				= 10;
		public int	maxSleepSec				= 30;

		public object Clone ()
		{
			return this.MemberwiseClone ();
		}
	}

	/// <summary>
	/// Result of IsUsable for one character; useMask holds the single bit of the claimed slot, and
	/// passing it to Finish frees that slot.
	/// </summary>
	public class RoutineParam
	{
		public  int     	index;
		public  int     	useMask;
		public  Vector3		entryPoint;
		public  ActionType	actionType;
		public  EnteringAndWindow	enteringAndWindowParams;
		public  Entering		enteringParams;
		public  Riding		ridingParams;
	}

	/// <summary>
	/// Per-slot z offset that AdjustPos adds; slot indexes past its end get no offset.
	/// </summary>
	[SerializeField] private float[] offsetOfEachChara	= new float[MAX_ACTION_COUNT];

	[SerializeField] private static int MAX_ENTERING_AND_WINDOW_COUNT					= 1;
	[SerializeField] private static int MAX_ENTERING_COUNT								= 2;
	[SerializeField] private static int MAX_RIDING_COUNT								= 0;
	/// <summary>
	/// Static initializers run in textual order, so this sums the three counts above: 1 + 2 + 0 = 3
	/// slots.
	/// </summary>
	private static int MAX_ACTION_COUNT = MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT + MAX_RIDING_COUNT;
	
	[SerializeField] private List<Vector3> m_EntryPoints								= null; 
	[SerializeField] private EnteringAndWindow   m_EnteringAndWindowParam     = null;
	[SerializeField] private Entering   m_EnteringParam     = null;
	[SerializeField] private Riding   m_RidingParam     = null;

	[SerializeField] private List<GameObject> m_CloseDoorObjects						= null;
	[SerializeField] private List<GameObject> m_OpenDoorObjects							= null;

	[SerializeField] private List<GameObject> m_LightOnObjects							= null;
	[SerializeField] private List<GameObject> m_LightOffObjects							= null;
	[SerializeField] private List<ParticleEmitter> m_SmokeParticles						= null;

	[SerializeField] private List<GameObject> m_CloseWindowObjects						= null;
	[SerializeField] private List<GameObject> m_OpenWindowObjects						= null;

    [SerializeField] private List<string>	m_PhenomAnimationNames                      = null;
    [SerializeField] private List<string>   m_FeverAnimationNames                       = null;     //!< フィーバー出現演出のアニメーション名称

    [SerializeField] private List<Animation>	tapAnimations                           = null;

    [SerializeField] private List<GameObject> m_PhenomObjects                           = null;     //!< 演出用非表示オブジェクト
	/// <summary>
	/// Number of OpenDoor calls not yet matched by CloseDoor; the door closes only when it returns
	/// to zero.
	/// </summary>
	private int m_OpenDoorRequestCount	= 0;
	/// <summary>
	/// Characters currently holding a slot; SetLight(false) and SetSmog(false) have no effect while
	/// this is above zero.
	/// </summary>
	private int m_EnteringCount			= 0;
	private int m_LockRequestCount		= 0;

	private float	m_LastExitTime		= 0.0f;
	[SerializeField]
	private float	m_ExitRoomInterval	= 1.0f;

	/// <summary>
	/// Bit i is set while entry slot i is taken.
	/// </summary>
	private int		m_UseMask			= 0;
	
	/// <summary>
	/// Shared by every castle: Awake adds each instance and OnDestroy removes it, so the list holds
	/// only live ones.
	/// </summary>
	private static List<Halloween15Castle1> decoHouses = new List<Halloween15Castle1>();
	
    private Animation decoAnimation = null;

	public override Vector3[] GetEntryPoints ()
	{
		return RevisionTurn (m_EntryPoints.ToArray());
	}
	
	public override bool IsBusy ()
	{
		return m_UseMask != 0;
	}
	
	public override bool IsAllBusy ()
	{
		// One bit per entry point: 3 points give (1 << 3) - 1 = 7, binary 111, so the castle
		// counts as all busy only when every point's bit is set.
		int all = (1 << m_EntryPoints.Count) - 1;
		return (m_UseMask & all) == all;
	}
	
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (m_UseMask & (1 << entryPointIndex)) != 0;
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	/// <summary>
	/// Each call counts one character out, whatever bits useMask holds; the count drops before
	/// SetLight and SetSmog so the last character to leave switches lights and smoke off.
	/// </summary>
	public void Finish(int useMask)
	{
		m_UseMask &= ~useMask;
		--m_EnteringCount;
		
		SetLight(false);
		SetSmog(false);
	}

	protected override void Awake ()
	{
		base.Awake ();
		m_UseMask = 0;
		m_EnteringCount = 0;

		decoHouses.Add (this);
		
        decoAnimation = gameObject.GetComponent<Animation>();
	}
	
	void OnDestroy ()
	{
		decoHouses.Remove (this);
	}
	
	public static Halloween15Castle1 GetRandomDecoHouse ()
	{
		if (decoHouses.Count == 0)
		{
			return null;
		}
		
		// A destroyed castle compares equal to null through Unity's overloaded equality, so it is
		// skipped, as are castles without objManager, not yet fixed, or with every slot taken.
		Halloween15Castle1[] boothArray		= decoHouses.Where ((house) => {
			if (house == null)			return false;
			if (house.objManager == null)	return false;
			if (!house.objManager.IsFixed ())	return false;
			return !house.IsAllBusy ();
		}).ToArray ();
		if (boothArray.Length <= 0)			return null;
		
		// The integer Random.Range excludes its upper bound, so any index from 0 to Length - 1 can
		// be picked.
		return boothArray [UnityEngine.Random.Range (0, boothArray.Length)];
	}
	
	protected override DecopartsManager.Param IsUsable (Character chara)
	{
		if (IsAllBusy())			return null;
		
		// Character position relative to the castle, tested against each turn-corrected entry
		// point by squared distance, which avoids a square root.
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		
		// Slots are tried in index order and the first free one in reach is claimed; with counts
		// 1, 2 and 0, index 0 gets the window route and indexes 1 and 2 the entering route. Each
		// tried index reads m_EntryPoints[i], so the list is expected to hold at least
		// MAX_ACTION_COUNT points.
		for (int i = 0; i < MAX_ACTION_COUNT; i++)
		{
			if (IsBusyByEntryPoint(i))		continue;
			
			Vector3 entryPoint	= RevisionTurn (m_EntryPoints[i]);
			if ((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)	continue;
			
			
			RoutineParam	param		= new RoutineParam ();
			param.useMask 	= 1 << i;
			param.entryPoint	= TransformPoint (m_EntryPoints [i]);
			
			if (i < MAX_ENTERING_AND_WINDOW_COUNT)
			{
				param.actionType = ActionType.WINDOW;	
				// Working on a clone keeps the offsets and conversion below out of the serialized
				// template.
				param.enteringAndWindowParams	= (EnteringAndWindow)m_EnteringAndWindowParam.Clone ();
				// 建物ごとに差を出すために補正をかける
				param.enteringAndWindowParams.toDoorPoints = AdjustPosList(param.enteringAndWindowParams.toDoorPoints, i);
				// Offsets are added before the conversion below, so they shift the template's
				// coordinates rather than converted ones.
				param.enteringAndWindowParams.thresholdPoints = AdjustPosList(param.enteringAndWindowParams.thresholdPoints, i);
				param.enteringAndWindowParams.stayPoint = AdjustPos(param.enteringAndWindowParams.stayPoint, i);	
				param.enteringAndWindowParams.windowFromPoint = AdjustPos(param.enteringAndWindowParams.windowFromPoint, i);	
				param.enteringAndWindowParams.windowThresholdPoint = AdjustPos(param.enteringAndWindowParams.windowThresholdPoint, i);	
				param.enteringAndWindowParams.windowToPoint = AdjustPos(param.enteringAndWindowParams.windowToPoint, i);	

				// ワールド座標に変換
				param.enteringAndWindowParams.toDoorPoints	= TransformPointList (param.enteringAndWindowParams.toDoorPoints);
				param.enteringAndWindowParams.thresholdPoints	= TransformPointList (param.enteringAndWindowParams.thresholdPoints);
				param.enteringAndWindowParams.stayPoint			= TransformPoint (param.enteringAndWindowParams.stayPoint);
				param.enteringAndWindowParams.windowFromPoint 	= TransformPoint (param.enteringAndWindowParams.windowFromPoint);				
				param.enteringAndWindowParams.windowThresholdPoint	= TransformPoint (param.enteringAndWindowParams.windowThresholdPoint);		
				param.enteringAndWindowParams.windowToPoint			= TransformPoint (param.enteringAndWindowParams.windowToPoint);	
			}
			else if (i < MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT)
			{
				param.actionType = ActionType.ENTERING;		
				param.enteringParams	= (Entering)m_EnteringParam.Clone ();
				// 建物ごとに差を出すために補正をかける
				param.enteringParams.toDoorPoints = AdjustPosList(param.enteringParams.toDoorPoints, i);
				param.enteringParams.thresholdPoints = AdjustPosList(param.enteringParams.thresholdPoints, i);
				param.enteringParams.stayPoint = AdjustPos(param.enteringParams.stayPoint, i);	
	
				// ワールド座標に変換
				param.enteringParams.toDoorPoints	= TransformPointList (param.enteringParams.toDoorPoints);
				param.enteringParams.thresholdPoints	= TransformPointList (param.enteringParams.thresholdPoints);
				param.enteringParams.stayPoint			= TransformPoint (param.enteringParams.stayPoint);
			}
			else if (i < MAX_ENTERING_AND_WINDOW_COUNT + MAX_ENTERING_COUNT + MAX_RIDING_COUNT)
			{
				param.actionType = ActionType.RIDE;
				param.ridingParams	= (Riding)m_RidingParam.Clone ();
				// 建物ごとに差を出すために補正をかける
				param.ridingParams.landingPoints = AdjustPosArray(param.ridingParams.landingPoints, i);
				param.ridingParams.sleepPoint = AdjustPos(param.ridingParams.sleepPoint, i);
	
				// ワールド座標に変換
				param.ridingParams.landingPoints	= TransformPoint (param.ridingParams.landingPoints);
				param.ridingParams.sleepPoint			= TransformPoint (param.ridingParams.sleepPoint);		
			}

			// The slot is marked and the count raised only once its parameters are built; Finish
			// undoes both.
			m_UseMask |= param.useMask;
			++m_EnteringCount;
			
			return CreateParam(CharacterState.Decoparts_Halloween15Castle1, param);
		}
		
		//大丈夫だと思うけどいちおう
		return null;
	}

	private bool _IsXmas2015GlitterCastle()
	{
		return  gameObject.name.ToString() == "XMAS2015GLITTERCASTLE";
	}

    public void PlayPhenomAnimation()
    {
        // Random.value above 0.5 plays the first name, otherwise the second, so both entries are
        // read.
        if (decoAnimation != null && m_PhenomAnimationNames.Count > 0)
		{
			if (decoAnimation.isPlaying)
			{
				decoAnimation.Stop();	
			}
			
			if(UnityEngine.Random.value > 0.5f)
			{	
                // When the castle is turned, the clip with the ___turn suffix is played instead.
                if (IsTurned())
                {
                    decoAnimation.Play(m_PhenomAnimationNames[0] + "___turn");
                }
                else
                {
                    decoAnimation.Play(m_PhenomAnimationNames[0]);
                }
			}
			else
			{
                if (IsTurned())
                {
                    decoAnimation.Play(m_PhenomAnimationNames[1] + "___turn");
                }
                else
                {
                    decoAnimation.Play(m_PhenomAnimationNames[1]);
                }
			}
        }
    }
    
    public void PlayFeverAnimation()
    {
        // Only the first fever name is ever played.
        if (decoAnimation != null && m_FeverAnimationNames.Count > 0)
        {
            if (decoAnimation.isPlaying)
            {
                decoAnimation.Stop();
            }

            // ターンしてるとき用アニメ
            if (IsTurned())
            {
                decoAnimation.Play(m_FeverAnimationNames[0] + "___turn");
            }
            else
            {
                decoAnimation.Play(m_FeverAnimationNames[0]);
            }
        }
    }
    
	public override bool IsAnimationEnable ()
	{
		// Animations are allowed only while no slot is taken.
		return !IsBusy ();
	}

	/// <summary>
	/// Requests nest: PlayTapAnimation and PlayAnimation stay blocked until every lock has been
	/// matched by an unlock.
	/// </summary>
	public void RequestLockAnimation(bool isLock)
	{
		if (isLock)
		{
			m_LockRequestCount++;
		}
		else
		{
			m_LockRequestCount--;
		}
	}

	/// <summary>
	/// Example: with offsetOfEachChara[1] = 0.5, position (1, 0, 2) for slot 1 becomes (1, 0, 2.5);
	/// x and y never change.
	/// </summary>
	private Vector3	AdjustPos(Vector3 pos, int index)
	{
		float	offsetOfChara	= 0.0f;
		if (index < offsetOfEachChara.Length)
		{
			offsetOfChara = offsetOfEachChara.ElementAtOrDefault(index);
		}
		pos.z += offsetOfChara;
		
		return pos;
	}
	
	private List<Vector3>	AdjustPosList(List<Vector3> posList, int index)
	{
		// Builds a new list so the list shared through Clone with the template is left untouched.
		List<Vector3> ret= new List<Vector3>();
		
		foreach (Vector3 pos in posList)
		{
			ret.Add(AdjustPos(pos,index));
		}
		
		return ret;
	}
	
	private Vector3[]	AdjustPosArray(Vector3[] array, int index)
	{
		Vector3[] ret= new Vector3[array.Length];
		for (int i=0;i < array.Length;i++)
		{
			ret[i] = AdjustPos(array[i],index);
		}
		
		return ret;
	}

	// 入口の扉
	public void OpenDoor()
	{
		// Opening always shows the open door, and the counter records one more caller wanting it
		// open.
		m_CloseDoorObjects.ForEach ((o) => o.SetActive (false));
		m_OpenDoorObjects.ForEach ((o) => o.SetActive (true));

		++m_OpenDoorRequestCount;
	}
	
	public void CloseDoor()
	{
		// After two OpenDoor calls, the first CloseDoor leaves the count at 1 and the door open;
		// only the second closes it.
		--m_OpenDoorRequestCount;
		if (m_OpenDoorRequestCount == 0)
		{
			m_CloseDoorObjects.ForEach ((o) => o.SetActive (true));
			m_OpenDoorObjects.ForEach ((o) => o.SetActive (false));
		}
	}
	
	public void ResetDoor()
	{
		// Zeroing the counter drops pending opens, and the forced setters ignore m_EnteringCount,
		// so the castle ends closed and dark even with characters still counted inside.
		m_OpenDoorRequestCount = 0;
		
		m_CloseDoorObjects.ForEach ((o) => o.SetActive (true));
		m_OpenDoorObjects.ForEach ((o) => o.SetActive (false));
	
		SetLightForce(false);
		SetSmogForce(false);
	}
	
	public void ResetPhenomObject()
	{
		if (m_PhenomObjects.Count > 0)
		{
			m_PhenomObjects.ForEach ((o) => o.SetActive (false));
		}

        if (decoAnimation.isPlaying)
        {
            decoAnimation.Stop();
        }
	}	
		

	// 窓
	public void OpenWindow()
	{
		// Unlike the door, windows are not counted: one CloseWindow closes them however many
		// OpenWindow calls came before.
		m_CloseWindowObjects.ForEach ((o) => o.SetActive (false));
		m_OpenWindowObjects.ForEach ((o) => o.SetActive (true));
	}
	
	public void CloseWindow()
	{
		m_CloseWindowObjects.ForEach ((o) => o.SetActive (true));
		m_OpenWindowObjects.ForEach ((o) => o.SetActive (false));
	}

	// エフェクト
	public void SetLight(bool isEnable)
	{
		// Turning on always applies; turning off is ignored while any character is still counted
		// as entering.
		if (isEnable)
		{
			
			m_LightOnObjects.ForEach ((o) => o.SetActive (true));
			m_LightOffObjects.ForEach ((o) => o.SetActive (false));
		}
		else if (!isEnable && m_EnteringCount == 0)
		{

			m_LightOnObjects.ForEach ((o) => o.SetActive (false));
			m_LightOffObjects.ForEach ((o) => o.SetActive (true));
		}
	}
	
	private void SetLightForce(bool isEnable)
	{	
		m_LightOnObjects.ForEach ((o) => o.SetActive (isEnable));
		m_LightOffObjects.ForEach ((o) => o.SetActive (!isEnable));
	}
	
	public void SetSmog(bool isEnable)
	{
		// Same rule as SetLight: emission starts at once but stops only when m_EnteringCount is
		// zero.
		m_SmokeParticles.ForEach ((smoke) => {
			if (isEnable)
			{
				smoke.emit = true;
			}
			else if (!isEnable && m_EnteringCount == 0)
			{
				smoke.emit = false;
			}
		});
	}
	
	private void SetSmogForce(bool isEnable)
	{
		m_SmokeParticles.ForEach ((smoke) => {
			smoke.emit = isEnable;
		});
	}
	
	public bool	CanExitRoom()
	{
		// Throttles exits: with an interval of 1.0 and a last exit at 10.0, a call at 10.5 returns
		// false and one at 11.2 returns true and records 11.2.
		if (Time.time - m_LastExitTime > m_ExitRoomInterval)
		{
			m_LastExitTime = Time.time;
			return true;
		}
		
		return false;
	}	
	
	// タップイベントを受け取る
	public override void TapAction ()
	{
		base.TapAction ();
		
		// 演出を再生したい	
		if (tapAnimations != null)
		{
			if (tapAnimations.Count > 0)
			{
				for (int i = 0; i < tapAnimations.Count; i++) 
				{
					// Stopping first makes each tap restart its animation from the beginning.
					if (tapAnimations [i].isPlaying)
					{
						tapAnimations [i].Stop ();
					}
					tapAnimations [i].Play ();
				}
			}
		}
	}
    const string kStrTapAnimationName   = "DecopartsTap";   // アニメーション名
    const string kStrTapAnimationName2  = "DecopartsTap2";   // アニメーション名
    /// <summary>
    /// タップアニメーション再生
    /// </summary>
    public void PlayTapAnimation()
    {
        if (!IsAnimating() && !IsLockingAnimation())
        {
            // Each tap clip is played only if the component holds a clip by that name.
            if(gameObject.GetComponent<Animation>().GetClip(kStrTapAnimationName) != null)
                gameObject.GetComponent<Animation>().Play(kStrTapAnimationName);	
            if(gameObject.GetComponent<Animation>().GetClip(kStrTapAnimationName2) != null)
                gameObject.GetComponent<Animation>().Play(kStrTapAnimationName2);	
        }
    }
	
	
	// アニメーションの再生
	public void PlayAnimation()
	{
		if (!IsAnimating() && !IsLockingAnimation())
		{
			// The integer Random.Range excludes its upper bound, so with 4 clips the index is 0, 1
			// or 2 and the clip played is DecoHouse0 to DecoHouse2.
			int index = UnityEngine.Random.Range(0,gameObject.GetComponent<Animation> ().GetClipCount()-1);
			gameObject.GetComponent<Animation> ().Play("DecoHouse" + index);
		}
	}
	
	public bool IsAnimating()
	{
		// Unity's overloaded equality makes a destroyed castle equal null; reporting it as
		// animating makes the play methods skip it.
		if (this == null)		return true;
		
        return decoAnimation.isPlaying;
	}
	
	private bool IsLockingAnimation()
	{
		return (m_LockRequestCount > 0);
	}

}
