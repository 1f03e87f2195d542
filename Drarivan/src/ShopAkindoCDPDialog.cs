/*
 * Drives a shop dialog in which the player picks one decoration part per genre for a selected
 * custom deco item, previews the combination and pays ruby for parts they do not own. SetUI must
 * run first: it loads the item's genre info and fills the per-genre state (enabled parts, current
 * choice, whether the player has chosen). The tap handlers all read and update that state by genre
 * index. Whether m_SelectCDP is null decides between new mode, which places a fresh object, and
 * edit mode, which changes the parts of an existing one. ModeChange switches between the select,
 * result and use-ruby panels, and the ruby path ends with a server purchase request.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Drarivan;

public class ShopAkindoCDPDialog : DialogBase
{
	/// <summary>
	/// Instantiated once on the first edit-mode SetUI and kept. Later edit-mode calls scale it to
	/// one and new-mode calls scale it to zero.
	/// </summary>
	[SerializeField]
	private GameObject m_NyasuRightPrefab;

	/// <summary>
	/// Applied to every item button by ClearItemFrameColor.
	/// </summary>
	[SerializeField]
	private Color m_ItemFrameDefaultColor;

	/// <summary>
	/// Applied only to the button of the current part, and only once its genre has been chosen.
	/// </summary>
	[SerializeField]
	private Color m_ItemFrameSelectedColor;

	/// <summary>
	/// Indexed by genre index. SetUI needs at least as many entries as the item has genres.
	/// </summary>
	[SerializeField]
	private List<TabButtonParts> m_TabButtonList;

	[SerializeField]
	private Transform m_ItemButtonParent;

	[SerializeField]
	private GameObject m_ItemButtonPrefab;

	/// <summary>
	/// Indexed by a button's order among enabled parts, wrapped by the list count. With four
	/// entries, the fifth enabled part reuses the first position, so each page fills the same
	/// slots.
	/// </summary>
	[SerializeField]
	private List<Vector3> m_ItemButtonPosition = new List<Vector3>();

	/// <summary>
	/// Reset to 0 by SetUI and by genre changes, and moved by one per page-arrow tap.
	/// </summary>
	private int m_ItemButtonPageIndex;

	/// <summary>
	/// Only ever grows. Entry k is the button for object slot k of whichever genre is shown, so it
	/// stays aligned with m_EnableGenreItem parts.
	/// </summary>
	private List<ItemButtonParts> m_ItemButtonList = new List<ItemButtonParts>();

	/// <summary>
	/// Parallel to m_ResultPriceList. Row i of both shows the i-th part that has to be bought.
	/// </summary>
	[SerializeField]
	private List<ItemButtonParts> m_ResultItemList;

	[SerializeField]
	private Transform m_SelectItemResult;

	/// <summary>
	/// Chosen by Util.Sqrt of the item's DiamondSide, minus one. If Util.Sqrt returns 2, the second
	/// entry sets the preview position and scale.
	/// </summary>
	[SerializeField]
	private List<SelectItemResultParam> m_SelectItemResultParam;

	[SerializeField]
	private ButtonManager m_SelectItemLeftArrow;

	[SerializeField]
	private ButtonManager m_SelectItemRightArrow;

	[SerializeField]
	private SelectModeParts m_SelectModeParts;

	[SerializeField]
	private List<PriceParts> m_ResultPriceList;

	[SerializeField]
	private ResultModeParts m_ResultModeParts;

	[SerializeField]
	private UseRubyModeParts m_UseRubyModeParts;

	[SerializeField]
	private Transform m_ResultBox;

	[SerializeField]
	private GameObject m_SelectMode;

	[SerializeField]
	private GameObject m_ResultMode;

	[SerializeField]
	private GameObject m_UseRubyMode;

	/// <summary>
	/// Genre tab currently shown. Every handler indexes the per-genre lists with it.
	/// </summary>
	private int m_GenreInex;

	private ItemList m_SelectItem;

	private CustomDecoPartsObject m_SelectCDP;

	private CustomDecoPartsInfo m_ObjectInfo;

	/// <summary>
	/// One entry per genre, holding the part currently previewed, or ItemList.NONE when there is
	/// nothing to take.
	/// </summary>
	private List<ItemList> m_SelectedParts = new List<ItemList>();

	/// <summary>
	/// Parallel to m_SelectedParts. It gates the stamp animation and the frame highlight, and in
	/// new mode the Yes button refuses to proceed while any entry is false.
	/// </summary>
	private List<bool> m_HasSelectedInGenre = new List<bool>();

	private GameObject m_NyasuRight;

	/// <summary>
	/// Per genre and per object slot: the part and whether it may be picked (owned, sold for this
	/// item, or already attached in edit mode).
	/// </summary>
	private List<EnableGenreItem> m_EnableGenreItem = new List<EnableGenreItem>();

	/// <summary>
	/// Preview objects keyed by prefab name. Each is instantiated once and then only toggled on and
	/// off.
	/// </summary>
	private Dictionary<string, GameObject> m_ResultBoxParts = new Dictionary<string, GameObject>();

	private static int MAX_ITEM_IN_PAGE = 4;

	/// <summary>
	/// Resets all selection state for a new item and picks the starting parts. In new mode with
	/// nothing in the shop count, each genre starts on its first enabled part, unconfirmed. With a
	/// shop count, it starts on the first owned part, confirmed. In edit mode it starts on the
	/// object's current sub-objects, confirmed.
	/// </summary>
	public void SetUI(ItemList selectItem, CustomDecoPartsObject selectCDP)
	{
		m_SelectItem = selectItem;
		m_SelectCDP = selectCDP;
		m_ObjectInfo = GameController.sInstance.GetItemPrefab(ItemNameCache.ToStringCache(m_SelectItem)).GetComponent<CustomDecoPartsInfo>();
		m_SelectedParts = new List<ItemList>();
		m_HasSelectedInGenre.Clear();
		// Hides previews left from an earlier call. Their dictionary entries remain and are
		// reactivated by name through SetResultObject.
		foreach (Transform transform in m_ResultBox)
		{
			transform.gameObject.SetActive(false);
		}
		ModeChange(true, false, false);
		m_EnableGenreItem = GetEnableGenreItem(m_ObjectInfo);
		m_ItemButtonPageIndex = 0;
		// Taken when some genre has no enabled part. On this path UpdatePartsNameAndPrice and
		// UpdateTotalPrice both see IsEnableItemNothing as true and show "---", so the WHEAT
		// argument is not read.
		if (IsEnableItemNothing(m_EnableGenreItem))
		{
			SetResultAllObjectHide();
			for (int k = 0; k < m_ObjectInfo.GetGenreList().Count; k++)
			{
				m_SelectedParts.Add(ItemList.NONE);
				m_HasSelectedInGenre.Add(false);
				m_TabButtonList[k].text.SetText(GameString.GetString(m_ObjectInfo.GetGenre(k).name, false));
				m_TabButtonList[k].text.AdjustWidthTextSize(180f, 12f);
				m_TabButtonList[k].stamp.Stop();
				m_TabButtonList[k].stamp.gameObject.SetActive(false);
			}
			m_GenreInex = 0;
			ClearItemFrameColor();
			SetUICustomParts(m_ObjectInfo, m_ItemButtonPageIndex, m_GenreInex);
			UpdatePartsNameAndPrice(m_GenreInex, ItemList.WHEAT);
			UpdateTotalPrice();
		}
		else
		{
			// The base preview is the prefab named after the item with "_BASE" appended. Part
			// previews are layered over it inside m_ResultBox.
			SetResultObject(selectItem.ToString() + "_BASE", true);
			for (int l = 0; l < m_ObjectInfo.GetGenreList().Count; l++)
			{
				// This default is previewed but left unconfirmed, so no frame is highlighted and
				// no stamp is shown until the player taps a part.
				ItemList firstEnable = m_EnableGenreItem[l].GetFirstEnable();
				m_SelectedParts.Add(firstEnable);
				m_HasSelectedInGenre.Add(false);
				m_TabButtonList[l].text.SetText(GameString.GetString(m_ObjectInfo.GetGenre(l).name, false));
				m_TabButtonList[l].text.AdjustWidthTextSize(180f, 12f);
				m_TabButtonList[l].stamp.Stop();
				m_TabButtonList[l].stamp.gameObject.SetActive(false);
				SetResultObject(ItemNameCache.ToStringCache(firstEnable), true);
			}
			int resultParamIndex = Util.Sqrt(GameController.GetItemParam(m_SelectItem).DiamondSide) - 1;
			m_SelectItemResult.localPosition = m_SelectItemResultParam[resultParamIndex].position;
			m_SelectItemResult.localScale = new Vector3(m_SelectItemResultParam[resultParamIndex].scale, m_SelectItemResultParam[resultParamIndex].scale, 1f);
			int shopItemCount = CustomDecoPartsUtil.GetShopItemCount(m_SelectItem);
			// New mode with a shop count of zero keeps the first-enabled defaults unconfirmed. The
			// player must then tap a part in every genre before Yes is accepted.
			if (IsNewMode() && shopItemCount == 0)
			{
				m_GenreInex = 0;
				ClearItemFrameColor();
				UpdatePartsNameAndPrice(m_GenreInex, m_EnableGenreItem[m_GenreInex].GetFirstEnable());
				UpdateTotalPrice();
				SetUICustomParts(m_ObjectInfo, m_ItemButtonPageIndex, m_GenreInex);
				SetTabButtonScale(m_GenreInex);
				if (m_NyasuRight != null)
				{
					m_NyasuRight.transform.localScale = Vector3.zero;
				}
				return;
			}
			// The first owned part replaces the default in each genre. The old preview is hidden
			// before the new one is shown, so when both are the same item it stays visible. A
			// genre with no owned part gets ItemList.NONE.
			if (IsNewMode() && 0 < shopItemCount)
			{
				for (int m = 0; m < m_ObjectInfo.GetGenreList().Count; m++)
				{
					ItemList itemList = m_SelectedParts[m];
					m_SelectedParts[m] = GetFirstHavePartIndex(m_ObjectInfo, m);
					ItemList itemList2 = m_SelectedParts[m];
					m_HasSelectedInGenre[m] = true;
					SetResultObject(ItemNameCache.ToStringCache(itemList), false);
					SetResultObject(ItemNameCache.ToStringCache(itemList2), true);
					m_TabButtonList[m].stamp.gameObject.SetActive(true);
				}
				m_GenreInex = 0;
				SetUICustomParts(m_ObjectInfo, m_ItemButtonPageIndex, m_GenreInex);
				SetItemFrameColor(m_GenreInex, m_SelectedParts[m_GenreInex]);
				UpdatePartsNameAndPrice(m_GenreInex, m_SelectedParts[m_GenreInex]);
				UpdateTotalPrice();
				SetTabButtonScale(m_GenreInex);
				if (m_NyasuRight != null)
				{
					m_NyasuRight.transform.localScale = Vector3.zero;
				}
				return;
			}
			// Edit mode: each genre starts on the part the existing object already carries at that
			// genre index.
			for (int n = 0; n < m_ObjectInfo.GetGenreList().Count; n++)
			{
				ItemList itemList3 = m_SelectedParts[n];
				m_SelectedParts[n] = m_SelectCDP.GetSubObjectsID(n);
				ItemList itemList4 = m_SelectedParts[n];
				m_HasSelectedInGenre[n] = true;
				SetResultObject(ItemNameCache.ToStringCache(itemList3), false);
				SetResultObject(ItemNameCache.ToStringCache(itemList4), true);
				m_TabButtonList[n].stamp.gameObject.SetActive(true);
			}
			m_GenreInex = 0;
			SetUICustomParts(m_ObjectInfo, m_ItemButtonPageIndex, m_GenreInex);
			SetItemFrameColor(m_GenreInex, m_SelectedParts[m_GenreInex]);
			UpdatePartsNameAndPrice(m_GenreInex, m_SelectedParts[m_GenreInex]);
			UpdateTotalPrice();
			SetTabButtonScale(m_GenreInex);
			// The instance is parented to the dialog and moved to z -10 once. Later calls only
			// change its scale.
			if (m_NyasuRight == null)
			{
				m_NyasuRight = UnityEngine.Object.Instantiate(m_NyasuRightPrefab);
				m_NyasuRight.transform.parent = base.transform;
				Vector3 localPosition = m_NyasuRight.transform.localPosition;
				m_NyasuRight.transform.localPosition = new Vector3(localPosition.x, localPosition.y, -10f);
			}
			m_NyasuRight.transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// The tab button's GameObject name must parse as a genre index. The page resets because the
	/// new genre can have fewer enabled parts.
	/// </summary>
	public void OnGenreButtonTapped(ButtonManager button)
	{
		m_ItemButtonPageIndex = 0;
		m_GenreInex = int.Parse(button.name);
		SetUICustomParts(m_ObjectInfo, m_ItemButtonPageIndex, m_GenreInex);
		SetItemFrameColor(m_GenreInex, m_SelectedParts[m_GenreInex]);
		UpdatePartsNameAndPrice(m_GenreInex, m_SelectedParts[m_GenreInex]);
		UpdateTotalPrice();
		SetTabButtonScale(m_GenreInex);
	}

	/// <summary>
	/// The button name is the object slot index assigned in GenerateItemButtonParts, which maps
	/// directly into the current genre's parts.
	/// </summary>
	public void OnPartsButtonTapped(ButtonManager button)
	{
		ItemList itemList = m_SelectedParts[m_GenreInex];
		ItemList item = m_EnableGenreItem[m_GenreInex].parts[int.Parse(button.name)].item;
		// The stamp animation plays only on the first confirmation in a genre. Later taps leave
		// the stamp as it is.
		if (!m_HasSelectedInGenre[m_GenreInex])
		{
			m_TabButtonList[m_GenreInex].stamp.gameObject.SetActive(true);
			m_TabButtonList[m_GenreInex].stamp.Play("StampNormal");
		}
		// Set before SetItemFrameColor, which highlights only confirmed genres.
		m_HasSelectedInGenre[m_GenreInex] = true;
		// The old preview is hidden before the new one is shown. When the same part is tapped
		// again, it ends up visible.
		SetResultObject(ItemNameCache.ToStringCache(itemList), false);
		SetResultObject(ItemNameCache.ToStringCache(item), true);
		UpdatePartsNameAndPrice(m_GenreInex, item);
		SetItemFrameColor(m_GenreInex, item);
		// Stored before UpdateTotalPrice, which reads m_SelectedParts.
		m_SelectedParts[m_GenreInex] = item;
		UpdateTotalPrice();
	}

	/// <summary>
	/// ButtonNo 0 moves forward and any other value moves back. The page index is not clamped here;
	/// SetUICustomParts hides the arrow that would leave the page range.
	/// </summary>
	public void OnPageButtonTapped(ButtonManager button)
	{
		if (button.ButtonNo == 0)
		{
			m_ItemButtonPageIndex++;
		}
		else
		{
			m_ItemButtonPageIndex--;
		}
		SetUICustomParts(m_ObjectInfo, m_ItemButtonPageIndex, m_GenreInex);
	}

	public void OnMainButtonTapped(ButtonManager button)
	{
		if (IsNewMode())
		{
			if ("YesButton" == button.name)
			{
				// A genre left on its unconfirmed default blocks the purchase, and a caution text
				// is shown for ten seconds.
				if (m_HasSelectedInGenre.Any((bool c) => !c))
				{
					UIController.OpenCommonTextDialog(GameString.GetString("CDPCAUTION1", false), 10f);
					return;
				}
				List<ItemList> subObjects = new List<ItemList>();
				List<ItemList> notEnough = new List<ItemList>();
				for (int i = 0; i < m_ObjectInfo.GetGenreList().Count; i++)
				{
					subObjects.Add(m_SelectedParts[i]);
					// A part with a count of zero or less has to be bought with ruby. With none
					// missing, the object is generated at once; otherwise the result panel lists
					// what is missing.
					if (PlayerController.GetItemCount(m_SelectedParts[i]) <= 0)
					{
						notEnough.Add(m_SelectedParts[i]);
					}
				}
				if (notEnough.Count == 0)
				{
					StartMoveMode(subObjects, notEnough);
				}
				else
				{
					SetUpResultMode(notEnough);
				}
			}
			else
			{
				UIController.CloseShopAkindoCDPDialog();
			}
		}
		else if ("YesButton" == button.name)
		{
			// Edit mode: parts already on the object are skipped. The others are split into owned
			// parts and parts that still have to be bought.
			List<ItemList> subObjects = new List<ItemList>();
			List<ItemList> notEnough = new List<ItemList>();
			List<ItemList> ownedParts = new List<ItemList>();
			for (int i = 0; i < m_ObjectInfo.GetGenreList().Count; i++)
			{
				subObjects.Add(m_SelectedParts[i]);
				if (m_SelectCDP.IsSubObjectsContain(m_SelectedParts[i]))
				{
					continue;
				}
				if (0 < PlayerController.GetItemCount(m_SelectedParts[i]))
				{
					ownedParts.Add(m_SelectedParts[i]);
				}
				else
				{
					notEnough.Add(m_SelectedParts[i]);
				}
			}
			if (notEnough.Count == 0)
			{
				// The object is regenerated only when at least one owned part differs from its
				// current parts. With no changes, the dialog just confirms and closes.
				if (0 < ownedParts.Count)
				{
					GameController.sInstance.RegenerateCDPSub(m_SelectCDP, m_SelectItem, subObjects, false);
				}
				TouchController.sInstance.OnPushDecideButton();
				UIController.CloseShopAkindoCDPDialog();
			}
			else
			{
				SetUpResultMode(notEnough);
			}
		}
		else
		{
			if (IsEditMode())
			{
				TouchController.sInstance.OnPushCancelButton();
			}
			UIController.CloseShopAkindoCDPDialog();
		}
	}

	/// <summary>
	/// New mode goes straight to generation with the missing list. Edit mode goes through the
	/// use-ruby panel first. Any other button returns to the select panel.
	/// </summary>
	public void OnResultButtonTapped(ButtonManager button)
	{
		if (IsNewMode())
		{
			if ("BuyButton" == button.name)
			{
				List<ItemList> subObjects = new List<ItemList>();
				List<ItemList> notEnough = new List<ItemList>();
				for (int i = 0; i < m_ObjectInfo.GetGenreList().Count; i++)
				{
					subObjects.Add(m_SelectedParts[i]);
					if (PlayerController.GetItemCount(m_SelectedParts[i]) <= 0)
					{
						notEnough.Add(m_SelectedParts[i]);
					}
				}
				// The missing parts are passed along to GenerateCDP together with the full part
				// list.
				StartMoveMode(subObjects, notEnough);
			}
			else
			{
				ModeChange(true, false, false);
			}
		}
		else if ("BuyButton" == button.name)
		{
			ModeChange(false, false, true);
		}
		else
		{
			ModeChange(true, false, false);
		}
	}

	/// <summary>
	/// Any button other than BuyButton goes back to the result panel.
	/// </summary>
	public void OnUseRubyButtonTapped(ButtonManager button)
	{
		if ("BuyButton" != button.name)
		{
			ModeChange(false, true, false);
			return;
		}
		List<ItemList> subObject = new List<ItemList>();
		List<ItemList> list = new List<ItemList>();
		List<ItemList> list2 = new List<ItemList>();
		List<ItemList> list3 = new List<ItemList>();
		// Parts the object already carries go to list2, owned parts to list3, and parts to buy to
		// list. Only the parts to buy are priced in the request.
		for (int i = 0; i < m_ObjectInfo.GetGenreList().Count; i++)
		{
			subObject.Add(m_SelectedParts[i]);
			if (m_SelectCDP.IsSubObjectsContain(m_SelectedParts[i]))
			{
				list2.Add(m_SelectedParts[i]);
			}
			else if (0 < PlayerController.GetItemCount(m_SelectedParts[i]))
			{
				list3.Add(m_SelectedParts[i]);
			}
			else
			{
				list.Add(m_SelectedParts[i]);
			}
		}
		// One model for the base item and one per missing part, each with a count of one.
		Drarivan.Models.BuyItemModel baseModel = new Drarivan.Models.BuyItemModel(m_SelectItem, 1);
		List<ItemList> notEnough = list;
		List<Drarivan.Models.BuyItemModel> partsModel = new List<Drarivan.Models.BuyItemModel>();
		for (int j = 0; j < notEnough.Count; j++)
		{
			partsModel.Add(new Drarivan.Models.BuyItemModel(notEnough[j], 1));
		}
		// The same models are sent twice: first with the flag false, then, only after that
		// succeeds, with the flag true. A failure of the first request shows the network error and
		// reports a ruby purchase failure.
		new Drarivan.Models.Apis.BuyBuilding(baseModel, partsModel, false).Request(delegate(Error errorCheck, Drarivan.Models.Null resultCheck)
		{
			if (errorCheck.hasError)
			{
				UIController.OpenErrorDialogByNetwork(errorCheck);
				UIController.GetDialog<UseRubyDialog>("DialogUseRuby").ResetDoubleTouch();
				TouchController.sInstance.PurchaseRubyFailure();
			}
			else
			{
				// Each bought part is added to the local inventory before the regeneration, so the
				// object is built from parts the player now holds.
				for (int k = 0; k < notEnough.Count; k++)
				{
					PlayerController.AddItemCount(notEnough[k], 1);
				}
				AutoSave.SaveWhenNextFrame(true);
				Native.TrackPageView("/USERUBY/" + ItemNameCache.ToStringCache(baseModel.item));
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.RubyEnter);
				GameController.sInstance.RegenerateCDPSub(m_SelectCDP, m_SelectItem, subObject, false);
				TouchController.sInstance.OnPushDecideButton();
				UIController.CloseShopAkindoCDPDialog();
				// Whether this second request succeeds or fails, the use-ruby dialog's
				// double-touch guard is reset.
				new Drarivan.Models.Apis.BuyBuilding(baseModel, partsModel, true).Request(delegate(Error errorUse, Drarivan.Models.Null resultUse)
				{
					if (errorUse.hasError)
					{
						UIController.GetDialog<UseRubyDialog>("DialogUseRuby").ResetDoubleTouch();
					}
					else
					{
						UIController.GetDialog<UseRubyDialog>("DialogUseRuby").ResetDoubleTouch();
					}
				});
			}
		});
	}

	/// <summary>
	/// Runs every frame. An icon is shown only after its sprite has finished loading and
	/// NotifyBlitComplete returns true, which hides icons still being loaded asynchronously.
	/// </summary>
	private void Update()
	{
		base.Update();
		for (int i = 0; i < m_ItemButtonList.Count; i++)
		{
			if (m_ItemButtonList[i].item.IsLoadComplete())
			{
				if (DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_ItemButtonList[i].item))
				{
					m_ItemButtonList[i].item.GetComponent<MeshRenderer>().enabled = true;
				}
				else
				{
					m_ItemButtonList[i].item.GetComponent<MeshRenderer>().enabled = false;
				}
			}
			else
			{
				m_ItemButtonList[i].item.GetComponent<MeshRenderer>().enabled = false;
			}
		}
		for (int j = 0; j < m_ResultItemList.Count; j++)
		{
			if (m_ResultItemList[j].item.IsLoadComplete())
			{
				if (DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_ResultItemList[j].item))
				{
					m_ResultItemList[j].item.GetComponent<MeshRenderer>().enabled = true;
				}
				else
				{
					m_ResultItemList[j].item.GetComponent<MeshRenderer>().enabled = false;
				}
			}
			else
			{
				m_ResultItemList[j].item.GetComponent<MeshRenderer>().enabled = false;
			}
		}
	}

	/// <summary>
	/// New mode and edit mode are told apart only by whether SetUI received a
	/// CustomDecoPartsObject.
	/// </summary>
	private bool IsNewMode()
	{
		return m_SelectCDP == null;
	}

	public bool IsEditMode()
	{
		return m_SelectCDP != null;
	}

	/// <summary>
	/// Names the button with its index so OnPartsButtonTapped can parse it back. Tap callbacks go
	/// to this dialog's GameObject. The prefab must contain children named Sprite, Frame,
	/// CountSprite, CountSprite/CountText and Now.
	/// </summary>
	private ItemButtonParts GenerateItemButtonParts(int i)
	{
		GameObject buttonObject = UnityEngine.Object.Instantiate(m_ItemButtonPrefab);
		buttonObject.transform.parent = m_ItemButtonParent;
		buttonObject.transform.name = string.Empty + i;
		buttonObject.transform.localPosition = Vector3.zero;
		ButtonManager buttonManager = buttonObject.GetComponent<ButtonManager>();
		buttonManager.CallBackClass = base.gameObject;
		return new ItemButtonParts
		{
			parent = buttonObject.transform,
			item = buttonObject.transform.FindChild("Sprite").GetComponent<exSprite>(),
			frame = buttonObject.transform.FindChild("Frame").GetComponent<exSpriteBorder>(),
			countSprite = buttonObject.transform.FindChild("CountSprite").GetComponent<exSprite>(),
			countText = buttonObject.transform.FindChild("CountSprite/CountText").GetComponent<TextMeshHelper>(),
			now = buttonObject.transform.FindChild("Now").GetComponent<exSprite>()
		};
	}

	/// <summary>
	/// Creates any missing buttons for the genre and hides them all. It then sets up each enabled
	/// slot's icon, count badge or "now" marker, shows only the slots on the requested page, and
	/// sets the arrows for that page.
	/// </summary>
	private void SetUICustomParts(CustomDecoPartsInfo target, int pageIndex, int genreIndex)
	{
		if (m_ItemButtonList.Count < m_ObjectInfo.GetGenreList()[genreIndex].objects.Count)
		{
			for (int k = 0; k < m_ObjectInfo.GetGenreList()[genreIndex].objects.Count; k++)
			{
				if (m_ItemButtonList.Count <= k)
				{
					m_ItemButtonList.Add(GenerateItemButtonParts(k));
				}
			}
		}
		for (int l = 0; l < m_ItemButtonList.Count; l++)
		{
			m_ItemButtonList[l].parent.gameObject.SetActive(false);
		}
		int enabledIndex = 0;
		for (int m = 0; m < m_ObjectInfo.GetGenreList()[genreIndex].objects.Count; m++)
		{
			if (!m_EnableGenreItem[genreIndex].parts[m].isEnable)
			{
				m_ItemButtonList[m].parent.gameObject.SetActive(false);
				continue;
			}
			ItemList item = m_EnableGenreItem[genreIndex].parts[m].item;
			m_ItemButtonList[m].parent.gameObject.SetActive(true);
			// The position comes from the order among enabled parts, not from the slot index, so
			// disabled parts leave no gaps.
			m_ItemButtonList[m].parent.localPosition = m_ItemButtonPosition[enabledIndex % m_ItemButtonPosition.Count];
			enabledIndex++;
			SpriteUtility.SpriteInfo spriteInfo = SpriteUtility.GetSpriteInfo(m_ItemButtonList[m].item, item);
			if (spriteInfo != null)
			{
				// Loading is asynchronous and the renderer starts disabled. Update turns the
				// renderer on once the load completes.
				m_ItemButtonList[m].item.loadAsync = true;
				m_ItemButtonList[m].item.dynamicAtlasAutoLoad = false;
				m_ItemButtonList[m].item.CancelLoad();
				m_ItemButtonList[m].item.SetSprite(spriteInfo.atlas, spriteInfo.index, false);
				m_ItemButtonList[m].item.GetComponent<MeshRenderer>().enabled = false;
				m_ItemButtonList[m].item.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.MIDDLE);
				m_ItemButtonList[m].item.scale = new Vector2(GameController.GetItemParam(item).IconScaleX, GameController.GetItemParam(item).IconScaleY);
			}
			// In edit mode the part already on the object shows the "now" marker instead of a
			// count.
			if (IsEditMode() && m_SelectCDP.IsSubObjectsContain(item))
			{
				m_ItemButtonList[m].countSprite.gameObject.SetActive(false);
				m_ItemButtonList[m].now.gameObject.SetActive(true);
				continue;
			}
			int itemCount = PlayerController.GetItemCount(item);
			m_ItemButtonList[m].now.gameObject.SetActive(false);
			if (1 <= itemCount)
			{
				m_ItemButtonList[m].countSprite.gameObject.SetActive(true);
				m_ItemButtonList[m].countText.SetText(itemCount.ToString());
			}
			else
			{
				m_ItemButtonList[m].countSprite.gameObject.SetActive(false);
			}
		}
		// Example: with six enabled parts on page 1, enabled parts 4 to 7 are in range, so the
		// fifth and sixth are shown. Their positions come from the wrap-around above.
		int firstIndexInPage = pageIndex * MAX_ITEM_IN_PAGE;
		int lastIndexInPage = firstIndexInPage + (MAX_ITEM_IN_PAGE - 1);
		int enabledCount = 0;
		for (int n = 0; n < m_ObjectInfo.GetGenreList()[genreIndex].objects.Count; n++)
		{
			if (m_EnableGenreItem[genreIndex].parts[n].isEnable)
			{
				if (firstIndexInPage <= enabledCount && enabledCount <= lastIndexInPage)
				{
					m_ItemButtonList[n].parent.gameObject.SetActive(true);
				}
				else
				{
					m_ItemButtonList[n].parent.gameObject.SetActive(false);
				}
				enabledCount++;
			}
		}
		// Example: six enabled parts give (6-1)/4 = 1, so two pages. With no enabled parts, C#
		// integer division gives -1/4 = 0, so both arrows are hidden.
		int lastPage = (enabledCount - 1) / MAX_ITEM_IN_PAGE;
		if (pageIndex == 0 && lastPage == 0)
		{
			m_SelectItemLeftArrow.gameObject.SetActive(false);
			m_SelectItemRightArrow.gameObject.SetActive(false);
		}
		else if (pageIndex == 0 && pageIndex < lastPage)
		{
			m_SelectItemLeftArrow.gameObject.SetActive(false);
			m_SelectItemRightArrow.gameObject.SetActive(true);
		}
		else if (pageIndex != 0 && pageIndex == lastPage)
		{
			m_SelectItemLeftArrow.gameObject.SetActive(true);
			m_SelectItemRightArrow.gameObject.SetActive(false);
		}
		else
		{
			m_SelectItemLeftArrow.gameObject.SetActive(true);
			m_SelectItemRightArrow.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Keeps the genre's object order, so a part's index here equals its button index. A part is
	/// enabled if the player owns it, if it is sold for this item, or if, in edit mode, it is
	/// already attached.
	/// </summary>
	private List<EnableGenreItem> GetEnableGenreItem(CustomDecoPartsInfo target)
	{
		List<EnableGenreItem> enableGenreItems = new List<EnableGenreItem>();
		for (int i = 0; i < m_ObjectInfo.GetGenreList().Count; i++)
		{
			enableGenreItems.Add(new EnableGenreItem());
			enableGenreItems[i].parts = new List<EnableGenreItem.EnablePartsItem>();
			for (int j = 0; j < m_ObjectInfo.GetGenreList()[i].objects.Count; j++)
			{
				ItemList itemNameByName = GameController.GetItemNameByName(target.GetGenre(i).objects[j]);
				if (0 < PlayerController.GetItemCount(itemNameByName) || CustomDecoPartsUtil.IsSell(m_SelectItem, itemNameByName) || (IsEditMode() && m_SelectCDP.IsSubObjectsContain(itemNameByName)))
				{
					enableGenreItems[i].parts.Add(new EnableGenreItem.EnablePartsItem(itemNameByName, true));
				}
				else
				{
					enableGenreItems[i].parts.Add(new EnableGenreItem.EnablePartsItem(itemNameByName, false));
				}
			}
		}
		return enableGenreItems;
	}

	/// <summary>
	/// Returns true as soon as any genre has a null or empty part list or no enabled part. It
	/// returns false when there are no genres at all.
	/// </summary>
	private bool IsEnableItemNothing(List<EnableGenreItem> enableGenreItem)
	{
		for (int i = 0; i < enableGenreItem.Count; i++)
		{
			if (enableGenreItem[i].parts == null || enableGenreItem[i].parts.Count == 0)
			{
				return true;
			}
			int enableCount = 0;
			for (int j = 0; j < enableGenreItem[i].parts.Count; j++)
			{
				if (enableGenreItem[i].parts[j].isEnable)
				{
					enableCount++;
				}
			}
			if (enableCount == 0)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Looks only at ownership, in genre order. Returns ItemList.NONE if nothing in the genre is
	/// owned.
	/// </summary>
	private ItemList GetFirstHavePartIndex(CustomDecoPartsInfo target, int genreIndex)
	{
		for (int i = 0; i < m_ObjectInfo.GetGenreList()[genreIndex].objects.Count; i++)
		{
			ItemList itemNameByName = GameController.GetItemNameByName(target.GetGenre(genreIndex).objects[i]);
			if (0 < PlayerController.GetItemCount(itemNameByName))
			{
				return itemNameByName;
			}
		}
		return ItemList.NONE;
	}

	/// <summary>
	/// Fills at most m_ResultItemList.Count rows. Further missing parts are neither shown nor added
	/// to the total, which is written to both the result and the use-ruby panels.
	/// </summary>
	private void SetUpResultMode(List<ItemList> notEnough)
	{
		ModeChange(false, true, false);
		int totalPrice = 0;
		for (int i = 0; i < m_ResultItemList.Count; i++)
		{
			if (i < notEnough.Count)
			{
				int genreIndexFromParts = m_ObjectInfo.GetGenreIndexFromParts(notEnough[i]);
				// A part with no genre ends the method here, leaving later rows and both totals as
				// they were.
				if (genreIndexFromParts == -1)
				{
					return;
				}
				m_ResultItemList[i].parent.transform.localPosition = new Vector3(0f, GetResultPricePosition(notEnough.Count, i), -1f);
				m_ResultItemList[i].parent.gameObject.SetActive(true);
				SpriteUtility.SpriteInfo spriteInfo = SpriteUtility.GetSpriteInfo(m_ResultItemList[i].item, notEnough[i]);
				if (spriteInfo != null)
				{
					m_ResultItemList[i].item.loadAsync = true;
					m_ResultItemList[i].item.dynamicAtlasAutoLoad = false;
					m_ResultItemList[i].item.CancelLoad();
					m_ResultItemList[i].item.SetSprite(spriteInfo.atlas, spriteInfo.index, false);
					m_ResultItemList[i].item.GetComponent<MeshRenderer>().enabled = false;
					m_ResultItemList[i].item.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.MIDDLE);
					// Result icons are drawn at 0.6 of the item's icon scale.
					m_ResultItemList[i].item.scale = new Vector2(GameController.GetItemParam(notEnough[i]).IconScaleX * 0.6f, GameController.GetItemParam(notEnough[i]).IconScaleY * 0.6f);
				}
				int rubyPriceAfterFixed = GameController.GetRubyPriceAfterFixed(notEnough[i]);
				m_ResultPriceList[i].parent.gameObject.SetActive(true);
				m_ResultPriceList[i].name.SetText(GameString.GetString(m_ObjectInfo.GetGenre(genreIndexFromParts).name, false));
				m_ResultPriceList[i].price.SetText(rubyPriceAfterFixed.ToString());
				totalPrice += rubyPriceAfterFixed;
			}
			else
			{
				m_ResultItemList[i].parent.gameObject.SetActive(false);
				m_ResultPriceList[i].parent.gameObject.SetActive(false);
			}
		}
		m_ResultModeParts.totalPrice.SetText(totalPrice.ToString());
		m_UseRubyModeParts.totalPrice.SetText(totalPrice.ToString());
	}

	/// <summary>
	/// Creates the preview on first show. Hiding a name that was never shown does nothing.
	/// </summary>
	private void SetResultObject(string name, bool isShow)
	{
		if (isShow)
		{
			if (m_ResultBoxParts.ContainsKey(name))
			{
				m_ResultBoxParts[name].SetActive(true);
			}
			else
			{
				m_ResultBoxParts.Add(name, GenerateResultObject(name));
			}
		}
		else if (m_ResultBoxParts.ContainsKey(name))
		{
			m_ResultBoxParts[name].SetActive(false);
		}
	}

	private void SetResultAllObjectHide()
	{
		foreach (KeyValuePair<string, GameObject> resultBoxPart in m_ResultBoxParts)
		{
			resultBoxPart.Value.SetActive(false);
		}
	}

	/// <summary>
	/// The instance is reset to local origin and unit scale under m_ResultBox and moved to the UI
	/// layer so the dialog's camera draws it.
	/// </summary>
	private GameObject GenerateResultObject(string name)
	{
		GameObject resultObject = UnityEngine.Object.Instantiate(GameController.sInstance.GetItemPrefab(name));
		resultObject.transform.parent = m_ResultBox;
		resultObject.transform.localPosition = Vector3.zero;
		resultObject.transform.localScale = Vector3.one;
		ChangeAllLayer(resultObject.transform);
		return resultObject;
	}

	/// <summary>
	/// There are three displays. An attached part in edit mode shows the selected mark without a
	/// price. An unowned part shows its ruby price with the Ruby icon at 0.35. An owned part shows
	/// the owned count with the shop icon at 0.6.
	/// </summary>
	private void UpdatePartsNameAndPrice(int genreIndex, ItemList partItem)
	{
		if (IsEnableItemNothing(m_EnableGenreItem))
		{
			m_SelectModeParts.name.SetText("---");
			m_SelectModeParts.selected.gameObject.SetActive(false);
			m_SelectModeParts.price.gameObject.SetActive(true);
			m_SelectModeParts.price.SetText("---");
			m_SelectModeParts.priceLabel.color = Color.white;
			m_SelectModeParts.priceIcon.gameObject.SetActive(false);
			return;
		}
		m_SelectModeParts.name.SetText(GameString.GetString(ItemNameCache.ToStringCache(partItem), false));
		for (int i = 0; i < m_ObjectInfo.GetGenreList().Count; i++)
		{
			if (IsEditMode() && m_SelectCDP.IsSubObjectsContain(partItem))
			{
				m_SelectModeParts.selected.gameObject.SetActive(true);
				m_SelectModeParts.price.gameObject.SetActive(false);
				m_SelectModeParts.priceLabel.color = new Color32(byte.MaxValue, 209, 54, byte.MaxValue);
				SpriteUtility.SetSpriteFromName3(m_SelectModeParts.priceIcon, "shop_icon_5_2", ItemMaterialType.Default);
				m_SelectModeParts.priceIcon.gameObject.SetActive(false);
				break;
			}
			if (PlayerController.GetItemCount(partItem) <= 0)
			{
				m_SelectModeParts.selected.gameObject.SetActive(false);
				m_SelectModeParts.price.gameObject.SetActive(true);
				m_SelectModeParts.price.SetText(GameController.GetRubyPriceAfterFixed(partItem).ToString());
				m_SelectModeParts.priceLabel.color = Color.white;
				SpriteUtility.SetSpriteFromName3(m_SelectModeParts.priceIcon, "Ruby", ItemMaterialType.Default);
				m_SelectModeParts.priceIcon.gameObject.SetActive(true);
				m_SelectModeParts.priceIcon.scale = new Vector2(0.35f, 0.35f);
			}
			else
			{
				m_SelectModeParts.selected.gameObject.SetActive(false);
				m_SelectModeParts.price.gameObject.SetActive(true);
				m_SelectModeParts.price.SetText(PlayerController.GetItemCount(partItem).ToString());
				m_SelectModeParts.priceLabel.color = new Color32(byte.MaxValue, 209, 54, byte.MaxValue);
				SpriteUtility.SetSpriteFromName3(m_SelectModeParts.priceIcon, "shop_icon_5_2", ItemMaterialType.Default);
				m_SelectModeParts.priceIcon.gameObject.SetActive(true);
				m_SelectModeParts.priceIcon.scale = new Vector2(0.6f, 0.6f);
			}
		}
	}

	/// <summary>
	/// Sums the ruby price of every chosen part that is neither owned nor, in edit mode, attached.
	/// Example: an owned part, an attached part and a missing part priced 50 show "50".
	/// </summary>
	private void UpdateTotalPrice()
	{
		if (IsEnableItemNothing(m_EnableGenreItem))
		{
			m_SelectModeParts.totalPrice.SetText("---");
			return;
		}
		int totalPrice = 0;
		for (int i = 0; i < m_ObjectInfo.GetGenreList().Count; i++)
		{
			if ((!IsEditMode() || !m_SelectCDP.IsSubObjectsContain(m_SelectedParts[i])) && 0 >= PlayerController.GetItemCount(m_SelectedParts[i]))
			{
				totalPrice += GameController.GetRubyPriceAfterFixed(m_SelectedParts[i]);
			}
		}
		m_SelectModeParts.totalPrice.SetText(totalPrice.ToString());
	}

	/// <summary>
	/// Recurses through every descendant, so nested renderers of the prefab also move to "Nyanko
	/// UI".
	/// </summary>
	private void ChangeAllLayer(Transform target)
	{
		target.gameObject.layer = LayerMask.NameToLayer("Nyanko UI");
		foreach (Transform item in target)
		{
			ChangeAllLayer(item);
		}
	}

	/// <summary>
	/// Each panel is set independently. Callers pass exactly one true value to show a single panel.
	/// </summary>
	private void ModeChange(bool selectMode, bool resultMode, bool useRubyMode)
	{
		m_SelectMode.SetActive(selectMode);
		m_ResultMode.SetActive(resultMode);
		m_UseRubyMode.SetActive(useRubyMode);
	}

	private void CloseUI()
	{
	}

	/// <summary>
	/// All frames are reset first, so at most one button is highlighted. The slot index from
	/// GetPartsIndexFromParts is used directly as the button index.
	/// </summary>
	private void SetItemFrameColor(int genreIndex, ItemList partItem)
	{
		int partsIndexFromParts = m_ObjectInfo.GetPartsIndexFromParts(genreIndex, partItem);
		ClearItemFrameColor();
		if (m_HasSelectedInGenre[genreIndex])
		{
			m_ItemButtonList[partsIndexFromParts].frame.color = m_ItemFrameSelectedColor;
		}
	}

	private void ClearItemFrameColor()
	{
		foreach (ItemButtonParts itemButton in m_ItemButtonList)
		{
			itemButton.frame.color = m_ItemFrameDefaultColor;
		}
	}

	/// <summary>
	/// The current tab is drawn at full size and the others at 0.8.
	/// </summary>
	private void SetTabButtonScale(int genreIndex)
	{
		for (int i = 0; i < m_TabButtonList.Count; i++)
		{
			if (i == genreIndex)
			{
				m_TabButtonList[i].parent.transform.localScale = new Vector3(1f, 1f, 1f);
			}
			else
			{
				m_TabButtonList[i].parent.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
			}
		}
	}

	/// <summary>
	/// Closes the shop dialog as well as this one once GenerateCDP has been handed the parts.
	/// </summary>
	private void StartMoveMode(List<ItemList> subObjects, List<ItemList> notEnough)
	{
		GameController.sInstance.GenerateCDP(m_SelectItem, subObjects, notEnough, false);
		UIController.CloseShopAkindoCDPDialog();
		UIController.CloseDialog("DialogSHOP");
	}

	/// <summary>
	/// Centers the rows 90 apart. For three rows, indices 0, 1 and 2 give 90, 0 and -90.
	/// </summary>
	private float GetResultPricePosition(int max, int index)
	{
		return (float)(max - 1) * 45f - (float)index * 90f;
	}

	protected override void StartOpen()
	{
	}

	protected override void Open()
	{
	}

	/// <summary>
	/// Notifies the CDP tutorial after the dialog has opened.
	/// </summary>
	protected override void FinishOpen()
	{
		Tutorial_CDP.OnShowAkindoCDPDialog();
	}

	protected override void Opened()
	{
		CheckTouch();
	}

	protected override void StartClose()
	{
		CloseUI();
	}

	protected override void Close()
	{
	}

	/// <summary>
	/// The dialog object is deactivated, not destroyed, so its previews and buttons survive for the
	/// next SetUI.
	/// </summary>
	protected override void FinishClose()
	{
		base.gameObject.SetActive(false);
	}

	protected override bool DontPlayOpenAnimation
	{
		get
		{
			return true;
		}
	}

	public override bool IsMoneyEnable()
	{
		return true;
	}

	/// <summary>
	/// Inspector bundle for one genre tab. Its stamp marks a genre the player has confirmed.
	/// </summary>
	[System.Serializable]
	public class TabButtonParts
	{
		public Transform parent;

		public TextMeshHelper text;

		public ButtonManager button;

		public exSpriteBorder color;

		public Animation stamp;
	}

	/// <summary>
	/// References to one part button's children, filled by GenerateItemButtonParts or in the
	/// inspector for result rows.
	/// </summary>
	[System.Serializable]
	public class ItemButtonParts
	{
		public Transform parent;

		public exSprite item;

		public exSpriteBorder frame;

		public exSprite countSprite;

		public TextMeshHelper countText;

		public exSprite now;
	}

	[System.Serializable]
	public class SelectItemResultParam
	{
		public Vector3 position;

		public float scale;
	}

	[System.Serializable]
	public class SelectModeParts
	{
		public TextMeshHelper name;

		public TextMeshHelper price;

		public exSpriteBorder priceLabel;

		public exSprite priceIcon;

		public GameObject selected;

		public TextMeshHelper totalPrice;
	}

	[System.Serializable]
	public class PriceParts
	{
		public Transform parent;

		public TextMeshHelper name;

		public TextMeshHelper price;
	}

	[System.Serializable]
	public class ResultModeParts
	{
		public TextMeshHelper totalPrice;
	}

	[System.Serializable]
	public class UseRubyModeParts
	{
		public TextMeshHelper totalPrice;
	}

	/// <summary>
	/// Selectability of every part in one genre, in the genre's object order.
	/// </summary>
	private class EnableGenreItem
	{
		public List<EnablePartsItem> parts;

		public EnableGenreItem()
		{
			parts = new List<EnablePartsItem>();
		}

		/// <summary>
		/// Returns ItemList.NONE when no part is enabled.
		/// </summary>
		public ItemList GetFirstEnable()
		{
			for (int i = 0; i < parts.Count; i++)
			{
				if (parts[i].isEnable)
				{
					return parts[i].item;
				}
			}
			return ItemList.NONE;
		}

		public int GetEnableCount()
		{
			int enableCount = 0;
			for (int i = 0; i < parts.Count; i++)
			{
				if (parts[i].isEnable)
				{
					enableCount++;
				}
			}
			return enableCount;
		}

		public class EnablePartsItem
		{
			public bool isEnable;

			public ItemList item;

			public EnablePartsItem(ItemList item, bool isEnable)
			{
				this.isEnable = isEnable;
				this.item = item;
			}

			/// <summary>
			/// Copies both fields from another entry.
			/// </summary>
			public EnablePartsItem(EnablePartsItem target)
			{
				isEnable = target.isEnable;
				item = target.item;
			}
		}
	}
}
