/*
 * Lets characters claim entry slots of a bread part, each slot with its own jump and ride points,
 * and tracks them in the used bitmask and the charas array. IsUsable claims the first free slot
 * near a character and returns a parameter that carries the shared balloon animation and objects.
 * The state then calls Assign, GetPartner, Release and Finish, as with the other paired parts.
 * LidSetDefault puts the balloon, shadow and sprite offset back to their start values.
 */
using UnityEngine;

public class ProdBreadMain : DecopartsManager {

	[SerializeField]
	private Vector3[] m_EntryPoints;
	[SerializeField]
	private Vector3[] m_JumpPoints;
	[SerializeField]
	private Vector3[] m_RidePoints;

	private CharacterState_Decoparts_ProdBreadMain[] charas;

	public float maxWaitTime = 10f;
	public float waitActionInterval = 0.5f;
	public float charaOffset = 2;

	private Vector3 BalloonDefaultLocalPosition = new Vector3(0, 0, 0);
	private Vector2 ShadowDefaultScale = new Vector2(0.03f, 0.03f);

	[SerializeField]
	private Animation m_BalloonAnimation;

	[SerializeField]
	private Transform m_BalloonObjects;

	[SerializeField]
	private exSprite m_Shadow;

	/// <summary>
	/// Serialized so that the state passed to CreateParam can be set per object.
	/// </summary>
	[SerializeField]
	private CharacterState changeState	= CharacterState.Decoparts_ProdBreadMain;

	private int used;

	public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3 jumpPoint;
		public Vector3 ridePoint;
		public Animation balloonAnimation;
		public Transform balloonObjects;
		public float charaOffset;
		public int characterIndex;
	}

	/// <summary>
	/// Ruleで使用する入り口を返す.
	/// </summary>
	/// <returns></returns>
	public override Vector3[] GetEntryPoints() {
		return RevisionTurn( m_EntryPoints ) ;
	}
	public override bool IsBusy() {
		return (used != 0);
	}

	public override bool IsBusyByEntryPoint( int entryPointIndex ) {
		return ( (1<<entryPointIndex & used) != 0);
	}
	public override bool IsPlayingAnimation() {
		return IsAllBusy();
	}

	public void Finish(RoutineParam param) {
		var index	= param.characterIndex;
		
		// Releases the bit for this slot; slot 1 clears the value 2.
		used &= ~(1<<(index&31));
		
		charas[index] = null;
	}

	protected override void Awake() {
		base.Awake();
		
		charas = new CharacterState_Decoparts_ProdBreadMain[m_EntryPoints.Length] ;
		
		used = 0;
	}

	public void Assign(CharacterState_Decoparts_ProdBreadMain chara, RoutineParam param) {
		charas[param.characterIndex] = chara;
	}
	
	public void Release(CharacterState_Decoparts_ProdBreadMain chara, RoutineParam param) {
		Debug.Log("index:" + param.characterIndex);
		var index	= param.characterIndex;
		
		if(charas[index] == chara) {
		
			charas[index] = null;
		}
	}
	
	public CharacterState_Decoparts_ProdBreadMain GetPartner(RoutineParam param) {
	
		// Slot 0 pairs with slot 1, so any other index falls outside the array of a two-entry
		// part.
		return charas[1-param.characterIndex];
	}
	
	/// <summary>
	/// デコパーツの状態（使用できるか）をチェックして、オレの番なら戻り値を返す.
	/// </summary>
	protected override DecopartsManager.Param IsUsable( Character chara ) {
		var charaPos = RevisionTurn(chara.transform.localPosition - transform.localPosition);
		
		for(int i = 0; i < m_EntryPoints.Length; i++) {
			int useFlag = 1 << i ;
			
			if((useFlag & used) != 0) continue;
			
			if( ( m_EntryPoints[i]-charaPos ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) continue;
			
			used |= useFlag;
			
			var prm = new RoutineParam();
			prm.entryPoint			= TransformPoint(m_EntryPoints[i]);
			// m_JumpPoints and m_RidePoints are read with the same index, so they need at least as
			// many elements as m_EntryPoints.
			prm.jumpPoint			= TransformPoint(m_JumpPoints[i]);
			prm.ridePoint			= TransformPoint(m_RidePoints[i]);
			prm.balloonAnimation	= m_BalloonAnimation;
			prm.balloonObjects		= m_BalloonObjects;
			prm.characterIndex		= i;
			prm.charaOffset = charaOffset;
	
			return CreateParam( changeState , prm );
		}
		
		return null ;
	}

	public bool IsAnimating() {
	
		// Unity's equality reports a destroyed component as null, so a destroyed object, or one
		// without an Animation, counts as still animating.
		if(this == null) return true;
	
		var animator	= GetComponent<Animation>();
	
		if(animator == null) return true;
	
		return animator.isPlaying;
	}

	public void LidSetDefault() {
	
		m_BalloonAnimation.Stop();

		m_BalloonObjects.localPosition = BalloonDefaultLocalPosition;

		m_Shadow.scale = ShadowDefaultScale;

		var exSprite	= GetComponent<exSprite>();
		if(exSprite != null) {
			exSprite.offset = new Vector2(0,1);
		}
	}
}
