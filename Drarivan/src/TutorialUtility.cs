/*
 * Lookup helpers for tutorial steps. They find scene objects and UI parts (coops, apiaries,
 * fields, trees, rocks, shop tabs and items) by walking GameController containers and child names.
 * They also answer state questions about the shop, the map grid and the player's items. Most read
 * singleton instances such as GameController.sInstance. The ShopDialog helpers return null or
 * false when ShopDialog.sInstance is null.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// チュートリアルで使用したい処理をまとめるクラス
/// </summary>
static public class TutorialUtility
{
    // 鶏小屋の場所を返す
    static public Transform GetChickenCoop() {
        
        Transform game = GameController.sInstance.m_ChickenCoopBox.transform;
        return game.FindChild("CHICKENCOOP");
    }
    // 鶏小屋にいる鶏を返す
    static public Transform[] GetChickensInCoop() {
        
        Transform game = GetChickenCoop();

        List<Transform> ret_list = new List<Transform>();
        // Chickens sit under a child named GameObject inside the coop. Only active children named
        // CHICKEN are returned, in hierarchy order.
        Transform bi = game.FindChild("GameObject");

        foreach (Transform t in bi)
        {
            if (t.name == "CHICKEN" && t.gameObject.activeSelf) {
                ret_list.Add(t);
            }
        }

        return ret_list.ToArray();
    }

    // 養蜂場の場所を返す
    static public Transform GetApiary()
    {

        Transform game = GameController.sInstance.m_ApiaryBox.transform;
        return game.FindChild("APIARY");
    }

    // 養蜂場にいる蜂を返す
    static public Transform[] GetBee()
    {
        Transform game = GetApiary();

        List<Transform> ret_list = new List<Transform>();

        // If no apiary is found, the result is an empty array, not null.
        if (game != null)
        {
            Transform tran_list = game.FindChild("GameObject");

            foreach (Transform t in tran_list)
            {
                if (t.name == "BEE" && t.gameObject.activeSelf)
                {
                    ret_list.Add(t);
                }
            }
        }
        return ret_list.ToArray();
    }

    /// <summary>
    /// フィールドを渡す
    /// </summary>
    static public FieldManager GetFieldByID(int id)
    {
        IEnumerable<FieldManager> bi = GameController.sInstance.FieldBox;
        foreach (FieldManager FieldBox in bi)
        {
            // Null entries in FieldBox are skipped. The first field with the id is returned, or
            // null when no field has it.
            if (FieldBox != null)
            {
                if (FieldBox.m_FieldId == id)
                {
                    return FieldBox;
                }
            }
        }

        return null;
    }
    /// <summary>
    /// イベント施設を渡す
    /// </summary>
    static public EventFacilityManager GetEventFacilityByID(EVENT_FACILITY_ID id)
    {
        IEnumerable<EventFacilityManager> bi = GameController.sInstance.EventFacilityBox;
        foreach (EventFacilityManager EventFacilityBox in bi)
        {
            if (EventFacilityBox  != null)
            {
                if (EventFacilityBox.eventFacilityId == id)
                {
                    return EventFacilityBox;
                }
            }
        }

        return null;
    }


    static public FieldManager[] GetFieldsByID(int[] idArray)
    {
        IEnumerable<FieldManager> bi = GameController.sInstance.FieldBox;
        var ret_value = new FieldManager[idArray.Length];

        // The result runs parallel to idArray: slot i holds a field whose id equals idArray[i], or
        // stays null when none matches. If several fields share an id, the last one enumerated
        // fills the slot.
        foreach (var fieldBox in bi)
        {
            for (int i = 0; i < idArray.Length; ++i)
            {
                if (fieldBox.m_FieldId == idArray[i])
                {
                    ret_value[i] = fieldBox;
                }
            }
        }

        return ret_value;
    }

    // バナナの木を返す
    static public TreeManager[] GetBananaTrees()
    {
        List<TreeManager> ret_list = new List<TreeManager>();

        // Only active TreeManagers returned by GetComponentsInChildren are considered, matched by
        // the name BANANATREE.
        foreach (var tree in GameController.sInstance.m_ValuableTreeBox.transform.GetComponentsInChildren<TreeManager>())
        {
            if(tree.name == "BANANATREE")
            {
                ret_list.Add(tree);
            }
        }

        return ret_list.ToArray();
    }

    public static bool IsAdjustShop(Transform cat) 
    {
        var character = cat.GetComponent<OrderIsland1Character> ();
        // A cat counts as at the shop when its character is waiting at the shop, or when its XY
        // position is within 0.1 units of the shop mat (squared distance under 0.01). The Vector2
        // cast drops z.
        if (character != null && character.m_CharaState == OrderIsland1Character.State.WAITSHOP) 
        {
            return true;
        }
           
        var pos = OrderShopPositionManager.sInstance.m_Mat.transform.position;
        var diff = (Vector2)(cat.position - pos);

        if(diff.sqrMagnitude < 0.01f)
            return true;
        else
            return false;
    }

    public static bool IsAdjustShop(OrderIsland1CharaManager orderCat) 
    {
        // Same test as the Transform overload, using the manager's character state and its
        // transform.
        if (orderCat != null && orderCat.m_Character.m_CharaState == OrderIsland1Character.State.WAITSHOP) 
        {
            return true;
        }
           
        var pos = OrderShopPositionManager.sInstance.m_Mat.transform.position;
        var diff = (Vector2)(orderCat.transform.position - pos);

        if(diff.sqrMagnitude < 0.01f)
            return true;
        else
            return false;
    }

    // 木の状態の比較
    private static bool TreeStateLess(TreeManager.TreeState a,TreeManager.TreeState b)
    {
        // WAIT ranks below every other state, and the remaining states are ordered by enum value.
        // Equal states are never counted as less.
        if(a == b) return false;
        if(a == TreeManager.TreeState.WAIT) return true;
        if(b == TreeManager.TreeState.WAIT) return false;

        return (int)a<(int)b;
    }
    // 一番成長してるバナナ
    public static TreeManager GetMostGrowthBananaTree()
    {
        var trees = GetBananaTrees();

        if(trees == null || trees.Length == 0){
            return null;
        }

        TreeManager tm = trees[0];
        for(int i=1;i<trees.Length;++i){
            var t = trees[i];
            // Picks the tree with the most harvests and breaks ties with TreeStateLess. On a full
            // tie, the earlier tree in the array is kept. For example, with harvest counts 2, 3
            // and 3 and states WAIT and non-WAIT for the last two, the third tree is chosen.
            if(tm.m_HarvestCount < t.m_HarvestCount ||
                (tm.m_HarvestCount == t.m_HarvestCount && TreeStateLess(tm.m_State,t.m_State))){
                    tm = t;
                }
        }

        return tm;
    }

    public static Transform GetBakery() 
    {
        return GameController.GetFacilityTransform("BAKERY");
    }

    public static Transform GetDonutShop() 
    {
        return GameController.GetFacilityTransform(FACILITY_ID.DONUTSHOP.ToString());
    }

    public static Transform GetItemOnShop(string name)
    {
        if (ShopDialog.sInstance != null)
        {
            return ShopDialog.sInstance.GetItemTransform(name);
        }

        return null;
    }
    /// <summary>
    /// Returns false and leaves trans unchanged only when no shop dialog exists. Otherwise it
    /// returns true, even if the lookup gave null.
    /// </summary>
    public static bool GetItemOnShop(string name,ref Transform trans)
    {
        if (ShopDialog.sInstance == null)
        {
            return false;
        }
        trans = ShopDialog.sInstance.GetShopItemTrans(name);
        return true;
    }
    public static bool GetItemOnShopFromCurrentShelf(string name,ref Transform trans)
    {
        if (ShopDialog.sInstance == null)
        {
            return false;
        }
        trans = ShopDialog.sInstance.GetItemFromCurrentShelf(name);
        return true;
    }
    public static Transform GetItemBoxTab()
    {
        if (ShopDialog.sInstance == null)
        {
            return null;
        }
        return ShopDialog.sInstance.GetItemBoxSignboard();
    }
    public static Transform GetStandardBoxTab()
    {
        if (ShopDialog.sInstance == null)
        {
            return null;
        }
        return ShopDialog.sInstance.GetStandardSignboard();
    }

    public static bool HasItem(string name)
    {
        // True for any count other than zero.
        return !(PlayerController.GetItemCount(GameController.GetItemNameByName(name)) == 0);
    }
    public static bool GetIsExtends(Vector2Int coord)
    {
		return MapController.sInstance.GetMapGrid(coord).m_IsExtended;
    }

    public static Transform GetShopOrderItem()
    {
        return UIController.sInstance.GetShopOrderDialog().m_ShopItemCount[0].transform;
    }

    public static Transform GetFacilityItem(string name)
    {
        var window = ProcessingFacilityUI.sInstance;
        // Searches the front page's children by the given name.
        return window.m_FrontPage.transform.FindChild(name);
    }

    public static Transform GetEventFacilityItem(string name)
    {
        var window = EventFacilityUI.sInstance;
        return window.transform.FindChild(name);
    }

    private static bool _IsTutorialRock(ObjectManager obj)
    {
        Vector2Int key = obj.m_Coord;
        // A rock is the tutorial rock only when its grid cell is extended, its coord equals the
        // tutorial rock coord, and its grid cell records a ROCK object.
        if (TutorialUtility.GetIsExtends(key) == false)
        {
            return false;
        }
        if (obj.m_Coord != Tutorial_Ax.RockCoord)
        {
            return false;
        }
        if (MapController.sInstance.GetMapGrid(key).m_ObjectType != (int)ItemList.ROCK)
        {
            return false;
        }

        return true;
    }

    public static Transform GetRock()
    {
        var rockBox = GameController.sInstance.m_RockBox.transform;

        foreach (Transform rockTran in rockBox)
        {
            ObjectManager rockMgr = rockTran.GetComponent<ObjectManager>();
            if (!_IsTutorialRock(rockMgr))
            {
                continue;
            }
            // Returns the first active child named ROCK that passes the tutorial check, or null
            // when none does.
            if (rockTran.gameObject.activeSelf && rockTran.name == "ROCK")
            {
                return rockTran;
            }
        }

        return null;
    }

    private static bool _IsTutorialTree(ObjectManager obj)
    {
        // Same three checks as the rock test, using the tutorial tree coord and TREE1.
        Vector2Int key = obj.m_Coord;
        if (TutorialUtility.GetIsExtends(key) == false)
        {
            return false;
        }
        if (obj.m_Coord != Tutorial_Ax.TreeCoord)
        {
            return false;
        }
        if (MapController.sInstance.GetMapGrid(key).m_ObjectType != (int)ItemList.TREE1)
        {
            return false;
        }

        return true;
    }
    public static Transform GetTree()
    {
        var treeBox = GameController.sInstance.m_TreeBox.transform;

        foreach (Transform treeTran in treeBox)
        {
            ObjectManager tree = treeTran.GetComponent<ObjectManager>();
            if (!_IsTutorialTree(tree))
            {
                continue;
            }
            if (treeTran.gameObject.activeSelf && treeTran.name == "TREE1")
            {
                
                return treeTran;
            }
        }

        return null;
    }


    public static Transform GetCatBalloon()
    {
        // Looks up the instantiated balloon by its clone name under the game object.
        return GameController.sInstance.m_Game.transform.FindChild("CatBalloon(Clone)");
    }

    public static bool IsOpeningShopDialog ()
    {
        // True only when a forefront panel exists, is active, and has the name of one of the two
        // shop order dialogs.
        return DialogManager.I.ForefrontPanel != null 
            && DialogManager.I.ForefrontPanel.gameObject.activeSelf
            && (DialogManager.I.ForefrontPanel.name == "DialogShopOrder" || DialogManager.I.ForefrontPanel.name == "DialogShopOrderIsland2");
    }
}
