/*
 * Drives a torso display that shows at most one of a measuring, half-finished or result object at
 * a time; each step starts from Clear, so earlier objects are hidden.
 */
using UnityEngine;

public class ApparelTorso : MonoBehaviour {
	[SerializeField]private GameObject m_SccessA;
	[SerializeField]private GameObject m_SccessB;
	[SerializeField]private GameObject m_SccessC;
	[SerializeField]private GameObject m_FailedD;

	[SerializeField]private GameObject m_Measure;
	[SerializeField]private GameObject m_HalfWay;

	[SerializeField]private ParticleEmitter m_SuccessParticle;
	
	public void Clear()
	{
		if( m_SccessA != null ) m_SccessA.SetActive( false );
		if( m_SccessB != null ) m_SccessB.SetActive( false );
		if( m_SccessC != null ) m_SccessC.SetActive( false );
		if( m_FailedD != null ) m_FailedD.SetActive( false );

		if( m_Measure != null ) m_Measure.SetActive( false );
		if( m_HalfWay != null ) m_HalfWay.SetActive( false );

		if( m_SuccessParticle != null ) m_SuccessParticle.emit = false;
	}

	public void Measure()
	{
		Clear();
		if( m_Measure != null ) m_Measure.SetActive( true );
	}

	public void HalfWay()
	{
		Clear();
		if( m_HalfWay != null ) m_HalfWay.SetActive( true );
	}

	/// <summary>
	/// Random.Range with int bounds excludes 4, so rnd is 0..3. Values 0, 1 and 2 show one of the
	/// three success objects, start the success particle and return true; 3 shows the failure
	/// object and returns false.
	/// </summary>
	public bool Result()
	{
		// 適当な数値
		Clear();

		int rnd = UnityEngine.Random.Range( 0 , 4 );
		if(rnd == 0){
			if( m_SccessA != null ) m_SccessA.SetActive( true );
		}else
		if(rnd == 1){
			if( m_SccessB != null ) m_SccessB.SetActive( true );
		}else
		if(rnd == 2){
			if( m_SccessC != null ) m_SccessC.SetActive( true );
		}else
		{
			if( m_FailedD != null ){
				m_FailedD.SetActive( true );
				return false;
			}
		}
		if( m_SuccessParticle != null ) m_SuccessParticle.emit = true;
		return true;
	}
}
