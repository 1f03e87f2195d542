/*
 * Decoration whose ghost loops endlessly between a hidden sleeping phase of random length and a
 * visible fighting phase of fixed length, driven by the coroutine started in Start. Cats claim
 * entry points through IsUsable, which records each claimed point as a bit in used and returns a
 * RoutineParam holding the bit; Finish clears those bits again. GetGhostState lets other code read
 * the current phase.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// おばけの池: ときどきおばけが出てきて暴れる。その間に縁に座っていた猫は驚いて逃げる
/// </summary>
public class GhostPond : DecopartsManager
{
	public enum GhostState
	{
		SLEEPING,
		FIGHTING,
	}

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public float waitTime;
		public int useFlag;
	}

	[SerializeField] public Vector3[] entryPoints;
	[SerializeField] public Vector3[] actionPoints;
	[SerializeField] private float minWaitTime = 5f;	// 座っている時間
	[SerializeField] private float maxWaitTime = 10f;
	[SerializeField] private float minSleepTime = 8f;	// おばけが出てこない時間
	[SerializeField] private float maxSleepTime = 15f;
	[SerializeField] private float fightTime = 4f;		// おばけが暴れる時間
	[SerializeField] private GameObject m_Ghost;
	private GhostState m_GhostState = GhostState.SLEEPING;
	/// <summary>
	/// Bit i is set while entry point i is taken.
	/// </summary>
	private int used;

	public GhostState GetGhostState() { return m_GhostState; }

	public override Vector3[] GetEntryPoints() { return RevisionTurn(entryPoints); }
	public override bool IsBusy() { return used != 0; }
	/// <summary>
	/// True when every entry bit is set; with 3 entry points that is (1 &lt;&lt; 3) - 1 = 7.
	/// </summary>
	public override bool IsAllBusy() { return used == (1 << entryPoints.Length) - 1; }
	public override bool IsPlayingAnimation() { return IsAllBusy(); }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return (used & (1 << entryPointIndex)) != 0; }

	public void Finish(int useFlag)
	{
		used &= ~useFlag;
	}

	private void Start()
	{
		StartCoroutine(_GhostRoutine());
	}

	private IEnumerator _GhostRoutine()
	{
		while (true) {
			m_GhostState = GhostState.SLEEPING;
			if (m_Ghost != null) {
				m_Ghost.SetActive(false);
			}
			// The float overload picks a time between min and max, so with the defaults the ghost
			// stays hidden for 8 to 15 seconds.
			yield return new WaitForSeconds(Random.Range(minSleepTime, maxSleepTime));
			m_GhostState = GhostState.FIGHTING;
			if (m_Ghost != null) {
				m_Ghost.SetActive(true);
			}
			yield return new WaitForSeconds(fightTime);
		}
	}

	protected override Param IsUsable(Character chara)
	{
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; ++i) {
			int useFlag = 1 << i;
			Vector3 entry = RevisionTurn(entryPoints[i]);
			// A point is skipped if it is taken or lies farther than the entry limit from the cat.
			if ((useFlag & used) != 0 || (entry - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			// The bit is marked before returning, so the next IsUsable call sees this point as
			// taken.
			used |= useFlag;
			var param = new RoutineParam();
			param.entryPoint = entry;
			// actionPoints is read with the entry index, so it needs at least as many entries as
			// entryPoints.
			param.actionPoint = RevisionTurn(actionPoints[i]);
			param.waitTime = Random.Range(minWaitTime, maxWaitTime);
			param.useFlag = useFlag;
			return CreateParam(CharacterState.Decoparts_GhostPond, param);
		}
		return null;
	}
}
