/*
 * Runs a Ferris wheel whose entry handling is delegated to a QueueSystem, while a coroutine forms
 * boarding groups. Each round of Routine picks a wait layout from waitInfos by weight and accepts
 * characters through Accept. It then waits until all wait points are filled, or until at least one
 * character is waiting and the wait deadline passes. After that it stops accepting and waits for
 * an empty gondola inside the boarding angle window. It sets a weighted random lap count on that
 * gondola, calls GetOn for every waiting character, and resumes only after every completion
 * callback has fired. Update advances the wheel angle and feeds it to FerrisView, and it combines
 * the gondolas' rider flags. Awake must find QueueSystem and FerrisView before Start reads the
 * gondolas.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 観覧車
/// </summary>
public class Ferris : DecopartsManager
{
	public float					waitActionInterval = 1.5f;
	public int						minWaitTime = 3;
	public int						maxWaitTime = 5;
	public float					actionIntervalOnGondola = 1f;

	/// <summary>
	/// Entry points, busy checks and usability are all answered by this component.
	/// </summary>
	private QueueSystem				queue;
	[System.Serializable]
	public class WaitInfo
	{
		public int			ratio;	//待ち位置決定のための比率
		public Vector3[]	points;	//探索/待機/乗車に用いられる所定の場所
	}
	public Vector3[]				returnPath;
	public WaitInfo[]				waitInfos;

	/// <summary>
	/// Toggled by Routine around the accepting phase and reported through AcceptableFromQueue.
	/// </summary>
	public bool						acceptable;

	[SerializeField]
	private float					angularSpeed = 30f;

	[SerializeField]
	public float					minSitTime = 10f;

	[SerializeField]
	public float					maxSitTime = 20f;

	/// <summary>
	/// Wheel rotation in degrees, advanced and wrapped with % 360 in Update.
	/// </summary>
	private float					angle;
	private FerrisView				ferrisView;
	private FerrisGondola[]			gondolas;

	/// <summary>
	/// Characters accepted for the current group, in arrival order; the count chooses each
	/// newcomer's wait point.
	/// </summary>
	private List<CharacterState_Decoparts_Ferris>
		waitChara = new List<CharacterState_Decoparts_Ferris>();

	[SerializeField]
	public Vector3[]				pointsOnGondora;

	[SerializeField]
	public Character.DIRECTION[]	sitDirection;

	[SerializeField]
	public Vector3					sitdownOffset;

	private WaitInfo				currentWaitInfo;

	[System.Serializable]
	public class RoutineParam
	{
		public Vector3	entryPoint;
		public Vector3	sitStartPoint; // It set in GetOn function of CharacterState

		public int		index;
	}

	public enum ActionType
	{
		Glad = 0,	//上下のみ
		Turn,		//回転
		Move,		//左右移動
		Sit,		//座る
	}
	[System.Serializable]
	public class Action
	{
		public int ratio;
		public ActionType type;
	}
	/// <summary>
	/// Each Accept moves this deadline, so the group's waiting time counts from its latest arrival.
	/// </summary>
	private long					waitLimitTime;
	[SerializeField]
	public Action[]					actions;

	private bool					onChara;

	//-----------------------

	[System.Serializable]
	public class ExitInfo
	{
		public bool front;
		public bool left;
		public int minAngle;
		public int maxAngle;
		public Vector3[] exitPoints;
	}

	/// <summary>
	/// By default gondolas board between -100 and -90 degrees and alight between 260 and 265
	/// degrees, with both bounds inclusive.
	/// </summary>
	[SerializeField]
	private float minGetOnAngle = -100f;

	[SerializeField]
	private float maxGetOnAngle = -90f;

	[SerializeField]
	public ExitInfo[] exitInfos;

	[SerializeField]
	private float minGetOffAngle = 360f - 100f;

	[SerializeField]
	private float maxGetOffAngle = 360f - 95f;

	/// <summary>
	/// Weight i gives the chance of i+1 laps before getting off.
	/// </summary>
	[SerializeField]
	public int[] lapRatio;

	public override Vector3[] GetEntryPoints ()
	{
		return queue.GetEntryPoints ();
	}

	public override bool IsBusyByEntryPoint (int entryPointIndex)
	{
		return queue.IsBusyByEntryPoint (entryPointIndex);
	}

	public override bool UsedQueueSystem ()
	{
		return true;
	}

	protected override Param IsUsable (Character chara)
	{
		return queue.IsUsable(chara);
	}

	public override bool AcceptableFromQueue ()
	{
		return acceptable;
	}

	public override bool IsBusy ()
	{
		return false;
	}

	public override bool IsAllBusy ()
	{
		return false;
	}

	public override bool IsPlayingAnimation ()
	{
		return false;
	}

	public override bool IsAnimationEnable ()
	{
		return !onChara;
	}

	public Vector3[] GetReturnPath()
	{
		return TransformPoint (returnPath);
	}

	protected override void Awake ()
	{
		base.Awake ();
		queue = GetComponent<QueueSystem> ();
		ferrisView = GetComponent<FerrisView> ();
	}

	private void Start ()
	{
		gondolas = ferrisView.GetGondolas ();
		StartCoroutine (Routine ());
	}

	/// <summary>
	/// 乗車を認証 自身に向かって来る場合は認めて待機位置を、来ないならば認めずfalse を返す
	/// </summary>
	/// <returns></returns>
	public bool Accept (CharacterState_Decoparts_Ferris chara, out Vector3 waitPosition)
	{
		if (currentWaitInfo == null ||
			waitChara.Count >= currentWaitInfo.points.Length) {
			waitPosition = Vector3.zero;
			return false;
		}
		// For example, with two characters already waiting, the next one is sent to points[2].
		waitPosition = TransformPoint (currentWaitInfo.points [waitChara.Count]);
		waitChara.Add (chara);
		// The int overload of Random.Range excludes the maximum, so the defaults give 3 or 4.
		waitLimitTime = GameController.GetAfterTime (Random.Range (minWaitTime, maxWaitTime));
		return true;
	}

	/// <summary>
	/// 乗車自体を取りやめた
	/// </summary>
	/// <param name="chara"></param>
	public void CancelGetOn (CharacterState_Decoparts_Ferris chara)
	{
		waitChara.Remove (chara);
	}

	/// <summary>
	/// 自分以外の待機中のキャラクター
	/// </summary>
	/// <param name="chara"></param>
	/// <returns></returns>
	public CharacterState_Decoparts_Ferris[] GetOtherWaitChara (CharacterState_Decoparts_Ferris chara)
	{
		return waitChara.Where(c => c != chara).ToArray();
	}

	/// <summary>
	/// 乗っているゴンドラが降りることが許可される場所に居るか
	/// </summary>
	/// <param name="gondola"></param>
	/// <returns></returns>
	public bool EnabledGetOff (FerrisGondola gondola)
	{
		// 降りるゴンドラが指定されなかった or 無いとき(乗った状態から回転ブロック設置などにより独立した場合が考えられる)
		if (gondola == null)
		{
			return true;
		}
		var angle = gondola.Angle;
		// Both bounds are inclusive.
		return minGetOffAngle <= angle && angle <= maxGetOffAngle;
	}

	/// <summary>
	/// 空いているゴンドラを探す
	/// </summary>
	/// <returns></returns>
	FerrisGondola _GetEmptyGondola ()
	{
		// Returns the first gondola, in array order, that is empty and inside the boarding window.
		foreach (var gondola in gondolas)
		{
			if (!gondola.IsEmpty())
			{
				continue;
			}
			var angle = gondola.Angle;
			if (angle < minGetOnAngle || maxGetOnAngle < angle)
			{
				continue;
			}
			return gondola;
		}
		return null;
	}

	//-----------------------

	private IEnumerator Routine ()
	{
		while (true) {
			//キャラクターの待ち位置を決定
			var total = 0;
			foreach (var info in waitInfos) {
				total += info.ratio;
			}
			// Weighted pick: with ratios 1 and 3 the total is 4, so a draw of 0 selects the first
			// layout and draws of 1 to 3 select the second.
			var random = Random.Range (0, total);
			for (int i = 0; i < waitInfos.Length; i++) {
				if (random < waitInfos [i].ratio) {
					currentWaitInfo = waitInfos [i];
					break;
				}
				random -= waitInfos [i].ratio;
			}

			//キャラクターが接近したら認証可能
			acceptable = true;
			//規定の人数に達するか、時間経過するまで待機
			while (waitChara.Count == 0 ||
				(waitChara.Count < currentWaitInfo.points.Length && GameController.GetNowTime () < waitLimitTime))
			{
				// The loop keeps waiting while the list is empty, whatever the deadline, so a
				// group only forms once someone has been accepted.
				yield return null;
			}
			//認証しない
			acceptable = false;
			//空いているゴンドラがくるまで待機
			FerrisGondola gondola = null;
			// This also exits when every waiting character cancels; gondola is then null and the
			// boarding step is skipped.
			while ((gondola = _GetEmptyGondola ()) == null && 0 < waitChara.Count)
			{
				yield return null;
			}
			//乗らせる人数がゼロならば最初にもどる
			if (0 < waitChara.Count)
			{
				//降りる回転
				gondola.SetGetOffLaps(_GetRandomLaps ());
				//乗る
				var finishedGetOn = 0;
				foreach (var chara in waitChara) {
					chara.GetOn (gondola, () => {
						finishedGetOn++;
					});
				}
				// Resumes only after each GetOn callback has fired.
				while (finishedGetOn < waitChara.Count) {
					yield return null;
				}
				// The list is cleared after boarding, so the next round starts with an empty
				// group.
				waitChara.Clear();
			}
		}
	}


	/// <summary>
	/// 少なくとも１人のキャラクターが乗っていて、歩いていないか
	/// </summary>
	public bool ExistGladChara { get; private set;}
	protected override void Update ()
	{
		base.Update ();
		//解体中は回らないが、4方向の同時表示はしているので回転角だけ算出しておく
		if (!objManager.IsFixed ()) {
			//乗っているキャラクターが歩いているか止まっているかを調べる
			ExistGladChara = false;
			this.onChara = false;
			// The view still receives the held angle while the wheel is not fixed.
			ferrisView.SetRotate (angle);
			return;
		}

		bool existGladChara = false;
		foreach (FerrisGondola gondola in gondolas) {
			// The loop stops at the first gondola with a glad rider.
			existGladChara |= gondola.ExistGladChara;
			if(existGladChara){
				break;
			}
		}
		ExistGladChara = existGladChara;


		// キャラクターが乗っているか調べる
		bool onChara = false;
		foreach (FerrisGondola gondola in gondolas) {
			onChara |= gondola.OnChara;
			if(onChara){
				break;
			}
		}
		this.onChara = onChara;

		angle += angularSpeed * Time.deltaTime;
		// For example, 350 + 30 × 0.5 = 365 wraps to 5.
		angle %= 360f;

		ferrisView.SetRotate (angle);
	}

	public ExitInfo GetExitPoints(FerrisGondola gondola)
	{
		// The angle is truncated to an int before the range test, so 275.8 is treated as 275; the
		// first matching entry wins, and null means no range fits.
		var angle = (int)gondola.Angle % 360;
		foreach (var exitInfo in exitInfos)
		{
			if (exitInfo.minAngle <= angle && angle <= exitInfo.maxAngle)
			{
				return exitInfo;
			}
		}
		return null;
	}

	/// <summary>
	/// 降りる回転数を取得
	/// </summary>
	/// <returns></returns>
	private int _GetRandomLaps()
	{
		var total = 0;
		foreach (var laps in lapRatio)
		{
			total += laps;
		}
		var ratio = Random.Range(0, total);
		// Laps are chosen by weight: lapRatio {2, 1} gives draws 0 and 1 → 1 lap, and draw 2 → 2
		// laps.
		for (int laps = 0; laps < lapRatio.Length; laps++)
		{
			if (ratio < lapRatio[laps])
			{
				return laps + 1;
			}
			ratio -= lapRatio[laps];
		}
		// This is reached only when no weight catches the draw, such as when all weights are zero.
		return lapRatio.Length + 1;
	}
}
