/*
 * Handles a tap on a second-island cat shop object. If a current customer exists and is either
 * waiting or not found, it opens the order dialog for that customer with a tap sound. Otherwise it
 * shows a caution above the button.
 */
using UnityEngine;

public class ShopOrderIsland2Manager : MonoBehaviour {


	public static ShopOrderIsland2Manager sInstance;

	private void Awake() {
		sInstance = this;
	}

	public void ButtonReleased( ButtonManager iButton ) {
		ObjectManager om = GetComponent<ObjectManager>();
		if (null != om)
		{
			ItemListParam.InnerClass itemParam = GameController.GetItemParam(om.m_Item);
			// Objects whose item is not a second-island cat shop, or whose item param is missing,
			// ignore the tap.
			if (null != itemParam && 
				ItemUtility.IsSecondIslandCatShop(itemParam.ItemList))
			{
                var customerData = CustomerManager.sInstance.CurrentCustomerData();
                if (customerData != null) {
                    Customer customer = CustomerManager.sInstance.GetCustomerID(customerData.CustomerId);
                    if (customer != null) {
                        if (customer.IsWaiting()) {
                            UIController.OpenShopOrderDialog(customerData);
                            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonTap, -1);
                        }
                        else {
                            TouchController.sInstance.CreateFieldCaution(
                                iButton.transform,
                                GameString.GetString("CAUTION4", false, true),
                                Color.black, -1,
                                iButton.transform.position + new Vector3(0.0f, 6f, 0.0f));
                        }
                    }
                    else {
                        // A customer record with no matching Customer object still opens the
                        // dialog.
                        UIController.OpenShopOrderDialog(customerData);
                        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonTap, -1);
                    }
                }
                else {
                    TouchController.sInstance.CreateFieldCaution(
                        iButton.transform,
                        GameString.GetString("CAUTION4", false, true),
                        Color.black, -1,
                        iButton.transform.position + new Vector3(0.0f, 6f, 0.0f));
                }
            }
		}
	}
}
