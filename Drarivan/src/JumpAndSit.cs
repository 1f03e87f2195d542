/*
 * Decoration part with several entry points, each reserving one bit of busyBit. IsUsable claims
 * the first entry point that is close enough to the character and still free, and passes only its
 * index. The receiver then reads world-space jump, sit-start and sit-end points through the
 * index-based getters, and Finish clears that index's bit. allBusy is sized from the number of
 * sit-start points.
 */
using UnityEngine;

public class JumpAndSit : DecopartsManager
{
	[System.Serializable]
	public class RoutineParam {
		public	int	index;	// 何番目のパラメータか
	};

	[SerializeField]
	public	Vector3[]		entryPoints;

	[SerializeField]
	public	Vector3[]		jumpPoints;		// ベンチに飛び乗る場所

	[SerializeField]
	public	Vector3[]		sitStartPoints;		// ベンチに飛び乗りしゃがむ場所

	[SerializeField]
	public	Vector3[]		sitEndPoints;	// ベンチに飛び乗り座る場所

	[SerializeField]
	public	Vector3			jumpLookPoint; //注視点(ベンチに近づいた時)

	[SerializeField]
	public	Vector3			sitLookPoint; //注視点(ベンチに近づいた時)

	[SerializeField]
	public	float			minSitTime;

	[SerializeField]
	public	float			maxSitTime;

	[SerializeField]
	public	float			halfSittingTime;

	[SerializeField]
	private	bool			m_isRandomEat = true;

	// 何番目の予約かを表すビット
	private	int		busyBit;

	//　すべてのビット
	private int allBusy;

	public Vector3 GetEntryPoint(int index)
	{
		return TransformPoint(entryPoints[index]);
	}

	public Vector3 GetJumpPoint(int index)
	{
		return TransformPoint(jumpPoints[index]);
	}

	public Vector3 GetSitStartPoint(int index)
	{
		return TransformPoint(sitStartPoints[index]);
	}

	public Vector3 GetSitEndPoint(int index)
	{
		return TransformPoint(sitEndPoints[index]);
	}

	public Vector3 GetJumpLookPoint()
	{
		return TransformPoint(jumpLookPoint);
	}

	public Vector3 GetSitLookPoint()
	{
		return TransformPoint(sitLookPoint);
	}

	public bool IsRandomEat()
	{
		return m_isRandomEat;
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}
	public override bool IsBusy()
	{
		return busyBit != 0;
	}
	public override bool IsAllBusy()
	{
		return busyBit == allBusy;
	}
	public override bool IsPlayingAnimation()
	{
		return false;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return ((1 << entryPointIndex) & busyBit) != 0;
	}

	public override bool IsAnimationEnable()
	{
		// True only when no index is reserved.
		return ! IsBusy();
	}

	protected override void Awake()
	{
		base.Awake();

		// With three sit-start points allBusy is (1<<3)-1 = 7 (0b111), and IsAllBusy needs busyBit
		// to equal it exactly.
		allBusy = ((1 << sitStartPoints.Length)-1);
	}

	protected override Param IsUsable(Character chara)
	{
		Vector3 localCharaPos = chara.transform.localPosition - transform.localPosition;

		// 距離制限を満たしてて、空いている入口を探す
		for (int i = 0; i < entryPoints.Length; i++) {
			Vector3 myEntryPoint = RevisionTurn(entryPoints[i]);
			if ((myEntryPoint - localCharaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			// 使ってるなら見ない
			int bit = 1 << i;
			if ((busyBit & bit) != 0) {
				continue;
			}

			// 使用開始
			busyBit |= bit;

			// ルートを渡す
			JumpAndSit.RoutineParam retval_param = new JumpAndSit.RoutineParam();
			retval_param.index = i;
			// Only the index is passed; the positions for it come from the index-based getters,
			// which apply TransformPoint when they are called.
			return CreateParam(CharacterState.Decoparts_JumpAndSit, retval_param);
		}

		return null;
	}

	/// <summary>
	/// Takes an index rather than a bit mask: index 2 clears bit 0b100.
	/// </summary>
	public void Finish(int index)
	{
		busyBit &= ~(1 << index);
	}
}
