/*
 * Has a horse eat from the feed slot m_feedNo whenever the parent park's horseFeed count for that
 * slot is positive. A per-frame coroutine dispatches on state. IDLE replays the Wait clip every 5
 * to 15 seconds until feed appears. EAT_FEED plays Eat, reports to the park through PlayHorse,
 * pauses 2 to 4 seconds, and eats again while feed remains.
 */
using System.Collections;
using UnityEngine;


/// <summary>
/// ウマ
/// </summary>
public class FarmPetHorse : MonoBehaviour {

    /// <summary>
    /// 状態タイプ
    /// </summary>
    enum State {
        IDLE,		// 待機
        EAT_FEED,   // エサを食べている

        MAX
    }

    /// <summary>
    /// 親
    /// </summary>
    [SerializeField] private FarmPetPark m_parent;
    /// <summary>
    /// 首アニメ
    /// </summary>
    [SerializeField] private SequencialAnime m_anime;

    /// <summary>
    /// エサ番号.
    /// </summary>
    [SerializeField] int m_feedNo;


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
            case State.IDLE:        OnIdle();       break;
            case State.EAT_FEED:    OnEatFeed();    break;
            }

            yield return null;
        }
	}


    // アイドル.
    void OnIdle()
    {
        switch (m_rno) {
        case 0:
            m_ctr = Random.Range( 5.0f, 15.0f );
            m_rno++;
            break;
        case 1:
            {
                // エサ.
                FarmPetPark.EnvData envData = m_parent.GetEnvData();
                // m_feedNo must be a valid index into horseFeed.
                if (envData.horseFeed[m_feedNo] > 0) {
                    // Cuts off any Wait clip so that Eat starts at once.
                    m_anime.Stop(true);
                    SetState( State.EAT_FEED );
                    break;
                }
                // カウント.
                m_ctr -= Time.deltaTime;
                if (m_ctr <= 0.0f) {
                    m_anime.Play("Wait");
                    // Restarting at 0 draws a fresh 5 to 15 second delay.
                    m_rno = 0;
                }
            }
            break;
        }

    }

    /// <summary>
    /// エサを食べる.
    /// </summary>
    void OnEatFeed()
    {
        switch (m_rno) {
        case 0:
            // m_rno is set to 1 below and stays there until this callback reports to the park with
            // m_feedNo and -1, then jumps to 2.
            m_anime.Play( "Eat", false, () => {
                m_parent.PlayHorse( m_feedNo, -1 );
                m_rno = 2;
            });
            m_rno++;
            break;

        case 1: break;

        case 2:
            // The pause between bites.
            m_ctr = Random.Range( 2.0f, 4.0f );
            m_rno++;
            break;

        case 3:
            {
                // エサ.
                FarmPetPark.EnvData envData = m_parent.GetEnvData();
                // The count is read after PlayHorse has been called, so an empty slot ends eating
                // here.
                if (envData.horseFeed[m_feedNo] <= 0) {
                    // 終了.
                    SetState( State.IDLE );
                } else {
                    // カウント.
                    m_ctr -= Time.deltaTime;
                    if (m_ctr <= 0.0f) {
                        m_rno = 0;
                    }
                }
            }
            break;
        }
    }

}
