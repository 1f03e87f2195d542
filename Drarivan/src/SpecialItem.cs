/*
 * Fills one item cell: it sets the icon for the given item, tints the background and shows the
 * count as plain decimal text.
 */
using UnityEngine;

/// <summary>
/// ドーナツ限定アイテムの一個一個
/// </summary>
public class SpecialItem : MonoBehaviour
{

  [SerializeField] private exSprite m_bg;
  [SerializeField] private ItemIconSprite m_item;
  [SerializeField] private TextMeshHelper m_itemCount;

    
  public void SetItem(ItemList _item,Color _bgColor,int cnt)
  {
    m_item.SetSprite(_item);
    m_bg.color = _bgColor;
    m_itemCount.SetText(cnt.ToString());
  }
}
