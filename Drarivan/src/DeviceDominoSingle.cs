/*
 * Shows one frame of a single domino at a time, where each child object is a frame, and moves the
 * domino between two z depths. Init collects the children once, tints each child's "Shadow/Base"
 * sprite with color, and resets to frame 0. Showing a frame at index 3 or above moves the domino
 * to the end z; lower frames use the start z.
 */
using UnityEngine;


public class DeviceDominoSingle : MonoBehaviour
{
	public enum KIND
	{
		RED,
		YELLOW,
		GREEN,
		BLUE,
		NUM
	}

	public KIND kind;
	public Color color;

	GameObject[]	m_Objects;

	exSprite[]	m_RedSprite;
	exSprite[]	m_GreenSprite;
	exSprite[]	m_YellowSprite;
	exSprite[]	m_BlueSprite;

	float		m_StartZ;
	float		m_EndZ;

	public void Init(float startZ, float endZ)
	{
		//----------
		m_StartZ = startZ;
		m_EndZ = endZ;

		// ----------
		if (m_Objects == null)
		{
			m_Objects = new GameObject[transform.childCount];

			for (int i = 0; i < m_Objects.Length; i++)
			{
				m_Objects[i] = transform.GetChild(i).gameObject;

				if (m_Objects[i] != null)
				{
					// ----------
					Transform baseObj = m_Objects[i].transform.FindChild("Shadow/Base");

					if (baseObj != null)
					{
						if(kind == KIND.RED)
						{
							m_RedSprite = new exSprite[1];
							m_RedSprite[0] = baseObj.GetComponent<exSprite>();

							// ----------
							m_RedSprite[0].color = color;
						}

						if (kind == KIND.YELLOW)
						{
							m_YellowSprite = new exSprite[1];
							m_YellowSprite[0] = baseObj.GetComponent<exSprite>();

							// ----------
							m_YellowSprite[0].color = color;
						}

						if (kind == KIND.GREEN)
						{
							m_GreenSprite = new exSprite[1];
							m_GreenSprite[0] = baseObj.GetComponent<exSprite>();

							// ----------
							m_GreenSprite[0].color = color;
						}

						if (kind == KIND.BLUE)
						{
							m_BlueSprite = new exSprite[1];
							m_BlueSprite[0] = baseObj.GetComponent<exSprite>();

							// ----------
							m_BlueSprite[0].color = color;
						}
					}
				}
			}
			
		}

		//----------
		Clear();
	}

	public void Clear()
	{
		SetFrameAnim(0);
		SetVectorZ(m_StartZ);
	}

	/// <summary>
	/// The matching child is shown and all others are hidden; an index outside the child range
	/// hides every child. activeInHierarchy checks skip redundant SetActive calls.
	/// </summary>
	public void SetFrameAnim(int index)
	{
		for(int i = 0; i < m_Objects.Length; i++)
		{
			if (i == index)
			{
				if(!m_Objects[i].activeInHierarchy)
					m_Objects[i].SetActive(true);
			}
			else
			{
				if (m_Objects[i].activeInHierarchy)
					m_Objects[i].SetActive(false);
			}
		}

		//----------
		if (index >= 3)
			SetVectorZ(m_EndZ);
		else
			SetVectorZ(m_StartZ);
	}

	public void SetVectorZ(float val)
	{
		Vector3 pos = transform.localPosition;
		pos.z = val;
		transform.localPosition = pos;
	}
}
