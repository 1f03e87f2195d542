/*
 * Gives each arriving character one free sheet of a multi-sheet decoration and marks the sheet
 * taken. IsUsable picks the first free sheet whose turn-adjusted entry point is near the character
 * and packs that sheet's points and sleep range into a RoutineParam. Finish frees a sheet by
 * index.
 */
using UnityEngine;

/// <summary>
/// 大きなピクニックシート: シートごとに入口から中継点を通って停留ポイントで寝そべる
/// </summary>
public class ExtendedPicnicseat : DecopartsManager
{
	[SerializeField] private Vector3[] entryPoints;		// シートごとの入場ポイント
	[SerializeField] private Vector3[] middlePoints;	// シートごとの中継ポイント
	[SerializeField] private Vector3[] sleepPoints;		// シートごとの停留ポイント
	[SerializeField] private float minSleepTime = 10;
	[SerializeField] private float maxSleepTime = 20;
	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_ExtendedPicnicseat;
	/// <summary>
	/// There is one flag per sleep point, true while a character holds that sheet.
	/// </summary>
	private bool[] sleeps;

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 middlePoint;
		public Vector3 sleepPoint;
		public int index;
		public float minSleepTime;
		public float maxSleepTime;
	}

	public override Vector3[] GetEntryPoints() { return RevisionTurn(entryPoints); }
	public override bool IsBusy() { return System.Array.IndexOf(sleeps, true) >= 0; }
	public override bool IsAllBusy() { return System.Array.IndexOf(sleeps, false) < 0; }
	public override bool IsPlayingAnimation() { return IsAllBusy(); }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return sleeps[entryPointIndex]; }

	protected override void Awake()
	{
		base.Awake();
		// The array is sized from sleepPoints, so IsUsable also indexes entryPoints and
		// middlePoints up to that length.
		sleeps = new bool[sleepPoints.Length];
	}

	public void Finish(int n)
	{
		// An out-of-range index, or a call made before Awake, is ignored.
		if (sleeps != null && 0 <= n && n < sleeps.Length) {
			sleeps[n] = false;
		}
	}

	protected override Param IsUsable(Character chara)
	{
		Vector3 d = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < sleepPoints.Length; i++) {
			Vector3 point = RevisionTurn(entryPoints[i]);
			// d is the character's offset from the seat, compared by squared distance.
			if (sleeps[i] || (point - d).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			sleeps[i] = true;
			return CreateParam(changeState, new RoutineParam()
			{
				entryPoint = point,
				middlePoint = RevisionTurn(middlePoints[i]),
				sleepPoint = RevisionTurn(sleepPoints[i]),
				index = i,
				minSleepTime = minSleepTime,
				maxSleepTime = maxSleepTime,
			});
		}
		// The result is null when every sheet is taken or no free entry point is close enough.
		return null;
	}
}
