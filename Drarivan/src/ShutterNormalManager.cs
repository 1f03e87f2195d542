/*
 * Shows the player's silo and barn items on a scrolling set of shelves, three items per shelf.
 * Start builds one shared ItemInfo per eligible item with its current count. SetInnerShutter sorts
 * the items, optionally into a required group, a secondary group, and the other held items, and
 * sets the scroll limit. UpdateShutterItem changes counts. On each Update while the shutter is on
 * screen, _SetShelfObject works out which shelves fall in view from the scroll offset. It reuses
 * shelf objects whose position and items match, parks the unused ones in a pool, and fills new
 * shelves from the pool or by cloning a template. Two dictionaries are swapped on each pass so
 * that no new one is allocated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ShutterNormalManager : MonoBehaviour {
    /// <summary>
    /// The vertical step between shelves: the shelf that starts at item index i*3 sits at local y =
    /// -i*145.
    /// </summary>
    private const int boxHeight = 145;
    private const int itemCountPerShelf = 3;

    public static ShutterNormalManager sInstance;
    // unity側で設定されているもの
    public Transform m_ItemListObject;

    public Transform m_ShutterTanaBg;

    public GameObject m_ShutterTanaHeader;

    // ステップソート用のフラグ・アイテムリスト
    bool m_isStepSort = false;
    /// <summary>
    /// While step sort is on, SetInnerShutter uses these stored dictionaries instead of its own
    /// arguments.
    /// </summary>
    Dictionary<ItemList, int> m_firstSortItems = null;
    Dictionary<ItemList, int> m_secondSortItems = null;

    // 保有アイテム
    ItemInfo[] m_Items;

    // 棚
    private Dictionary<ShelfInfo, ShutterShelf> m_shelfs = new Dictionary<ShelfInfo, ShutterShelf>(new ShelfInfoComparer());

    /// <summary>
    /// A scratch dictionary filled during a pass and then swapped with m_shelfs. Both dictionaries
    /// use ShelfInfoComparer, so keys match on position and item ids but not on counts.
    /// </summary>
    private Dictionary<ShelfInfo, ShutterShelf> m_nextShelfs = new Dictionary<ShelfInfo, ShutterShelf>(new ShelfInfoComparer());

    // 新しい棚
    private List<ShelfInfo> m_newShelf = new List<ShelfInfo>();

    // 再利用可能な棚
    private List<ShutterShelf> m_shelfPool = new List<ShutterShelf>();

    /// <summary>
    /// Holds one entry per silo or barn item. ItemInfo is a class, so m_Items holds the same
    /// objects, and count changes made through this table show up in m_Items too.
    /// </summary>
    private Dictionary<ItemList, ItemInfo> m_ItemInfoTable = new Dictionary<ItemList, ItemInfo>();

    // 空の商品情報
    private static ShelfItem emptyItem = new ShelfItem
    {
        item = ItemList.NONE,
        count = 0,
        needCount = 0
    };


    /// <summary>
    /// Forces the shelves to be rebuilt on the next visible Update even if the scroll has not
    /// moved; it is set by sorting and by count changes.
    /// </summary>
    private bool m_ModifiedItems;

    /// <summary>
    /// The number of leading m_Items entries to show, set by the last sort. It stays 0 until
    /// SetInnerShutter has run.
    /// </summary>
    private int m_ShowItemCount;

    /// <summary>
    /// Replaced in Start by the y position of the "HeaderLine" child, which must exist, and used to
    /// shift the visible range.
    /// </summary>
    float m_viewUpper = 200;

    // 一つ前の上端位置
    float m_beforeUpperY = float.MinValue;

    void Awake() {
        sInstance = this;
    }

    void Start()
    {
        m_viewUpper = transform.Find("HeaderLine").localPosition.y;
        _InitializeItems();
    }

    /// <summary>
    /// Returns visible when the camera centre is less than (half the view width minus 70) to the
    /// right of the shutter. Only that side is checked, and with no UI camera it always counts as
    /// visible.
    /// </summary>
    bool _IsVisiable() {
        Camera camera = UICamera.Get();
        if(camera != null) {
            float x = camera.orthographicSize * camera.aspect;
            Vector3 cameraPos = camera.transform.position;
            return (cameraPos.x - this.transform.position.x + 70) < x;
        }
        return true;
    }

    void Update () {
        bool visiable = _IsVisiable();
        if (visiable == false) {
            return;
        }
        _SetShelfObject();

        // 現在表示中の棚の更新
        foreach (ShutterShelf shelf in m_shelfs.Values)
        {
            shelf.UpdateInternal();
        }
    }

    public void ButtonReleased(ButtonManager iButton) {

    }

    /// <summary>
    /// When enabled, later SetInnerShutter calls ignore their sort arguments until this is called
    /// again.
    /// </summary>
    public void SetStepSort(bool isEnable, Dictionary<ItemList, int> SortItems = null, Dictionary<ItemList, int> SecondSortItems = null)
    {
        m_isStepSort = isEnable;
        m_firstSortItems = SortItems;
        m_secondSortItems = SecondSortItems;
    }

    public void SetInnerShutter(Dictionary<ItemList, int> SortItems = null, Dictionary<ItemList, int> SecondSortItems = null, bool isFirstOnly = false)
    {
        if (m_isStepSort == true)
        {
            SortItems = m_firstSortItems;
            SecondSortItems = m_secondSortItems;
        }

        _SetShelfContent(SortItems, SecondSortItems, isFirstOnly);
    }

    /// <summary>
    /// Does nothing if no instance exists or the item is not in the table. The item order is not
    /// re-sorted here.
    /// </summary>
    public static void UpdateShutterItem(ItemList item, int count)
    {
        if (sInstance == null)
        {
            return;
        }

        sInstance._UpdateItemCount(item, count);
    }

    // 棚に物を詰める
    void _SetShelfObject() {

        if(m_Items == null) {
            return;
        }

        // スクロール量を変えないならスキップ
        float posY = - m_ItemListObject.localPosition.y;

        // 棚の一覧
        Dictionary<ShelfInfo, ShutterShelf> prevShelfs = m_shelfs;

        // Skips the rebuild when the scroll offset is unchanged and no item data has changed.
        if(m_beforeUpperY == posY && m_ModifiedItems == false) {
            return;
        }
        m_ModifiedItems = false;
        m_beforeUpperY = posY;

        // カメラの半分くらい
        float cameraOrthographicSize = UICamera.Get().orthographicSize;

        float heightMargin = 35;

        // 表示範囲の計算
        float minY = -cameraOrthographicSize + heightMargin - m_viewUpper;
        float maxY = posY + minY;

        ItemInfo[] items = m_Items;
        int itemCount = Mathf.Min(items.Length, m_ShowItemCount);
        // start is the first item of the shelf at the top of the view and end is the last item of
        // the bottom shelf, both clamped to the shown items. The loop then steps one shelf (three
        // items) at a time.
        int start = Mathf.Clamp(Mathf.FloorToInt(posY / -(float)boxHeight)*itemCountPerShelf, 0, itemCount-1);
        int end = Mathf.Clamp(Mathf.CeilToInt(maxY / -(float)boxHeight)*itemCountPerShelf-1, 0, itemCount-1);

        // 初期化
        var newShelfs = m_newShelf;
        newShelfs.Clear();

        var newShelfDic = m_nextShelfs;
        newShelfDic.Clear();

        for (int shelfIndex = start; shelfIndex >= 0 && shelfIndex <= end; shelfIndex+=itemCountPerShelf)
        {
            ShelfInfo info = new ShelfInfo();
            info.position = shelfIndex / itemCountPerShelf * -(float)boxHeight;
            // Slots past itemCount get emptyItem, so the last shelf can hold one or two items.
            info.item0 = (shelfIndex+0) >= itemCount ? emptyItem : items[shelfIndex + 0].ToShelfItem();
            info.item1 = (shelfIndex+1) >= itemCount ? emptyItem : items[shelfIndex + 1].ToShelfItem();
            info.item2 = (shelfIndex+2) >= itemCount ? emptyItem : items[shelfIndex + 2].ToShelfItem();

            ShutterShelf shutterShelf;
            // Because the comparer ignores counts, a shelf with the same items at the same
            // position is reused, and Set refreshes its counts.
            if (prevShelfs.TryGetValue(info, out shutterShelf))
            {
                shutterShelf.Set(info);
                newShelfDic.Add(info, shutterShelf);
            }
            else
            {
                newShelfs.Add(info);
            }
        }

        // プール先を参照
        var shelfPooll = m_shelfPool;

        // 無くなった棚をプールに格納する
        if (prevShelfs.Count != newShelfDic.Count)
        {
            foreach (var item in prevShelfs)
            {
                if (!newShelfDic.ContainsKey(item.Key))
                {
                    var shelf = item.Value;
                    shelfPooll.Add(shelf);
                    // Unused shelves are moved off screen to x = -1200 rather than deactivated.
                    shelf.transform.position = new Vector3(-1200, 0, 0);
                }
            }
        }

        // 新しい棚を配置
        if (newShelfs.Count > 0)
        {
            for (int i = 0, count = newShelfs.Count; i < count; i++)
            {
                ShelfInfo item = newShelfs[i];
                ShutterShelf shelf;
                int shelfCount = shelfPooll.Count;
                if (shelfCount > 0)
                {
                    // Takes shelves from the end of the pool so that removing them shifts no other
                    // elements.
                    shelf = shelfPooll[shelfCount - 1];
                    shelfPooll.RemoveAt(shelfCount - 1);

                    Transform shelfTransform = shelf.transform;
                    shelfTransform.localPosition = new Vector3(185f, item.position, 6f);
                }
                else
                {
                    // shelf生成
                    GameObject shelfObj = Instantiate(m_ShutterTanaBg.gameObject);
                    shelf = shelfObj.GetComponent<ShutterShelf>();
                    shelf.parent = this;

                    shelfObj.SetActive(true);
                    Transform shelfTransform = shelfObj.transform;
                    shelfTransform.SetParent(this.m_ShutterTanaBg.transform.parent);
                    shelfTransform.localPosition = new Vector3(185f, item.position, 6f);
                }

                shelf.Set(item);
                newShelfDic.Add(item, shelf);
            }
        }

        // After the swap, m_shelfs holds this pass's shelves, and the old dictionary is cleared
        // for reuse on the next pass.
        Util.Swap(ref m_nextShelfs, ref m_shelfs);

        m_nextShelfs.Clear();
        newShelfs.Clear();
    }

    /// <summary>
    /// Sets the scroll limit from the item count: up to 9 items gives 0 and 10 to 12 gives 60.
    /// Otherwise it uses 146*(rows-4)+40, so 13 items give 5 rows and a limit of 186. With no items
    /// the header is hidden.
    /// </summary>
    void _SetLimit(int itemCount)
    {        
        ShutterParentManager shutterParent = ShutterParentManager.sInstance;

        if (shutterParent == null)
        {
            return;
        }

        if (itemCount > 0)
        {
            float limit = 0;
            if (itemCount <= 9)
            {
                limit = 0.0f;
            }
            else if (itemCount <= 12)
            {
                limit = 60.0f;
            }
            else
            {
                var count = (itemCount + itemCountPerShelf - 1) / itemCountPerShelf;
                limit = 146 * (count - 4) + 40;
            }
            shutterParent.SetLimit(limit);
            m_ShutterTanaHeader.SetActive(true);
        }
        else
        {
            shutterParent.SetLimit(0.0f);
            m_ShutterTanaHeader.SetActive(false);
        }
    }

    void _SetShelfContent(Dictionary<ItemList, int> firstSortItems, Dictionary<ItemList, int> secondSortItems, bool isFirstOnly)
    {
        int itemCount = _SortItems(firstSortItems, secondSortItems, isFirstOnly);
        m_ShowItemCount = itemCount;

        _SetLimit(itemCount);

        // Passes the size of the required group, or 0 when there is no required group.
        ShutterParentManager.SetSortFrame(firstSortItems != null ? firstSortItems.Count : 0);
    }

    // アイテム情報を整列する
    int _SortItems(Dictionary<ItemList, int> firstSortItems, Dictionary<ItemList, int> secondSortItems, bool isFirstOnly)
    {
        Dictionary<ItemList, ItemInfo> infoTable = m_ItemInfoTable;
        ItemInfo[] items = m_Items;

        int itemCount = 0;

        if (firstSortItems != null)
        {
            int first = 0;
            int second = firstSortItems.Count;
            // secondSortItems is read whenever firstSortItems is non-null, so the two must be
            // passed together.
            int count = second + secondSortItems.Count;

            if (isFirstOnly)
            {
                foreach (var item in firstSortItems)
                {
                    // The indexer needs every required key to be in the table of silo and barn
                    // items.
                    ItemInfo info = infoTable[item.Key];
                    info.needCount = item.Value;
                    items[first++] = info;
                }

                // In first-only mode, only the required items are written and sorted. The returned
                // count still adds the secondary group's size and the other held items.
                foreach (var item in infoTable)
                {
                    if (item.Value.count > 0 && !firstSortItems.ContainsKey(item.Key) && !secondSortItems.ContainsKey(item.Key))
                    {
                        count++;
                    }
                }
            }
            else
            {
                foreach (KeyValuePair<ItemList, ItemInfo> item in infoTable)
                {
                    ItemList itemList = item.Key;
                    ItemInfo info = item.Value;
                    int needCount = 0;

                    if (firstSortItems.TryGetValue(itemList, out needCount) == true)
                    {
                        info.needCount = needCount;
                        items[first++] = info;
                    }
                    else if (secondSortItems.ContainsKey(itemList) == true)
                    {
                        info.needCount = 0;
                        items[second++] = info;
                    }
                    else
                    {
                        info.needCount = 0;
                        // Other items with a zero count are left out.
                        if (info.count > 0)
                        {
                            items[count++] = info;
                        }
                    }
                }
            }

            ItemInfoComperer comperer = ItemInfoComperer.Default;
            System.Array.Sort(items, 0, first, comperer);
            if (!isFirstOnly)
            {
                System.Array.Sort(items, first, second - first, comperer);
                int thirdCount = count - second;
                System.Array.Sort(items, second, thirdCount, comperer);
            }

            itemCount = count;
        }
        else
        {
            itemCount = 0;
            // With no sort groups, only items with a positive count are packed to the front and
            // then sorted.
            foreach (ItemInfo info in infoTable.Values)
            {
                if (info.count > 0)
                {
                    info.needCount = 0;
                    items[itemCount++] = info;
                }
            }

            System.Array.Sort(items, 0, itemCount, ItemInfoComperer.Default);

        }

        m_ModifiedItems = true;

        return itemCount;
    }

    private void _UpdateItemCount(ItemList item, int count)
    {
        ItemInfo itemCount;
        if (m_ItemInfoTable.TryGetValue(item, out itemCount) && itemCount.count != count)
        {
            itemCount.count = count;
            m_ModifiedItems = true;
        }
    }

    /// <summary>
    /// Skips NONE and keeps only silo or barn items. A repeated item key in the item list would
    /// make Add throw. m_Items starts in the table's order, unsorted.
    /// </summary>
    private void _InitializeItems()
    {
        Dictionary<ItemList, ItemInfo> infoTable = m_ItemInfoTable;
        ItemListParam.InnerClass[] itemList = GameController.sInstance.m_ItemList.Param;

        for (int i = 0, count = itemList.Length; i < count; i++)
        {
            ItemListParam.InnerClass item = itemList[i];
            ItemList itemKey = item.ItemList;
            if (itemKey == ItemList.NONE)
            {
                continue;
            }

            if (item.IsSiloItem || item.IsBarnItem)
            {
                infoTable.Add(itemKey, new ItemInfo {
                    item = itemKey,
                    count = PlayerController.GetItemCount(itemKey),
                });
            }
        }

        m_Items = infoTable.Values.ToArray();
    }

    /// <summary>
    /// A reference type: writes to count and needCount are seen through both m_ItemInfoTable and
    /// m_Items.
    /// </summary>
    public class ItemInfo
    {
        public ItemList item;
        public int count;
        public int needCount;

        public ShelfItem ToShelfItem()
        {
            return new ShelfItem
            {
                item = item,
                count = count,
                needCount = needCount
            };
        }
    }

    public struct ShelfInfo
    {
        public float position;
        public ShelfItem item0;
        public ShelfItem item1;
        public ShelfItem item2;
    }

    public struct ShelfItem
    {
        public ItemList item;
        public int count;
        public int needCount;
    }

    private class ItemInfoComperer : Comparer<ItemInfo>
    {
        public static ItemInfoComperer Default = new ItemInfoComperer();

        /// <summary>
        /// Orders by count, highest first, then by ascending enum value. For counts 5 and 3, the
        /// result is 3 - 5 = -2, so the item with count 5 comes first.
        /// </summary>
        public override int Compare(ItemInfo x, ItemInfo y)
        {
            if (x.count != y.count)
            {
                return y.count - x.count;
            }
            return x.item - y.item;
        }
    }

    public class ShelfInfoComparer : IEqualityComparer<ShelfInfo>
    {
        public bool Equals(ShelfInfo x, ShelfInfo y)
        {
            // Counts and needCount are not compared, so a shelf whose counts changed still matches
            // its old key, and position is compared exactly.
            return x.item0.item == y.item0.item && x.item1.item == y.item1.item && x.item2.item == y.item2.item && x.position == y.position;
        }

        public int GetHashCode(ShelfInfo obj)
        {
            // Hashes the same fields that Equals compares, so keys that are equal always get the
            // same hash.
            return obj.position.GetHashCode() ^ (int)obj.item0.item * 123 ^ (int)obj.item1.item * 123456 ^ (int)obj.item2.item * 123456789;
        }
    }
}
