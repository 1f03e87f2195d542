/*
 * Sets up a shop cell once, in Start. It takes the item from the GameObject name, sets the icon
 * sprite, and copies the unlock level and object ID from the shared item table on GameController.
 * It then picks the icon scale from the item's footprint size. The table is indexed by the enum's
 * integer value, so ItemList members must line up with the rows of ItemListParam.Param.
 */
using UnityEngine;

/// <summary>
/// Shop item cell. The GameObject name must match an ItemList member exactly, or Enum.Parse throws
/// in Start.
/// </summary>
public class BoxItemManager : MonoBehaviour
{
    public exSpriteBorder m_ShopItemButton;
    public exSprite m_ItemIcon;
    public ItemList m_ItemList;
    public BoxCollider m_BoxCollider;
    public int m_UnLockLevel;	// 開くために必要なレベル	
    public int m_ObjectId;	// 関連づいているオブジェクトID
    
    void Start()
    {
        // GameController.sInstance and its item table must already be set when this Start runs, or
        // the lookups below fail.
        ItemListParam ilp = GameController.sInstance.m_ItemList;
        // Enum.Parse also accepts a numeric name such as "3", which yields that integer even if no
        // member has it. The table lookups below would then use that integer as a row index.
        m_ItemList = (ItemList)System.Enum.Parse(typeof(ItemList), name);
        SpriteUtility.SetItemSprite(m_ItemIcon, m_ItemList);
        // The same row, Param[(int)m_ItemList], feeds the unlock level, the object ID and the
        // footprint size.
        m_UnLockLevel = ilp.Param[(int)m_ItemList].UnLockLevel;
        m_ObjectId = ilp.Param[(int)m_ItemList].ObjectId;
        
        int diamondSide = 0;
        
        diamondSide = ilp.Param[(int)m_ItemList].DiamondSide;
        
        // Icon scale depends on the footprint size: trees 2.5 and other small items 2. For
        // footprint 4, the listed shops use 2.5 and the rest use 1. Any other footprint keeps its
        // existing scale.
        if (diamondSide == 1 || diamondSide == 0)	// 陣取るサイズ
        {
            // For example, APPLETREE with footprint 1 gets scale 2.5, while any other item with
            // footprint 0 or 1 falls to the default of 2.
            switch (m_ItemList)
            {
                case ItemList.BANANATREE:
                case ItemList.APPLETREE:
                case ItemList.CACAOTREE:
                case ItemList.COCONUTTREE:
                case ItemList.PEARTREE:
                case ItemList.ALMONDTREE:
                case ItemList.COFFEETREE:
                    m_ItemIcon.scale = new Vector2(2.5f, 2.5f);
                    break;
                default:
                    m_ItemIcon.scale = new Vector2(2f, 2f);
                    break;
            }
        }
        else if (diamondSide == 4)	// でかいオブジェクト
        {
            // For example, BAKERY with footprint 4 is scaled to 2.5, while any footprint-4 item
            // not in this list is shrunk to 1.
            switch (m_ItemList)
            {
                case ItemList.FEEDMILL:
                case ItemList.BAKERY:
                case ItemList.DAIRY:
                case ItemList.FRYER:
                case ItemList.SMOKING:
                case ItemList.GRILL:
                case ItemList.BLENDER:
                case ItemList.POT:
                case ItemList.ICECREAMMAKER:
                case ItemList.KITCHEN:
                case ItemList.CAKEOVEN:
                case ItemList.TOFUFACTORY:
                case ItemList.STEAMER:
                case ItemList.HAMBURGERSHOP:
                case ItemList.PANCAKESHOP:
                case ItemList.SMOOTHIE:
                case ItemList.BREADFACTORY:
                case ItemList.BBQGRILL:
                case ItemList.SUSHISHOP:
                case ItemList.SANDWICHFACTORY:
                case ItemList.ACCESSORYSHOP:
                case ItemList.ODENSTAND:
                case ItemList.CHOCOLATEFACTORY:
                case ItemList.RYOTEI:
                case ItemList.FLOURSHOP:
                case ItemList.CANDYMAKER:
                case ItemList.DONUTSHOP:
                case ItemList.SOUPSHOP:
                case ItemList.CREPESHOP:
                case ItemList.RAMENSHOP:
                case ItemList.DRESSMAKER:
                case ItemList.BENTOLUNCHER:
                case ItemList.PASTASHOP:
                case ItemList.GELATOSHOP:
                case ItemList.MUSHROOMSHOP:
                case ItemList.WOODWORKNEW:
                case ItemList.CAFESHOP:
                    m_ItemIcon.scale = new Vector2(2.5f, 2.5f);
                    break;
                default:
                    m_ItemIcon.scale = new Vector2(1f, 1f);
                    break;
            }
        }
    }
    
    
    private void SetNyankoStatus() {

    }
}
