/*
 * Flies a star sprite from its starting position toward a goal set by SetGoalPosition. It then
 * plays a sound, nudges a target's animation and destroys itself. Progress combines scaled frame
 * time with a per-frame boost that grows once the flight is underway. SetGoalPosition must be
 * called before flight begins, or the goal stays at the origin.
 */
using UnityEngine;

public class EventExpFishingAnimation : MonoBehaviour {
	
	[SerializeField]
	private float m_Speed = 0.2f;
	private float m_AddTime = 0.001f;
	private float m_DeltaTime = 0;
	private float m_AddTimeLimit;
	
	private Vector3 m_UIStarFirstPos;
	private Vector3 m_UIStarGoalPos;
	public ParticleEmitter m_Spark1;
	
	private bool m_DisableFlag = false;


	private Transform m_Target;
	

	void Start () {
		m_UIStarFirstPos = transform.position;
		Debug.Log("StartPos"+m_UIStarFirstPos);
		m_AddTimeLimit = 0.02f;
	}

	void Update () {
		StarAnimation();
	}
	
	public void StarAnimation(){
	
		
		// Past 0.1 progress, the boost grows 30% per frame and is capped at 0.02.
		if(m_DeltaTime > 0.1f){
			m_AddTime = m_AddTime * 1.3f;
		}
		if(m_AddTime > m_AddTimeLimit){
			m_AddTime = m_AddTimeLimit;
		}
		
		
		m_DeltaTime += (Time.deltaTime * m_Speed + m_AddTime);
		Vector3 pos = Vector3.Slerp (m_UIStarFirstPos, m_UIStarGoalPos, m_DeltaTime);
		// Vector3.Slerp clamps its factor, so the star holds at the goal after arriving. Depth is
		// forced to -550.
		transform.position = new Vector3(pos.x,pos.y,-550);
		// Arrival hides the sprite instead of destroying it. The object lingers until progress
		// passes 2. The target's animation starts only if its loop clip is not already playing.
		if (m_DeltaTime > 1f && !m_DisableFlag) {
			m_DisableFlag = true;
			GetComponent<exSprite>().color = Color.clear;
			
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.ExperienceEnter);
			if(m_Target != null && !m_Target.GetComponent<Animation>().IsPlaying("FishingSignboradLoop")){
				m_Target.GetComponent<Animation>().Play("FishingSignborad");
			}

		} else if (m_DeltaTime > 2f) {
			m_DeltaTime = 0;
			DestroyThis();
		}
	}
	
	private void DestroyThis()
	{
		Destroy(gameObject);
	}



	public void SetGoalPosition(Vector3 pos,Transform target){
		m_UIStarGoalPos = pos;
		m_Target = target;
	}


}
