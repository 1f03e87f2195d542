/*
 * Builds and runs the level-up dialog. StartOpen reads the displayed level's row from the level
 * table and fills a six-entry list of unlock slots, with NONE for slots that are empty or whose
 * function is locked. It then adjusts that list, sets shop badges and the coin payout, and fills
 * either six separate item frames or a combined three-column box for a chicken coop, cow pasture,
 * apiary or pig pen. m_AnimalGetFlag and the icon count from that fill decide the layout in
 * SetIconPos and the clip choice in UIAnimation, so both must run after the fill. The coin amount
 * waits in m_CoinCounter until FinishClose credits it. FixedUpdate reports when the box's async
 * sprites have loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LvUpDialog : DialogBase
{
	public TextMeshHelper m_LevelFont;     //背景レベルマーク
	public Transform m_Crackers;		//クラッカー
	public BackLightAnimation m_LevelBackLight;//表示枠背景エフェクト
	/// <summary>
	/// Element 0 is laid out through its parent transform in SetIconPos, and that parent's
	/// exSpriteBorder sets its frame size. StartOpen indexes the unlock list by frame index, so
	/// this array must not hold more than six frames.
	/// </summary>
	public Transform[] m_UnlockItemList;//レベルアップが可能なitemリストデータ

	public Transform m_AnimalBox;			  //3こ用のbox
	public TextMeshHelper m_LevelUpText;        //レベルアップしたおめでとうのコメント
	public Animation m_AnimalSubItem0;  //3こ用のsub
	public Animation m_AnimalSubItem1;  //3こ用のsub
	public Transform m_CloseButton;			  //closeボタン
	/// <summary>
	/// Coin count from a COIN slot. StartOpen sets it, the COIN name label shows it, and
	/// FinishClose credits it when it is above zero.
	/// </summary>
	private int m_CoinCounter;

	private List<int> m_NewItemNum = new List<int>(); //何番目に新しいアイテムが置いてあるか検出する用

	/// <summary>
	/// Set once the combined box has been used for a slot. Every later slot in the fill loop then
	/// takes the same branch, and SetIconPos and UIAnimation shift their counts by it.
	/// </summary>
	private bool m_AnimalGetFlag;
	private float m_DeltaTime;
	/// <summary>
	/// Sprites of the combined box, assigned only when it is filled; they stay null otherwise,
	/// which FixedUpdate checks.
	/// </summary>
	private exSprite m_Animal1;
	private exSprite m_Animal2;
	private exSprite m_Animal3;

	protected override void StartOpen()
	{
		// The pending level-up flag is cleared as soon as the dialog starts opening.
		PlayerController.SetLvUpFlag(false);//フラグをFALSE

		// The displayed level indexes the level table directly, so it must be a valid row index.
		int level = PlayerController.GetDummyLevel();
		int fishingLv = FishingController.sInstance.m_DummyLevel;

		int newItemNum = 0; 
        int coinvalue = 0;

		m_LevelFont.SetText(level.ToString());
		m_LevelBackLight.SetSpeedRate(0.1f);

		//ボタンを押せないようにする
		m_CloseButton.GetComponent<ButtonManager>().SetDisableCollider();

		LevelController lvData = GameController.sInstance.m_LevelController;
		ItemListParam itemData = GameController.sInstance.m_ItemList;

		//本番だとDataBaseから読んできちゃうので FunctionUnlockがきかないのでフラグのチェック
		List<ItemList> unlockItems = new List<ItemList>();
		// Each of the six blocks adds exactly one entry, either the item or a NONE placeholder, so
		// unlockItems always has six entries in slot order. An item is kept only when its function
		// type is unlocked.
		if (lvData.Param[level].LevelUnLockItem_0 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemData.Param[(int)lvData.Param[level
			].LevelUnLockItem_0].FunctionType))
		{
			unlockItems.Add(lvData.Param[level].LevelUnLockItem_0);
			if (lvData.Param[level].LevelUnLockItem_0 != ItemList.NONE) 
			{
				// Items with a real shop type count toward the shop badge; NONE and DEFAULT shop
				// types are slot rewards, of which only COIN carries a payout.
				if (itemData.Param[(int)lvData.Param[level].LevelUnLockItem_0].ShopType != ShopType.NONE
					&& itemData.Param[(int)lvData.Param[level].LevelUnLockItem_0].ShopType != ShopType.DEFAULT)
				{ 	//スロット枠でないからカウントON
					newItemNum++; 
				}
				else
				{	//スロットの枠で金だった場合
					// If several slots hold COIN, each overwrites coinvalue, so the last COIN
					// slot's count is the payout.
					if (lvData.Param[level].LevelUnLockItem_0 == ItemList.COIN)
					{
						coinvalue = lvData.Param[level].LevelUnLockItemCount_0;
					}
				}
			}
		}
		else
		{
			unlockItems.Add(ItemList.NONE);
		}

		if (lvData.Param[level].LevelUnLockItem_1 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemData.Param[(int)lvData.Param[level
			].LevelUnLockItem_1].FunctionType))
		{
			unlockItems.Add(lvData.Param[level].LevelUnLockItem_1);
			if (lvData.Param[level].LevelUnLockItem_1 != ItemList.NONE) 
			{
				if (itemData.Param[(int)lvData.Param[level].LevelUnLockItem_1].ShopType != ShopType.NONE
					&& itemData.Param[(int)lvData.Param[level].LevelUnLockItem_1].ShopType != ShopType.DEFAULT)
				{ 	//スロット枠でないからカウントON
					newItemNum++; 
				}
				else
				{	//スロットの枠で金だった場合
					if (lvData.Param[level].LevelUnLockItem_1 == ItemList.COIN)
					{
						coinvalue = lvData.Param[level].LevelUnLockItemCount_1;
					}
				}
			}
		}
		else
		{
			unlockItems.Add(ItemList.NONE);
		}

		if (lvData.Param[level].LevelUnLockItem_2 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemData.Param[(int)lvData.Param[level
			].LevelUnLockItem_2].FunctionType))
		{
			unlockItems.Add(lvData.Param[level].LevelUnLockItem_2);
			if (lvData.Param[level].LevelUnLockItem_2 != ItemList.NONE) 
			{
				if (itemData.Param[(int)lvData.Param[level].LevelUnLockItem_2].ShopType != ShopType.NONE
					&& itemData.Param[(int)lvData.Param[level].LevelUnLockItem_2].ShopType != ShopType.DEFAULT)
				{ 	//スロット枠でないからカウントON
					newItemNum++; 
				}
				else
				{	//スロットの枠で金だった場合
					if (lvData.Param[level].LevelUnLockItem_2 == ItemList.COIN)
					{
						coinvalue = lvData.Param[level].LevelUnLockItemCount_2;
					}
				}
			}
		}
		else
		{
			unlockItems.Add(ItemList.NONE);
		}

		if (lvData.Param[level].LevelUnLockItem_3 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemData.Param[(int)lvData.Param[level
			].LevelUnLockItem_3].FunctionType))
		{
			unlockItems.Add(lvData.Param[level].LevelUnLockItem_3);
			if (lvData.Param[level].LevelUnLockItem_3 != ItemList.NONE) 
			{
				if (itemData.Param[(int)lvData.Param[level].LevelUnLockItem_3].ShopType != ShopType.NONE
					&& itemData.Param[(int)lvData.Param[level].LevelUnLockItem_3].ShopType != ShopType.DEFAULT)
				{ 	//スロット枠でないからカウントON
					newItemNum++; 
					// Only slot 3 removes a chicken coop from the new-shop-item list; the other
					// slots only count it.
					if (lvData.Param[level].LevelUnLockItem_3 == ItemList.CHICKENCOOP) 
					{
						PlayerController.RemoveNewShopItemList(lvData.Param[level].LevelUnLockItem_3);
					}
				}
				else
				{	//スロットの枠で金だった場合
					if (lvData.Param[level].LevelUnLockItem_3 == ItemList.COIN)
					{
						coinvalue = lvData.Param[level].LevelUnLockItemCount_3;
					}
				}
			}
		}
		else
		{
			unlockItems.Add(ItemList.NONE);
		}

		if (lvData.Param[level].LevelUnLockItem_4 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemData.Param[(int)lvData.Param[level
			].LevelUnLockItem_4].FunctionType))
		{
			unlockItems.Add(lvData.Param[level].LevelUnLockItem_4);
			if (lvData.Param[level].LevelUnLockItem_4 != ItemList.NONE) 
			{
				if (itemData.Param[(int)lvData.Param[level].LevelUnLockItem_4].ShopType != ShopType.NONE
					&& itemData.Param[(int)lvData.Param[level].LevelUnLockItem_4].ShopType != ShopType.DEFAULT)
				{ 	//スロット枠でないからカウントON
					newItemNum++; 
				}
				else
				{	//スロットの枠で金だった場合
					if (lvData.Param[level].LevelUnLockItem_4 == ItemList.COIN)
					{
						coinvalue = lvData.Param[level].LevelUnLockItemCount_4;
					}
				}
			}
		}
		else
		{
			unlockItems.Add(ItemList.NONE);
		}

		if (lvData.Param[level].LevelUnLockItem_5 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemData.Param[(int)lvData.Param[level
			].LevelUnLockItem_5].FunctionType))
		{
			unlockItems.Add(lvData.Param[level].LevelUnLockItem_5);
			if (lvData.Param[level].LevelUnLockItem_5 != ItemList.NONE) 
			{
				if (itemData.Param[(int)lvData.Param[level].LevelUnLockItem_5].ShopType != ShopType.NONE
					&& itemData.Param[(int)lvData.Param[level].LevelUnLockItem_5].ShopType != ShopType.DEFAULT)
				{ 	//スロット枠でないからカウントON
					newItemNum++; 
				}
				else
				{	//スロットの枠で金だった場合
					if (lvData.Param[level].LevelUnLockItem_5 == ItemList.COIN)
					{
						coinvalue = lvData.Param[level].LevelUnLockItemCount_5;
					}
				}
			}
		}
		else
		{
			unlockItems.Add(ItemList.NONE);
		}

		//二つ目解放されてなければ開放できない
		if (level >= 100 && !FunctionController.I.IsFunctionUnlocked(FunctionType.SECOND_ISLAND))
		{
			for (int i = 0; i < unlockItems.Count; i++)
			{
				if (unlockItems[i] == ItemList.NYANKO)
				{
					unlockItems[i] = ItemList.NONE;
				}
			}
		}

		//養鶏場が出ないように
		if (unlockItems.Any(c => c == ItemList.CHICKENCOOP))
		{
			unlockItems.Remove(ItemList.CHICKENCOOP);
			unlockItems.Add(ItemList.NONE);
		}

        // Fishing-gated items are added only if their unlock level is this level, the current
        // fishing level meets their requirement, their function is unlocked and they are not
        // already listed.
        var fishingUnlockList = GameController.sInstance.m_ItemList.GetItemsRequiredFishingLv();
        foreach (var fishingUnlock in fishingUnlockList)
        {
            if (fishingUnlock.UnLockLevel == level && fishingUnlock.UnLockFishingLevel <= FishingController.GetLevel() && FunctionController.I.IsFunctionUnlocked(fishingUnlock.FunctionType) && !unlockItems.Contains(fishingUnlock.ObjectName))
            {
                // The item takes the first NONE among slots 0 to 4; the last slot is never filled
                // here, and with no free slot the item is not shown.
                for (int i = 0; i < unlockItems.Count - 1; i++) //NONE（nothing）検索回数
                {
                    if (unlockItems[i] == ItemList.NONE)
                    {
                        unlockItems[i] = fishingUnlock.ObjectName;
                        break;
                    }
                }
            }
        }

		//Nyankoが開放されるとショップを開いた時にバッチが二つ付く奇病オイルが含まれてそれを解消
		if (newItemNum > 0)
		{
			if (level == 4)
			{
				newItemNum -= 1;
			}
			UIController.ShopBadgeOn(newItemNum);
		}
        // The decoration-parts campaign badge is shown once per campaign name, only outside a
        // friend island and from player level 10. The prefs flag is set before the badge turns on,
        // so later level-ups skip it.
        if (!FriendIslandController.In() &&
            10 <= PlayerController.GetLevel() &&
            EventController.IS_ACTIVE_CAMPAIGN_DECOPARTS &&
            !PrefsAccessor.HasCampaingBadgeShown(EventController.CAMPAIGN_DECOPARTS_NAME) &&
                   EventController.CAMPAIGN_DECOPARTS_NAME == PKidsSettings.EVENT_NAME)
        {
            PrefsAccessor.EnableCampaignBadgeShown(EventController.CAMPAIGN_DECOPARTS_NAME);

            UIController.ShopPKidsBadgeOn();
        }
			
		// Stored for the COIN name label below and for the payout in FinishClose.
		m_CoinCounter = coinvalue;

		//描画作業フェーズ
		ItemListParam param = GameController.sInstance.m_ItemList;

		int iconCount = 0;
		m_AnimalGetFlag = false;
		exAtlas atlas = m_AnimalBox.FindChild("MainItem").GetComponent<exSprite>().atlas;
		for (int i = 0; i < (m_UnlockItemList.Length); i++)
		{
			// Item取得がNoneだった時のスルー
			if (unlockItems[i] == ItemList.NONE)
			{
				m_UnlockItemList[i].gameObject.SetActive(false);
			}
			// Itemの拡張の時も表記しない
			else if (unlockItems[i] == ItemList.EXTENDSHOP)
			{
				m_UnlockItemList[i].gameObject.SetActive(false);
			}
			else if (unlockItems[i] == ItemList.CRUISESHIP_EXTEND)
			{
				m_UnlockItemList[i].gameObject.SetActive(false);
			}
			// 1列以上か？
			else if (m_AnimalGetFlag || unlockItems[i] == ItemList.CHICKENCOOP || unlockItems[i] == ItemList.COWPASTURE
					||unlockItems[i] == ItemList.APIARY || unlockItems[i] == ItemList.PIGPEN)
			{
				// 一つ目はpopUpが別
				if (i == 0)
				{
					// Children are matched by name; children with other names are left untouched.
					foreach (Transform child in m_AnimalBox)
					{
						exSprite icon = child.GetComponent<exSprite>();
						switch (child.name)
						{
						case "MainItem":
							m_Animal1 = icon;
							icon.dynamicAtlasAutoLoad = false;
							icon.loadAsync = true;
							icon.CancelLoad();
							SpriteUtility.SetItemSprite3(icon, unlockItems[0]);
							icon.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.MIDDLE);
							break;
						case "SubItem_0":
							m_Animal2 = icon;
							icon.dynamicAtlasAutoLoad = false;
							icon.loadAsync = true;
							icon.CancelLoad();
							SpriteUtility.SetItemSprite3(icon, unlockItems[2]);
							icon.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.MIDDLE);
							icon.scale = GetSpriteAutoScale(icon);
							break;
						case "SubItem_1":
							m_Animal3 = icon;
							icon.dynamicAtlasAutoLoad = false;
							icon.loadAsync = true;
							icon.CancelLoad();
							SpriteUtility.SetItemSprite3(icon, unlockItems[2]);
							icon.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.MIDDLE);
							icon.scale = GetSpriteAutoScale(icon);
							break;
						case "New":
						case "BackLight":
							child.gameObject.SetActive(true);
							break;
						case "Name_r":
							string nameR = GameString.GetString(unlockItems[2].ToString() + "_r", false, true);
							// A missing reading string gives an empty label, and the character
							// size is left as it was.
							if (nameR != null)
							{
								int strlen = 0;
								//とりあえず日本語の時のみの強制調整だけ
								if (Property.LanguageIndex == Property.LANGUAGES.JP)
								{
									strlen = nameR.IndexOf("(");
									if (strlen >= 0)
									{
										nameR = nameR.Remove(0, strlen);
									}
									strlen = nameR.Length;
								}
								else
								{
									strlen = nameR.Length;
								}

								child.GetComponent<TextMesh>().characterSize = 6f;
							}
							else
							{
								nameR = string.Empty;
							}

							child.GetComponent<TextMeshHelper>().SetText(nameR);
							break;
						case "Name":
							string name = GameString.GetString(unlockItems[2].ToString(), false, true);
							// Character size comes from the name's length and the language; see
							// GetCharacterSize.
							child.GetComponent<TextMesh>().characterSize = GetCharacterSize(name.Length, Property.LanguageIndex);
							child.GetComponent<TextMeshHelper>().SetText(name);
							break;
						}
					}
					// The box takes the place of frames 0 to 2, so those frames are hidden.
					m_UnlockItemList[0].gameObject.SetActive(false);
					m_UnlockItemList[1].gameObject.SetActive(false);
					m_UnlockItemList[2].gameObject.SetActive(false);
					m_AnimalBox.gameObject.SetActive(true);
					m_AnimalGetFlag = true;

					// 一つ目表示、二つ非表示だけど二つ分数えてくとあぶない
					i += 2;

					// The box counts as three icons. SetIconPos subtracts 2 and UIAnimation
					// subtracts 1 when the flag is set. For example, the box plus two items gives
					// 5, a layout count of 3 and an animation count of 4.
					iconCount += 3;
				}
				else
				{
					foreach (Transform child in m_UnlockItemList[i])
					{
						switch (child.name)
						{
						case "Item":
							child.GetComponent<ItemIconSprite>().SetSprite(unlockItems[i]);
							break;
						case "New":
						case "BackLight":
							ItemListParam.InnerClass itemInfo = param.Param[(int)unlockItems[i]];
							// The New mark and back light show only for items whose unlock level
							// is this level and whose fishing requirement is met by the fishing
							// level read at the start.
							if (itemInfo.UnLockLevel == level && itemInfo.UnLockFishingLevel <= fishingLv)
							{
								child.gameObject.SetActive(true);
							}
							else
							{
								child.gameObject.SetActive(false);
							}
							break;
						case "Name_r":
							string nameR = GameString.GetString(unlockItems[i].ToString() + "_r", false, true);
							if (nameR != null)
							{
								int strlen = 0;
								//とりあえず日本語の時のみの強制調整だけ
								if (Property.LanguageIndex == Property.LANGUAGES.JP)
								{
									strlen = nameR.IndexOf("(");
									if (strlen >= 0)
									{
										nameR = nameR.Remove(0, strlen);
									}
									strlen = nameR.Length;
								}
								else
								{
									strlen = nameR.Length;
								}

								child.GetComponent<TextMesh>().characterSize = 6f;
							}
							else
							{
                                nameR = string.Empty;
							}

							child.GetComponent<TextMeshHelper>().SetText(nameR);
							break;
						case "Name":
							string name = GameString.GetString(unlockItems[i].ToString(), false, true);
							child.GetComponent<TextMesh>().characterSize = GetCharacterSize(name.Length, Property.LanguageIndex);
							child.GetComponent<TextMeshHelper>().SetText(name);							break;
						}
					}
					m_UnlockItemList[i].gameObject.SetActive(true);

					iconCount += 1;
				}
			}
			// 0列
			else
			{
				foreach (Transform child in m_UnlockItemList[i])
				{
					switch (child.name)
					{
					case "Item":
						// Only plain frames get their icon colour reset to white before the sprite
						// is set.
						child.GetComponent<exSprite>().color = Color.white;
						child.GetComponent<ItemIconSprite>().SetSprite(unlockItems[i]);
						break;
					case "New":
					case "BackLight":
						ItemListParam.InnerClass itemInfo = param.Param[(int)unlockItems[i]];
						if (itemInfo.UnLockLevel == level && itemInfo.UnLockFishingLevel <= fishingLv)
						{
							child.gameObject.SetActive(true);
						}
						else
						{
							child.gameObject.SetActive(false);
						}
						break;
					case "Name_r":
						string nameR = GameString.GetString(unlockItems[i].ToString() + "_r", false, true);
						if (nameR != null)
						{
							int strlen = 0;
							//とりあえず日本語の時のみの強制調整だけ
							if (Property.LanguageIndex == Property.LANGUAGES.JP)
							{
								strlen = nameR.IndexOf("(");
								if (strlen >= 0)
								{
									nameR = nameR.Remove(0, strlen);
								}
								strlen = nameR.Length;
							}
							else
							{
								strlen = nameR.Length;
							}

							child.GetComponent<TextMesh>().characterSize = 6f;
						}
						else
						{
							nameR = string.Empty;
						}

						child.GetComponent<TextMeshHelper>().SetText(nameR);
						break;
					case "Name":
						string name = GameString.GetString(unlockItems[i].ToString(), false, true);
						child.GetComponent<TextMesh>().characterSize = GetCharacterSize(name.Length, Property.LanguageIndex);
						//コインだった場合のみポジションを修整
						if (unlockItems[i] == ItemList.COIN)
						{
							child.GetComponent<TextMeshHelper>().SetText(Util.Number2StringComma(m_CoinCounter) + name);
						}
						else
						{
							child.GetComponent<TextMeshHelper>().SetText(name);
						}
						break;
					}
				}
				m_UnlockItemList[i].gameObject.SetActive(true);
				m_AnimalBox.gameObject.SetActive(false);

				iconCount += 1;
			}
		}

		//レベルアップのコメントを取得して出力をする
		m_LevelUpText.SetText(GetLevelUpText(lvData, level, unlockItems)); //おめでとうのコメント

		// Layout must come before the opening animation, and both depend on iconCount and
		// m_AnimalGetFlag from the loop above.
		SetIconPos(iconCount);
		UIAnimation("start", iconCount);

		//セーブフラグを立てる
		AutoSave.SaveWhenNextFrame(true);
	}

	/// <summary>
	/// English uses 6 above 14 characters and 8 otherwise. Other languages use 5 above 10, 6 for 8
	/// to 10 and 8 for up to 7. For example, a 9-character Japanese name gets 6.
	/// </summary>
	private int GetCharacterSize(int charCount, Property.LANGUAGES languageIndex)
	{
		if (languageIndex == Property.LANGUAGES.EN)
        {
            if (charCount > 14)
            {
                return 6;
            }
            else
            {
                return 8;
            }
        }
        else
        {
            if (charCount > 10)
            {
                return 5;
            }
            else if (charCount > 7)
            {
                return 6;
            }
            else
            {
                return 8;
            }
        }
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

	/// <summary>
	/// Runs the tutorial event, credits any coin payout to dummy money, notifies the UI controller
	/// if one exists, and then deactivates the dialog.
	/// </summary>
	protected override void FinishClose()
	{
		//チュートリアルのレベルアップイベントを送る
		TutorialController.OnLevelUp();
		//ダミー所持金の変更
        if (m_CoinCounter > 0)
        {
            PlayerController.AddDummyMoney(m_CoinCounter, true);
        }
		if (UIController.sInstance != null)
		{
			UIController.sInstance.OnLevelUp();
		}

		gameObject.SetActive(false);
	}

	/// <summary>
	/// On release of the close button the dialog is closed and cracker emission stops; other
	/// buttons are ignored.
	/// </summary>
	public override void ButtonReleased(ButtonManager iButton)
	{
		switch (iButton.name)
		{
		case "CloseButton":
			//DialogControllerでダイアログを閉じる処理をする
				UIController.CloseDialog(this.name);
			//クラッカーのエフェクトを非表示にする
			HideClackerParticle();
			break;
		}
	}

	/// <summary>
	/// The close button is handled here as on release. For any other button, the ItemIconBox child
	/// with the same name has its running clip stopped before TapLevelUpIcon plays.
	/// </summary>
	public void ButtonPressed(ButtonManager iButton)
	{
		switch (iButton.name)
		{
		case "CloseButton":
			//DialogControllerでダイアログを閉じる処理をする
			//引数のFinishObjは使わない
			UIController.CloseDialog(this.name);
			//クラッカーのエフェクトを非表示にする
			HideClackerParticle();
			return;
		}
		//ボタンが押されたときの処理をする
		Transform itemIconBox = transform.FindChild("ItemIconBox");
		if (itemIconBox != null)
		{
			//スプライトが押されているボタンであるか
			foreach (Transform child in itemIconBox)
			{
				if (child.name == iButton.name)
				{
					child.GetComponent<Animation>().Stop();
					child.GetComponent<Animation>().Play("TapLevelUpIcon");
				}
			}
		}
	}

	//アイコン配置場所調整用
	private void SetIconPos(int count)
	{
		//一つそのまま表示されてる場合は、-2して計算
		count = m_AnimalGetFlag ? count - 2 : count;

		// Three or more columns use the wider dialog, background and close-button position.
		GetComponent<exSpriteBorder>().width = (count >= 3) ? 750f : 630f;

		foreach (Transform child in transform)
		{
			switch (child.name)
			{
			case "Bg":  //背景の長さ
				child.GetComponent<exSpriteBorder>().width = (count >= 3) ? 350f : 290f;
				break;
			case "CloseButton":
				child.localPosition = (count >= 3) ? new Vector3(540f, 300f, -75f) : new Vector3(430f, 300f, -75f); //ボタン
				break;
			case "Star":
				// The star and the level-up text move up to the top row from 4 columns with the
				// box, or 5 without it.
				if (m_AnimalGetFlag)
				{ //Animalが含まれている用に移動
					child.localPosition = (count >= 4) ? new Vector3(-440f, 200f, -3f) : new Vector3(0f, 190f, -3f);
				}
				else
				{
					child.localPosition = (count >= 5) ? new Vector3(-440f, 200f, -3f) : new Vector3(0f, 190f, -3f);
				}
				break;
			case "LevelUpText":
				if (m_AnimalGetFlag)
				{ //Animalが含まれている用に移動
					child.localPosition = (count >= 4) ? new Vector3(0f, 175f, -5f) : new Vector3(0f, 60f, -5f);
				}
				else
				{
					child.localPosition = (count >= 5) ? new Vector3(0f, 175f, -5f) : new Vector3(0f, 60f, -5f);
				}
				break;
			default:
				break;
			}
		}

		for (int i = 0; i < (m_UnlockItemList.Length); i++)
		{
			float boxX = 0f; //IconのRect(Width)
			float boxY = 0f; //IconのRect(Height)
			Vector3 boxPosNew = Vector3.zero;
			Vector3 boxPosName = Vector3.zero;
			Vector3 boxPosNameR = Vector3.zero;
			Vector3 boxPosIcon = Vector3.zero;


			// 取得する物が1個以下の時
			if (count < 2)
			{
				boxX = 220f;
				boxY = 220f;
				boxPosNew = new Vector3(0f, 140f, -3f);
				boxPosName = new Vector3(0f, -90f, -5f);
				boxPosNameR = new Vector3(0f, -120f, -5f);
				boxPosIcon = new Vector3(0f, -2f, -2f);
			}
			//取得する物が4個以下でAnimalいない時
			else if (count < 5 && !m_AnimalGetFlag)
			{
				boxX = 170f;
				boxY = 220f;
				boxPosNew = new Vector3(0f, 140f, -3f);
				boxPosName = new Vector3(0f, -90f, -5f);
				boxPosNameR = new Vector3(0f, -120f, -5f);
				boxPosIcon = new Vector3(0f, -2f, -2f);
			}
			//Animalいる時
			//取得する物が5個以上の時
			else
			{
				boxX = 160f;
				boxY = 150f;
				boxPosNew = new Vector3(0f, 85f, -3f);
				boxPosName = new Vector3(0f, -60f, -5f);
				boxPosNameR = new Vector3(0f, -90f, -5f);
				boxPosIcon = new Vector3(0f, 5f, -2f);
			}

			// Slot 0 is sized through its parent, matching how it is positioned below.
			Transform iconTr = (i == 0) ? m_UnlockItemList[i].parent.transform : m_UnlockItemList[i]; //CoopのXが違ったので
			exSpriteBorder spriteBorder = iconTr.GetComponent<exSpriteBorder>();
			//Animalが含まれる場合には表記を変更を行う
			if (m_AnimalGetFlag)
			{
				// With the box, frames shrink to the two-row layout from 4 columns. The box itself
				// is 320 wide, and its main icon scales to 1.5 instead of 2.
				boxY = (count >= 4) ? 150f : 220f;
				boxPosNew = (count >= 4) ? new Vector3(0f, 85f, -3f) : new Vector3(0f, 140f, -3f);
				boxPosName = (count >= 4) ? new Vector3(0f, -60f, -5f) : new Vector3(0f, -90f, -5f);
				boxPosNameR = (count >= 4) ? new Vector3(0f, -90f, -5f) : new Vector3(0f, -120f, -5f);
				boxPosIcon = (count >= 4) ? new Vector3(0f, 5f, -2f) : new Vector3(0f, -2f, -2f);
				//Animalはマイナスが設定されており横も狭いのでずらすので、2Box前提で設置して詰めたい
				spriteBorder.height = boxY;
				if (i == 0)
				{
					spriteBorder.width = 320f;
					m_AnimalBox.FindChild("New").transform.localPosition = boxPosNew;
					m_AnimalBox.FindChild("Name").transform.localPosition = boxPosName;
					m_AnimalBox.FindChild("Name_r").transform.localPosition = boxPosNameR;
					m_AnimalBox.FindChild("MainItem").transform.localPosition = boxPosIcon;
					m_AnimalBox.FindChild("MainItem").GetComponent<exSprite>().scale = (count >= 4) ? new Vector2(1.5f, 1.5f) : new Vector2(2f, 2f);
				}
				else
				{
					spriteBorder.width = boxX;
					m_UnlockItemList[i].FindChild("New").transform.localPosition = boxPosNew;
					m_UnlockItemList[i].FindChild("Name").transform.localPosition = boxPosName;
					m_UnlockItemList[i].FindChild("Name_r").transform.localPosition = boxPosNameR;
					m_UnlockItemList[i].FindChild("Item").transform.localPosition = boxPosIcon;
				}
			}
			//Animalが含まれない場合には時通りの表記
			else
			{
				spriteBorder.width = boxX;
				spriteBorder.height = boxY;
				m_UnlockItemList[i].FindChild("New").transform.localPosition = boxPosNew;
				m_UnlockItemList[i].FindChild("Name").transform.localPosition = boxPosName;
				m_UnlockItemList[i].FindChild("Name_r").transform.localPosition = boxPosNameR;
				m_UnlockItemList[i].FindChild("Item").transform.localPosition = boxPosIcon;
			}
		}

		if (m_AnimalGetFlag)
		{
			// With the box, only counts 2 to 4 are placed, and the box's parent takes the first
			// position. For example, count 3 puts the box at -250 and frames 3 and 4 at 125 and
			// 375.
			switch (count)
			{
			case 2:
				m_UnlockItemList[0].parent.localPosition = new Vector3(-140f, -170f, 1f);
				m_UnlockItemList[3].localPosition = new Vector3(250f, -170f, 1f);
				break;
			case 3:
				m_UnlockItemList[0].parent.localPosition = new Vector3(-250f, -170f, 1f);
				m_UnlockItemList[3].localPosition = new Vector3(125f, -170f, 1f);
				m_UnlockItemList[4].localPosition = new Vector3(375f, -170f, 1f);
				break;
			case 4:
				m_UnlockItemList[0].parent.localPosition = new Vector3(-120f, 0f, 0f);
				m_UnlockItemList[3].localPosition = new Vector3(250f, 0f, 0f);
				m_UnlockItemList[4].localPosition = new Vector3(-125f, -235f, 0f);
				m_UnlockItemList[5].localPosition = new Vector3(125f, -235f, 0f);
				break;
			default:
				break;
			}
		}
		else
		{
			// Without the box, counts 1 to 4 sit in one row at y -170. Counts 5 and 6 use two rows
			// at y 0 and y -235; for example, count 4 gives x -375, -125, 125 and 375.
			switch (count)
			{
			case 1:
				m_UnlockItemList[0].parent.localPosition = new Vector3(0f, -170f, 1f);
				break;
			case 2:
				m_UnlockItemList[0].parent.localPosition = new Vector3(-125f, -170f, 1f);
				m_UnlockItemList[1].localPosition = new Vector3(125f, -170f, 1f);
				break;
			case 3:
				m_UnlockItemList[0].parent.localPosition = new Vector3(-250f, -170f, 1f);
				m_UnlockItemList[1].localPosition = new Vector3(0f, -170f, 1f);
				m_UnlockItemList[2].localPosition = new Vector3(250f, -170f, 1f);
				break;
			case 4:
				m_UnlockItemList[0].parent.localPosition = new Vector3(-375f, -170f, 1f);
				m_UnlockItemList[1].localPosition = new Vector3(-125f, -170f, 1f);
				m_UnlockItemList[2].localPosition = new Vector3(125f, -170f, 1f);
				m_UnlockItemList[3].localPosition = new Vector3(375f, -170f, 1f);
				break;
			case 5:
				m_UnlockItemList[0].parent.localPosition = new Vector3(-250f, 0f, 0f);
				m_UnlockItemList[1].localPosition = new Vector3(0f, 0f, 0f);
				m_UnlockItemList[2].localPosition = new Vector3(250f, 0f, 0f);
				m_UnlockItemList[3].localPosition = new Vector3(-125f, -235f, 0f);
				m_UnlockItemList[4].localPosition = new Vector3(125f, -235f, 0f);
				break;
			case 6:
				m_UnlockItemList[0].parent.localPosition = new Vector3(-250f, 0f, 0f);
				m_UnlockItemList[1].localPosition = new Vector3(0f, 0f, 0f);
				m_UnlockItemList[2].localPosition = new Vector3(250f, 0f, 0f);
				m_UnlockItemList[3].localPosition = new Vector3(-250f, -235f, 0f);
				m_UnlockItemList[4].localPosition = new Vector3(0f, -235f, 0f);
				m_UnlockItemList[5].localPosition = new Vector3(250f, -235f, 0f);
				break;
			default:
				break;
			}
		}
	}


	/// <summary>
	/// Clip names are built as childName_typeAnimation; for example, child "Bg" with type "start"
	/// plays "Bg_startAnimation". Children without an Animation or without that clip are skipped.
	/// </summary>
	private void UIAnimation(string type, int itemCount = 0)
	{
		if (m_AnimalGetFlag) //AnimalBoxがあった時は
		{
			// The box counted as three icons, so subtracting one here leaves it counting as two.
			itemCount--;
			//Animalアイテムを回転させる
			m_AnimalSubItem0.Play("SubItem0Animation");
			m_AnimalSubItem1.Play("SubItem1Animation");
		}
		m_CloseButton.GetComponent<Animation>().Play("CloseButtonAnimation");

		//以下の場合にはViewが大きすぎるのでアニメーションを変更する
		if (itemCount > 4)
		{
			foreach (Transform child in transform)
			{
				//直下Transform
				string name = child.name + "_" + type + "2Animation";
				if (child.GetComponent<Animation>() != null)
				{
					if (child.GetComponent<Animation>()[name] != null)
					{
						child.GetComponent<Animation>().Play(name);
					}
					else
					{
						name = child.name + "_" + type + "Animation";
						if (child.GetComponent<Animation>()[name] != null)
						{
							child.GetComponent<Animation>().Play(name);
						}
					}
				}

				// アイコンのアニメーションで強制的に上書きする
				if (child.name == "ItemIconBox")
				{
					foreach (Transform childIcon in child)
					{
						name = childIcon.name + "_" + type + "Animation";
						if (childIcon.GetComponent<Animation>() != null && childIcon.gameObject.activeSelf)
						{
							if (childIcon.GetComponent<Animation>()[name] != null)
							{
								childIcon.GetComponent<Animation>().Play(name);
							}
						}
					}
				}
			}
		}
		else
		{
			foreach (Transform child in transform)
			{
				string name = child.name + "_" + type + "Animation";
				if (child.GetComponent<Animation>() != null && child.GetComponent<Animation>()[name] != null)
				{
					child.GetComponent<Animation>().Play(name);
				}

				if (child.name == "ItemIconBox")
				{
					foreach (Transform childIcon in child)
					{
						name = childIcon.name + "_" + type + "Animation";
						if (childIcon.GetComponent<Animation>() != null && childIcon.gameObject.activeSelf)
						{
							if (childIcon.GetComponent<Animation>()[name] != null)
							{
								childIcon.GetComponent<Animation>().Play(name);
							}
						}
					}
				}
			}
		}
	}

	//レベルアップのコメントを出力する
	private string GetLevelUpText(LevelController param, int level, List<ItemList> unlockItems)
	{
		ItemListParam itemList = GameController.sInstance.m_ItemList;

		string itemName = string.Empty;

		string commentType = param.Param[level].CommentType;

		//特定のコメント文を連結する
		if (commentType == "COMMENT0" || commentType == "COMMENT24")
		{
			if (commentType == "COMMENT0")
			{
				// Up to two matching names are joined when four or fewer slots hold items; with
				// five or six, only the first matching name is used.
				int getNum = (unlockItems.Count(c => c != ItemList.NONE) <= 4) ? 2 : 1;

				int checkcheck = 0;

				foreach (ItemList item in unlockItems)
				{
					if (item != ItemList.NONE)
					{
						// COMMENT0 names barn, silo, cruise-ship or building items; COMMENT24
						// below names decoration items.
						if (itemList.Param[(int)item].IsBarnItem ||
						   itemList.Param[(int)item].IsSiloItem ||
						   itemList.Param[(int)item].ShopType == ShopType.CRUISESHIP ||
						   itemList.Param[(int)item].ShopType == ShopType.BUILDING)
						{
							if (itemName == string.Empty)
							{
								if (Property.LanguageIndex != Property.LANGUAGES.EN)
								{
									itemName += GameString.GetStringInSentence(item.ToString(), false, true);
								}
								else
								{
									itemName += " " + GameString.GetStringInSentence(item.ToString(), false, true);
								}
							}
							else
							{
								if (Property.LanguageIndex != Property.LANGUAGES.EN)
								{
									itemName += " " + GameString.GetString("CONNECTION0", false, true) + " " + GameString.GetStringInSentence(item.ToString(), false, true);
								}
								else
								{
									itemName += GameString.GetString("CONNECTION0", false, true) + " " + GameString.GetStringInSentence(item.ToString(), false, true);
								}
							}
							++checkcheck;
						}
					}

					if (checkcheck >= getNum)
						break;
				}
				//今の言語に合わせてスタイルに分類する
				if (Property.LanguageIndex != Property.LANGUAGES.EN)
				{
					itemName += GameString.GetString("COMMENT0", false, true);
				}
				else
				{
					itemName = GameString.GetString("COMMENT0", false, true) + itemName;
				}
			}
			else if (commentType == "COMMENT24")
			{
				int getNum = (unlockItems.Count(c => c != ItemList.NONE) <= 4) ? 2 : 1;
				int checkcheck = 0;
				//デコレーションを含めて見つければ教えて
				foreach (ItemList item in unlockItems)
				{
					if (item != ItemList.NONE)
					{
						if (itemList.Param[(int)item].ShopType == ShopType.DECORATION)
						{
							if (itemName == string.Empty)
							{
								if (Property.LanguageIndex != Property.LANGUAGES.EN)
								{
									itemName += GameString.GetStringInSentence(item.ToString(), false, true);
								}
								else
								{
									itemName += " " + GameString.GetStringInSentence(item.ToString(), false, true);
								}
							}
							else
							{
								if (Property.LanguageIndex != Property.LANGUAGES.EN)
								{
									itemName += " " + GameString.GetString("CONNECTION0", false, true) + " " + GameString.GetStringInSentence(item.ToString(), false, true);
								}
								else
								{
									itemName += GameString.GetString("CONNECTION0", false, true) + " " + GameString.GetStringInSentence(item.ToString(), false, true);
								}
							}
							++checkcheck;
						}
					}

					if (checkcheck >= getNum)
						break;
				}
				//今の言語に合わせてスタイルに分類する
				if (Property.LanguageIndex != Property.LANGUAGES.EN)
				{
					itemName += GameString.GetString("COMMENT24", false, true);
				}
				else
				{
					itemName = GameString.GetString("COMMENT24", false, true) + itemName;
				}
			}
		}
		else
		{
			itemName = GameString.GetString(commentType, false, true);
		}

		return itemName;
	}

	//クラッカーのエフェクトを表示する
	private void ShowClackerParticle()
	{
		// Only children that have a ParticleEmitter are switched on; others are skipped.
		foreach (Transform child in m_Crackers)
		{
			ParticleEmitter emitter = child.GetComponent<ParticleEmitter>();
			if (emitter != null)
			{
				emitter.emit = true;
			}
		}
	}

	//クラッカーのエフェクトを非表示
	private void HideClackerParticle()
	{
		foreach (Transform child in m_Crackers)
		{
			ParticleEmitter emitter = child.GetComponent<ParticleEmitter>();
			if (emitter != null)
			{
				emitter.emit = false;
			}
		}
	}

	/// <summary>
	/// The longer side is scaled to the rate. For example, a 300x200 sprite with the default 150
	/// gets a scale of 0.5 on both axes. A zero-sized sprite gives an infinite float scale.
	/// </summary>
	private Vector2 GetSpriteAutoScale(exSprite sprite, float rate = 150f)
	{
		float length = 0f;
		float scale = 0f;

		if ((sprite.width - sprite.height) < 0f)
		{
			length = sprite.height;
		}
		else
		{
			length = sprite.width;
		}

		scale = rate / length;

		return new Vector2(scale, scale);
	}

	//お金の表示非表示
	public override bool IsMoneyEnable()
	{
		// 所持金非表示
		return false;
	}

	/// <summary>
	/// Each box sprite that exists and has finished its async load is reported on every fixed step.
	/// </summary>
	void FixedUpdate()
	{
		if (m_Animal1 != null && m_Animal1.IsLoadComplete())
		{
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_Animal1);
		}

		if (m_Animal2 != null && m_Animal2.IsLoadComplete())
		{
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_Animal2);
		}

		if (m_Animal3 != null && m_Animal3.IsLoadComplete())
		{
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_Animal3);
		}
	}
}
