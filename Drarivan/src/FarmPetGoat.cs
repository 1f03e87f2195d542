/*
 * Drives a goat that nods its head now and then and jumps on request from the parent park. IDLE
 * waits 3 to 8 seconds, plays the head Wait clip, and repeats the cycle, but switches to JUMP as
 * soon as isGoatJump is set during the wait. JUMP notifies the park and plays the Jump clip. After
 * each clip it either returns to IDLE on isGoatJumpEnd, jumps again on isGoatJump, or keeps
 * polling.
 */
using System.Collections;
using UnityEngine;


/// <summary>
/// ヤギ
/// </summary>
public class FarmPetGoat : MonoBehaviour {

    /// <summary>
    /// 状態タイプ
    /// </summary>
    enum State {
        IDLE,		// 待機
        JUMP,       // ジャンプ

        MAX
    }

    /// <summary>
    /// 親
    /// </summary>
    [SerializeField] private FarmPetPark m_parent;
    /// <summary>
    /// 首アニメ
    /// </summary>
    [SerializeField] private SequencialAnime m_headAnime;
    /// <summary>
    /// ジャンプアニメ
    /// </summary>
    [SerializeField] private SequencialAnime m_jumpAnime;


    // 状態.
    State m_state = State.IDLE;
    // Rno.
    int m_rno;
    // カウンタ汎用.
    float m_ctr;
    

    /// <summary>
    /// 状態設定.
    /// </summary>
    void SetState(State _state) {
        m_state = _state;
        m_rno = 0;
    }

    // Use this for initialization
    void Awake () {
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


    // アイドル.
    void OnIdle()
    {
        switch (m_rno) {
        case 0:
            m_ctr = Random.Range( 3.0f, 8.0f );
            m_rno++;
            break;
        case 1:
            {
                // ジャンプボタン確認.
                FarmPetPark.EnvData envData = m_parent.GetEnvData();
                // The jump request is checked only during the countdown; while the head clip plays
                // (m_rno 3) it is ignored.
                if (envData.isGoatJump) {
                    SetState( State.JUMP );
                    return;
                }
                m_ctr -= Time.deltaTime;
                if (m_ctr <= 0.0f) {
                    m_rno++;
                }
            }
            break;
        case 2:
            m_rno++;
            // m_rno is advanced before Play, so the clip's callback setting it to 0 is not
            // overwritten.
            m_headAnime.Play( "Wait", false, () => {
                m_rno = 0;
            } );
            break;

        case 3:
            // Waits for the head clip's callback to restart the cycle.
            break;

        }
    }

    void OnJump()
    {
        switch (m_rno) {
        case 0:
            // One idle frame before the jump begins.
            m_rno++;
            break;

        case 1:
            m_rno++;
            // The park is told on every jump, repeated jumps included.
            m_parent.PlayGoat(false);
            m_jumpAnime.Play( "Jump", false, () => {
                m_rno = 3;
            } );
            break;

        case 2: break;

        case 3:
            // 終了・ジャンプ連続押し確認.
            {
                FarmPetPark.EnvData envData = m_parent.GetEnvData();

                // The end flag takes priority over a new jump request. If neither flag is set, the
                // goat stays here and polls each frame.
                if (envData.isGoatJumpEnd) {
                    // アイドル状態へ.
                    SetState( State.IDLE );
                } else if (envData.isGoatJump) {
                    m_rno = 1;     // 連続ジャンプ.
                }
            }
            break;
        }

    }

}
