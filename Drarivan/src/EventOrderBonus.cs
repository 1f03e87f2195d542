/*
 * Fills paired icon and count slots from a bonus list. EventOrderDialog builds that list with the
 * coin entry first.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// イベント注文ボードのボーナス報酬欄: 報酬を枠の数だけ並べ、余った枠は隠す
/// </summary>
public class EventOrderBonus : MonoBehaviour
{
	public class BonusItem
	{
		public ItemList item;
		public int count;
	}

	[SerializeField]
	private ItemIconSprite[] m_itemIcons;
	[SerializeField]
	private TextMeshHelper[] m_itemCountTexts;

	public void SetBonus(List<BonusItem> bonus)
	{
		// The loop is driven by the icon count, so m_itemCountTexts needs at least as many
		// entries. Bonus entries past the last icon are not shown.
		for (int i = 0; i < m_itemIcons.Length; i++)
		{
			bool visible = i < bonus.Count;
			m_itemIcons[i].gameObject.SetActive(visible);
			m_itemCountTexts[i].gameObject.SetActive(visible);
			if (visible)
			{
				m_itemIcons[i].SetSprite(bonus[i].item, null);
				m_itemCountTexts[i].SetText(bonus[i].count.ToString());
			}
		}
	}
}
