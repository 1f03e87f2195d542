/*
 * Shows a shop item's optional price strike-through and set label, each by activating a hidden
 * object and placing it at a local position the caller gives.
 */
using UnityEngine;

public class ShopItemSetOption : MonoBehaviour {

	[SerializeField] private GameObject m_priceStrike;
	[SerializeField] private GameObject m_setLabel;
	[SerializeField] private TextMeshHelper m_setLabelText;

	public void SetPriceStrike(Vector3 pos, Vector2 scale, Quaternion qrot)
	{
		m_priceStrike.SetActive(true);
		m_priceStrike.transform.localPosition = pos;
		m_priceStrike.transform.localRotation = qrot;
		m_priceStrike.GetComponent<exSprite>().scale = scale;
	}

	public void SetLabel(Vector3 pos, Vector2 scale, Color labelColor, string text)
	{
		m_setLabel.SetActive(true);
		m_setLabel.transform.localPosition = pos;
		var m_setLabelSpriteBorder = m_setLabel.GetComponent<exSpriteBorder>();
		m_setLabelSpriteBorder.scale = scale;
		m_setLabelSpriteBorder.color = labelColor;
		// A null or empty text keeps whatever text the label already shows.
		if(!string.IsNullOrEmpty(text)) m_setLabelText.SetText(text);
	}
}
