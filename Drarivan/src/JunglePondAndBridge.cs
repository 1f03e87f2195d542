/*
 * Gives characters bridge, jump or look actions at a pond and plays two alligator animations at
 * random intervals. Each entry point is one bit of m_Used. IsUsable claims a free entry in reach,
 * in random order, and refuses an entry whose partner is taken; Finish releases it. Clear runs
 * from Awake and whenever the part moves or turns: it drops every claim, freezes both alligator
 * clips on their first frame and draws fresh 6 to 12 second timers. SetAlligator1Flag and
 * SetAlligator2Flag pause the matching timer while set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class JunglePondAndBridge : DecopartsManager
{
    private List<Character> m_CharaList = new List<Character>();

    /// <summary>
    /// Unturned local offsets; entry i pairs with routeParam[i] and bit i of m_Used.
    /// </summary>
    public Vector3[] entryPoints;

    public JunglePondAndBridge.RouteParam[] routeParam;

    private int m_Used;

    private int m_PrevUsed;

    private float m_WaitTime;

    private float m_WaitTimeMax;

    private float m_Alligator1Time;

    public Animation allligator1Anim;

    private float m_Alligator2Time;

    public Animation allligator2Anim;

    /// <summary>
    /// While true, the matching alligator's countdown is paused, so its clip is not restarted.
    /// </summary>
    private bool m_Alligator1Flag;

    private bool m_Alligator2Flag;

    private void Clear()
    {
        this.m_Used = 0;
        this.m_PrevUsed = 0;
        this.m_WaitTime = 0f;
        this.m_WaitTimeMax = 0f;
        this.m_Alligator1Flag = false;
        this.m_Alligator2Flag = false;
        this.m_CharaList.Clear();
        m_Alligator1Time = UnityEngine.Random.Range(6f, 12f);
        m_Alligator2Time = UnityEngine.Random.Range(6f, 12f);
        if (allligator1Anim != null)
        {
            // Speed 0 holds the "JunglePond" clip at time 0 until Update starts it; a missing
            // Animation is skipped.
            allligator1Anim["JunglePond"].normalizedTime = 0f;
            allligator1Anim["JunglePond"].time = 0f;
            allligator1Anim["JunglePond"].speed = 0f;
        }
        if (allligator2Anim != null)
        {
            allligator2Anim["JunglePond"].normalizedTime = 0f;
            allligator2Anim["JunglePond"].time = 0f;
            allligator2Anim["JunglePond"].speed = 0f;
        }
    }

    /// <summary>
    /// Returns the first RouteParam of the given type, or null if none matches.
    /// </summary>
    public JunglePondAndBridge.RouteParam GetRouteParam(JunglePondAndBridge.ActionType type)
    {
        for (int i = 0; i < this.routeParam.Length; i++)
        {
            if (this.routeParam[i].type == type)
            {
                return this.routeParam[i];
            }
        }
        return null;
    }

    public override Vector3[] GetEntryPoints()
    {
        return this.RevisionTurn(this.entryPoints);
    }

    protected override void Awake()
    {
        base.Awake();
        this.Clear();
    }

    protected override void OnChangePosition()
    {
        this.Clear();
    }

    protected override void OnChangeTurn()
    {
        this.Clear();
    }

    public void Finish(int useFlag, Character chara, int index)
    {
        this.m_Used &= ~useFlag;
        if (this.m_CharaList.Contains(chara))
        {
            this.m_CharaList.Remove(chara);
        }
    }

    /// <summary>
    /// An entry qualifies when its bit is free, it lies within squared distance 3.3 in x and y
    /// (about 1.82 units) and its partner is free.
    /// </summary>
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        int[] order = new int[this.entryPoints.Length];
        for (int i = 0; i < order.Length; i++)
        {
            order[i] = i;
        }
        // Swaps each position with a random one so entries are tried in random order.
        for (int j = 0; j < order.Length; j++)
        {
            int swapIndex = UnityEngine.Random.Range(0, order.Length);
            int swapped = order[j];
            order[j] = order[swapIndex];
            order[swapIndex] = swapped;
        }
        Vector3 charaPos = chara.transform.localPosition - base.transform.localPosition;
        for (int k = 0; k < this.entryPoints.Length; k++)
        {
            int index = order[k];
            Vector3 entryPoint = this.RevisionTurn(this.entryPoints[index]);
            int useBit = 1 << index;
            if ((useBit & this.m_Used) == 0)
            {
                float sqrDistance = new Vector2((entryPoint - charaPos).x, (entryPoint - charaPos).y).sqrMagnitude;
                if (sqrDistance <= 3.3f)
                {
                    // Entries 0 and 1 exclude each other, and so do 2 and 3. For example, with
                    // entry 1 taken m_Used holds 2, so entry 0 is refused. Entries 4 and up have
                    // no partner.
                    if (index != 0 || (this.m_Used & 2) == 0)
                    {
                        if (index != 1 || (this.m_Used & 1) == 0)
                        {
                            if (index != 2 || (this.m_Used & 8) == 0)
                            {
                                if (index != 3 || (this.m_Used & 4) == 0)
                                {
                                    this.m_Used |= useBit;
                                    JunglePondAndBridge.RoutineParam routineParam = new JunglePondAndBridge.RoutineParam();
                                    routineParam.index = index;
                                    routineParam.useFlag = useBit;
                                    // The unturned entry point goes out through TransformPoint.
                                    routineParam.entryPoint = this.TransformPoint(this.entryPoints[index]);
                                    routineParam.actionType = this.routeParam[index].type;
                                    routineParam.routeParam = this.GetRouteParam(this.routeParam[index].type);
                                    if (!this.m_CharaList.Contains(chara))
                                    {
                                        this.m_CharaList.Add(chara);
                                    }
                                    return base.CreateParam(CharacterState.Decoparts_JunglePondAndBridge, routineParam);
                                }
                            }
                        }
                    }
                }
            }
        }
        return null;
    }

    protected override void Update()
    {
        base.Update();
        if (!this.m_Alligator1Flag)
        {
            // The timer restarts on expiry even without an Animation, so the check repeats every 6
            // to 12 seconds.
            this.m_Alligator1Time -= Time.deltaTime;
            if (this.m_Alligator1Time <= 0f)
            {
                this.m_Alligator1Time = UnityEngine.Random.Range(6f, 12f);
                if (this.allligator1Anim != null)
                {
                    this.allligator1Anim["JunglePond"].normalizedTime = 0f;
                    this.allligator1Anim["JunglePond"].time = 0f;
                    this.allligator1Anim["JunglePond"].speed = 1f;
                    // The clip restarts from time 0 at speed 1.
                    this.allligator1Anim.Play();
                }
            }
        }
        if (!this.m_Alligator2Flag)
        {
            this.m_Alligator2Time -= Time.deltaTime;
            if (this.m_Alligator2Time <= 0f)
            {
                this.m_Alligator2Time = UnityEngine.Random.Range(6f, 12f);
                if (this.allligator2Anim != null)
                {
                    this.allligator2Anim["JunglePond"].normalizedTime = 0f;
                    this.allligator2Anim["JunglePond"].time = 0f;
                    this.allligator2Anim["JunglePond"].speed = 1f;
                    this.allligator2Anim.Play();
                }
            }
        }
    }

    public void SetAlligator1Flag(bool flag)
    {
        this.m_Alligator1Flag = flag;
    }

    public void SetAlligator2Flag(bool flag)
    {
        this.m_Alligator2Flag = flag;
    }

    /// <summary>
    /// Pass index and useFlag back to Finish; IsUsable leaves actionPoint at its default.
    /// </summary>
    public class RoutineParam
    {
        public JunglePondAndBridge.ActionType actionType;

        public Vector3 entryPoint;

        public Vector3 actionPoint;

        public int index;

        public int useFlag;

        public JunglePondAndBridge.RouteParam routeParam;
    }

    [Serializable]
    public class RouteParam
    {
        public JunglePondAndBridge.ActionType type;

        public Vector3[] path;
    }
    public enum ActionType
    {
        BRIDGE1,
        BRIDGE2,
        JUMP1,
        JUMP2,
        LOOK1,
        LOOK2,
        LOOK3,
        NUM
    }
}
