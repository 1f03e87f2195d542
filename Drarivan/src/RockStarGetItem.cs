/*
 * Represents a collected reward. It shows the item's icon, and when UIGetItemCreate runs it spawns
 * a flying UI animation toward the matching HUD icon, credits products or deco parts to the
 * player, and destroys itself. The item, type and count setters need to run before Start, because
 * Start draws the icon from whatever item is stored at that moment.
 */
using UnityEngine;

public class RockStarGetItem : MonoBehaviour {
	private ItemList			m_GetItem;
	public exSprite				m_ItemIcon;
	//アイテムの種類
	private PresentItemType		m_PresentType;
	private Vector3				m_PrevInputPosition;
	private int					m_PresentCount;

	public UIGetCoinAnimation	m_UIGetCoin;
	public UIGetItemAnimation	m_UIGetItem;
	public UIGetRubyAnimation	m_UIGetRuby;
	public GameObject			m_GameObjectChild;// お金に値段を追加するためのオブジェクト

	public GameObject			m_CountBg;
	public TextMeshHelper		m_CountText;

	// Use this for initialization
	void Start () {
		// Renders the icon from the current m_GetItem and hides the count background;
		// ActiveCountBg can show it again later.
		SetItem();
	}

	//プレゼントするアイテムを設定（スプライトの値を変える）
	public void SetItem() {
		SpriteUtility.SetItemSprite(m_ItemIcon, m_GetItem, ItemMaterialType.Default);
		m_CountBg.SetActive(false);
	}

	//プレゼントするアイテムを設定
	public void SetGetItem( ItemList item ) {
		m_GetItem = item;
	}

	public void SetPresentType( PresentItemType type) {
		m_PresentType = type;
	}

	public void SetPresentCount( int count ) {
		m_PresentCount = count;
	}

	/*10/12下部のUIにイベントが発生したことを知らせるアニメーションを実行する。*/
	public void UIGetItemCreate() {
		Vector3 mosPos = Vector3.zero;
		Vector3 pos = Vector3.zero;
		Vector3 clickPosobjectPos = Vector3.zero;
		GameObject textObject = null;

		// Each case converts the world position of m_GameObjectChild to screen space with the game
		// camera, then to UI world space with the UI camera, with z set to 0, so the animation
		// starts where the reward sits on screen. A type other than these three spawns nothing.
		switch( m_PresentType ) {
		case PresentItemType.COIN:
			textObject = Instantiate(m_UIGetCoin.gameObject);
			UIGetCoinAnimation uigetcoin = textObject.GetComponent<UIGetCoinAnimation>();
			if(uigetcoin != null) {
				// Coins are not credited here; only the amount is handed to the coin animation.
				uigetcoin.m_AddMoneyCount = m_PresentCount;
			}
			textObject.transform.parent = UIController.sInstance.m_CoinIcon.transform;
			mosPos = TouchController.sInstance.m_GameCamera.WorldToScreenPoint(m_GameObjectChild.transform.position);
			pos = TouchController.sInstance.m_UICamera.ScreenToWorldPoint(mosPos);
			clickPosobjectPos = new Vector3(pos.x, pos.y, 0);

			textObject.transform.position = clickPosobjectPos;
			break;
		case PresentItemType.PRODUCT:
			textObject = Instantiate(m_UIGetItem.gameObject);
			UIGetItemAnimation uigetitem = textObject.GetComponent<UIGetItemAnimation>();
			if(uigetitem != null) {
				uigetitem.SetItemSprite(m_GetItem, UIGetItemAnimation.TARGET_TYPE.SHOP);
			}
			textObject.transform.parent = UIController.sInstance.m_ShutterIcon.transform;
			mosPos = TouchController.sInstance.m_GameCamera.WorldToScreenPoint(m_GameObjectChild.transform.position);
			pos = TouchController.sInstance.m_UICamera.ScreenToWorldPoint(mosPos);
			clickPosobjectPos = new Vector3(pos.x, pos.y, 0);

			textObject.transform.position = clickPosobjectPos;
			// Products always add exactly one unit, whatever m_PresentCount holds.
			PlayerController.AddItemCount(m_GetItem, 1);
			break;
		case PresentItemType.DECOPART:
			textObject = Instantiate(m_UIGetItem.gameObject);
				UIGetItemAnimation uigetitem2 = textObject.GetComponent<UIGetItemAnimation>();
			if(uigetitem2 != null) {
				uigetitem2.SetItemSprite(m_GetItem, UIGetItemAnimation.TARGET_TYPE.SHOP);
			}
			textObject.transform.parent = UIController.sInstance.m_ShopButtonIcon.transform;
			mosPos = TouchController.sInstance.m_GameCamera.WorldToScreenPoint(m_GameObjectChild.transform.position);
			pos = TouchController.sInstance.m_UICamera.ScreenToWorldPoint(mosPos);
			clickPosobjectPos = new Vector3(pos.x, pos.y, 0);
			
			textObject.transform.position = clickPosobjectPos;
			// Deco parts go into the box item list, also one unit at a time.
			PlayerController.AddBoxItemList(m_GetItem, 1);
			break;
		}

		// Runs for every type, including unmatched ones, so this object is gone after the call.
		Destroy(this.gameObject);
	}

	public void ActiveCountBg() {
		// Only coins show a count; for example, an m_PresentCount of 5 displays "+5".
		if(m_PresentType == PresentItemType.COIN) {
			m_CountBg.SetActive(true);
			m_CountText.SetText("+" + m_PresentCount);
		}
	}
}
