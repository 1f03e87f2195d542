/*
 * Runs a shop decoration that characters can walk into or ride on, tracking up to five action
 * slots as bits in one mask. IsUsable picks the first free slot near a character, sets its bit,
 * counts the occupant and returns a cloned parameter set with points converted to world space.
 * Finish clears that bit and lowers the count. Door, window, light and smoke visuals are toggled
 * through public methods: the door is held open by a request counter, and light and smoke switch
 * off only once nobody is counted inside. A static list of live instances lets GetRandomDecoHouse
 * pick any fixed shop that still has a free slot.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;


/// <summary>
/// 店屋根クラス
/// </summary>
public class FrenchShop : DecopartsManager
{
	/// <summary>
	/// 最大入れる数
	/// </summary>
	private static int MAX_ENTERING_RIGHT_COUNT = 1;
	private static int MAX_ENTERING_LEFT_COUNT = 1;
	private static int MAX_RIDING_COUNT = 3;
	/// <summary>
	/// Slot indexes follow this order: 0 is the right-hand entry, 1 the left-hand entry and 2 to 4
	/// the riding slots, so the total is 5 and IsUsable tries indexes 0 through 4.
	/// </summary>
	private static int MAX_ACTION_COUNT = MAX_ENTERING_RIGHT_COUNT + MAX_ENTERING_LEFT_COUNT + MAX_RIDING_COUNT;


	/// <summary>
	/// 店部分から出られるまでの間隔
	/// </summary>
	[SerializeField] private float m_ExitRoomInterval = 1.0f;


	/// <summary>
	/// はいる用のパラメータ
	/// </summary>
	[System.Serializable]
	public class EnteringAndToRight : ICloneable
	{
		/// <summary>
		/// Template points in building-local space; IsUsable clones this object and reassigns the
		/// clone's lists with world-space results, leaving the template's own fields as they are.
		/// </summary>
		public List<Vector3> toDoorPoints;
		public List<Vector3> thresholdPoints;
		public List<Vector3> toStayPoints;
		public int minActionCount = 3;
		public int maxActionCount = 5;


		public object Clone()
		{
			// MemberwiseClone is shallow, so the copy's point lists are the same List objects as
			// the template's until IsUsable reassigns each field.
			return MemberwiseClone();
		}
	};


	/// <summary>
	/// はいる(左用)
	/// </summary>
	[System.Serializable]
	public class EnteringAndToLeft : ICloneable
	{
		public List<Vector3> toDoorPoints;
		public List<Vector3> thresholdPoints;
		public List<Vector3> toStayPoints;
		public int minActionCount = 3;
		public int maxActionCount = 5;


		public object Clone()
		{
			return MemberwiseClone();
		}
	};


	/// <summary>
	/// 乗る
	/// </summary>
	[System.Serializable]
	public class Riding : ICloneable
	{
		public List<Vector3> landingPoints;
		public List<Vector3> runPoints;
		public int minActionCount = 2;
		public int maxActionCount = 5;


		public object Clone()
		{
			return MemberwiseClone();
		}
	};


	/// <summary>
	/// アクションの種類
	/// </summary>
	public enum ActionType
	{
		ENTERING_RIGHT,	// 入る。(右用)
		ENTERING_LEFT,	// 入る。(左用)
		RIDE_RIGHT,		// 乗る。(右用)
		RIDE_LEFT,		// 乗る。(左用)
	};


	/// <summary>
	/// ルーチンに必要なデータ
	/// </summary>
	public class RoutineParam
	{
		public int index;
		/// <summary>
		/// Single bit of the claimed slot, e.g. slot 2 gives 4; passed back to Finish to release
		/// it.
		/// </summary>
		public int useMask;
		public Vector3 entryPoint;
		public ActionType actionType;

		/// <summary>
		/// Only the member matching actionType is filled; the other two stay null.
		/// </summary>
		public EnteringAndToRight enteringRightParams;
		public EnteringAndToLeft enteringLeftParams;
		public Riding ridingParams;
	};


	/// <summary>
	/// Shared by every instance: each shop adds itself in Awake and removes itself in OnDestroy,
	/// and GetRandomDecoHouse draws from it.
	/// </summary>
	private static List<FrenchShop> decoHouses = new List<FrenchShop>(); //! 店屋根
	[SerializeField] private List<Vector3> m_EntryPoints;						//! アクション位置
	[SerializeField] private EnteringAndToRight m_EnteringAndToRightParam;	// はいる(右用)
	[SerializeField] private EnteringAndToLeft m_EnteringAndToLeftParam;		// はいる(左用)
	[SerializeField] private Riding m_RidingParam;							// のる


	[SerializeField] private List<GameObject> m_CloseDoorObjects;	// 閉めているとき取り付けるもの
	[SerializeField] private List<GameObject> m_OpenDoorObjects;	// 開けているとき取り付けるもの
	[SerializeField] private List<GameObject> m_LightOnObjects;	// LightON
	[SerializeField] private List<GameObject> m_LightOffObjects;	// LightOff
	[SerializeField] private List<ParticleEmitter> m_SmokeParticles;	// 煙
	[SerializeField] private List<GameObject> m_CloseWindowObjects;	// 窓閉めているとき取り付けるもの
	[SerializeField] private List<GameObject> m_OpenWindowObjects;	// 窓開けているとき取り付けるもの

	/// <summary>
	/// Number of OpenDoor calls not yet matched by CloseDoor; the closed-door visuals return only
	/// when it drops back to zero.
	/// </summary>
	private int m_OpenDoorRequestCount = 0;	// 扉フラグ
	/// <summary>
	/// Incremented by IsUsable and decremented by Finish; SetLight(false) and SetSmog(false) do
	/// nothing while it is above zero.
	/// </summary>
	private int m_EnteringCount = 0;		// 何人店屋根に入って停止しているか
	private int m_LockRequestCount = 0;		// アニメーション強制再生申請カウント
	/// <summary>
	/// Time.time of the last exit allowed by CanExitRoom; it starts at 0, so the first check passes
	/// once the game clock exceeds the interval.
	/// </summary>
	private float m_LastExitTime;

	/// <summary>
	/// Bit i set means slot i is taken; IsBusy, IsAllBusy and IsBusyByEntryPoint all read it.
	/// </summary>
	private int m_UseMask = 0;					// 使用フラグ。ビットで個々を表現

	

	/// <summary>
	/// 入口座標配列を取得
	/// </summary>
	/// <returns></returns>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints.ToArray());
	}


	/// <summary>
	/// ビジー状態かどうか判定
	/// </summary>
	/// <returns></returns>
	public override bool IsBusy()
	{
		return m_UseMask != 0;
	}


	/// <summary>
	/// 全てのアクション地点で動作中か判定
	/// </summary>
	/// <returns> すべてのアクション地点で動作中なら true </returns>
	public override bool IsAllBusy()
	{
		// 全て使用されているか調べるためにすべて 1 にした ビットフラグ
		int compair_bit = (1 << m_EntryPoints.Count) - 1;

		// 全てのアクション地点で動作中か
		return (m_UseMask & compair_bit) == compair_bit;
	}


	/// <summary>
	/// 指定したアクション番号の地点で動作中かどうか
	/// </summary>
	/// <param name="entryPointIndex"> アクション番号 </param>
	/// <returns> アクション地点で動作中なら true </returns>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (m_UseMask & (1 << entryPointIndex)) != 0;
	}


	/// <summary>
	/// アニメーション再生中か判定
	/// </summary>
	/// <returns> アニメーション再生中なら true </returns>
	public override bool IsPlayingAnimation()
	{
		// Counts as playing when every slot bit is set, e.g. five entry points need the mask to
		// equal 31.
		return IsAllBusy();
	}


	/// <summary>
	/// アクションの終了申請
	/// </summary>
	/// <param name="useMask"></param>
	public void Finish(int useMask)
	{
	   // Clears only the caller's bit, so other occupants keep their slots; the count must drop
	   // before the light and smoke calls, which switch off only at zero.
	   m_UseMask &= ~useMask;
	   m_EnteringCount--;
	   SetLight(false);
	   SetSmog(false);
	}


	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		m_UseMask = 0;
		m_EnteringCount = 0;
		FrenchShop.decoHouses.Add(this);
	}


	/// <summary>
	/// 終了処理
	/// </summary>
	private void OnDestroy()
	{
		FrenchShop.decoHouses.Remove(this);
	}


	/// <summary>
	/// ランダムにデコハウスを取得
	/// </summary>
	/// <returns></returns>
	public static FrenchShop GetRandomDecoHouse()
	{
		// Null is returned both when no shop exists and when none passes the filter below.
		if (FrenchShop.decoHouses.Count == 0) {
			return null;
		}

		// 建ってて、使われていないもの
		FrenchShop[] yourHouses = FrenchShop.decoHouses.Where((FrenchShop house) => {
			// Unity's overloaded null check also catches destroyed entries; shops without an
			// object manager are skipped because IsFixed needs it.
			if (house == null || house.objManager == null) {
				return false;
			}
			if (!house.objManager.IsFixed()) {
				return false;
			}
			if (house.IsAllBusy()) {
				return false;
			}
			return true;
		}).ToArray();
		if (yourHouses.Length <= 0) {
			return null;
		}

		// ランダム
		return yourHouses[UnityEngine.Random.Range(0, yourHouses.Length)];
	}
	

	/// <summary>
	/// ノンキャラクターを強制的にこのアニメーションにできるかどうか判定
	/// </summary>
	/// <returns> できないなら null </returns>
	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy()) {
			return null; // 全て使用中なら開始しない
		}

		// 建物基準のキャラクター位置座標
		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;

		// Slots are scanned in index order and the first free one in range is claimed, so the
		// right entry wins over the left entry, which wins over riding.
		for (int i=0; i<MAX_ACTION_COUNT; i++) {
			if (IsBusyByEntryPoint(i)) {
				continue; // アクション地点で使用中なら飛ばす
			}

			// Distance is tested in building-relative space with the turned point, while the
			// stored entryPoint is converted with TransformPoint.
			Vector3 entry_pos = RevisionTurn(this.m_EntryPoints[i]) ; // 補正したアクション位置
			if ((entry_pos - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue; // 遠すぎる
			}

			RoutineParam routineParams = new RoutineParam ();
			routineParams.useMask = 1 << i;
			routineParams.entryPoint = this.TransformPoint (this.m_EntryPoints [i]);

			// e.g. i = 0 lands here, i = 1 takes the left branch, and i = 2, 3 or 4 reach the
			// riding branch.
			if (i < MAX_ENTERING_RIGHT_COUNT){
				routineParams.actionType = ActionType.ENTERING_RIGHT;

				// Each claim gets its own copy, so the world-space lists replace the clone's
				// fields rather than the template's.
				routineParams.enteringRightParams = (EnteringAndToRight)this.m_EnteringAndToRightParam.Clone ();
				routineParams.enteringRightParams.toDoorPoints = TransformPointList (routineParams.enteringRightParams.toDoorPoints);
				routineParams.enteringRightParams.thresholdPoints = TransformPointList (routineParams.enteringRightParams.thresholdPoints);
				routineParams.enteringRightParams.toStayPoints = TransformPointList (routineParams.enteringRightParams.toStayPoints);
			} else if (i < MAX_ENTERING_RIGHT_COUNT + MAX_ENTERING_LEFT_COUNT) {
				routineParams.actionType = ActionType.ENTERING_LEFT;

				routineParams.enteringLeftParams = (EnteringAndToLeft)this.m_EnteringAndToLeftParam.Clone ();
				routineParams.enteringLeftParams.toDoorPoints = TransformPointList (routineParams.enteringLeftParams.toDoorPoints);
				routineParams.enteringLeftParams.thresholdPoints = TransformPointList (routineParams.enteringLeftParams.thresholdPoints);
				routineParams.enteringLeftParams.toStayPoints = TransformPointList (routineParams.enteringLeftParams.toStayPoints);
			} else if (i < MAX_ENTERING_RIGHT_COUNT + MAX_ENTERING_LEFT_COUNT + MAX_RIDING_COUNT) {
				routineParams.actionType = ActionType.RIDE_RIGHT;

				routineParams.ridingParams = (Riding)this.m_RidingParam.Clone ();
				routineParams.ridingParams.landingPoints = TransformPointList (routineParams.ridingParams.landingPoints);
				routineParams.ridingParams.runPoints = TransformPointList (routineParams.ridingParams.runPoints);
			}

			// The slot is reserved and the occupant counted before returning, so a second call in
			// the same frame moves on to the next slot; Finish undoes both.
			this.m_UseMask |= routineParams.useMask;
			this.m_EnteringCount++;
			return CreateParam (CharacterState.Decoparts_FrenchShop, routineParams);
		}

		return null;
	}


	/// <summary>
	/// 遷移していいかどうか判定
	/// </summary>
	/// <returns></returns>
	public override bool IsAnimationEnable()
	{
		// Transitions are allowed only while no slot is in use.
		return !IsBusy();
	}


	/// <summary>
	/// アニメーション強制再生のロック申請
	/// </summary>
	/// <param name="isLock"> true ならロック、false ならアンロック </param>
	public void RequestLockAnimation(bool isLock)
	{
		// Calls are counted, so each lock needs its own unlock; playback stays blocked while the
		// count is above zero.
		if (isLock) {
			m_LockRequestCount += 1;
		} else {
			m_LockRequestCount -= 1;
		}
	}


	/// <summary>
	/// 扉開ける
	/// </summary>
	public void OpenDoor()
	{
		m_CloseDoorObjects.ForEach((GameObject o) => {
			o.SetActive (false);
		});
		m_OpenDoorObjects.ForEach((GameObject o) => {
			o.SetActive (true);
		});
		// e.g. two opens then one close leave the door open until the second close.
		m_OpenDoorRequestCount += 1;
	}


	/// <summary>
	/// 扉閉める
	/// </summary>
	public void CloseDoor()
	{
        m_OpenDoorRequestCount -= 1;

		// Only the close that brings the count back to zero restores the closed visuals.
		if (m_OpenDoorRequestCount == 0) {
			m_CloseDoorObjects.ForEach((GameObject o) => {
				o.SetActive (true);
			});
			m_OpenDoorObjects.ForEach((GameObject o) => {
				o.SetActive (false);
			});
		}
	}


	/// <summary>
	/// 扉を閉めた状態に戻す
	/// </summary>
	public void ResetDoor()
	{
		// Discards all pending open requests and forces light and smoke off regardless of
		// occupants.
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObjects.ForEach((GameObject o) => {
			o.SetActive (true);
		});
		m_OpenDoorObjects.ForEach((GameObject o) => {
			o.SetActive (false);
		});

		SetLightForce(false);
		SetSmogForce(false);
	}


	/// <summary>
	/// 窓開ける
	/// </summary>
	public void OpenWindow()
	{
		m_CloseWindowObjects.ForEach((GameObject o) => {
			o.SetActive (false);
		});
		m_OpenWindowObjects.ForEach((GameObject o) => {
			o.SetActive (true);
		});
	}


	/// <summary>
	/// 窓閉める
	/// </summary>
	public void CloseWindow()
	{
		m_CloseWindowObjects.ForEach((GameObject o) => {
			o.SetActive (true);
		});
		m_OpenWindowObjects.ForEach((GameObject o) => {
			o.SetActive (false);
		});
	}
	

	/// <summary>
	/// 光られる
	/// </summary>
	public void SetLight(bool isEnable)
	{
		// Turning on always applies; turning off is ignored while anyone is still counted inside.
		if (isEnable) {
			m_LightOnObjects.ForEach((GameObject o) => {
				o.SetActive (true);
			});
			m_LightOffObjects.ForEach((GameObject o) => {
				o.SetActive (false);
			});
		} else if (!isEnable && m_EnteringCount == 0) { // 誰も待機してなかったら
			m_LightOnObjects.ForEach((GameObject o) => {
				o.SetActive (false);
			});
			m_LightOffObjects.ForEach((GameObject o) => {
				o.SetActive (true);
			});
		}
	}


	/// <summary>
	/// 光られる
	/// </summary>
	private void SetLightForce(bool isEnable)
	{
		m_LightOnObjects.ForEach((GameObject o) => {
			o.SetActive (isEnable);
		});
		m_LightOffObjects.ForEach((GameObject o) => {
			o.SetActive (!isEnable);
		});
	}


	/// <summary>
	/// 煙を吐く
	/// </summary>
	public void SetSmog(bool isEnable)
	{
		// Same rule as SetLight: enabling always emits, and disabling waits until the occupant
		// count is zero.
		m_SmokeParticles.ForEach((ParticleEmitter smoke) =>	{
			if (isEnable) {
				smoke.emit = true;
			} else if (!isEnable && m_EnteringCount == 0) { // 誰も待機してなかったら
				smoke.emit = false;
			}
		});
	}


	/// <summary>
	/// 煙を吐く
	/// </summary>
	private void SetSmogForce(bool isEnable)
	{
		m_SmokeParticles.ForEach((ParticleEmitter smoke) =>	{
			smoke.emit = isEnable;
		});
	}


	/// <summary>
	/// 店部分から出る時に使う
	/// </summary>
	/// <returns></returns>
	public bool CanExitRoom()
	{
		// e.g. with a 1.0 s interval and a last exit at 5.0, a call at 5.6 returns false and one
		// at 6.2 returns true and records 6.2.
		if ((Time.time - this.m_LastExitTime) > this.m_ExitRoomInterval){
			this.m_LastExitTime = Time.time;
			return true;
		}

		return false;
	}


	/// <summary>
	/// タップ用のアニメーションを再生する
	/// </summary>
	public void PlayTapAnimation()
	{
		// Skipped while a clip is playing, while the Animation component is missing, or while
		// locked.
		if (IsAnimating () || IsLockingAnimation ()) {
			return;
		}


		// 定義確認
		if (base.GetComponent<Animation>().GetClip("DecopartsTap") != null) {
			base.GetComponent<Animation>().Play("DecopartsTap");
		}
		if (GetComponent<Animation>().GetClip("DecopartsTap2") != null) {
			base.GetComponent<Animation>().Play("DecopartsTap2");
		}
	}


	/// <summary>
	/// アニメーションを再生する
	/// </summary>
	public void PlayAnimation()
	{
		if (IsAnimating () || IsLockingAnimation ()) {
			return;
		}
		
		// Integer Range excludes its upper bound, so with 4 clips the index is 0, 1 or 2 and the
		// clip played is DecoHouse0 to DecoHouse2.
		int rndindex = UnityEngine.Random.Range(0, base.GetComponent<Animation>().GetClipCount() - 1);
		base.GetComponent<Animation>().Play("DecoHouse" + rndindex);
	}
	
	
	/// <summary>
	/// アニメーションが再生中か
	/// </summary>
	/// <returns></returns>
	public bool IsAnimating()
	{
		// A destroyed object compares equal to null in Unity; reporting it as playing makes the
		// play methods skip it.
		if (this == null) {
			return true;
		}
		
		Animation animation = GetComponent<Animation>();
		// A missing Animation component is also reported as playing, which again blocks playback.
		if (animation == null) {
			return true;
		}
		return animation.isPlaying;
	}


	/// <summary>
	/// アニメーション強制再生ロック中か判定
	/// </summary>
	/// <returns></returns>
	bool IsLockingAnimation()
	{
		return m_LockRequestCount > 0;
	}
}
