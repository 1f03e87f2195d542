/*
 * Configures the extra overlay sprites drawn around a shop item's icon, and supplies per-item icon
 * scale and offset values. ItemIconOptionCheck maps an item to one or more OptionIcon descriptions
 * and hands them to SetIconOptions. SetIconOptions fills the overlay slots in order, loads each
 * sprite by texture name and hides the slots it does not use. A few cases then adjust slot 0
 * afterwards. GetItemIconScale reads item parameters from GameController, and GetItemIconOffset
 * uses HasNotItem, which checks the player's counts through PlayerController.
 */
using System;
using UnityEngine;

/// <summary>
/// ショップアイコン系ヘルパー。
/// </summary>
public static class ShopIconHelper
{
    /// <summary>
    /// アイコンオプションの更新。
    /// </summary>
    /// <param name="itemIconOptions">アイコン候補のスプライト</param>
    /// <param name="itemIcon">アイコン本体</param>
    /// <param name="infos">設定するアイコン</param>
    public static void SetIconOptions(exSprite[] itemIconOptions, exSprite itemIcon, params OptionIcon[] infos)
    {
        // iNum is both the slot index and the index into infos, so slot i shows infos[i]. When
        // infos is longer than the slot array the extra entries are dropped, and when it is
        // shorter the remaining slots are hidden.
        int iNum = 0;
        foreach (var iconOption in itemIconOptions)
        {
            if(iNum < infos.Length)
            {
                iconOption.gameObject.SetActive(true);

                // 前回のを破棄
                iconOption.CancelLoad();

                // テクスチャ名からアトラスを引く
                SpriteUtility.SetSpriteFromName(iconOption, infos[iNum].textureName, ItemMaterialType.Default);
                // Runs after SetSpriteFromName, so the load is started for the name that was just
                // assigned.
                iconOption.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.MIDDLE);
                iconOption.color = infos[iNum].color;
                // Overlays copy the main icon's scale so they are sized like it. Callers that need
                // another size overwrite scale afterwards, as the CANDLEGHOST and REDLEAVESPOND
                // cases do.
                iconOption.scale = itemIcon.scale;

                if (infos[iNum].isFront)
                {
                    // Assigning the whole localPosition also resets x and y to 0. Front layers get
                    // negative z, and each later slot is 0.1 further out: slot 0 gets z = -1 and
                    // slot 1 gets z = -1.1.
                    iconOption.transform.localPosition = Vector3.back + Vector3.back * (iNum * 0.1f);
                }
                else
                {
                    // Back layers mirror this on positive z: slot 0 gets z = 1 and slot 1 gets z =
                    // 1.1.
                    iconOption.transform.localPosition = Vector3.forward + Vector3.forward * (iNum * 0.1f);
                }

            }
            else
            {
                iconOption.gameObject.SetActive(false);
            }
            iNum++;
        }
    }

    /// <summary>
    /// ショップ画像の変更。
    /// </summary>
    /// <param name="iconTexture">アイコン</param>
    /// <param name="item">アイテム</param>
    /// <param name="super">親</param>
    public static void ItemIconOptionCheck(exSprite[] itemOptions, exSprite iconTexture, ItemList item, UnityEngine.Object super)
    {
        // Every case except default passes at least one OptionIcon, and SetIconOptions hides the
        // slots beyond those passed. The default case hides all slots, so an item without an
        // overlay does not keep the previous item's sprites visible.
        switch (item)
        {
            case ItemList.TIRERED:
            case ItemList.TIREYELLOW:
            case ItemList.TIREBLUE:
            case ItemList.TIREPINK:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("tire"));
                break;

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
                // These pass isFront false, so the overlay is placed on positive z, the opposite
                // side from most other cases.
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("pinwheel_00", false));
                break;


            case ItemList.BALLOONARCH:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("BaloonArch_02"));
                break;

            case ItemList.STRAWHOUSE:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("StrawHouse_floor"));
                break;

            case ItemList.WOODHOUSE:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("WoodHouse_door_close"));
                break;

            case ItemList.BRICKHOUSE:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("house_brick_close"));
                break;

            case ItemList.CANDLEGHOST:
                // Slot 0's position and scale are overwritten after SetIconOptions has set them,
                // and reversing the order would lose these values. Both lines index slot 0
                // directly, so itemOptions must not be empty here.
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("campfire01"));
                // ギルド系ダイアログはscale2
                if (super is ShopAkindoDialog)
                    itemOptions[0].transform.localPosition = new Vector3(-12f, 80f, -0.01f); 
                else 
                    itemOptions[0].transform.localPosition = new Vector3(-12f, 120f, -0.01f);

                // Uses a 1x1 scale in place of the main icon's scale that SetIconOptions copied.
                itemOptions[0].scale = Vector2.one;

                break;

            case ItemList.PARKFENCEPINK:
            case ItemList.PARKFENCERED:
            case ItemList.PARKFENCEPURPLE:
            case ItemList.PARKFENCEBLUE:
            case ItemList.PARKFENCEGREEN:
            case ItemList.PARKFENCEWHITE:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("parkfence_04"));
                break;

            case ItemList.HALLOWEENGAZEBO:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("gazebo_halloween_02"));
                break;

            case ItemList.HALLOWEENHOUSE:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("HALLOWEENHOUSE_Close"));
                break;

            case ItemList.HALLOWEENHOUSE2:
                // Two layers fill slots 0 and 1, both on the front side, so slot 0 sits at z = -1
                // and slot 1 at z = -1.1.
                SetIconOptions(itemOptions, iconTexture, 
                    new OptionIcon("house_pumpkin_door_close"),
                    new OptionIcon("house_pumpkin_window_on"));
                break;

            case ItemList.EUROPEANHOUSE:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("european_house_door_close"));
                break;

            case ItemList.CASTLE:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("castle_door_close"));
                break;

            case ItemList.BALLTOSSGAMEWHITE:
                // The four ball-toss cases tint the same texture with BALLTOSSGAMECOLOR entries 0
                // to 3 from the GameController instance, so that array needs at least four
                // entries.
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("tamaire_front", GameController.sInstance.BALLTOSSGAMECOLOR[0]));
                break;
            case ItemList.BALLTOSSGAMERED:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("tamaire_front", GameController.sInstance.BALLTOSSGAMECOLOR[1]));
                break;
            case ItemList.BALLTOSSGAMEYELLOW:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("tamaire_front", GameController.sInstance.BALLTOSSGAMECOLOR[2]));
                break;
            case ItemList.BALLTOSSGAMEBLUE:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("tamaire_front", GameController.sInstance.BALLTOSSGAMECOLOR[3]));
                break;

            case ItemList.MUSHROOMHOUSE:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("mushHouse_Close"));
                break;

            case ItemList.MUSHROOMHOUSEAUTUMN:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("mushhouse_autumn_close"));
                break;

            case ItemList.REDLEAVESPOND:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("REDLEAVESPOND02"));
                // Replaces the copied icon scale with 0.8 rather than multiplying it, and must
                // come after SetIconOptions for the same reason as the CANDLEGHOST case.
                itemOptions[0].scale = new Vector2(0.8f, 0.8f);
                break;

            case ItemList.GRAMOPHONE:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("gramophone_02"));
                break;

            case ItemList.PUMPKINWAGON:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("carriage_pumpkin1_doorClo"));
                break;

            case ItemList.STUFFEDNYANKOPINK:
                // The shared texture goes in slot 0 and the ribbon in slot 1, so the ribbon sits
                // 0.1 further along negative z.
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("nyankoDollFront"), new OptionIcon("nyankoDollRibbonPink"));
                break;

            case ItemList.STUFFEDNYANKOBLUE:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("nyankoDollFront"), new OptionIcon("nyankoDollRibbonBlue"));
                break;

            case ItemList.STUFFEDNYANKOPURPLE:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("nyankoDollFront"), new OptionIcon("nyankoDollRibbonPurple"));
                break;

            case ItemList.TORII:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("torii1"));
                break;

            case ItemList.SPA:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("spa_front"));
                break;

            case ItemList.HINOKIBATH:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("hinokibath_front"));
                break;

            case ItemList.SNOWMAN2:
                // Like the pinwheels, this overlay is placed on the positive z side.
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("SNOWMAN2_base", false));
                break;

            case ItemList.SNOWHARE:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("snowwhare_front"));
                break;

            case ItemList.CHRISTMASWREATHARCH:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("arch_wreath_02"));
                break;

            case ItemList.NYANKOMODELHOUSE:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("house_neko_door_close"));
                break;

            case ItemList.SWEETSHOUSE:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("house_sweets2_door_close"));
                break;

            case ItemList.SNOOPYSNOWMANBLUE:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("SNOOPYSNOWMAN_blue"));
                break;

            case ItemList.SNOOPYSNOWMANPURPLE:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("SNOOPYSNOWMAN_PURPLE"));
                break;

            case ItemList.SNOOPYSNOWMANPINK:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("SNOOPYSNOWMAN_pink"));
                break;

            case ItemList.EASTEREGGHOUSE:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("house_egg_door_close"));
                break;

            case ItemList.EASTEREGGINTHEBAG:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("easter_basket_mask"));
                break;

            case ItemList.EASTEREGGARCH:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("arch_easter_01"));
                break;

            case ItemList.FLOWERARCH:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("arch_handmaid_flower_02"));
                break;

            case ItemList.FLOWERHOUSE:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("flower_house_door_close"));
                break;

            case ItemList.SCHOOLBLACKBOARD:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("platform"));
                break;

            case ItemList.SCHOOLFLAGPOLE:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("flag_top1"));
                break;

            case ItemList.SCHOOLPIPECHAIRBACK:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("school_pipe_chair_back_01"));
                break;

            case ItemList.WEDDINGCHAIRBACK:
                SetIconOptions(itemOptions, iconTexture, new OptionIcon("WEDDINGCHAIRBACK_back01"));
                break;

            default:
                foreach (var iconOption in itemOptions)
                {
                    iconOption.gameObject.SetActive(false);
                }
                break;
        }
    }

    /// <summary>
    /// ショップに表示される家具モデルのスケールを設定
    /// </summary>
    /// <param name="item">アイテム</param>
    public static UnityEngine.Vector2 GetItemIconScale(ItemList item, exSprite itemIcon)
    {
        // Items without a parameter entry fall back to 2x2. Otherwise the X and Y values come from
        // that entry's IconScaleX and IconScaleY, with GetItemParam called once per field.
        if (GameController.GetItemParam(item) == null)
        {
            return Vector2.one * 2f;
        }
        else
        {
            return new Vector2(GameController.GetItemParam(item).IconScaleX, GameController.GetItemParam(item).IconScaleY);
        }
    }

    /// <summary>
    /// ショップに表示される家具モデルのオフセットを設定
    /// </summary>
    /// <param name="item">アイテム</param>
    public static Vector2 GetItemIconOffset(ItemList item)
    {
        // The checks run in order and the first match returns. Items not listed get Vector2.zero.
        if (item == ItemList.POOLSTREAM)
        {
            // POOLSTREAM is shifted up by 15 only while HasNotItem holds. As soon as either count
            // reaches 1, the offset drops to zero.
            if (HasNotItem(item))
            {
                return new Vector2(0, 15);
            }
            else
            {
                return Vector2.zero;
            }
        }
        if (item == ItemList.DEATHCANDLE2015)
        {
            return new Vector2(0, 30);
        }
        if (item == ItemList.TRAINLINETILETURN)
        {
            return new Vector2(-20, 0);
        }
        if (item == ItemList.SOUPSHOP)
        {
            return new Vector2(0, 8);
        }
        if (item == ItemList.MISSIONBOARD)
        {
            return new Vector2(0, 12);
        }
        return Vector2.zero;
    }

    /// <summary>
    /// Describes one overlay layer: its texture name, whether it goes on the front side, and its
    /// tint. Each constructor sets the name plus at most one of the other two and leaves isFront
    /// true and color white otherwise, so no single OptionIcon is both behind and tinted.
    /// </summary>
    public class OptionIcon
    {
        public string textureName;
        public bool isFront = true;
        public Color color = Color.white;

        public OptionIcon(string textureName)
        {
            this.textureName = textureName;
        }

        public OptionIcon(string textureName, bool isFront)
        {
            this.textureName = textureName;
            this.isFront = isFront;
        }

        public OptionIcon(string textureName, Color color)
        {
            this.textureName = textureName;
            this.color = color;
        }

    }

    public static bool HasNotItem(ItemList item)
    {
        // True only when both the item count and the box count are below 1. Having even one in
        // either place makes it false.
        return (PlayerController.GetItemCount(item) < 1 && PlayerController.GetCountInBox(item) < 1);
    }

    /// <summary>
    /// Hides every slot, the same as the default branch of ItemIconOptionCheck.
    /// </summary>
    public static void HideIconOption(exSprite[] itemOptions)
    {
        foreach (var iconOption in itemOptions)
        {
            iconOption.gameObject.SetActive(false);
        }
    }


}
