/*
 * A two-sided decoration part for a battledore game. Each paramList entry is one side, tracked as
 * bit i of used. IsUsable takes the first free side whose turned entry point is near the
 * character, clones its RoutineParam, converts the points, sets the bit and returns the param;
 * Finish clears the bit and the side's character. Characters register with Assign and Release,
 * GetEnemy reads the opposite side, and balls come from one prefab placed in a success or failed
 * pool.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class Battledore : DecopartsManager
{
	public enum BattledoreState {
		NONE = 0,
		NOT_EXIST_ENEMY,
		WAIT,
		PLAYING,
		FINISH,
		ABORT,
	}

	private const int LAYER_ID = 8;

	[SerializeField]
	private GameObject _Ball;
	[SerializeField]
	private GameObject _SuccessBallPool;
	[SerializeField]
	private GameObject _FailedBallPool;

	[SerializeField]
	public float ballSpeed;

	[SerializeField]
	public Vector3 handOffset;
	[SerializeField]
	public Vector3 ballOffset;
	[SerializeField]
	public Vector3 maxBallHeight;
	[SerializeField]
	public Vector3 minBallHeight;

	public Transform m_BallTarget;

	[SerializeField]
	public float playingTime = 20.0f;
	[SerializeField]
	public float waitTimeLimit = 10.0f;
	[SerializeField]
	public float waitActionInterval = 0.5f;
	[SerializeField]
	public float succeedThrowRate = 0.4f;
	[SerializeField]
	public float succeedGladRate = 0.5f;
	[SerializeField]
	public float failedAngryRate = 0.5f;

	[SerializeField]
	public float timeScale = 1.0f;

	/// <summary>
	/// Bit i is set while side i of paramList is taken; Finish clears it using the param's useMask.
	/// </summary>
	private int used;
	private int useCount;
	/// <summary>
	/// Indexed by RoutineParam.index; GetEnemy's 1 - index expects the indices to be 0 and 1.
	/// </summary>
	private CharacterState_Decoparts_Battledore[] charas;

	[Serializable]
	public class RoutineParam : ICloneable
	{
		public Vector3 entryPoint;
		public List<Vector3> throwPoints;
		public List<Vector3> targetPoints;
		public List<Vector3> turnPoints;
		public Vector3 exitPoint;

		public bool isFront;
		public bool isFirst;
		public int index;
		public int useMask;

		private static Vector3 PosClone(Vector3 pos)
		{
			return new Vector3(pos.x, pos.y, pos.z);
		}

		/// <summary>
		/// MemberwiseClone copies the value fields, and the lists get fresh copies, so converting
		/// the clone's points in IsUsable leaves the serialized paramList entry unchanged.
		/// </summary>
		public object Clone()
		{
			var clone = (RoutineParam)this.MemberwiseClone();
			clone.entryPoint = PosClone(entryPoint);
			clone.throwPoints = new List<Vector3>(throwPoints);
			clone.targetPoints = new List<Vector3>(targetPoints);
			clone.turnPoints = new List<Vector3>(turnPoints);
			clone.exitPoint = PosClone(exitPoint);
			return clone;
		}
	}

	[SerializeField]
	private List<RoutineParam> paramList;

	private bool Busy {
		get;
		set;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(paramList.Select(x => x.entryPoint).ToArray());
	}


	public override bool IsBusy()
	{
		return used != 0;
	}

	public override bool IsAllBusy () {
		// With two sides the mask is 0b11, so IsAllBusy is true only when both bits are set.
		int mask = (1 << paramList.Count) - 1;
		return (used & mask) == mask;
	}

	public override bool IsBusyByEntryPoint (int entryPointIndex) {
		return (used & (1 << entryPointIndex)) != 0;
	}

	public override bool IsPlayingAnimation()
	{
		return IsBusy();
	}

	protected override void Awake()
	{
		base.Awake();
		charas = new CharacterState_Decoparts_Battledore[paramList.Count];
		used = 0;
		useCount = 0;
		Busy = false;
	}

	public void Finish(RoutineParam param)
	{
		used &= ~param.useMask;
		charas[param.index] = null;
		useCount--;
		Busy = false;
	}

	public void Assign(CharacterState_Decoparts_Battledore chara, RoutineParam param)
	{
		charas[param.index] = chara;
	}

	public void Release(CharacterState_Decoparts_Battledore chara, RoutineParam param)
	{
		int index = param.index;
		// A slot is cleared only while it still holds this same character, so a late Release
		// cannot remove a newer occupant.
		if (charas[index] == chara) {
			charas[index] = null;
		}
	}

	public CharacterState_Decoparts_Battledore GetEnemy(RoutineParam param)
	{
		int index = param.index;
		// 1 - index maps side 0 to 1 and side 1 to 0; the result is null until the other side has
		// called Assign.
		return charas[1 - index];
	}

	public GameObject GenerateSuccessBall()
	{
		GameObject obj = GameObject.Instantiate(_Ball);
		obj.gameObject.layer = LAYER_ID;
		// Removes Unity's "(Clone)" suffix so pooled balls keep the prefab's name.
		obj.transform.name = obj.transform.name.Replace("(Clone)", string.Empty);
		obj.transform.parent = _SuccessBallPool.transform;
		obj.transform.localPosition = UnityEngine.Vector3.zero;
		obj.transform.localScale = UnityEngine.Vector3.one;
		return obj;
	}

	public GameObject GenerateFailedBall()
	{
		GameObject obj = GameObject.Instantiate(_Ball);
		obj.gameObject.layer = LAYER_ID;
		obj.transform.name = obj.transform.name.Replace("(Clone)", string.Empty);
		obj.transform.parent = _FailedBallPool.transform;
		obj.transform.localPosition = UnityEngine.Vector3.zero;
		obj.transform.localScale = UnityEngine.Vector3.one;
		return obj;
	}

	public Vector3 GetThrowPosition(RoutineParam param)
	{
		// Throw points were already converted by TransformPoint in IsUsable, but target points
		// were not, so GetTargetPosition below applies only RevisionTurn to them.
		return param.throwPoints[UnityEngine.Random.Range(0, param.throwPoints.Count)];
	}

	public Vector3 GetTargetPosition(RoutineParam param)
	{
		return RevisionTurn(param.targetPoints[UnityEngine.Random.Range(0, param.targetPoints.Count)]);
	}
	protected override Param IsUsable(Character chara)
	{
		Vector3 vec = chara.transform.localPosition - transform.localPosition;
		// Lower-indexed sides are tried first, and the first free side within
		// ENTRY_DISTANCE_LIMIT_SQR wins.
		for (int i = 0; i < paramList.Count; ++i) {
			int m = 1 << i;
			if ((used & m) != 0) {
				continue;
			}

			Vector3 pos = RevisionTurn(paramList[i].entryPoint);
			if ((pos - vec).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			RoutineParam param = (RoutineParam)paramList[i].Clone();
			param.entryPoint = TransformPoint(param.entryPoint);
			param.throwPoints = TransformPointList(param.throwPoints);
			param.turnPoints = TransformPointList(param.turnPoints);
			param.exitPoint	= TransformPoint(param.exitPoint);
			// The bit is set at acceptance, before the character reaches the entry point.
			param.useMask = m;
			used |= m;
			return CreateParam(CharacterState.Decoparts_Battledore, param);
		}
		return null;
	}
}
