/*
 * Builds the fishing level-up dialog as it opens. It collects what becomes available at the new
 * fishing level: rods, extra fishery boats, baits, shop items, level presents and, at level 7, the
 * sushi shop. As side effects it grants the presents and adds entries to the shop lists. It then
 * fills a fixed set of icon slots and lays them out by how many are shown. StartOpen does all the
 * collecting and filling, then hands the active icon count to SetIconPos, SetIconSize,
 * SetUnlockItemPosition and UIAnimation. A callback given through SetUp runs once in FinishClose.
 */
using UnityEngine;
using System.Collections.Generic;

public class LvUpFishingDialog : DialogBase {
    /// <summary>
    /// At exactly this fishing level the sushi shop is put first in the unlock list, unless it is
    /// already listed.
    /// </summary>
    public const int m_SushiShopUnlockLevel = 7;
    public TextMeshHelper m_LevelFont;
    public Transform m_Crackers;
    public BackLightAnimation m_LevelBackLight;    
    /// <summary>
    /// Slots are filled in list order. If more items unlock than there are slots, the extras get no
    /// slot, although their shop and item side effects still happen. Slot 0 is sized and moved
    /// through its parent rather than itself.
    /// </summary>
    public Transform[] m_UnlockItemList;
    public Transform m_AnimalBox;
    public TextMeshHelper m_LevelUpText;
    public Animation m_AnimalSubItem0;
    public Animation m_AnimalSubItem1;
    public Transform m_CloseButton;
    public Transform m_LankText;
    private float m_DeltaTime;
    /// <summary>
    /// Set by SetUp, invoked once in FinishClose and then cleared.
    /// </summary>
    private System.Action m_Callback;
	private List<int> m_NewItemNum = new List<int>();

    protected override void StartOpen() {
        FishingController.SetLvUpFlag(false);
        int level = FishingController.GetLevel();
        int playerLevel = PlayerController.GetLevel();
        m_LevelFont.SetText(level.ToString());

        m_LevelBackLight.SetSpeedRate(0.1f);
        m_CloseButton.GetComponent <ButtonManager>().SetDisableCollider();
        // Order here is display order: rods, boats, baits, shop items, presents, then the sushi
        // shop inserted at the front.
        List<ItemList> unLockItems = new List<ItemList>();
        // Only rods whose unlock level equals the new level exactly are listed; each is also
        // flagged as new in the shop.
        for (int i = 0; i < FishingController.sInstance.fishRodParam.Params.Length; ++i) {
            if (FishingController.sInstance.fishRodParam.Params[i].UnlockFishingLevel == level) {
                ItemList  itemList = FishingController.sInstance.fishRodParam.Params[i].Name;
                unLockItems.Add(itemList);
                PlayerController.AddNewShopItemList(itemList);
            }
        }

		// 漁師
        if (FisheryController.sInstance.m_HasExtended) {
            // FISHERYBOAT1 is always skipped. Other boats are listed only when
            // HasBoughtBoatBeforeRank returns true for them.
            List<FisheryBoatParam.Param> boatParams = FisherySettings.FISHERY_BOAT_PARAMS;
            foreach (FisheryBoatParam.Param boatParam in boatParams) {
                if (boatParam.Name == ItemList.FISHERYBOAT1) {
                    continue;
                }
                if (boatParam.UnlockFishingLevel == level && FisheryController.sInstance.HasBoughtBoatBeforeRank(boatParam.Name)){
                    unLockItems.Add(boatParam.Name);
                }
            }
        }

        // The shop badge counts only rods and boats, because it is taken before baits, shop items
        // and presents are added. For example, 2 rods and 1 boat show "3".
        if (unLockItems.Count > 0) {
            UIController.ShopBadgeOn(unLockItems.Count.ToString(), UIController.BadgeType.FISHING);
        }
        // 餌のアンロック情報を追加
        for (int i = 0; i < FishingController.sInstance.fishBaitParam.Params.Length; ++i) {
            FishingBaitParam.Param param = FishingController.sInstance.fishBaitParam.Params[i];
            if (param.UnlockLevel == level) {
                // A bait is listed only if it is not an event item and its function type is
                // already unlocked.
                if (!ItemUtility.IsEventItem(param.ObjectName) && FunctionController.I.IsFunctionUnlocked(GameController.GetItemParam(param.ObjectName).FunctionType)) {
                    unLockItems.Add(FishingController.sInstance.fishBaitParam.Params[i].ObjectName);
                }
            }
        }
        // 鮮魚ショップ追加分
        foreach (ItemListParam.InnerClass param in GameController.sInstance.m_ItemList.GetItemsRequiredFishingLv()) {
            // Needs an exact fishing-level match, a player level at least UnLockLevel, and an
            // unlocked function. Only BUILDING items are added to the shop line and new lists.
            if (param.UnLockFishingLevel == level && param.UnLockLevel <= playerLevel && EL_Singleton<FunctionController>.GetInstance().IsFunctionUnlocked(param.FunctionType)) {
                unLockItems.Add(param.ObjectName);
                if (param.ShopType == ShopType.BUILDING) {
                    PlayerController.AddShopLineItemList(param.ObjectName);
                    PlayerController.AddNewShopItemList(param.ObjectName);
                }
            }
        }

        // Maps each present item to its count. Only presents not already in the unlock list enter
        // it, so those items show as presents and the rest show as plain unlocks.
        Dictionary<ItemList, int> present = new Dictionary<ItemList, int>();
        FishingLevelParam.Param fishingLevelParam = FishingController.GetFishingLevelParam(level);
        // The loop stops at the shorter of the two arrays, and NONE entries are skipped.
        for (int i = 0; i < fishingLevelParam.Present.Length && i < fishingLevelParam.PresentCount.Length; ++i) {
            ItemList itemList = fishingLevelParam.Present[i];
            if (itemList == ItemList.NONE) {
                continue;
            }
            int itemCount = fishingLevelParam.PresentCount[i];
            // A repeated present item is already in unLockItems by its second occurrence, so
            // Dictionary.Add never meets a duplicate key. The count is still granted for every
            // occurrence.
            if (!unLockItems.Contains(itemList)) {
                present.Add(itemList, itemCount);
                unLockItems.Add(itemList);
            }
            PlayerController.AddItemCount(itemList, itemCount);
        }

        // レベル７だったら寿司ショップを表示
        if (level == m_SushiShopUnlockLevel && !unLockItems.Contains(ItemList.SUSHISHOP)) {
            unLockItems.Insert(0, ItemList.SUSHISHOP);
            PlayerController.AddNewShopItemList(ItemList.SUSHISHOP);
            PlayerController.AddShopLineItemList(ItemList.SUSHISHOP);
        }

        // 足りない場合NONEを追加
        int lackCount = m_UnlockItemList.Length - unLockItems.Count;
        for (int i = 0; i < lackCount; ++i) {
            unLockItems.Add(ItemList.NONE);
        }

        ItemListParam itemListParam = GameController.sInstance.m_ItemList;
        // Counts slots left visible; this count drives all layout and animation choices below.
        int activeIconCount = 0;
        exAtlas limitedAtlas = m_AnimalBox.FindChild("MainItem").GetComponent<exSprite>().atlas;
        for (int i = 0; i < m_UnlockItemList.Length; ++i) {
            // Slots holding NONE are hidden and skip all child setup.
            if (unLockItems[i] == ItemList.NONE) {
                m_UnlockItemList[i].gameObject.SetActive(false);
                continue;
            }
            // Children are set up by name. A present hides Item, New and BackLight and shows the
            // Present icon and its count. A normal unlock does the reverse.
            foreach (Transform child in m_UnlockItemList[i]) {
                switch (child.name) {
                case "Item":
                        if (present.ContainsKey(unLockItems[i])) {
                            child.gameObject.SetActive(false);
                        }
                        else {
                            child.GetComponent<exSprite>().color = Color.white;
                            child.GetComponent<ItemIconSprite>().SetSprite(unLockItems[i], null);
                            child.gameObject.SetActive(true);
                        }
                        break;
                    case "Present":
                        if (present.ContainsKey(unLockItems[i])) {
							child.FindChild("Item").GetComponent<exSprite>().color = Color.white;
							child.FindChild("Item").GetComponent<ItemIconSprite>().SetSprite(unLockItems[i], null);
                            child.gameObject.SetActive(true);
                        }
                        else {
                            child.gameObject.SetActive(false);
                        }
                        break;
                    case "New":
						child.gameObject.SetActive (!present.ContainsKey (unLockItems [i]));
						break;
				case "BackLight":
						child.gameObject.SetActive(!present.ContainsKey(unLockItems[i]));
						break;
                    case "Name_r":
                        {
                            // In Japanese only the part from the first "(" onward is kept, so
                            // "ABC(xyz)" becomes "(xyz)". A missing string becomes empty text, and
                            // characterSize is not changed in that case.
                            string itemName = GameString.GetString(unLockItems[i].ToString()+"_r", false, true);
                            if (itemName != null) {
                                int itemNameLeng = 0;
                                if (Property.LanguageIndex == Property.LANGUAGES.JP) {
                                    itemNameLeng = itemName.IndexOf("(");
                                    if (itemNameLeng >= 0) {
                                        itemName = itemName.Remove(0, itemNameLeng);
                                    }
                                    itemNameLeng = itemName.Length;
                                }
                                else {
                                    itemNameLeng = itemName.Length;
                                }
                                child.GetComponent<TextMesh>().characterSize = 6.0f;
                            }
                            else {
                                itemName = string.Empty;
                            }
                            child.GetComponent<TextMeshHelper>().SetText(itemName);
                            break;
                        }
                    case "Name":
                        {
                            string itemName = GameString.GetString(unLockItems[i].ToString(), false, true);
                            // Size is chosen from the plain name length, before any present line
                            // is appended.
                            child.GetComponent<TextMesh>().characterSize = (float)GetCharacterSize(itemName.Length, Property.LanguageIndex);
                            if (present.ContainsKey(unLockItems[i])) {
                                itemName = itemName + "\n" + GameString.GetString("FISHING_LEVELUP_PRESENT", false, true);
                            }
                            child.GetComponent<TextMeshHelper>().SetText(itemName);
                            break;
                        }
                    case "ItemCount":
                        if (present.ContainsKey(unLockItems[i])) {
                            child.gameObject.SetActive(true);
                            int count = 1;
                            // ContainsKey was just checked, so TryGetValue always finds the key
                            // here and replaces the default of 1.
                            present.TryGetValue(unLockItems[i], out count);
                            child.GetComponent<TextMeshHelper>().SetText(string.Format(GameString.GetString("SHOP_HOLD_TEXT", false, true), count.ToString()));
                        }
                        else {
                            child.gameObject.SetActive(false);
                        }
                        break;
                }
            }
            m_UnlockItemList[i].gameObject.SetActive(true);
            // The animal box is hidden as soon as any slot is shown.
            m_AnimalBox.gameObject.SetActive(false);
            activeIconCount++;
        }
        m_LevelUpText.SetText(GetRankUpText(level));
        m_LankText.GetComponent<Animation>().Stop();
        m_LankText.GetComponent<Animation>().Play("LevelUpText_startAnimation");
        // Layout must come before the start animations, which play per-object clips.
        SetIconPos(activeIconCount);
        UIAnimation("start", activeIconCount);
        // Saves on the next frame, after presents were granted and shop lists changed.
        AutoSave.SaveWhenNextFrame(true);
    }
    
    /// <summary>
    /// Picks a text size from the name length. English: more than 14 characters gives 6, otherwise
    /// 8. Other languages: more than 10 gives 5, more than 7 gives 6, otherwise 8. For example, a
    /// 9-character Japanese name gets 6.
    /// </summary>
    private int GetCharacterSize(int charCount, Property.LANGUAGES languageIndex) {
        if (languageIndex == Property.LANGUAGES.EN) {
            if (14 < charCount) {
                return 6;
            }
            return 8;
        }
        else {
            if (4*2+2 < charCount) {
                return 5;
            }
            else if (3*2+1 < charCount) {
                return 6;
            }
            return 8;
        }
    }
    
    protected override void Open() { }
    protected override void FinishOpen() { }
    protected override void Opened() { CheckTouch(); }
    protected override void StartClose() { }
    protected override void Close() { }
    /// <summary>
    /// The callback is cleared after it runs so a later close without a new SetUp does not call it
    /// again.
    /// </summary>
    protected override void FinishClose() {
        if (m_Callback != null) {
            m_Callback();
            m_Callback = null;
        }
        gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Closing also stops cracker particle emission; other button names are ignored here.
    /// </summary>
    public override void ButtonReleased(ButtonManager iButton) {
        switch (iButton.name) {
            case "CloseButton":
                UIController.CloseDialog(name, null);
                HideClackerParticle();
                break;
        }
    }
    
    public void SetUp(System.Action callback) {
        m_Callback = callback;
    }
    
    /// <summary>
    /// After the close case, other buttons are matched by name to children of ItemIconBox, and the
    /// matching icon replays its tap animation.
    /// </summary>
    public void ButtonPressed(ButtonManager iButton) {
        switch (iButton.name) {
            case "CloseButton":
                UIController.CloseDialog(name, null);
                HideClackerParticle();
                return;
        }
        Transform itemTransform = this.transform.FindChild("ItemIconBox");
        if (itemTransform != null) {
            foreach (Transform item in itemTransform) {
                if (item.name == iButton.name) {
                    item.GetComponent<Animation>().Stop();
                    item.GetComponent<Animation>().Play("TapLevelUpIcon");
                }
            }
        }
    }
    
    /// <summary>
    /// Three or more icons widen the dialog and background and move the close button outward. Five
    /// or more also raise the star and text to make room for a second row.
    /// </summary>
    private void SetIconPos(int count) {
        GetComponent <exSpriteBorder> ().width = count >=3 ? 750 : 630;
        foreach (Transform trans in transform) {
            switch (trans.name) {
            case "Bg":
                trans.GetComponent <exSpriteBorder> ().width = count >= 3 ? 350 : 290;
                break;
            case "CloseButton":
                trans.localPosition = count >=3 ? new Vector3(540, 300, -75) : new Vector3(430, 300, -75);
                break;
            case "Star":
                    trans.localPosition = count >= 5 ? new Vector3(-440, 210, -3) : new Vector3(0, 210, -3);
                break;
            case "LevelUpText":
                trans.localPosition = count >= 5 ? new Vector3(0, 200, -5) : new Vector3(0, 90, -6);
                break;
            }
        }
        SetIconSize(count);
        SetUnlockItemPosition(count);
    }
    
    /// <summary>
    /// Sets the same cell size for every slot: under 2 icons 220x220, 2 to 4 icons 170x220, 5 or
    /// more a smaller 160x150 with children moved closer. For slot 0 the border is on its parent,
    /// matching how slot 0 is positioned.
    /// </summary>
    private void SetIconSize(int count) {
        for (int i = 0; i < m_UnlockItemList.Length; ++i) {
            float bgWidth = 0f;
            float bgHeight = 0f;
            
            Vector3 newObjPos = Vector3.zero;
            Vector3 nameObjPos = Vector3.zero;
            Vector3 itemObjPos = Vector3.zero;
            if (count < 2) {
                bgWidth = 220;
                bgHeight = 220;
                newObjPos = new Vector3(0, 140, -3);
                nameObjPos = new Vector3(0, -110, -5);
                itemObjPos = new Vector3(0, -2, -2);
            } else if (count < 5) { 
                bgWidth = 170;
                bgHeight = 220;
                newObjPos = new Vector3(0, 140, -3);
                nameObjPos = new Vector3(0, -110, -5);
                itemObjPos = new Vector3(0, -2, -2);
            }
            else {
                bgWidth = 160;
                bgHeight = 150;
                newObjPos = new Vector3(0, 85, -3);
                nameObjPos = new Vector3(0, -60, -5);
                itemObjPos = new Vector3(0, 5, -2);
            }
            
            Transform bg = i == 0 ? m_UnlockItemList[i].parent.transform : m_UnlockItemList[i];
            exSpriteBorder bgBorder = bg.GetComponent <exSpriteBorder>();
            bgBorder.width = bgWidth;
            bgBorder.height = bgHeight;
            
            m_UnlockItemList[i].FindChild("New").transform.localPosition = newObjPos;
            m_UnlockItemList[i].FindChild("Name").transform.localPosition = nameObjPos;
            m_UnlockItemList[i].FindChild("Item").transform.localPosition = itemObjPos;
        }
    }
    
    /// <summary>
    /// One row centred at y -170 for 1 to 4 icons, 250 apart at 3 icons and 250 apart at 4 (-375 to
    /// 375). For 5 and 6 icons it uses two rows, the second at y -235. Any other count leaves
    /// positions unchanged.
    /// </summary>
    private void SetUnlockItemPosition(int count) {
        switch (count) {
        case 1:
            m_UnlockItemList[0].parent.localPosition = new Vector3(0f, -170f, 1f);
            break;
        case 2:
            m_UnlockItemList[0].parent.localPosition = new Vector3(-125f, -170f, 1f);
            m_UnlockItemList[1].localPosition        = new Vector3(125f, -170f, 1f);
            break;
        case 3:
            m_UnlockItemList[0].parent.localPosition = new Vector3(-250f, -170f, 1f);
            m_UnlockItemList[1].localPosition        = new Vector3(0f, -170f, 1f);
            m_UnlockItemList[2].localPosition        = new Vector3(250f, -170f, 1f);
            break;
        case 4:
            m_UnlockItemList[0].parent.localPosition = new Vector3(-375f, -170f, 1f);
            m_UnlockItemList[1].localPosition        = new Vector3(-125f, -170f, 1f);
            m_UnlockItemList[2].localPosition        = new Vector3(125f, -170f, 1f);
            m_UnlockItemList[3].localPosition        = new Vector3(375f, -170f, 1f);
            break;
        case 5:
            m_UnlockItemList[0].parent.localPosition = new Vector3(-250f, 0f, 0f);
            m_UnlockItemList[1].localPosition = new Vector3(0f, 0f, 0f);
            m_UnlockItemList[2].localPosition = new Vector3(250f, 0f, 0f);
            m_UnlockItemList[3].localPosition = new Vector3(-125f, -235f, (0 - 0.1f));
            m_UnlockItemList[4].localPosition = new Vector3(125f, -235f, (0 - 0.1f));
            break;
        case 6:
            m_UnlockItemList[0].parent.localPosition = new Vector3(-250f, 0f, 0f);
            m_UnlockItemList[1].localPosition = new Vector3(0f, 0f, 0f);
            m_UnlockItemList[2].localPosition = new Vector3(250f, 0f, 0f);
            m_UnlockItemList[3].localPosition = new Vector3(-250f, -235f, (0 - 0f));
            m_UnlockItemList[4].localPosition = new Vector3(0f, -235f, (0 - 0f));
            m_UnlockItemList[5].localPosition = new Vector3(250f, -235f, (0 - 0f));
            break;
        }
    }
    
    /// <summary>
    /// Clips are named "&lt;object&gt;_&lt;type&gt;Animation". With more than 4 items, top-level
    /// objects first try the "&lt;object&gt;_&lt;type&gt;2Animation" variant and fall back to the
    /// plain one. Children of ItemIconBox always use the plain name and play only while active.
    /// </summary>
    private void UIAnimation(string type, int itemCount = 0) {
        m_CloseButton.GetComponent <Animation>().Play ("CloseButtonAnimation");
        if (itemCount > 4) {
            foreach (Transform trans in transform) {
                string animName = trans.name +"_"+ type + "2Animation";
                if (trans.GetComponent<Animation>() != null) {
                    if (trans.GetComponent<Animation>()[animName] != null) {
                        trans.GetComponent<Animation> ().Play(animName);
                    }
                    else {
                        animName =trans.name +"_"+ type + "Animation";
                        if (trans.GetComponent<Animation>()[animName] != null) {
                            trans.GetComponent<Animation>().Play(animName);
                        }
                    }
                }
                if (trans.name == "ItemIconBox") {
                    foreach (Transform item in trans) {
                        animName =item.name +"_"+ type + "Animation";
                        if (item.GetComponent<Animation>() != null && item.gameObject.activeSelf && item.GetComponent<Animation>()[animName] != null) {
                            item.GetComponent<Animation>().Play(animName);
                        }
                    }
                }
            }
        }
        else {
            foreach (Transform trans in transform) {
                string animName = trans.name +"_"+ type + "Animation";
                if (trans.GetComponent<Animation>() != null && trans.GetComponent<Animation>()[animName] != null) {
                    trans.GetComponent<Animation> ().Play(animName);
                }
                if (trans.name == "ItemIconBox") {
                    foreach (Transform item in trans) {
                        animName =item.name +"_"+ type + "Animation";
                        if (item.GetComponent<Animation>() != null && item.gameObject.activeSelf && item.GetComponent<Animation>()[animName] != null) {
                            item.GetComponent<Animation>().Play(animName);
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Scans from the last entry backwards and returns the localized rank of the first entry whose
    /// Level is at or below the given level. It returns an empty string if none qualifies.
    /// </summary>
    private string GetRankUpText(int level) {
        for (int index = FishingController.sInstance.fishingLevelParam.Params.Length-1; index >=0 ; --index) {
            if (FishingController.sInstance.fishingLevelParam.Params[index].Level <= level) {
                return GameString.GetString(FishingController.sInstance.fishingLevelParam.Params[index].Rank, false, true);
            }
        }
        return string.Empty;
    }
    
    private void ShowClackerParticle() {
        foreach (Transform trans in m_Crackers) {
            ParticleEmitter emitter = trans.GetComponent <ParticleEmitter>();
            if (emitter != null) {
                emitter.emit = true;
            }		
        }
    }
    
    /// <summary>
    /// Stops emission on every cracker child that has a ParticleEmitter; children without one are
    /// skipped.
    /// </summary>
    private void HideClackerParticle() {
        foreach (Transform trans in m_Crackers) {
            ParticleEmitter emitter = trans.GetComponent <ParticleEmitter>();
            if (emitter != null) {
                emitter.emit = false;
            }		
        }
    }
    
    private Vector2 GetSpriteAutoScale(exSprite sprite, float rate = 150f) {
        float longerSide = 0f;
        float scale = 0f;
        if ((sprite.width - sprite.height) < 0) {
            longerSide = sprite.height;
        }
        else {
            longerSide = sprite.width;
        }
        scale = (rate / longerSide);
        return new Vector2(scale, scale);
    }

    public override bool IsMoneyEnable() {
        return false;
    }
}
