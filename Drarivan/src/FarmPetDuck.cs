/*
 * Plays a duck's song animation while the parent park's isDuckSong flag is set. A per-frame
 * coroutine moves from IDLE to SONG when the flag appears. SONG starts the Song clip once, then
 * stops it when the flag clears.
 */
using System.Collections;
using UnityEngine;


/// <summary>
/// アヒル
/// </summary>
public class FarmPetDuck : MonoBehaviour {

    /// <summary>
    /// 状態タイプ
    /// </summary>
    enum State {
        IDLE,		// 待機
        SONG,       // 美声

        MAX
    }

    /// <summary>
    /// 親
    /// </summary>
    [SerializeField] private FarmPetPark m_parent;
    /// <summary>
    /// アニメ
    /// </summary>
    [SerializeField] private SequencialAnime m_anime;


    // 状態.
    State m_state = State.IDLE;
    // Rno.
    int m_rno;
    // カウンタ汎用.
    int m_ctr;
    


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
            case State.SONG:    OnSong();       break;
            }

            yield return null;
        }
	}


    // アイドル.
    void OnIdle()
    {
        FarmPetPark.EnvData envData = m_parent.GetEnvData();

        if (envData.isDuckSong) {
            SetState(State.SONG);
        }
    }


    void OnSong()
    {
        switch (m_rno) {
        case 0:
            // In the code shown, the only path back to IDLE is this completion callback; m_rno
            // stays 1 until it runs.
            m_anime.Play( "Song", true, () => { SetState( State.IDLE); } );
            m_rno++;
            break;

        case 1:
            {
                FarmPetPark.EnvData envData = m_parent.GetEnvData();
                if (!envData.isDuckSong) {
                    // 停止.
                    m_anime.Stop(true);
                }
            }
            break;
        }
    }

}
