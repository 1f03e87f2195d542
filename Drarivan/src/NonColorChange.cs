using UnityEngine;

/// <summary>
/// Keeps this sprite at its own colour when the whole object is tinted (put-away mode, lifting …).
/// Whoever recolours the sprite on purpose sets m_DefaultColor along with it.
/// </summary>
public class NonColorChange : MonoBehaviour
{
	[HideInInspector]
	public Color m_DefaultColor = Color.white;
	private exSprite m_Sprite;

	void Awake()
	{
		m_Sprite = GetComponent<exSprite>();
		if (m_Sprite != null)
		{
			m_DefaultColor = m_Sprite.color;
		}
	}

	void LateUpdate()
	{
		if (m_Sprite != null && m_Sprite.color != m_DefaultColor)
		{
			m_Sprite.color = m_DefaultColor;
		}
	}
}
