/*
 * Shows the detail of one treasure entry: its number padded to three digits, its icon, its rarity
 * stars, its held count, and either its real name and description or a locked placeholder,
 * depending on whether the player holds at least one. Update moves two cloud decorations every
 * frame along small looping paths, using per-axis phase counters.
 */
using UnityEngine;
using System;

/// <summary>
/// トラベラー 図鑑アイテム詳細
/// </summary>
public class TravelerDictionaryDetail : MonoBehaviour
{
	#region SerializeField
	[SerializeField]
	private ItemIconSprite m_icon;

	[SerializeField]
	private exSpriteBorder m_bg;

	[SerializeField]
	private TextMeshHelper m_noText;

	[SerializeField]
	private TextMeshHelper m_detailText;

	[SerializeField]
	private TextMeshHelper m_itemNameText;

	[SerializeField]
	private TextMeshHelper m_itemCountText;

	[SerializeField]
	private GameObject[] m_rareIconList;

	[SerializeField]
	private Transform m_cloudLeft;

	[SerializeField]	
	private Transform m_cloudRight;

	#endregion

	#region Fields
	/// <summary>
	/// Phase angles in radians for each cloud axis; Update keeps each one within [0, 2π).
	/// </summary>
	private float m_timeXLeft;
	private float m_timeYLeft;
	private float m_timeXRight;
	private float m_timeYRight;
	#endregion

	#region Constant
	private readonly Color UNLOCK_COLOR = new Color(1f, 1f, 1f);
	private readonly Color LOCKED_COLOR = new Color(34f / 255f, 34f / 255f, 34f / 255f);

	#endregion

	#region PublicMethods
	public void Initialize(TravelerTreasureParam.Param _data)
	{
		int itemCount = PlayerController.GetItemCount(_data.id);

		// Pads the number to three digits, for example 7 becomes "007".
		this.m_noText.SetText(string.Format("{0:000}", _data.no));
		m_icon.SetSprite(_data.id);
		// Stars with an index below rare are shown, and every star uses one sprite picked by
		// rarity; for example rare 2 shows the first two stars, both using rare_star_2, while rare
		// 3 or higher uses rare_star_3.
		for (int i = 0; i < this.m_rareIconList.Length; i++)
		{
			exSprite star = m_rareIconList[i].GetComponent<exSprite>();
			this.m_rareIconList[i].SetActive(i < _data.rare);

			if (_data.rare <= 1)
			{
				star.SetSprite(star.atlas, star.atlas.GetGUIDByName("rare_star_1"), false);
			}
			else if (_data.rare <= 2)
			{
				star.SetSprite(star.atlas, star.atlas.GetGUIDByName("rare_star_2"), false);
			}
			else
			{
				star.SetSprite(star.atlas, star.atlas.GetGUIDByName("rare_star_3"), false);
			}
		}

		m_itemCountText.SetText(string.Format(GameString.GetString("SHOP_HOLD_TEXT"), itemCount));
		// With none held, the icon is darkened, the name and description become placeholders, the
		// background is shown and the clouds are hidden.
		if(0 < itemCount)
		{
			m_icon.SetColor(UNLOCK_COLOR);
			m_detailText.SetText(GameString.GetString(_data.textKey));
			m_itemNameText.SetText(GameString.GetString(ItemNameCache.ToStringCache(_data.id)));
			m_bg.gameObject.SetActive(false);
			m_cloudLeft.gameObject.SetActive(true);
			m_cloudRight.gameObject.SetActive(true);
		}
		else
		{
			m_icon.SetColor(LOCKED_COLOR);
			m_detailText.SetText(GameString.GetString("TREASURE_DETAIL_LOCKED"));
			m_itemNameText.SetText(GameString.GetString("QuestionMark_5"));
			m_bg.gameObject.SetActive(true);
			m_cloudLeft.gameObject.SetActive(false);
			m_cloudRight.gameObject.SetActive(false);
		}
	}
	#endregion

	private void Update()
	{
		// X phases advance at 0.5 rad/s and Y phases at 1.5 rad/s, so each cloud bobs vertically
		// three times as fast as it sways horizontally.
		m_timeXLeft += Time.deltaTime * 0.5f;
		m_timeYLeft += Time.deltaTime * 1.5f;
		m_timeXRight += Time.deltaTime * 0.5f;
		m_timeYRight += Time.deltaTime * 1.5f;

		// Subtracting 2π keeps the phases small so float precision holds over long sessions
		// without changing the sine or cosine result.
		if(m_timeXLeft >= Mathf.PI * 2f)
		{
			m_timeXLeft -= Mathf.PI * 2f;
		}

		if(m_timeYLeft >= Mathf.PI * 2f)
		{
			m_timeYLeft -= Mathf.PI * 2f;
		}

		if(m_timeXRight >= Mathf.PI * 2f)
		{
			m_timeXRight -= Mathf.PI * 2f;
		}

		if(m_timeYRight >= Mathf.PI * 2f)
		{
			m_timeYRight -= Mathf.PI * 2f;
		}

		// Each cloud swings ±10 in x and ±5 in y around a fixed centre, (-79.5, 76.5) for the left
		// cloud and (53.1, -82.2) for the right, with z at -0.01.
		m_cloudLeft.localPosition = new Vector3((float)Math.Sin(m_timeXLeft) * 10f - 79.5f, (float)Math.Cos(m_timeYLeft) * 5f + 76.5f, -0.01f);
		m_cloudRight.localPosition = new Vector3((float)Math.Sin(m_timeXRight) * 10f + 53.1f, (float)Math.Cos(m_timeYRight) * 5f - 82.2f, -0.01f);
	}
}
