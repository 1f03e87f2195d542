// Stand-in for the ex2D plug-in's bordered sprite: a quad drawn with a border definition on an atlas.
using UnityEngine;

public class exSpriteBorder : exSpriteBase
{
	[SerializeField] exGUIBorder m_GuiBorder;
	[SerializeField] exAtlas m_Atlas;

	public exAtlas atlas { get { return m_Atlas; } }
	public exGUIBorder guiBorder { get { return m_GuiBorder; } }

	public void SetBorder(exGUIBorder border, exAtlas atlas)
	{
		m_GuiBorder = border;
		m_Atlas = atlas;
		m_Dirty = true;
	}
}
