/*
 * Runs a jungle decoration that gives characters rope or tree-walk actions and animates its own
 * birds and ropes every frame. Awake copies each RouteParam's entry point, then Clear resets all
 * bird and rope arrays. Clear also runs whenever the part moves or turns, which drops every
 * claimed slot. IsUsable claims a free slot as one bit of m_Used and returns a RoutineParam,
 * Finish releases it, and BGM plays while any bit is set. SetRopeUse starts a rope's swing and
 * hands back its transform, and CheckRopeThrowLeft/Right report flags that UpdateSingle recomputes
 * every frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class JungleExpedition : DecopartsManager
{
    /// <summary>
    /// Characters holding a slot; Finish resets a character's rotation only if it is still listed
    /// here.
    /// </summary>
    private List<Character> m_CharaList = new List<Character>();

    /// <summary>
    /// Slot i uses routeParam[i], and Awake copies each entryPoint into m_EntryPoints, so this
    /// order fixes the bit numbers in m_Used.
    /// </summary>
    public JungleExpedition.RouteParam[] routeParam;

    /// <summary>
    /// Each wood bird replays its default animation after its own random 3 to 10 second countdown.
    /// </summary>
    public exSpriteAnimation[] woodBirdList;

    /// <summary>
    /// Birds 0 and 1 fly along the curve built from birdFlyPosList1, and every later bird along
    /// birdFlyPosList2.
    /// </summary>
    public exSpriteAnimation[] flyBirdList;

    /// <summary>
    /// SetRopeUse maps ROPE1 to WOOD_WALK2 onto indices 0 to 5, so those actions need at least six
    /// entries here.
    /// </summary>
    public exSprite[] ropeList;

    /// <summary>
    /// Only the first three points are read; they build a Bezier2 curve that is passed through
    /// RevisionTurn every frame.
    /// </summary>
    public Vector3[] birdFlyPosList1;

    public Vector3[] birdFlyPosList2;

    /// <summary>
    /// Base z rotation in degrees for birds 0 and 1, negated when the part is turned.
    /// </summary>
    public float birdAngle;

    /// <summary>
    /// Bit i is set while slot i is claimed; 1 &lt;&lt; index limits slots to the bits of an int.
    /// </summary>
    private int m_Used;

    private int m_PrevUsed;

    private float m_WaitTime;

    private float m_WaitTimeMax;

    private Vector3[] m_EntryPoints;

    private float[] m_WoodBirdLimit;

    /// <summary>
    /// Seconds left in each bird's flight. A value above m_FlyBirdMaxTime holds the bird at its
    /// curve start, and 0 means idle.
    /// </summary>
    private float[] m_FlyBirdLimit;

    /// <summary>
    /// Flight length; progress is 1 - limit / 1.5, so a limit of 0.75 puts the bird at curve time
    /// 0.5.
    /// </summary>
    private float m_FlyBirdMaxTime = 1.5f;

    private Vector3[] m_FlyBirdPos;

    /// <summary>
    /// Countdown to the next launch attempt, which picks one random bird; that bird only takes off
    /// if it is idle.
    /// </summary>
    private float m_FlyBirdTime;

    /// <summary>
    /// Resting position Clear gives fly birds 0 and 1; Def2 below is for the rest.
    /// </summary>
    private Vector3 m_FlyBirdPosDef1 = new Vector3(2.59f, 7.89f, -0.12f);

    private Vector3 m_FlyBirdPosTarget1 = new Vector3(-0.3f, 10.57f, -0.12f);

    private Vector3 m_FlyBirdPosDef2 = new Vector3(0.7f, 4.5f, -0.3f);

    private Vector3 m_FlyBirdPosTarget2 = new Vector3(-3.57f, 6.54f, -0.3f);

    public float height = 4f;

    public float height2 = 3f;

    public float width = 1.1f;

    public float backHeight = 2.7f;

    public float backHeight2 = 2f;

    public float backWidth = 1.1f;

    public Vector3 left = Vector3.zero;

    public Vector3 right = Vector3.zero;

    /// <summary>
    /// Which side of vertical each rope is on: true in the 0 to 88 degree range, where force is
    /// pulled down, and false in the 272 to 360 range, where it is pushed up.
    /// </summary>
    private bool[] m_RopeFlag;

    /// <summary>
    /// Per-second change applied to each rope's force.
    /// </summary>
    private float[] m_RopePower;

    /// <summary>
    /// Degrees added to each rope's z angle per frame, clamped to plus or minus m_RopeMaxForce.
    /// </summary>
    private float[] m_RopeForce;

    private bool[] m_RopeUse;

    /// <summary>
    /// While held, each side change multiplies power by 1.5: 0.5, 0.75, 1.125, 1.6875, then 2.53,
    /// which is capped to m_RopeMaxPower 2.
    /// </summary>
    private float m_RopeDefPower = 0.5f;

    private float m_RopeDefForce = 1.5f;

    private float m_RopeMaxPower = 2f;

    private float m_RopeMaxForce = 2f;

    /// <summary>
    /// Set on frames where the swing is far enough and fast enough to that side.
    /// </summary>
    private bool[] m_RopeThrowLeft;

    private bool[] m_RopeThrowRight;

    /// <summary>
    /// Degrees of extra tilt per unit of dive, added to a flying bird's base angle.
    /// </summary>
    public float aaaa = 20f;

    public float birdAngle2 = 45f;

    /// <summary>
    /// Resizes every bird and rope array from the inspector lists, which discards all flight, swing
    /// and throw state along with the claimed slots and the character list.
    /// </summary>
    private void Clear()
    {
        this.m_Used = 0;
        this.m_PrevUsed = 0;
        this.m_WaitTime = 0f;
        this.m_WaitTimeMax = 0f;
        this.m_WoodBirdLimit = new float[this.woodBirdList.Length];
        this.m_FlyBirdLimit = new float[this.flyBirdList.Length];
        this.m_FlyBirdPos = new Vector3[this.flyBirdList.Length];
        // The first launch attempt comes 1 to 10 seconds after a reset.
        this.m_FlyBirdTime = UnityEngine.Random.Range(1f, 10f);
        this.m_RopeFlag = new bool[this.ropeList.Length];
        this.m_RopePower = new float[this.ropeList.Length];
        this.m_RopeForce = new float[this.ropeList.Length];
        this.m_RopeUse = new bool[this.ropeList.Length];
        this.m_RopeThrowLeft = new bool[this.ropeList.Length];
        this.m_RopeThrowRight = new bool[this.ropeList.Length];
        for (int i = 0; i < this.m_WoodBirdLimit.Length; i++)
        {
            this.m_WoodBirdLimit[i] = UnityEngine.Random.Range(3f, 10f);
        }
        for (int j = 0; j < this.m_FlyBirdLimit.Length; j++)
        {
            // The bird holds at its curve start until this limit drops below 1.5, then flies once.
            this.m_FlyBirdLimit[j] = UnityEngine.Random.Range(3f, 10f);
            if (j >= 0 && j <= 1)
            {
                this.m_FlyBirdPos[j] = this.m_FlyBirdPosDef1;
            }
            else
            {
                this.m_FlyBirdPos[j] = this.m_FlyBirdPosDef2;
            }
            // Update replaces this position with the curve's start point while the limit is
            // positive.
            this.flyBirdList[j].transform.localPosition = this.m_FlyBirdPos[j];
        }
        for (int k = 0; k < this.ropeList.Length; k++)
        {
            // Force stays at the new array's 0, so the rope does not move until SetRopeUse gives
            // it force.
            this.m_RopePower[k] = this.m_RopeDefPower;
            Quaternion localRotation = this.ropeList[k].transform.localRotation;
            Vector3 eulerAngles = localRotation.eulerAngles;
            // -0.01 reads back from eulerAngles as 359.99, so the rope starts on the flag-false
            // side.
            eulerAngles.z = -0.01f;
            localRotation.eulerAngles = eulerAngles;
            this.ropeList[k].transform.localRotation = localRotation;
        }
        this.m_CharaList.Clear();
    }

    /// <summary>
    /// Returns the first entry of the given type, or null if there is none; when types repeat, this
    /// can differ from routeParam[index].
    /// </summary>
    public JungleExpedition.RouteParam GetRouteParam(JungleExpedition.ActionType type)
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

    /// <summary>
    /// Returns as many zero vectors as there are slots.
    /// </summary>
    public override Vector3[] GetEntryPoints()
    {
        Vector3[] points = new Vector3[this.m_EntryPoints.Length];
        for (int i = 0; i < points.Length; i++)
        {
            points[i] = default(Vector3);
        }
        return points;
    }

    protected override void Awake()
    {
        base.Awake();
        // This must run before Clear and before any IsUsable call, because the slot count and the
        // entry positions come from here.
        this.m_EntryPoints = new Vector3[this.routeParam.Length];
        for (int i = 0; i < this.routeParam.Length; i++)
        {
            this.m_EntryPoints[i] = this.routeParam[i].entryPoint;
        }
        this.Clear();
    }

    /// <summary>
    /// Slots held by characters still mid-routine are dropped too. A later Finish for them clears
    /// an already-clear bit and leaves their rotation unchanged, because they are no longer listed.
    /// </summary>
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
            chara.transform.localRotation = Quaternion.identity;
            this.m_CharaList.Remove(chara);
        }
        if (this.m_Used == 0)
        {
            this.StopBGM();
        }
    }

    /// <summary>
    /// Tries slots in shuffled order and claims the first free one that passes the distance test.
    /// Returns null if none does.
    /// </summary>
    protected override DecopartsManager.Param IsUsable(Character chara)
    {
        int[] order = new int[this.m_EntryPoints.Length];
        for (int i = 0; i < order.Length; i++)
        {
            order[i] = i;
        }
        // Swaps each position with a random one so slots are tried in random order.
        for (int j = 0; j < order.Length; j++)
        {
            int swapIndex = UnityEngine.Random.Range(0, order.Length);
            int swapped = order[j];
            order[j] = order[swapIndex];
            order[swapIndex] = swapped;
        }
        Vector3 charaPos = chara.transform.localPosition - base.transform.localPosition;
        for (int k = 0; k < this.m_EntryPoints.Length; k++)
        {
            int index = order[k];
            Vector3 center = this.RevisionTurn(Vector3.zero);
            int useBit = 1 << index;
            if ((useBit & this.m_Used) == 0)
            {
                // Only x and y count; a squared distance of 1.3 is a radius of about 1.14 units.
                float sqrDistance = new Vector2((center - charaPos).x, (center - charaPos).y).sqrMagnitude;
                if (sqrDistance <= 1.3f)
                {
                    if (this.m_Used == 0)
                    {
                        this.PlayBGM(true);
                    }
                    this.m_Used |= useBit;
                    JungleExpedition.RoutineParam routeParam = new JungleExpedition.RoutineParam();
                    routeParam.index = index;
                    routeParam.useFlag = useBit;
                    // The stored point is in unturned local space; it goes out through
                    // TransformPoint.
                    routeParam.entryPoint = this.TransformPoint(this.m_EntryPoints[index]);
                    routeParam.actionType = this.routeParam[index].type;
                    routeParam.routeParam = this.GetRouteParam(this.routeParam[index].type);
                    if (!this.m_CharaList.Contains(chara))
                    {
                        this.m_CharaList.Add(chara);
                    }
                    return base.CreateParam(CharacterState.Decoparts_JungleExpedition, routeParam);
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Per frame, wood birds update first, then flying birds, then each rope, so the throw flags
    /// reflect this frame's swing.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        this.UpdateWoodBird();
        this.UpdateFlyBird();
        this.UpdateRope();
    }

    public bool CheckRopeThrowRight(int index)
    {
        return this.m_RopeThrowRight[index];
    }

    public bool CheckRopeThrowLeft(int index)
    {
        return this.m_RopeThrowLeft[index];
    }

    /// <summary>
    /// Maps the type to a rope and records whether it is held. On use, it restarts the swing at
    /// power and force 0.5, clears the throw flags and returns the rope's transform through trans.
    /// On release, trans is untouched and the remaining force lets the rope coast to a stop.
    /// </summary>
    public void SetRopeUse(JungleExpedition.ActionType type, bool use, ref Transform trans)
    {
        // A type outside ROPE1 to WOOD_WALK2 falls through to rope 0.
        int ropeIndex = 0;
        if (type == JungleExpedition.ActionType.ROPE1)
        {
            ropeIndex = 0;
        }
        if (type == JungleExpedition.ActionType.ROPE2)
        {
            ropeIndex = 1;
        }
        if (type == JungleExpedition.ActionType.ROPE3)
        {
            ropeIndex = 2;
        }
        if (type == JungleExpedition.ActionType.ROPE4)
        {
            ropeIndex = 3;
        }
        if (type == JungleExpedition.ActionType.WOOD_WALK1)
        {
            ropeIndex = 4;
        }
        if (type == JungleExpedition.ActionType.WOOD_WALK2)
        {
            ropeIndex = 5;
        }
        this.m_RopeUse[ropeIndex] = use;
        if (use)
        {
            this.m_RopePower[ropeIndex] = this.m_RopeDefPower;
            this.m_RopeForce[ropeIndex] = this.m_RopePower[ropeIndex];
            this.m_RopeThrowLeft[ropeIndex] = false;
            this.m_RopeThrowRight[ropeIndex] = false;
            trans = this.ropeList[ropeIndex].transform;
        }
    }

    /// <summary>
    /// Plays the animation on the frame the timer reaches 0 and draws a new 3 to 10 second wait;
    /// that frame does not count down.
    /// </summary>
    private void UpdateWoodBird()
    {
        for (int i = 0; i < this.m_WoodBirdLimit.Length; i++)
        {
            if (this.m_WoodBirdLimit[i] <= 0f)
            {
                this.woodBirdList[i].PlayDefault();
                this.m_WoodBirdLimit[i] = UnityEngine.Random.Range(3f, 10f);
            }
            else
            {
                this.m_WoodBirdLimit[i] -= Time.deltaTime;
            }
        }
    }

    private void UpdateFlyBird()
    {
        // The launch timer is always reset to a positive value, so this branch runs every frame.
        if (this.m_FlyBirdTime > 0f)
        {
            this.m_FlyBirdTime -= Time.deltaTime;
            if (this.m_FlyBirdTime <= 0f)
            {
                this.m_FlyBirdTime = UnityEngine.Random.Range(5f, 10f);
                // The integer Random.Range excludes its upper bound. A bird still in flight is
                // left alone and this attempt is lost.
                int birdIndex = UnityEngine.Random.Range(0, this.m_FlyBirdLimit.Length);
                if (this.m_FlyBirdLimit[birdIndex] <= 0f)
                {
                    this.m_FlyBirdLimit[birdIndex] = this.m_FlyBirdMaxTime;
                }
            }
        }
        Vector3 position = Vector3.zero;
        // The curves are rebuilt every frame, so a turn takes effect at once.
        Bezier2 bezier = new Bezier2(this.RevisionTurn(this.birdFlyPosList1[0]), this.RevisionTurn(this.birdFlyPosList1[1]), this.RevisionTurn(this.birdFlyPosList1[2]));
        Bezier2 bezier2 = new Bezier2(this.RevisionTurn(this.birdFlyPosList2[0]), this.RevisionTurn(this.birdFlyPosList2[1]), this.RevisionTurn(this.birdFlyPosList2[2]));
        for (int i = 0; i < this.m_FlyBirdLimit.Length; i++)
        {
            if (this.m_FlyBirdLimit[i] > 0f)
            {
                this.m_FlyBirdLimit[i] -= Time.deltaTime;
                float dive = 0f;
                // Limits above 1.5 give negative progress, which is clamped to 0.
                float progress = 1f - this.m_FlyBirdLimit[i] / this.m_FlyBirdMaxTime;
                if (progress <= 0f)
                {
                    progress = 0f;
                }
                if (progress >= 1f)
                {
                    progress = 1f;
                }
                float tilt = this.aaaa;
                float z = 90f;
                if (i >= 0 && i <= 1)
                {
                    // The heading runs from the bird's current position to its new curve point
                    // with z dropped. Dive is its downward part, from -1 to 1; a zero heading
                    // normalizes to zero, so dive is 0.
                    Vector2 heading = bezier.GetPointAtTime(progress) - this.flyBirdList[i].transform.localPosition;
                    heading.Normalize();
                    dive = Vector3.Dot(Vector3.down, heading.normalized);
                    z = this.birdAngle;
                    if (this.IsTurned())
                    {
                        tilt = -this.aaaa;
                        z = -this.birdAngle;
                    }
                    position = bezier.GetPointAtTime(progress);
                    position.z = this.flyBirdList[i].transform.localPosition.z;
                    this.flyBirdList[i].transform.localPosition = position;
                    // Example: with birdAngle2 45 and aaaa 20, a bird heading straight down gets
                    // 65 degrees, or -65 when turned.
                    this.flyBirdList[i].transform.localRotation = Quaternion.AngleAxis(z + dive * tilt, Vector3.forward);
                }
                else
                {
                    Vector2 heading = bezier2.GetPointAtTime(progress) - this.flyBirdList[i].transform.localPosition;
                    heading.Normalize();
                    dive = Vector3.Dot(Vector3.down, heading.normalized);
                    z = this.birdAngle2;
                    if (this.IsTurned())
                    {
                        tilt = -this.aaaa;
                        z = -this.birdAngle2;
                    }
                    position = bezier2.GetPointAtTime(progress);
                    position.z = this.flyBirdList[i].transform.localPosition.z;
                    this.flyBirdList[i].transform.localPosition = position;
                    this.flyBirdList[i].transform.localRotation = Quaternion.AngleAxis(z + dive * tilt, Vector3.forward);
                }
            }
            else
            {
                // Idle birds are held at 0 so the launch check sees them as free; they stay at the
                // curve end where their last flying frame put them.
                this.m_FlyBirdLimit[i] = 0f;
            }
        }
    }

    /// <summary>
    /// Ropes that are neither held nor still moving are skipped inside UpdateSingle.
    /// </summary>
    private void UpdateRope()
    {
        for (int i = 0; i < this.m_RopeUse.Length; i++)
        {
            this.UpdateSingle(i);
        }
    }
    
    /// <summary>
    /// Swings one rope like a pendulum about z. Each frame the angle moves by force, and power
    /// pulls force back toward vertical; while held, each side change grows power. While coasting,
    /// each side change halves power and force until force is 0.1 or less, and then the rope stops.
    /// </summary>
    private void UpdateSingle(int i)
    {
        Quaternion rotation = Quaternion.identity;
        Vector3 euler = Vector3.zero;
        bool coasting = false;
        // A released rope keeps moving while any force remains.
        if (!this.m_RopeUse[i] && Mathf.Abs(this.m_RopeForce[i]) > 0f)
        {
            coasting = true;
        }
        if (this.m_RopeUse[i] || coasting)
        {
            rotation = this.ropeList[i].transform.localRotation;
            euler = rotation.eulerAngles;
            euler.z += this.m_RopeForce[i];
            // Side changes are seen one frame late: a written 360.2 reads back as 0.2 on the next
            // frame, and the flag flips then.
            if (this.m_RopeFlag[i])
            {
                if (euler.z > 270f)
                {
                    this.m_RopeFlag[i] = false;
                    if (!coasting)
                    {
                        this.m_RopePower[i] *= this.m_RopeDefForce;
                    }
                    else
                    {
                        this.m_RopePower[i] *= 0.5f;
                        this.m_RopeForce[i] *= 0.5f;
                        // Example: a coasting force of 2 halves to 1, 0.5, 0.25, 0.125, then
                        // 0.0625, which ends the swing at the fifth change. The return skips
                        // writing this frame's angle.
                        if (Mathf.Abs(this.m_RopeForce[i]) <= 0.1f)
                        {
                            this.m_RopeThrowLeft[i] = false;
                            this.m_RopeThrowRight[i] = false;
                            this.m_RopeFlag[i] = false;
                            this.m_RopeForce[i] = 0f;
                            this.m_RopePower[i] = 0f;
                            this.m_RopeUse[i] = false;
                            return;
                        }
                    }
                    if (this.m_RopePower[i] >= this.m_RopeMaxPower)
                    {
                        this.m_RopePower[i] = this.m_RopeMaxPower;
                    }
                }
                this.m_RopeForce[i] -= Time.deltaTime * this.m_RopePower[i];
            }
            else
            {
                if (euler.z <= 90f)
                {
                    this.m_RopeFlag[i] = true;
                    if (!coasting)
                    {
                        this.m_RopePower[i] *= this.m_RopeDefForce;
                    }
                    else
                    {
                        this.m_RopePower[i] *= 0.5f;
                        this.m_RopeForce[i] *= 0.5f;
                        if (Mathf.Abs(this.m_RopeForce[i]) <= 0.1f)
                        {
                            this.m_RopeThrowLeft[i] = false;
                            this.m_RopeThrowRight[i] = false;
                            this.m_RopeFlag[i] = false;
                            this.m_RopeForce[i] = 0f;
                            this.m_RopePower[i] = 0f;
                            this.m_RopeUse[i] = false;
                            return;
                        }
                    }
                    if (this.m_RopePower[i] >= this.m_RopeMaxPower)
                    {
                        this.m_RopePower[i] = this.m_RopeMaxPower;
                    }
                }
                this.m_RopeForce[i] += Time.deltaTime * this.m_RopePower[i];
            }
            this.m_RopeThrowLeft[i] = false;
            this.m_RopeThrowRight[i] = false;
            // The throw flags need a force of at least 0.7. They test the angle before it is
            // clamped below: 25 to 120 degrees for right, 240 to 335 for left.
            if (euler.z >= 25f && euler.z <= 120f && Mathf.Abs(this.m_RopeForce[i]) >= 0.7f)
            {
                this.m_RopeThrowRight[i] = true;
            }
            if (euler.z <= 335f && euler.z >= 240f && Mathf.Abs(this.m_RopeForce[i]) >= 0.7f)
            {
                this.m_RopeThrowLeft[i] = true;
            }
            if (Mathf.Abs(this.m_RopeForce[i]) >= this.m_RopeMaxForce)
            {
                if (this.m_RopeForce[i] < 0f)
                {
                    this.m_RopeForce[i] = -this.m_RopeMaxForce;
                }
                else
                {
                    this.m_RopeForce[i] = this.m_RopeMaxForce;
                }
            }
            // Keeps the rope within 88 degrees of vertical on either side: 88 on one side, 272 on
            // the other.
            if (this.m_RopeFlag[i])
            {
                if (euler.z >= 88f)
                {
                    euler.z = 88f;
                }
            }
            else
            {
                if (euler.z <= 272f)
                {
                    euler.z = 272f;
                }
            }
            // Only z is written, so any x or y rotation on the rope is reset to 0.
            this.ropeList[i].transform.localRotation = Quaternion.Euler(0f, 0f, euler.z);
        }
    }

    /// <summary>
    /// Pass index and useFlag back to Finish to release the slot; IsUsable leaves actionPoint at
    /// its default.
    /// </summary>
    public class RoutineParam
    {
        public JungleExpedition.ActionType actionType;

        public Vector3 entryPoint;

        public Vector3 actionPoint;

        public int index;

        public int useFlag;

        public JungleExpedition.RouteParam routeParam;
    }

    [Serializable]
    public class RouteParam
    {
        public JungleExpedition.ActionType type;

        public Vector3 entryPoint;

        public Vector3[] path;
    }

    /// <summary>
    /// The first six values map to rope indices 0 to 5 in SetRopeUse.
    /// </summary>
    public enum ActionType
    {
        ROPE1,
        ROPE2,
        ROPE3,
        ROPE4,
        WOOD_WALK1,
        WOOD_WALK2,
        NUM
    }
}
