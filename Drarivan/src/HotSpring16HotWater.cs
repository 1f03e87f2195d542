/*
 * Coordinates a group activity in which characters near an entry point reserve it and get a
 * routine for the Decoparts_HotSpring16HotWater state. Entries 0 to 2 take FRONT routes and later
 * entries take BACK routes, each looked up by type and index. A per-frame state machine moves from
 * READY to WAIT once anyone has reserved. It moves from WAIT to PLAY once the group has settled
 * and every reserved slot has called SetReady, and from PLAY to END after 15 seconds. New
 * reservations are accepted only in READY and WAIT. Clear returns everything to READY and is
 * called on Awake, on position or turn change, when the last user finishes, and every frame while
 * the object is not fixed.
 */
using UnityEngine;
using System.Collections.Generic;

public class HotSpring16HotWater : DecopartsManager
{

    public enum ActionType
    {
        FRONT,
        BACK,

        NUM,
    }

    [System.Serializable]
    public class RouteParam
    {
        public ActionType type;
        public Vector3[] path;
        public int index;
    }

    public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 actionPoint;
        public ActionType actionType;
        public int index;
        public int useFlag;
        public RouteParam param;
    }

    public enum STATE
    {
        READY,
        WAIT,
        PLAY,
        END,

        NUM
    }

    public Vector3[] entryPoints;

    public RouteParam[] routeParam;

    /// <summary>
    /// Per-index plank points for characters facing front, read by GetPoint; itaBackPoints does the
    /// same for back-facing characters.
    /// </summary>
    public Vector3[] itaFrontPoints;

    public Vector3[] itaBackPoints;

    public ParticleEmitter rippleDecoPrefab;

    /// <summary>
    /// Offsets added to a ripple position, chosen by whether the index falls in the front range 0
    /// to 2.
    /// </summary>
    public Vector3 itaFrontEffect;
    public Vector3 itaBackEffect;

    STATE m_State;
    int m_Used;
    int m_PrevUsed;
    float m_WaitTime;
    float m_WaitTimeMax;

    /// <summary>
    /// Bits of reserved slots whose character has reported ready through SetReady; PLAY starts only
    /// when this equals m_Used.
    /// </summary>
    int m_UsedReady;

    List<Character> m_CharaList = new List<Character>();

    void Clear()
    {
        m_State = STATE.READY;
        m_Used = 0;
        m_PrevUsed = 0;
        m_WaitTime = 0.0f;
        m_WaitTimeMax = 0.0f;
        m_UsedReady = 0;
        m_CharaList.Clear();
    }

    public RouteParam GetRouteParam(ActionType type, int index)
    {
        for (int i = 0; i < routeParam.Length; ++i)
        {
            if (routeParam[i].type == type && routeParam[i].index == index)
            {
                return routeParam[i];
            }
        }
        return null;
    }

    public bool IsActive(int index)
    {
        if ((m_Used & (1 << index)) != 0)
        {
            return true;
        }
        return false;
    }

    override public Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    protected override void Awake()
    {
        base.Awake();
        Clear();
    }

    protected override void OnChangePosition()
    {
        Clear();
    }

    protected override void OnChangeTurn()
    {
        Clear();
    }

    public void Finish(int useFlag, Character chara, int index)
    {
        m_Used &= ~useFlag;
        // Clearing the ready bit as well keeps m_UsedReady a subset of m_Used, so the equality
        // check in WAIT can still pass.
        m_UsedReady &= ~useFlag;

        if (m_CharaList.Contains(chara) == true)
        {
            m_CharaList.Remove(chara);
        }

        if (m_Used == 0)
        {
            Clear();
        }
    }

    override protected Param IsUsable(Character chara)
    {
        Vector3 pos = chara.transform.localPosition - transform.localPosition;

        // Once the activity is playing or has ended, latecomers are turned away until Clear
        // returns to READY.
        if (!(IsState(STATE.READY) || IsState(STATE.WAIT)))
        {
            return null;
        }

        for (int i = 0; i < entryPoints.Length; ++i)
        {
            int index = i;
            Vector3 entryPoint = RevisionTurn(entryPoints[index]);
            int useFlag = (1 << index);

            if ((useFlag & m_Used) != 0)
            {
                continue;
            }

            // Depth is ignored. A squared limit of 4 means within 2 units in x and y.
            float dist = Vector2.SqrMagnitude(new Vector2((entryPoint - pos).x, (entryPoint - pos).y));

            //近くのEntryPointがないので飛ばす
            if (dist > 4.0f)
            {
                continue;
            }

            m_Used |= useFlag;

            RoutineParam routine = new RoutineParam();
            // Entries 0, 1 and 2 are FRONT; index 3 and up are BACK.
            if (index < 3)
            {
                routine.actionType = ActionType.FRONT;
            }
            else
            {
                routine.actionType = ActionType.BACK;
            }
            routine.index = index;
            routine.useFlag = useFlag;
            routine.entryPoint = TransformPoint(entryPoints[index]);

            // The route must match both the type and the entry index, and it is null when none is
            // configured.
            routine.param = GetRouteParam(routine.actionType, index);
            if (m_CharaList.Contains(chara) == false)
            {
                m_CharaList.Add(chara);
            }
            return CreateParam(CharacterState.Decoparts_HotSpring16HotWater, routine);
        }

        return null;
    }

    public void CreateRipple(Vector3 pos, int index)
    {
        if (rippleDecoPrefab != null)
        {
            ParticleEmitter newEmitter = GameObject.Instantiate(rippleDecoPrefab);
            if (newEmitter != null)
            {
                // A negative index falls through to the back offset.
                if (index >= 0 && index < 3)
                {
                    pos += RevisionTurn(itaFrontEffect);
                }
                else
                {
                    pos += RevisionTurn(itaBackEffect);
                }

                // The local position is zeroed before the world position is set, so only pos plus
                // the offset decides where the ripple appears.
                newEmitter.transform.localPosition = Vector3.zero;
                newEmitter.transform.position = pos;
            }
        }
    }

    public void SetReady(int index)
    {
        // Masking with 31 keeps the shift within the 32 bits of an int.
        m_UsedReady |= (1 << (index & 31));
    }

    public override void TapAction()
    {
        base.TapAction();
    }

    override protected void Update()
    {
        base.Update();

        //配置完了していないと動作をストップさせる
        if (!objManager.IsFixed())
        {
            Clear();
            return;
        }

        switch (m_State)
        {
            case STATE.READY:
                ExecStateReady();
                break;
            case STATE.WAIT:
                ExecStateWait();
                break;
            case STATE.PLAY:
                ExecStatePlay();
                break;
            case STATE.END:
                ExecStateEnd();
                break;
        }
    }

    public Vector3 GetPoint(Character chara, int index)
    {
        // Vector3.zero is returned for a negative or out-of-range index and for a character facing
        // neither way.
        if (index < 0)
        {
            return Vector3.zero;
        }

        if (chara.IsFront())
        {
            if (itaFrontPoints.Length <= index)
            {
                return Vector3.zero;
            }

            return RevisionTurn(itaFrontPoints[index]);
        }
        else if (chara.IsBack())
        {
            if (itaBackPoints.Length <= index)
            {
                return Vector3.zero;
            }

            return RevisionTurn(itaBackPoints[index]);
        }
        else
        {
            return Vector3.zero;
        }
    }

    void ExecStateReady()
    {
        if (m_Used != 0)
        {
            m_State = STATE.WAIT;
        }
    }

    void ExecStateWait()
    {
        m_WaitTime += Time.deltaTime;

        // Any change in reservations restarts the 5 second wait. The first frame in WAIT always
        // triggers this, because m_PrevUsed is still 0 from Clear.
        if (m_Used != m_PrevUsed)
        {
            m_PrevUsed = m_Used;
            m_WaitTime = 0.0f;
        }

        // Example with 6 entry points: two characters reserve 0 and 3, so m_Used is 9. After 5
        // unchanged seconds, PLAY starts only once both have called SetReady and m_UsedReady is
        // also 9. A full house skips the wait.
        if (m_WaitTime >= 5.0f || m_CharaList.Count >= entryPoints.Length)
        {
            if (m_UsedReady == m_Used)
            {
                m_WaitTime = 0.0f;
                m_State = STATE.PLAY;
            }
        }
    }

    void ExecStatePlay()
    {
        m_WaitTime += Time.deltaTime;

        // m_WaitTime was zeroed on entering PLAY, so this state lasts just over 15 seconds.
        if (m_WaitTime > 15.0f)
        {
            m_WaitTime = 0.0f;
            m_State = STATE.END;
        }
    }

    /// <summary>
    /// END does no work and holds until Clear runs.
    /// </summary>
    void ExecStateEnd()
    {

    }

    public bool IsState(STATE state)
    {
        if (m_State == state)
        {
            return true;
        }
        return false;
    }
}
