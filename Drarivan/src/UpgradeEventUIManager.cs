/*
 * Shows the player's count of the current upgrade event's item in a HUD counter, and hides the
 * counter when it should not be visible. Awake publishes the instance used by the static SetItem.
 * Start and then Update, about once a second, re-run IsDisplayEnable and refresh the count.
 * SetCount either writes the count at once or lets Update animate toward it over one second.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class UpgradeEventUIManager : MonoBehaviour
{

	//--- Field ---
	public static UpgradeEventUIManager sInstance = null;
	[SerializeField]
	private GameObject      m_Objects;
	[SerializeField]
	private Transform       m_CountTransform;
	[SerializeField]
	private TextMeshHelper  m_CountFont;
	[SerializeField]
	private TextMesh        m_CountMesh;
	[SerializeField]
	private exSprite        m_IconSprite;
	[SerializeField]
	private Transform       m_UITarget;

	private bool m_IsAnimating = false;
	private int m_LastCount = 0;
	private int m_TargetCount = 0;
	private float m_AnimateTimer = 0f;

	private UpgradeEventModel m_targetEvent = null;
	private ItemList? m_targetItem = null;

	//--- Property ---
	public Transform UITarget
	{
		get
		{
			return m_UITarget;
		}
	}

	//--- Method ---
	public bool IsDisplayEnable()
	{
		if(FriendIslandController.In()) return false;
		m_targetEvent = EventController.sInstance.upgradeEvent.GetCurrentEvent().FirstOrDefault();
		if(m_targetEvent == null) return false;

		// The item comes from the first target's first required item and is not re-read while
		// m_targetItem stays set.
		if(m_targetItem == null) SetItem(m_targetEvent.eventData.targets[0].items[0]);

		// Below level 10 the counter shows only if the player holds some of the item; from level
		// 10 it shows whenever an event is running.
		if(PlayerController.sInstance.m_Level < 10 && PlayerController.GetItemCount((ItemList)m_targetItem) == 0) return false;

		return true;
	}

	void Awake()
	{
		sInstance = this;
	}

	void Start()
	{
		UpdateDisplayState();
	}

	public static void SetItem(UpgradeEventItemData item)
	{
		// Without an instance the call does nothing, and IsDisplayEnable picks the item later.
		if(sInstance != null)
		{
			sInstance.m_targetItem = (ItemList)item.itemId;
			sInstance.m_IconSprite.scale = item.scale;
			sInstance.m_IconSprite.CancelLoad();
			sInstance.m_IconSprite.GetComponent<Renderer>().enabled = false;
			SpriteUtility.SetItemSprite3(sInstance.m_IconSprite, sInstance.m_targetItem.Value);
			sInstance.m_IconSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE);
			UIController.sInstance.StartCoroutine(WaitLoadSprite(sInstance.m_IconSprite));
		}
	}

	public static IEnumerator WaitLoadSprite(exSprite sprite)
	{
		while(!SpriteUtility.RendererEnabledIfLoadCompleted(sprite))
		{
			yield return 0;
		}
		sprite.GetComponent<Renderer>().enabled = true;
	}

	void Animate()
	{
		m_AnimateTimer += Time.deltaTime;
		// Linear count-up: from 100 toward 200, half a second in shows 150; once the timer passes
		// one second, the exact target is written.
		m_CountFont.SetText(Util.Number2StringComma(m_LastCount + (int)((m_TargetCount - m_LastCount) * m_AnimateTimer)));
		if(m_AnimateTimer > 1f)
		{
			SetCountText(m_TargetCount);
			m_LastCount = m_TargetCount;
			m_AnimateTimer = 0f;
			m_IsAnimating = false;

		}
	}

	public void SetCount(bool isAnimate)
	{
		m_IsAnimating = isAnimate;
		if(m_IsAnimating)
		{
			m_TargetCount = PlayerController.GetItemCount((ItemList)m_targetItem);
		}
		else
		{
			m_LastCount = PlayerController.GetItemCount((ItemList)m_targetItem);
			SetCountText(m_LastCount);
		}
	}

	private float m_UpdateOnSecTimer = 0f;
	void Update()
	{
		if(m_IsAnimating)
		{
			Animate();
		}
		m_UpdateOnSecTimer += Time.deltaTime;
		if(1f < m_UpdateOnSecTimer)
		{
			m_UpdateOnSecTimer = 0f;
			// This also resets m_LastCount and the text to the live count, even mid-animation.
			UpdateDisplayState();
		}
	}

	private void UpdateDisplayState()
	{
		if(IsDisplayEnable())
		{
			m_Objects.SetActive(true);
			m_LastCount = PlayerController.GetItemCount((ItemList)m_targetItem);
			SetCountText(m_LastCount);
		}
		else
		{
			m_Objects.SetActive(false);
		}
	}

	private void SetCountText(int _money)
	{
		// Longer formatted strings get smaller characters and a higher y: over 9 characters 6.5 at
		// -10, exactly 9 at 7.0 and -11, 7 or 8 at 8.0 and -13, otherwise 10 at -15.
		string strbuf = Util.Number2StringComma(_money);
		// 文字数チェック
		if(strbuf.Length > 9)
		{
			m_CountMesh.characterSize = 6.5f;
			m_CountTransform.localPosition = new Vector3(m_CountTransform.localPosition.x, -10, m_CountTransform.localPosition.z);
		}
		else if(strbuf.Length > 8)
		{
			m_CountMesh.characterSize = 7.0f;
			m_CountTransform.localPosition = new Vector3(m_CountTransform.localPosition.x, -11, m_CountTransform.localPosition.z);
		}
		else if(strbuf.Length > 6)
		{
			m_CountMesh.characterSize = 8.0f;
			m_CountTransform.localPosition = new Vector3(m_CountTransform.localPosition.x, -13, m_CountTransform.localPosition.z);
		}
		else
		{
			m_CountMesh.characterSize = 10f;
			m_CountTransform.localPosition = new Vector3(m_CountTransform.localPosition.x, -15, m_CountTransform.localPosition.z);
		}

		m_CountFont.SetText(strbuf);
	}
}
