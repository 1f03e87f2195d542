/*
 * Sits on a child of a RockManager object and drives its visuals. It plays a clip named after this
 * object. For the reward effect, it spawns the manager's get-item UI prefab at the reward's screen
 * position, aimed at the shop button or the shutter icon depending on the item's shop type.
 */
using UnityEngine;

public class RockStarGetItemAnimationHelper : MonoBehaviour {
	private RockManager m_RockStar;

	// Use this for initialization
	void Start () {
		// The parent must carry a RockManager; without one, AddItemEffect destroys this object
		// instead of spawning anything.
		m_RockStar = transform.parent.GetComponent<RockManager>();
	}
	
	private void NormalAnimation()//通常の動作
	{
		// The clip name is built from this object's name; for example, an object named Idle plays
		// RockStarIdle.
		GetComponent<Animation>().Play("RockStar" + name);//再生
	}

	private void AddItemEffect()//アイテムを使って一部見えるている時の動作(10/12)
	{
		if(m_RockStar != null) {
			//獲得アニメーションを生成
			Transform effectParent = null;
			ItemListParam iListParam = GameController.sInstance.m_ItemList;
			// DECORATION, NONSEASON and SEASON items target the shop button, and every other shop
			// type targets the shutter icon. The same split picks the animation's target type
			// further down.
			if(iListParam.Param[(int)m_RockStar.m_RockStarItem].ShopType == ShopType.DECORATION || 
				iListParam.Param[(int)m_RockStar.m_RockStarItem].ShopType == ShopType.NONSEASON ||
				iListParam.Param[(int)m_RockStar.m_RockStarItem].ShopType == ShopType.SEASON) {

				effectParent = UIController.sInstance.m_ShopButtonIcon.transform;

			}else {
				effectParent = UIController.sInstance.m_ShutterIcon;
			}
			GameObject effect = Instantiate(m_RockStar.m_GetUIItem);
			effect.transform.parent = effectParent ;
			Vector3 mosPos = GameController.sInstance.m_MainCamera.WorldToScreenPoint(m_RockStar.m_LocalItem.transform.position);
			effect.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(mosPos.x,mosPos.y,0));
			// Local z is forced to 1 after reparenting, replacing the depth left by the camera
			// conversion.
			effect.transform.localPosition = new Vector3(effect.transform.localPosition.x, effect.transform.localPosition.y, 1);
			// アニメーション開始
			if(iListParam.Param[(int)m_RockStar.m_RockStarItem].ShopType == ShopType.DECORATION || 
				iListParam.Param[(int)m_RockStar.m_RockStarItem].ShopType == ShopType.NONSEASON ||
				iListParam.Param[(int)m_RockStar.m_RockStarItem].ShopType == ShopType.SEASON) {

				effect.GetComponent<UIGetItemAnimation>().SetItemSprite(m_RockStar.m_RockStarItem, UIGetItemAnimation.TARGET_TYPE.SHOP);
			}else {
				effect.GetComponent<UIGetItemAnimation>().SetItemSprite(m_RockStar.m_RockStarItem, UIGetItemAnimation.TARGET_TYPE.SHUTTER);
			}

			m_RockStar.m_LocalItem.gameObject.SetActive(false);
		} else {
			Destroy(gameObject);
		}

	}
}
