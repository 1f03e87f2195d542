/*
 * Accessory page of the traveler dialog. Initialize copies the current head and body names, builds
 * lists of owned accessories from the shop's sales lists, and hands them to the accessory
 * controller. Picks are kept in temp names and previewed on the parent dialog. Button 0 saves and
 * goes back; button 1 saves and, when a shop object is set, closes the dialog and opens that shop.
 */
using UnityEngine;
using System.Collections.Generic;

public class TravelerDialogCustomAcc : TravelerDialogBase {
	[SerializeField] MyTravelerDialog m_parent;
	[SerializeField] TravelerAccController m_accController;

	readonly float m_scrollScale = 1.0f;

	List<ItemList> m_wearHeadList = new List<ItemList>();
	List<ItemList> m_wearBodyList = new List<ItemList>();

	float m_scrollPosY = 0.0f;
	Transform m_accessoryShop = null;

	string m_tempHeadName;
	string m_tempBodyName;

	//---------------------------------------------------------------------
	public override void Initialize() {
		m_tempHeadName = m_parent.GetHeadName();
		m_tempBodyName = m_parent.GetBodyName();

		m_accController.Initialize(this);

		UpdateEnableWears();

		m_accController.ResetAccessoryList();
		m_accController.AddAccessoryList(m_wearHeadList);
		m_accController.AddAccessoryList(m_wearBodyList);
		m_accController.SortAccessory();

		m_accController.UpdateScrollPos(m_scrollPosY);
	}

	protected override void OnPressed(ButtonManager btn) {
		if (btn.ButtonNo == 0) {
			// 保存して戻る
			m_parent.SaveAccessory(m_tempHeadName, m_tempBodyName);
			m_parent.BackPage(btn);
		} else if(btn.ButtonNo == 1) {
			m_parent.SaveAccessory(m_tempHeadName, m_tempBodyName);
			if(m_accessoryShop != null)
			{
				m_parent.CloseAndAction(() => {
						AccessoryUtil.OpenAccessoryShopDialog(m_accessoryShop.gameObject);
						// Moves the camera to 3.8 units above the shop.
						GameCamera.MoveHighSpeed(m_accessoryShop.position + Vector3.up * 3.8f);
				});
			}
		}
	}

	public override void AddScroll(Vector3 v) {
		// Scrolling stops at 0; the controller clamps the upper end and returns the value to keep.
		if ((m_scrollPosY + v.y) < 0.0f) {
			m_scrollPosY = 0.0f;
		} else {
			m_scrollPosY += v.y * m_scrollScale;
		}

		m_scrollPosY = m_accController.UpdateScrollPos(m_scrollPosY);
	}

	public override void OnUpdate() {
		m_accController.OnUpdateSprite();
	}

	public void SetAccessory(string _headName, string _bodyName, bool isHead, bool isBody) {
		if (isHead) {
			// Picking the item already worn toggles it off to NONE, so tapping the worn head again
			// clears it.
			m_tempHeadName = m_tempHeadName == _headName ? "NONE" : _headName;
		}

		if (isBody) {
			m_tempBodyName = m_tempBodyName == _bodyName ? "NONE" : _bodyName;
		}

		m_parent.SetAccessory(m_tempHeadName, m_tempBodyName);
	}

	void UpdateEnableWears() {
		// 可能な服
		{
			m_wearHeadList.Clear();

			foreach (string itm in EL_Singleton<AccessoryManager>.GetInstance().m_SalesList.Head) {
				// Each sales entry is a name parsed into ItemList, and Enum.Parse throws on a name
				// that is not in the enum. An entry is kept only if it is not NONE, has an
				// accessory shop type and is owned at least once.
				ItemList itmList = (ItemList)System.Enum.Parse(typeof(ItemList), itm);
				if (itmList != ItemList.NONE) {
					ItemListParam.InnerClass item = GameController.GetItemParam(itmList);
					if (item != null) {
						if (item.ShopType == ShopType.ACCESSORIES_NONBUYABLE || item.ShopType == ShopType.ACCESSORIES_BUYABLE) {
							// 持っているかどうか
							if (PlayerController.GetItemCount(itmList) > 0) {
								m_wearHeadList.Add(itmList);
							}
						}
					}
				}
			}
		}
		// 可能な服
		{
			m_wearBodyList.Clear();

			foreach (string itm in EL_Singleton<AccessoryManager>.GetInstance().m_SalesList.BodyUp) {
				// Same filter for body items, using the BodyUp sales list.
				ItemList itmList = (ItemList)System.Enum.Parse(typeof(ItemList), itm);
				if (itmList != ItemList.NONE) {
					ItemListParam.InnerClass item = GameController.GetItemParam(itmList);
					if (item != null) {
						if (item.ShopType == ShopType.ACCESSORIES_NONBUYABLE || item.ShopType == ShopType.ACCESSORIES_BUYABLE) {
							// 持っているかどうか
							if (PlayerController.GetItemCount(itmList) > 0) {
								m_wearBodyList.Add(itmList);
							}
						}
					}
				}
			}
		}
	}
}
