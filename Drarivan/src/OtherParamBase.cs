using UnityEngine;

/// <summary>
/// A character's extra parameter (for example a traveller's model), updated with the character
/// every frame.
/// </summary>
public abstract class OtherParamBase
{
	protected Character m_chara;
	protected object m_param;

	public virtual void Initialize(Character chara, object param)
	{
		m_chara = chara;
		m_param = param;
	}

	public object GetParam()
	{
		return m_param;
	}

	public abstract void UpdateParam();
}
