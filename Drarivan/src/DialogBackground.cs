/*
 * Scrolls a background texture vertically from movement input. Start caches the starting offset,
 * the sprite's size and scale, and the texture scale. AddTextureOffset uses those cached values to
 * turn a movement into an offset, which SetTextureOffset wraps and applies.
 */
using UnityEngine;

public class DialogBackground : MonoBehaviour {
	[SerializeField]
	private Renderer m_BackgroundRenderer;
	
	private Vector2 m_offset;
	private Rect m_objectSize;
	private Vector2 m_spriteScale;
	private Vector2 m_materialScale;
	
	// Use this for initialization
	void Start () {
		if(m_BackgroundRenderer != null)
		{
			m_offset = m_BackgroundRenderer.material.GetTextureOffset("_MainTex");
			exSpriteBase sprite = m_BackgroundRenderer.gameObject.GetComponent<exSpriteBase>();
			m_objectSize = sprite.boundingRect;
			m_spriteScale = sprite.scale;
			m_materialScale = m_BackgroundRenderer.material.mainTextureScale;
		}
	}
	
	public void AddTextureOffset(Vector2 moveDirection)
	{
		// Only y is used. For example, y=50 with height 100 and both scales at 1 gives 50/100/10 =
		// 0.05.
		Vector2 delta = new Vector2(0.0f, moveDirection.y / m_objectSize.height * m_spriteScale.y * m_materialScale.y / 10.0f);
		m_offset += delta;
		SetTextureOffset(m_offset);
	}
	
	private void SetTextureOffset(Vector2 offset)
	{
		if(m_BackgroundRenderer.material != null)
		{
			m_offset = Normarize(offset);
			m_BackgroundRenderer.material.SetTextureOffset("_MainTex", m_offset);
		}
	}
	
	private Vector2 Normarize(Vector2 v)
	{
		// Each component is shifted by a single unit, so it lands in [0,1) only if it started
		// within one unit of that range.
		if(v.x >= 1.0f) v.x -= 1.0f;
		else if(v.x < 0.0f) v.x += 1.0f;
		if(v.y >= 1.0f) v.y -= 1.0f;
		else if(v.y < 0.0f) v.y += 1.0f;
		return v;
	}
}
