/*
 * Runs a snowman decoration that switches between a standing look and a melted look by
 * cross-fading two child objects. While the snowman stands, Update counts toward a random melt
 * time, melts it, and then may call CatController.GotoFreeCatToDecoparts. Tapping melts it at
 * once. A character can claim it through IsUsable only while it is melted and not busy, and Finish
 * releases it.
 */
using UnityEngine;

public class SnowMan2 : DecopartsManager
{
	public Vector3[] entryPoints;
	public Vector3[] actionPoints;
	public GameObject afterGameObject;
	public GameObject beforeGameObject;
	
	[SerializeField] public int minActionCount = 2;
	[SerializeField] public int maxActionCount = 5;
	
	[SerializeField] public int minTermCount = 2;
	[SerializeField] public int maxTermCount = 5;
	
	public float m_DeltaTime = 0;
	
	[SerializeField] public float minMeltTime = 120;
	[SerializeField] public float maxMeltTime = 600;
	float m_MeltTime;
	
	[SerializeField] public float callWhenMelt = 0.3f;
	
	bool busy;
	
	/// <summary>
	/// Starts true, so the snowman counts as melted and the melt timer stays idle until
	/// SnowManCreate sets this to false.
	/// </summary>
	public bool m_IsMelt = true;
	

	[System.Serializable]
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 actionPoint;
	}

	[System.Serializable]
	public class Route
	{
		public Vector3 sitStartPoint;
		public int sitPointIndex;
	}
	
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( entryPoints );
	}
	
	public override bool IsBusy()
	{
		return busy;
	}
	
	public override bool IsAllBusy()
	{
		return this.IsBusy();
	}
	
	public override bool IsPlayingAnimation()
	{
		if( this.IsBusy() || !m_IsMelt ) return true;
		else return false;
	}
	
	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		return this.IsBusy();
	}

	protected override void Awake()
	{
		base.Awake();
		m_MeltTime = Random.Range(minMeltTime, maxMeltTime);

	}
	
	protected override void Update()
	{
		base.Update();		// Call for Decorpart Update

		if( m_IsMelt == false  )
		{
			m_DeltaTime += Time.deltaTime; 

			// With the defaults the melt comes 120 to 600 seconds after counting starts. The
			// counter restarts at zero and a new limit is drawn after each melt.
			if( m_DeltaTime > m_MeltTime )

			{
				SnowManMelt();	// Melt this snow man at certain amount of time
				m_DeltaTime = 0;
				
				m_MeltTime = Random.Range(minMeltTime, maxMeltTime);
				
				// With callWhenMelt at 0.3, about three melts in ten make the call.
				if( Random.value < callWhenMelt )
				{
					CatController.GotoFreeCatToDecoparts( this.objManager, false, 1 );
				}
			}
		}
	}
	
	public void Finish()
	{
		// This is the only place busy is cleared, so every successful IsUsable needs a matching
		// Finish or the snowman stays claimed.
		busy = false;

	}
	
	protected override Param IsUsable( Character chara )
	{	
		// The character offset is turn-corrected so it can be compared with the stored, unturned
		// entry points.
		Vector3 charaPos = RevisionTurn(chara.transform.localPosition - this.transform.localPosition);
		
		for ( int i=0;i<entryPoints.Length;i++)
		{
			Vector3 entry = entryPoints[i];
			
			float distance = (entry-charaPos).sqrMagnitude; 
			if( distance > ENTRY_DISTANCE_LIMIT_SQR )
			{
				continue;
			}
			// These checks sit inside the loop. When either fails, no entry can match and null is
			// returned.
			if ( busy ) continue;
			if( !m_IsMelt ) continue;

			busy = true;
			RoutineParam route = new RoutineParam();
			route.entryPoint = TransformPoint( entry );
			// actionPoints is read with the same index as entryPoints, so it needs at least as
			// many elements.
			route.actionPoint = TransformPoint( actionPoints[i] );
			
			return CreateParam( CharacterState.Decoparts_SnowMan2, route );
		}
		return null;
	}

	public void SnowManMelt()
	{
		// If either object is unset, nothing plays and m_IsMelt keeps its value.
		if( beforeGameObject != null && afterGameObject != null)
		{
			beforeGameObject.SetActive(true);
			afterGameObject.SetActive(true);
			beforeGameObject.GetComponent< Animation >().Play("SnowMan2FadeOut");
			afterGameObject.GetComponent< Animation >().Play("SnowMan2FadeIn");

			m_IsMelt= true;
		}
	}	

	public void SnowManCreate()
	{
		if( beforeGameObject != null && afterGameObject != null)
		{
			beforeGameObject.SetActive(true);
			afterGameObject.SetActive(true);
			beforeGameObject.GetComponent< Animation >().Play("SnowMan2FadeIn");
			afterGameObject.GetComponent< Animation >().Play("SnowMan2FadeOut");

			m_IsMelt= false;
		}
	}

	public override void TapAction()
	{
		if( m_IsMelt == false )
		{
			SnowManMelt();
		}
	}
}
