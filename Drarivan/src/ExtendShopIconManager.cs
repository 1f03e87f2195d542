/*
 * Shows a shop icon whose scale, background position and decoration object depend on a shop level.
 * UISet passes the current level plus one to SetIcon. SetIcon hides every cached decoration,
 * builds or reuses the one for that level, resizes the icon, and restarts an asynchronous load of
 * the icon sprite from a texture name the cat-house object holds for that level. Decoration
 * sprites built in GetOptionParts join m_DynamicSprites, and Update shows or hides their renderers
 * each frame by load state.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExtendShopIconManager : MonoBehaviour {
	
	public exSprite m_ExtendShopIcon;							//獣の宝アイコンのオブジェクト
	public GameObject m_ShopBg;									//店の背景

	OrderShopPositionManager m_CatHouse;	//猫屋敷マネージャー

	//アイコンの位置を変えるリスト
	private Vector3[] m_ExtendShopIconPosition = new Vector3[]{	new Vector3( -15, 0, -1),
																new Vector3( -15, 0, -1),
																new Vector3( -25, 0, -1),
																new Vector3( -45, 0, -1),
																new Vector3( -60, 0, -1),};

	//アイコンのサイズを変えるリスト
	private Vector2[] m_ExtendShopIconScale = new Vector2[]{	new Vector2( 0.8f, 0.8f),
																new Vector2( 0.8f, 0.8f),
																new Vector2( 0.7f, 0.7f),
																new Vector2( 0.7f, 0.7f),
																new Vector2( 0.6f, 0.6f),};

	//背景を変えるリスト
	private Vector3[] m_ShopBgPosition = new Vector3[]{	new Vector3( 50, 75, 1),
															new Vector3( 50, 75, 1),
															new Vector3( 35, 65, 1),
															new Vector3( 35, 65, 1),
															new Vector3( 35, 60, 1)};

	//マスターオプションパーツ
	[SerializeField]
	private List<GameObject> m_OptionPartsPrefab;

	//管理オプションパーツ
	private Dictionary<int,GameObject> m_OptionParts = new Dictionary<int,GameObject>();

    /// <summary>
    /// Level passed to SetIcon once the shop is sold out. It is one past the last index of the
    /// per-level arrays, so it skips the range-checked block and takes the index 3 values at the
    /// end instead.
    /// </summary>
    static int LEVEL_SOLD_OUT = 5;

	//強調アイコンの宝物スプライト(アニメさせたい)
	private Vector2[] OPTION_PARTS_SPRITE_SCALE = new Vector2[]{new Vector2(0.8f, 0.8f),
																new Vector2(0.8f, 0.8f),
																new Vector2(0.7f, 0.7f),
																new Vector2(0.7f, 0.7f),
																new Vector2(0.6f, 0.6f)};

	//動的ロードするスプライトのリスト
	[SerializeField]
	private List<exSprite> m_DynamicSprites = new List<exSprite>();

	/// <summary>
	/// A renderer stays off until its sprite has finished loading and the dynamic atlas reports the
	/// blit done. It is then turned on only if the sprite component is enabled; otherwise it is
	/// left in its current state.
	/// </summary>
	void Update () {
		foreach (exSprite sprite in m_DynamicSprites){
			if (sprite.IsLoadComplete())
			{
				if (DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(sprite))
				{
					if (sprite.enabled){
						sprite.GetComponent<MeshRenderer>().enabled = true;
					}
				} else {
					sprite.GetComponent<MeshRenderer>().enabled = false;
				}
			}
			else
			{
				sprite.GetComponent<MeshRenderer>().enabled =false;
			}
		}
	}

	//店のアイコン設定
	public void UISet() {
		// Example: a shop level of 2 becomes SetIcon(3), giving icon scale 0.7, background
		// position (35, 65, 1) and decoration prefab 3. A level of 4 becomes 5, the sold-out
		// value.
		SetIcon(ShopLevelController.GetShopLevel() + 1);
	}
	
	//ボタン無効化
	public void DissableButton() {
		Collider collider = GetComponent<Collider>();
		if (collider != null)
		{
			//店を開くコライダの無効
			collider.enabled = false;
		}
		
		ButtonManager button = GetComponent<ButtonManager>();
		if (button != null)
		{
			//タップを促す動作を無効
			button.enabled = false;
		}
	}

	//アクティブフラグを常時falseにする
	private void SetHide() {
		foreach (GameObject part in m_OptionParts.Values){
			part.gameObject.SetActive(false);
		}
	}
	
	//獣の宝箱をセット
	//shopLevel:ショップレベル
	public void SetIcon(int shopLevel){
		
		SetHide();
		
		//レベルが0未満と配列の要素数以上の場合は処理しない
		if (0 <= shopLevel && shopLevel < m_ExtendShopIconScale.Length){
			
			GameObject optionObj = GetOptionParts(shopLevel);
			
			//アクティブフラグをもどす
			optionObj.SetActive(true);
			
			//アイコンの大きさを変える
			m_ExtendShopIcon.scale = m_ExtendShopIconScale[shopLevel];
			
			//アイコンの背景の大きさを変える
			m_ShopBg.transform.localPosition = m_ShopBgPosition[shopLevel];
		}
		
		// The cat-house lookup by scene path is cached once found. While it is missing, the search
		// repeats on each call and the icon sprite is not reloaded.
		if (m_CatHouse == null) {
			//猫屋敷外観のロゴを取得
			GameObject catHouse = GameObject.Find("Game/CATHOUSE");
			
			if (catHouse != null){
				//ロゴの商品マネージャーを取得
				m_CatHouse = catHouse.GetComponent<OrderShopPositionManager>();
			}
		}
		
		if (m_CatHouse != null) {
			//宝箱のアイコン
			m_ExtendShopIcon.loadAsync = true;
			m_ExtendShopIcon.dynamicAtlasAutoLoad = false;
			m_ExtendShopIcon.CancelLoad();
			m_ExtendShopIcon.SetSprite(m_ExtendShopIcon.atlas, m_ExtendShopIcon.atlas.GetIndexByName(m_CatHouse.TextureName[shopLevel]), false);
			m_ExtendShopIcon.GetComponent<MeshRenderer> ().enabled = false;
			m_ExtendShopIcon.LoadDynamicSprite ();
		}
		
		if (shopLevel == LEVEL_SOLD_OUT){
			//アイコンの大きさを変える
			m_ExtendShopIcon.scale = m_ExtendShopIconScale[3];
			
			//アイコンの背景の大きさを変える
			m_ShopBg.transform.localPosition = m_ShopBgPosition[3];
		}
		
		//スプライトを強制コミット
		m_ExtendShopIcon.Commit();
	}
	
	//オプションパーツの取得
	//shopLevel:ショップレベル
	private GameObject GetOptionParts(int shopLevel){
		
		GameObject rtnObj = null;
		
		//連想配列にオプションパーツが登録されているか
		if (!m_OptionParts.TryGetValue(shopLevel, out rtnObj)){
			
			// Each level's prefab is instantiated once and cached by level, so m_OptionPartsPrefab
			// needs an entry for every index SetIcon passes, 0 to 4. Only direct children get the
			// UI layer, the level's scale and registration for Update's visibility check.
			rtnObj = Instantiate(m_OptionPartsPrefab[shopLevel]);
			rtnObj.layer = LayerMask.NameToLayer("Nyanko UI");
			
			rtnObj.transform.parent = this.transform;
			rtnObj.transform.localPosition = Vector3.zero;
			rtnObj.transform.localScale = Vector3.one;
			
			foreach (Transform child in rtnObj.transform){
				
				child.gameObject.layer = LayerMask.NameToLayer("Nyanko UI");
				
				//オプションパーツのスプライトサイズを変える
				exSprite sprite = child.GetComponent<exSprite>();
				
				if (sprite != null){
					sprite.scale = OPTION_PARTS_SPRITE_SCALE[shopLevel];
					m_DynamicSprites.Add(sprite);
					sprite.LoadDynamicSprite();
				}
			}
			
			//連想配列に登録
			m_OptionParts.Add(shopLevel, rtnObj);
		}
		
		//オプションパーツを返す
		return rtnObj;
	}
}
