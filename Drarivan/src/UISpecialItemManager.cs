/*
 * Shows an obtained item inside an animated present box. OnEnable retains the atlas materials and
 * flips the listed sprites horizontally, and OnDisable releases the materials. Update puts back
 * the stored scales and shows the item's renderer once its dynamic sprite has loaded. SetItem
 * chooses the sprite, the count badge and which box, lid and item animations play. PlaySound then
 * either credits the stored coin amount or plays a sound.
 */
using UnityEngine;
using System.Collections.Generic;

using DynamicAtlas;

public class UISpecialItemManager : MonoBehaviour
{
	public exSprite m_GetItem;
	public exSpriteBorder m_CounterBase;
	public TextMeshHelper m_ItemCountText;
	
	public int m_MoneyCount = -1;		// クロネココインの時に利用
	
	[SerializeField] private Material[] m_UseMaterials;	// 必須アトラス
	[SerializeField] private exSprite[] m_LoadSprites;	// 必須アトラス
	private Vector2[] m_LoadSpritesScale;
	
	public bool m_AddDummyMoneyFlag;
	
	void OnEnable(){
		// 必須アトラス確保
		TextureManager.Retains(m_UseMaterials);
		
		// スケール0対策にSpriteScale取得対処
		m_LoadSpritesScale = new Vector2[m_LoadSprites.Length];
		for (int i=0 ; i < m_LoadSprites.Length ; i++) {
			m_LoadSprites[i].CreateMeshIfNeeded();
			m_LoadSpritesScale[i] = m_LoadSprites[i].scale;
			// Only x is negated here. Update restores the stored scale on its first pass.
			m_LoadSprites[i].scale = new Vector2(m_LoadSpritesScale[i].x*-1,m_LoadSpritesScale[i].y);
		}
	}
	void OnDisable(){
		// 必須アトラス開放
		TextureManager.Releases(m_UseMaterials);
	}
	
	// Update is called once per frame
	void Update () {
		for (int i=0 ; i < m_LoadSprites.Length ; i++) {
			if (m_LoadSprites[i].scale != m_LoadSpritesScale[i]) 
			m_LoadSprites[i].scale = m_LoadSpritesScale[i];
		}
		if (m_GetItem != null) {
			if (m_GetItem.IsLoadComplete())
			{
				// This runs on every frame in which the load reports complete, not just the first.
				DynamicSpriteManager.NotifyBlitComplete(m_GetItem);
				m_GetItem.GetComponent<Renderer>().enabled = true;
			}
		}
	}
	
	public void SetItem(ItemList item , int itemCount , int animationType){
		// The previous load is cancelled before the new sprite is set, so an earlier result cannot
		// take its place. The renderer stays hidden until Update sees the new load finish.
		m_GetItem.CancelLoad();
		SpriteUtility.SetItemSprite3(m_GetItem, item);
		m_GetItem.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.HIGH);
		
		// Sprites on a static atlas get an empty Mesh if the filter has none.
		if (m_GetItem.atlas != null && !m_GetItem.atlas.dynamic) {
			if (m_GetItem.meshFilter.mesh == null) {
				m_GetItem.meshFilter.mesh = new Mesh();
			}
		}

		m_GetItem.GetComponent<Renderer>().enabled = false;
		
		
		ItemListParam.InnerClass			itemListParam = GameController.sInstance.m_ItemList.Param[(int)item];
		int									eventId       = itemListParam.EventId;
		
		
		// アイテム数表示
		if(itemCount > 1){
			m_CounterBase.gameObject.SetActive(true);
			// 大きくなります
			int addX = itemCount.ToString().Length-3;
			// Widens by 20 for each digit past three. For example, 12345 has 5 digits, so addX is
			// 2 and the width is 160, while any count up to 999 stays at 120. The badge appears
			// only for counts above 1.
			m_CounterBase.width = (120+((addX <= 0) ? 0 : addX*20));
			m_ItemCountText.SetText(itemCount.ToString());
		}
		else{
			m_CounterBase.gameObject.SetActive(false);
		}
		
		// アニメーション再生
		GetComponent<Animation>().Play("GetSpecialItemBox_"+animationType.ToString());
		transform.FindChild("PresentFuta").GetComponent<Animation>().Play("GetSpecialItemFuta_"+animationType.ToString());
		
		// アイテムの出現アニメーションを判定
		if (eventId > 0) {		// イベント通貨
			// Halloween adds the currency, refreshes the UI and logs with type NONE. Order and any
			// other event id only log, as ORDER.
			switch (eventId) {
			case (int)UIController.EventIndex.HALLOWEEN : // ハロウィーン
				m_CounterBase.gameObject.SetActive(false);
				transform.FindChild("Item").GetComponent<Animation>().Play("GetEventCurrency_"+animationType.ToString());
				EventController.AddEventCurrency(eventId, itemCount);
				UIController.SetEventCurrency(eventId);
				
				WebRequest.sInstance.sendGetEventCurrencyActionLog(eventId, itemCount, EventCurrencyType.NONE);
				break;
			case (int)UIController.EventIndex.ORDER : // 限定オーダー
			default:
				m_CounterBase.gameObject.SetActive(false);
				transform.FindChild("Item").GetComponent<Animation>().Play("GetEventCurrency_"+animationType.ToString());				
				WebRequest.sInstance.sendGetEventCurrencyActionLog(eventId, itemCount, EventCurrencyType.ORDER); 
				break;
			}
		}
		else if (item == ItemList.CATCOIN) {
			transform.FindChild("Item").GetComponent<Animation>().Play("GetCatCoin");
		}
		else if (FlowerBedSettingsUtil.I.FlowerSeedList.Contains(item)) {
			m_CounterBase.gameObject.SetActive(false);
			transform.FindChild("Item").GetComponent<Animation>().Play("GetSpecialItem_"+animationType.ToString());
			
		}
		else {
			// UIコイン獲得アニメへ
			bool is_event_upgrade_item = false;
			List<ItemList> use_event_upgrade_item_list = EventController.sInstance.GetUpgradeEventItems();
			if (use_event_upgrade_item_list != null) {
				foreach (ItemList event_upgrade_item in use_event_upgrade_item_list) {
					if (item == event_upgrade_item) {
						is_event_upgrade_item = true;
						break;
					}
				}
			}
			if (is_event_upgrade_item) {
				m_CounterBase.gameObject.SetActive(false);
				if (SaveDataManager.GetSaveData() != null && SaveDataManager.GetSaveData().m_secondIslandData != null) {
					transform.FindChild("Item").GetComponent<Animation>().Play("GetEventCurrencySecond_"+animationType.ToString());
				}
				else {
					transform.FindChild("Item").GetComponent<Animation>().Play("GetEventCurrency_"+animationType.ToString());
				}
			}
			else {
				transform.FindChild("Item").GetComponent<Animation>().Play("GetSpecialItem_"+animationType.ToString());
			}
		}
		
		// クロネココイン額記憶
		if (item == ItemList.COIN) {
			m_MoneyCount = itemCount;
		}
	}
	
	public void PlaySound(){
		// m_MoneyCount starts at -1, so any other item plays the sound. The flag lets
		// AddDummyMoney run only once for each instance.
		if (m_MoneyCount > 0) {		// クロネココインなら
			if (!m_AddDummyMoneyFlag) {
				m_AddDummyMoneyFlag = true;
				PlayerController.AddDummyMoney(m_MoneyCount);
			}
		}
		else {
			SoundManager.GetInstance().Play(SoundManager.SE.BarnEnter);
		}
	}
	
	public void DestroyThis() {
		Destroy(this.gameObject);
	}
}
