/*
 * Lets characters use a placed house decoration through numbered entrances: entrances 0 and 1
 * start an entering action, and entrances 2 and 3 start a ride action that also carries the
 * entering points and a last point. IsUsable tries every configured entrance in a freshly shuffled
 * order. It reserves the first free one within reach by setting its bit in m_UseMask and returns
 * routine parameters through CreateParam. Every claim, ride or entering, raises m_EnteringCount,
 * and Finish lowers it again while freeing the mask, so the lights stay on until the last user
 * finishes. Door, lock and animation requests are counters that overlap across characters, and a
 * static list of live instances feeds GetRandomDecoHouse.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 静的オブジェクト：ライドつきはたご（入口をランダムな順で確認）
/// </summary>
public class HouseWithRide2 : DecopartsManager
{
    //入場位置のリスト
    [SerializeField]
    private List<UnityEngine.Vector3> m_EntryPoints;

    //入場アクションのパラメータ
    [SerializeField]
    private HouseWithRide2.EnteringParams m_EnteringParams;
    /// <summary>
    /// Inspector-set settings copied into every routine of this house, entering and ride alike,
    /// after TransformPoint.
    /// </summary>
    [Serializable]
    public class EnteringParams
    {
        public UnityEngine.Vector3 m_ThresholdPoint;
        public UnityEngine.Vector3 m_StayPoint;
        /// <summary>
        /// Default stay range is 3 to 5 with a 0.8 animation time, copied unchanged into routines.
        /// </summary>
        public int m_MinStayCount = 3;
        public int m_MaxStayCount = 5;
        public float stayAnimTime = 0.8f;
    }

    //乗車アクションのパラメータ
    [SerializeField]
    private HouseWithRide2.RideParams m_RideParams;
    /// <summary>
    /// Element k of each list serves entrance MAX_ENTERING_COUNT + k; all three lists are indexed
    /// together for a ride entrance, so each needs an element for every ride entrance that can be
    /// claimed.
    /// </summary>
    [Serializable]
    public class RideParams
    {
        public List<UnityEngine.Vector3> m_LandingPoints;
        public List<UnityEngine.Vector3> m_SleepPoints;
        /// <summary>
        /// Per-ride-entrance point carried into RoutineParam.lastPoint.
        /// </summary>
        public List<UnityEngine.Vector3> m_LastPoints;
        public int m_MinSleepSec = 10;
        public int m_MaxSleepSec = 30;
    }

    //アクション実行時のパラメータ
    public class RoutineParam
    {
        /// <summary>
        /// Built by IsUsable; a ride routine fills both its ride fields and the entering fields,
        /// while an entering routine leaves landingPoint, sleepPoint and lastPoint at the zero
        /// vector.
        /// </summary>
        public HouseWithRide2.ActionType actionType;
        /// <summary>
        /// Holds one bit, 1 &lt;&lt; entrance index; Finish expects this value back.
        /// </summary>
        public int useMask;
        public UnityEngine.Vector3 entryPoint;
        public UnityEngine.Vector3 thresholdPoint;
        public UnityEngine.Vector3 stayPoint;
        public int minStayCount;
        public int maxStayCount;
        public float stayAnimTime;
        public UnityEngine.Vector3 landingPoint;
        public UnityEngine.Vector3 sleepPoint;
        public UnityEngine.Vector3 lastPoint;
        /// <summary>
        /// Kept at 10 and 30 in entering routines and replaced from RideParams in ride routines.
        /// </summary>
        public int minSleepSec = 10;
        public int maxSleepSec = 30;
    }

    //閉じたドアのオブジェクトのリスト
    [SerializeField]
    private List<GameObject> m_CloseDoorObjects;

    //開いたドアのオブジェクトのリスト
    [SerializeField]
    private List<GameObject> m_OpenDoorObjects;

    //ライト点灯時のオブジェクトのリスト
    [SerializeField]
    private List<GameObject> m_LightOnObjects;

    //ライト消灯時のオブジェクトのリスト
    [SerializeField]
    private List<GameObject> m_LightOffObjects;

    //煙のリスト
    [SerializeField]
    private List<ParticleEmitter> m_SmokeParticles;

    //ドアを開く要求数
    private int m_OpenDoorRequestCount = 0;

    //入場中の数
    private int m_EnteringCount = 0;

    //アニメーションのロック要求数
    private int m_LockRequestCount;

    //最後に退室した時刻
    private float m_LastExitTime;

    //退室の間隔
    [SerializeField]
    private float m_ExitRoomInterval = 1;

    //使用中の入口のフラグ
    private int m_UseMask;

    //アクションタイプ
    public enum ActionType
    {
        /// <summary>
        /// RIDE is 0, the default for a new RoutineParam.actionType.
        /// </summary>
        RIDE,
        ENTERING,
    }

    /// <summary>
    /// 入口座標の配列を返します
    /// </summary>
    /// <returns></returns>
    public override UnityEngine.Vector3[] GetEntryPoints()
    {
        // RevisionTurn adjusts a new array from ToArray, leaving the serialized list unchanged.
        return RevisionTurn(m_EntryPoints.ToArray());
    }

    /// <summary>
    /// いずれかの入口が使用中かどうかを判断します
    /// </summary>
    /// <returns></returns>
    public override bool IsBusy()
    {
        // Any set bit, from either entrance type, makes the house busy.
        return (m_UseMask != 0) ? true : false;
    }

    /// <summary>
    /// Decopartsの装飾オブジェクトの場所を確認し、入口のすべてが使用されているかどうかを判断します
    /// </summary>
    /// <returns></returns>
    public override bool IsAllBusy()
    {
        // e.g. 4 entrances give (1 << 4) - 1 = 15; an empty list gives 0, which makes the house
        // count as all busy.
        int allMask = (1 << m_EntryPoints.Count) - 1;
        return ((m_UseMask & allMask) == allMask) ? true : false;
    }

    /// <summary>
    /// 指定した入口が使用中かどうかを調べる
    /// </summary>
    /// <param name="entryPointIndex"></param>
    /// <returns></returns>
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        // Reads bit 1 << entryPointIndex, the same bit IsUsable sets on a claim.
        return ((m_UseMask & (1 << entryPointIndex)) != 0) ? true : false;
    }

    /// <summary>
    /// すべての入口が使用中の場合にアニメーション再生中とみなします
    /// </summary>
    /// <returns></returns>
    public override bool IsPlayingAnimation()
    {
        // Occupancy stands in for animation: a fully claimed house reports true here.
        return IsAllBusy();
    }

    /// <summary>
    /// 使用した入口を解放して終了する
    /// </summary>
    /// <param name="useMask"></param>
    public void Finish(int useMask)
    {
        // Frees just the passed bits, leaving other characters' claims in place.
        m_UseMask &= ~useMask;
        // Decrements for every mask, matching IsUsable, which counts ride and entering claims
        // alike; each claimed mask must be finished once to keep the count in step.
        m_EnteringCount--;
        // Called after the decrement so the last user to finish switches the lights off; earlier
        // finishers leave them on.
        SetLight(false);
    }

    /// <summary>
    /// 初期化
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // Starts with all entrances free and no counted user.
        m_UseMask = 0;
        m_EnteringCount = 0;

        // Joins the static list used by GetRandomDecoHouse.
        decoHouses.Add(this);
    }

    /// <summary>
    /// Unity calls this on destruction, removing the house from the static list.
    /// </summary>
    private void OnDestroy()
    {
        decoHouses.Remove(this);
    }

    /// <summary>
    /// 使用可能なはたごをランダムに返します
    /// </summary>
    /// <returns></returns>
    public static HouseWithRide2 GetRandomDecoHouse()
    {
        // An empty registry yields no house.
        if(decoHouses.Count == 0) return null;

        // Keeps houses that are not destroyed, have an objManager reporting IsFixed, and still
        // have a free entrance.
        var freeHouses = decoHouses.Where((house) => {return house != null && house.objManager != null ? house.objManager.IsFixed() && !house.IsAllBusy() : false;}).ToArray();

        // Int Random.Range excludes the upper bound, so every qualifying index 0 to Length - 1 is
        // reachable; null if none qualify.
        return (freeHouses.Length > 0) ? freeHouses[UnityEngine.Random.Range(0, freeHouses.Length)] : null;
    }

    //入場アクションの最大数
    private static readonly int MAX_ENTERING_COUNT = 2;

    //乗車アクションの最大数
    private static readonly int MAX_RIDE_COUNT = 1;

    //アクションの最大数（入場を含む）
    private static readonly int MAX_ACTION_COUNT = MAX_ENTERING_COUNT + MAX_RIDE_COUNT;

    //配置中のはたごのリスト
    private static List<HouseWithRide2> decoHouses = new List<HouseWithRide2>();

    /// <summary>
    /// Decides whether a character can use this house now and, if so, claims an entrance and
    /// returns its routine parameters; returns null when all entrances are busy or no free one is
    /// close enough.
    /// </summary>
    protected override Param IsUsable(Character chara)
    {
        // Skips the shuffle and distance checks once every entrance is claimed.
        if(IsAllBusy()) return null;

        //入口を確認する順番をシャッフル
        int[] numArray = new int[m_EntryPoints.Count];
        // Starts as the identity order 0 to Count - 1.
        for (int i = 0; i < numArray.Length; i ++) numArray[i] = i;
        // Swaps each slot with a random slot in [0, Count), so values are only rearranged; e.g.
        // [0,1,2] with picks 2, 2, 0 becomes [2,1,0], then [2,0,1], then [1,0,2].
        for (int i = 0; i < numArray.Length; i ++)
        {
            int swapIndex = UnityEngine.Random.Range(0, numArray.Length);
            int k = numArray[i];
            numArray[i] = numArray[swapIndex];
            numArray[swapIndex] = k;
        }

        // Character offset from the house in local space, compared below with the turned entry
        // offsets.
        var charaPos = chara.transform.localPosition - this.transform.localPosition;

        //エントリーポイントの距離を確認し
        for (int i_ = 0; i_ < numArray.Length; i_++)
        {
            // Every shuffled position is tried, and each names a real
            // entrance index.
            int i = numArray[i_];
            // Claimed entrances are passed over and the search moves to the next shuffled index.
            if (IsBusyByEntryPoint(i)) continue;

            // 入場したら確認
            var entryPointPosition = RevisionTurn(m_EntryPoints[i]); //回転するので再計算
            var space = (entryPointPosition - charaPos);
            // Squared comparison avoids a square root; a far entrance does not end the search.
            if (space.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;

            //パラメータ作成
            HouseWithRide2.RoutineParam routine = new HouseWithRide2.RoutineParam();

            // The routine's entry point uses TransformPoint, while the distance check used
            // RevisionTurn.
            routine.entryPoint = TransformPoint(m_EntryPoints[i]);

            // Index 0 or 1 gives ENTERING, and 2 or 3 gives RIDE.
            switch (i)
            {
                case 0:
                case 1:
                    // Raised for entering claims here and for ride claims below; Finish lowers it
                    // for any mask.
                    m_EnteringCount++;
                    routine.actionType = HouseWithRide2.ActionType.ENTERING;
                    routine.thresholdPoint = TransformPoint(m_EnteringParams.m_ThresholdPoint);
                    routine.stayPoint = TransformPoint(m_EnteringParams.m_StayPoint);
                    routine.stayAnimTime = m_EnteringParams.stayAnimTime;
                    routine.minStayCount = m_EnteringParams.m_MinStayCount;
                    routine.maxStayCount = m_EnteringParams.m_MaxStayCount;
                break;
                case 2:
                case 3:
                    // Ride claims are counted too, so SetLight(false) leaves the lights on during
                    // a ride.
                    m_EnteringCount++;
                    routine.actionType = HouseWithRide2.ActionType.RIDE;
                    // Entrance 2 reads element 0 of each ride list, and entrance 3 reads element
                    // 1.
                    routine.landingPoint = TransformPoint(m_RideParams.m_LandingPoints[i - MAX_ENTERING_COUNT]);
                    routine.sleepPoint = TransformPoint(m_RideParams.m_SleepPoints[i - MAX_ENTERING_COUNT]);
                    routine.lastPoint = TransformPoint(m_RideParams.m_LastPoints[i - MAX_ENTERING_COUNT]);
                    routine.minSleepSec = m_RideParams.m_MinSleepSec;
                    routine.maxSleepSec = m_RideParams.m_MaxSleepSec;
                    // A ride routine also gets the entering threshold, stay point and stay
                    // settings, while entering routines get no ride data.
                    routine.thresholdPoint = TransformPoint(m_EnteringParams.m_ThresholdPoint);
                    routine.stayPoint = TransformPoint(m_EnteringParams.m_StayPoint);
                    routine.stayAnimTime = m_EnteringParams.stayAnimTime;
                    routine.minStayCount = m_EnteringParams.m_MinStayCount;
                    routine.maxStayCount = m_EnteringParams.m_MaxStayCount;
                break;
            }

            // Claims the entrance before returning so later calls skip it; e.g. entrance 3 sets
            // bit value 8.
            routine.useMask = 1 << i;
            m_UseMask |= routine.useMask;
            // Pairs the routine with this house type's own CharacterState value.
            return CreateParam(CharacterState.Decoparts_HouseWithRide2, routine);
        }
        // Nothing is claimed when no free entrance was in range.
        return null;
    }

    /// <summary>
    /// ふさがり状態を設定します
    /// </summary>
    /// <param name="isLock"></param>
    public void RequestLockAnimation(bool isLock)
    {
        // Counts nested locks; PlayTapAnimation and PlayAnimation stay blocked until every lock
        // has been released.
        if (isLock)
        {
            m_LockRequestCount += 1;
        }
        else
        {
            m_LockRequestCount -= 1;
        }
    }

    /// <summary>
    /// 門戸を開く
    /// </summary>
    public void OpenDoor()
    {
        // Opens visually on every call and counts it, so each OpenDoor needs a matching CloseDoor.
        m_CloseDoorObjects.ForEach((GameObject o) => { o.SetActive(false); });
        m_OpenDoorObjects.ForEach((GameObject o) => { o.SetActive(true); });
        m_OpenDoorRequestCount++;
    }

    /// <summary>
    /// 門戸を閉じる
    /// </summary>
    public void CloseDoor()
    {
        m_OpenDoorRequestCount--;

        // Closes once the count returns to 0, e.g. after two opens and two closes, but not after
        // the first close.
        if(m_OpenDoorRequestCount == 0)
        {
            m_CloseDoorObjects.ForEach((GameObject o) => { o.SetActive(true); });
            m_OpenDoorObjects.ForEach((GameObject o) => { o.SetActive(false); });
        }
    }

    /// <summary>
    /// ドアを初期化します
    /// </summary>
    public void ResetDoor()
    {
        // Clears pending open requests and forces the closed door and lights-off objects, ignoring
        // m_EnteringCount.
        m_OpenDoorRequestCount = 0;
        m_CloseDoorObjects.ForEach((GameObject o) => { o.SetActive(true); });
        m_OpenDoorObjects.ForEach((GameObject o) => { o.SetActive(false); });
        SetLightForce(false);
    }

    /// <summary>
    /// ライトを設定します
    /// </summary>
    /// <param name="isEnable"></param>
    public void SetLight(bool isEnable)
    {
        // Switching on always applies; switching off waits until no counted user remains.
        if(isEnable)
        {
            m_LightOnObjects.ForEach((GameObject o) => { o.SetActive(true); });
            m_LightOffObjects.ForEach((GameObject o) => { o.SetActive(false); });
        }
        else if(!isEnable && m_EnteringCount == 0)
        {
            m_LightOnObjects.ForEach((GameObject o) => { o.SetActive(false); });
            m_LightOffObjects.ForEach((GameObject o) => { o.SetActive(true); });
        }
    }

    /// <summary>
    /// ライトを設定します
    /// </summary>
    /// <param name="isEnable"></param>
    private void SetLightForce(bool isEnable)
    {
        m_LightOnObjects.ForEach((GameObject o) => { o.SetActive(isEnable); });
        m_LightOffObjects.ForEach((GameObject o) => { o.SetActive(!isEnable); });
    }

    /// <summary>
    /// 前回の退室から一定時間が経っていれば退室を許可します
    /// </summary>
    /// <returns></returns>
    public bool CanExitRoom()
    {
        // Grants an exit after more than m_ExitRoomInterval seconds since the last grant; with 1
        // second and a last exit at 10.0, a call at 10.5 gets false and one at 11.1 gets true.
        if(Time.time - m_LastExitTime > m_ExitRoomInterval)
		{
            // The first exit needs Time.time past the interval, since m_LastExitTime starts at 0;
            // rejected calls leave the timestamp alone.
            m_LastExitTime = Time.time;
            return true;
        }
        return false;
    }

    /// <summary>
    /// タップアニメーションを再生
    /// </summary>
    public void PlayTapAnimation()
    {
        // Nothing plays while a clip is running, the Animation is missing, the object is
        // destroyed, or a lock is held.
        if (IsAnimating() || IsLockingAnimation()) return;

        // Both tap clips are optional; if both exist, Play is called for each in turn.
        if (GetComponent<Animation>().GetClip("DecopartsTap") != null)
        {
            GetComponent<Animation>().Play("DecopartsTap");
        }
        if (GetComponent<Animation>().GetClip("DecopartsTap2") != null)
        {
            GetComponent<Animation>().Play("DecopartsTap2");
        }
    }

    /// <summary>
    /// アニメーションを再生
    /// </summary>
    public void PlayAnimation()
    {
        if (IsAnimating() || IsLockingAnimation()) return;

        var clipCount = GetComponent<Animation>().GetClipCount();
        // The exclusive upper bound of int Random.Range limits the index to 0 through clipCount -
        // 2; e.g. 4 clips pick DecoHouse0 to DecoHouse2.
        var animationIndex = UnityEngine.Random.Range(0, clipCount - 1);
        var animation = GetComponent<Animation>();
        var clipName = "DecoHouse" + animationIndex;
        animation.Play(clipName);
    }

    /// <summary>
    /// アニメーション中であるかチェックします
    /// </summary>
    /// <returns>アニメーション中ならばtrue</returns>
    public bool IsAnimating()
    {
        // A destroyed component equals null under Unity's ==, and reporting true keeps callers
        // from playing clips on it.
        if (this == null) return true;

        var anim = GetComponent<Animation>();
        if (anim == null) return true;

        return anim.isPlaying;
    }

    /// <summary>
    /// アニメーションロック中なら, true
    /// </summary>
    private bool IsLockingAnimation()
    {
        return (m_LockRequestCount > 0);
    }
}
