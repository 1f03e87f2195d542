/*
 * Switches the beach props between opening and ending layouts by turning assigned GameObjects on
 * and off, skipping any that are unassigned. OpeningInit hides both box objects and m_Hige and
 * shows one of the two turtles. EndingInit shows the box closed or open and hides m_Hige and both
 * turtles. SetHigeAct toggles m_Hige on its own.
 */
using UnityEngine;

/// <summary>
/// 竜宮ビーチ.
/// </summary>
public class RyuguBeach : MonoBehaviour
{
	[SerializeField]
	GameObject m_BoxClose;

	[SerializeField]
	GameObject m_BoxOpen;

	[SerializeField]
	GameObject m_Turtle;

	[SerializeField]
	GameObject m_TurtleFront;

	[SerializeField]
	GameObject m_Hige;

	public void OpeningInit(bool trutle = true)
	{
		if (m_BoxClose != null) {
			m_BoxClose.SetActive (false);
		}

		if (m_BoxOpen != null) {
			m_BoxOpen.SetActive (false);
		}

		if (m_Hige != null) {
			m_Hige.SetActive (false);
		}

		// true shows m_Turtle and hides m_TurtleFront, and false does the reverse, so exactly one
		// assigned turtle ends up visible.
		if (trutle == true) {
			if (m_Turtle != null) {
				m_Turtle.SetActive (true);
			}

			if (m_TurtleFront != null) {
				m_TurtleFront.SetActive (false);
			}
		} else {
			if (m_Turtle != null) {
				m_Turtle.SetActive (false);
			}

			if (m_TurtleFront != null) {
				m_TurtleFront.SetActive (true);
			}
		}
	}

	public void EndingInit(bool open)
	{
		if (open == false)
		{
			if (m_BoxClose != null) {
				m_BoxClose.SetActive (true);
			}

			if (m_BoxOpen != null) {
				m_BoxOpen.SetActive (false);
			}

			if (m_Hige != null) {
				m_Hige.SetActive (false);
			}
		}
		else
		{
			if (m_BoxClose != null) {
				m_BoxClose.SetActive (false);
			}

			if (m_BoxOpen != null) {
				m_BoxOpen.SetActive (true);
			}

			if (m_Hige != null) {
				m_Hige.SetActive (false);
			}
		}

		// Both turtles are hidden whichever box state was chosen.
		if (m_Turtle != null) {
			m_Turtle.SetActive (false);
		}

		if (m_TurtleFront != null) {
			m_TurtleFront.SetActive (false);
		}
	}

	public void SetHigeAct(bool act)
	{
		if (m_Hige != null) {
			m_Hige.SetActive (act);
		}
	}
}
