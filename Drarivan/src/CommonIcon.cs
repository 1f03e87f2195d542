/*
 * Shows one shelf slot. It switches between an unlocked group and a locked group of serialized
 * objects according to the player level. Accessories, detected by shop type, are shown on a
 * mannequin that is dressed asynchronously; other items are shown as a sprite. EnableCollider
 * turns pressing on or off and tints the icon white or gray. Presses are forwarded to the callback
 * given in Initialize. Every frame, LateUpdate asks any active mannequin's accessory manager to
 * load and become visible.
 */
using System;
using System.Collections;
using UnityEngine;

public class CommonIcon : MonoBehaviour
{
	[Serializable]
	public class UnlockedParam
	{
		public GameObject parent;

		public ItemIconSprite itemIcon;

		public BoxCollider collider;

		public ExchangeMannequin mannequin;

		public BoxCollider mannequinCollider;
	}

	[Serializable]
	public class LockedParam
	{
		public GameObject parent;

		public ItemIconSprite itemIcon;

		public ExchangeMannequin mannequin;

		public TextMeshHelper level;
	}

	[SerializeField]
	private UnlockedParam m_UnlockedParam;

	[SerializeField]
	private LockedParam m_LockedParam;

	protected CommonShelf m_parent;

	private Transform m_cacheTrans;

	private int m_id;

	private Action<CommonIcon> m_onPressed;

	/// <summary>
	/// The enabled flag is remembered so that _ShowAccessory, which finishes later, applies the
	/// matching tint.
	/// </summary>
	private bool m_isEnable;

	[SerializeField]
	private bool m_isAutoScaleCollider = true;

	private ItemList m_itemID = ItemList.NONE;

	public Transform CacheTrans => m_cacheTrans;

	public ItemList ItemID => m_itemID;

	public int GetID()
	{
		return m_id;
	}

	private void Awake()
	{
		m_cacheTrans = base.transform;
	}

	private void LateUpdate()
	{
		if (m_UnlockedParam.mannequin != null && m_UnlockedParam.mannequin.gameObject.activeSelf)
		{
			m_UnlockedParam.mannequin.NormalCharacterAccessoryManager.StartLoad();
			m_UnlockedParam.mannequin.NormalCharacterAccessoryManager.ReqVisible();
		}
		if (m_LockedParam.mannequin != null && m_LockedParam.mannequin.gameObject.activeSelf)
		{
			m_LockedParam.mannequin.NormalCharacterAccessoryManager.StartLoad();
			m_LockedParam.mannequin.NormalCharacterAccessoryManager.ReqVisible();
		}
	}

	/// <summary>
	/// Hook for subclasses, called at the end of Initialize once either branch has run.
	/// </summary>
	protected virtual void OnInitialized()
	{
	}

	public void EnableCollider(bool isEnable)
	{
		m_isEnable = isEnable;
		m_UnlockedParam.collider.enabled = m_isEnable;
		// A disabled icon turns gray. CommonShelf passes !isSoldOut here, so sold-out items gray
		// out.
		m_UnlockedParam.itemIcon.SetColor(m_isEnable ? Color.white : Color.gray);
		if (m_UnlockedParam.mannequinCollider != null)
		{
			m_UnlockedParam.mannequinCollider.enabled = m_isEnable;
		}
		if (m_UnlockedParam.mannequin != null)
		{
			SetMannequinColor(m_UnlockedParam.mannequin.transform, m_isEnable ? Color.white : Color.gray);
		}
	}

	/// <summary>
	/// Recursively tints every exSprite in the hierarchy below t, including t itself.
	/// </summary>
	private void SetMannequinColor(Transform t, Color c)
	{
		exSprite sprite = t.GetComponent<exSprite>();
		if (sprite != null)
		{
			sprite.color = c;
		}
		foreach (Transform item in t)
		{
			SetMannequinColor(item, c);
		}
	}

	/// <summary>
	/// The id, item and callback are stored before the branch runs, so ItemID and GetID are valid
	/// once Initialize returns.
	/// </summary>
	public void Initialize(CommonShelf _parent, int _id, ItemList _item, Vector2 _scale, Action<CommonIcon> _act)
	{
		m_parent = _parent;
		m_id = _id;
		m_itemID = _item;
		m_onPressed = _act;
		ItemListParam.InnerClass itemParam = GameController.GetItemParam(_item);
		if (ItemUtility.IsAccessories(itemParam.ShopType))
		{
			InitializeAccessory(itemParam, _item, _scale);
		}
		else
		{
			InitializeItem(itemParam, _item, _scale);
		}
		OnInitialized();
	}

	private void InitializeItem(ItemListParam.InnerClass param, ItemList _item, Vector2 _scale)
	{
		// Unlocked when the item's UnLockLevel is at most the player level. For example, level 10
		// against player level 12 is unlocked.
		if (param.UnLockLevel <= PlayerController.GetLevel())
		{
			m_LockedParam.parent.SetActive(value: false);
			m_UnlockedParam.parent.SetActive(value: true);
			m_UnlockedParam.itemIcon.SetAbsoluteScale(new Vector2(param.IconScaleX, param.IconScaleY));
			m_UnlockedParam.itemIcon.gameObject.SetActive(value: true);
			if (m_UnlockedParam.mannequin != null)
			{
				m_UnlockedParam.mannequin.gameObject.SetActive(value: false);
			}
			m_UnlockedParam.itemIcon.SetSprite(_item, _scale);
			if (m_isAutoScaleCollider && m_UnlockedParam.collider != null)
			{
				// The collider takes the icon's size: scale times sprite pixels divided by 100. A
				// 200×150 sprite at scale 1 gives 2 × 1.5 × 0.2. The center is raised by half the
				// height (0.75) so the collider starts at the pivot.
				m_UnlockedParam.collider.size = new Vector3(_scale.x * ((float)m_UnlockedParam.itemIcon.sprite.width / 100f), _scale.y * ((float)m_UnlockedParam.itemIcon.sprite.height / 100f), 0.2f);
				m_UnlockedParam.collider.center = new Vector3(0f, m_UnlockedParam.collider.size.y / 2f, 0f);
			}
			return;
		}
		if (m_UnlockedParam.mannequin != null)
		{
			m_UnlockedParam.mannequin.gameObject.SetActive(value: false);
		}
		m_UnlockedParam.parent.SetActive(value: false);
		if (m_LockedParam.mannequin != null)
		{
			m_LockedParam.mannequin.gameObject.SetActive(value: false);
		}
		m_LockedParam.parent.SetActive(value: true);
		m_LockedParam.level.SetText(param.UnLockLevel.ToString());
		m_LockedParam.itemIcon.SetAbsoluteScale(new Vector2(param.IconScaleX, param.IconScaleY));
		m_LockedParam.itemIcon.SetSprite(_item, _scale);
	}

	private void InitializeAccessory(ItemListParam.InnerClass param, ItemList _item, Vector2 _scale)
	{
		// Accessories use a fixed unlock level of 15 rather than the item's UnLockLevel.
		int unlockLevel = 15;
		if (unlockLevel <= PlayerController.GetLevel())
		{
			m_LockedParam.parent.SetActive(value: false);
			m_UnlockedParam.parent.SetActive(value: true);
			m_UnlockedParam.itemIcon.SetAbsoluteScale(new Vector2(param.IconScaleX, param.IconScaleY));
			// For accessories the item sprite is hidden and the mannequin does the display.
			m_UnlockedParam.itemIcon.gameObject.SetActive(value: false);
			if (m_UnlockedParam.mannequin != null)
			{
				m_UnlockedParam.mannequin.gameObject.SetActive(value: true);
				StartCoroutine(_ShowAccessory(m_UnlockedParam.mannequin, _item));
			}
		}
		else
		{
			if (m_UnlockedParam.mannequin != null)
			{
				m_UnlockedParam.mannequin.gameObject.SetActive(value: false);
			}
			m_UnlockedParam.parent.SetActive(value: false);
			m_LockedParam.parent.SetActive(value: true);
			m_LockedParam.level.SetText(unlockLevel.ToString());
			m_LockedParam.itemIcon.SetAbsoluteScale(new Vector2(param.IconScaleX, param.IconScaleY));
			m_LockedParam.itemIcon.SetSprite(_item, _scale);
			if (m_LockedParam.mannequin != null)
			{
				StartCoroutine(_ShowAccessory(m_LockedParam.mannequin, _item));
			}
		}
	}

	/// <summary>
	/// Calls the callback stored by Initialize with this icon; the button argument is not used.
	/// </summary>
	private void OnPressed(ButtonManager _btn)
	{
		if (m_onPressed != null)
		{
			m_onPressed(this);
		}
	}

	/// <summary>
	/// Polls the resource request once per frame until it finishes. It then applies each listed
	/// accessory, turns the mannequin to face left, makes this GameObject the mannequin button's
	/// callback target, and syncs the accessory animation.
	/// </summary>
	private IEnumerator _ShowAccessory(ExchangeMannequin mannequin, ItemList itemList)
	{
		ResourceRequest request = AccessoryManager.GetInstance().GetWearAccessoryInfo(itemList);
		while (!request.isDone)
		{
			yield return null;
		}
		WearAccessoryInfo info = request.asset as WearAccessoryInfo;
		Transform t = mannequin.transform;
		t.name = info.name;
		t.localScale = Vector3.one;
		info.AccessoryList.ForEach(delegate(Accessory accessory)
		{
			mannequin.NormalCharacterAccessoryManager.SetAccessory(accessory);
			mannequin.SyncAccessoryAnime();
		});
		mannequin.NormalCharacter.SetLeft();
		if (mannequin.NormalCharacterButton != null)
		{
			mannequin.NormalCharacterButton.CallBackClass = base.gameObject;
			mannequin.NormalCharacterButton.SetDefaultScale(new Vector3(1f, 1f, 1f));
		}
		mannequin.NormalCharacterAnimeManager.SyncAccessoryAnime(force: true);
		mannequin.NormalCharacterAccessoryManager.Reset();
		SetMannequinColor(m_UnlockedParam.mannequin.transform, m_isEnable ? Color.white : Color.gray);
	}
}
