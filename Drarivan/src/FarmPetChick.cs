/*
 * Makes a chick hop while its parent park reports isChickPlay. A coroutine dispatches one state
 * handler per frame. JUMP steps through m_rno: it waits 1 to 3 seconds, rechecks the flag, then
 * runs a 0.28-second vertical arc and snaps back to the stored rest position.
 */
using System.Collections;
using UnityEngine;


/// <summary>
/// ヒヨコ
/// </summary>
public class FarmPetChick : MonoBehaviour {

    /// <summary>
    /// 状態タイプ
    /// </summary>
    enum State {
        IDLE,		// 待機
        JUMP,		// ジャンプ

        MAX
    }

    /// <summary>
    /// 親
    /// </summary>
    [SerializeField] private FarmPetPark m_parent;

    // 状態.
    State m_state = State.IDLE;
    // Rno.
    int m_rno;
    // カウンタ汎用.
    float m_ctr;

    // Transformキャッシュ.
    Transform m_cacheTrans;
    // 基本座標.
    Vector3 m_basePosition;


    // Y基準位置.
    float m_prevPosY;
    // 加速度.
    float m_accel;


    /// <summary>
    /// 状態設定.
    /// </summary>
    void SetState(State _state) {
        m_state = _state;
        m_rno = 0;
    }

    // Use this for initialization
    void Awake () {
        m_cacheTrans = transform;

        // This is the rest position before the first hop.
        m_basePosition = m_cacheTrans.localPosition;

        // 更新開始.
        StartCoroutine( "MainRoutine" );
    }
	
	// メインルーチン.
	IEnumerator MainRoutine () {
		while (true) {
            switch (m_state) {
            case State.IDLE:    OnIdle();       break;
            case State.JUMP:    OnJump();       break;
            }

            yield return null;
        }
	}

    void OnIdle()
    {
        FarmPetPark.EnvData envData = m_parent.GetEnvData();

        if (envData.isChickPlay) {
            // ジャンプ開始.
            SetState(State.JUMP);
        }
    }

    void OnJump()
    {
        switch (m_rno) {
        case 0:
            // Recaptured each cycle; after a hop this equals the snapped-back position.
            m_basePosition = m_cacheTrans.localPosition;
            // Random pause before each hop. The park flag is checked again when it ends, so play
            // can stop between hops.
            m_ctr = Random.Range(1.0f, 3.0f);
            m_rno++;
            break;

        case 1:
            m_ctr -= Time.deltaTime;
            if (m_ctr <= 0.0f) {
                FarmPetPark.EnvData envData = m_parent.GetEnvData();

                if (envData.isChickPlay) {
                    m_rno++;
                } else {
                    SetState(State.IDLE);
                }
            }
            break;

        case 2:
            // Starting prevPosY at the rest height makes the first step of the arc equal the
            // initial acceleration.
            m_prevPosY = m_basePosition.y;
            m_rno++;
            m_ctr = 0.28f;
            m_accel = 0.05f;
            break;

        case 3:
            {
                // The step is the last frame's rise plus m_accel, clamped to ±0.2. Trace: 0.05,
                // then 0.08, 0.09, 0.08, 0.05 as m_accel falls from 0.05 by 0.02 per frame, giving
                // a rise then a fall.
                float newPosY = Mathf.Clamp(
                    m_cacheTrans.localPosition.y - m_prevPosY + m_accel,
                    -0.2f, 0.2f
                    );

                m_prevPosY = m_cacheTrans.localPosition.y;

                m_cacheTrans.localPosition += Vector3.up * newPosY;
                // The decrease is per frame, while the arc ends by elapsed seconds, so the number
                // of steps depends on frame rate.
                m_accel -= 0.02f;

				m_ctr -= Time.deltaTime;
				if (m_ctr <= 0.0f) {
                    // Snapping removes any height left over when the 0.28 seconds expire.
                    m_cacheTrans.localPosition = m_basePosition;
					m_rno = 0;
                }
            }
            break;
        }
    }
}
