/*
 * Handles cutting a fruit from its parent tree. If one fruit can be added to the inventory, the
 * mission count is raised and a get-item animation flies from the fruit's screen position to the
 * shutter icon. Experience is granted when an ExpStar_0 child exists. A fruit using the pear
 * texture also grants the PEARFUNASSYI items and spawns PearFunassyi objects, and it lowers the
 * tree's m_EventFruitCount. The tree reference comes from the parent in Start, so FruitCut expects
 * Start to have run.
 */
using UnityEngine;
using System.Collections;

public class FruitManager : MonoBehaviour
{
	[EnumProperty("ItemList")]
	public ItemListProperty		m_GrowItem;
	public GameObject m_GetItem;
	public PearFunassyi m_PearFunassyiPrefab;

	private TreeManager tree;

	void Start()
	{
		tree = transform.parent.GetComponent<TreeManager>();
	}
	
	public void FruitCut()
	{
		//果物のアイテム計算と表示
		if (PlayerController.AddItemCount((ItemList)m_GrowItem, 1))
		{
			//アイテム収穫ミッション
			MissionController.I.AddCount( MissionType.TREE, 1, (ItemList)m_GrowItem );
			
			ItemListParam itemParam = GameController.sInstance.m_ItemList;
	
			GameObject getItemAnimation
				= Instantiate(m_GetItem);
	
			getItemAnimation.transform.parent = UIController.sInstance.m_ShutterIcon;
			
			Vector3 position
				= GameController.sInstance.m_MainCamera.WorldToScreenPoint(transform.position);
		
			// The world position goes to screen space through the main camera, then back through
			// the UI camera, so the animation starts over the fruit. The local z is then forced to
			// 1.
			getItemAnimation.transform.position
				= UIController.sInstance.m_UICamera
						.ScreenToWorldPoint(new Vector3(position.x, position.y, 0.0f));
			
			getItemAnimation.transform.localPosition = new Vector3(
				getItemAnimation.transform.localPosition.x,
				getItemAnimation.transform.localPosition.y,
				1.0f);

			getItemAnimation
				.GetComponent< UIGetItemAnimation >()
				.SetItemSprite( (ItemList)m_GrowItem, UIGetItemAnimation.TARGET_TYPE.SHUTTER );

			Transform expStar = transform.FindChild("ExpStar_0");
	
			// Experience is granted only when the star child exists.
			if (expStar != null)
			{
				expStar.GetComponent<ExperienceStar>().m_GrowItem = m_GrowItem;
				expStar.GetComponent<ExperienceStar>().SetUIStar();
				PlayerController.AddExperience( itemParam.Param[(int)m_GrowItem].ExperiencePoint );
			}

			// The special pear is recognised by its sprite's texture name, not by m_GrowItem.
			if (transform.GetComponent<exSprite>().textureName == "pear_fruit_hunassyi")
			{
				//ふな梨は自動でゲットする
				Pair<ItemList,int> pear = new Pair<ItemList, int>(ItemList.PEARFUNASSYI, 1);
				PlayerController.AddItemCount (pear.Key, pear.Value);
				// Both the item and its running total are raised by the same amount.
				PlayerController.AddItemCount (ItemList.PEARFUNASSYITOTAL, pear.Value);
				StartCoroutine (_AutoGetPearAnimation(pear));
				tree.m_EventFruitCount--;
			}
			
			// The collider is turned off together with the object, so the fruit cannot be cut
			// twice.
			GetComponent<BoxCollider>().enabled = false;
			gameObject.SetActive(false);

			TutorialController.OnFruitCut((ItemList)m_GrowItem);
		}
	}
	
	private IEnumerator _AutoGetPearAnimation(Pair<ItemList, int> pear)
	{
		int i = 0;
		// Spawns pear.Value objects, one every 0.2 seconds; with the value 1 used above, exactly
		// one.
		while (i < pear.Value)
		{
			PearFunassyi pearFunassyi = Instantiate(m_PearFunassyiPrefab);

            // フナっしーボイス鳴らす
			if (Random.value > 0.9f) {
                // フナっしー「梨や果物、上から降ってくるよ！」
                EL_Singleton<SoundManager>.GetInstance().
                    Play(SoundManager.SE.Funassyi01);
            } else {
                // フナっしー「梨やくだものっ」
                EL_Singleton<SoundManager>.GetInstance().
                    Play(SoundManager.SE.Funassyi09);
            }

			pearFunassyi.transform.parent = GameController.sInstance.m_DropEventItemBox.transform;
			pearFunassyi.transform.position = transform.position;
			pearFunassyi.transform.localScale = Vector3.one;
			pearFunassyi.gameObject.SetActive(true);
			pearFunassyi.SetItem(pear.Key, pear.Value);
			pearFunassyi.StartToShutterAnimation(pear);
			yield return new WaitForSeconds(0.2f);
			i += 1;
		}
		yield return null;
	}
}
