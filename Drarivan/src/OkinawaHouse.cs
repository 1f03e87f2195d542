/*
 * Lets characters use a house through per-entry-point slots kept as bits in used. Each claim
 * returns a RoutineParam with transformed entry, middle and action points, the slot's action type
 * and timing ranges. Without simultaneousUse one user makes the whole house busy; with it, each
 * entry point is claimed on its own. Finish releases a slot by its useFlag. OpenDoor and CloseDoor
 * share a request count, and the close clip is only started once that count drops back to zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OkinawaHouse : DecopartsManager
{
	[SerializeField]
	private CharacterState currentState = CharacterState.Decoparts_OkinawaHouse;

	[SerializeField]
	private float minActionTime = 5.0f;

	[SerializeField]
	private float maxActionTime = 10.0f;

	[SerializeField]
	private float minPlayTime = 3.0f;

	[SerializeField]
	private float maxPlayTime = 10.0f;

	[SerializeField]
	private float poseProbability = 0.1f;

	[SerializeField]
	private Vector3[] entryPoints;
	
	[SerializeField]
	private Vector3[] middlePoints;
	
	[SerializeField]
	private Vector3[] actionPoints;

	[SerializeField]
	private Vector3[] floorRoutePoints;
	
	[SerializeField]
	private ActionType[] ActionTypes;
	
	[SerializeField]
	private bool simultaneousUse;
	
	[SerializeField]
	private float sitTimes;
	
	[SerializeField]
	private float sitStartTimings;

	[SerializeField]
	private GameObject _door;

	[SerializeField]
	protected List<SoundManager.SE> tapSE;

	[SerializeField]
	protected List<SoundManager.SE> actionSE;

	/// <summary>
	/// Bit i set means entry point i is in use; entryPoints, middlePoints, actionPoints and
	/// ActionTypes are read with the same i.
	/// </summary>
	private int used  = 0;

	public enum ActionType
	{
		SIT,
		IN_HOUSE,
		OUT_HOUSE,
	}

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 middlePoint;
		public Vector3 actionPoint;
		public ActionType actionType;
		public float actionTime;
		public float actionStartTiming;
		public int useFlag;
		public float minActionTime;
		public float maxActionTime;
		public float minPlayTime;
		public float maxPlayTime;
		public float poseProbability;
		public Vector3[] floorPosition;
	}
	
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}
	
	public override bool IsBusy()
	{
		return used != 0;
	}
	
	public override bool IsAllBusy()
	{
		// With simultaneous use every entry bit must be set, e.g. two entry points need used == 3.
		return (!simultaneousUse && used != 0) || (simultaneousUse && used == (1 << entryPoints.Length) - 1);
	}

	public override bool IsPlayingAnimation()
	{
		return simultaneousUse ? IsAllBusy() : IsBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if (simultaneousUse)
		{
			return ((1 << entryPointIndex) & used) != 0;
		}
		else
		{
			return used != 0;
		}
	}

	private readonly string _openAnime = "OkinawaHouse_Door_Open";
	private readonly string _closeAnime = "OkinawaHouse_Door_Close";
	private readonly string _turn = "_Turn";

	private Animation _doorAnimation = null;

	protected override void Awake ()
	{
		base.Awake();
		
		used = 0;

		if (_doorAnimation == null)
		{
			// Both door clips play once and stop, so IsPlaying on the clip name turns false at the
			// end and the wait loop in OpenDoor can finish.
			_doorAnimation = _door.GetComponent<Animation>();
			_doorAnimation[_openAnime].wrapMode = WrapMode.Once;
			_doorAnimation[_closeAnime].wrapMode = WrapMode.Once;
		}
	}

	public override void TapAction ()
	{
		if (tapSE.Count != 0)
		{
			// Random.Range with int arguments excludes the maximum, so every list index can be
			// picked.
			int index = Random.Range (0, tapSE.Count);
			EL_Singleton<SoundManager>.GetInstance().Play(tapSE[index], -1);
		}
	}

	public void PlaySE ()
	{
		if (actionSE.Count != 0)
		{
			int index = Random.Range (0, actionSE.Count);
			EL_Singleton<SoundManager>.GetInstance().Play(actionSE [index], -1);
		}
	}

	public List<Vector3> GetFloorPosition()
	{
		// The list is sized from the local points, then each entry is overwritten with its
		// transformed position; the serialized array stays unchanged.
		List<Vector3> result = new List<Vector3>(floorRoutePoints);
		for(int i=0;i<result.Count;i++)
		{
			result[i] = TransformPoint(floorRoutePoints[i]);
		}
		return result;
	}

	public void ResetDoor()
	{
	}

	/// <summary>扉を開ける</summary>
	public IEnumerator OpenDoor()
	{
		string _animeName = _openAnime;
		// When the object has turned, the clip name with the _Turn suffix is played instead.
		if (objManager.HasTurned)
		{
			_animeName += _turn;
		}

		// Every request is counted, but a new clip starts only while nothing plays.
		_doorRequestCount++;
		if (!_doorAnimation.isPlaying)
		{
			_doorAnimation.Play(_animeName);
			yield return null;
		}
		
		// If another clip was already playing, nothing is started here, and the loop waits only
		// while the named clip itself plays.
		while(_doorAnimation.IsPlaying(_animeName))
		{
			yield return null;
		}
		
		yield return null;
	}

	/// <summary>扉を閉める</summary>
	public IEnumerator CloseDoor()
	{
		// Each call balances one OpenDoor request; only the call that brings the count to zero
		// tries to close, and if a clip is still playing then, no close clip starts.
		_doorRequestCount--;
		
		if (_doorRequestCount == 0)
		{
			string _animeName = _closeAnime;
			if (objManager.HasTurned)
			{
				_animeName += _turn;
			}
			
			if (!_doorAnimation.isPlaying)
			{
				_doorAnimation.Play(_animeName);
				yield return null;
			}
		}

		yield return null;
	}

	private int _doorRequestCount;

	public void Finish(int useFlag)
	{
		used &= ~(useFlag);
	}
	
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		// Without simultaneous use, an occupied house refuses everyone before any distance check.
		if (!simultaneousUse && used != 0)
		{
			return null;
		}

		Vector3 diff = chara.transform.localPosition - transform.localPosition;
		for(int i = 0; i < entryPoints.Length; i++)
		{
			Vector3 entryPoint =  RevisionTurn(entryPoints[i]);

			//使われていたら
			int flag = 1 << i;
			if((flag & used) != 0)
			{
				continue;
			}

			if((entryPoint - diff).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			used |= flag;

			RoutineParam param = new RoutineParam();
			// The distance check uses RevisionTurn offsets, but the param carries points passed
			// through TransformPoint.
			param.entryPoint = TransformPoint(entryPoints[i]);
			param.middlePoint = TransformPoint(middlePoints[i]);
			param.actionPoint = TransformPoint(actionPoints[i]);
			param.actionType = ActionTypes[i];
			param.actionTime = sitTimes;
			param.actionStartTiming = sitStartTimings;
			param.useFlag = flag;
			param.minActionTime = minActionTime;
			param.maxActionTime = maxActionTime;
			param.minPlayTime = minPlayTime;
			param.maxPlayTime = maxPlayTime;
			param.poseProbability = poseProbability;
			param.floorPosition = floorRoutePoints;

			return CreateParam(currentState, param);
		}
		return null;
	}
}
