/*
 * Runs a tree house that several cats can enter one after another through a single entry point,
 * each given its own stay point. Slots are bits in used and are counted by m_EnteringCount;
 * IsUsable claims one and Finish releases it. All live houses register in a static list so
 * GetRandomDecoHouse can pick an open one. Door visuals follow a reference count from OpenDoor and
 * CloseDoor, and a separate lock count blocks tap and idle animations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class TreeHouse : DecopartsManager {
	// 構造体
	public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3 thresholdPoint;
		public Vector3 stayPoint;
		public float thresholdPointReachTime;
		public float stayPointReachTime;
		public float stayAnimTime;
		public int useFlag;
		public int minStayCount;
		public int maxStayCount;
	}



	// 変数(インスペクタから調整)
	[SerializeField] private float m_ThresholdPointReachTime = 0.8f;
	[SerializeField] private float m_StayPointReachTime = 0.8f;
	[SerializeField] private float m_StayAnimTime = 0.8f;
	[SerializeField] private int m_MaxEnteringCount = 2;
	[SerializeField] private int m_MinStayCount = 3;
	[SerializeField] private int m_MaxStayCount = 4;
	[SerializeField] private Vector3 m_EntryPoint;
	[SerializeField] private Vector3 m_ThresholdPoint;
	[SerializeField] private Vector3 m_LandingPoint;	// ネコが段々を登りきったところの座標。持ってる方が良いので持つ
	[SerializeField] private Vector3 m_MiddlePoint;
	[SerializeField] private Vector3[] m_StayPoints;
	[SerializeField] private Vector3[] m_Stairs;	// 中間地点から、登り切った地点までの座標!(始点はいれない。終点を入れるかどうかは不明)
	[SerializeField] private float m_ExitRoomInterval = 1.0f;

	// カットシーン用の情報
	[SerializeField] private GameObject m_CloseDoorObject;								// ドアを開ける前のオブジェクト
	[SerializeField] private GameObject m_OpenDoorObject;								// ドアを開けた後のオブジェクト
	private int m_OpenDoorRequestCount;													// ドアを開けるコマンドが何回発行されたかをカウントする用の変数
	private int m_EnteringCount;														// 0~m_MaxEnteringCountの値をとる
	private int m_LockRequestCount;                                                     // ドアの開閉ロックカウント
	private float m_LastExitTime;                                                       // 最終退場時間
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_TreeHouse;            // 登録するネコのステート

	// 内部状態変数
	private int used;																	// ビットで使用中かどうかをチェックしている


	// staticメンバ
	private static List<TreeHouse> decoHouses = new List<TreeHouse>();
	/// <summary>
	/// Filter predicate for GetRandomDecoHouse, built on first use and reused.
	/// </summary>
	private static Func<TreeHouse, bool> fms;






	// entry point
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(new Vector3[] { m_EntryPoint });
	}

	public override bool IsBusy()
	{
		return m_EnteringCount > 0;
	}

	public override bool IsAllBusy()
	{
		// Full once as many cats have entered as there are slots, e.g. 2 with the default.
		return m_EnteringCount >= m_MaxEnteringCount;
	}

	public override bool IsBusyByEntryPoint(int i)
	{
		return IsAllBusy();
	}



	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}



	// ネコが使用終了時に呼び出すメソッド
	public void Finish(int useFlag)
	{
		// Must pair with one successful IsUsable, since it undoes both the count and the slot bit.
		m_EnteringCount--;
		used &= ~useFlag;
	}



	// 初期化
	protected override void Awake()
	{
		base.Awake();

		used = 0;
		m_EnteringCount = 0;

		// Registering here and removing in OnDestroy keep the static list to live instances.
		decoHouses.Add(this);
	}



	// 階段位置の取得用メソッド
	public Vector3[] getStairsPos()
	{
		// ここでトランスフォーム
		Vector3[] ret = new Vector3[m_Stairs.Length];
		// Converted through TransformPoint on each call into a new array, so callers may keep it.
		for (int i = 0; i < ret.Length; i++) ret[i] = TransformPoint(m_Stairs[i]);
		return ret;
	}


	public Vector3 getLandingPosition()
	{
		return TransformPoint(m_LandingPoint);
	}

	public Vector3 getMiddlePosition()
	{
		return TransformPoint(m_MiddlePoint);
	}


	
	// Destroy
	void OnDestroy()
	{
		decoHouses.Remove(this);
	}




	// 遊び中でない空いているデコの家を取ってくる
	public static TreeHouse GetRandomDecoHouse()
	{
		if (decoHouses.Count == 0)
			return null;

		// 空いている家を得る
		if (fms == null) {
			// A house qualifies only if it has an object manager, is fixed in place and still has
			// a free slot.
			fms = (House) => {
				if (House == null || House.objManager == null)
					return false;
				if (!House.objManager.IsFixed())
					return false;
				return !House.IsAllBusy();
			};
		}
		TreeHouse[] openedHouses = decoHouses.Where(fms).ToArray();
		if (openedHouses.Length <= 0)
			return null;
		// 乱数で返す！
		return openedHouses[UnityEngine.Random.Range(0, openedHouses.Length)];
	}






	// ネコがその装飾品を使用できるかをチェックし、使用可能であれば装飾品を使用するパラメータを返す
	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy())
			return null;

		Vector3 charaDelta = chara.transform.localPosition - this.transform.localPosition;
		Vector3 localPos = RevisionTurn(m_EntryPoint);

		// Every slot shares one entry point, so when the cat is too far no other slot can do
		// better and null is returned at once. For example, with used = 1, index 0 is skipped and
		// index 1 takes bit 2 and m_StayPoints[1]. m_StayPoints therefore needs at least
		// m_MaxEnteringCount entries.
		for (int index = 0; index < m_MaxEnteringCount; index++) {
			int useFlag = 1 << index;

			// もう使われていたら空いているところをチェックする
			if ((useFlag & used) != 0)
				continue;

			// 場所チェック
			if ((localPos - charaDelta).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
				return null;

			// 使用状態に
			used |= useFlag;
			m_EnteringCount++;

			// 挙動を返す
			TreeHouse.RoutineParam prm = new TreeHouse.RoutineParam();
			prm.entryPoint = localPos;
			prm.thresholdPoint = RevisionTurn(m_ThresholdPoint);
			prm.stayPoint = RevisionTurn(m_StayPoints[index]);
			prm.thresholdPointReachTime = m_ThresholdPointReachTime;
			prm.stayPointReachTime = m_StayPointReachTime;
			prm.stayAnimTime = m_StayAnimTime;
			prm.useFlag = useFlag;
			prm.minStayCount = m_MinStayCount;
			prm.maxStayCount = m_MaxStayCount;

			return CreateParam(changeState, prm);
		}

		return null;
	}




	// ロック用の関数
	public void RequestLockAnimation(bool isLock)
	{
		if (isLock)
			m_LockRequestCount++;
		else
			m_LockRequestCount--;
	}

	// ドアを開けるメソッド
	public void OpenDoor()
	{
		m_CloseDoorObject.SetActive(false);
		m_OpenDoorObject.SetActive(true);
		m_OpenDoorRequestCount++;
	}

	// ドアを閉めるメソッド
	public void CloseDoor()
	{
		// The door closes only when the count returns to 0, so each OpenDoor needs one matching
		// CloseDoor; ResetDoor forces it shut and zeroes the count.
		m_OpenDoorRequestCount--;
		if (m_OpenDoorRequestCount == 0)
		{
			m_CloseDoorObject.SetActive(true);
			m_OpenDoorObject.SetActive(false);
		}
	}

	// ドアを強制的に閉めるメソッド
	public void ResetDoor()
	{
		m_OpenDoorRequestCount = 0;
		m_CloseDoorObject.SetActive(true);
		m_OpenDoorObject.SetActive(false);
	}



	// ネコが出て行けるか判定
	public bool CanExitRoom()
	{
		// Lets at most one cat out per interval. With 1.0 s, a call at 5.0 s succeeds and stores
		// 5.0, one at 5.6 s fails, and one at 6.1 s succeeds.
		if (Time.time - m_LastExitTime > m_ExitRoomInterval) {
			m_LastExitTime = Time.time;
			return true;
		} else
			return false;
	}



	// ユーザーがタイルをタップすると呼び出されるメソッド
	public void PlayTapAnimation()
	{
		// Skipped while any animation is playing or a lock is held; when both tap clips exist,
		// both Play calls are made in this order.
		if (!IsAnimating() && !IsLockingAnimation())
		{
			if (GetComponent<Animation>().GetClip("DecopartsTap") != null)
			{
				GetComponent<Animation>().Play("DecopartsTap");
			}
			if (GetComponent<Animation>().GetClip("DecopartsTap2") != null)
			{
				GetComponent<Animation>().Play("DecopartsTap2");
			}
		}
	}

	public void PlayAnimation()
	{
		// The clip name is DecoTreeHouse plus a random int. Range excludes its upper bound, so
		// with 4 clips the suffix is 0, 1 or 2.
		if ((IsAnimating() || IsLockingAnimation()) == false)
			GetComponent<Animation>().Play("DecoTreeHouse" + UnityEngine.Random.Range(0, GetComponent<Animation>().GetClipCount() - 1));
	}


	public bool IsAnimating()
	{
		// Unity's overloaded null check catches a destroyed object; that case and a missing
		// Animation both count as animating, so no clip is started.
		if (this == null)
			return true;

		Animation ani = GetComponent<Animation>();

		if (ani == null)
			return true;
		else
			return ani.isPlaying;
	}

	private bool IsLockingAnimation()
	{
		// A lock is held while RequestLockAnimation(true) calls outnumber
		// RequestLockAnimation(false) calls.
		return m_LockRequestCount > 0;
	}
}
