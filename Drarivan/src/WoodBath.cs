/*
 * Manages a bath with a fixed set of seats. Each seat has a flag in sits that IsUsable sets when
 * it hands a character a route and that Finish clears for that seat's index. All seats share one
 * entry point, so a character close enough to it takes the lowest free seat, and any other
 * character gets nothing. Awake must run before the busy checks because it sizes sits to match
 * sitPoints.
 */
using System.Linq;
using UnityEngine;

public class WoodBath : DecopartsManager
{
    [SerializeField]
    private Vector3 m_EntryPoint;
    [SerializeField]
    private Vector3 m_StairPoint;
    [SerializeField]
    private Vector3 m_StayPoint;
    [SerializeField]
    private Vector3[] sitPoints;
    [SerializeField]
    private float m_ThresholdPointReachTime = 0.05f;
    [SerializeField]
    private float m_SitTime = 0.05f;
    /// <summary>
    /// One flag per entry of sitPoints, true while a character holds that seat; allocated in Awake.
    /// </summary>
    private bool[] sits;
    [SerializeField]
    private Vector3 m_ExitPoint;
    [SerializeField]
    private GameObject m_Ripple;
    [SerializeField]
    private Vector3 m_RipplePoint;
    [SerializeField]
    private Vector3 m_RipplePoint1;
    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_WoodBath;

    [SerializeField]
    private float[] offsetOfEachChara;

    /// <summary>
    /// Route data handed to the character state. The stair and exit points carry the per-seat z
    /// offset, and the sit point is the seat position itself.
    /// </summary>
    public class RoutineParam
    {
        public int index;
        public Vector3 entryPoint;
        public Vector3 stairPoint;
        public Vector3 sitPoint;
        public Vector3 exitPoint;
        public float sitTime;
        public float stayPointReachTime;
        public float stayAnimTime;
        public GameObject ripple;
        public Vector3 ripplePoint;
        public Vector3 ripplePoint1;
    }

    public override Vector3[] GetEntryPoints()
    {
        return new[] { this.RevisionTurn(m_EntryPoint) };
    }

    public override bool IsBusy()
    {
        for (var i = 0; i < sitPoints.Length; i++)
        {
            if (sits[i])
            {
                return true;
            }
        }
        return false;
    }

    public override bool IsAllBusy()
    {
        for (var i = 0; i < sitPoints.Length; i++)
        {
            if (!sits[i])
            {
                return false;
            }
        }
        return true;
    }

    public override bool IsBusyByEntryPoint(int i)
    {
        return IsAllBusy();
    }

    public override bool IsPlayingAnimation()
    {
        return IsAllBusy();
    }

    /// <summary>
    /// A negative or out-of-range seat number is ignored, so a stale call leaves every other seat
    /// as it was.
    /// </summary>
    public void Finish(int n)
    {
        if (sits != null && n >= 0 && sits.Length > n)
        {
            sits[n] = false;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        sits = new bool[sitPoints.Length];
    }

    /// <summary>
    /// Adds offsetOfEachChara[index] to z when the array has that entry. With offsets {0, 0.01},
    /// seat 1 gets z raised by 0.01, and seat 5 keeps its z unchanged.
    /// </summary>
    private Vector3 AdjustPos(Vector3 pos, int index)
    {
        float adjust = 0f;
        if (index < offsetOfEachChara.Length)
        {
            adjust = offsetOfEachChara.ElementAtOrDefault(index);
        }

        pos.z += adjust;
        return pos;
    }

    protected override Param IsUsable(Character chara)
    {
        if (IsAllBusy())
        {
            return null;
        }

        // Positions are compared in the parent's local space, as an offset from this object.
        var relativePos = chara.transform.localPosition - this.transform.localPosition;
        var entryPoint = this.RevisionTurn(m_EntryPoint);
        for (var i = 0; i < sitPoints.Length; i++)
        {
            if (sits[i])
            {
                continue;
            }
            // The entry point does not depend on i, so this check has the same outcome for every
            // seat: a character out of range gets null at the first free seat.
            if ((entryPoint - relativePos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
            {
                return null;
            }
	        {
		        // The seat is marked before returning, so later calls skip it until Finish clears
		        // it.
		        sits[i] = true;
		        var param = new RoutineParam
		        {
                    index       = i,
                    entryPoint  = entryPoint,
                    stairPoint  = this.RevisionTurn(AdjustPos(m_StairPoint, i)),
                    sitPoint    = this.RevisionTurn(sitPoints[i]),
                    exitPoint   = this.RevisionTurn(AdjustPos(m_ExitPoint, i)),
                    sitTime     = m_SitTime,
                    ripple      = m_Ripple,
                    ripplePoint  = m_RipplePoint,
                    ripplePoint1 = m_RipplePoint1,
                };
                return CreateParam(this.changeState, param);
            }
        }
        return null;
    }

    public bool IsAnimating()
    {
        // In Unity a destroyed component compares equal to null. Both that case and an object with
        // no Animation are reported as still animating.
        if (this == null)
        {
            return true;
        }

        var an = GetComponent<Animation>();
        if (an == null)
        {
            return true;
        }

        return an.isPlaying;
    }
}
