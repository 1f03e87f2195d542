/*
 * Fills a badge from InitData. The background and icon sprites are shown only when their names are
 * non-empty, and the background is tinted with bgColor. The main text and its colour are always
 * set. The label block is shown only when labelText is non-empty. Awake caches the transform for
 * CacheTrans.
 */
using UnityEngine;

public class CommonBadge : MonoBehaviour
{
	public class InitData
	{
		public string bgName;

		public string iconName;

		public string text;

		public Color bgColor;

		public Color textColor;

		public string labelText;

		public Color labelTextColor;
	}

	[SerializeField]
	private exSprite m_bgSprite;

	[SerializeField]
	private exSprite m_iconSprite;

	[SerializeField]
	private TextMeshHelper m_text;

	[SerializeField]
	private GameObject m_labelRoot;

	[SerializeField]
	private exSpriteBorder m_labelBG;

	[SerializeField]
	private TextMeshHelper m_labelText;

	private Transform m_cacheTrans;

	public Transform CacheTrans => m_cacheTrans;

	private void Awake()
	{
		m_cacheTrans = base.transform;
	}

	public void Initialize(InitData _data)
	{
		if (!string.IsNullOrEmpty(_data.bgName))
		{
			m_bgSprite.gameObject.SetActive(true);
			// The sprite is looked up by name within the atlas the sprite already uses.
			m_bgSprite.SetSprite(m_bgSprite.atlas, m_bgSprite.atlas.GetIndexByName(_data.bgName));
			m_bgSprite.color = _data.bgColor;
		}
		else
		{
			m_bgSprite.gameObject.SetActive(false);
		}
		if (string.IsNullOrEmpty(_data.iconName))
		{
			m_iconSprite.gameObject.SetActive(false);
		}
		else
		{
			m_iconSprite.gameObject.SetActive(true);
			m_iconSprite.SetSprite(m_iconSprite.atlas, m_iconSprite.atlas.GetIndexByName(_data.iconName));
		}
		m_text.text = _data.text;
		m_text.Color = _data.textColor;
		// Returning early leaves the hidden label's text and colour as they were.
		if (string.IsNullOrEmpty(_data.labelText))
		{
			m_labelRoot.SetActive(false);
			return;
		}
		m_labelRoot.SetActive(true);
		m_labelText.text = _data.labelText;
		m_labelText.Color = _data.labelTextColor;
	}
}
