/*
 * Lets characters claim entry points on a statue decoration, tracked in the used bitmask with bit
 * n for entry n. With simultaneousUse off, a single claim makes the whole statue busy; with it on,
 * each entry is claimed separately and the statue counts as full only when every entry bit is set.
 * IsUsable claims the lowest free entry within reach and packs that entry's path, timings and look
 * target into a RoutineParam, and Finish releases its flag. The three PlayAnim methods activate
 * and play optional heart animations.
 */
using UnityEngine;


public class ValentineNyankoStatue : DecopartsManager
{
	public enum ActionType {
		SitAround,
		Running,
	}

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 middlePoint;
		public Vector3 actionPoint;
		public Vector3[] runningPoints;
        public bool[] usePointsFlag;
		public ActionType actionType;
		public float actionTime;
		public float actionStartTiming;
		public int index;
		public GameObject ripple;
		public int useFlag;
		public float minSitTime;
		public float maxSitTime;
        public Vector3 lookPosition;

    }


    [SerializeField]
    private bool simultaneousUse = false;

    [SerializeField]
	private float minSitTime = 5.0f;

    [SerializeField]
    private float maxSitTime = 10.0f;

    [SerializeField]
    private CharacterState changeState = CharacterState.Decoparts_ValentineNyankoStatue;

    [SerializeField]
    public Vector3[] entryPoints;

    [SerializeField]
    public Vector3[] middlePoints;

    [SerializeField]
    public Vector3[] actionPoints;

    [SerializeField]
    public Vector3[] runningPoints;

    [SerializeField]
    public bool[] usePointsFlag;

    [SerializeField]
	private ActionType[] ActionTypes;

	[SerializeField]
	private float[] sitTimes;	//sit action

	[SerializeField]
	private float[] sitStartTimings;

	[SerializeField]
	private GameObject m_Ripple;

	[SerializeField]
	private Vector3[] lookPositions;


	private int used;

	[SerializeField]
	private Animation m_HeartAnimationCenter;
	[SerializeField]
	private Animation m_HeartAnimationLeft;
	[SerializeField]
	private Animation m_HeartAnimationRight;


	public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    public override bool IsBusy() {
        return used != 0;
	}

	/// <summary>
	/// With simultaneousUse and three entry points, full means used equals (1 &lt;&lt; 3) - 1 = 7.
	/// </summary>
	public override bool IsAllBusy() {
		return (!simultaneousUse && used != 0) ||
			   (simultaneousUse && used == (1 << entryPoints.Length) - 1);
	}

	public override bool IsPlayingAnimation() {
		if (!simultaneousUse) return IsBusy ();

		return IsAllBusy ();
	}
		
    /// <summary>
    /// In exclusive mode any claim makes every entry report busy, whatever entryPointIndex is.
    /// </summary>
    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        if (simultaneousUse)
        {
            return ((1 << entryPointIndex) & used) != 0;
        }
        else
        {
            return used != 0;
        }
    }

    protected override void Awake()
    {
		base.Awake();
        used = 0;
    }

    /// <summary>
    /// Pass the useFlag from the RoutineParam; clearing bits that are not set changes nothing.
    /// </summary>
    public void Finish(int useFlag)
    {
        used &= ~useFlag;
    }

    protected override Param IsUsable(Character chara)
    {
        if (!simultaneousUse && used != 0 )
        {
            return null;
        }

		var offset = chara.transform.localPosition - this.transform.localPosition;
		// Entries are tried in index order, and the reach test against ENTRY_DISTANCE_LIMIT_SQR
		// measures the full 3D distance, z included.
		for( int i = 0; i < entryPoints.Length; i++ )
		{
            var entryPoint = RevisionTurn(entryPoints[i]);

			int flag = 1 << i;

			if( ( flag & used ) != 0 )
			{
				continue;
			}

			if ((entryPoint - offset).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			used |= flag;

			var p = new RoutineParam();
			
			p.entryPoint 		= TransformPoint( entryPoints[i] );
			// middlePoints, actionPoints, ActionTypes, sitTimes and sitStartTimings are read at
			// index i, so each needs at least as many elements as entryPoints.
			p.middlePoint 		= TransformPoint( middlePoints[i] );
			p.actionPoint 		= TransformPoint( actionPoints[i] );
            p.runningPoints     = TransformPoint( runningPoints );
            // Arrays are reference types, so every RoutineParam shares this one usePointsFlag
            // array.
            p.usePointsFlag     = usePointsFlag;
            p.actionType 		= ActionTypes[i];
			p.actionTime 		= sitTimes[i];
			p.actionStartTiming = sitStartTimings[i];
			p.index 			= i;
			p.ripple			= m_Ripple;
			p.useFlag 			= flag;
			p.minSitTime		= minSitTime;
			p.maxSitTime		= maxSitTime;
			// lookPositions may be shorter than entryPoints; entries past its end use
			// TransformPoint of the zero vector.
			if( i < lookPositions.Length )
			{
				p.lookPosition = TransformPoint( lookPositions[i] );
			}
			else
			{
                p.lookPosition = TransformPoint(Vector3.zero);
            }

			return CreateParam( changeState, p );
		}

		return null;
	}

	//========================================
	//アイコンアニメーション
	public void PlayAnimCenter(){
		// A null reference skips the animation without error.
		if( m_HeartAnimationCenter != null) {
			m_HeartAnimationCenter.gameObject.SetActive(true);
			m_HeartAnimationCenter.Play();
		}
	}

	public void PlayAnimLeft(){
		if( m_HeartAnimationLeft != null) {
			m_HeartAnimationLeft.gameObject.SetActive(true);
			m_HeartAnimationLeft.Play();
		}
	}

	public void PlayAnimRight(){
		if( m_HeartAnimationRight != null) {
			m_HeartAnimationRight.gameObject.SetActive(true);
			m_HeartAnimationRight.Play();
		}
	}
}
