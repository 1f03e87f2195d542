/*
 * Seats characters on a swinging ship one seat at a time and tracks the seats in two bit masks:
 * `used` is set when IsUsable hands a seat out, and `ready` when the rider calls Ready. Riders
 * register in m_Riders by seat index, and SetActor names the one that drives the swing. That
 * driver pushes the shared Angle and animation to the other ready riders through AllSyncAngle and
 * AllSyncAnime. Finish frees a seat and, once no ready rider is left, stops the ship and runs the
 * callbacks that Deceleate queued.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 水辺の海賊船: 座席ごとに猫を乗せ、満席か待ち時間切れで揺らし始める。揺れの計算は先頭の猫(characterIndex 0)が受け持ち、
/// 板の表示は WaterSideVikingView が受け持つ
/// </summary>
public class WaterSideViking : DecopartsManager
{
	[Serializable]
	public class ThresholdAction
	{
		public CharaAnime anime;
	}

	[Serializable]
	public class RoutineParam : ICloneable
	{
		public Vector3 entryPoint;		// 入口 (配置物からのオフセット)
		public Vector3 thresholdPoint;	// 船べり
		public Vector3 sitStartPoint;	// 飛び乗る位置
		public Vector3 sitPoint;		// 座る位置
		public float sitTime = 0.5f;
		public float speed = 1f;
		public float waitActionInterval = 2f;
		/// <summary>
		/// Clone is shallow, so every copy handed out shares this list with the seat setting in
		/// m_Param.
		/// </summary>
		public List<ThresholdAction> threshouldActions = new List<ThresholdAction>();
		/// <summary>
		/// Set by IsUsable on each copy: characterIndex picks the slot in m_Riders, and useFlag is
		/// that seat's bit.
		/// </summary>
		[NonSerialized] public int characterIndex;
		[NonSerialized] public int useFlag;

		public object Clone()
		{
			return MemberwiseClone();
		}
	}

	[SerializeField] private WaterSideVikingView m_View;
	[SerializeField] private RoutineParam[] m_Param;	// 座席ごとの設定
	public Vector3[] entryPoints;
	public Vector3 StartOffset;
	public Vector3 situpOffset;
	public float JumpHeight = 1f;

	// 揺れ
	public int Partition = 4;
	public float timeScale = 1f;
	public float maxAngularSpeed = 90f;
	public float startAngularSpeed = 10f;
	public float angularForce = 30f;
	public float acceleForceMultipier = 1.5f;
	public float deceleForceMultipier = 1.5f;
	public float exitAngular = 3f;
	public float exitAngularSpeed = 5f;
	public float tapCoeff = 2f;
	[SerializeField] private float m_MinPlayTime = 15f;
	[SerializeField] private float m_MaxPlayTime = 25f;

	// 揺れている間のアクション
	[SerializeField] private int m_ActionPercent = 50;
	[SerializeField] private CharaAnime[] m_ActionAnimes = { CharaAnime.Glad, CharaAnime.Sing, CharaAnime.HipDance };
	[SerializeField] private SoundManager.SE[] m_BoardSE;

	public float MaxWaitTimeSecond = 10f;	// 満席を待つ最長時間
	public float LimitTime;					// 待った時間
	public CharaAnime ActionAnime = CharaAnime.Wait;

	/// <summary>
	/// used marks seats that have been handed out, and ready marks seats whose rider has called
	/// Ready. Between IsUsable and Ready, a seat is in used but not yet in ready.
	/// </summary>
	private int used;
	private int ready;
	private CharacterState_Decoparts_WaterSideViking[] m_Riders;
	private CharacterState_Decoparts_WaterSideViking m_Actor;
	/// <summary>
	/// Callbacks waiting for the ship to stop; Finish runs and clears them when the last ready
	/// rider leaves.
	/// </summary>
	private List<Action> m_OnStopped = new List<Action>();

	public WaterSideVikingView View { get { return m_View; } }
	public bool Playing { get; set; }
	public bool Action { get; set; }
	public bool KeepAction { get; private set; }
	public float Angle { get; set; }

	protected override void Awake()
	{
		base.Awake();
		// One slot per seat, so the characterIndex from IsUsable indexes it directly.
		m_Riders = new CharacterState_Decoparts_WaterSideViking[m_Param.Length];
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
		// Counts claimed seats, unlike GetFullLength, which counts seats whose rider is ready.
		return used == (1 << m_Param.Length) - 1;
	}

	public override bool IsPlayingAnimation()
	{
		return Playing;
	}

	protected override Param IsUsable(Character chara)
	{
		// 前の席から順に埋める。先頭の席の猫が船を揺らす
		for (int i = 0; i < m_Param.Length; i++) {
			// Example with three seats and used = 011: seats 0 and 1 are skipped, seat 2 gets flag
			// 4, and used becomes 111.
			int flag = 1 << i;
			if ((used & flag) != 0) {
				continue;
			}
			used |= flag;
			RoutineParam param = (RoutineParam)m_Param[i].Clone();
			// The entry point goes through RevisionTurn, as in GetEntryPoints, while the three
			// seat points go through TransformPoint.
			param.entryPoint = RevisionTurn(param.entryPoint);
			param.thresholdPoint = TransformPoint(param.thresholdPoint);
			param.sitStartPoint = TransformPoint(param.sitStartPoint);
			param.sitPoint = TransformPoint(param.sitPoint);
			param.characterIndex = i;
			param.useFlag = flag;
			return CreateParam(CharacterState.Decoparts_WaterSideViking, param);
		}
		return null;
	}

	public void Assign(CharacterState_Decoparts_WaterSideViking chara, RoutineParam param)
	{
		m_Riders[param.characterIndex] = chara;
	}

	/// <summary>
	/// 新しい猫が向かって来るので、乗っている猫の待ち時間をやり直す
	/// </summary>
	public void SetRunMode(RoutineParam param)
	{
		if (!Playing) {
			// While the ship is playing this does nothing, so the wait only restarts before the
			// swinging begins.
			LimitTime = 0f;
		}
	}

	public void Ready(CharacterState_Decoparts_WaterSideViking chara, RoutineParam param)
	{
		m_Riders[param.characterIndex] = chara;
		ready |= param.useFlag;
	}

	public void SetActor(CharacterState_Decoparts_WaterSideViking chara, RoutineParam param)
	{
		m_Actor = chara;
	}

	public CharacterState_Decoparts_WaterSideViking GetSelf(RoutineParam param)
	{
		return m_Riders[param.characterIndex];
	}

	/// <summary>
	/// 全ての席に猫が乗ったか
	/// </summary>
	public bool GetFullLength()
	{
		return ready == (1 << m_Param.Length) - 1;
	}

	/// <summary>
	/// まだ来ていない席の数
	/// </summary>
	public int GetStateCallCount()
	{
		// Counts seats not yet handed out by IsUsable, so a seat claimed by a character that has
		// not reached Ready is not counted.
		int count = 0;
		for (int i = 0; i < m_Param.Length; i++) {
			if ((used & (1 << i)) == 0) {
				count++;
			}
		}
		return count;
	}

	public bool IsStoped()
	{
		return !Playing;
	}

	/// <summary>
	/// 船が止まったら onStopped を呼ぶ (止まっていればすぐ呼ぶ)
	/// </summary>
	public void Deceleate(Action onStopped)
	{
		if (IsStoped()) {
			onStopped();
			return;
		}
		m_OnStopped.Add(onStopped);
	}

	public void Finish(int useFlag, int characterIndex)
	{
		// Both masks lose the seat, so it can be handed out again and no longer counts toward
		// GetFullLength or the sync loops.
		used &= ~useFlag;
		ready &= ~useFlag;
		if (m_Riders[characterIndex] == m_Actor) {
			m_Actor = null;
		}
		m_Riders[characterIndex] = null;
		// 乗っている猫がいなくなったら止まる
		if (ready == 0) {
			Playing = false;
			Action = false;
			ActionAnime = CharaAnime.Wait;
			SetParam(0f, 0f);
			// The list is copied and cleared before the calls, so a callback that adds to
			// m_OnStopped during the loop does not disturb the iteration.
			var callbacks = m_OnStopped.ToArray();
			m_OnStopped.Clear();
			foreach (var callback in callbacks) {
				callback();
			}
		}
	}

	public void SetParam(float angle, float limitTime)
	{
		Angle = angle;
		LimitTime = limitTime;
	}

	public float GetPlaytime()
	{
		return UnityEngine.Random.Range(m_MinPlayTime, m_MaxPlayTime);
	}

	public bool HasAction()
	{
		// Range(0, 100) returns 0 to 99, so an m_ActionPercent of 50 gives a 50 in 100 chance; 0
		// never fires and 100 always does.
		return UnityEngine.Random.Range(0, 100) < m_ActionPercent;
	}

	public CharaAnime GetRandomAnime()
	{
		return m_ActionAnimes[UnityEngine.Random.Range(0, m_ActionAnimes.Length)];
	}

	public void PlayRandomSE()
	{
		if (m_BoardSE != null && m_BoardSE.Length > 0) {
			EL_Singleton<SoundManager>.GetInstance().Play(m_BoardSE[UnityEngine.Random.Range(0, m_BoardSE.Length)], -1);
		}
	}

	public WaterSideVikingView.CharaPosition SetBoardAngle(float angle, int index)
	{
		return m_View.SetSitBoardTransform(angle, index);
	}

	public float GetBoardAngle()
	{
		return m_View.GetAngle();
	}

	/// <summary>
	/// 先頭以外の乗っている猫を船の角度に合わせる
	/// </summary>
	public void AllSyncAngle(float angle)
	{
		// Starts at seat 1 and skips empty slots and riders that are not yet ready.
		for (int i = 1; i < m_Riders.Length; i++) {
			if (m_Riders[i] != null && (ready & (1 << i)) != 0) {
				m_Riders[i].SyncAngle(angle);
			}
		}
	}

	public void AllSyncAnime()
	{
		for (int i = 0; i < m_Riders.Length; i++) {
			if (m_Riders[i] != null && (ready & (1 << i)) != 0) {
				m_Riders[i].SyncAnime();
			}
		}
	}

	/// <summary>
	/// 今のアクションを time 秒続け、終わったら onEnd を呼ぶ
	/// </summary>
	public void Keep(float time, Action onStart, Action onEnd)
	{
		// KeepAction is already true when onStart runs and is false again before onEnd runs; the
		// wait is a coroutine on this component.
		KeepAction = true;
		onStart();
		StartCoroutine(_Keep(time, onEnd));
	}

	private IEnumerator _Keep(float time, Action onEnd)
	{
		yield return new WaitForSeconds(time);
		KeepAction = false;
		onEnd();
	}
}
