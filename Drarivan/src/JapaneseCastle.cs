/*
 * Runs a castle decoration with four action points. Points 0 and 1 send a character inside
 * (ENTERING) and points 2 and 3 onto the roof (RIDE). Claimed points are bits of m_UseMask.
 * m_EnteringCount counts characters inside and keeps lights and smoke on while it is above zero.
 * The door coroutines share m_OpenDoorRequestCount, so the door can close only when every open
 * request has been matched by a close. Live castles register in a static list so
 * GetRandomDecoHouse can pick a fixed one that still has a free point, and a lock count holds off
 * the tap and random animations.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class JapaneseCastle : DecopartsManager
{
	public enum ActionType
	{
		RIDE = 0,
		ENTERING = 1,
	}

	private static readonly int MAX_ENTERING_COUNT = 2;
	private static readonly int MAX_RIDE_COUNT = 2;
	/// <summary>
	/// Four points; IsUsable loops up to this count, so m_EntryPoints must hold at least four
	/// entries.
	/// </summary>
	private static readonly int MAX_ACTION_COUNT = MAX_ENTERING_COUNT + MAX_RIDE_COUNT;
	[SerializeField] private List<Vector3> m_EntryPoints;
	[SerializeField] private EnteringParams m_EnteringParams;
	[SerializeField] private RideParams m_RideParams;
	[SerializeField] private List<GameObject> m_CloseDoorObjects;
	[SerializeField] private List<GameObject> m_OpenDoorObjects;
	[SerializeField] private List<GameObject> m_LightOnObjects;
	[SerializeField] private List<GameObject> m_LightOffObjects;
	[SerializeField] private List<ParticleEmitter> m_SmokeParticles;

	[SerializeField] private float m_ExitRoomInterval = 1.0f; // 部屋から出る最短時間
	[SerializeField] private Animation m_OpenDoorAnimation;    // 扉を開けるアニメーション
	/// <summary>
	/// Raised by each PlayOpenDoorAnimation and lowered by each PlayCloseDoorAnimation; the close
	/// clip is considered only when it returns to zero.
	/// </summary>
	private int m_OpenDoorRequestCount; // 扉を開けてる最大回数
	/// <summary>
	/// While above zero, SetLight(false) and SetSmog(false) leave lights and smoke on.
	/// </summary>
	private int m_EnteringCount;
	/// <summary>
	/// Above zero, PlayTapAnimation and PlayAnimation do nothing.
	/// </summary>
	private int m_LockRequestCount;       // ロックリクエスト回数
	/// <summary>
	/// Time.time of the last exit granted by CanExitRoom.
	/// </summary>
	private float m_LastExitTime;          // 最後に扉から出た時刻

	private readonly string DOOR_ANIME_NAME = "_door";
	private readonly string DOOR_OPEN = "_open";
	private readonly string DOOR_CLOSE = "_close";
	private readonly string DOOR_TURN = "___turn";

	/// <summary>
	/// Bit i is set while action point i is claimed; for example, point 1 entering and point 2 on
	/// the roof gives 0b0110 = 6.
	/// </summary>
	private int m_UseMask;

	/// <summary>
	/// Shared by all castles: added in Awake and removed in OnDestroy.
	/// </summary>
	private static List<JapaneseCastle> decoHouses = new List<JapaneseCastle>();

	[Serializable]
	public class EnteringParams
	{
		public Vector3 m_ThresholdPoint;
		public Vector3 m_StayPoint;
		public int m_MinStayCount = 3;
		public int m_MaxStayCount = 5;
		public float stayAnimTime = 0.8f;
	}
	[Serializable]
	public class RideParams
	{
		/// <summary>
		/// Indexed by action point minus MAX_ENTERING_COUNT, so element 0 serves point 2 and
		/// element 1 serves point 3.
		/// </summary>
		public List<Vector3> m_LandingPoints;
		public List<Vector3> m_SleepPoints;
		public int m_MinSleepSec = 10; // 最小寝てる時間
		public int m_MaxSleepSec = 30; // 最大寝てる時間
	}

	#region public
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints.ToArray());
	}
	public override bool IsBusy()
	{
		return (m_UseMask != 0);
	}
	public override bool IsAllBusy()
	{
		// With four entry points, mask = (1 << 4) - 1 = 15.
		int mask = (1 << m_EntryPoints.Count) - 1;

		return (m_UseMask & mask) == mask;
	}
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return ((m_UseMask & (1 << entryPointIndex)) != 0);
	}
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public void Finish(int useMask)
	{
		m_UseMask &= ~useMask;
		// Only a release of entry points 0 or 1 lowers the entering count, since only they raise it.
		if ((useMask & ((1 << MAX_ENTERING_COUNT) - 1)) != 0)
		{
			m_EnteringCount--;
		}
		// These turn lights and smoke off only if no entering character remains.
		SetLight(false);
		SetSmog(false);
	}
	#endregion

	#region mono
	protected override void Awake()
	{
		base.Awake();
		m_UseMask = 0;
		m_EnteringCount = 0;
		decoHouses.Add(this);
	}
	void OnDestroy()
	{
		decoHouses.Remove(this);

	}

	//固定状態の城を1つ選んで返答する
	public static JapaneseCastle GetRandomDecoHouse()
	{
		if (decoHouses.Count == 0)
		{
			return null;
		}

		JapaneseCastle[] houses = decoHouses
			.Where(house =>
				(house != null)
				&& (house.objManager != null)
				&& house.objManager.IsFixed()
				&& !house.IsAllBusy()
		).ToArray();

		if (houses.Length <= 0)
		{
			return null;
		}

		// The integer overload excludes the upper bound, so any index from 0 to Length - 1 can be
		// chosen.
		return houses[UnityEngine.Random.Range(0, houses.Length)];
	}
	#endregion

	#region private

	// タップ処理
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		// 全部のアクションポイントが他のキャラの場合は処理しない
		if (IsAllBusy())
		{
			return null;
		}

		Vector3 position = chara.transform.localPosition - this.transform.localPosition;

		// 各アクションポイントチェック
		for (int i = 0; i < MAX_ACTION_COUNT; ++i)
		{
			// アクションポイントが使用中
			if (IsBusyByEntryPoint(i))
			{
				continue;
			}

			Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);
			// アクションポイントまで遠い
			if ((entryPoint - position).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			RoutineParam param = new RoutineParam();
			param.entryPoint = this.TransformPoint(m_EntryPoints[i]);
			switch (i)
			{
				// 入場用アクションポイント
				case 0:
				case 1:
					// Matched by the decrement in Finish when this point's mask is released.
					m_EnteringCount++;
					param.actionType = ActionType.ENTERING;
					param.thresholdPoint = this.TransformPoint(m_EnteringParams.m_ThresholdPoint);
					param.stayPoint = this.TransformPoint(m_EnteringParams.m_StayPoint);
					param.stayAnimTime = m_EnteringParams.stayAnimTime;
					param.minStayCount = m_EnteringParams.m_MinStayCount;
					param.maxStayCount = m_EnteringParams.m_MaxStayCount;
					break;
				// 屋根用アクションポイント
				case 2:
				case 3:
					param.actionType = ActionType.RIDE;
					// Point 2 maps to element 0 and point 3 to element 1.
					param.landingPoint = this.TransformPoint(m_RideParams.m_LandingPoints[i - MAX_ENTERING_COUNT]);
					param.sleepPoint = this.TransformPoint(m_RideParams.m_SleepPoints[i - MAX_ENTERING_COUNT]);
					param.minSleepSec = m_RideParams.m_MinSleepSec;
					param.maxSleepSec = m_RideParams.m_MaxSleepSec;
					break;
			}
			param.useMask = 1 << i;
			m_UseMask |= param.useMask;

			return CreateParam(CharacterState.Decoparts_JapaneseCastle, param);
		}

		return null;
	}

	//ロックアニメーションを設定/解除する
	public void RequestLockAnimation(bool isLock)
	{
		if (isLock)
		{
			m_LockRequestCount++;
		}
		else
		{
			m_LockRequestCount--;
		}
	}

	// 扉の初期化
	public void ResetDoor()
	{
		// Drops any outstanding open requests, so the next open starts counting from zero again.
		m_OpenDoorRequestCount = 0;
		m_OpenDoorAnimation.Stop();
		m_OpenDoorAnimation.transform.localPosition = Vector3.zero;
		//明かりと煙も初期化
		SetLightForce(false);
		SetSmogForce(false);
	}

	//光のオン・オフ
	public void SetLight(bool isEnable)
	{
		if (isEnable)
		{
			m_LightOnObjects.ForEach(o => { o.SetActive(true); });
			m_LightOffObjects.ForEach(o => { o.SetActive(false); });
		}
		else if (!isEnable && m_EnteringCount == 0)
		{
			m_LightOnObjects.ForEach(o => { o.SetActive(false); });
			m_LightOffObjects.ForEach(o => { o.SetActive(true); });

		}
	}
	// コンポーネント側のアクセスなしで消灯する
	private void SetLightForce(bool isEnable)
	{
		// Ignores m_EnteringCount, unlike SetLight.
		m_LightOnObjects.ForEach(o => { o.SetActive(isEnable); });
		m_LightOffObjects.ForEach(o => { o.SetActive(!isEnable); });
	}

	//煙のオン・オフ
	public void SetSmog(bool isEnable)
	{
		m_SmokeParticles.ForEach(smoke =>
		{
			if (isEnable)
			{
				smoke.emit = true;
			}
			else if (!isEnable && m_EnteringCount == 0)
			{
				smoke.emit = false;
			}
		});
	}
	//コンポーネント側のアクセスなしで消灯する
	private void SetSmogForce(bool isEnable)
	{
		m_SmokeParticles.ForEach(smoke =>
		{
			smoke.emit = isEnable;
		});
	}

	// 部屋から出れるか
	public bool CanExitRoom()
	{
		// Example: with an interval of 1.0 and the last exit at 5.0, a call at 5.6 returns false
		// and a call at 6.1 returns true and records 6.1, so only one exit is granted per
		// interval.
		if (Time.time - m_LastExitTime > m_ExitRoomInterval)
		{
			m_LastExitTime = Time.time;
			return true;
		}
		return false;
	}
	#endregion

	// タップ時のアニメーションを再生
	public void PlayTapAnimation()
	{
		if (!this.IsAnimating() && !this.IsLockingAnimation())
		{
			// 再生
			if (this.GetComponent<Animation>().GetClip("DecopartsTap") != null)
			{
				this.GetComponent<Animation>().Play("DecopartsTap");
			}
			if (this.GetComponent<Animation>().GetClip("DecopartsTap2") != null)
			{
				this.GetComponent<Animation>().Play("DecopartsTap2");
			}
		}
	}

	// ランダムにアニメーションを再生
	public void PlayAnimation()
	{
		if (!this.IsAnimating() && !this.IsLockingAnimation())
		{
			// ランダム
			int clipNo = UnityEngine.Random.Range(0, this.GetComponent<Animation>().GetClipCount() - 1);

			// アニメーション名
			string clipName = "DecoHouse" + clipNo.ToString();

			// 再生
			this.GetComponent<Animation>().Play(clipName);
		}
	}


	#region コルーチン
	// 扉を開けるアニメーション再生
	public System.Collections.IEnumerator PlayOpenDoorAnimation()
	{
		// With a transform named X, the clip is X + "_open" + "_door", plus "___turn" when the
		// object has turned.
		string doorAnimationName = this.transform.name + DOOR_OPEN + DOOR_ANIME_NAME;
		if (objManager.HasTurned)
		{
			doorAnimationName += DOOR_TURN;
		}

		// The door opens only if it is not already moving; the open count is raised for every request.
		m_OpenDoorRequestCount++;
		if (!m_OpenDoorAnimation.isPlaying)
		{
			// ドア開け
			m_OpenDoorAnimation.Play(doorAnimationName);
			// If the door was already moving, no clip starts, and the loop below waits only while
			// this named clip plays.
			yield return null;
		}
		while (m_OpenDoorAnimation.IsPlaying(doorAnimationName))
		{
			yield return null;
		}
		yield return null;
	}


	// 扉を閉めるアニメーション再生
	public System.Collections.IEnumerator PlayCloseDoorAnimation()
	{
		// Paired with the increment in PlayOpenDoorAnimation; the close clip is considered only
		// when the last opener leaves.
		m_OpenDoorRequestCount--;
		if (m_OpenDoorRequestCount == 0)
		{
			string doorAnimationName = this.transform.name + DOOR_CLOSE + DOOR_ANIME_NAME;
			if (objManager.HasTurned)
			{
				doorAnimationName += DOOR_TURN;
			}

			// If the door is still moving when the count reaches zero, no close clip is played for
			// this request.
			if (!m_OpenDoorAnimation.isPlaying)
			{
				m_OpenDoorAnimation.Play(doorAnimationName);
				yield return null;
			}
		}

		yield return null;
	}
	#endregion
	// アニメーション中
	public bool IsAnimating()
	{
		// Unity's null check; a destroyed castle reports itself as animating, so callers skip
		// playing clips.
		if (this == null)
		{
			return true;
		}

		Animation anim = this.GetComponent<Animation>();
		if (anim == null)
		{
			return true;
		}

		return anim.isPlaying;
	}

	// ロックアニメ中か
	private bool IsLockingAnimation()
	{
		return (m_LockRequestCount > 0);
	}

	// ルーチンのパラメータ
	public class RoutineParam
	{
		public ActionType actionType;
		public int useMask;
		public Vector3 entryPoint;

		public Vector3 thresholdPoint;
		public Vector3 stayPoint;
		public int minStayCount;
		public int maxStayCount;
		public float stayAnimTime;

		public Vector3 landingPoint;
		public Vector3 sleepPoint;
		/// <summary>
		/// IsUsable overwrites both sleep values for RIDE points; for ENTERING points these
		/// defaults remain.
		/// </summary>
		public int minSleepSec = 10; // 最小寝てる時間
		public int maxSleepSec = 30; // 最大寝てる時間
	}
}
