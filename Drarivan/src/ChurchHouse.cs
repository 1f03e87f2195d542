/*
 * Runs a church building that characters enter through one entry point, counting them up to
 * m_MaxEnteringCount. IsUsable takes a slot and returns the turn-corrected threshold and stay
 * points with their timings. Finish frees the slot, turns the light off once the church is empty
 * and stops the bell. Every instance sits in a static list, so GetRandomDecoHouse can pick one
 * that is fixed and not full. Door and animation-lock requests are counters, so open and lock
 * calls must be balanced by close and unlock calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ChurchHouse : DecopartsManager {
    [SerializeField]
    private Vector3 m_EntryPoint;
    [SerializeField]
    private Vector3 m_ThresholdPoint;
    [SerializeField]
    private Vector3 m_StayPoint;
    [SerializeField]
    private float m_ThresholdPointReachTime = 0.8f;
    [SerializeField]
    private float m_StayPointReachTime = 0.8f;
    [SerializeField]
    private float m_StayAnimTime = 0.8f;
    [SerializeField]
    private GameObject m_CloseDoorObject;
    [SerializeField]
    private GameObject m_OpenDoorObject;
    [SerializeField]
    private GameObject m_LightOnObject;
    [SerializeField]
    private GameObject m_LightOffObject;

    [SerializeField]
    public ChurchBell m_BellObject;

    [SerializeField]
    private int m_MaxEnteringCount = 2;

    [SerializeField]
    private int m_MinStayCount = 3;

    [SerializeField]
    private int m_MaxStayCount = 5;

    [SerializeField]
    private float m_ExitRoomInterval = 1.0f;

    private int m_OpenDoorRequestCount;

    private int m_EnteringCount;

    private int m_LockRequestCount;

    private float m_LastExitTime;

    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_ChurchHouse;

    public class RoutineParam {
        public Vector3 entryPoint;
        public Vector3 thresholdPoint;
        public Vector3 stayPoint;
        public float thresholdPointReachTime;
        public float stayPointReachTime;
        public float stayAnimTime;
        public int minStayCount;
        public int maxStayCount;
    }

	//教会の家の管理リスト
	static List<ChurchHouse> decoHouses = new List<ChurchHouse>();

    public override Vector3[] GetEntryPoints() {
        return RevisionTurn(new Vector3[] { m_EntryPoint });
    }

    public override bool IsBusy() {
        return m_EnteringCount > 0;
    }

    public override bool IsAllBusy() {
        return m_EnteringCount >= m_MaxEnteringCount;
    }

    public override bool IsBusyByEntryPoint(int i) {
        return IsAllBusy();
    }

    public override bool IsPlayingAnimation() {
        return IsAllBusy();
    }

    public void Finish() {
        m_EnteringCount--;
        // m_EnteringCount is lowered first so that SetLight(false) sees the new count, and only
        // the last one to leave turns the light off.
        SetLight(false);

		if (m_EnteringCount <1 && m_BellObject != null)
			//ベルを止めるトコ
			m_BellObject.StopSE();

    }

    protected override void Awake() {
        base.Awake();
        m_EnteringCount = 0;
		//自分を登録
		decoHouses.Add(this);
    }

	public void DingDong() {

		//ベルを鳴らす
		if (m_BellObject != null) {
			m_BellObject.StartSwinging();
		}
	}

	//デストロイしたら自分を解除
	void OnDestroy() {

		decoHouses.Remove(this);
	}

	//ランダムな家を取得
	public static ChurchHouse GetRandomDecoHouse() {

		if (decoHouses.Count == 0)	return(null);

		var enabled = decoHouses.Where(house =>
		{
			// Skips entries whose object is destroyed, whose part is not fixed, or which are full.
			return (house != null) && (house.objManager != null) && (house.objManager.IsFixed() == true) &&
				   (house.IsAllBusy() == false);
		}).ToArray();

		if (enabled.Length <= 0) {
			return null;
		}

		// The int overload excludes Length, so every remaining house can be picked.
		return enabled[ UnityEngine.Random.Range(0, enabled.Length) ];
	}

    protected override Param IsUsable(Character chara) {
        if (IsAllBusy()) {
            return null;
        }

        Vector3 pos = chara.transform.localPosition - transform.localPosition;

        Vector3 entryPoint = RevisionTurn(m_EntryPoint);

        if (0 < m_MaxEnteringCount) {//エントリーポイントが設定されていたら
            if ((entryPoint - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
                return null;
            }

            // The slot is counted before returning, so at most m_MaxEnteringCount parameters are
            // out at once until Finish is called.
            m_EnteringCount++;

            //引数を作る
            RoutineParam param = new RoutineParam();
            param.entryPoint = entryPoint;

            param.thresholdPoint = RevisionTurn(m_ThresholdPoint);
            param.stayPoint = RevisionTurn(m_StayPoint);
            param.thresholdPointReachTime = m_ThresholdPointReachTime;
            param.stayPointReachTime = m_StayPointReachTime;
            param.stayAnimTime = m_StayAnimTime;
            param.minStayCount = m_MinStayCount;
            param.maxStayCount = m_MaxStayCount;

            return CreateParam(changeState, param);
        }

        return null;
    }

    public void RequestLockAnimation(bool isLock) {

        if (isLock) {
            m_LockRequestCount++;
        } else {
            m_LockRequestCount--;
        }
    }

    public void OpenDoor() {
        m_CloseDoorObject.SetActive(false);
        m_OpenDoorObject.SetActive(true);
        m_OpenDoorRequestCount++;
    }

    public void CloseDoor() {
        m_OpenDoorRequestCount--;

        // The door closes only when the last open request is withdrawn: two OpenDoor calls need
        // two CloseDoor calls.
        if (m_OpenDoorRequestCount == 0) {
            m_CloseDoorObject.SetActive(true);
            m_OpenDoorObject.SetActive(false);
        }
    }

    public void ResetDoor() {
        m_OpenDoorRequestCount = 0;
        m_CloseDoorObject.SetActive(true);
        m_OpenDoorObject.SetActive(false);
    }

    public void SetLight(bool flag) {
        if (flag) {
            m_LightOnObject.SetActive(true);
            m_LightOffObject.SetActive(false);
        } else if (!flag && m_EnteringCount == 0) {
            m_LightOnObject.SetActive(false);
            m_LightOffObject.SetActive(true);
        }
    }

    public bool CanExitRoom() {
        // Lets only one exit through per interval. With an interval of 1.0 and an exit at time
        // 10.0, the next true comes only after time 11.0.
        if (Time.time - m_LastExitTime > m_ExitRoomInterval) {
            m_LastExitTime = Time.time;
            return true;
        }
        return false;
    }

    public void PlayTapAnimation() {
        // IsAnimating returns true when no Animation exists, so the GetComponent calls below run
        // only when one is present.
        if (!IsAnimating() && !IsLockingAnimation()) {
            if (this.GetComponent<Animation>().GetClip("DecopartsTap") != null)
                this.GetComponent<Animation>().Play("DecopartsTap");
            // If both clips exist, both are played; with Play's default mode, the second call
            // stops the first clip in the same layer.
            if (this.GetComponent<Animation>().GetClip("DecopartsTap2") != null)
                this.GetComponent<Animation>().Play("DecopartsTap2");
        }
    }

    public void PlayAnimation() {
        if (!IsAnimating() && !IsLockingAnimation()) {
            // The maximum is exclusive, so with 3 clips NumAnim is 0 or 1.
            var NumAnim = UnityEngine.Random.Range(0, (this.GetComponent<Animation>().GetClipCount() - 1));
            this.GetComponent<Animation>().Play("DecoHouse" + NumAnim);
        }
    }

	//アニメーション取得
	public bool IsAnimating()
	{
		if ( this == null )	return( true );
		Animation anim = GetComponent<Animation>();
		if ( anim == null )	return( true );
		return( anim.isPlaying );
	}

    private bool IsLockingAnimation()//教会の家のアニメーション中のドアのリクエスト中か取得する
    {
        // Any outstanding lock request blocks both PlayTapAnimation and PlayAnimation.
        return m_LockRequestCount > 0;
    }

}
