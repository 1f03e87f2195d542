/*
 * Runs a two-panel dialog for buying facility enhancement abilities: a selection panel lists the
 * abilities the facility model has, and a power-up panel shows the cost and description of the one
 * picked. Callers hand over the model with SetObject, may add a callback with SetCallback, and
 * fill the buttons with SetSelectContentsObject. StartOpen resets to the selection panel and loads
 * icons. ButtonReleased routes taps by button name, switching panels or calling
 * PurchaseNewAbility, which spends currency and items, levels the ability and closes. Sprites load
 * asynchronously at low priority, and FixedUpdate polls them to report finished blits.
 */
using Drarivan;
using System;
using System.Collections.Generic;
using UnityEngine;

public class FacilityEnhanceDetailDialog : DialogBase
{
	/// <summary>
	/// Instantiated at most once, the first time StartOpen runs, and the instance is then reused on
	/// every later open.
	/// </summary>
	[SerializeField]
	private GameObject m_GatenyanPrefab;
	/// <summary>
	/// Parented to the dialog at zero local position and unit scale, so it moves and hides with the
	/// dialog.
	/// </summary>
	private GameObject m_Gatenyan;

	public SelectContentsUI m_SelectContentsUI;
	public PowerUpContentsUI m_PowerUpContentsUI;
	public BlueprintCountUI m_BlueprintUI;

	/// <summary>
	/// Must be set through SetObject before the dialog opens, because StartOpen, GetFacilityId and
	/// every panel setup read it without a null check.
	/// </summary>
	private FacilityEnhanceDataModel m_Object;
	/// <summary>
	/// When null, a successful purchase plays the model's level-up effect once the close completes;
	/// when set, the dialog closes and this is called immediately instead.
	/// </summary>
	private Action<FacilityEnhanceDataModel> m_OnPowerUp;
	/// <summary>
	/// Written by SetPowerUpContents and reset to NONE by the cancel button; PowerUpOKButton
	/// purchases whatever ability it holds at that moment.
	/// </summary>
	private FacilityEnhanceUtil.ABILITY m_SelectingAbility;

	/// <summary>
	/// Tags written onto each ability button's border: TAG_BUTTON when the ability is still at
	/// level 0, TAG_UI once it has been raised.
	/// </summary>
	private static string TAG_UI = "UI";
	private static string TAG_BUTTON = "Button";

	protected override void StartOpen()
	{
		// Every open starts on the selection panel, even if the dialog was last closed while the
		// power-up panel was showing.
		m_SelectContentsUI.m_Base.SetActive(true);
		m_PowerUpContentsUI.m_Base.SetActive(false);
		if (m_Gatenyan == null)
		{
			m_Gatenyan = UnityEngine.Object.Instantiate(m_GatenyanPrefab);
			m_Gatenyan.transform.parent = this.transform;
			m_Gatenyan.transform.localPosition = Vector3.zero;
			m_Gatenyan.transform.localScale = Vector3.one;
		}
		// The instance is hidden while UIController reports the facility enhance dialog as opening
		// and shown otherwise; it is toggled, never destroyed.
		if (UIController.IsFacilityEnhanceDialogOpening())
		{
			m_Gatenyan.SetActive(false);
		}
		else
		{
			m_Gatenyan.SetActive(true);
		}

		// Only the facility icon and blueprint counts are refreshed here; the ability buttons are
		// filled only when SetSelectContentsObject is called.
		SetSelectContentsFacilityIcon(m_Object.m_FacilityItemList);
		SetUpBluePrintUI();
	}

	private void SetUpBluePrintUI()
	{
		//コモン開発ローカルかつ、端末内にキャッシュがないときにクラス分けしたキャッシュからだとロード失敗するので、FixedUpdateでBlit完了イベント入れてるのがおかしくなるので辞める
		m_BlueprintUI.m_NormalSprite.loadAsync = true;
		// Each blueprint sprite follows the same order: async on, atlas auto-load off, cancel any
		// pending load, assign the item sprite, then request a low-priority load. Cancelling
		// before reassigning keeps an earlier request from finishing after the new one.
		m_BlueprintUI.m_NormalSprite.dynamicAtlasAutoLoad = false;
		m_BlueprintUI.m_NormalSprite.CancelLoad();
		SpriteUtility.SetItemSprite3(m_BlueprintUI.m_NormalSprite, ItemList.FACILITYBLUEPRINT1, ItemMaterialType.Default);
		m_BlueprintUI.m_NormalSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.LOW);

		// The three tiers FACILITYBLUEPRINT1, 2 and 3 each get a sprite and a capped count label.
		m_BlueprintUI.m_NormalText.SetText(GetCountText(ItemList.FACILITYBLUEPRINT1));

		m_BlueprintUI.m_SilverSprite.loadAsync = true;
		m_BlueprintUI.m_SilverSprite.dynamicAtlasAutoLoad = false;
		m_BlueprintUI.m_SilverSprite.CancelLoad();
		SpriteUtility.SetItemSprite3(m_BlueprintUI.m_SilverSprite, ItemList.FACILITYBLUEPRINT2, ItemMaterialType.Default);
		m_BlueprintUI.m_SilverSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.LOW);

		m_BlueprintUI.m_SilverText.SetText(GetCountText(ItemList.FACILITYBLUEPRINT2));

		m_BlueprintUI.m_GoldSprite.loadAsync = true;
		m_BlueprintUI.m_GoldSprite.dynamicAtlasAutoLoad = false;
		m_BlueprintUI.m_GoldSprite.CancelLoad();
		SpriteUtility.SetItemSprite3(m_BlueprintUI.m_GoldSprite, ItemList.FACILITYBLUEPRINT3, ItemMaterialType.Default);
		m_BlueprintUI.m_GoldSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.LOW);

		m_BlueprintUI.m_GoldText.SetText(GetCountText(ItemList.FACILITYBLUEPRINT3));
	}

	private string GetCountText(ItemList item)
	{
		// Counts up to 999 print as they are and anything larger prints as a fixed string; for
		// example 999 shows "999" and 1200 shows "999+". The item count is read twice, once for
		// the test and once for the text.
		return PlayerController.GetItemCount(item) <= 999 ? PlayerController.GetItemCount(item).ToString() : "999+";
	}


	protected override void Open()
	{

	}

	protected override void FinishOpen()
	{

	}

	protected override void Opened()
	{
		// The touch check runs only after the open sequence has fully finished.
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
		// Deactivates rather than destroys the object, so the Gatenyan instance and the panel
		// state survive for the next open.
		this.gameObject.SetActive(false);
	}

	public override bool IsMoneyEnable()
	{
		return true;
	}

	/// <summary>
	/// Every fixed step, each dynamic sprite this dialog loads is tested, and any that reports its
	/// load complete is passed to NotifyBlitComplete. That includes the four selection-button
	/// blueprint icons, the power-up panel's blueprint icon, facility icon and shadow, and the
	/// three blueprint-count sprites.
	/// </summary>
	void FixedUpdate()
	{
		if (m_SelectContentsUI.m_CoinButton.m_BlueprintIcon.IsLoadComplete())
		{
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_SelectContentsUI.m_CoinButton.m_BlueprintIcon);
		}
		if (m_SelectContentsUI.m_NyanCoinButton.m_BlueprintIcon.IsLoadComplete())
		{
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_SelectContentsUI.m_NyanCoinButton.m_BlueprintIcon);
		}
		if (m_SelectContentsUI.m_ShortenTimeButton.m_BlueprintIcon.IsLoadComplete())
		{
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_SelectContentsUI.m_ShortenTimeButton.m_BlueprintIcon);
		}
		if (m_SelectContentsUI.m_DropRareItemButton.m_BlueprintIcon.IsLoadComplete())
		{
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_SelectContentsUI.m_DropRareItemButton.m_BlueprintIcon);
		}

		if (m_PowerUpContentsUI.m_BlueprintIcon.IsLoadComplete())
		{
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_PowerUpContentsUI.m_BlueprintIcon);
		}
		if (m_PowerUpContentsUI.m_FacilityIconSprite.IsLoadComplete())
		{
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_PowerUpContentsUI.m_FacilityIconSprite);
		}
		if (m_PowerUpContentsUI.m_FacilityIconShadowSprite.IsLoadComplete())
		{
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_PowerUpContentsUI.m_FacilityIconShadowSprite);
		}

		if (m_BlueprintUI.m_NormalSprite.IsLoadComplete())
		{
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_BlueprintUI.m_NormalSprite);
		}
		if (m_BlueprintUI.m_SilverSprite.IsLoadComplete())
		{
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_BlueprintUI.m_SilverSprite);
		}
		if (m_BlueprintUI.m_GoldSprite.IsLoadComplete())
		{
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_BlueprintUI.m_GoldSprite);
		}
	}

	// 押下した
	public override void ButtonReleased(ButtonManager iButton)
	{
		// Buttons are matched by GameObject name, and the four ability buttons must be named
		// exactly after their ABILITY enum members, such as "COINUP", for the comparisons below to
		// hit.
		if ("CloseButton" == iButton.name)
		{
			UIController.CloseDialog(this.name, null);
		}
		else if (FacilityEnhanceUtil.ABILITY.COINUP.ToString() == iButton.name)
		{
			m_SelectContentsUI.m_Base.SetActive(false);
			m_PowerUpContentsUI.m_Base.SetActive(true);
			SetPowerUpContents(FacilityEnhanceUtil.ABILITY.COINUP);
		}
		else if (FacilityEnhanceUtil.ABILITY.NYANCOINUP.ToString() == iButton.name)
		{
			m_SelectContentsUI.m_Base.SetActive(false);
			m_PowerUpContentsUI.m_Base.SetActive(true);
			SetPowerUpContents(FacilityEnhanceUtil.ABILITY.NYANCOINUP);
		}
		else if (FacilityEnhanceUtil.ABILITY.SHORTENTIME.ToString() == iButton.name)
		{
			m_SelectContentsUI.m_Base.SetActive(false);
			m_PowerUpContentsUI.m_Base.SetActive(true);
			SetPowerUpContents(FacilityEnhanceUtil.ABILITY.SHORTENTIME);
		}
		else if (FacilityEnhanceUtil.ABILITY.DROPRAREITEM.ToString() == iButton.name)
		{
			m_SelectContentsUI.m_Base.SetActive(false);
			m_PowerUpContentsUI.m_Base.SetActive(true);
			SetPowerUpContents(FacilityEnhanceUtil.ABILITY.DROPRAREITEM);
		}
		else if ("PowerUpOKButton" == iButton.name)
		{
			// Uses the ability stored when the power-up panel was opened, not anything read from
			// the button that was tapped.
			PurchaseNewAbility(m_SelectingAbility);
		}
		else if ("PowerUpNGButton" == iButton.name)
		{
			// Clearing the selection before returning to the selection panel leaves OK with no
			// ability chosen until another ability button is tapped.
			m_SelectingAbility = FacilityEnhanceUtil.ABILITY.NONE;
			m_SelectContentsUI.m_Base.SetActive(true);
			m_PowerUpContentsUI.m_Base.SetActive(false);
		}
		else if ("Hint" == iButton.name)
		{
			UIController.OpenFacilityEnhanceHintDialog();
		}
	}

	public void SetObject(FacilityEnhanceDataModel obj)
	{
		m_Object = obj;
	}

	public FACILITY_ID GetFacilityId()
	{
		return m_Object.m_FacilityId;
	}

	public void SetCallback(Action<FacilityEnhanceDataModel> onPowerUp)
	{
		m_OnPowerUp = onPowerUp;
	}

	/// <summary>
	/// Public entry that builds the selection buttons from the current model; it needs SetObject to
	/// have been called first.
	/// </summary>
	public void SetSelectContentsObject()
	{
		SetSelectContentsButton();
	}

	private void SetSelectContentsButton()
	{
		// Counts abilities the model has at level 0, which are still purchasable; the total
		// decides the title text after the loop.
		int lockedCount = 0;

		// Walks every ABILITY enum value, skips NONE, and maps the rest to their fixed button.
		// Buttons for abilities the model lacks are hidden.
		foreach (FacilityEnhanceUtil.ABILITY ability in Enum.GetValues(typeof(FacilityEnhanceUtil.ABILITY)))
		{
			FacilityEnhanceDetailDialog.SelectContentsUI.ButtonObjects button = null;
			switch (ability)
			{
				case FacilityEnhanceUtil.ABILITY.NONE:
					continue;
				case FacilityEnhanceUtil.ABILITY.COINUP:
					button = m_SelectContentsUI.m_CoinButton;
					break;
				case FacilityEnhanceUtil.ABILITY.NYANCOINUP:
					button = m_SelectContentsUI.m_NyanCoinButton;
					break;
				case FacilityEnhanceUtil.ABILITY.SHORTENTIME:
					button = m_SelectContentsUI.m_ShortenTimeButton;
					break;
				case FacilityEnhanceUtil.ABILITY.DROPRAREITEM:
					button = m_SelectContentsUI.m_DropRareItemButton;
					break;
			}
			
			if(m_Object.HasAbility(ability))
			{
				// base on
				button.m_Base.SetActive(true);

				// No.0はLock系の処理をなしに
				if (m_Object.GetAbilityLevel(ability) == 0)
				{
					// A level-0 ability gets a purchasable look: upgrade-marker and lock hidden,
					// price parent and effect shown, border tagged as a button.
					lockedCount++;

					// border
					button.m_Border.gameObject.tag = TAG_BUTTON;
					// powerup text
					button.m_PowerUpped.gameObject.SetActive(false);
					// lock
					button.m_Lock.gameObject.SetActive(false);

					// price parent
					button.m_PriceLable.gameObject.SetActive(true);
					// effect is off
					button.m_Effect.gameObject.SetActive(true);

					//コインが存在しない場合は設計図アイコンを真ん中に表示する
					if (m_Object.GetUpgradeCoin(ability) == 0 && m_Object.GetUpgradeCatCoin(ability) == 0)
					{
						// With neither coin nor cat-coin cost, the price label is hidden and the
						// blueprint label is moved to the middle slot, keeping each label's own z.
						button.m_PriceLable.gameObject.SetActive(false);
						button.m_PriceLable.transform.localPosition = new Vector3(button.m_LabelMiddlePos.x, button.m_LabelMiddlePos.y, button.m_PriceLable.transform.localPosition.z);
						button.m_BlueprintLabel.transform.localPosition = new Vector3(button.m_LabelMiddlePos.x, button.m_LabelMiddlePos.y, button.m_BlueprintLabel.transform.localPosition.z);
					}
					else
					{
						button.m_PriceLable.gameObject.SetActive(true);
						button.m_PriceLable.transform.localPosition = new Vector3(button.m_LabelUpperPos.x, button.m_LabelUpperPos.y, button.m_PriceLable.transform.localPosition.z);
						button.m_BlueprintLabel.transform.localPosition = new Vector3(button.m_LabelLowerPos.x, button.m_LabelLowerPos.y, button.m_BlueprintLabel.transform.localPosition.z);
						// When both costs are nonzero, only the coin cost is shown, because the
						// cat-coin branch is taken only when the coin cost is zero.
						if (m_Object.GetUpgradeCoin(ability) == 0)
						{
							button.m_CoinIcon.gameObject.SetActive(false);
							button.m_CatCoinIcon.gameObject.SetActive(true);
							button.m_PriceText.SetText(Util.Number2StringComma(m_Object.GetUpgradeCatCoin(ability)));
						}
						else
						{
							button.m_CoinIcon.gameObject.SetActive(true);
							button.m_CatCoinIcon.gameObject.SetActive(false);
							button.m_PriceText.SetText(Util.Number2StringComma(m_Object.GetUpgradeCoin(ability)));
						}
					}
					//blueprint text
					button.m_BlueprintLabel.gameObject.SetActive(true);
					Dictionary<ItemList, int> ItemCountDic = m_Object.GetUpgradeItems(ability);
					// The text and icon are overwritten on each pass, so with several required
					// items the entry enumerated last is what remains shown.
					foreach (var items in m_Object.GetUpgradeItems(ability))
					{
						button.m_BlueprintText.SetText(items.Value.ToString());

						button.m_BlueprintIcon.loadAsync = true;
						button.m_BlueprintIcon.dynamicAtlasAutoLoad = false;
						button.m_BlueprintIcon.CancelLoad();
						SpriteUtility.SetItemSprite3(button.m_BlueprintIcon, items.Key, ItemMaterialType.Default);
						button.m_BlueprintIcon.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.LOW);
						button.m_BlueprintIcon.transform.localScale = Vector3.one;
					}
				}
				else
				{
					//border
					button.m_Border.gameObject.tag = TAG_UI;

					//powerup parent
					button.m_PowerUpped.gameObject.SetActive(true);

					// An ability above level 0 shows only its upgrade marker; price, effect, both
					// currency icons and the blueprint label are hidden and the border tagged as
					// plain UI.
					button.m_Lock.gameObject.SetActive(false);

					//price, blueprint parent
					button.m_PriceLable.gameObject.SetActive(false);
					button.m_Effect.gameObject.SetActive(false);
					button.m_CoinIcon.gameObject.SetActive(false);
					button.m_CatCoinIcon.gameObject.SetActive(false);
					button.m_BlueprintLabel.gameObject.SetActive(false);
				}
			}
			else
			{
				// base off
				button.m_Base.SetActive(false);
			}
		}
		// Example: a model with COINUP at level 1 and SHORTENTIME at level 0 gives a count of 1,
		// so ENHANCEUITITLE1 is used.
		if (lockedCount == 0)
		{
			// All Open
			m_SelectContentsUI.m_TitleText.SetText(GameString.GetString("ENHANCEUITITLE3", false, true));
		}
		else
		{
			m_SelectContentsUI.m_TitleText.SetText(GameString.GetString("ENHANCEUITITLE1", false, true));
		}
	}

	private void SetSelectContentsFacilityIcon(ItemList item)
	{
		//コモン開発ローカルかつ、端末内にキャッシュがないときにクラス分けしたキャッシュからだとロード失敗するので、FixedUpdateでBlit完了イベント入れてるのがおかしくなるので辞める
		m_SelectContentsUI.m_FacilityIconSprite.loadAsync = true;
		m_SelectContentsUI.m_FacilityIconSprite.dynamicAtlasAutoLoad = false;
		m_SelectContentsUI.m_FacilityIconSprite.CancelLoad();
		SpriteUtility.SetItemSprite(m_SelectContentsUI.m_FacilityIconSprite, item, ItemMaterialType.Default);
		m_SelectContentsUI.m_FacilityIconSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.LOW);
		// Scale is set from ShopIconUtil after the load request, using the same item and sprite
		// that were just assigned.
		m_SelectContentsUI.m_FacilityIconSprite.scale = ShopIconUtil.GetItemIconScale(item, m_SelectContentsUI.m_FacilityIconSprite);
	}
	//機能追加
	private void PurchaseNewAbility(FacilityEnhanceUtil.ABILITY ability)
	{
		// Costs are negated into deltas so the same values can go straight into the Add* calls
		// below; a coin cost of 500 becomes -500.
		int requireCoin = m_Object.GetUpgradeCoin(ability) * -1;
		int requireCatCoin = m_Object.GetUpgradeCatCoin(ability) * -1;

		// Currency is checked before items, so a player short on both gets the currency shortage
		// caution first.
		if (PlayerController.CheckCoin(requireCoin) && PlayerController.CheckCatCoin(requireCatCoin))
		{
			// buy check
			if (PlayerController.IsItemSufficient(m_Object.GetUpgradeItems(ability)))
			{
				// consume
				PlayerController.AddMoney(requireCoin, false, "FacilityEnhance");
				
				// display
				PlayerController.AddDummyMoney(requireCoin, true);

				// consume
				PlayerController.AddCatCoin(requireCatCoin, ability.ToString());

				// display
				PlayerController.AddDisplayCatCoin(requireCatCoin, true);

				// Item counts are subtracted per entry, for example a requirement of 3 becomes
				// AddItemCount(item, -3).
				foreach (var item in m_Object.GetUpgradeItems(ability))
				{
					PlayerController.AddItemCount(item.Key, item.Value * -1);
				}
				Dictionary<string, string> data = new Dictionary<string, string>();
				// The facility is logged as the integer of its ItemList value and the ability as
				// its enum integer, serialized to JSON.
				data.Add("FacilityId", ((int)FacilityUtil.FacilityId2ItemList(m_Object.m_FacilityId)).ToString());
				data.Add("AbilityId", ((int)ability).ToString());
				WebRequest.sInstance.sendActionLog("facilityEnhance", JSONSerializer.Serialize(data));
				// The level-up comes after all deductions and the log, and before the callback, so
				// a callback receives the already upgraded model.
				m_Object.LevelUpAbility(ability);

				if (m_OnPowerUp == null)
				{
					// Without a callback, the level-up effect is deferred until the close has
					// completed.
					UIController.CloseDialog(this.name, () =>
					{
						m_Object.StartEnhanceLevelUpEffect();
					});
				}
				else
				{
					UIController.CloseDialog(this.name, null);
					m_OnPowerUp(m_Object);
				}
				

			}
			else
			{
				// Only the first item requirement is put into the shortage caution's parameters.
				Dictionary<ItemList, int> itempDic = m_Object.GetUpgradeItems(ability);

				List<ItemList> itemKeyList = new List<ItemList>(itempDic.Keys);
				List<int> itemValueList = new List<int>(itempDic.Values);
				Dictionary<string, int> iparam = new Dictionary<string, int>();
				iparam.Add("ItemId", (int)itemKeyList[0]);
				iparam.Add("NeedCount", itemValueList[0]);

				UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_ITEM, iparam, null, () => null);
			}
		}
		else
		{
			// A zero coin delta means the failed check was cat coins. Example: cat-coin cost 30
			// with 10 held gives -30 + 10 = -20 passed on; a coin cost of 500 with 200 held gives
			// -300.
			if (requireCoin == 0)
			{
				UIController.OpenShotageCatCoinCaution(requireCatCoin + PlayerController.GetCatCoin());
			}
			else
			{
				UIController.OpenShotageMoneyCaution(requireCoin + (int)PlayerController.GetMoney());
			}
				
		}

	}

	private void SetPowerUpContents(FacilityEnhanceUtil.ABILITY ability)
	{
		// The field must be set before SetPowerUpContentsDescription runs, because that method
		// reads the field rather than taking the ability as a parameter.
		m_SelectingAbility = ability;
		SetPowerUpContentsPrice(ability);
		SetPowerUpContentsDescription();
		SetPowerUpContentsSub(ability);
		SetPowerUpContentsFacilityIcon(m_Object.m_FacilityItemList);
		SetPowerUpContentsItem(ability);
	}

	private void SetPowerUpContentsPrice(FacilityEnhanceUtil.ABILITY ability)
	{
		// Mirrors the selection-button rule: no price block when both costs are zero, otherwise
		// one currency icon chosen by whether the coin cost is zero.
		if (m_Object.GetUpgradeCoin(ability) == 0 && m_Object.GetUpgradeCatCoin(ability) == 0)
		{
			m_PowerUpContentsUI.m_PriceBase.gameObject.SetActive(false);
		}
		else
		{
			m_PowerUpContentsUI.m_PriceBase.gameObject.SetActive(true);
			//機能追加
			if(m_Object.GetUpgradeCoin(ability) == 0)
			{
				m_PowerUpContentsUI.m_CoinIcon.gameObject.SetActive(false);
				m_PowerUpContentsUI.m_CatCoinIcon.gameObject.SetActive(true);
				m_PowerUpContentsUI.m_PriceText.gameObject.SetActive(true);
				m_PowerUpContentsUI.m_PriceText.SetText(Util.Number2StringComma(m_Object.GetUpgradeCatCoin(ability)));
			}
			else
			{
				m_PowerUpContentsUI.m_CoinIcon.gameObject.SetActive(true);
				m_PowerUpContentsUI.m_CatCoinIcon.gameObject.SetActive(false);
				m_PowerUpContentsUI.m_PriceText.gameObject.SetActive(true);
				m_PowerUpContentsUI.m_PriceText.SetText(Util.Number2StringComma(m_Object.GetUpgradeCoin(ability)));
			}
		}
	}

	private void SetPowerUpContentsDescription()
	{
		// The string key is the prefix plus the enum name, so COINUP looks up
		// "ENHANCEABILITYDETAILCOINUP".
		m_PowerUpContentsUI.m_DescriptionText.SetText(GameString.GetString("ENHANCEABILITYDETAIL" + m_SelectingAbility.ToString(), false, true));
	}

	private void SetPowerUpContentsSub(FacilityEnhanceUtil.ABILITY ability)
	{
		// Exactly one sub-panel stays active, the one matching the ability; NONE would hide all
		// four.
		m_PowerUpContentsUI.m_Coin.m_Base.SetActive(ability == FacilityEnhanceUtil.ABILITY.COINUP);
		m_PowerUpContentsUI.m_NyanCoin.m_Base.SetActive(ability == FacilityEnhanceUtil.ABILITY.NYANCOINUP);
		m_PowerUpContentsUI.m_DropRareItem.m_Base.SetActive(ability == FacilityEnhanceUtil.ABILITY.DROPRAREITEM);
		m_PowerUpContentsUI.m_ShortenTime.m_Base.SetActive(ability == FacilityEnhanceUtil.ABILITY.SHORTENTIME);
	}

	private void SetPowerUpContentsFacilityIcon(ItemList item)
	{
		//コモン開発ローカルかつ、端末内にキャッシュがないときにクラス分けしたキャッシュからだとロード失敗するので、FixedUpdateでBlit完了イベント入れてるのがおかしくなるので辞める
		m_PowerUpContentsUI.m_FacilityIconSprite.loadAsync = true;
		m_PowerUpContentsUI.m_FacilityIconSprite.dynamicAtlasAutoLoad = false;
		m_PowerUpContentsUI.m_FacilityIconSprite.CancelLoad();
		SpriteUtility.SetItemSprite(m_PowerUpContentsUI.m_FacilityIconSprite, item, ItemMaterialType.Default);
		m_PowerUpContentsUI.m_FacilityIconSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.LOW);
		m_PowerUpContentsUI.m_FacilityIconSprite.scale = ShopIconUtil.GetItemIconScale(item, m_PowerUpContentsUI.m_FacilityIconSprite);

		// The shadow sprite is loaded from the same item as the facility icon and scaled the same
		// way.
		m_PowerUpContentsUI.m_FacilityIconShadowSprite.loadAsync = true;
		m_PowerUpContentsUI.m_FacilityIconShadowSprite.dynamicAtlasAutoLoad = false;
		m_PowerUpContentsUI.m_FacilityIconShadowSprite.CancelLoad();
		SpriteUtility.SetItemSprite(m_PowerUpContentsUI.m_FacilityIconShadowSprite, item, ItemMaterialType.Default);
		m_PowerUpContentsUI.m_FacilityIconShadowSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.LOW);
		m_PowerUpContentsUI.m_FacilityIconShadowSprite.scale = ShopIconUtil.GetItemIconScale(item, m_PowerUpContentsUI.m_FacilityIconShadowSprite);
	}

	private void SetPowerUpContentsItem(FacilityEnhanceUtil.ABILITY ability)
	{
		Dictionary<ItemList, int> ItemCountDic = m_Object.GetUpgradeItems(ability);
		// Positions and the icon change only inside this loop, so an empty requirement dictionary
		// leaves the values from the previously viewed ability in place.
		foreach (var items in m_Object.GetUpgradeItems(ability))
		{
			//コインが存在しない場合は機能追加アイテムアイコンを真ん中に表示する
			//機能追加
			if (m_Object.GetUpgradeCoin(ability) == 0 && m_Object.GetUpgradeCatCoin(ability) == 0)
			{
				// In the no-cost case only the blueprint block moves, since
				// SetPowerUpContentsPrice has already hidden the price block.
				m_PowerUpContentsUI.m_BlueprintBase.localPosition = new Vector3(m_PowerUpContentsUI.m_MiddlePos.x, m_PowerUpContentsUI.m_MiddlePos.y, m_PowerUpContentsUI.m_BlueprintBase.localPosition.z);
			}
			else
			{
				m_PowerUpContentsUI.m_PriceBase.localPosition = new Vector3(m_PowerUpContentsUI.m_UpperPos.x, m_PowerUpContentsUI.m_UpperPos.y, m_PowerUpContentsUI.m_PriceBase.localPosition.z);
				m_PowerUpContentsUI.m_BlueprintBase.localPosition = new Vector3(m_PowerUpContentsUI.m_LowerPos.x, m_PowerUpContentsUI.m_LowerPos.y, m_PowerUpContentsUI.m_BlueprintBase.localPosition.z);
			}
			m_PowerUpContentsUI.m_BlueprintText.SetText(items.Value.ToString());

			//コモン開発ローカルかつ、端末内にキャッシュがないときにクラス分けしたキャッシュからだとロード失敗するので、FixedUpdateでBlit完了イベント入れてるのがおかしくなるので辞める
			m_PowerUpContentsUI.m_BlueprintIcon.loadAsync = true;
			m_PowerUpContentsUI.m_BlueprintIcon.dynamicAtlasAutoLoad = false;
			m_PowerUpContentsUI.m_BlueprintIcon.CancelLoad();
			SpriteUtility.SetItemSprite3(m_PowerUpContentsUI.m_BlueprintIcon, items.Key, ItemMaterialType.Default);
			m_PowerUpContentsUI.m_BlueprintIcon.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.LOW);
			m_PowerUpContentsUI.m_BlueprintIcon.transform.localScale = Vector3.one;
		}
	}

	#region SubClass

	/// <summary>
	/// Serializable so Unity can bind these grouped references in the inspector; the dialog's
	/// public fields of these types are filled there.
	/// </summary>
	[Serializable]
	public class SelectContentsUI
	{
		public GameObject m_Base;
		public ButtonObjects m_CoinButton;
		public ButtonObjects m_NyanCoinButton;
		public ButtonObjects m_ShortenTimeButton;
		public ButtonObjects m_DropRareItemButton;

		public exSprite m_FacilityIconSprite;
		public TextMeshHelper m_TitleText;

		[Serializable]
		public class ButtonObjects
		{
			public GameObject m_Base;
			public exSpriteBorder m_Border;
			public exSpriteBorder m_Lock;
			public exSpriteBorder m_PowerUpped;
			public exSpriteBorder m_LevelLock;
			public TextMeshHelper m_LevelText;
			public GameObject m_Effect;
			public exSprite m_CoinIcon;
			public exSprite m_CatCoinIcon;
			public exSpriteBorder m_PriceLable;
			public TextMeshHelper m_PriceText;
			public exSpriteBorder m_BlueprintLabel;
			public exSprite m_BlueprintIcon;
			public TextMeshHelper m_BlueprintText;

			//コインか設計図かどちらかがない場合、余っている方の真ん中にもう片方を表示するための座標
			//機能追加
			public Vector2 m_LabelUpperPos;
			/// <summary>
			/// Upper and lower are used when a price is shown, middle when only the blueprint label
			/// is.
			/// </summary>
			public Vector2 m_LabelMiddlePos;
			public Vector2 m_LabelLowerPos;
		}
	}

	[Serializable]
	public class PowerUpContentsUI
	{
		public GameObject m_Base;
		public TextMeshHelper m_DescriptionText;
		public exSprite m_FacilityIconSprite;
		public exSprite m_FacilityIconShadowSprite;
		public Transform m_PriceBase;
		public exSprite m_CoinIcon;
		public exSprite m_CatCoinIcon;
		public TextMeshHelper m_PriceText;
		public Transform m_BlueprintBase;
		public exSprite m_BlueprintIcon;
		public TextMeshHelper m_BlueprintText;

		public AbilitySubContents m_Coin;
		public AbilitySubContents m_NyanCoin;
		public AbilitySubContents m_ShortenTime;
		public AbilitySubContents m_DropRareItem;

		//コインか設計図かどちらかがない場合、余っている方の真ん中にもう片方を表示するための座標
		//機能追加
		public Vector2 m_UpperPos;
		/// <summary>
		/// Same slot scheme for the power-up panel: upper for price, lower for blueprint, middle
		/// for a blueprint shown alone.
		/// </summary>
		public Vector2 m_MiddlePos;
		public Vector2 m_LowerPos;

		[Serializable]
		public class AbilitySubContents
		{
			public GameObject m_Base;
		}
	}

	[Serializable]
	public class BlueprintCountUI
	{
		public exSprite m_NormalSprite;
		public TextMeshHelper m_NormalText;
		public exSprite m_SilverSprite;
		public TextMeshHelper m_SilverText;
		public exSprite m_GoldSprite;
		public TextMeshHelper m_GoldText;
	}
	#endregion
}
