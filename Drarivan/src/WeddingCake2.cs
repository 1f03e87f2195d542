/*
 * Seats characters at the cake, one per entry point, and plays a heart animation per seat. The
 * sits bitmask holds one bit per seat. IsUsable takes the first free seat whose entry point is
 * within reach and fills a RoutineParam with the turned points, the sit-time range and the two
 * probabilities. Finish clears the bit that the routine returns.
 */
using UnityEngine;

public class WeddingCake2 : DecopartsManager
{
	public class RoutineParam
	{
		public int index;
		public Vector3 lookPoint;
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public int useMask;
		public float minActionTime;
		public float maxActionTime;
		public int sleepPro;
		public int gladPro;
	}

	[SerializeField] private Vector3 lookTarget;			// 目線の方向
	[SerializeField] private Vector3[] entryPoints;			// 進入点

	[SerializeField] private Vector3[] actionPoints;		// 動作点
	[SerializeField] private Animation[] heartAnimes;		// ハートのアニメーション

	private int sits;	// 利用しているかどうか

	[SerializeField] private float sideSitTime = 0.8f;		// 横座りの時間
	[SerializeField] private float sideSitStartTiming = 0.7f;	// 横座りの開始位置

	[SerializeField] private float minSitTime = 5f;
	[SerializeField] private float maxSitTime = 10f;

	[SerializeField] private int sleepPro = 33;
	[SerializeField] private int gladPro = 33;

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return (sits != 0);
	}

	public override bool IsAllBusy()
	{
		// Built from actionPoints.Length, so 3 seats give mask 7, while IsUsable walks
		// entryPoints.
		int mask = (1 << actionPoints.Length) - 1;
		return ((sits & mask) == mask);
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return ((sits & (1 << entryPointIndex)) != 0);
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	protected override void Awake()
	{
		base.Awake();
		sits = 0;
	}

	public void Finish(int useMask)
	{
		sits &= ~(useMask);
	}

	public void RequestHeartAnimation(int index) {
		// Stopping first makes a repeated request restart the heart from its beginning.
		if (heartAnimes[index].isPlaying) {
			heartAnimes[index].Stop();
		}
		heartAnimes[index].Play();
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		Vector3 diff = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; ++i)
		{
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);
			// Seat i owns bit i, so seat 2 is 4.
			int useFlag = 1 << i;

			if ((sits & useFlag) != 0)
			{
				continue;
			}

			if ((entryPoint - diff).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			var param = new RoutineParam();
			param.index = i;
			param.entryPoint = entryPoint;
			param.lookPoint = RevisionTurn(lookTarget);
			param.actionPoint = RevisionTurn(actionPoints[i]);
			param.useMask = useFlag;
			param.minActionTime = minSitTime;
			param.maxActionTime = maxSitTime;
			param.sleepPro = sleepPro;
			param.gladPro = gladPro;
			// Claimed here, so the seat stays busy until Finish receives this useMask.
			sits |= param.useMask;

			return CreateParam(CharacterState.Decoparts_WeddingCake2, param);
		}
		return null;
	}
}
