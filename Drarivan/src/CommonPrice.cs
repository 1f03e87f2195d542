/*
 * Shows a price tag: an item icon with a comma-formatted amount, or sold-out text over a gray
 * background. For amounts of four or more digits, the icon and text are shifted left.
 */
using UnityEngine;

public class CommonPrice : MonoBehaviour
{
	public enum IconType
	{
		COIN = 0,
		CAT_COIN = 1,
		RUBY = 2,
		BOX = 3,
		MAX = 4
	}

	[SerializeField]
	private exSpriteBorder m_priceBG;

	[SerializeField]
	private exSprite m_priceIcon;

	[SerializeField]
	private TextMeshHelper m_priceText;

	[SerializeField]
	private TextMeshHelper m_soldOutText;

	[SerializeField]
	private ItemIconSprite m_priceItemIcon;

	private string[] m_iconNames = new string[4] { "Coin", "NyanCoin", "Ruby", "shop_icon_5_2" };

	public void SetPrice(ItemList _icon, int _price, string _soldout, bool isSoldout)
	{
		// The sold-out path leaves the price text and the layout as they were.
		if (isSoldout)
		{
			SetSoldout(isSoldout);
		}
		else
		{
			m_priceItemIcon.gameObject.SetActive(value: true);
			m_priceIcon.gameObject.SetActive(value: false);
			m_priceItemIcon.SetSprite(_icon);
			m_priceText.text = Util.Number2StringComma(_price);
			// The length counts commas. 12,345 is 6 characters, giving width 220; 9,999 is 5,
			// giving 200.
			m_priceBG.width = ((m_priceText.text.Length > 5) ? 220f : 200f);
			SetSoldout(isSoldout);
			SetPriceLayout(_price);
		}
	}

	public void SetSoldout(bool isSoldout)
	{
		if (isSoldout)
		{
			m_priceItemIcon.gameObject.SetActive(value: false);
			m_priceIcon.gameObject.SetActive(value: false);
		}
		m_priceText.gameObject.SetActive(!isSoldout);
		m_soldOutText.gameObject.SetActive(isSoldout);
		m_priceBG.color = ((!isSoldout) ? Color.white : Color.gray);
	}

	private void SetPriceLayout(int price)
	{
		// Counts digits without commas; a negative price also counts its sign.
		int length = price.ToString().Length;
		if (length >= 4)
		{
			// For 12345 (5 digits) the offset is −32, which puts the icons at x −73 and the text
			// at x −52. Prices under four digits leave the positions unchanged.
			float offsetX = (float)(length - 3) * -16f;
			m_priceItemIcon.transform.localPosition = new Vector3(-41f + offsetX, 0f, -1f);
			m_priceIcon.transform.localPosition = new Vector3(-41f + offsetX, 0f, -1f);
			m_priceText.transform.localPosition = new Vector3(-20f + offsetX, 15f, -2f);
		}
	}
}
