/*
 * Spawns star rocks and friend-island items on the map, pools experience-star effects, and answers
 * level and item-list queries for rewards, counts and footprints. CreateStarRock fetches spawn
 * parameters asynchronously and sizes a batch from the whole respawn intervals elapsed since the
 * stored spawn time. The batch is capped by the room left under m_StarRockBox and by the free
 * cells, then SetUpStarRock places it and the timestamp is reset. RecycleExpStar and CreateExpStar
 * share the static m_CacheExpStar pool, so a star recycled by one is reused by the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class GameController : MonoBehaviour
{
    /// <summary>
    /// Loads the prefab by name, then maps the same name onto ItemList, so type must be both a
    /// resource path and an enum member name.
    /// </summary>
    private void CreateFriendIslandItem(string type)
    {
        var itemObj = ResUtils.LoadResource(type);
        if (itemObj == null)
        {
            Debug.LogError("Resource is not Found!! : " + type);
            return;
        }

        // Enum.Parse throws when type is not an ItemList name, and that happens after the resource
        // has already loaded.
        var item = (ItemList)System.Enum.Parse(typeof(ItemList), type);

        var emptyCoords = MapController.sInstance.GetTransientPuttableCoords(false);
        if (emptyCoords.Count <= 0)
        {
            return;
        }

        // The integer Random.Range excludes its upper bound, so five free cells give an index from
        // 0 to 4.
        var coord = emptyCoords[UnityEngine.Random.Range(0, emptyCoords.Count)];

        GameObject go = (GameObject)UnityEngine.Object.Instantiate(itemObj);
        go.transform.parent = m_StarRockBox.transform;
        // Instantiate appends "(Clone)", and it is stripped here; CreateExpStar's switch instead
        // matches parents that still carry the suffix.
        go.transform.name = go.transform.name.Replace("(Clone)", string.Empty);

        var manager = go.GetComponent<ObjectManager>();
        manager.SetOnMap(coord, (int)item);

        MapController.sInstance.SetTransientPuttableCoords();
    }

    private void CreateFlowerSeed()
    {
        if (FriendIslandController.GetLevelFromMyIsland() < FlowerBedSettings.FLOWERBED_UNLOCK_LV)
        {
            return;
        }
        // The butterfly appears only when at least one grid holds object type 1135.
        var check = MapController.sInstance.GetAllGrids().Where(c => c.m_ObjectType == 1135).Count();
        if (check == 0)
        {
            return;
        }

        AnimalController.sInstance.AppearButterflyInFriendIsland();
    }


    /// <summary>
    /// Runs only on the player's own first map, and spawning happens inside the success callback.
    /// On failure the callback does nothing, so no rocks appear and the stored time is untouched.
    /// </summary>
    public void CreateStarRock()
    {
        if (FriendIslandController.In())
        {
            return;
        }

        if (PlayerController.I.GetMapType() != MAP_TYPE.FIRST_MAP)
        {
            return;
        }

        WebRequest.sInstance.GetRockstarParam(
        (result) =>
        {
            // Server values overwrite these fields on every fetch, and IsStarRockMax reads the
            // last fetched maximum.
            ROCKSTAR_MAX_COUNT = result.maxStarNum;
            ROCKSTAR_RESPAWN_TIME = result.interval;

            int children = m_StarRockBox.transform.childCount;
            if (children >= ROCKSTAR_MAX_COUNT)
            {
                return;
            }

            //配置してもいい場所の取得
            var emptyCoords = MapController.sInstance.GetTransientPuttableCoords(true);
            if (emptyCoords.Count == 0)
            {
                return;
            }

            long starRockTime = GetStarRockTime();
            // A stored time of 0 stops spawning here, which is the same state
            // IsFirstStarRockExisting reports as true.
            if (starRockTime == 0)
            {
                return;
            }

            //前回から経過した時間
            long deltaTime = GetDiffTime(starRockTime);

            //経過した時間に出現する数
            int hour = (int)(deltaTime / 3600);
            // The interval counts in hours. For example, 10800 seconds gives hour 3, and with an
            // interval of 2 createCount is 1.
            int createCount = hour / ROCKSTAR_RESPAWN_TIME;

            //現在の数と最大数を考慮した数
            int max = ROCKSTAR_MAX_COUNT - children;
            // For example, a maximum of 5 with 3 children leaves room for 2, so a createCount of 4
            // drops to 2. With only 1 free cell, the next line cuts it to 1.
            createCount = max <= createCount ? max : createCount;
            createCount = Math.Min(createCount, emptyCoords.Count);
            if (createCount <= 0)
            {
                return;
            }

            Debug.Log("ROCKSTAR_RESPAWN_TIME:" + ROCKSTAR_RESPAWN_TIME);
            SetUpStarRock(emptyCoords, createCount, result);
            // The time resets only after a spawn, so the leftover hours are dropped: 5 hours at
            // interval 2 spawns 2 rocks and loses the fifth hour. When nothing spawns, elapsed
            // time keeps accumulating.
            SetStarRockTime(GetNowTime());
            return;
        },
           () =>
           {

           });
    }

    /// <summary>
    /// Removes each chosen entry from the caller's emptyCoords, so the returned coordinates are
    /// distinct. count must not exceed emptyCoords.Count, which CreateStarRock ensures with
    /// Math.Min.
    /// </summary>
    public List<Vector2Int> SetUpStarRock(List<Vector2Int> emptyCoords, int count, RockstarMasterModel model)
    {
        List<Vector2Int> createCoords = new List<Vector2Int>();
        for (int i = 0; i < count; ++i)
        {
            var r = UnityEngine.Random.Range(0, emptyCoords.Count);
            var rockCoord = emptyCoords[r];
            createCoords.Add(rockCoord);
            emptyCoords.RemoveAt(r);
            MapController.sInstance.RemoveTransientObject(rockCoord);

            GameObject go = Instantiate(m_RockStar);
            go.transform.parent = m_StarRockBox.transform;
            go.transform.name = go.transform.name.Replace("(Clone)", string.Empty);

            var manager = go.GetComponent<ObjectManager>();
            if (manager != null)
            {
                manager.SetOnMap(rockCoord, (int)ItemList.ROCKSTAR);
            }

            var rockManager = go.GetComponent<RockManager>();
            if (rockManager != null)
            {
                rockManager.SetItem(model, m_RockStarUniqueId);
            }

            // The counter persists across calls, so every rock receives its own id.
            m_RockStarUniqueId++;
        }

        return createCoords;
    }

    public static bool IsStarRockMax()
    {
        // Counts every child of m_StarRockBox, and that includes the friend-island items
        // CreateFriendIslandItem parents there.
        return sInstance.ROCKSTAR_MAX_COUNT <= sInstance.m_StarRockBox.transform.childCount;
    }

    public static bool IsFirstStarRockExisting()
    {
        return sInstance.m_CreateStarRockTime == 0;
    }

    public static void SetStarRockTime(long time)
    {
        sInstance.m_CreateStarRockTime = time;
    }

    public static long GetStarRockTime()
    {
        return sInstance.m_CreateStarRockTime;
    }

    /// <summary>
    /// 経験値の星を回収する。
    /// </summary>
    public static void RecycleExpStar(ExperienceStar star)
    {
        var go = star.gameObject;

        // Reparenting to the controller keeps the pooled star alive when the creature it was
        // attached to is destroyed.
        m_CacheExpStar.Add(go);
        go.transform.parent = sInstance.transform;
        go.SetActive(false);
    }

    public static void CreateExpStar(GameObject parentObj, ItemList growItem = ItemList.WHEAT)
    {
        CreateExpStar(parentObj, Vector3.zero, growItem, true);
    }

    public static void CreateExpStar(GameObject parentObj, Vector3 offset, ItemList growItem, bool addTrueExp = true)
    {
        GameObject go = null;
        // Pops from the end of the pool. Entries destroyed meanwhile compare equal to null under
        // Unity's overloaded equality and are skipped.
        while (m_CacheExpStar.Count > 0)
        {
            go = m_CacheExpStar[m_CacheExpStar.Count - 1];
            m_CacheExpStar.RemoveAt(m_CacheExpStar.Count - 1);
            if (go != null)
            {
                go.SetActive(true);
                break;
            }
        }

        // Unity's bool conversion is false for a destroyed object too, so a pool drained of live
        // stars falls through to Instantiate.
        if (!go)
        {
            go = Instantiate(sInstance.m_ExpStar);
        }

        go.transform.parent = parentObj.transform;
        go.transform.localPosition = offset;

        var ani = go.GetComponent<Animation>();
        // The integer range 0 to 4 selects clip ExpStar_0 through ExpStar_3.
        ani.Play("ExpStar_" + UnityEngine.Random.Range(0, 4));

        var c = go.GetComponent<ExperienceStar>();
        c.m_GrowItem = (ItemListProperty)growItem;
        c.m_DestroySelfFlag = false;
        c.m_Recycle = true;
        bool fixedExp = false;
        int addExp = 0;

        string name;
        // Creature parents give fixed experience: 1 for moles and butterflies, 2 for crabs, 3 for
        // fish. Any other parent falls back to the grow item's ExperiencePoint.
        if (parentObj != null && (name = parentObj.name) != null)
        {
            switch (name)
            {
                case "Mole(Clone)":
                case "BigMole(Clone)":
                case "Butterfly(Clone)":
                    fixedExp = true;
                    addExp = 1;
                    break;
                case "Crab(Clone)":
                case "BigCrab(Clone)":
                    fixedExp = true;
                    addExp = 2;
                    break;
                case "Fish(Clone)":
                case "BigFish(Clone)":
                    fixedExp = true;
                    addExp = 3;
                    break;
            }
        }

        // When addTrueExp is false, the star only plays its animation and grants nothing.
        if (addTrueExp)
        {
            if (fixedExp)
            {
                PlayerController.AddExperience(addExp);
            }
            else
            {
                // Param is indexed by the enum value, which requires ItemList order to match Param
                // order; GetDiamondSide relies on the same.
                PlayerController.AddExperience(sInstance.m_ItemList.Param[(int)growItem].ExperiencePoint);
            }
        }
    }

    public static int PresentCoinCount()
    {
        int ret = 0;

        // 現在のレベルとランダムな値で数値を決める。
        int level = PlayerController.GetLevel();
        float random = UnityEngine.Random.value;
        // The result ranges from 50·level to 50·level + level². For example, level 10 with random
        // 0.5 gives 500 + 50 = 550.
        ret = level*50 + (int)(Mathf.Pow(level, 2) * random);

        return ret;
    }

    public static int PresentExpCount()
    {
        float random = UnityEngine.Random.value;
        // The value returned is a constant 100 whatever random draws.
        int ret = 100;

        return ret;
    }

    public static ItemList PresentProductItem()
    {
        ItemListParam.InnerClass[] item = sInstance.m_ItemList.Param;
        List<ItemList> itemArray = new List<ItemList>();

        // 有効(生産できるもの)のアイテムをリストに
        for (int i = 0; i < item.Length; ++i)
        {
            if (item[i].IsUnlockedLevel)
            {
                // Only items that are unlocked and stored in the barn or silo qualify.
                if (item[i].IsBarnItem || item[i].IsSiloItem)
                {
                    itemArray.Add(item[i].ObjectName);
                }
            }
        }

        itemArray.Sort(new ProductItemCompare());// レベル順にソート

        // The wheat fallback keeps Random.Range(0, 1) returning a valid index 0.
        if (itemArray.Count == 0)
        {
            // 一つもなければ小麦
            itemArray.Add(ItemList.WHEAT);
        }

        // For example, 25 candidates give an index from 0 to 9, while 3 candidates give 0 to 2.
        int index = UnityEngine.Random.Range(0, System.Math.Min(10, itemArray.Count));// 選ばれるのは生産可能アイテムの大体10位の10種, ただしアイテムが少ないならその数
        return itemArray[index];
    }


    public static int HarvestActiveCount()
    {
        int ret = 0;
        int playerLevel = PlayerController.GetLevel();
        ItemListParam itemListParam = sInstance.m_ItemList;

        foreach (var element in itemListParam.Param)
        {
            // An item counts only if it passes all three filters: level reached, FUNCTION shop
            // type, and function unlocked.
            if (playerLevel < element.UnLockLevel) continue;
            if (element.ShopType != ShopType.FUNCTION) continue;
            if (!FunctionController.I.IsFunctionUnlocked(element.FunctionType)) continue;

            ret += 1;
        }

        return ret;
    }

    public static int GetActiveFlowerBedCount()
    {
        int count = 0;
        int playerLevel = PlayerController.GetLevel();
        ItemListParam itemListParam = sInstance.m_ItemList;

        for (int i = 0; i < itemListParam.Param.Length; i++)
        {
            // Counts FLOWERSEED items whose unlock level is at or below the player's level.
            if(playerLevel >= itemListParam.Param[i].UnLockLevel)
            {
                if(itemListParam.Param[i].ShopType == ShopType.FLOWERSEED)
                {
                    count++;
                }
            }
        }

        return count;
    }

    public static List<ItemList> NotTurnObjectList()
    {
        // A new list is built on every call, so a caller can modify it without affecting other
        // callers.
        var ret = new List<ItemList> { };
        ret.Add(ItemList.WOODFENCE);
        ret.Add(ItemList.HEDGE);
        ret.Add(ItemList.SMALLHEDGE);
        return ret;
    }


    /// <summary>
    /// Unwinds in-progress edits: it closes the shop dialog when it is in edit mode, clears
    /// purchase flags during move mode, and settles the object being moved.
    /// </summary>
    private static void SavePrepare()
    {
        if (Singleton<DialogManager>.I.IsShowingDialog() && Singleton<DialogManager>.I.IsDialogShowingForeAndStack("DialogSHOPAkindoCDP"))
        {
            ShopAkindoCDPDialog dialog = UIController._GetDialog("DialogSHOPAkindoCDP").GetComponent<ShopAkindoCDPDialog>();
            if (dialog.IsEditMode())
            {
                if (Singleton<DialogManager>.I.IsForefront(dialog) || dialog.GetState() != PanelState.START_CLOSE)
                {
                    UIController.CloseShopAkindoCDPDialog();
                }
            }
        }

        if (TouchController.IsMovingMode() && TouchController.sInstance.GetPurchaseFlag())
        {
            TouchController.sInstance.SetPurchaseFlag(false);
            TouchController.SetRubyRubyPurchaseFlag(false);
        }

        if (ObjectManager.m_MovingObject != null)
        {
            // An object with a recorded old coordinate goes back there. Without one it has no
            // previous cell, so it is destroyed and move mode is switched off.
            if (ObjectManager.m_MovingObject.m_OldCoord != Vector2Int.minValue)
            {
                TouchController.sInstance.ReturnOldPosithin(ObjectManager.m_MovingObject);
            }
            else
            {
                ObjectManager.m_MovingObject.Destroy();
                TouchController.sInstance.CloseObjectMoveAssist();
                TouchController.sInstance.SetMovingObject(null);
                TouchController.SetMovingModeFlag(false);
            }
        }
    }

    public static int GetDiamondSide(ItemList item)
    {
        var itemParam = sInstance.m_ItemList.Param;
        int itemId = (int)item;
        // An id outside Param yields 0, and GetSidesLength turns that into 1.
        if (itemId < 0 || itemParam.Length <= itemId)
        {
            return 0;
        }

        return itemParam[itemId].DiamondSide;
    }

    public static int GetSidesLength(ItemList item)
    {
        int diamondSide = GetDiamondSide(item);
        int sides = 1;

        // Finds the smallest side whose square reaches diamondSide, which is the ceiling of the
        // square root. For example, 9 gives 3, 10 gives 4, and 0 gives 1.
        for (; sides * sides < diamondSide; ++sides)
        {
        }

        return sides;
    }
}
