using UnityEngine;

public class WaterParkFountainAnimation : MonoBehaviour
{
	private Transform m_trans;

	public Transform CacheTrans
	{
		get
		{
			if (m_trans == null)
			{
				m_trans = this.transform;
			}
			return m_trans;
		}
	}
}
