/*
 * Manages a theme-park house whose entry points are tracked as bits in m_UseMask, with
 * m_EnteringCount counting the characters inside. IsUsable reserves a free entry point near a
 * character, clones the shared window parameters, offsets them per slot and returns them through
 * CreateParam. Finish releases the slot and then turns lights and smoke off once nobody is left.
 * Door, light and smoke calls are paired: OpenDoor raises a request counter that CloseDoor lowers,
 * and ResetDoor forces everything back. Every instance registers itself in a static list in Awake
 * and leaves it in OnDestroy, so GetRandomDecoHouse can pick a free, fixed house.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ThemeParkAirNyanko : DecopartsManager
{
    public enum ActionType
    {
        RIDE,       // 乗る(遊ぶ)絵
        WINDOW,     // 窓から絵
        ENTERING,   // 出入口から絵
    }

    [System.Serializable]
    public class EnteringAndWindow : System.ICloneable
    {
        public List<Vector3> toDoorPoints;
        public List<Vector3> thresholdPoints;
        public Vector3 stayPoint;
        public float viewSec = 1.0f;
        public float waitSec = 0.1f;
        public bool isLieProne;      // 伏せ判定

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    public class RoutineParam
    {
        public int index;
        /// <summary>
        /// Single bit for the reserved entry point, such as 1 &lt;&lt; 0 = 1 for slot 0. Finish
        /// clears exactly this bit.
        /// </summary>
        public int useMask;
        public Vector3 entryPoint;
        public ActionType actionType;
        public EnteringAndWindow enteringAndWindowParams;
    }

    [SerializeField]
    private static int MAX_ENTERING_AND_WINDOW_COUNT = 1;      // 最大絵(出入口使用・窓使用)数
    /// <summary>
    /// Equal to 1, so IsUsable only ever tries entry point 0, and that slot is always treated as a
    /// window visit.
    /// </summary>
    private static int MAX_ACTION_COUNT = MAX_ENTERING_AND_WINDOW_COUNT;
    [SerializeField]
    private float[] offsetOfEachChara = new float[MAX_ACTION_COUNT];
    // 出入口から取り出
    [SerializeField]
    private List<Vector3> m_EntryPoints;
    // 出入口や窓を使った時の座標
    [SerializeField]
    private EnteringAndWindow m_EnteringAndWindowParam;
    // 他オブジェクト
    [SerializeField]
    private List<GameObject> m_CloseDoorObjects;
    [SerializeField]
    private List<GameObject> m_OpenDoorObjects;
    [SerializeField]
    private List<GameObject> m_LightOnObjects;
    [SerializeField]
    private List<GameObject> m_LightOffObjects;
    [SerializeField]
    private List<ParticleEmitter> m_SmokeParticles;
    [SerializeField]
    private List<GameObject> m_CloseWindowObjects;
    [SerializeField]
    private List<GameObject> m_OpenWindowObjects;
    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_ThemeParkAirNyanko;
    // 管理絵のアニメーション
    [SerializeField]
    private Animation decoAnimation;
    [SerializeField]
    private float m_ExitRoomInterval = 1.0f;

    /// <summary>
    /// Number of OpenDoor calls not yet matched by CloseDoor. The door only shows closed again when
    /// this returns to zero.
    /// </summary>
    private int m_OpenDoorRequestCount;

    private int m_EnteringCount;
    private int m_LockRequestCount;
    private float m_LastExitTime;

    /// <summary>
    /// Bit i is set while entry point i is reserved.
    /// </summary>
    private int m_UseMask;

    /// <summary>
    /// Static, so it is shared by every instance in the scene.
    /// </summary>
    private static List<ThemeParkAirNyanko> decoHouses = new List<ThemeParkAirNyanko>();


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
        // Builds a mask with one bit per entry point. For example, 3 entry points give (1 << 3) -
        // 1 = 0b111, and the house is all busy only when all three bits are set.
        int mask = (1 << m_EntryPoints.Count) - 1;
        return ((m_UseMask & mask) == mask);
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
        // Clears only the caller's bits, so other characters' reservations stay in place.
        m_UseMask &= ~useMask;

        m_EnteringCount--;

        // This must run after the decrement, because SetLight(false) and SetSmog(false) only
        // switch off when m_EnteringCount has reached zero, that is, for the last character out.
        SetLight(false);
        SetSmog(false);
    }

    protected override void Awake()
    {
        base.Awake();

        m_UseMask = 0;
        m_EnteringCount = 0;

        // 管理小屋登録
        decoHouses.Add(this);
    }

    private void OnDestroy()
    {
        // 管理小屋から削除
        decoHouses.Remove(this);
    }

    /// 管理小屋を抽選する
    public static ThemeParkAirNyanko GetRandomDecoHouse()
    {
        // Returns null when no house is registered, and also when every registered house is
        // destroyed, has no objManager, is not fixed, or is all busy.
        if (decoHouses.Count == 0)
        {
            return null;        // 管理小屋が見つからない
        }

        List<ThemeParkAirNyanko> dh = decoHouses;
        ThemeParkAirNyanko[] avaliableDecoHouses = dh.Where((ThemeParkAirNyanko house) => {
            // The == null test uses Unity's destroyed-object check, so entries whose objects are
            // already destroyed are also filtered out.
            if (house == null || house.objManager == null) {
                return (false);
            }
            if (house.objManager.IsFixed()) {
                if (!house.IsAllBusy()) {
                    return (true);
                }
            }
            return (false);
        }).ToArray();
        if (avaliableDecoHouses.Length > 0) {
            // The int overload of Random.Range excludes its upper bound, so any index from 0 to
            // Length - 1 can be chosen.
            return (avaliableDecoHouses[UnityEngine.Random.Range(0, avaliableDecoHouses.Length)]);
        }

        return (null);
    }

    // デコ・アニメーション
    // 移動しないで絵が踊るアニメーションを再生する
    public void PlayDecoAnimation()
    {
        // アニメーションの再生が終わってない場合は無視
        if (!decoAnimation.isPlaying)
        {
            // Play is only started when the clip is not already playing, so repeated calls do not
            // restart it.
            decoAnimation.Play();
        }
    }

    /// <summary>
    /// Scans the slots for one that is free and within ENTRY_DISTANCE_LIMIT_SQR of the character.
    /// It sets the slot's bit, counts the character in and returns the parameters, or returns null
    /// when no slot qualifies.
    /// </summary>
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        if (IsAllBusy())
        {
            return null;
        }

        Vector3 charaLocalPos = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < MAX_ACTION_COUNT; i++)
        {
            if (IsBusyByEntryPoint(i))
            {
                continue;
            }

            // Turned tent-relative point, used only for the distance test.
            Vector3 entryPoint = RevisionTurn(m_EntryPoints[i]);
            {
                if ((entryPoint - charaLocalPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
                {
                    continue;
                }

                // チケットの登録
                RoutineParam routineParam = new RoutineParam();
                routineParam.useMask = 1 << i;
                // Unlike the distance test, the stored entry point goes through TransformPoint.
                routineParam.entryPoint = TransformPoint(m_EntryPoints[i]);
                // 窓か出入口を使う場合
                if (i < MAX_ENTERING_AND_WINDOW_COUNT)
                {
                    routineParam.actionType = ActionType.WINDOW;
                    // The cloned lists are replaced by new ones from AdjustPosList and
                    // TransformPointList below, so the serialized m_EnteringAndWindowParam lists
                    // are never changed by a visit.
                    routineParam.enteringAndWindowParams = (EnteringAndWindow)m_EnteringAndWindowParam.Clone();
                    routineParam.enteringAndWindowParams.toDoorPoints = AdjustPosList(routineParam.enteringAndWindowParams.toDoorPoints, i);
                    routineParam.enteringAndWindowParams.thresholdPoints = AdjustPosList(routineParam.enteringAndWindowParams.thresholdPoints, i);
                    routineParam.enteringAndWindowParams.stayPoint = AdjustPos(routineParam.enteringAndWindowParams.stayPoint, i);
                    routineParam.enteringAndWindowParams.toDoorPoints = TransformPointList(routineParam.enteringAndWindowParams.toDoorPoints);
                    routineParam.enteringAndWindowParams.thresholdPoints = TransformPointList(routineParam.enteringAndWindowParams.thresholdPoints);
                    routineParam.enteringAndWindowParams.stayPoint = TransformPoint(routineParam.enteringAndWindowParams.stayPoint);
                }
                // The reservation and the count are both recorded before returning, so the next
                // IsUsable call skips this slot.
                m_UseMask |= routineParam.useMask;
                m_EnteringCount++;
                return CreateParam(changeState, routineParam);
            }
        }

        return null;
    }

    //アニメーション再生時にアニメーションストップをかけることを禁止
    public override bool IsAnimationEnable()
    {
        //使用中はタップされるとアニメーションストップがかかるため禁止
        return !IsBusy();
    }

    /// <summary>
    /// Counts requests rather than setting a flag: two locks need two unlocks before
    /// IsLockingAnimation turns false.
    /// </summary>
    public void RequestLockAnimation(bool isLock)
    {
        if (isLock == true)
        {
            m_LockRequestCount++;
        }
        else
        {
            m_LockRequestCount--;
        }
    }

    // 調整した座標を持つ番目(m_EntryPointsに登録してある順に)を返す
    private Vector3 AdjustPos(Vector3 pos, int index)
    {
        // 初期化
        float adjust = 0;

        if (index < offsetOfEachChara.Length)
        {
            // The bounds check above already guards this index; ElementAtOrDefault would also give
            // 0 past the end.
            adjust = offsetOfEachChara.ElementAtOrDefault(index);
        }

        // Only z is shifted. For example, an offset of 0.2 moves (1, 0, 3) to (1, 0, 3.2).
        pos.z += adjust;
        return pos;
    }

    // 調整した座標リストを持つ番目(m_EntryPointsに登録してある順に)を返す
    private List<Vector3> AdjustPosList(List<Vector3> posList, int index)
    {
        List<Vector3> positions = new List<Vector3>();
        foreach (var pos in posList)
        {
            positions.Add(AdjustPos(pos, index));
        }
        return positions;
    }

    // 調整した座標リストを持つ番目(m_EntryPointsに登録してある順に)を返す
    private Vector3[] AdjustPosArray(Vector3[] array, int index)
    {
        Vector3[] adjustedArray = new Vector3[array.Length];
        for (int i = 0; i < array.Length; i++)
        {
            adjustedArray[i] = AdjustPos(array[i], index);
        }
        return adjustedArray;
    }

    // ドアやその類のオンオフ
    public void OpenDoor()
    {
        m_CloseDoorObjects.ForEach((o) => o.SetActive(false));
        m_OpenDoorObjects.ForEach((o) => o.SetActive(true));
        // Each opener raises the counter, so CloseDoor can tell when the last one has finished.
        m_OpenDoorRequestCount++;
    }

    public void CloseDoor()
    {
        // 各キャラのドアに対し
        m_OpenDoorRequestCount--;
        // For example, after two OpenDoor calls the first CloseDoor leaves the counter at 1 and
        // the door open, and the second brings it to 0 and closes it.
        if (m_OpenDoorRequestCount == 0)
        {
            m_CloseDoorObjects.ForEach((o) => o.SetActive(true));
            m_OpenDoorObjects.ForEach((o) => o.SetActive(false));
        }
    }

    // ドアやその類の初期化
    public void ResetDoor()
    {
        // Drops all outstanding open requests and forces lights and smoke off whatever the
        // entering count is.
        m_OpenDoorRequestCount = 0;
        m_CloseDoorObjects.ForEach((o) => o.SetActive(true));
        m_OpenDoorObjects.ForEach((o) => o.SetActive(false));
        SetLightForce(false);
        SetSmogForce(false);
    }

    // 窓を開ける
    public void OpenWindow()
    {
        m_CloseWindowObjects.ForEach((o) => o.SetActive(false));
        m_OpenWindowObjects.ForEach((o) => o.SetActive(true));
    }

    // 窓を閉める
    public void CloseWindow()
    {
        m_CloseWindowObjects.ForEach((o) => o.SetActive(true));
        m_OpenWindowObjects.ForEach((o) => o.SetActive(false));
    }

    // ライトのオンオフ
    public void SetLight(bool isEnable)
    {
        // Turning on is unconditional, but turning off waits until m_EnteringCount is zero, so one
        // character leaving does not darken the house for the others.
        if (isEnable)
        {
            m_LightOnObjects.ForEach((o) => o.SetActive(true));
            m_LightOffObjects.ForEach((o) => o.SetActive(false));
        }
        // リクエストが０ならば消去
        else if (isEnable == false && m_EnteringCount == 0)
        {
            m_LightOnObjects.ForEach((o) => o.SetActive(false));
            m_LightOffObjects.ForEach((o) => o.SetActive(true));
        }
    }

    // 強制にオンオフする
    void SetLightForce(bool isEnable)
    {
        m_LightOnObjects.ForEach((o) => o.SetActive(isEnable));
        m_LightOffObjects.ForEach((o) => o.SetActive(!isEnable));
    }

    // 煙のオンオフ
    public void SetSmog(bool isEnable)
    {
        m_SmokeParticles.ForEach((smoke) =>
        {
            if (isEnable)
            {
                smoke.emit = true;
            }
            // リクエストが０ならば消去
            else if (isEnable == false && m_EnteringCount == 0)
            {
                smoke.emit = false;
            }
        });
    }

    // 強制にオンオフする
    void SetSmogForce(bool isEnable)
    {
        m_SmokeParticles.ForEach((smoke) => smoke.emit = isEnable);
    }

    // 入口から出た直後に再び入口に戻るのを制限する
    public bool CanExitRoom()
    {
        // For example, with an interval of 1.0 and a last exit at time 10.0, a call at 10.8
        // returns false, while a call at 11.2 returns true and moves the stamp to 11.2.
        if (Time.time - m_LastExitTime <= m_ExitRoomInterval)
        {
            return false;
        }

        m_LastExitTime = Time.time;

        return true;
    }

    // タップ時のアニメーション再生
    public void PlayTapAnimation()
    {
        // アニメーション再生中でなく、ロックもされていない場合のみ対象
        if (IsAnimating() == false && IsLockingAnimation() == false)
        {
            string tapAnimation1 = "DecopartsTap";
            var animation1 = GetComponent<Animation>().GetClip(tapAnimation1);
            //あればアニメーションを再生
            if (animation1 != null)
            {
                // When both tap clips exist, the second Play call with the default play mode stops
                // the first in the same layer, so the second clip is the one left playing.
                GetComponent<Animation>().Play(tapAnimation1);
            }

            string tapAnimation2 = "DecopartsTap2";
            var animation2 = GetComponent<Animation>().GetClip(tapAnimation2);
            //あればアニメーションを再生
            if (animation2 != null)
            {
                GetComponent<Animation>().Play(tapAnimation2);
            }
        }
    }

    // アニメーション再生
    public void PlayAnimation()
    {
        // アニメーション再生中でなく、ロックもされていない場合のみ対象
        if (IsAnimating() == false && IsLockingAnimation() == false)
        {
            string decoHouseAnimation;

            // ランダムで一つ決める
            int animNum = UnityEngine.Random.Range(0, GetComponent<Animation>().GetClipCount() - 1);
            decoHouseAnimation = "DecoHouse" + animNum;

            GetComponent<Animation>().Play(decoHouseAnimation);
        }
    }

    /// アニメーション再生中かどうか
    public bool IsAnimating()
    {
        // このオブジェクトが存在していないかチェック
        if (this == null)
        {
            // 存在しないと言うことは処理を受け付けないと言うことなので、
            // とりあえずアニメーション中に変更しておく
            return true;
        }

        Animation animation = GetComponent<Animation>();
        if (animation == null)
        {
            // アニメーションが見つからなければ無視できないので、
            // とりあえずアニメーション中に変更しておく
            return true;
        }

        return animation.isPlaying;
    }

    // アニメーションをロックしている？
    bool IsLockingAnimation()
    {
        // True while any RequestLockAnimation(true) call is still unmatched by a
        // RequestLockAnimation(false).
        return (m_LockRequestCount > 0);
    }
}
