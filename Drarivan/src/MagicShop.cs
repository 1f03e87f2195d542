/*
 * Runs a shop decoration in which characters occupy entry slots stored as bits in m_useflag, and
 * shop actions are stored as bits in m_actionFlag, indexed by ActionType. IsUsable claims the
 * first free nearby slot and passes the shared node list to the character routine through
 * CreateParam. Finish releases a slot and, once no slot is in use, stops the bobbing animation
 * that PlayAnime started. Update re-shows the wand if the animation is still locked with no users.
 * ResetAction re-shows the wand when the Magic action ends or no action remains.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MagicShop : DecopartsManager {

    public class RoutineParam
    {
        public Vector3 entryPoint;
        public List<TransNode> nodeList;
        /// <summary>
        /// The bit the routine passes back to Finish.
        /// </summary>
        public int useIndex;
    }

    public enum ActionType { None = -1, Start = 0, Magic, Pot, Shelf, Scroll, MAX }

    [SerializeField]
    private Vector3[] m_entryPoints;
    [SerializeField]
    private List<TransNode> m_nodeList;
    [SerializeField]
    private GameObject m_magicWand;
    [SerializeField]
    private Transform[] m_animeObjs;

    /// <summary>
    /// True while the bobbing coroutines run. PlayAnime ignores repeat calls while it is set, and
    /// each coroutine exits once it is cleared.
    /// </summary>
    private bool m_isLock;
    private int m_useflag;
    private int m_actionFlag;

    public void SetAction( ActionType _type )
    {
        // Each ActionType value is a bit position. For example, Pot (2) sets 0b100.
        this.m_actionFlag |= 1 << (int)_type;
    }

    public bool IsAction( ActionType _type )
    {
        return ( this.m_actionFlag & (1 << (int)_type )) != 0;
    }

    public void ResetAction( ActionType _type )
    {
        this.m_actionFlag &= ~(1 << (int)_type);
        // The wand reappears when Magic is reset, even if other actions remain, or when the last
        // action clears.
        if( _type == ActionType.Magic || this.m_actionFlag == 0 )
        {
            this.ShowMagicWand( true );
        }
    }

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
        // True only when every entry bit is set; three entries need 0b111. The non-zero check
        // makes an empty layout, whose mask is 0, never count as all busy.
        return m_useflag != 0 && m_useflag == ((1 << m_entryPoints.Length) - 1);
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
        // StopAnime clears m_isLock, so this branch runs once each time the lock is left set with
        // no users.
        if (Util.GetBitCount(m_useflag) == 0 && m_isLock)
        {
            StopAnime();
            this.ShowMagicWand( true );
        }
    }
    
    public void Finish(int index)
    {
        // index is a bit mask here, not a position.
        m_useflag &= ~index;
        if (Util.GetBitCount(this.m_useflag) == 0)
        {
            this.StopAnime();
        }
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

            // Only x and y count toward the distance; z is ignored.
            Vector2 vec = new Vector2(pos.x - charaLocalPos.x, pos.y - charaLocalPos.y);
            if (vec.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) // 判定するキャラの距離が,edgePointsよりはなれていたら はじく
            {
                continue;
            }

            RoutineParam param = new RoutineParam();
            param.entryPoint = pos;
            // Every routine receives the same m_nodeList reference.
            param.nodeList = this.m_nodeList;
            param.useIndex = index;

            m_useflag |= index;
            return CreateParam(CharacterState.Decoparts_MagicShop, param);
        }
        return null;
    }

    public void PlayAnime()
    {
        if ( this.m_isLock )
        {
            return;
        }

        this.m_isLock = true;

        for (int i = 0; i < m_animeObjs.Length; i++)
        {
            int no = i;
            // Each object's start is delayed in proportion to its index, so the objects bob out of
            // step.
            this.StartCoroutine(this.LateAction((ENTRY_DISTANCE_LIMIT_SQR * i), m_animeObjs[no].transform));
        }
    }

    public void StopAnime()
    {
        // Does nothing while more than one slot is in use.
        if( Util.GetBitCount(this.m_useflag) > 1 )
        {
            return;
        }
        this.m_isLock = false;

        for (int i = 0; i < m_animeObjs.Length; i++)
        {
            // Returns each object to its rest pose, keeping its z.
            this.m_animeObjs[i].transform.localPosition = new Vector3(0, 0, this.m_animeObjs[i].transform.localPosition.z);
            this.m_animeObjs[i].transform.localScale = Vector3.one;
        }
    }

    public void ShowMagicWand( bool isShow )
    {
        m_magicWand.SetActive( isShow );
    }

    /// <summary>
    /// Waits timer seconds, then loops until m_isLock is cleared. Each cycle rests for 2 seconds,
    /// then hops: t climbs from 0 to π at 10 per second (about 0.31 s), so y = sin(t) * 0.4 rises
    /// to 0.4 and falls back.
    /// </summary>
    IEnumerator LateAction(float timer, Transform target)
    {
        while(timer > 0)
        {
            timer -= Time.deltaTime;
            yield return null;
        }

        float t = 0.0f;
        float wait = 2f;
        while (true)
        {
            if(m_isLock == false)
            {
                yield break;
            }
            if (wait > 0)
            {
                wait -= Time.deltaTime;
                yield return null;
            }
            else
            {
                t += Time.deltaTime * 10f;
                // Resetting t to 0 makes this frame set y to 0, so the object sits at rest during
                // the 2-second wait.
                if (t > Mathf.PI)
                {
                    t = 0.0f;
                    wait = 2f;
                }
                target.localPosition = new Vector3(0, Mathf.Sin(t) * 0.4f, target.localPosition.z);
                yield return null;
            }
        }
    }
}
