/*
 * Tracks which entry points of a milk bath are reserved and spawns delayed splash ripples.
 * IsUsable scans the entry points in array order and reserves the first free one within reach by
 * setting its bit in m_Used. It then hands the character a RoutineParam that carries the matching
 * route. Finish clears that bit, and once no bits remain Clear resets everything. Update advances
 * two independent splash timers, while Awake, a move, a turn and every frame in which objManager
 * reports the bath as not fixed call Clear, which also drops pending splashes.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Milk bath. Entry 0 takes IN1 and the others take IN2. Two independent splash timers each fire
/// 1.9 s after being started.
/// </summary>
public class HotSpring16MilkBath : DecopartsManager {

    public enum ActionType
    {
        IN1,
        IN2,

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

    /// <summary>
    /// Entry i owns bit 1 &lt;&lt; i in m_Used, so more than 32 entries would wrap onto bits
    /// already in use.
    /// </summary>
    public Vector3[] entryPoints;

    public RouteParam[] routeParam;


    public ParticleEmitter rippleDecePrefab;

    int m_Used;
    int m_PrevUsed;
    float m_WaitTime;
    float m_WaitTimeMax;

    /// <summary>
    /// IsUsable adds a character only once, and Finish removes it.
    /// </summary>
    List<Character> m_CharaList = new List<Character>();

    bool m_Splash1Flag;
    float m_Splash1Time;

    bool m_Splash2Flag;
    float m_Splash2Time;

    void Clear()
    {
        m_Used = 0;
        m_PrevUsed = 0;
        m_WaitTime = 0.0f;
        m_WaitTimeMax = 0.0f;

        m_Splash1Time = 0.0f;
        m_Splash1Flag = false;

        m_Splash2Time = 0.0f;
        m_Splash2Flag = false;

        m_CharaList.Clear();
    }
    public void StartSplash1Particle()
    {
        m_Splash1Flag = true;
    }

    public void StartSplash2Particle()
    {
        m_Splash2Flag = true;
    }

    /// <summary>
    /// The ripple is parented to the bath and keeps the position it had when instantiated.
    /// </summary>
    void Splash1Particle()
    {
        m_Splash1Flag = false;
        m_Splash1Time = 0.0f;

        if (rippleDecePrefab != null)
        {
            ParticleEmitter newEmitter = GameObject.Instantiate(rippleDecePrefab);
            if (newEmitter == null)
            {
                return;
            }

            newEmitter.transform.parent = this.transform;
        }
    }

    /// <summary>
    /// This does the same work as Splash1Particle with its own flag and timer, so both splashes
    /// spawn from the same prefab.
    /// </summary>
    void Splash2Particle()
    {
        m_Splash2Flag = false;
        m_Splash2Time = 0.0f;

        if (rippleDecePrefab != null)
        {
            ParticleEmitter newEmitter = GameObject.Instantiate(rippleDecePrefab);
            if (newEmitter == null)
            {
                return;
            }

            newEmitter.transform.parent = this.transform;
        }
    }

    /// <summary>
    /// Only the type is matched, and the first match wins. If no route of that type is configured,
    /// the result is null and IsUsable passes that null on.
    /// </summary>
    public RouteParam GetRouteParam(ActionType type)
    {
        for (int i = 0; i < routeParam.Length; ++i)
        {
            if (routeParam[i].type == type)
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

    /// <summary>
    /// Only this character's bit is cleared. When none remain, the splash timers are reset as well.
    /// </summary>
    public void Finish(int useFlag, Character chara, int index)
    {
        // A useFlag of 0 or a bit that is already clear leaves m_Used unchanged.
        m_Used &= ~useFlag;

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

        for (int i = 0; i < entryPoints.Length; ++i)
        {
            int index = i;
            Vector3 entryPoint = RevisionTurn(entryPoints[index]);
            int useFlag = (1 << index);

            if ((useFlag & m_Used) != 0)
            {
                continue;
            }

            // Only x and y are compared. A limit of 8.0 squared gives a reach of about 2.83 units.
            float dist = Vector2.SqrMagnitude(new Vector2((entryPoint - pos).x, (entryPoint - pos).y));

            //近くのEntryPointがないので飛ばす
            if (dist > 8.0f)
            {
                continue;
            }

            // The bit is set before returning, so a second character checked in the same frame
            // skips this point.
            m_Used |= useFlag;

            RoutineParam routine = new RoutineParam();
            if (index == 0)
            {
                routine.actionType = ActionType.IN1;
            }
            else
            {
                routine.actionType = ActionType.IN2;
            }

            routine.index = index;
            routine.useFlag = useFlag;
            routine.entryPoint = TransformPoint(entryPoints[index]);

            routine.param = GetRouteParam(routine.actionType);
            if (m_CharaList.Contains(chara) == false)
            {
                m_CharaList.Add(chara);
            }
            return CreateParam(CharacterState.Decoparts_HotSpring16MilkBath, routine);
        }

        // The result is null when every point is taken or out of reach, including when entryPoints
        // is empty.
        return null;
    }

    public override void TapAction()
    {
        base.TapAction();
    }

    override protected void Update()
    {
        base.Update();

        // Starting a splash again while one is pending does not restart its timer. It still fires
        // 1.9 s after the first start.
        if (m_Splash1Flag == true)
        {
            m_Splash1Time += Time.deltaTime;

            // The splash fires on the first frame in which the accumulated time reaches 1.9 s, so
            // it can come up to one frame late.
            if (m_Splash1Time >= 1.9f)
            {
                Splash1Particle();
            }
        }

        // The splash timers run before the placement check, so a splash that comes due in the
        // frame the bath becomes unfixed still spawns.
        if (m_Splash2Flag == true)
        {
            m_Splash2Time += Time.deltaTime;

            if (m_Splash2Time >= 1.9f)
            {
                Splash2Particle();
            }
        }

        //配置完了していないと動作をストップさせる
        if (!objManager.IsFixed())
        {
            // Clear runs on every unfixed frame, so no reservation survives while the bath is
            // being placed.
            Clear();
            return;
        }
    }
}
