/*
 * Shows or hides the box's renderer every frame from two static switches: Show hides every box,
 * and ShowOnShopButton also hides boxes flagged OnShopButton.
 */
using UnityEngine;

public class TutorialUIBoxObject : MonoBehaviour
{
	[SerializeField]
	private exSpriteBorder m_Border;
	public bool OnShopButton = false;

	public static bool Show = true;
	public static bool ShowOnShopButton = true;

	public void SetBorderColor(Color color)
	{
		m_Border.color = color;
	}
	public void SetBorderScale(Vector2 scale)
	{
		m_Border.width = scale.x;
		m_Border.height = scale.y;
	}
	public void Reset()
	{
		// Called by TutorialUIBox.Active each time the box is reused.
		OnShopButton = false;
	}

	void Update()
	{
		bool show = Show;
		if(OnShopButton)
		{
			show &= ShowOnShopButton;
		}
		GetComponent<Renderer>().enabled = show;
	}
}
