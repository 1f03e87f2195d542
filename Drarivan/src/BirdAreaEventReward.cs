/*
 * Drives a decoration whose look follows a reward state read from BirdAreaEventUtil. Each Update
 * compares the current state with the one from the previous frame. On entering LEVEL5 it resets
 * the scene objects and starts looping small-bird and peacock animation coroutines; on entering
 * LEVEL4 it only resets them. The three reset methods, always called together by ObjectReset,
 * decide per state which birds and thickets are visible. Only one character can use the decoration
 * at a time: IsUsable sets m_IsUsing, Finish clears it, and every busy query returns that flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial class BirdAreaEventReward : DecopartsManager
{
	[SerializeField]
	public Birds m_Birds = new Birds();

	[SerializeField]
	public Vector3 m_EntryPoint;

	[SerializeField]
	public ReadyParam m_ReadyParam;

	[SerializeField]
	public List<Animation> m_Thickets;

	[SerializeField]
	private List<RoutineParam> m_ParamList;

	/// <summary>
	/// Single-user flag, set by IsUsable and cleared by Finish and Initialize; all busy checks,
	/// GetEntryPoints and PlayTapAnimation read it.
	/// </summary>
	private bool m_IsUsing = false;

	/// <summary>
	/// Reward state seen by the previous Update, so the code reacts once on the frame the state
	/// changes rather than on every frame.
	/// </summary>
	private BirdAreaEventUtil.STATE m_PrevState;

	/// <summary>
	/// WAIT and NONE are negative so that LEFT_01 starts at 0; the values from LEFT_01 through
	/// SONG_RIGHT_01 double as indices into m_ActionParamList, and MAX equals their count, 4.
	/// </summary>
	public enum ACTION_TYPE
	{
		NONE = -2,
		WAIT = -1,
		LEFT_01,
		RIGHT_01,
		SONG_LEFT_01,
		SONG_RIGHT_01,
		MAX
	}

	[System.Serializable]
	public class ReadyParam
	{
		public Vector3 lookDirection;
		public float waitTime;
	}

	[System.Serializable]
	public class Birds
	{
		public List<Animation> m_SmallAnimation;
		public exSpriteAnimation m_Peacock;
	}

	[System.Serializable]
	public class RoutineParam
	{
		/// <summary>
		/// Weight of this action: GetNextAction gives it this many slots in its draw table, so a
		/// weight of 0 removes it from selection.
		/// </summary>
		public int actionPercent;

		public ACTION_TYPE actionType;
	}

	[System.Serializable]
	public class ActionParam : System.ICloneable
	{
		public ACTION_TYPE actionType;

		public Vector3 entryPoint;

		public float minActionTime;

		public float maxActionTime;

		public Vector3 exitPoint;

		public int index;

		public int useMask;

		private static Vector3 PosClone(Vector3 pos)
		{
			return new Vector3(pos.x, pos.y, pos.z);
		}

		/// <summary>
		/// Returns a copy so callers can change the entry and exit points without touching the
		/// serialized list entry.
		/// </summary>
		public object Clone()
		{
			ActionParam actionParam = (ActionParam)MemberwiseClone();
			actionParam.entryPoint = PosClone(entryPoint);
			actionParam.exitPoint = PosClone(exitPoint);
			return actionParam;
		}
	}

	[SerializeField]
	public List<ActionParam> m_ActionParamList;

	/// <summary>
	/// Draw table built on the first call to GetNextAction, mapping consecutive integer keys from 0
	/// to action types.
	/// </summary>
	private Dictionary<int, ACTION_TYPE> m_CachedActionPer;

	/// <summary>
	/// Entry points are offered only while idle and in LEVEL5; null otherwise tells the caller
	/// there is nothing to enter.
	/// </summary>
	public override Vector3[] GetEntryPoints()
	{
		if (m_IsUsing)
		{
			return null;
		}
		if (BirdAreaEventUtil.GetBirdAreaRewardState() != BirdAreaEventUtil.STATE.LEVEL5)
		{
			return null;
		}
		return RevisionTurn(new Vector3[1] { m_EntryPoint });
	}

	public Vector3 GetEntryPoint()
	{
		return TransformPoint(m_EntryPoint);
	}

	public ObjectManager GetObjectManager()
	{
		return objManager;
	}

	public override bool IsBusy()
	{
		return m_IsUsing;
	}

	public override bool IsAllBusy()
	{
		return IsBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return IsBusy();
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish()
	{
		m_IsUsing = false;
	}

	protected override void Awake()
	{
		base.Awake();
		Initialize();
	}

	protected override void Update()
	{
		base.Update();
		// While the object manager reports the object as not fixed, state is reset on every frame.
		if (objManager != null && !objManager.IsFixed())
		{
			Initialize();
		}
		// Both checks compare against last frame's state, so each branch runs once per transition;
		// m_PrevState is updated last so both checks see the same old value.
		if (m_PrevState != BirdAreaEventUtil.STATE.LEVEL5 && BirdAreaEventUtil.GetBirdAreaRewardState() == BirdAreaEventUtil.STATE.LEVEL5)
		{
			ObjectReset();
			BirdsRandomPlay();
			PeacockRandomPlay();
		}
		if (m_PrevState != BirdAreaEventUtil.STATE.LEVEL4 && BirdAreaEventUtil.GetBirdAreaRewardState() == BirdAreaEventUtil.STATE.LEVEL4)
		{
			ObjectReset();
		}
		m_PrevState = BirdAreaEventUtil.GetBirdAreaRewardState();
	}

	protected override void OnChangePosition()
	{
		Initialize();
	}

	protected override void OnChangeTurn()
	{
		Initialize();
	}

	private void Initialize()
	{
		m_IsUsing = false;
		ObjectReset();
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if (IsAllBusy())
		{
			return null;
		}
		BirdAreaEventUtil.STATE birdAreaRewardState = BirdAreaEventUtil.GetBirdAreaRewardState();
		if (birdAreaRewardState != BirdAreaEventUtil.STATE.LEVEL5)
		{
			return null;
		}
		// The turn-adjusted entry point is compared with the character's offset from this object
		// using full 3D squared distance.
		Vector3 charaOffset = chara.transform.localPosition - base.transform.localPosition;
		if ((RevisionTurn(m_EntryPoint) - charaOffset).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
		{
			return null;
		}
		// Claims the decoration before returning; the character's routine must call Finish to
		// release it.
		m_IsUsing = true;
		DecopartsManager.Param param = new DecopartsManager.Param(this, this, CharacterState.EventBreedBirdArea_Free);
		return CreateParam(CharacterState.EventBreedBirdArea_Free, param);
	}

	private void _NormalizePositions(Vector3 pos)
	{
		pos = TransformPoint(pos);
	}

	private void _NormalizePositions(List<Vector3> poses)
	{
		for (int i = 0; i < poses.Count; i++)
		{
			poses[i] = TransformPoint(poses[i]);
		}
	}

	public override bool IsAnimationEnable()
	{
		return !IsBusy();
	}

	public void PlayTapAnimation()
	{
		if (!m_IsUsing && BirdAreaEventUtil.GetBirdAreaRewardState() == BirdAreaEventUtil.STATE.LEVEL5)
		{
			GetComponent<Animation>().Play("DecopartsTap");
		}
	}

	public ACTION_TYPE GetNextAction(ACTION_TYPE prevActionType)
	{
		// Example: entries weighted 30 for LEFT_01 and 70 for RIGHT_01 give keys 0–29 for LEFT_01
		// and 30–99 for RIGHT_01, so a uniform draw picks them about 30% and 70% of the time. The
		// table is built only once, so later changes to m_ParamList are not picked up.
		if (m_CachedActionPer == null)
		{
			m_CachedActionPer = new Dictionary<int, ACTION_TYPE>();
			int totalIndex = 0;
			m_ParamList.ForEach(delegate(RoutineParam o)
			{
				for (int p = 0; p < o.actionPercent; p++)
				{
					m_CachedActionPer.Add(totalIndex, o.actionType);
					totalIndex++;
				}
			});
		}
		int randomIndex = 0;
		// Redraws until the result differs from prevActionType, so the same action never comes
		// twice in a row.
		do
		{
			randomIndex = Random.Range(0, m_CachedActionPer.Count);
		}
		while (m_CachedActionPer[randomIndex] == prevActionType);
		return m_CachedActionPer[randomIndex];
	}

	public void ObjectReset()
	{
		BirdsReset();
		ThicketsReset();
		PeacockReset();
	}

	/// <summary>
	/// The enum value is the list index, so m_ActionParamList must be ordered LEFT_01, RIGHT_01,
	/// SONG_LEFT_01, SONG_RIGHT_01, and WAIT or NONE must not be passed.
	/// </summary>
	public ActionParam GetActionParam(ACTION_TYPE type)
	{
		return (ActionParam)m_ActionParamList[(int)type].Clone();
	}

	public void BirdsReset()
	{
		// LEVEL4 hides the small birds, and LEVEL5 shows them without touching a running action
		// loop; any other state shows them, stops the loop and plays the reset clip.
		if (BirdAreaEventUtil.GetBirdAreaRewardState() == BirdAreaEventUtil.STATE.LEVEL4)
		{
			m_Birds.m_SmallAnimation.ForEach(delegate(Animation s)
			{
				s.gameObject.SetActive(false);
			});
			return;
		}
		if (BirdAreaEventUtil.GetBirdAreaRewardState() == BirdAreaEventUtil.STATE.LEVEL5)
		{
			m_Birds.m_SmallAnimation.ForEach(delegate(Animation s)
			{
				s.gameObject.SetActive(true);
			});
			return;
		}
		m_Birds.m_SmallAnimation.ForEach(delegate(Animation s)
		{
			s.gameObject.SetActive(true);
		});
		if (m_BirdsRandomPlay != null)
		{
			StopCoroutine(m_BirdsRandomPlay);
		}
		foreach (Animation item in m_Birds.m_SmallAnimation)
		{
			item.Play("BirdAreaEventRewardSmallBirdReset");
		}
	}

	private IEnumerator m_BirdsRandomPlay;

	public void BirdsRandomPlay()
	{
		if (m_BirdsRandomPlay != null)
		{
			StopCoroutine(m_BirdsRandomPlay);
		}
		// The new enumerator is stored even when it is not started, so the next restart or reset
		// stops this one rather than an older running loop.
		m_BirdsRandomPlay = _BirdsRandomPlay();
		if (BirdAreaEventUtil.GetBirdAreaRewardState() == BirdAreaEventUtil.STATE.LEVEL4)
		{
			return;
		}
		StartCoroutine(m_BirdsRandomPlay);
	}

	private IEnumerator _BirdsRandomPlay()
	{
		// The loop runs until the coroutine is stopped, and ends on its own only when the bird
		// list is empty.
		while (m_Birds.m_SmallAnimation.Count > 0)
		{
			// One small bird at a time acts, then a wait of 3 to 8 seconds.
			m_Birds.m_SmallAnimation[Random.Range(0, m_Birds.m_SmallAnimation.Count)].Play("BirdAreaEventRewardSmallBirdAction");
			yield return new WaitForSeconds(Random.Range(3f, 8f));
		}
	}

	public void PeacockReset()
	{
		// Applies the same per-state visibility rules as BirdsReset to the peacock.
		if (BirdAreaEventUtil.GetBirdAreaRewardState() == BirdAreaEventUtil.STATE.LEVEL4)
		{
			m_Birds.m_Peacock.gameObject.SetActive(false);
			return;
		}
		if (BirdAreaEventUtil.GetBirdAreaRewardState() == BirdAreaEventUtil.STATE.LEVEL5)
		{
			m_Birds.m_Peacock.gameObject.SetActive(true);
			return;
		}
		m_Birds.m_Peacock.gameObject.SetActive(true);
		if (m_PeacockRandomPlay != null)
		{
			StopCoroutine(m_PeacockRandomPlay);
		}
		m_Birds.m_Peacock.Play("BirdAreaEventRewardPeacockReset");
	}

	private IEnumerator m_PeacockRandomPlay;

	public void PeacockRandomPlay()
	{
		if (m_PeacockRandomPlay != null)
		{
			StopCoroutine(m_PeacockRandomPlay);
		}
		m_PeacockRandomPlay = _PeacockRandomPlay();
		if (BirdAreaEventUtil.GetBirdAreaRewardState() == BirdAreaEventUtil.STATE.LEVEL4)
		{
			return;
		}
		StartCoroutine(m_PeacockRandomPlay);
	}

	private IEnumerator _PeacockRandomPlay()
	{
		// Plays the peacock action and then waits 10 to 20 seconds, repeating until
		// PeacockRandomPlay or PeacockReset stops it.
		while (true)
		{
			m_Birds.m_Peacock.Play("BirdAreaEventRewardPeacockAction");
			yield return new WaitForSeconds(Random.Range(10f, 20f));
		}
	}

	public void ThicketsReset()
	{
		// Thickets are hidden only in LEVEL5; in every other state they are shown, any fade-out is
		// stopped and each thicket plays its reset clip.
		if (BirdAreaEventUtil.GetBirdAreaRewardState() == BirdAreaEventUtil.STATE.LEVEL5)
		{
			m_Thickets.ForEach(delegate(Animation s)
			{
				s.gameObject.SetActive(false);
			});
			return;
		}
		m_Thickets.ForEach(delegate(Animation s)
		{
			s.gameObject.SetActive(true);
		});
		if (m_ThicketsRandomFadeout != null)
		{
			StopCoroutine(m_ThicketsRandomFadeout);
		}
		foreach (Animation thicket in m_Thickets)
		{
			thicket.Play("BirdAreaEventRewardThicketReset");
		}
	}

	private IEnumerator m_ThicketsRandomFadeout;

	public void ThicketsRandomFadeout()
	{
		if (m_ThicketsRandomFadeout != null)
		{
			StopCoroutine(m_ThicketsRandomFadeout);
		}
		m_ThicketsRandomFadeout = _ThicketsRandomFadeout();
		// The fade-out is not started in LEVEL4 or LEVEL5.
		if (BirdAreaEventUtil.GetBirdAreaRewardState() == BirdAreaEventUtil.STATE.LEVEL4 || BirdAreaEventUtil.GetBirdAreaRewardState() == BirdAreaEventUtil.STATE.LEVEL5)
		{
			return;
		}
		StartCoroutine(m_ThicketsRandomFadeout);
	}

	private IEnumerator _ThicketsRandomFadeout()
	{
		// The thickets fade out one at a time in random order, 1 to 3 seconds apart.
		foreach (Animation thicket in m_Thickets.OrderBy(t => Random.value).ToList())
		{
			yield return new WaitForSeconds(Random.Range(1f, 3f));
			thicket.Play("BirdAreaEventRewardThicketFadeout");
		}
	}
}
