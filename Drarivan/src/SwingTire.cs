/*
 * Runs a swing-tire decoration part that assigns characters to entry points and gives each one a
 * copy of a configured routine. IsUsable picks the first free entry point near the character and
 * marks its bit in used. It then deep-copies the matching m_Param entry and converts its points
 * through RevisionTurn or TransformPoint before wrapping it with CreateParam; Finish clears the
 * bit. When simultaneousUse is off, one rider makes the whole part busy; otherwise each entry
 * point is tracked separately. SetTireRotate and EmmitDustParticle are visual hooks for the swing
 * itself.
 */
using UnityEngine;

public class SwingTire : DecopartsManager {
  public enum ActionType {
    Sit,
    Dive,
  }

  [System.Serializable]
  public class Route : System.ICloneable {
    public Vector3    p;
    public bool       turn;
    public bool       front;
    public bool       end;

    #region ICloneable メンバ
    public object Clone() {
      // A shallow copy is enough because Route holds only value-type fields.
      return MemberwiseClone();
    }
    #endregion
  }

  [System.Serializable]
  public class RoutineParam : System.ICloneable {
    public Vector3        entryPoint;
    public Route[]        landingPoints;
    public Vector3        actionPoint;
    public Vector3        sleepPoint;
    public Vector3        tireFromPoint;
    public Vector3        tireThresholdPoint;
    public Vector3        tireToPoint;
    public ActionType     actionType;
    public float          actionTime;
    public float          situpTime;
    public float          actionStartTiming;
    public float					action2StartTiming;
    public float					diveJumpHeight;
    public Vector3				diveLandingOffset;
    public int            useFlag;
    public float          minSitTime;
    public float          maxSitTime;

    /// <summary>
    /// Clones each Route so the copy can be rewritten without touching the serialized array; routes
    /// must be non-null, since its Length is read.
    /// </summary>
    static Route[] RoutesClone(Route[] routes) {
      Route[] routesClone = new Route[routes.Length];
      for (int i = 0; i < routesClone.Length; i++) {
        routesClone[i] = (Route)routes[i].Clone();
      }
      return routesClone;
    }

    #region ICloneable メンバ
    public object Clone() {
      RoutineParam param = (RoutineParam)MemberwiseClone();
      // IsUsable rewrites landingPoints in place through _NormalizeRoutes, so without this deep
      // copy the shared m_Param routes would be transformed again on every use.
      param.landingPoints = RoutesClone(landingPoints);
      return param;
    }
    #endregion
  }

  [SerializeField]
  bool              simultaneousUse;

	public Vector3[]				  entryPoints;
	public Vector3[]				  sitPoints;

	public Vector3[]				  divePoints;

	public Vector3[]				  sleepPoints;

	float[]					  sitTimes;
  float[]                sitStartTimings;
  float            diveParsent;
	float[]					  diveTimes;
	float[]					  diveStartTimings;
	float[]					  diveJumpHeight;
	float[]					  diveAnimeSwitchTimings;
	float[]					  diveSitupTimes;
	Vector3[]				  diveLandingOffset;

  public RoutineParam[] m_Param;

	int							  used;

	[SerializeField]
	ParticleSystem    dustParticle;

	[SerializeField]
	public float					swingAccele           = 10f;
	[SerializeField]
	public float					swingCofficient       = 1.2f;
	[SerializeField]
	public float					swingOffset           = 1.2f;
	[SerializeField]
	public float					firstSwingSpeed       = 10f;
	[SerializeField] 				
	public float					maxSwingAngle         = 60f;
	[SerializeField]	
	public float					maxSwingSpeed         = 30f;
  [SerializeField]
  public float          minSwingTime          = 10.0f;
  [SerializeField]
  public float          maxSwingTime          = 20.0f;

	[SerializeField]
	public GameObject     tire;

  [SerializeField]
  CharacterState        changeState = CharacterState.Decoparts_SwingTire;

  public void EmmitDustParticle() {
		if(dustParticle != null){
			dustParticle.Play();
		}
  }

	public void SetTireRotate(float angle){
    tire.transform.localEulerAngles = new Vector3(0, 0, angle);
	}

	public override Vector3[] GetEntryPoints() {
    return RevisionTurn(entryPoints);
	}

	public override bool IsBusy() {
		return (used != 0);
	}

	public override bool IsAllBusy() {
	  // With three entry points and simultaneousUse, the part is all busy only when used equals
	  // 0b111; without simultaneousUse, any nonzero used counts as full.
	  return (!simultaneousUse && used != 0)
        || (simultaneousUse && used == (1 << entryPoints.Length) -1);
	}

	public override bool IsPlayingAnimation() {
    return (simultaneousUse ? IsAllBusy() : IsBusy());
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex) {
    if (simultaneousUse) {
      return ((1 << entryPointIndex & used) != 0);
    } else {
      return (used != 0);
    }
	}

	protected override void Awake() {
		base.Awake();
		used = 0;
	}

	public void Finish(int useFlag) {
		used &= ~useFlag;
	}

	protected override Param IsUsable(Character chara) {
    // In single-use mode, any occupied entry point blocks the whole part.
    if (!simultaneousUse && used != 0) {
      return null;
    }

		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		for(int i = 0;i < entryPoints.Length;i++){
			Vector3 entryPos = RevisionTurn(entryPoints[i]);

			int flag = 1 << i;

			if((flag & used) != 0) {
				continue;
			}

			if ((entryPos - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) { continue; }
      // The bit is set before the routine is built, reserving the entry point for this character
      // until Finish is called with routine.useFlag.
      used |= flag;
			// m_Param must have an entry for each entry point index; cloning keeps the serialized
			// values untouched by the conversions below.
			RoutineParam routine = (RoutineParam)m_Param[i].Clone();
      routine.entryPoint          = RevisionTurn(routine.entryPoint);
      routine.actionPoint         = RevisionTurn(routine.actionPoint);
      _NormalizeRoutes (routine.landingPoints);

      routine.tireFromPoint       = TransformPoint(routine.tireFromPoint);
      routine.tireThresholdPoint  = TransformPoint(routine.tireThresholdPoint);
      routine.tireToPoint         = TransformPoint(routine.tireToPoint);
      routine.useFlag             = flag;
      // Sit time bounds come from this part's swing time range rather than from the stored
      // routine.
      routine.minSitTime          = this.minSwingTime;
      routine.maxSitTime          = this.maxSwingTime;

      return CreateParam(changeState, routine);
		}

		return null;
	}

  void _NormalizeRoutes(Route[] routes) {
    for (int i = 0; i < routes.Length; i++) {
      routes[i].p = TransformPoint(routes[i].p);
    }

  }
}
