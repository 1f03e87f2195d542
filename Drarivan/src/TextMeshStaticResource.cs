/*
 * Lazily creates one shared instance that loads the TextStrikeThrough exSprite from Resources on
 * first use and caches it. If the load returns null, each later access tries to load it again.
 */
using UnityEngine;

public class TextMeshStaticResource {
	private static TextMeshStaticResource m_Instance;

	public exSprite StrikeThroughPrefab {
		get{
			if (m_StrikeThroughPrefab == null)
				m_StrikeThroughPrefab = Resources.Load<exSprite> ("TextStrikeThrough");

			return m_StrikeThroughPrefab;
		}
	}

	#region Singleton
	private TextMeshStaticResource ()
	{
	}

	public static TextMeshStaticResource GetInstance ()
	{
		if (m_Instance == null) {
			m_Instance = new TextMeshStaticResource ();
		}

		return m_Instance;
	}
	#endregion Singleton

	private exSprite m_StrikeThroughPrefab;
}
