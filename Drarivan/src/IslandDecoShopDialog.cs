/*
 * Shows the island decoration catalogue six items per page and opens a preview for the item
 * tapped. On first open it loads the catalogue and caches each button's child components, then
 * asks the server for the current island state. Only that request's success callback fills page 0,
 * and its failure closes the dialog. The decoration in use, read from the player's fireworks info,
 * is greyed out, cannot be tapped and shows a remaining-time text that Update refreshes every
 * frame. A successful purchase locks the buttons and closes the dialog after a short wait.
 */
using System.Collections;
using UnityEngine;

public class IslandDecoShopDialog : DialogBase
{
	private const int MAX_BUTTON_COUNT = 6;

	public TextMeshHelper m_TitleText;

	public TextMeshHelper m_PageText;

	public GameObject m_PageNextButton;

	public GameObject m_PagePrevButton;

	/// <summary>
	/// Grey tint applied to the icon of the decoration in use.
	/// </summary>
	private Color32 BLANK_COLOR = new Color32(76, 76, 76, byte.MaxValue);

	/// <summary>
	/// Set once LoadItemObjects has cached the child components, so a reopened dialog reuses them.
	/// </summary>
	private bool m_HasLoadedObjects;

	public GameObject[] m_ButtonObjects = new GameObject[6];

	private BoxCollider[] m_ButtonCollider = new BoxCollider[6];

	private TextMeshHelper[] m_NameTexts = new TextMeshHelper[6];

	private GameObject[] m_PriceLabel = new GameObject[6];

	private exSpriteBorder[] m_PriceLabelSprite = new exSpriteBorder[6];

	private TextMeshHelper[] m_PriceTexts = new TextMeshHelper[6];

	private GameObject[] m_SoldOutLabel = new GameObject[6];

	private TextMeshHelper[] m_SoldOutTexts = new TextMeshHelper[6];

	private TextMeshHelper[] m_SoldOutRemainTimeTexts = new TextMeshHelper[6];

	private GameObject[] m_CoinIcon = new GameObject[6];

	private exSprite[] m_Icon = new exSprite[6];

	private bool m_IsButtonEnable = true;

	private IslandDecoShopList m_IslandDecoShopListMaster;

	private IslandDecoShopList m_IslandDecoShopList;

	private int m_PageIndex;

	private int m_MaxPageIndex;

	/// <summary>
	/// Coin icon offsets and price label widths, both indexed by the price text length minus one;
	/// see AdjustPriceLabelSize.
	/// </summary>
	private Vector3[] m_CoinIconPosition = new Vector3[7]
	{
		new Vector3(-16.5f, 0f, -1f),
		new Vector3(-26.5f, 0f, -1f),
		new Vector3(-46.5f, 0f, -1f),
		new Vector3(-55f, 0f, -1f),
		new Vector3(-65f, 0f, -1f),
		new Vector3(-75f, 0f, -1f),
		new Vector3(-85f, 0f, -1f)
	};

	private int[] m_PriceLabelWidth = new int[7] { 110, 110, 110, 110, 125, 140, 155 };

	protected override void StartOpen()
	{
		if (m_IslandDecoShopListMaster == null)
		{
			m_IslandDecoShopListMaster = (IslandDecoShopList)ResUtils.LoadResource("IslandDecoShopList.param");
			// Zero-based index of the last page: the entry count divided by six, rounded up, minus
			// one. For 14 entries this is 2 + 1 - 1 = 2, which gives three pages.
			m_MaxPageIndex = m_IslandDecoShopListMaster.Param.Length / 6;
			if (m_IslandDecoShopListMaster.Param.Length % 6 > 0)
			{
				m_MaxPageIndex++;
			}
			m_MaxPageIndex--;
			m_IslandDecoShopList = m_IslandDecoShopListMaster;
		}
		if (!m_HasLoadedObjects)
		{
			LoadItemObjects();
			m_HasLoadedObjects = true;
		}
		m_IsButtonEnable = true;
		m_PageIndex = 0;
		// Buttons stay hidden until the island request below answers and SetUpItems(0) runs.
		AllButtonDisable();
		FetchLatestIslandInfo();
		SetUpPageButton(0);
		m_TitleText.SetTextByKeyString("FRIEND_ISLAND_DECOSHOP");
	}

	protected override void Open()
	{
	}

	protected override void FinishOpen()
	{
	}

	protected override void Opened()
	{
		CheckTouch();
	}

	protected override void StartClose()
	{
	}

	protected override void Close()
	{
	}

	protected override void FinishClose()
	{
		base.gameObject.SetActive(false);
	}

	protected override void Update()
	{
		base.Update();
		UpdateFireworksTimeText();
	}

	private void UpdateFireworksTimeText()
	{
		// Turns the in-use decoration's catalogue index into a slot on the current page. With
		// nothing in use the index is -1, and items on other pages fall outside 0 to 5, so no text
		// is touched. E.g. index 8 on page 1 gives slot 2.
		int slot = GetMyDecoratingId() - m_PageIndex * 6;
		if (0 <= slot && slot < m_SoldOutRemainTimeTexts.Length)
		{
			m_SoldOutRemainTimeTexts[slot].SetText(GameController.sInstance.ConvertTimer(GetMyDecoratingRemainTime()));
		}
	}

	public void ButtonPressed(ButtonManager iButton)
	{
	}

	public override void ButtonReleased(ButtonManager iButton)
	{
		// Cleared after a successful purchase so no other button acts during the delayed close.
		if (!m_IsButtonEnable)
		{
			return;
		}
		if (iButton.name == "CloseButton")
		{
			UIController.CloseDialog(base.name);
			return;
		}
		if (iButton.name == "PagePrev")
		{
			if (m_PageIndex != 0)
			{
				m_PageIndex--;
				m_PageText.text = GameString.GetString("PAGE") + " " + (m_PageIndex + 1);
				SetUpItems(m_PageIndex);
				SetUpPageButton(m_PageIndex);
			}
			return;
		}
		if (iButton.name == "PageNext")
		{
			if (m_PageIndex != m_MaxPageIndex)
			{
				m_PageIndex++;
				m_PageText.text = GameString.GetString("PAGE") + " " + (m_PageIndex + 1);
				SetUpItems(m_PageIndex);
				SetUpPageButton(m_PageIndex);
			}
			return;
		}
		// Item buttons are named ButtonN, where N is the slot on the page; e.g. Button3 on page 1
		// is catalogue entry 9. Tapping the decoration already in use does nothing.
		int decoIndex = int.Parse(iButton.name.Replace("Button", string.Empty)) + m_PageIndex * 6;
		if (GetMyDecoratingId() != decoIndex)
		{
			UIController.OpenPreviewIslandDecoDialog(decoIndex, m_IslandDecoShopList.Param[decoIndex], OnSuccessPurchaseDeco, OnFailedPurchaseDeco);
		}
	}

	/// <summary>
	/// Closes the dialog after a 0.01 second wait; both the purchase-success path and the
	/// island-request failure path use it.
	/// </summary>
	private IEnumerator _CloseDialog()
	{
		yield return new WaitForSeconds(0.01f);
		UIController.CloseDialog(base.name);
	}

	private void OnSuccessPurchaseDeco()
	{
		m_IsButtonEnable = false;
		StartCoroutine(_CloseDialog());
	}

	private void OnFailedPurchaseDeco()
	{
	}

	private void LoadItemObjects()
	{
		// Looks up each button's parts once by fixed child paths, so SetUpItems and
		// AdjustPriceLabelSize can reach them by slot index.
		for (int i = 0; i < 6; i++)
		{
			m_ButtonCollider[i] = m_ButtonObjects[i].transform.GetComponent<BoxCollider>();
			Transform nameTrans = m_ButtonObjects[i].transform.FindChild("Name");
			m_NameTexts[i] = nameTrans.GetComponent<TextMeshHelper>();
			Transform moneySpaceTrans = m_ButtonObjects[i].transform.FindChild("MoneySpace");
			m_PriceLabel[i] = moneySpaceTrans.gameObject;
			m_PriceLabelSprite[i] = moneySpaceTrans.gameObject.GetComponent<exSpriteBorder>();
			Transform priceTrans = m_ButtonObjects[i].transform.FindChild("MoneySpace/Price");
			m_PriceTexts[i] = priceTrans.GetComponent<TextMeshHelper>();
			Transform soldOutSpaceTrans = m_ButtonObjects[i].transform.FindChild("SoldOutSpace");
			m_SoldOutLabel[i] = soldOutSpaceTrans.gameObject;
			Transform soldOutTrans = m_ButtonObjects[i].transform.FindChild("SoldOutSpace/SoldOut");
			m_SoldOutTexts[i] = soldOutTrans.GetComponent<TextMeshHelper>();
			Transform remainTrans = m_ButtonObjects[i].transform.FindChild("SoldOutSpace/Remain");
			m_SoldOutRemainTimeTexts[i] = remainTrans.GetComponent<TextMeshHelper>();
			Transform iconTrans = m_ButtonObjects[i].transform.FindChild("Decoparts/Icon");
			m_Icon[i] = iconTrans.GetComponent<exSprite>();
			Transform coinIconTrans = m_ButtonObjects[i].transform.FindChild("MoneySpace/CoinIcon");
			m_CoinIcon[i] = coinIconTrans.gameObject;
		}
	}

	private void AllButtonDisable()
	{
		foreach (GameObject button in m_ButtonObjects)
		{
			button.SetActive(false);
		}
	}

	private void SetUpItems(int pageIndex)
	{
		foreach (GameObject button in m_ButtonObjects)
		{
			button.SetActive(false);
		}
		int firstIndex = pageIndex * 6;
		// Entries left from this page's first index, capped at six and never below one.
		int shownCount = Mathf.Clamp(m_IslandDecoShopList.Param.Length - firstIndex, 1, 6);
		for (int j = 0; j < shownCount; j++)
		{
			// Names are shown only in Japanese; in other languages the name text is hidden.
			if (Property.LanguageIndex != Property.LANGUAGES.JP)
			{
				m_NameTexts[j].gameObject.SetActive(false);
			}
			else
			{
				m_NameTexts[j].SetText(GameString.GetString(m_IslandDecoShopList.Param[j + firstIndex].NameKey));
			}
			m_Icon[j].SetSprite(m_Icon[j].atlas, m_Icon[j].atlas.GetIndexByName(m_IslandDecoShopList.Param[j + firstIndex].DecoSpriteName), false);
			m_PriceTexts[j].SetText(Util.Number2StringComma(m_IslandDecoShopList.Param[j + firstIndex].Price));
			AdjustPriceLabelSize(j);
			// The decoration in use swaps its price for a USING label with its remaining time,
			// takes the grey tint and loses its collider. Other slots restore all of these,
			// because slots are reused across pages.
			if (GetMyDecoratingId() == j + firstIndex)
			{
				m_PriceLabel[j].SetActive(false);
				m_SoldOutLabel[j].SetActive(true);
				m_SoldOutTexts[j].SetText(GameString.GetString("USING"));
				m_SoldOutRemainTimeTexts[j].SetText(GameController.sInstance.ConvertTimer(GetMyDecoratingRemainTime()));
				m_Icon[j].color = BLANK_COLOR;
				m_ButtonCollider[j].enabled = false;
			}
			else
			{
				m_PriceLabel[j].SetActive(true);
				m_SoldOutLabel[j].SetActive(false);
				m_SoldOutTexts[j].SetText(string.Empty);
				m_Icon[j].color = Color.white;
				m_ButtonCollider[j].enabled = true;
			}
			m_ButtonObjects[j].SetActive(true);
		}
	}

	private void AdjustPriceLabelSize(int index)
	{
		// The length includes the comma separators from Number2StringComma, e.g. 1,000 has 5
		// characters and picks width 125 and offset -65; the tables cover lengths 1 to 7.
		int length = m_PriceTexts[index].text.Length;
		m_PriceLabelSprite[index].width = m_PriceLabelWidth[length - 1];
		m_CoinIcon[index].transform.localPosition = m_CoinIconPosition[length - 1];
	}

	private void SetUpPageButton(int pageIndex)
	{
		m_PagePrevButton.SetActive(true);
		m_PageNextButton.SetActive(true);
		// On a single-page list both checks hold and both buttons are hidden.
		if (pageIndex == 0)
		{
			m_PagePrevButton.SetActive(false);
		}
		if (pageIndex == m_MaxPageIndex)
		{
			m_PageNextButton.SetActive(false);
		}
	}

	private void FetchLatestIslandInfo()
	{
		WebRequest.sInstance.GetMyIsland(delegate(FriendMyIslandModel friendMyIslandModel)
		{
			// Copies the server's fireworks and friend data into the player's island info, which
			// GetMyDecoratingId and GetMyDecoratingRemainTime read.
			PlayerController.sInstance.m_MyIslandInfo.fireworks = friendMyIslandModel.myIsland.fireworks;
			PlayerController.sInstance.m_MyIslandInfo.friendDetail = friendMyIslandModel.myIsland.friendDetail;
			SetUpItems(0);
		}, delegate
		{
			StartCoroutine(_CloseDialog());
		});
	}

	private int GetMyDecoratingId()
	{
		int result = -1;
		// Stays -1 when no decoration is on, which matches no catalogue index.
		if (PlayerController.sInstance.m_MyIslandInfo.fireworks.on)
		{
			result = PlayerController.sInstance.m_MyIslandInfo.fireworks.typeId;
		}
		return result;
	}

	private int GetMyDecoratingRemainTime()
	{
		// Returns 0 whenever the player, the island info or the fireworks data is missing.
		if (PlayerController.sInstance == null)
		{
			return 0;
		}
		FriendListInfoModel myIslandInfo = PlayerController.sInstance.m_MyIslandInfo;
		if (myIslandInfo == null || myIslandInfo.fireworks == null)
		{
			return 0;
		}
		return myIslandInfo.fireworks.limit;
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
