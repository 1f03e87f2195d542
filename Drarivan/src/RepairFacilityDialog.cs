/*
 * Shows the repair price of a processing facility and, on confirmation, charges it and starts the
 * repair build. SetObject must run before the dialog is used: it stores the facility manager,
 * starts an async load of the item icon and shows either a coin or a cat-coin price. Update hides
 * the icon's renderer until that load and its atlas blit have both finished. The consume button
 * needs a free cat and enough of the chosen currency. It then deducts the price, sends a cat to
 * build, closes the dialog and starts the facility's building; otherwise it opens a shortage
 * caution or the cat-empty dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using DynamicAtlas;

public class RepairFacilityDialog : DialogBase
{
	[SerializeField]
	exSprite m_ItemIcon;

	[SerializeField]
	exSprite m_PriceIcon;

	[SerializeField]
	readonly Vector2 m_CoinScale = new Vector2(0.65f, 0.65f);
	
	[SerializeField]
	TextMeshHelper m_PriceText;

	[SerializeField]
	TextMeshHelper m_TitleText;

	[SerializeField]
	GameObject m_OptionShortBuilding;

	ProcessingFacilityManager m_Manager;

	/// <summary>
	/// Runs every frame, so the icon appears on the first frame where the load is complete and
	/// NotifyBlitComplete returns true, and is hidden on every other frame.
	/// </summary>
	void Update()
	{
		base.Update();
		// ロードできたのでblitできたらデフォルトにする
		if(m_ItemIcon.IsLoadComplete())
		{
			if(DynamicSpriteManager.NotifyBlitComplete(m_ItemIcon))
				((MeshRenderer)m_ItemIcon.GetComponent<MeshRenderer>()).enabled = true;
			else
				((MeshRenderer)m_ItemIcon.GetComponent<MeshRenderer>()).enabled = false;
		}
		else
			((MeshRenderer)m_ItemIcon.GetComponent<MeshRenderer>()).enabled = false;
	}

	protected override void StartOpen()
	{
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

	public override void ButtonReleased(ButtonManager iButton)
	{
		// Buttons are told apart by their GameObject name, not by a button number.
		switch(iButton.name)
		{
		case "CloseButton":
			UIController.CloseDialog(this.name);
			// With the manager cleared, a later ConsumeButton press does nothing until SetObject
			// runs again.
			m_Manager = null;
			break;
		case "ConsumeButton":
			// A null manager means no facility is bound, either before SetObject or after a close
			// or purchase, so the press is ignored.
			if (m_Manager != null)
			{
				// A repair needs a free cat to build; without one only the cat-empty dialog opens,
				// and nothing is charged.
				if( 0 < PlayerController.GetFreeCatCount())
				{
					// Both prices are looked up from the facility's item; the branch below picks
					// which one is charged.
					int coinPrice = GameController.GetCoinPrice(m_Manager.m_ProcessingFacilityItemList);
					int catCoinPrice = GameController.GetCatCoinPrice(m_Manager.m_ProcessingFacilityItemList);

					// A positive coin price means coins pay; otherwise premium cat coins do.
					// SetObject shows the price by the same rule.
					if ( 0 < coinPrice )
					{
						if(PlayerController.GetMoney() < coinPrice)
						{
							CautionDialog.CautionType dialogType = CautionDialog.CautionType.SHORTAGE_MONEY;
							Dictionary<string, int> subs = new Dictionary<string, int>();
							// The caution shows the shortfall: money 300 and price 1000 give 700.
							subs.Add("LostMoney", Mathf.Abs( (int)PlayerController.GetMoney() - coinPrice));
							UIController.OpenCautionDialog(dialogType, subs);
						}
						else
						{
							// The real balance and the displayed balance are lowered separately by
							// the same amount.
							PlayerController.AddMoney( -1 * coinPrice, false, "RepairFacility");
							PlayerController.AddDummyMoney( -1 * coinPrice, true );
							
							CatController.Build(m_Manager.gameObject);
							
							UIController.CloseDialog(this.name);
							
							m_Manager.StartBuilding();
							m_Manager.PurchaseSet();
							
							// Cleared so a second press before the dialog closes cannot charge
							// twice.
							m_Manager = null;
						}
					}
					else
					{
						if(PlayerController.GetCatCoin() < catCoinPrice)
						{
							CautionDialog.CautionType dialogType = CautionDialog.CautionType.SHORTAGE_CATCOIN;
							Dictionary<string, int> subs = new Dictionary<string, int>();
							// For example, 5 cat coins against a price of 20 shows 15 missing.
							subs.Add("LostCatCoin", Mathf.Abs(PlayerController.GetCatCoin() - catCoinPrice));
							UIController.OpenCautionDialog(dialogType, subs);
						}
						else
						{
							// The facility item's numeric id, as a string, goes with the
							// deduction; the displayed cat-coin count is lowered on the next line.
							PlayerController.SubCatCoin(catCoinPrice, ((int)m_Manager.m_ProcessingFacilityItemList).ToString());
							PlayerController.AddDisplayCatCoin( -1 * catCoinPrice, true );
							
							CatController.Build(m_Manager.gameObject);
							
							UIController.CloseDialog(this.name);
							
							m_Manager.StartBuilding();
							m_Manager.PurchaseSet();

							m_Manager = null;
						}
					}
				}
				else
				{
					UIController.OpenCatEmptyDialog();
				}
			}
			break;
		}
	}

	/// <summary>
	/// Must be called with a non-null manager, because its item list is read right away to choose
	/// the icon and the prices.
	/// </summary>
	public void SetObject(string description, ProcessingFacilityManager manager)
	{
		this.m_TitleText.text = description;

		this.m_Manager = manager;

		this.m_ItemIcon.loadAsync = true;
		this.m_ItemIcon.dynamicAtlasAutoLoad = false;
		// Any pending load is cancelled and the renderer hidden before a new item is set, so the
		// old icon does not flash.
		this.m_ItemIcon.CancelLoad();
		((exSpriteBase)m_ItemIcon).GetComponent<Renderer>().enabled = false;
		SpriteUtility.SetItemSprite3(m_ItemIcon, m_Manager.m_ProcessingFacilityItemList, ItemMaterialType.Default);
		m_ItemIcon.LoadDynamicSprite(ResourceLoader.PRIORITY.HIGH);

		int coinPrice = GameController.GetCoinPrice(m_Manager.m_ProcessingFacilityItemList);
		int catCoinPrice = GameController.GetCatCoinPrice(m_Manager.m_ProcessingFacilityItemList);
		
		if(0 < coinPrice)
		{
			this.m_PriceIcon.SetSprite(
				UIController.sInstance.m_UIAtlas,
				UIController.sInstance.m_UIAtlas.GetIndexByName("Coin"),
				false,
				null
			);
			this.m_PriceText.SetText(Util.Number2StringComma(coinPrice));
		}
		else
		{
			this.m_PriceIcon.SetSprite(
				UIController.sInstance.m_UIAtlas,
				UIController.sInstance.m_UIAtlas.GetIndexByName("NyanCoin"),
				false,
				null
			);
			this.m_PriceText.SetText(Util.Number2StringComma(catCoinPrice));
		}

		// The price icon gets the same 0.65 scale whether it shows coins or cat coins.
		this.m_PriceIcon.scale = this.m_CoinScale;

		// The short-building option shows only while an event for this facility has time left.
		if( EventController.FACILITY_SHORT_BUILDING_EVENT_INFO_LIST != null &&
		    EventController.FACILITY_SHORT_BUILDING_EVENT_INFO_LIST.ContainsKey(manager.m_ProcessingFacilityItemList) && 
		    0 < EventController.FACILITY_SHORT_BUILDING_EVENT_INFO_LIST[manager.m_ProcessingFacilityItemList].eventRemaining )
		{
			m_OptionShortBuilding.SetActive(true);
		}
		else
		{
			// Turned off explicitly, so a facility without the event does not keep the option from
			// one set up earlier.
			m_OptionShortBuilding.SetActive(false);
		}
	}

	public override bool IsMoneyEnable()
	{
		return false;
	}
}
