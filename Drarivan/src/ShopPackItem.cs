/*
 * Fills a shop pack tile with an item's icon, its count and at most one option badge. The icon
 * sprite, scale and offset come from helpers keyed by the item, and the badge is chosen from the
 * OptionIconType flags of the item's parameter.
 */
using UnityEngine;

/// <summary>
/// Shop item icon.
/// </summary>
public class ShopPackItem : MonoBehaviour
{
	//アイテムアイコン変更対応用の定義
	[SerializeField] private exSprite	m_itemIcon;
	[SerializeField] private exSprite[]	m_iconOptions;
	[SerializeField] private TextMeshHelper	m_itemCount;
	[SerializeField] private GameObject m_optionCat           = null;
	[SerializeField] private GameObject m_optionSound         = null;
	[SerializeField] private GameObject m_optionTile          = null;
	[SerializeField] private GameObject m_optionCatSound      = null;
	[SerializeField] private GameObject m_optionCatTile       = null;
	[SerializeField] private GameObject m_optionMoveTile      = null;

	/*
	 * Method.
	 */
	public void SetItem (ItemList _item, int count)
	{
		m_itemIcon.GetComponent<ItemIconSprite> ().SetSprite (_item);
		m_itemIcon.useTextureOffset = true;
		m_itemIcon.scale = ShopIconHelper.GetItemIconScale (_item, m_itemIcon);
		m_itemIcon.offset = ShopIconHelper.GetItemIconOffset (_item);
		ShopIconHelper.ItemIconOptionCheck (m_iconOptions, m_itemIcon, _item, this);
		SetOptionIcon (_item);
		m_itemCount.SetText (count.ToString ());
	}

	private void SetOptionIcon(ItemList item)
	{
		// All six badges are turned off first, so a badge left on by a previous item never stays
		// visible.
		m_optionCat.SetActive(false);
		m_optionSound.SetActive(false);
		m_optionTile.SetActive(false);
		m_optionCatSound.SetActive(false);
		m_optionCatTile.SetActive(false);
		m_optionMoveTile.SetActive(false);

		var itemParam = GameController.GetItemParam(item);

		// With CAT set, a combined badge is chosen in the order SOUND, then TILE, then MOVE; for
		// example CAT|TILE|MOVE shows only m_optionCatTile. CAT with MOVE shows m_optionMoveTile,
		// the same badge as MOVE alone.
		if((itemParam.OptionIconType & ShopOptionIconType.CAT) != 0){
			if((itemParam.OptionIconType & ShopOptionIconType.SOUND) != 0){
				m_optionCatSound.SetActive(true);
			}else if((itemParam.OptionIconType & ShopOptionIconType.TILE) != 0){
				m_optionCatTile.SetActive(true);
			}else if((itemParam.OptionIconType & ShopOptionIconType.MOVE) != 0){
				m_optionMoveTile.SetActive(true);
			}else{
				m_optionCat.SetActive(true);
			}

		}else if((itemParam.OptionIconType & ShopOptionIconType.SOUND) != 0){
			m_optionSound.SetActive(true);
		}else if((itemParam.OptionIconType & ShopOptionIconType.TILE) != 0){
			m_optionTile.SetActive(true);
		}else if((itemParam.OptionIconType & ShopOptionIconType.MOVE) != 0){
			m_optionMoveTile.SetActive(true);
		}
	}
}
