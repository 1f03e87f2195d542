/*
 * Lets several characters play in a fountain at once, one per entry point, and records which
 * entries are held as bits in useBit. IsUsable claims the first free entry the character stands
 * close to and stores that entry's firstMovePoint value as the routine's movePointIndex. Finish
 * clears that bit again. The ripple methods spawn an effect under the fountain and play the splash
 * sound. movePoints and actions are serialized data exposed to other code.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Fountain2 : DecopartsManager
{
	[SerializeField]
	public Vector3[] entryPoints;

	/// <summary>
	/// Read at the same index as entryPoints: entry j starts the routine at firstMovePoint[j].
	/// </summary>
	[SerializeField]
	public int[] firstMovePoint;

	[SerializeField]
	private GameObject frolicRipple;

	[SerializeField]
	private Vector3 frolicRippleOffset;

	[SerializeField]
	private GameObject touchRipple;

	[SerializeField]
	private Vector3 touchRippleOffset;

	[SerializeField]
	public MovePoint[] movePoints;

	[SerializeField]
	public Action[] actions;

	private int useBit;

	/// <summary>
	/// Holds one set bit per entry point and is set in Awake; three entries give (1 &lt;&lt; 3) - 1
	/// = 7.
	/// </summary>
	private int allUseBit;


	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return useBit != 0;
	}

	public override bool IsAllBusy()
	{
		return useBit == allUseBit;
	}

	public override bool IsPlayingAnimation()
	{
		return useBit == allUseBit;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return ((1 << entryPointIndex) & useBit) != 0;
	}

	/// <summary>
	/// Animation is allowed only while no entry is held.
	/// </summary>
	public override bool IsAnimationEnable()
	{
		return useBit == 0;
	}

	public void CreateFrolicRipple(Character chara)
	{
		GameObject ripple = Instantiate(frolicRipple);
		ripple.transform.parent = transform;
		ripple.transform.position = chara.transform.position + frolicRippleOffset;
		SoundManager sound = SoundManager.GetInstance();
		sound.Play(SoundManager.SE.Ripple, -1);   // バシャ（キャラIDは音を衝突させないためにユニークな物を指定していましたが、煩かったのでなるべく他の物と衝突するようにしました。）
	}

	public void CreateTouchRipple(Character chara)
	{
		GameObject ripple = Instantiate(touchRipple);
		ripple.transform.parent = transform;
		Vector3 pos = chara.transform.position;
	    Vector3 charaPos = chara.transform.localPosition;
		// When the character is left of the fountain's local x, the offset is used as is.
		// Otherwise its x is mirrored so the ripple appears on the matching side.
		if (charaPos.x < transform.localPosition.x)
		{
			pos += touchRippleOffset;
		}
		else
		{
			pos += Vector3.Scale(new Vector3(-1f, 1f, 1f), touchRippleOffset);
		}
		ripple.transform.position = pos;
		
		SoundManager sound = SoundManager.GetInstance();
		sound.Play(SoundManager.SE.Ripple, -1);   // バシャ（キャラIDは音を衝突させないためにユニークな物を指定していましたが、煩かったのでなるべく他の物と衝突するようにしました。）
    }

	protected override void Awake()
	{
		base.Awake();

		allUseBit = (1 << entryPoints.Length) - 1;
	}

	public void Finish(RoutineParam param)
	{
		// Clears only this routine's bit, so other characters keep their entries.
		useBit &= ~param.useMask;
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		// 全て使用中だったら使用不可
		if (IsAllBusy())
			return null;

		// キャラのローカル座標
		Vector3 charaPos = RevisionTurn(chara.transform.localPosition - transform.localPosition);
		// 入口にまで来ているか(少し誤差が発生するので、2乗距離のユーザー定義値を入れてあります)
		for (int j = 0; j < entryPoints.Length; j++)
		{
			// Here the turn correction is applied to the character's offset rather than to the
			// entry, so entries are compared unrotated. The stored entry point still goes through
			// TransformPoint.
			Vector3 entry = entryPoints[j];
			int bit = 1 << j;
			if ((useBit & bit) != 0) // 使用状態にあるか
				continue;

			// 近くにキャラクターがいなければ行動不可
			if ((entry - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			// 実行パラメータ
			RoutineParam param = new RoutineParam();
			param.entryPoint = TransformPoint(entry);
			param.useMask = bit;
			param.movePointIndex = firstMovePoint[j];

			// 使用中 (キャラクターの使用しているところは起動と同時に使用したら使えなくなる。)
			useBit |= 1 << (j);

			// 探していた入口が見つかったので、近いキャラクターがいるときは遷移命令。
			return CreateParam(CharacterState.Decoparts_Fountain2, param);
		}
		return null;
	}

	[Serializable]
	public class MovePoint
	{
		public MoveMethod method;
		public Vector3 point;
		public bool exit;
		public List<int> moveRatio;
		public List<int> actionRatios;
	}

	[Serializable]
	public class Action
	{
		public Character.DIRECTION direction;
		public ActionType type;
		public float floatParam1;
		public float floatParam2;
		public Vector3 vectorParam1;
	}

	public enum MoveMethod
	{
		Walk,
		Run,
		Jump,
	}

	public enum ActionType
	{
		Touch,
		Sit,
		Glad,
	}

	#region routineparam struct
	/// <summary>
	/// 実行パラメーター構造体
	/// </summary>
	[Serializable]
	public class RoutineParam
	{
		public Vector3 entryPoint;    // 使用開始座標
		public int useMask;			// 使用フラグ
		public int movePointIndex;		// 次に移動する位置のID
	}
	#endregion
}
