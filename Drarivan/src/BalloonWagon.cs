/*
 * Seven balloons that sway independently around z. At Start each balloon gets a random swing
 * length in [m_MinSwing, m_MaxSwing) and a random direction. Each frame Update stores a time step
 * divided by m_SwingSpeed, and DefaultAction rotates each balloon by that step. A balloon reverses
 * once its summed time passes its swing length, and it draws a new length after every second
 * reversal.
 */
using UnityEngine;

//! バルーンワゴン
public class BalloonWagon : DecopartsManager
{
	public Animation[] ObjectAnimations = new Animation[7];
	
	[SerializeField]
	private float m_MaxSwing = 20;
	[SerializeField]
	private float m_MinSwing = 10;
	[SerializeField]
	private float m_SwingSpeed = 1;
	private float[] m_SwingList = new float[7];
	private float[] m_DeltaTimeList = new float[7];
	private float[] m_SumDeltaTimeList = new float[7];
	private bool[] m_RFlag = new bool[7];
	private int[] m_TurnCount = new int[7];

	public override void TapAction()
	{
		for(int i = 0;i < ObjectAnimations.Length;i++)
		{
			ObjectAnimations[i].Play("BalloonWagonAnimationTap");
		}
	}

	void Start()
	{
		for(int i = 0;i < m_SwingList.Length;i++)
		{
			m_SwingList[i] = UnityEngine.Random.Range(m_MinSwing,m_MaxSwing);
			// The integer Range gives 0 to 99, so 49 of 100 values start a balloon turning the
			// positive way.
			m_RFlag[i] = UnityEngine.Random.Range (0,100) > 50.0f;
		}
	}

	void Update()
	{
		for(int i = 0 ; i < m_DeltaTimeList.Length ; i++)
		{
			m_DeltaTimeList[i] = Time.deltaTime / m_SwingSpeed;
			m_SumDeltaTimeList[i] += Time.deltaTime / m_SwingSpeed;
		}
		DefaultAction();
	}

	public void DefaultAction()
	{
		for(int i = 0; i < ObjectAnimations.Length; i++)
		{
			float zRange = ObjectAnimations[i].transform.localEulerAngles.z;
			float speed = m_RFlag[i] ? m_DeltaTimeList[i] : -m_DeltaTimeList[i];
			ObjectAnimations[i].transform.localEulerAngles = new Vector3(0 , 0 ,  zRange + speed);

			if(m_SumDeltaTimeList[i] > m_SwingList[i])
			{
				m_SumDeltaTimeList[i] = 0;
				m_RFlag[i] = !m_RFlag[i];
				// Two reversals make one full out-and-back, so a new length is drawn only when
				// that cycle is complete.
				m_TurnCount[i] ++;
				if(m_TurnCount[i] == 2)
				{
					m_TurnCount[i] = 0;
					m_SwingList[i] = UnityEngine.Random.Range(m_MinSwing, m_MaxSwing);
				}
			}
		}
	}
}
