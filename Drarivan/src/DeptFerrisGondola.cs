/*
 * Tracks one gondola of the Ferris wheel: its angle, its riders and which seats are taken, as bits
 * of useSeat. AcquireSeat picks a random free seat from the wheel's seat table and returns its
 * turn-corrected offset and facing. Each frame Update counts a lap whenever the gondola enters the
 * wheel's get-off window. Getting off is allowed once the laps reach the target set by
 * SetGetOffLaps. GetOn resets the lap count for each new rider.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeptFerrisGondola : MonoBehaviour
{
    public class Seat
    {
        public Vector3 offset;
        public int index;
        public bool front;
        public bool left;
    }

    private DeptFerris deptFerris;

    [SerializeField]
    private float angle;

    private int useSeat;
    
    private bool enableGetOff;

    [SerializeField]
    private int getOffLaps = 1;
    private int laps;

    private bool beforeGetOff;

    private List<CharacterState_Decoparts_DeptFerris> charas = new List<CharacterState_Decoparts_DeptFerris>();

    public bool OnChara
    {
        get
        {
            return charas.Count > 0;
        }
    }

    void Awake()
    {
        // Expects the DeptFerris on the parent transform; the seat table and angle windows come
        // from it.
        deptFerris = transform.parent.GetComponent<DeptFerris>();
    }

    public void SetSpriteScale(Vector2 scale)
    {
        foreach (exSprite sprite in GetComponentsInChildren<exSprite>(true))
        {
            sprite.scale = scale;
        }
    }
    
    public float Angle
    {
        get
        {
            return angle;
        }

        set
        {
            // C# % keeps the sign, so negative values stay negative, for example -30 stays -30.
            angle = value % 360;
        }
    }
    
    public Seat AcquireSeat()
    {
        Vector3[] seats = deptFerris.pointsOnGondora;

        int[] emptySeat = new int[seats.Length];
        int numEmptySeat = 0;
        for (int i = 0; i < seats.Length; i++)
        {
            if ((useSeat & (1 << i)) == 0)
            {
                emptySeat[numEmptySeat++] = i;
            }
        }

        if (numEmptySeat <= 0)
        {
            return null;
        }

        // A random free seat is marked used and returned.
        int seatIndex = emptySeat[UnityEngine.Random.Range(0, numEmptySeat)];

        // The & 31 keeps the shift within an int, so seats beyond 32 would share bits.
        useSeat |= (1 << (seatIndex & 31));

        Seat seat = new Seat();

        seat.offset = deptFerris.RevisionTurn(seats[seatIndex]);

        seat.index = seatIndex;

        seat.front = Character.IsFront(deptFerris.sitDirection[seatIndex]);
        // Left and right are swapped when the wheel is mirrored.
        seat.left = Character.IsLeft(deptFerris.sitDirection[seatIndex]) ^ deptFerris.IsTurned();

        return seat;
    }
    
    public void ReleaseSeat(Seat seat)
    {
        useSeat &= ~(1 << (seat.index & 31)); 
    }

    public void GetOn(CharacterState_Decoparts_DeptFerris chara)
    {
        laps = 0;
        charas.Add(chara);
    }

    public void GetOff(CharacterState_Decoparts_DeptFerris chara, Seat seat)
    {
        // The seat is freed only if the character was still aboard, so a repeated call cannot free
        // a seat someone else now holds.
        if (charas.Remove(chara))
        {
            if (seat != null)
            {
                ReleaseSeat(seat);
            }
        }
    }

    void Update()
    {
        bool inGetOffWindow = deptFerris.EnabledGetOff(this);
        // Counts only the frame the window is entered. A rider who boards inside the window gets
        // no lap until the next pass. With getOffLaps 2, the first entry gives 1 and the second
        // allows getting off.
        if (inGetOffWindow && !beforeGetOff)
        {
            laps++;
        }
        beforeGetOff = inGetOffWindow;
        enableGetOff = inGetOffWindow && (laps >= getOffLaps);
        
        bool gladcharaPresence = false;
        foreach (CharacterState_Decoparts_DeptFerris chara in charas)
        {
            gladcharaPresence |= chara.IsGlad;
            if (gladcharaPresence)
            {
                break;
            }
        }
        ExistGladChara = gladcharaPresence;
    }

    public bool EnabledGetOff()
    {
        return enableGetOff;
    }

    public void SetGetOffLaps(int getOfflaps)
    {
        // Values below 1 are raised to 1.
        this.getOffLaps = Mathf.Max(1, getOfflaps);
    }

    public bool IsEmpty()
    {
        return charas.Count == 0;
    }

    public bool ExistGladChara
    {
        get;
        private set;
    }
}
