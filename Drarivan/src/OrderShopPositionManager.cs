/*
 * Lays out the order shop building for the current shop level and manages its dynamically loaded
 * sprites. Awake registers the singleton and queues the loads of every sprite in m_DynamicSprites;
 * Update then polls them each frame, restarting cancelled loads and enabling a renderer only once
 * its blit has completed. SetUpShop reads the shop level: IN_PRESENT_BOX_LEVEL shows the tutorial
 * cover and spawns a waiting shop cat, while levels 0 to 5 index the position and colour tables
 * and activate that level's option parts. GenerateOptionParts creates those parts once per level
 * and adds their sprites to m_DynamicSprites, so the same Update loop handles them.
 */
using UnityEngine;
using System.Collections.Generic;

public class OrderShopPositionManager : MonoBehaviour {

    [SerializeField]
	private string[] m_TextureName;

	/// <summary>
	/// Texture names indexed by shop level; SetUpShop picks the building sprite from this array.
	/// </summary>
	public string[] TextureName {
		get {
			return m_TextureName;
		}
	}

	public static OrderShopPositionManager sInstance;

	public exSprite m_ThisSprite;

	public exCollisionHelper m_CollisionHelper;

	public Transform m_Bg;

	public Transform m_Cat;

	public exSprite m_Mat;

	public GameObject m_TutorialCover;

	public MeshCollider m_Collider;

	/// <summary>
	/// Prefab for the cat shown while the shop is still at IN_PRESENT_BOX_LEVEL; the instance is
	/// kept in m_waitChara.
	/// </summary>
	public GameObject m_waitCharaPrefab;

	private Character m_waitChara;

	/// <summary>
	/// Counter spot the waiting cat walks to once the shop opens; it is fixed from the level-0 cat
	/// position when the cat is spawned.
	/// </summary>
	private Vector3 m_counterPosition;

	public Transform m_dummyMap;

	private const int IN_PRESENT_BOX_LEVEL = -1;
	private const int MAX_LEVEL = 6;

	private int m_ShopLevel;

	[SerializeField]
	private List<GameObject> m_OptionPartsPrefab;

	/// <summary>
	/// Option part instances cached by shop level, so each level's prefab is instantiated at most
	/// once.
	/// </summary>
	private Dictionary<int, GameObject> m_OptionParts = new Dictionary<int, GameObject>();

	/// <summary>
	/// The four per-level tables have six entries each, for levels 0 to 5, matching MAX_LEVEL.
	/// </summary>
	private Vector3[] m_ShopBgPosition = new Vector3[] {
		new Vector3(2f, 3.3f, 0.2f),
		new Vector3(2f, 3.3f, 0.2f),
		new Vector3(2f, 3.3f, 0.2f),
		new Vector3(2f, 3.3f, 0.2f),
		new Vector3(2f, 3.3f, 0.2f),
		new Vector3(2f, 3.3f, 0.2f),
	};

	private Vector3[] m_ShopCatPosition = new Vector3[] {
		new Vector3(2.15f, 2.6f, 0.1f),
		new Vector3(2.15f, 2.6f, 0.1f),
		new Vector3(2.15f, 2.75f, 0.1f),
		new Vector3(2.15f, 2.75f, 0.1f),
		new Vector3(2.15f, 2.75f, 0.1f),
		new Vector3(2.15f, 2.75f, 0.1f),
	};

	private Vector3[] m_ShopMatPosition = new Vector3[] {
		new Vector3(3.4f, 0.1f, -1.5f),
		new Vector3(3.4f, 0.1f, -1.5f),
		new Vector3(3.4f, 0.1f, -1.5f),
		new Vector3(3.4f, 0.1f, -1.5f),
		new Vector3(3.4f, 0.1f, -1.5f),
		new Vector3(3.4f, 0.1f, -1.5f),
	};

	private Color[] m_ShopMatColor = new Color[] {
		new Color(0.41f, 0.89f, 0.79f, 1f),
		new Color(1f, 0.416f, 0.133f, 1f),
		new Color(0.96f, 0.65f, 0.06f, 1f),
		new Color(0.431f, 1f, 1f, 1f),
		new Color(0.94f, 0.25f, 0.02f, 1f),
		new Color(0.94f, 0.25f, 0.02f, 1f),
	};

	[SerializeField] private List<exSprite> m_DynamicSprites = new List<exSprite>();
    
	private void Awake() {
		sInstance = this;
		Vector3 localPosition = base.transform.localPosition;
		m_dummyMap.transform.localPosition = -localPosition;
		foreach (exSprite sprite in m_DynamicSprites) {
			sprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.LOW);
		}
	}

	private void Update() {
		foreach (exSprite sprite in m_DynamicSprites) {
			bool cancel = false;
			// Finished loads are shown only when the blit is also done; unfinished or cancelled
			// loads keep the renderer off, and cancelled ones are re-queued at low priority.
			if (sprite.IsLoadComplete(ref cancel)) {
				if (cancel) {
					Debug.Log(sprite.textureName + "a1 has cancel. LoadComplete.");
					sprite.CancelLoad();
					sprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.LOW);
					continue;
				}
				if (DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(sprite)) {
					if (sprite.enabled) {
						sprite.GetComponent<MeshRenderer>().enabled = true;
					}
				} else {
					sprite.GetComponent<MeshRenderer>().enabled = false;
				}
			} else {
				if (cancel) {
					Debug.Log(sprite.textureName + "a2 has cancel. LoadComplete.");
					sprite.CancelLoad();
					sprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.LOW);
				}
				sprite.GetComponent<MeshRenderer>().enabled = false;
			}
		}
	}

	private void _SetWaitShopCat() {
		GameObject wait = Instantiate(m_waitCharaPrefab);
		m_waitChara = wait.GetComponent<Character>();
		m_waitChara.SetStartState(CharacterState.ShopCat, null);
		m_waitChara.transform.parent = m_dummyMap;
		m_waitChara.SetPositionByCoord(new Vector2Int(13, 6));
		m_waitChara.SetOption(CharaOption.Apron);
		// Uses the level-0 cat offset, since the cat walks to the counter when the shop first
		// opens.
		m_counterPosition = this.transform.localPosition + m_ShopCatPosition[0];
	}

	public void GladShopCat() {
		if (m_waitChara) {
			m_waitChara.PlayLoopAnime(CharaAnime.GladMute);
		}
	}

	public void ActiveCat() {
		m_Cat.gameObject.SetActive(true);
	}

	public void SetUpShop() {
		m_ShopLevel = ShopLevelController.GetShopLevel();
        // Before the shop opens, everything is hidden and disabled behind the tutorial cover, and
        // the waiting cat is created only once.
        if (m_ShopLevel == IN_PRESENT_BOX_LEVEL) {
			m_TutorialCover.SetActive(true);
			m_ThisSprite.enabled = false;
			m_Collider.enabled = false;
			m_Bg.gameObject.SetActive(false);
			m_Cat.gameObject.SetActive(false);
			foreach (GameObject part in m_OptionParts.Values) {
				part.gameObject.SetActive(false);
			}
			m_Mat.gameObject.SetActive(false);
			if (m_waitChara == null) {
				_SetWaitShopCat();
			}
		} else {
			m_TutorialCover.SetActive(false);
			m_ThisSprite.enabled = true;
			m_Collider.enabled = true;
			m_Bg.gameObject.SetActive(true);
			m_Mat.gameObject.SetActive(true);
			// All cached option parts are hidden first, so that only the current level's set is
			// reactivated further down.
			foreach (GameObject part in m_OptionParts.Values) {
				part.gameObject.SetActive(false);
			}
			// A cat spawned while the shop was closed walks to the counter instead of the static
			// cat appearing.
			if (m_waitChara != null) {
				m_Cat.gameObject.SetActive(false);
				m_waitChara.GoShopCounter(m_counterPosition);
			} else {
				m_Cat.gameObject.SetActive(true);
			}

            // Levels at or above MAX_LEVEL stop before any table lookup, leaving the layout partly set
            // up.
            if (MAX_LEVEL <= m_ShopLevel) {
				Debug.LogWarning("Invalid shop level. " + m_ShopLevel);
				return;
			}
			m_Bg.transform.localPosition = m_ShopBgPosition[m_ShopLevel];
			m_Cat.transform.localPosition = m_ShopCatPosition[m_ShopLevel];
			m_Mat.transform.localPosition = m_ShopMatPosition[m_ShopLevel];
			m_Mat.color = m_ShopMatColor[m_ShopLevel];
			GameObject baseObject = GenerateOptionParts(m_ShopLevel);
			baseObject.SetActive(true);
			ShopLineManager.sInstance.UpformLine();
			// The building sprite is switched to manual async loading: any pending load is
			// cancelled and the renderer stays off until Update sees the new texture blitted.
			m_ThisSprite.loadAsync = true;
			m_ThisSprite.dynamicAtlasAutoLoad = false;
			m_ThisSprite.CancelLoad();
            
			m_ThisSprite.SetSprite(m_ThisSprite.atlas, m_ThisSprite.atlas.GetIndexByName(TextureName[m_ShopLevel]));
			m_ThisSprite.GetComponent<MeshRenderer>().enabled = false;
			m_ThisSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.LOW);
			m_CollisionHelper.autoResizeCollision = true;
			m_CollisionHelper.autoLength = true;
		}
	}

	private GameObject GenerateOptionParts(int shopLevel) {
		GameObject baseObject = null;
		// Later calls for the same level return the cached instance without re-registering its
		// sprites.
		if (!m_OptionParts.TryGetValue(shopLevel, out baseObject)) {
			baseObject = Instantiate(m_OptionPartsPrefab[shopLevel]);
			baseObject.transform.parent = this.transform;
			baseObject.transform.localScale = Vector3.one;
			baseObject.transform.localPosition = Vector3.zero;
			foreach (Transform child in baseObject.transform) {
				exSprite sprite = child.GetComponent<exSprite>();
				if (sprite != null) {
					// Registering the child sprite here lets Update control its visibility, the
					// same way as for the inspector-listed sprites.
					m_DynamicSprites.Add(sprite);
					sprite.loadAsync = true;
					sprite.dynamicAtlasAutoLoad = false;
					sprite.CancelLoad();
					sprite.GetComponent<MeshRenderer>().enabled = false;
					sprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.LOW);
				}
			}
			m_OptionParts.Add(shopLevel, baseObject);
		}
		return baseObject;
	}
}
