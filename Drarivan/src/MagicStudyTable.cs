/*
 * Runs a study-table decoration whose entry slots are bits in m_useflag. IsUsable claims the first
 * free entry in range and passes turned move points and the sit point to the routine. PlayAnime
 * resets the visuals, restarts the BottleAnime loop that steps through bottle and tube frames, and
 * starts staggered Animation clips. StopAnime and Finish set m_stopFlag, stop the bottle loop and
 * reset the visuals, so delayed clips that have not started yet never start.
 */
using UnityEngine;
using System.Collections;

public class MagicStudyTable : DecopartsManager {
    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3[] movePoints;
        public Vector3 sitPoint;
        /// <summary>
        /// The bit the routine passes back to Finish.
        /// </summary>
        public int index;
    }
    
    [SerializeField]
    private Vector3[] m_entryPoints;
    [SerializeField]
    private Vector3[] m_movePoints;
    [SerializeField]
    private Vector3 m_sitPoint;
    [SerializeField]
    private GameObject[] m_pinkBottles;
    [SerializeField]
    private GameObject[] m_blueBottles;
    [SerializeField]
    private GameObject[] m_tubes;
    [SerializeField]
    private Animation[] m_animeObjs;

    private int m_useflag;
    /// <summary>
    /// LateAction checks this after its delay. The stop paths set it to true and PlayAnime sets it
    /// to false.
    /// </summary>
    private bool m_stopFlag;

    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(m_entryPoints);
    }
        
    public override bool IsBusy()
    {
        return m_useflag != 0;
    }

    public override bool IsAllBusy()
    {
        return m_useflag != 0 || m_useflag == ((1 << m_entryPoints.Length) - 1);
    }

    public override bool IsBusyByEntryPoint(int index)
    {
        return (1 << index & m_useflag) != 0;
    }

    protected override void Awake()
    {
        base.Awake();
        m_useflag = 0;
    }

    protected override void Update()
    {
        base.Update();
    }

    public void Finish(int index)
    {
        m_useflag &= ~index;
        // Stops all animation even if other entries are still occupied.
        this.m_stopFlag = true;
        // Stopping by string only stops coroutines started by string, which is why PlayAnime
        // starts BottleAnime by name. The LateAction coroutines are not stopped here; they rely on
        // m_stopFlag.
        this.StopCoroutine("BottleAnime");
        this.ResetAnime();
    }

    protected override Param IsUsable(Character chara)
    {
        Vector3 charaLocalPos = chara.transform.localPosition - transform.localPosition;

        for (int i = 0; i < m_entryPoints.Length; i++)
        {
            Vector3 pos = RevisionTurn(m_entryPoints[i]);
            int index = 1 << i;
            if ((m_useflag & index) != 0)
            {
                continue;
            }
            // Uses the full 3D squared distance.
            if ((pos - charaLocalPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) // 判定するキャラの距離が,edgePointsよりはなれていたら はじく
            {
                continue;
            }

            RoutineParam param = new RoutineParam();
            param.entryPoint = pos;
            // RevisionTurn is applied to the points on every call.
            param.movePoints = RevisionTurn(m_movePoints);
            param.sitPoint = RevisionTurn(m_sitPoint);
            param.index = index;

            m_useflag |= index;
            return CreateParam(CharacterState.Decoparts_MagicStudyTable, param);
        }
        return null;
    }

    public void PlayAnime()
    {
        this.m_stopFlag = false;
        this.ResetAnime();
        // Stopping first ensures only one BottleAnime loop runs.
        this.StopCoroutine("BottleAnime");
        this.StartCoroutine("BottleAnime");

        for (int i = 0; i < m_animeObjs.Length; i++)
        {
            // The for-loop variable is shared by all iterations, so the lambda captures this
            // per-iteration copy instead. The delays are 0.1, 0.4 and 0.7 s for indexes 0, 1 and
            // 2.
            int no = i;
            this.StartCoroutine(this.LateAction((no * 0.3f) + 0.1f, () =>
            {
                // When turned, this plays the clip's name with "___turn" appended, so each
                // Animation needs that clip as well.
                m_animeObjs[no].Play(IsTurned() == false ? m_animeObjs[no].clip.name : m_animeObjs[no].clip.name + "___turn");
            }));
        }
    }
    
    public void StopAnime()
    {
        this.m_stopFlag = true;
        this.StopCoroutine("BottleAnime");
        this.ResetAnime();
    }

    IEnumerator LateAction(float _time, System.Action _act)
    {
        while (_time > 0)
        {
            _time -= Time.deltaTime;
            yield return null;
        }

        // Checked only after the delay, so a stop during the delay cancels the clip.
        if( this.m_stopFlag )
        {
            yield break;
        }

        _act();
    }

    IEnumerator BottleAnime()
    {
        int no = 0;
        // Eight steps, one per case below. Each step lasts for its timeTable entry.
        float[] timeTable = new float[] { ENTRY_DISTANCE_LIMIT_SQR, ENTRY_DISTANCE_LIMIT_SQR, ENTRY_DISTANCE_LIMIT_SQR, ENTRY_DISTANCE_LIMIT_SQR, ENTRY_DISTANCE_LIMIT_SQR, ENTRY_DISTANCE_LIMIT_SQR, ENTRY_DISTANCE_LIMIT_SQR, ENTRY_DISTANCE_LIMIT_SQR };

        while ( true )
        {
            // Pink indexes run 0,1,2,2,2,2,1,0 and blue indexes run 0,0,1,2,2,1,0,0, so the levels
            // rise and fall symmetrically while the tube stays at 1.
            switch ( no )
            {
                case 0:
                    this.SetAnime( 0, 0, 1);
                    break;
                case 1:
                    this.SetAnime(1, 0, 1);
                    break;
                case 2:
                    this.SetAnime(2, 1, 1);
                    break;
                case 3:
                    this.SetAnime(2, 2, 1);
                    break;
                case 4:
                    this.SetAnime(2, 2, 1);
                    break;
                case 5:
                    this.SetAnime(2, 1, 1);
                    break;
                case 6:
                    this.SetAnime(1, 0, 1);
                    break;
                case 7:
                    this.SetAnime(0, 0, 1);
                    break;
            }
            var timer = timeTable[no];
            while (timer > 0)
            {
                timer -= Time.deltaTime;
                yield return null;
            }
            // Wraps to step 0 after step 7, so the loop runs until it is stopped.
            no = (no + 1) % timeTable.Length;
        }
    }

    /// <summary>
    /// Shows only the object whose index matches in each group. An index outside a group's length
    /// hides that whole group.
    /// </summary>
    void SetAnime( int pinkIdx, int blueIdx, int tubeIdx )
    {
        for( int i = 0; i < this.m_pinkBottles.Length; i++ )
        {
            this.m_pinkBottles[i].SetActive( i == pinkIdx );
        }

        for (int i = 0; i < this.m_blueBottles.Length; i++)
        {
            this.m_blueBottles[i].SetActive(i == blueIdx);
        }

        for (int i = 0; i < this.m_tubes.Length; i++)
        {
            this.m_tubes[i].SetActive(i == tubeIdx);
        }
    }

    void ResetAnime()
    {
        // Shows the first object of each group, including tube 0, which the loop never uses.
        this.SetAnime( 0, 0, 0 );

        for( int i = 0; i < this.m_animeObjs.Length; i++ )
        {
            this.m_animeObjs[i].Stop();
            this.m_animeObjs[i].transform.localPosition = new Vector3(0, 0, this.m_animeObjs[i].transform.localPosition.z);
            this.m_animeObjs[i].transform.localScale = Vector3.one;
        }
    }
}
