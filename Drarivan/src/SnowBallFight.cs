/*
 * Hands out snowball-fight slots to characters that come near. Each entry in paramList is one
 * slot, and bit i of used marks slot i as taken. IsUsable reserves the first free slot whose entry
 * point is in reach and returns a converted clone of that slot's route, with useMask set to the
 * slot's bit. Assign and Release record which character holds each slot, GetEnemy pairs
 * neighbouring slots as opponents, and Finish frees the slot again. Balls are spawned from one
 * prefab and parented under either the success pool or the failed pool.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;



/// <summary>
/// 雪玉バトルクラス
/// </summary>
public class SnowBallFight : DecopartsManager
{
	/// <summary>
	/// Route data for one slot. IsUsable hands out a clone; its index picks the slot in charas and
	/// its useMask is the slot's bit in used.
	/// </summary>
	[System.Serializable]
	public class RoutineParam : System.ICloneable
	{
		public Vector3 entryPoint;


		public List<Vector3> throwPoints;


		public List<Vector3> targetPoints;


		public List<Vector3> turnPoints;


		public Vector3 exitPoint;

		public bool isFront;

		public int index;

		public int useMask;

		private static Vector3 PosClone(Vector3 pos)
		{
			return new Vector3(pos.x, pos.y, pos.z);
		}


		#region ICloneable メンバー

		/// <summary>
		/// MemberwiseClone copies the scalar fields, and each list is rebuilt, so changing the
		/// copy's lists never alters the data held in paramList.
		/// </summary>
		public object Clone()
		{
			var v = (RoutineParam)base.MemberwiseClone();
			v.entryPoint = PosClone(entryPoint);
			v.throwPoints = new List<Vector3>(throwPoints);
			v.targetPoints = new List<Vector3>(targetPoints);
			v.turnPoints = new List<Vector3>(turnPoints);
			v.exitPoint = PosClone(exitPoint);
			return v;
		}

		#endregion
	}


	public enum SnowBallFightState
	{
		NONE,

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
	public float playingTime = 20f;


	[SerializeField]
	public float waitTimeLimit = 10f;


	[SerializeField]
	public float waitActionInterval = 0.5f;


	[SerializeField]
	public float succeedThrowRate = 0.4f;


	[SerializeField]
	public float succeedGladRate = 0.5f;


	[SerializeField]
	public float failedAngryRate = 0.5f;


	[SerializeField]
	public float ballSpeed;


	[SerializeField]
	public Vector3 handOffset;


	[SerializeField]
	public Vector3 maxBallHeight;


	[SerializeField]
	public Vector3 minBallHeight;


	public Transform m_BallTarget;


	[SerializeField]
	public float timeScale = 1f;


	[SerializeField]
	private List<SnowBallFight.RoutineParam> paramList;


	/// <summary>
	/// Bit i set means paramList[i] is taken; IsUsable sets the bit and Finish clears it.
	/// </summary>
	private int used;


	private int useCount;


	/// <summary>
	/// Character held by each slot, indexed by RoutineParam.index; Awake sizes it to paramList.
	/// </summary>
	private CharacterState_Decoparts_SnowBallFight[] charas;


	private bool Busy
	{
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


	public override bool IsAllBusy()
	{
		// With 3 slots, v is 0b111, so only all three bits set counts as full.
		int v = (1 << paramList.Count) - 1;
		return (used & v) == v;
	}


	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (used & (1 << entryPointIndex)) != 0;
	}


	public override bool IsPlayingAnimation()
	{
		return IsBusy();
	}


	protected override void Awake()
	{
		base.Awake();
		charas = new CharacterState_Decoparts_SnowBallFight[paramList.Count];
		used = 0;
		useCount = 0;
		Busy = false;
	}


	public void Finish(RoutineParam param)
	{
		// Clears only this routine's single bit, so the slot is offered again by IsUsable.
		used &= (~param.useMask);
		charas[param.index] = null;
		--useCount;
		Busy = false;
	}


	public void Assign(CharacterState_Decoparts_SnowBallFight chara, RoutineParam param)
	{
		charas[param.index] = chara;
	}


	public void Release(CharacterState_Decoparts_SnowBallFight chara, RoutineParam param)
	{
		int index = param.index;
		// The slot is cleared only while this character still holds it, so a late release cannot
		// evict a newer occupant.
		if(charas[index] == chara) {
			charas[index] = null;
		}
	}


	public CharacterState_Decoparts_SnowBallFight GetEnemy(RoutineParam param)
	{
		int index = param.index;
		// Slots fight in pairs, 0 with 1 and 2 with 3; the result is null until the partner slot
		// has been assigned.
		return index % 2 == 0 ? charas[index + 1] : charas[index - 1];
	}


	/// <summary>
	/// 成功ボールのインスタンスを生成する
	/// </summary>
	/// <returns></returns>
	public GameObject GenerateSuccessBall()
	{
		var v = Instantiate(_Ball);
		v.gameObject.layer = LAYER_ID;
		// Removes the "(Clone)" suffix Unity adds to instantiated object names.
		v.transform.name = v.transform.name.Replace("(Clone)", string.Empty);
		v.transform.parent = _SuccessBallPool.transform;
		v.transform.localPosition = Vector3.zero;
		v.transform.localScale = Vector3.one;
		return v;
	}


	/// <summary>
	/// 失敗ボールのインスタンスを生成する
	/// </summary>
	/// <returns></returns>
	public GameObject GenerateFailedBall()
	{
		var v = Instantiate(_Ball);
		v.gameObject.layer = LAYER_ID;
		v.transform.name = v.transform.name.Replace("(Clone)", string.Empty);
		v.transform.parent = _FailedBallPool.transform;
		v.transform.localPosition = Vector3.zero;
		v.transform.localScale = Vector3.one;
		return v;
	}


	public Vector3 GetThrowPosition(RoutineParam param)
	{
		// Throw points were already converted with TransformPoint in IsUsable, so the pick is
		// returned as is.
		return param.throwPoints[UnityEngine.Random.Range(0, param.throwPoints.Count)];
	}


	public Vector3 GetTargetPosition(RoutineParam param)
	{
		// Target points are not converted in IsUsable, so the turn revision is applied to the pick
		// here.
		return RevisionTurn(param.targetPoints[UnityEngine.Random.Range(0, param.targetPoints.Count)]);
	}



	protected override Param IsUsable(Character chara)
	{
		// Offset of the character from this object in local space; it is compared with the
		// turn-revised entry points.
		var v = chara.transform.localPosition - transform.localPosition;

		for(int i = 0; i < paramList.Count; i++) {
			int m = 1 << i;
			if((used & m) != 0)
				continue;

			var entryPoint = RevisionTurn(paramList[i].entryPoint);

			// Comparing squared lengths avoids a square root; slots out of reach are skipped, not
			// reserved.
			if((entryPoint - v).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
				continue;

			// The clone is converted so that the inspector data in paramList stays in local form.
			var p = (SnowBallFight.RoutineParam)paramList[i].Clone();
			p.entryPoint = TransformPoint(p.entryPoint);
			p.throwPoints = TransformPointList(p.throwPoints);
			p.turnPoints = TransformPointList(p.turnPoints);
			p.exitPoint = TransformPoint(p.exitPoint);
			// The slot is marked taken before the param is returned; Finish must later receive
			// this same mask to free it.
			p.useMask = m;
			used |= m;
			return CreateParam(CharacterState.Decoparts_SnowBallFight, p);
		}

		// Null means every slot is taken or none is in reach.
		return null;
	}
}
