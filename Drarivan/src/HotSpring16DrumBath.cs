/*
 * Reserves an entry point for a character standing near it and hands back a routine for the
 * Decoparts_HotSpring16DrumBath state. Entry 0 maps to the IN route and every other entry maps to
 * OUT. Reservations live in the m_Used bit mask, which IsUsable sets and Finish clears. When the
 * mask empties, or the object is moved, turned or not yet fixed in place, Clear resets all state
 * and stops the steam and smoke emitters. StartSplashParticle arms a timer that Update advances,
 * and one ripple spawns 1.9 seconds later.
 */
using UnityEngine;
using System.Collections.Generic;

public class HotSpring16DrumBath : DecopartsManager
{

    public enum ActionType
    {
        IN,
        OUT,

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

    public Vector3[] entryPoints;

    public RouteParam[] routeParam;

    public ParticleEmitter steamParticle;

    public ParticleEmitter smokeParticle;

    public ParticleEmitter rippleDecePrefab;

    /// <summary>
    /// Bit i is set while entry point i is reserved.
    /// </summary>
    int m_Used;
    int m_PrevUsed;
    float m_WaitTime;
    float m_WaitTimeMax;

    /// <summary>
    /// Characters currently holding a reservation, so Finish and Clear can drop them.
    /// </summary>
    List<Character> m_CharaList = new List<Character>();

    bool m_SplashFlag;
    float m_SplashTime;

    void Clear()
    {
        m_Used = 0;
        m_PrevUsed = 0;
        m_WaitTime = 0.0f;
        m_WaitTimeMax = 0.0f;

        m_SplashTime = 0.0f;
        m_SplashFlag = false;

        m_CharaList.Clear();

        // Stops emission and removes live particles, so the bath looks idle right away.
        if (steamParticle != null)
        {
            steamParticle.emit = false;
            steamParticle.ClearParticles();
        }

        if (smokeParticle != null)
        {
            smokeParticle.emit = false;
            smokeParticle.ClearParticles();
        }
    }

    public void SetSteamParticle(bool act)
    {
        if (steamParticle != null)
        {
            steamParticle.emit = act;
        }
    }

    public void SetSmokeParticle(bool act)
    {
        if (smokeParticle != null)
        {
            smokeParticle.emit = act;
        }
    }

    public void StartSplashParticle()
    {
        m_SplashFlag = true;
    }

    void SplashParticle()
    {
        m_SplashFlag = false;
        m_SplashTime = 0.0f;

        if (rippleDecePrefab != null)
        {
            // Instantiating a component clones its whole GameObject and returns the clone's
            // ParticleEmitter.
            ParticleEmitter newEmitter = GameObject.Instantiate(rippleDecePrefab);
            if (newEmitter == null)
            {
                return;
            }

            newEmitter.transform.parent = this.transform;
            // Places the ripple 0.15 below the steam emitter on local z. Without a steam emitter,
            // the ripple keeps the position it was instantiated at.
            if (steamParticle != null)
            {
                Vector3 pos = steamParticle.transform.localPosition;
                pos.z -= 0.15f;
                newEmitter.transform.localPosition = pos;
            }
        }
    }

    public RouteParam GetRouteParam(ActionType type)
    {
        // Returns the first entry whose type matches, or null when none is configured for that
        // type.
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

    public void Finish(int useFlag, Character chara, int index)
    {
        // Only the finishing character's bit is cleared, so the other characters keep their
        // reservations.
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

            // Only x and y are compared, so depth is ignored. A limit of 4 on the squared length
            // means within 2 units: an offset of (1.5, 1) gives 3.25 and passes.
            float dist = Vector2.SqrMagnitude(new Vector2((entryPoint - pos).x, (entryPoint - pos).y));

            //近くのEntryPointがないので飛ばす
            if (dist > 4.0f)
            {
                continue;
            }

            // The entry is reserved before returning, so a later call skips it.
            m_Used |= useFlag;

            RoutineParam routine = new RoutineParam();
            if (index == 0)
            {
                routine.actionType = ActionType.IN;
            }
            else
            {
                routine.actionType = ActionType.OUT;
            }

            routine.index = index;
            routine.useFlag = useFlag;
            // The stored entry point comes from TransformPoint applied to the authored point,
            // while the distance test above used the turn-corrected offset.
            routine.entryPoint = TransformPoint(entryPoints[index]);

            routine.param = GetRouteParam(routine.actionType);
            if (m_CharaList.Contains(chara) == false)
            {
                m_CharaList.Add(chara);
            }
            return CreateParam(CharacterState.Decoparts_HotSpring16DrumBath, routine);
        }

        return null;
    }

    public override void TapAction()
    {
        base.TapAction();
    }

    override protected void Update()
    {
        base.Update();

        if (m_SplashFlag == true)
        {
            // The timer only runs while a splash is armed. SplashParticle clears the flag and the
            // time, so each arm spawns exactly one ripple.
            m_SplashTime += Time.deltaTime;

            if (m_SplashTime >= 1.9f)
            {
                SplashParticle();
            }
        }

        //配置完了していないと動作をストップさせる
        if (!objManager.IsFixed())
        {
            Clear();
            return;
        }
    }
}
