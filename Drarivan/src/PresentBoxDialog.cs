/*
 * Shows the player's pending presents in pages of m_ButtonList.Length slots, and accepts one
 * present or the whole list through WebRequest. Each accept response goes through SetPresentData
 * first, which credits currencies and items and updates the locally held id set. SetPresentInfo
 * then redraws from the returned list, and a further present-list request follows with an empty
 * callback. SetPresentInfo keeps the last list in m_PresentList, so paging can redraw by passing
 * null. Presents whose ids PlayerController already holds are hidden, and the page number wraps in
 * both directions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class PresentBoxDialog : DialogBase
{
	/// <summary>
	/// Last list received. SetPresentInfo(null) redraws from it, and accept-all builds its id
	/// string from it.
	/// </summary>
	public PresentListModel m_PresentList;
	/// <summary>
	/// Type codes read from the accept maps. SetPresentData also writes 4 and 3 into
	/// AcceptedItem.type to tag decoration and product rewards.
	/// </summary>
	public const int PRESENT_TYPE_GOLD    = 1;
	public const int PRESENT_TYPE_MONEY   = 2;
	public const int PRESENT_TYPE_PRODUCT = 3;
	public const int PRESENT_TYPE_DECO    = 4;
	public const int PRESENT_TYPE_CATCOIN = 7;

	public GameObject[] m_ButtonList;
	public GameObject m_AcceptAllButton;
	public GameObject m_PageNextButton;
	public GameObject m_PagePrevButton;

	public TextMeshHelper m_TitleText;
	public TextMeshHelper m_AcceptAllText;
	public TextMeshHelper m_EmptyText;
	public TextMeshHelper m_PageText;

	private int m_NowPageNum;
	/// <summary>
	/// Last valid page index. It is set only when the filtered list is non-empty.
	/// </summary>
	private int m_MaxPageNum;

	public override void ButtonReleased(ButtonManager iButton)
	{
		// A slot GameObject shares its name with its button, so the pressed name finds the slot
		// and the PresentDetail bound to it. The break stops after the first match.
		foreach (var button in m_ButtonList.Where(c => c.name == iButton.name))
		{
			var id = button.GetComponent<PresentDetail>().m_PresentDetail.id.ToString();
			// Passing true makes SetPresentData open the reward summary dialog.
			WebRequest.sInstance.AcceptPresent(id, (PresentListModel result) => {
				SetPresentData(result, true);
				SetPresentInfo(result);
				WebRequest.sInstance.GetPresentList((PresentListModel resultDummy) => {});
			});
			break;
		}
		
		switch(iButton.name)
		{
		case "AcceptMultiple":
			{
				string acceptIds = string.Empty;

				List<PresentDetailModel> presentList = null;
				// Prefers the full list, then the remaining list from an earlier accept. With
				// neither, only a refresh is requested and nothing is accepted.
				if(m_PresentList.list != null){
					presentList = m_PresentList.list;
				}else if(m_PresentList.acceptList.nextPresents != null){
					presentList = m_PresentList.acceptList.nextPresents;
				}else{
					WebRequest.sInstance.GetPresentList(
						(PresentListModel result) => {});
					break;
				}
				
				// Sends every id in the stored list, including ones SetPresentInfo hid because
				// they are already held locally.
				foreach(PresentDetailModel detail in presentList)
				{
					acceptIds += detail.id + ",";
				}
				// Drops the trailing comma, e.g. ids 5 and 9 give "5,9".
				acceptIds = acceptIds.TrimEnd(',');
				
				WebRequest.sInstance.AcceptPresent(
					acceptIds,
					(PresentListModel result) =>
					{
						SetPresentData(result, true);
						SetPresentInfo(result);
						WebRequest.sInstance.GetPresentList((PresentListModel resultDummy) => {});
					}
				);
			}
			break;
			
		case "PageNext":
			// Past the last page wraps to 0, e.g. with m_MaxPageNum 2, page 2 goes to page 0.
			m_NowPageNum++;
			if(m_NowPageNum > m_MaxPageNum){
				m_NowPageNum = 0;
			}
			SetPresentInfo(null);
			break;
			
		case "PagePrev":
			// Below page 0 wraps to the last page.
			m_NowPageNum--;
			if(m_NowPageNum < 0){
				m_NowPageNum = m_MaxPageNum;
			}
			SetPresentInfo(null);
			break;
			
		case "CloseButton":
			UIController.CloseDialog(base.name, GameController.sInstance.CheckPresentBox);
			break;
		}
	}
	
	/// <summary>
	/// One line of the reward summary handed to PresentGetDialog: a present type code, the item and
	/// its amount.
	/// </summary>
	public class AcceptedItem
	{
		public int type { get; set; }
		public ItemList item { get; set; }
		public int count { get; set; }
	}
	
	/// <summary>
	/// Applies an accept response in two passes. typeAcceptedNumMap carries gold, whose new total
	/// comes from result.my. typeAcceptClientNumMap carries amounts the client adds itself. A null
	/// acceptList changes nothing and opens no dialog.
	/// </summary>
	public void SetPresentData(PresentListModel result, bool showAcceptDialog = false)
	{
		List<AcceptedItem> acceptedList = new List<AcceptedItem>();
		
		if(result.acceptList != null)
		{
			// Only the gold type is handled in this map; any other type here is ignored.
			foreach (var map in result.acceptList.typeAcceptedNumMap)
			{
				switch(map.type)
				{
					case PRESENT_TYPE_GOLD:
					{
						if(result.my != null) 
						{
							acceptedList.Add(new AcceptedItem {
								type = map.type,
								item = ItemList.RUBY,
								count = map.num
							});
							// The ruby value passed is the server's total, not map.num.
							PlayerController.UpdateRuby(result.my.gold);
						}
						break;
					}
				}
			}
			
			foreach(var acceptedId in result.acceptList.acceptedIds)
			{
				PlayerController.RemovePresentId(acceptedId);
			}
			
			var itemListParam = GameController.sInstance.m_ItemList;
			foreach(var map in result.acceptList.typeAcceptClientNumMap)
			{
				switch(map.type)
				{
					case PRESENT_TYPE_MONEY:
					{
						acceptedList.Add(new AcceptedItem {
							type = map.type,
							item = ItemList.COIN,
							count = map.num
						});
						// The amount goes to both the real and the dummy money, and a money action
						// log is sent.
						PlayerController.AddMoney(map.num, false, "SetPresentData");
						PlayerController.AddDummyMoney(map.num, true);
						WebRequest.sInstance.sendGetMoneyActionLog(map.num, "Present", "none");
						break;
					}
					case PRESENT_TYPE_CATCOIN:
					{
						acceptedList.Add(new AcceptedItem {
							type = map.type,
							item = ItemList.CATCOIN,
							count = map.num
						});
						PlayerController.AddCatCoin(map.num, "Present");
						PlayerController.AddDisplayCatCoin(map.num, true);
						break;
					}
					default:
					{
						// Codes above 1000 carry an item object id as the code minus 1000, e.g.
						// 1025 looks up ObjectId 25. Other unmatched codes are skipped.
						if(map.type > 1000)
						{
							int itemId = map.type - 1000;
							ItemList listItem = ItemList.NONE;
							// If several rows share the id, the last match wins. No match leaves
							// NONE, and the item is skipped.
							foreach(var objectName in itemListParam.Param.Where(c=>c.ObjectId == itemId).Select(c => c.ObjectName))
							{
								listItem = objectName;
							}

							if(listItem == ItemList.EXP_ITEM)
							{
								acceptedList.Add(new AcceptedItem {
									type = map.type,
									item = listItem,
									count = map.num
								});

								AddExpItem(map.num);
							}
							else if(listItem != ItemList.NONE)
							{
								// Indexes Param by the ItemList value, so this relies on the rows
								// being ordered by that enum.
								var shopType = itemListParam.Param[(int)listItem].ShopType;
								if(shopType == ShopType.DECORATION
									|| shopType == ShopType.SEASON
									|| shopType == ShopType.NONSEASON
									|| shopType == ShopType.PRODUCT_MAIN
									|| shopType == ShopType.PRODUCT_SUB 
									|| shopType == ShopType.EVENT_FACILITY){
									acceptedList.Add(new AcceptedItem {
										type = PRESENT_TYPE_DECO,
										item = listItem,
										count = map.num
									});

									// Adds one box entry per unit, so 3 units make three calls
									// with count 1.
									for(int n = 0; n < map.num; n++)
									{
										PlayerController.AddBoxItemList(listItem, 1);
									}

								}else if (shopType == ShopType.EVENTBREED ||
										shopType == ShopType.UPGRADEEVENT ||
										shopType == ShopType.EASEL){
									acceptedList.Add(new AcceptedItem {
										type = PRESENT_TYPE_PRODUCT,
										item = listItem,
										count = map.num
									});
									// Adds a single box entry plus the full count.
									PlayerController.AddBoxItemList(listItem, 1);
									PlayerController.AddItemCount(listItem, map.num);
								}
								else if (shopType == ShopType.BUILDING)
								{
									// A building the player already has is neither added nor
									// listed in the summary.
									if (!FacilityUtil.HasFacility(listItem))
									{
										
										acceptedList.Add(new AcceptedItem
										{
											type = PRESENT_TYPE_PRODUCT,
											item = listItem,
											count = map.num
										});
										PlayerController.AddBoxItemList(listItem, 1);
										PlayerController.AddItemCount(listItem, map.num);
									}
								}
								else
								{
									acceptedList.Add(new AcceptedItem {
										type = PRESENT_TYPE_PRODUCT,
										item = listItem,
										count = map.num
									});
									PlayerController.AddItemCount(listItem, map.num);
									if(listItem == ItemList.ACCESSORYSHOP){
										PlayerController.AddBoxItemList(listItem, 1);
									}

									if(listItem == ItemList.PEARFUNASSYI){
										// Event currencies also add to their running-total item.
										// The on-screen counter refreshes only while that event is
										// enabled.
										PlayerController.AddItemCount(ItemList.PEARFUNASSYITOTAL, map.num);
										if(EventController.IsFunassyiPearEventEnable()){
											EventCurrencyCounterManager.sInstance.SetEventCurrencyText(PlayerController.GetItemCount(ItemList.PEARFUNASSYI).ToString());
										}
									}

									if(listItem == ItemList.PKIDSCOIN){
										PlayerController.AddItemCount(ItemList.PKIDSCOINTOTAL, map.num);
										if(EventController.IsPKidsCoinTradeEnable()){
											EventCurrencyCounterManager.sInstance.SetEventCurrencyText(PlayerController.GetItemCount(ItemList.PKIDSCOIN).ToString());
										}
									}
								}

								// Every resolved item except EXP_ITEM reaches this point,
								// including an already-owned building.
								ItemGetCountEventUtil.AddItemGetCount(listItem, map.num);
									
									ScoreEventUtil.AddItemGetCount(listItem, map.num);
							}
						}
						break;
					}
				}
			}
			// The collected counts are sent once, after every map entry is processed.
			ItemGetCountEventUtil.SendItemGetCountDate();
			ScoreEventUtil.SendItemGetCountDate();

			EventBreedUtil.UpdateEvolvedState();
			
			// These ids join the local set that SetPresentInfo uses to hide presents.
			foreach(var acceptedId in result.acceptList.acceptClientIds)
			{
				PlayerController.AddPresentId(acceptedId);
			}
			
			if ( showAcceptDialog ) UIController.OpenPresentGetDialog(acceptedList);
		}

	}

	/// <summary>
	/// Adds the amount to both the dummy and the real experience, then refreshes the experience
	/// display.
	/// </summary>
	void AddExpItem(int exp)
	{
		PlayerController.AddDummyExperience(exp);
		PlayerController.AddExperience(exp);

		UIController.UpdateDisplayExp();
	}

	protected override void StartOpen()
	{
		m_TitleText.SetTextByKeyString("PRESENT_TITLE");
		m_AcceptAllText.SetTextByKeyString("PRESENT_ACCEPT_ALL");
		m_EmptyText.SetTextByKeyString("PRESENT_EMPTY");
		
		// Each open starts from the first page.
		m_NowPageNum = 0;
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
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// A null result redraws the stored list, as paging does. All slots are hidden first, and only
	/// the slots filled for the current page are shown again.
	/// </summary>
	public void SetPresentInfo(PresentListModel result)
	{
		if(result != null){
			m_PresentList = result;
		}

		foreach(GameObject buttonObj in m_ButtonList)
		{
			buttonObj.SetActive(false);
		}

		List<PresentDetailModel> presentList = null;
		if(m_PresentList.list != null){
			presentList = m_PresentList.list;
		}else if(m_PresentList.acceptList != null){
			presentList = m_PresentList.acceptList.nextPresents;
		}
		
		if(presentList != null &&
		   presentList.Count > 0)
		{
			{
				// Held ids are removed before paging, so page positions count only the remaining
				// presents.
				var acceptedItems = PlayerController.GetPresentIds();
				presentList = presentList
					.Where(c => !(acceptedItems.Contains(c.id)))
					.ToList();
			}

			for(int i = 0; i < m_ButtonList.Length; ++i)
			{
				// Slot i on page p shows entry p*slots+i. For example, 4 slots on page 1 show
				// entries 4 to 7, and filling stops at the end of the list.
				System.Int32 pageIndex = m_NowPageNum * m_ButtonList.Length + i;
				if(pageIndex >= presentList.Count){
					break;
				}
			
				PresentDetailModel detail = presentList[pageIndex];
				ItemList item = ItemList.NONE;
				ShopType itemShopType = ShopType.NONE;
				var cnv = -1;
				// nm is tried as an item object id for the icon and the deco/product name. A
				// non-numeric nm leaves item as NONE.
				if(int.TryParse(detail.nm, out cnv))
				{
					foreach (var p in GameController.sInstance.m_ItemList.Param.Where(c => c.ObjectId == cnv))
					{
						item = p.ObjectName;
						itemShopType = p.ShopType;
					}
				}
				
				string presentName = string.Empty;
				switch(detail.type)
				{
					case "gold":
						item = ItemList.RUBY;
						// Gold shows as name plus " x" and count; money and catcoin show the count
						// followed by nm.
						presentName = (detail.nm + " x" + detail.count);
						break;

					case "money":
						item = ItemList.COIN;
						presentName = (detail.count + detail.nm);
						break;
					case "catcoin":
						item = ItemList.CATCOIN;
						presentName = (detail.count + detail.nm);
						break;
						
					case "deco":
					case "product":
						int n = -1;
						int.TryParse(detail.count, out n);
						// A count of 1, or one that fails to parse (n becomes 0), gets no suffix.
						var countText = (n <= 1 ? string.Empty : " x" + detail.count);
						presentName = GameString.GetString(item.ToString())  + countText;
						break;
						
					default:
						presentName = detail.nm;
						break;
				}

				foreach(Transform child in m_ButtonList[i].transform)
				{
					switch(child.name)
					{
						case "PresentName":
							TextMeshHelper textMesh = child.GetComponent<TextMeshHelper>();
							if (presentName != null) {
								int charCount = presentName.Length;
								// Names of up to 8 characters use size 9 and longer ones size 7.
								// From 11 characters a line break goes after the tenth, e.g. a
								// 14-character name splits into 10 and 4.
								if (charCount <= 8) {
									textMesh.m_TextMesh.characterSize = 9f;
								} else {
									textMesh.m_TextMesh.characterSize = 7f;
									if (charCount >= 11) {
										presentName = presentName.Insert(10, "\n");
									}
								}
							}
							textMesh.SetText(presentName);
							break;
						
						case "PresentDetail":
							child.GetComponent<TextMeshHelper>().SetText(AutoLineFeed(detail.text));
							break;

						case "PresentIcon":
						if(item != ItemList.NONE) {
							child.gameObject.SetActive(true);
							// Ruby and coin use a fixed 70x70 sprite; other items go through
							// SetPresentItemIcon.
							if(item == ItemList.RUBY
								|| item == ItemList.COIN){
								child.GetComponent<exSprite>().color = Color.white;
								child.GetComponent<ItemIconSprite>().SetSprite(item,
											new Vector2(70,70));
							}else{
								child.GetComponent<exSprite>().color = Color.white;
								SetPresentItemIcon(child.GetComponent<ItemIconSprite>(), item, itemShopType);
							}
						} else {
							child.gameObject.SetActive(false);
						}

						break;
					}
				}

				// The slot keeps its detail so that ButtonReleased can read the present id.
				m_ButtonList[i].GetComponent<PresentDetail>().m_PresentDetail = detail;
				m_ButtonList[i].SetActive(true);
			}

			m_AcceptAllButton.SetActive((presentList.Count > 0));
			m_EmptyText.gameObject.SetActive((presentList.Count <= 0));
			PlayerController.I.HasPresent = (presentList.Count > 0);
			UIWindowInGameSceneSwitcher.I.UpdateWindowType(WindowType.DEFAULT);
			// The last page index is (count - 1) divided by the slot count, e.g. 9 presents with
			// 4 slots gives 8/4 = 2, so pages 0 to 2.
			m_MaxPageNum = (presentList.Count - 1) / m_ButtonList.Length;
			
			m_PageText.SetText(GameString.GetString("PAGE") + " " + (m_NowPageNum + 1));
		}
		else
		{
			m_AcceptAllButton.SetActive(false);
			m_EmptyText.gameObject.SetActive(true);
			PlayerController.I.HasPresent = false;
			UIWindowInGameSceneSwitcher.I.UpdateWindowType(WindowType.DEFAULT);

			// The empty state always shows page 1.
			m_PageText.SetText(GameString.GetString("PAGE") + " " + 1);
		}
	}

	/// <summary>
	/// Inserts a newline after every perLine characters: 12 for language index 0, 24 for any other
	/// index. Each break position includes the newlines already inserted, so with 12 per line the
	/// breaks fall at 12 and 25, and a 30-character text becomes lines of 12, 12 and 6. A length
	/// that is an exact multiple of perLine ends with a trailing newline.
	/// </summary>
	string AutoLineFeed(string text)
	{
		int perLine = 12;

		int lang = (int)Property.LanguageIndex;
		if(lang != 0)
		{
			perLine *= 2;
		}

		int line = 1;
		string LF = "\n";
		while(true)
		{
			int setMetForLine = perLine * line + (line - 1) * LF.Length;
			
			if(text.Length >= setMetForLine){
				text = text.Insert(setMetForLine, LF);
			}else{
				break;
			}
			line++;
		}

		return text;
	}

    public override bool IsMoneyEnable()
    {
        return false;
    }

	/**
	 * プレゼントのアイコンを設定する
	 * @param _sprite - 表示先
	 * @param _item - アイテム
	 * @param _type - ショップ種別
	 */
	private void SetPresentItemIcon(ItemIconSprite _sprite, ItemList _item, ShopType _type)
	{
        switch (_type)
        {
            case ShopType.ACCESSORIES_BUYABLE:
            case ShopType.ACCESSORIES_NONBUYABLE:
                // 先頭イメージにする
                _sprite.SetSprite(ItemList.CLHEADFUNASSYI1, new Vector2(80, 80));
                break;

            case ShopType.PUZZLE_PIECE:
                var puzzleParam = GameController.sInstance.GetPuzzleParam();

                // The first puzzle entry for this piece whose divCnt the held count reaches
                // switches the icon to the exchange piece and returns.
                foreach (var prm in puzzleParam.Params)
                {
                    // 必要数が集まっていたら交換用ピース
                    if (prm.pieceID == _item && PlayerController.GetItemCount(_item) >= prm.divCnt)
                    {
                        _sprite.SetSprite(ItemList.PUZZLE_EXCHANGE_PIECE, new Vector2(90, 90));
                        return;
                    }
                }

                _sprite.SetSprite(_item, new Vector2(90, 90));
                break;

            default:
                _sprite.SetSprite(_item, new Vector2(90, 90));
                break;
        }
	}
}
