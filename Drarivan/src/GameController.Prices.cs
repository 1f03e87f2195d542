/*
 * Resolves what an item costs in coins, rubies, cat coins and event currency, and recolors a deco
 * sprite to the color variant of an item. Every price lookup starts from the item's row in
 * sInstance.m_ItemList.Param, indexed by the enum value. It then replaces that base price for
 * special items: animals and animal sheds are priced from the m_ItemPriceList tables by how many
 * already exist on the current island, while the cat, shop extension and cruise ship extension use
 * their own formulas and other items can take a shop discount. The static members dereference
 * sInstance, so a GameController must be alive when they run, which IsInGameScene reports. The
 * AfterFixed variants lower the existing count by one, so they read the tier one step below the
 * current one.
 */
using UnityEngine;
using System;


public partial class GameController : MonoBehaviour
{
	//--------------------------------------------------------------------------------------------
	// Color Change
	//--------------------------------------------------------------------------------------------
	// Like a thing that's showed on menu.
	/**
     * Color variation in situ deco.
     * @ item : Item ID.
     * @ sprite : exSprite on situ.
     */
    public static void ColorVariationDeco(ItemList item, exSprite sprite)
    {
        // 受け取ったアイテムによって分岐
        // 受け取ったアイテムのデフォルトヴァージョンにして終わり
        switch (item)
        {
            // The first switch only chooses the base sprite. Every color of a family draws the
            // same base sprite, here the white stool, and the second switch tells the colors apart
            // by tint. An item with no case reaches default and keeps whatever sprite it already
            // had.
            case ItemList.WHITESTOOL:
            case ItemList.BLACKSTOOL:
            case ItemList.BROWNSTOOL:
            case ItemList.REDSTOOL:
            case ItemList.YELLOWSTOOL:
            case ItemList.BLUESTOOL:
                SpriteUtility.SetItemSprite3(sprite, ItemList.WHITESTOOL, ItemMaterialType.Default);break;

            case ItemList.WHITETILE:
            case ItemList.PINKTILE:
            case ItemList.SAKURATILE:
            case ItemList.REDTILE:
            case ItemList.BROWNTILE:
            case ItemList.YELLOWTILE:
            case ItemList.ORANGETILE:
            case ItemList.BLUETILE:
            case ItemList.PURPLETILE:
            case ItemList.LIGHTBLUETILE:
            case ItemList.MINTTILE:
            case ItemList.BLACKTILE:
            case ItemList.WHITETILE2:
                SpriteUtility.SetItemSprite3(sprite, ItemList.WHITETILE, ItemMaterialType.Default);break;

            // Colored fences take the WOODFENCE sprite as their base. WOODFENCE itself has no case
            // in either switch, so passing it leaves both sprite and color unchanged.
            case ItemList.BLACKFENCE:
            case ItemList.BROWNFENCE:
            case ItemList.REDFENCE:
            case ItemList.YELLOWFENCE:
            case ItemList.BLUEFENCE:
            case ItemList.PINKFENCE:
            case ItemList.PURPLEFENCE:
            case ItemList.DARKBLUEFENCE:
            case ItemList.GREENFENCE:
            case ItemList.ORANGEFENCE:
                SpriteUtility.SetItemSprite3(sprite, ItemList.WOODFENCE, ItemMaterialType.Default);break;

            case ItemList.BLACKBENCH:
            case ItemList.BROWNBENCH:
            case ItemList.REDBENCH:
            case ItemList.YELLOWBENCH:
            case ItemList.BLUEBENCH:
                SpriteUtility.SetItemSprite3(sprite, ItemList.WHITEBENCH, ItemMaterialType.Default);break;

            case ItemList.CHAIRBLACK:
            case ItemList.CHAIRBROWN:
            case ItemList.CHAIRRED:
            case ItemList.CHAIRYELLOW:
            case ItemList.CHAIRBLUE:
                SpriteUtility.SetItemSprite3(sprite, ItemList.CHAIRWHITE, ItemMaterialType.Default);break;

            case ItemList.PINWHEELYELLOW:
            case ItemList.PINWHEELORANGE:
            case ItemList.PINWHEELRED:
            case ItemList.PINWHEELPINK:
            case ItemList.PINWHEELLIGHTPINK:
            case ItemList.PINWHEELPURPLE:
            case ItemList.PINWHEELBLUE:
            case ItemList.PINWHEELLIGHTBLUE:
            case ItemList.PINWHEELGREEN:
            case ItemList.PINWHEELWHITE:
                SpriteUtility.SetItemSprite3(sprite, ItemList.PINWHEELYELLOW, ItemMaterialType.Default);break;

            case ItemList.TABLEBROWN:
            case ItemList.TABLEDARKBROWN:
            case ItemList.TABLERED:
            case ItemList.TABLEYELLOW:
            case ItemList.TABLELIGHTBLUE:
            case ItemList.TABLEWHITE:
                SpriteUtility.SetItemSprite3(sprite, ItemList.TABLEBROWN, ItemMaterialType.Default);break;

            case ItemList.GOTHICFENCEWHITE:
            case ItemList.GOTHICFENCEPINK:
            case ItemList.GOTHICFENCEBROWN:
            case ItemList.GOTHICFENCEDDARKBROWN:
                SpriteUtility.SetItemSprite3(sprite, ItemList.GOTHICFENCEWHITE, ItemMaterialType.Default);break;

            // IRONFENCEWHITE only supplies the sprite. It has no case in either switch, so passing
            // it changes nothing.
            case ItemList.IRONFENCEPINK:
            case ItemList.IRONFENCEBLACK:
                SpriteUtility.SetItemSprite3(sprite, ItemList.IRONFENCEWHITE, ItemMaterialType.Default);break;

            case ItemList.PARKFENCEPINK:
            case ItemList.PARKFENCERED:
            case ItemList.PARKFENCEPURPLE:
            case ItemList.PARKFENCEBLUE:
            case ItemList.PARKFENCEGREEN:
            case ItemList.PARKFENCEWHITE:
                SpriteUtility.SetItemSprite3(sprite, ItemList.PARKFENCEPINK, ItemMaterialType.Default);break;

            case ItemList.HEARTFENCE:
            case ItemList.HEARTFENCEHOTPINK:
            case ItemList.HEARTFENCEDEEPPINK:
            case ItemList.HEARTFENCEORANGE:
            case ItemList.HEARTFENCEBROWN:
            case ItemList.HEARTFENCEDARKBROWN:
                SpriteUtility.SetItemSprite3(sprite, ItemList.HEARTFENCE, ItemMaterialType.Default);break;

            case ItemList.MOSAICTILE2:
            case ItemList.MOSAICTILE3:
            case ItemList.MOSAICTILE4:
            case ItemList.MOSAICTILE5:
            case ItemList.MOSAICTILE6:
            case ItemList.MOSAICTILE7:
                SpriteUtility.SetItemSprite3(sprite, ItemList.MOSAICTILE1, ItemMaterialType.Default);break;

            case ItemList.BALLTOSSGAMERED:
            case ItemList.BALLTOSSGAMEYELLOW:
            case ItemList.BALLTOSSGAMEBLUE:
                SpriteUtility.SetItemSprite3(sprite, ItemList.BALLTOSSGAMEWHITE, ItemMaterialType.Default);break;

            // Stuffed nyanko and snowman variants get a base sprite here but have no case in the
            // second switch, so the sprite keeps the color it already had.
            case ItemList.STUFFEDNYANKOPINK:
            case ItemList.STUFFEDNYANKOBLUE:
            case ItemList.STUFFEDNYANKOPURPLE:
                SpriteUtility.SetItemSprite3(sprite, ItemList.STUFFEDNYANKORED, ItemMaterialType.Default);break;

            case ItemList.JAPANESETILEGRAY:
            case ItemList.JAPANESETILEBEIGE:
            case ItemList.JAPANESETILEGREEN:
                SpriteUtility.SetItemSprite3(sprite, ItemList.JAPANESETILE, ItemMaterialType.Default);break;

            case ItemList.TIREPINK:
            case ItemList.TIRERED:
            case ItemList.TIREYELLOW:
            case ItemList.TIREBLUE:
                // TIREPINK is both the base sprite and one of the variants, so a pink tire is
                // redrawn with its own sprite and then tinted like the others.
                SpriteUtility.SetItemSprite3(sprite, ItemList.TIREPINK, ItemMaterialType.Default); break;

            case ItemList.SNOOPYSNOWMANBLUE:
            case ItemList.SNOOPYSNOWMANPURPLE:
                SpriteUtility.SetItemSprite3(sprite, ItemList.SNOOPYSNOWMANPINK, ItemMaterialType.Default);break;

            default:break;
        }

        // 各色ごとに色分け
        switch (item)
        {
            // The second switch sets the tint from palette fields on sInstance, so it needs a live
            // GameController. Several white variants share one field: WHITESTOOL, WHITETILE2,
            // WHITEBENCH and TABLEWHITE all use WHITETILE, so changing that field recolors all of
            // them.
            case ItemList.WHITESTOOL:sprite.color = sInstance.WHITETILE;break;
            case ItemList.BLACKSTOOL:sprite.color = sInstance.BLACK;	break;
            case ItemList.BROWNSTOOL:sprite.color = sInstance.BROWN;	break;
            case ItemList.REDSTOOL:	sprite.color = sInstance.RED;		break;
            case ItemList.YELLOWSTOOL:sprite.color = sInstance.YELLOW;	break;
            case ItemList.BLUESTOOL:sprite.color = sInstance.BLUE;		break;

            case ItemList.WHITETILE:sprite.color = sInstance.WHITETILE;			break;
            case ItemList.PINKTILE:	sprite.color = sInstance.PINKTILE;			break;
            case ItemList.SAKURATILE:sprite.color= sInstance.SAKURATILE;		break;
            case ItemList.REDTILE:	sprite.color = sInstance.REDTILE;			break;
            case ItemList.BROWNTILE:sprite.color = sInstance.BROWNTILE;			break;
            case ItemList.YELLOWTILE:sprite.color = sInstance.YELLOWTILE;		break;
            case ItemList.ORANGETILE:sprite.color = sInstance.ORANGETILE;		break;
            case ItemList.BLUETILE:	sprite.color = sInstance.BLUETILE;			break;
            case ItemList.PURPLETILE:sprite.color = sInstance.PURPLETILE;		break;
            case ItemList.LIGHTBLUETILE:sprite.color = sInstance.LIGHTBLUETILE;	break;
            case ItemList.MINTTILE: sprite.color = sInstance.MINTTILE;			break;
            // BLACKTILE uses the shared BLACK field rather than a tile-specific one, unlike the
            // other tiles.
            case ItemList.BLACKTILE:sprite.color = sInstance.BLACK;			break;
            case ItemList.WHITETILE2:sprite.color = sInstance.WHITETILE;		break;

            case ItemList.BLACKFENCE:	sprite.color = sInstance.BLACK;			break;
            case ItemList.BROWNFENCE:	sprite.color = sInstance.BROWN;			break;
            case ItemList.REDFENCE:		sprite.color = sInstance.RED;			break;
            case ItemList.YELLOWFENCE:	sprite.color = sInstance.YELLOW;		break;
            case ItemList.BLUEFENCE:	sprite.color = sInstance.BLUE;			break;
            case ItemList.PINKFENCE:	sprite.color = sInstance.PINK;			break;
            case ItemList.PURPLEFENCE:	sprite.color = sInstance.PURPLE;		break;
            case ItemList.DARKBLUEFENCE:sprite.color = sInstance.DARKBLUE;		break;
            case ItemList.GREENFENCE:	sprite.color = sInstance.GREEN;			break;
            // ORANGEFENCE has its own ORANGEFENCE field, while the other fence colors use the
            // shared generic colors.
            case ItemList.ORANGEFENCE:	sprite.color = sInstance.ORANGEFENCE;	break;

            case ItemList.BLACKBENCH:	sprite.color = sInstance.BLACK;			break;
            case ItemList.BROWNBENCH:	sprite.color = sInstance.BROWN; 		break;
            case ItemList.REDBENCH:		sprite.color = sInstance.RED; 			break;
            case ItemList.YELLOWBENCH:	sprite.color = sInstance.YELLOW; 		break;
            case ItemList.BLUEBENCH:	sprite.color = sInstance.BLUE; 			break;
            case ItemList.WHITEBENCH:	sprite.color = sInstance.WHITETILE; 	break;

            case ItemList.CHAIRBLACK:	sprite.color = sInstance.BLACK; 		break;
            case ItemList.CHAIRBROWN:	sprite.color = sInstance.BROWN; 		break;
            case ItemList.CHAIRRED:		sprite.color = sInstance.RED; 			break;
            case ItemList.CHAIRYELLOW:	sprite.color = sInstance.YELLOW; 		break;
            case ItemList.CHAIRBLUE:	sprite.color = sInstance.BLUE; 			break;

            // Indexed palettes are read by fixed positions. Here pinwheel colors take indices 0 to
            // 9 in declaration order, so PINWHEELCOLOR must hold at least 10 entries or the last
            // cases throw.
            case ItemList.PINWHEELYELLOW:	sprite.color = sInstance.PINWHEELCOLOR [0];		break;
            case ItemList.PINWHEELORANGE:	sprite.color = sInstance.PINWHEELCOLOR [1];		break;
            case ItemList.PINWHEELRED:		sprite.color = sInstance.PINWHEELCOLOR [2];		break;
            case ItemList.PINWHEELPINK:		sprite.color = sInstance.PINWHEELCOLOR [3];		break;
            case ItemList.PINWHEELLIGHTPINK:sprite.color = sInstance.PINWHEELCOLOR [4];		break;
            case ItemList.PINWHEELPURPLE:	sprite.color = sInstance.PINWHEELCOLOR [5];		break;
            case ItemList.PINWHEELBLUE:		sprite.color = sInstance.PINWHEELCOLOR [6];		break;
            case ItemList.PINWHEELLIGHTBLUE:sprite.color = sInstance.PINWHEELCOLOR [7];		break;
            case ItemList.PINWHEELGREEN:	sprite.color = sInstance.PINWHEELCOLOR [8];		break;
            case ItemList.PINWHEELWHITE:	sprite.color = sInstance.PINWHEELCOLOR [9];		break;
       
            case ItemList.TABLEWHITE:		sprite.color = sInstance.WHITETILE;		break;
            case ItemList.TABLEBROWN:		sprite.color = sInstance.BROWN; 		break;
            // TABLEDARKBROWN reuses BLACK and TABLELIGHTBLUE reuses BLUE, so those tables follow
            // any change to the generic colors.
            case ItemList.TABLEDARKBROWN:	sprite.color = sInstance.BLACK; 		break;
            case ItemList.TABLERED:			sprite.color = sInstance.RED; 			break;
            case ItemList.TABLEYELLOW:		sprite.color = sInstance.YELLOW; 		break;
            case ItemList.TABLELIGHTBLUE:	sprite.color = sInstance.BLUE; 			break;

            // GOTHICFENCECOLOR is read at indices 0 to 3, so it needs at least 4 entries.
            case ItemList.GOTHICFENCEWHITE:		sprite.color = sInstance.GOTHICFENCECOLOR [0];		break;
            case ItemList.GOTHICFENCEPINK:		sprite.color = sInstance.GOTHICFENCECOLOR [1];		break;
            case ItemList.GOTHICFENCEBROWN:		sprite.color = sInstance.GOTHICFENCECOLOR [2];		break;
            case ItemList.GOTHICFENCEDDARKBROWN:sprite.color = sInstance.GOTHICFENCECOLOR [3];		break;
            case ItemList.IRONFENCEPINK:	sprite.color = sInstance.PINK;			break;
            // The black iron fence uses BLACK2, not the BLACK field used by the other black items.
            case ItemList.IRONFENCEBLACK:	sprite.color = sInstance.BLACK2;		break;

            // PARKFENCECOLOR is read at indices 0 to 5, so it needs at least 6 entries, with pink
            // first and white last.
            case ItemList.PARKFENCEPINK:	sprite.color = sInstance.PARKFENCECOLOR [0];		break;
            case ItemList.PARKFENCERED:		sprite.color = sInstance.PARKFENCECOLOR [1];		break;
            case ItemList.PARKFENCEPURPLE:	sprite.color = sInstance.PARKFENCECOLOR [2];		break;
            case ItemList.PARKFENCEBLUE:	sprite.color = sInstance.PARKFENCECOLOR [3];		break;
            case ItemList.PARKFENCEGREEN:	sprite.color = sInstance.PARKFENCECOLOR [4];		break;
            case ItemList.PARKFENCEWHITE:	sprite.color = sInstance.PARKFENCECOLOR [5];		break;

            // The plain HEARTFENCE takes index 0 of HEARTFENCECOLOR and the five variants take 1
            // to 5.
            case ItemList.HEARTFENCE:			sprite.color = sInstance.HEARTFENCECOLOR [0];		break;
            case ItemList.HEARTFENCEHOTPINK:	sprite.color = sInstance.HEARTFENCECOLOR [1];		break;
            case ItemList.HEARTFENCEDEEPPINK:	sprite.color = sInstance.HEARTFENCECOLOR [2];		break;
            case ItemList.HEARTFENCEORANGE:		sprite.color = sInstance.HEARTFENCECOLOR [3];		break;
            case ItemList.HEARTFENCEBROWN:		sprite.color = sInstance.HEARTFENCECOLOR [4];		break;
            case ItemList.HEARTFENCEDARKBROWN:	sprite.color = sInstance.HEARTFENCECOLOR [5];		break;

            // MOSAICTILE1 to MOSAICTILE7 map to indices 0 to 6 of the MOSAICTILE palette, one
            // below the tile number.
            case ItemList.MOSAICTILE1:sprite.color = sInstance.MOSAICTILE [0];	break;
            case ItemList.MOSAICTILE2:sprite.color = sInstance.MOSAICTILE [1];	break;
            case ItemList.MOSAICTILE3:sprite.color = sInstance.MOSAICTILE [2];	break;
            case ItemList.MOSAICTILE4:sprite.color = sInstance.MOSAICTILE [3];	break;
            case ItemList.MOSAICTILE5:sprite.color = sInstance.MOSAICTILE [4];	break;
            case ItemList.MOSAICTILE6:sprite.color = sInstance.MOSAICTILE [5];	break;
            case ItemList.MOSAICTILE7:sprite.color = sInstance.MOSAICTILE [6];	break;

            // BALLTOSSGAMECOLOR is read at indices 0 to 3, with white at 0.
            case ItemList.BALLTOSSGAMEWHITE: sprite.color = sInstance.BALLTOSSGAMECOLOR [0];	break; 
            case ItemList.BALLTOSSGAMERED:   sprite.color = sInstance.BALLTOSSGAMECOLOR [1];	break;
            case ItemList.BALLTOSSGAMEYELLOW:sprite.color = sInstance.BALLTOSSGAMECOLOR [2];	break;
            case ItemList.BALLTOSSGAMEBLUE:  sprite.color = sInstance.BALLTOSSGAMECOLOR [3];	break; 

            // The JAPANESETILE palette is not in enum order: the base tile takes index 3, gray 2,
            // beige 0 and green 1. Any change to the array must keep this mapping.
            case ItemList.JAPANESETILE:     sprite.color = sInstance.JAPANESETILE [3];  break;
            case ItemList.JAPANESETILEGRAY: sprite.color = sInstance.JAPANESETILE [2];  break;
            case ItemList.JAPANESETILEBEIGE:sprite.color = sInstance.JAPANESETILE [0];  break;
            case ItemList.JAPANESETILEGREEN:sprite.color = sInstance.JAPANESETILE [1];  break;

            // TIRECOLOR is read at indices 0 to 3, in the same order as the cases of the first
            // switch.
            case ItemList.TIREPINK:sprite.color = sInstance.TIRECOLOR [0];break;
            case ItemList.TIRERED: sprite.color = sInstance.TIRECOLOR [1];break;
            case ItemList.TIREYELLOW:sprite.color = sInstance.TIRECOLOR [2];break;
            case ItemList.TIREBLUE:sprite.color = sInstance.TIRECOLOR [3];break;
    	}
    }


    /**
     * Check if touch is free.
     * @ retval true : touchable
     * @ retval false : can't touch
     */
    public bool IsTouchFree()
    {
        // Touch counts as free only when all three hold: no touch is in progress, touch input is
        // enabled, and no dialog panel is in front.
        return !TouchController.GetTouchingFlag() &&
                TouchController.m_TouchableFlag &&
                   DialogManager.I.ForefrontPanel == null;
    }

    //----------
    // Game control
    //----------
    public static bool IsInGameScene()
    {
        // sInstance is null when no GameController exists, and every static method below
        // dereferences it, so callers outside the game scene should check this first.
        return sInstance != null;
    }

    //----------
    // Shop controll
    //----------
    public static int GetCoinPrice(ItemList item)
    {
        // Param is indexed by the enum's integer value, so its order must match ItemList. BuyMoney
        // is the result whenever no special rule below applies.
        ItemListParam.InnerClass itemParam = sInstance.m_ItemList.Param [(int)item];

        int coinPrice = itemParam.BuyMoney;

        // First Vacation
        if (!ForceDispositionManager.IsEnded && item == ItemList.FIELD)
        {
            // The field costs four times its listed price until the forced placement phase has
            // ended. For example, a BuyMoney of 50 gives 200. Once that phase has ended, FIELD
            // skips this case and can still get a discount further down.
            coinPrice *= 4;
        }
        // Animal
        else if (item == ItemList.CHICKEN 
        	  || item == ItemList.BEE
              || item == ItemList.COW
              || item == ItemList.PIG)
        {
            // Animals are priced by how many are already active on the current island, not by
            // BuyMoney.
            coinPrice = GetAnimalCoinPrice(item);
        }
        // Animal frame
        else if (item == ItemList.CHICKENCOOP
              || item == ItemList.APIARY
              || item == ItemList.COWPASTURE 
              || item == ItemList.PIGPEN)
        {
            // Sheds are priced by how many sheds of that kind are already placed.
            coinPrice = GetAnimalShedCoinPrice(item);
        }
        else if (item == ItemList.NYANKO)
        {
            // The cat's price depends on the total cat count across both islands.
            coinPrice = NyankoPrice();
        }
        // Shop extension
        else if (item == ItemList.EXTENDSHOP)
        {
            coinPrice = ShopPrice();
        }
        else if (item == ItemList.CRUISESHIP_EXTEND)
        {
            // The cruise ship extension costs the BuyMoney of the row for the ship's current
            // level.
            coinPrice = CruiseShipCoinPrice();
        }
        // Shop item discount
        else if (ShopItemDiscountController.I.IsDiscountEnable(item))
        {
            // A discount is only checked when none of the special cases above matched, so animals,
            // sheds, the cat, shop and ship extensions never take a discount. The cast to int
            // drops any fractional part of the discounted amount.
            coinPrice = (int)ShopItemDiscountController.I.GetDiscountMoney(item);
        }

        return coinPrice;
    }


    /**
     * Get coin value after price fixed
     * @ item : Object item that is gonna be handled.
     */
    public static int GetCoinPriceAfterFixed(ItemList item)
    {
        // This is the same chain as GetCoinPrice, except that the animal and shed counts take an
        // offset of -1, so a new case must be added to both methods.
        ItemListParam.InnerClass itemParam = sInstance.m_ItemList.Param[(int)item];
        
        int coinPrice = itemParam.BuyMoney;
        
        // First Vacation
        if (!ForceDispositionManager.IsEnded && item == ItemList.FIELD)
        {
            coinPrice *= 4;
        }
        // Animal
        else if (item == ItemList.CHICKEN
                 || item == ItemList.BEE
                 || item == ItemList.COW
                 || item == ItemList.PIG)
        {
            // With the -1 offset the count falls by one. For example, with three chickens active,
            // GetCoinPrice reads index 3 of the table and this method reads index 2.
            coinPrice = GetAnimalCoinPrice(item, -1);
        }
        // Animal frame
        else if (item == ItemList.CHICKENCOOP
                 || item == ItemList.APIARY
                 || item == ItemList.COWPASTURE
                 || item == ItemList.PIGPEN)
        {
            coinPrice = GetAnimalShedCoinPrice(item, -1);
        }
        else if (item == ItemList.NYANKO)
        {
            coinPrice = NyankoPrice();
        }
        // Shop extension
        else if (item == ItemList.EXTENDSHOP)
        {
            coinPrice = ShopPrice();
        }
        else if (item == ItemList.CRUISESHIP_EXTEND)
        {
            coinPrice = CruiseShipCoinPrice();
        }
        // Shop item discount
        else if (ShopItemDiscountController.I.IsDiscountEnable(item))
        {
            coinPrice = (int)ShopItemDiscountController.I.GetDiscountMoney(item);
        }
        return coinPrice;
    }


    /**
     * Get necessary ruby value
     */
    public static int GetRubyPrice(ItemList item)
    {
        // For rubies only animals and sheds override the listed Ruby value. No field multiplier or
        // discount applies.
        ItemListParam.InnerClass itemParam = sInstance.m_ItemList.Param [(int)item];
        
        int rubyPrice = itemParam.Ruby;

        // Animal
        if (item == ItemList.CHICKEN 
              || item == ItemList.BEE
              || item == ItemList.COW
              || item == ItemList.PIG)
        {
            rubyPrice = GetAnimalRubyPrice(item);
        }
        // Animal frame
        else if (item == ItemList.CHICKENCOOP
                 || item == ItemList.APIARY
                 || item == ItemList.COWPASTURE
                 || item == ItemList.PIGPEN)
        {
            rubyPrice = GetAnimalShedRubyPrice(item);
        }

        return rubyPrice;
    }


    /**
     * Get ruby value after price fixed
     * @ item : Object item that is gonna be handled.
     */
    public static int GetRubyPriceAfterFixed(ItemList item)
    {
        // Animal and shed membership here comes from ItemUtility's helpers rather than from the
        // explicit item lists used in GetRubyPrice. The -1 offset works as in
        // GetCoinPriceAfterFixed.
        ItemListParam.InnerClass itemParam = sInstance.m_ItemList.Param[(int)item];
        int rubyPrice = itemParam.Ruby;

        // Animal
        if (ItemUtility.IsAnimalItem(item))
        {
            rubyPrice = GetAnimalRubyPrice(item, -1);
        }
        // Animal frame
        else if (ItemUtility.IsAnimalFrameItem(item))
        {
            rubyPrice = GetAnimalShedRubyPrice(item, -1);
        }
        return rubyPrice;
    }
    
    
    /**
     * Get necessary cat coin value
     */
    public static int GetCatCoinPrice(ItemList item)
    {
        ItemListParam.InnerClass itemParam = sInstance.m_ItemList.Param [(int)item];
        
        int catCoinPrice = itemParam.CatCoin;
        
        // The cruise ship extension is the only item whose cat coin price is replaced, taking the
        // CatCoin value of the row for the ship's current level.
        if (item == ItemList.CRUISESHIP_EXTEND)  
        { 
            catCoinPrice = CruiseShipCatCoinPrice(); 
        }

        return catCoinPrice;
    }
    

    public static int GetEventId(ItemList item)
    {
		// The value is returned straight from the item's row, with no override.
		ItemListParam.InnerClass itemParam = sInstance.m_ItemList.Param[(int)item];
		int eventId = itemParam.EventId;
		return eventId;
	}
	
	public static int GetEventCurrencyPrice(ItemList item)
	{
		// The event currency price is taken as listed, with no discount or count-based tier.
		ItemListParam.InnerClass itemParam = sInstance.m_ItemList.Param[(int)item];
		int val = itemParam.EventCurrency;
		return val;
	}

    //----------------------------------------------------------------------

    //-------------------------APPEND 2014/02/01---------------------------
    static int GetAnimalCoinPrice(ItemList item, int countOffset = 0)
    {
        // The switch picks the container that holds the sheds for this animal. An item outside the
        // four listed cases leaves the container null.
        Transform animalBox = null;

        switch (item)
        {
            case ItemList.CHICKEN: animalBox = sInstance.m_ChickenCoopBox.transform; break;
            case ItemList.BEE: animalBox = sInstance.m_ApiaryBox.transform; break;
            case ItemList.COW: animalBox = sInstance.m_CowPastureBox.transform; break;
            case ItemList.PIG: animalBox = sInstance.m_PigPenBox.transform; break;
        }

        // The offset is added before counting, so -1 shifts the tier index down by one.
        int existCount = countOffset;

        // Each child of the container is one shed. Only children that carry a
        // DomesticAnimalManager contribute, and each adds its active animal count, so the total
        // covers every shed of that kind on the island.
        foreach (Transform frame in animalBox)
        {
            DomesticAnimalManager animalManager = frame.GetComponent<DomesticAnimalManager>();
            if (animalManager != null)
            {
                existCount += animalManager.GetActiveAnimalCount();
            }
        }
        
        int coinPrice = 0;
        // The map type selects the table: Coin for the first map, SecondCoin for the second. A
        // count past the end of the table, or any other map type, leaves coinPrice at 0. For
        // example, with Coin = {100, 200, 400} and three animals, index 3 is out of range and 0 is
        // returned.
        switch (PlayerController.I.GetMapType())
        {
            case MAP_TYPE.FIRST_MAP:
                if (existCount < m_ItemPriceList[item].Coin.Length)
                    return m_ItemPriceList[item].Coin[existCount];
            break;

            case MAP_TYPE.SECOND_MAP:
                if (existCount < m_ItemPriceList[item].SecondCoin.Length)
                    return m_ItemPriceList[item].SecondCoin[existCount];
            break;
        }

        
        // Reaching this line means no tier matched, so the result is 0.
        return coinPrice;
    }

    /// <summary>
    /// This mirrors GetAnimalCoinPrice but reads the Ruby and SecondRuby tables.
    /// </summary>
    static int GetAnimalRubyPrice(ItemList item, int countOffset = 0)
    {
        Transform animalBox = null;

        switch (item)
        {
            case ItemList.CHICKEN: animalBox = sInstance.m_ChickenCoopBox.transform; break;
            case ItemList.BEE: animalBox = sInstance.m_ApiaryBox.transform; break;
            case ItemList.COW: animalBox = sInstance.m_CowPastureBox.transform; break;
            case ItemList.PIG: animalBox = sInstance.m_PigPenBox.transform; break;
        }

        int existCount = countOffset;

        foreach (Transform frame in animalBox)
        {
            DomesticAnimalManager animalManager = frame.GetComponent<DomesticAnimalManager>();
            if (animalManager != null)
            {
                existCount += animalManager.GetActiveAnimalCount();
            }
        }

        // A count past the end of the ruby table, or an unmatched map type, returns 0.
        int rubyPrice = 0;
        switch (PlayerController.I.GetMapType())
        {
            case MAP_TYPE.FIRST_MAP:
                if (existCount < m_ItemPriceList[item].Ruby.Length)
                    return m_ItemPriceList[item].Ruby[existCount];
            break;

            case MAP_TYPE.SECOND_MAP:
                if (existCount < m_ItemPriceList[item].SecondRuby.Length)
                    return m_ItemPriceList[item].SecondRuby[existCount];
            break;
        }

        
        return rubyPrice;
    }

    /// <summary>
    /// Sheds are counted as the container's childCount, so every child counts, whether or not it
    /// carries a DomesticAnimalManager. The animal methods filter on that component instead.
    /// </summary>
    static int GetAnimalShedCoinPrice(ItemList item, int countOffset = 0)
    {
        int existCount = countOffset;

        switch (item)
        {
            case ItemList.CHICKENCOOP: existCount += sInstance.m_ChickenCoopBox.transform.childCount; break;
            case ItemList.APIARY: existCount += sInstance.m_ApiaryBox.transform.childCount; break;
            case ItemList.COWPASTURE: existCount += sInstance.m_CowPastureBox.transform.childCount; break;
            case ItemList.PIGPEN: existCount += sInstance.m_PigPenBox.transform.childCount; break;
        }
        
        int coinPrice = 0;
        // For example, with two chicken coops placed on the first map, the price is Coin[2], and
        // the AfterFixed path reads Coin[1].
        switch (PlayerController.I.GetMapType())
        {
            case MAP_TYPE.FIRST_MAP:
                if (existCount < m_ItemPriceList[item].Coin.Length)
                    return m_ItemPriceList[item].Coin[existCount];
            break;

            case MAP_TYPE.SECOND_MAP:
                if (existCount < m_ItemPriceList[item].SecondCoin.Length)
                    return m_ItemPriceList[item].SecondCoin[existCount];
            break;
        }

        
        return coinPrice;
    }

    /// <summary>
    /// This mirrors GetAnimalShedCoinPrice with the Ruby and SecondRuby tables, including the 0
    /// result past the end of a table.
    /// </summary>
    static int GetAnimalShedRubyPrice(ItemList item, int countOffset = 0)
    {
        int existCount = countOffset;

        switch (item)
        {
            case ItemList.CHICKENCOOP: existCount += sInstance.m_ChickenCoopBox.transform.childCount; break;
            case ItemList.APIARY: existCount += sInstance.m_ApiaryBox.transform.childCount; break;
            case ItemList.COWPASTURE: existCount += sInstance.m_CowPastureBox.transform.childCount; break;
            case ItemList.PIGPEN: existCount += sInstance.m_PigPenBox.transform.childCount; break;
        }
        
        int rubyPrice = 0;
        switch (PlayerController.I.GetMapType())
        {
            case MAP_TYPE.FIRST_MAP:
                if (existCount < m_ItemPriceList[item].Ruby.Length)
                    return m_ItemPriceList[item].Ruby[existCount];
            break;

            case MAP_TYPE.SECOND_MAP:
                if (existCount < m_ItemPriceList[item].SecondRuby.Length)
                    return m_ItemPriceList[item].SecondRuby[existCount];
            break;
        }


        return rubyPrice;
    }

    //----------------------------------------------------------------------
    //
    //----------------------------------------------------------------------    
    public static int ShopPrice()
    {

        // Adding one to the current shop level gives the level being bought. For example, a
        // current level of 1 prices level 2 at 100000.
        int currentLevel = ShopLevelController.GetShopLevel() + 1;
        int shopFee = 0;
        int level = currentLevel;
        switch (level)
        {
            case 1:
                // Level 1 costs 1000 when LanguageIndex is 0 and 500 for any other language.
                if ((int)Property.LanguageIndex == 0)
                {
                    shopFee = 1000;
                }
                else
                {
                    shopFee = 500;
                }
                break;
            case 2:
                shopFee = 100000;
                break;
            case 3:
                shopFee = 500000;
                break;
            case 4:
                shopFee = 1000000;
                break;

        }
        // A target level outside 1 to 4 matches no case and returns 0.
        return shopFee;
    }

    //----------------------------------------------------------------------
    //  船情報取得関数
    //----------------------------------------------------------------------    
    public static ItemListParam.InnerClass GetCruiseShipData(CruiseShipInfo.KIND level)
    {
        // NONE and LEVEL_01 both map to the CRUISESHIP_01 row. Any other kind returns null, which
        // the callers below treat as a reason to fall back to their defaults.
        switch (level)
        {
            case CruiseShipInfo.KIND.NONE: return GameController.GetItemParam(ItemList.CRUISESHIP_01); 
            case CruiseShipInfo.KIND.LEVEL_01: return GameController.GetItemParam(ItemList.CRUISESHIP_01);
            case CruiseShipInfo.KIND.LEVEL_02: return GameController.GetItemParam(ItemList.CRUISESHIP_02);
            case CruiseShipInfo.KIND.LEVEL_03: return GameController.GetItemParam(ItemList.CRUISESHIP_03);
            case CruiseShipInfo.KIND.LEVEL_04: return GameController.GetItemParam(ItemList.CRUISESHIP_04);
            case CruiseShipInfo.KIND.LEVEL_05: return GameController.GetItemParam(ItemList.CRUISESHIP_05);
        }

        return null;
    }

    //----------------------------------------------------------------------
    //  船追加金額取得
    //----------------------------------------------------------------------    
    public static int CruiseShipCoinPrice()
    {
        // The value 1000 is used only when no row exists for the ship level reported by
        // GetCruiseShipLevel(0). Otherwise the price is that row's BuyMoney.
        int shipFee = 1000;

        ItemListParam.InnerClass shipLevel = GetCruiseShipData(MapController.GetCruiseShipLevel(0));
        if (shipLevel != null)
        {
            shipFee = shipLevel.BuyMoney;
        }
        return shipFee;
    }

    //----------------------------------------------------------------------
    //  船追加猫コイン金額取得
    //----------------------------------------------------------------------  
    public static int CruiseShipCatCoinPrice()
    {
        // The value 100 cat coins is the fallback when no ship row is found. Otherwise the price
        // is that row's CatCoin.
        int shipFee = 100;

        ItemListParam.InnerClass shipLevel = GetCruiseShipData(MapController.GetCruiseShipLevel(0));
        if (shipLevel != null)
        {
            shipFee = shipLevel.CatCoin;
        }
        return shipFee;
    }

    //------------------------------------------------
    static int NyankoPrice()
    {
        // The total counts cats on this island minus those currently moving, plus the other
        // island's saved total minus ISLAND2_NYANKO. For example, 10 cats here with 2 moving and a
        // saved other-island total of 12 give 8 + 12 − ISLAND2_NYANKO.
        SaveDataModel_2 saveData = SaveDataManager.GetSaveData();

        // 配置してある + お家に居る + まだ飼ってない
        int totalNyankoHere = PlayerController.GetAllCatCount() - CatController.sInstance.GetMovingCatCount();
        int totalNyankoInOtherIsland = 0;
        // 2島目にいるなら1島目のデータ見に行く
        if (PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP)
        {
            // If the save data or any part of the path to the other island's cat data is null, the
            // other island contributes 0.
            if (saveData != null && saveData.m_firstIslandData != null && saveData.m_firstIslandData.nyanko != null)
                totalNyankoInOtherIsland = saveData.m_firstIslandData.nyanko.total - SaveDataManager.ISLAND2_NYANKO;
        }
        // 逆なら2島目のデータ
        else
        {
            if (saveData != null && saveData.m_secondIslandData != null && saveData.m_secondIslandData.nyanko != null)
                totalNyankoInOtherIsland = saveData.m_secondIslandData.nyanko.total - SaveDataManager.ISLAND2_NYANKO;
        }
        
        // 一島目と二島目のねこ数を足して全体のねこ数割り出し
        totalNyankoHere += totalNyankoInOtherIsland;


        // The price always comes from the first island's table, whichever island is current, using
        // the combined count.
        int resultNyankoPrice = 0;
        //always is island 1
        resultNyankoPrice = GetNyankoPriceInFirstIsland(totalNyankoHere);

        return resultNyankoPrice;
    }


}
