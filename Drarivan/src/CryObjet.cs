/*
 * Drives a clock decoration that seats characters and chimes on the hour. Characters claim a seat
 * through IsUsable, which sets a bit in busyBit for the first nearby free entry. They release it
 * through Finish with the index stored in RoutineParam. While any bit is set, Update blinks the
 * bottom light. Every fifth frame it also reads the system clock, and when the minute rolls from
 * 59 to 0 it starts a coroutine that plays the sound, spawns fireworks and flashes the light once
 * for each hour. The Get methods pass the serialized points through TransformPoint.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 時計オブジェクト（CryObjet）の動作
/// </summary>
public class CryObjet : DecopartsManager {
    [System.Serializable]
    public class BottomLight{
        public GameObject m_LightObject;//光るオブジェクト
        public float m_LightIntervalLimit;//点滅の間隔
        /// <summary>
        /// Time since the last toggle, advanced by Update and reset to zero on each toggle and
        /// while no seat is used.
        /// </summary>
        public float lightInterval;//点滅の間隔チェック
    }
    [System.Serializable]
    public class TimeSignal
    {
        public SoundManager.SE se;//音
        public float lightDownInterval;//消えてる時間
        public GameObject light;//光るオブジェクト
        /// <summary>
        /// Seconds the light stays on per chime; lightDownInterval is the off time that follows.
        /// </summary>
        public float lightUpInterval;//点滅の間隔
        public ParticleSystem ParticlePrefab;//発光するパーティクル
    }
    /// <summary>
    /// エントリー地点
    /// </summary>
    [SerializeField]
    public Vector3[] entryPoints;
    /// <summary>
    /// 着地地点
    /// </summary>
    [SerializeField]
    public Vector3[] jumpPoints;
    /// <summary>
    /// 座る開始地点
    /// </summary>
    [SerializeField]
    public Vector3[] sitStartPoints;
    /// <summary>
    /// 座る終了地点
    /// </summary>
    [SerializeField]
    public Vector3[] sitEndPoints;
    /// <summary>
    /// 着地時の振り向きポイント
    /// </summary>
    [SerializeField]
    public Vector3 jumpLookPoint;
    /// <summary>
    /// 椅子に座る時の振り向きポイント
    /// </summary>
    [SerializeField]
    public Vector3 sitLookPoint;
    
    /// <summary>
    /// 座る最短時間
    /// </summary>
    [SerializeField]
    public float minSitTime;
    /// <summary>
    /// 座る最長時間
    /// </summary>
    [SerializeField]
    public float maxSitTime;
    /// <summary>
    /// 立ち上がるまでの時間
    /// </summary>
    [SerializeField]
    public float halfSittingTime;

    /// <summary>
    /// 使用済のフラグ
    /// </summary>
    private int busyBit;
    /// <summary>
    /// 全使用フラグ
    /// </summary>
    private int allBusy;

    [SerializeField]
    BottomLight m_BottomLight;

    [SerializeField]
    TimeSignal m_TimeSignal;

    /// <summary>
    /// Starting at -1 means the first clock sample can never count as a 59-to-0 rollover.
    /// </summary>
    int beforeMinute = -1;

    /// <summary>
    /// 登場地点の座標を返す
    /// </summary>
    /// <param name="index">指定エミッター</param>
    public Vector3 GetEntryPoint(int index)
    {
        return TransformPoint(entryPoints[index]);
    }

    /// <summary>
    /// 着地地点の座標を返す
    /// </summary>
    /// <param name="index">指定エミッター</param>
    public Vector3 GetJumpPoint(int index)
    {
        return TransformPoint(jumpPoints[index]);
    }

    /// <summary>
    /// 開始地点の座標を返す
    /// </summary>
    /// <param name="index">指定エミッター</param>
    public Vector3 GetSitStartPoint(int index)
    {
        return TransformPoint(sitStartPoints[index]);
    }

    /// <summary>
    /// 終了地点の座標を返す
    /// </summary>
    /// <param name="index">指定エミッター</param>
    public Vector3 GetSitEndPoint(int index)
    {
        return TransformPoint(sitEndPoints[index]);
    }

    /// <summary>
    /// 着地時の振り向きポイントの座標を返す
    /// </summary>
    public Vector3 GetJumpLookPoint()
    {
        return TransformPoint(jumpLookPoint);
    }

    /// <summary>
    /// 椅子に座る時の振り向きポイントの座標を返す
    /// </summary>
    public Vector3 GetSitLookPoint()
    {
        return TransformPoint(sitLookPoint);
    }

    protected override void Update()
    {
        base.Update(); 

        // The clock is sampled only every fifth frame; the rollover is still caught as long as one
        // sample lands in minute 59 and the next in minute 0.
        if ((Time.frameCount % 5) == 0)
        {
            UpdateClock();
        }

        if (busyBit == 0)
        {
            m_BottomLight.lightInterval = 0.0f;
            // Forcing the light off here means blinking always restarts from the off state when a
            // seat is next taken.
            m_BottomLight.m_LightObject.SetActive(false);
        }
        else
        {
            // The light toggles whenever the accumulated time exceeds m_LightIntervalLimit, e.g. a
            // limit of 0.5 gives roughly half-second on and off phases while anyone sits.
            m_BottomLight.lightInterval += Time.deltaTime;
            if (m_BottomLight.m_LightIntervalLimit < m_BottomLight.lightInterval)
            {
                m_BottomLight.lightInterval = 0.0f;
                if (m_BottomLight.m_LightObject.activeSelf) { 
                    m_BottomLight.m_LightObject.SetActive(false);
                }
                else { 
                    m_BottomLight.m_LightObject.SetActive(true);
                }
            }
        }
    }

    private IEnumerator _PlaySE(int count)
    {
        //12時なら、12回なる
        if (count == 0)
        {
            // hour % 12 is 0 at midnight and noon, so those hours chime 12 times, while 15:00
            // gives 3.
            count = 12;
        }
        for (var i = 0; i < count; ++i)
        {
            //SE再生
            EL_Singleton<SoundManager>.GetInstance().Play(m_TimeSignal.se, 0.8f, Time.frameCount);
            //パーティクル再生
            GenerateSplashFireworks();
            //光る
            m_TimeSignal.light.gameObject.SetActive(true);
            // Each chime waits for both the on and the off intervals, so one chime lasts
            // lightUpInterval + lightDownInterval seconds.
            yield return new WaitForSeconds(m_TimeSignal.lightUpInterval);
            m_TimeSignal.light.gameObject.SetActive(false);
            yield return new WaitForSeconds(m_TimeSignal.lightDownInterval);
        }
        // Spawned fireworks are destroyed only after the last chime and its pause have finished.
        foreach (Transform child in transform.FindChild("Fireworks"))
        {
            Destroy(child.gameObject);
        }
    }

    void UpdateClock() {
        System.DateTimeOffset time = System.DateTime.Now;
        int hour = time.Hour;
        int minute = time.Minute;
        // Chimes once per hour change using the hour from the same sample, e.g. 13:59 followed by
        // 14:00 gives 14 % 12 = 2 chimes.
        if (beforeMinute == 59 && (minute == 0))
        {
            //音を鳴らす
            StartCoroutine(_PlaySE(hour % 12));
        }
        beforeMinute = minute;
    }

    //パーティクル生成
    void GenerateSplashFireworks()
    {
        var pb = Object.Instantiate(m_TimeSignal.ParticlePrefab);
        // Each instance is parented under the Fireworks child so the cleanup in _PlaySE finds it,
        // and is placed at that child's origin.
        pb.transform.parent = this.transform.FindChild("Fireworks");
        pb.transform.localPosition = Vector3.zero;
        pb.gameObject.SetActive(true);
    }

    public override Vector3[] GetEntryPoints() {
        return RevisionTurn(entryPoints);
    }

    /// <summary>
    /// ビジー状態
    /// </summary>
    /// <returns>trueで使用中</returns>
    public override bool IsBusy()
    {
        return busyBit != 0;
    }

    /// <summary>
    /// ビジー状態
    /// </summary>
    /// <returns>trueですべて使用中</returns>
    public override bool IsAllBusy()
    {
        // allBusy is built from sitStartPoints.Length in Awake, while IsUsable sets bits by
        // entryPoints index, so the two arrays need matching lengths for this to become true.
        return busyBit == allBusy;
    }

    public override bool IsPlayingAnimation()
    {
        // Always false, so this object never reports an animation as playing.
        return false;
    }

    /// <summary>
    /// ビジー状態
    /// </summary>
    /// <returns>true使用</returns>
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return ((1 << entryPointIndex) & busyBit) != 0;
    }

    public override bool IsAnimationEnable() {
        // Enabled only while no seat is taken.
        return !IsBusy();
    }

    protected override void Awake()
    {
        base.Awake();
        this.allBusy = (1 << sitStartPoints.Length) - 1;
    }

    protected override Param IsUsable(Character chara)
    {
        Vector3 charaPosition = chara.transform.localPosition - this.transform.localPosition;
        for (int i = 0; i < entryPoints.Length; ++i)
        {
            Vector3 entryPoint = RevisionTurn(entryPoints[i]);
            // Distance is tested before occupancy, and the first free entry within the limit wins.
            if ((entryPoint - charaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                continue;
            }
            int userMask = 1 << i;
            if ((busyBit & userMask) != 0)
            {
                continue;
            }
            // The seat is marked before returning; only the index travels in the param, and Finish
            // must receive it to free the seat.
            busyBit |= userMask;
            var param = new RoutineParam();
            param.index = i;
            return CreateParam(CharacterState.Decoparts_CryObjet, param);
        }
        return null;
    }

    /// <summary>
    /// ユーザ終了処理
    /// </summary>
    /// <param name="index">使用中のエントリー番号</param>
    public void Finish(int index)
    {
        // Masking with 0x1F keeps the shift within 0–31, matching how C# shifts an int; e.g. index
        // 2 clears the bit worth 4.
        busyBit &= ~(1 << (index & 0x1F));
    }

    [System.Serializable]
    public class RoutineParam
    {
        public int index;
    }
}
