/*
 * Draws a debug overlay with Unity's immediate-mode GUI. A corner button opens a scrolled panel
 * whose sections run game lotteries many times and count the results per item: presents for two
 * islands, hide-and-seek seeks and fishing. Another section prints custom deco save data. OnGUI
 * runs every frame, scales the GUI to the screen height, then calls each section in a fixed order.
 * Each section keeps its own show flag and its own result holder, and its Reset button replaces
 * that holder with a new one. Hide-and-seek counts come back in API callbacks, so they can grow in
 * frames after the button press.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using Drarivan.Models;
using Drarivan.Models.Apis;
using Drarivan.Models.Apis.Responses;

/// <summary>
/// Its state lives only in fields, so the result counts last while this component exists. Only a
/// Reset button clears a section's counts.
/// </summary>
public class DebugInfo : MonoBehaviour
{

    /// <summary>
    /// メニュー表示切り替え
    /// </summary>
    private bool m_IsOpeningDebugInfo = false;

    /// <summary>
    /// メニュー表示ボタンのレクト
    /// </summary>
    [SerializeField]
    private Rect menuButtonRect = new Rect(365.0f, 0, 50.0f, 20.0f);

    /// <summary>
    /// メニュー表示スクロールデータ
    /// </summary>
    private Vector2 m_DebugMenuScroll;

    /// <summary>
    /// タイトル用ラベルサイズ
    /// </summary>
    private float m_TitleLabelSize = 100.0f;

    /// <summary>
    /// メッセージ用ラベルサイズ
    /// </summary>
    private float m_MessageLabelSize = 200.0f;

    /// <summary>
    /// メモリ用ラベルサイズ
    /// </summary>
    private float m_MemoryLabelSize = 100.0f;

    /// <summary>
    /// SpecialPresent用ラベル横幅
    /// </summary>
    private float m_SpecialPresentLabelWidth = 150.0f;

    /// <summary>
    /// SpecialPresent用名前横幅
    /// </summary>
    private float m_SpecialPresentNameWidth = 250.0f;

    /// <summary>
    /// SpecialPresent(1st)表示切り替え
    /// </summary>
    private bool m_IsOrderSpecialPresentLot1stShow = false;

    /// <summary>
    /// SpecialPresent(2nd)表示切り替え
    /// </summary>
    private bool m_IsOrderSpecialPresentLot2ndShow = false;

    /// <summary>
    /// OrderSpecialPresentLot
    /// </summary>
    private OrderSpecialPresentLot m_OrderSpecialPresentLot1stParams = new OrderSpecialPresentLot();

    /// <summary>
    /// OrderSpecialPresentLot
    /// </summary>
    private OrderSpecialPresentLot m_OrderSpecialPresentLot2ndParams = new OrderSpecialPresentLot();

    /// <summary>
    /// OrderSpecialPresentLotのパラメータ
    /// </summary>
    private class OrderSpecialPresentLot
    {
        /// <summary>
        /// 抽選回数
        /// </summary>
        public int LOT_COUNT = 1000;

        /// <summary>
        /// 抽選結果回数
        /// </summary>
        public int m_TotalCount;

        /// <summary>
        /// 抽選結果
        /// </summary>
        public SortedDictionary<ItemList, int> m_Result;

        /// <summary>
        /// Constructor
        /// </summary>
        public OrderSpecialPresentLot()
        {
            // A new holder starts at zero draws. Because the percentage rows divide by this total,
            // they only appear after a Lot press has added draws.
            m_TotalCount = 0;
            // The default comparer orders keys by the numeric value of the ItemList members, so
            // rows are listed in that order.
            m_Result = new SortedDictionary<ItemList, int>();
        }
    }

    /// <summary>
    /// かくれんぼ表示切り替え
    /// </summary>
    private bool m_IsHideSeekLotShow = false;

    /// <summary>
    /// かくれんぼ抽選用
    /// </summary>
    private HideSeekLotParams m_HideSeekLotParams = new HideSeekLotParams();

    /// <summary>
    /// キャットカスタマイズ表示切り替え
    /// </summary>
    private bool m_IsCustomDecoShow = false;

    /// <summary>
    /// つり抽選表示切り替え
    /// </summary>
    private bool m_IsGoldFishLotShow = false;

    /// <summary>
    /// つり抽選用
    /// </summary>
    private GoldFishLotParam m_GoldFishLotParams = new GoldFishLotParam();


    /// <summary>
    ///  HideSeekLotのパラメータ
    /// </summary>
    private class HideSeekLotParams
    {
        /// <summary>
        /// 抽選結果回数
        /// </summary>
        public int m_TotalCount;

        /// <summary>
        /// 抽選結果
        /// </summary>
        public SortedDictionary<ItemRewardModel, int> m_Result;

        /// <summary>
        /// Constructor
        /// </summary>
        public HideSeekLotParams()
        {
            // Reset depends on a new instance to clear the counts, because callbacks write into
            // whatever holder the field refers to when they run.
            m_TotalCount = 0;
            // The custom comparer makes two reward objects with the same item and itemCount one
            // key, so equal rewards share a single count. A SortedDictionary also needs a comparer
            // or comparable keys to sort them.
            m_Result = new SortedDictionary<ItemRewardModel, int>(ItemRewardModelComparer.instance);
        }
    }

    /// <summary>
    /// ksort用の比較可能なオブジェクト
    /// </summary>
    private class ItemRewardModelComparer : IComparer<ItemRewardModel>
    {
        /// <summary>
        /// constructor
        /// </summary>
        public ItemRewardModelComparer()
        {

        }


        /// <summary> ksort用スタティックなゲットオブジェクト </summary>
        public static ItemRewardModelComparer instance = new ItemRewardModelComparer();

        /// <summary>
        /// 比較用メソッド
        /// </summary>
        /// <param name="a">比較する値</param>
        /// <param name="b">比較する値</param>
        /// <returns>比較対象等判定</returns>
        public int Compare(ItemRewardModel a, ItemRewardModel b)
        {
            // Two nulls compare as equal. A single null sorts before any non-null reward.
            if (a == null && b == null)
            {
                return 0;
            }

            if (a == null)
            {
                return -1;
            }

            if (b == null)
            {
                return 1;
            }

            // Rewards are ordered by the item's integer value, then by count. For example, item 3
            // against item 5 returns -1, and item 3 with count 10 against item 3 with count 2
            // returns 1.
            if (a.item != b.item)
            {
                // This branch is only reached when the values differ, so ">=" acts as ">" here.
                // The method returns only -1, 0 or 1.
                return (int)a.item >= (int)b.item ? 1 : -1;
            }
            else if (a.itemCount != b.itemCount)
            {
                return a.itemCount >= b.itemCount ? 1 : -1;
            }

            // Equal item and equal count mean the same dictionary key.
            return 0;
        }
    }

    /// <summary>
    /// GoldFishLotParamのパラメータ
    /// </summary>
    private class GoldFishLotParam
    {
        /// <summary>
        /// 抽選回数
        /// </summary>
        public int LOT_COUNT = 1000;

        /// <summary>
        /// 抽選結果回数
        /// </summary>
        public int m_TotalCount;

        /// <summary>
        /// 抽選結果
        /// </summary>
        public SortedDictionary<ItemList, int> m_Result;

        /// <summary>
        /// Constructor
        /// </summary>
        public GoldFishLotParam()
        {
            m_TotalCount = 0;
            m_Result = new SortedDictionary<ItemList, int>();
        }
    }

    /// <summary>
    /// GUI描画反映
    /// </summary>
    private void OnGUI()
    {
        // GUI units are scaled so the screen is 320 units tall. On a 960-pixel-high screen the
        // scale is 3, so the 50x20 menu button draws at 150x60 pixels.
        float _scale = Screen.height / 320.0f;
        // Setting GUI.matrix affects every GUI call after it in this frame, including the rects
        // worked out below.
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(_scale, _scale, 1.0f));
        //メニュー表示が開いているか否か
        if (m_IsOpeningDebugInfo)
        {
            //デバッグメニュー表示
            if (GUI.Button(menuButtonRect, "Close"))
            {
                m_IsOpeningDebugInfo = false;
            }

            //メニュー内スクロールエリア設定
            var _ratio = (float)Camera.main.pixelWidth / Camera.main.pixelHeight;
            // The panel width follows the camera's aspect ratio. At 16:9 the ratio is about 1.78,
            // so the width is about 420*1.78-20, which is roughly 726 units, and the height stays
            // 270.
            var _rectBack = new Rect(10, 30, 420 * _ratio - 10 - 10, 270);
            // The background box is 10 units larger on every side than the content area.
            var _rectScroll = new Rect(_rectBack.x - 10, _rectBack.y - 10, _rectBack.width + 20f, _rectBack.height + 20f);
            GUI.Box(_rectScroll, string.Empty);
            GUI.Box(_rectScroll, string.Empty);

            // BeginArea and BeginScrollView must each be closed by their matching End call in
            // reverse order. Otherwise the layout state is left open for later GUI calls.
            GUILayout.BeginArea(_rectBack);
            // The returned scroll offset is kept in a field so the scroll position survives into
            // the next frame.
            m_DebugMenuScroll = GUILayout.BeginScrollView(m_DebugMenuScroll, GUILayout.Width(_rectBack.width), GUILayout.Height(_rectBack.height));

            //デバッグ情報描画
            OnGUIInfos();

            // The section methods called above leave their horizontal groups balanced, so this
            // closes the scroll view opened above.
            GUILayout.EndScrollView();
            GUILayout.EndArea();
        }
        //オープンしていないときは表示のみ描画
        else
        {
            //デバッグ情報表示
            if (GUI.Button(menuButtonRect, "Info"))
            {
                // The panel opens from the next frame on.
                m_IsOpeningDebugInfo = true;
            }
        }
    }

    /// <summary>
    /// デバッグ情報描画反映
    /// </summary>
    private void OnGUIInfos()
    {
        //プレゼントデータ
        SpecialPresentLot1st();
        // Sections stack top to bottom in this call order, so moving a call moves that section in
        // the panel.
        SpecialPresentLot2nd();
        HideSeekLot();
        CustomDecoPartsSaveData();
        GoldFishLot();
    }


    /// <summary>
    /// Shows the first-island present lottery. The Lot button runs LOT_COUNT draws on the first
    /// visiting cat and counts each present it returns. One draw can return several presents, so
    /// the percentages can add up to more than 100.
    /// </summary>
    void SpecialPresentLot1st()
    {
        if (m_IsOrderSpecialPresentLot1stShow)
        {
            if (GUILayout.Button("Hide", GUILayout.Width(200), GUILayout.Height(30)))
            {
                m_IsOrderSpecialPresentLot1stShow = false;
            }

            GUILayout.BeginHorizontal();
            if (GUILayout.Button("Reset"))
            {
                // Replacing the holder clears the total and all counts at once.
                m_OrderSpecialPresentLot1stParams = new OrderSpecialPresentLot();
            }
            if (GUILayout.Button("Lot"))
            {
                // With no visiting cats, Lot does nothing and the total stays the same.
                if (0 < ShopLineManager.sInstance.m_VisitCats.Count)
                {
                    for (int i = 0; i < m_OrderSpecialPresentLot1stParams.LOT_COUNT; i++)
                    {
                        m_OrderSpecialPresentLot1stParams.m_TotalCount++;
                        // Only the first cat in the list is sampled.
                        foreach (var present in ShopLineManager.sInstance.m_VisitCats[0].Debug_LotOrderPresentItem())
                        {
                            // The item id is cast to ItemList, so counts are kept per enum value.
                            var item = (ItemList)present.ItemId;

                            // This adds the item with a count of 1 the first time, then increments
                            // it on later draws.
                            if (m_OrderSpecialPresentLot1stParams.m_Result.ContainsKey(item))
                            {
                                m_OrderSpecialPresentLot1stParams.m_Result[item]++;
                            }
                            else
                            {
                                m_OrderSpecialPresentLot1stParams.m_Result.Add(item, 1);
                            }
                        }
                    }
                }
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Total ", GUILayout.MaxWidth(m_SpecialPresentLabelWidth));
            GUILayout.Label(m_OrderSpecialPresentLot1stParams.m_TotalCount.ToString(), GUILayout.MaxWidth(m_SpecialPresentNameWidth));
            GUILayout.EndHorizontal();

            // The dictionary is only read during this loop. Adding to it here would make the
            // enumeration throw.
            foreach (var key in m_OrderSpecialPresentLot1stParams.m_Result.Keys)
            {
                GUILayout.BeginHorizontal();

                GUILayout.Label("Total ", GUILayout.MaxWidth(m_SpecialPresentLabelWidth));
                // The display text is looked up by the enum member's name.
                GUILayout.Label(GameString.GetString(key.ToString()), GUILayout.MaxWidth(m_SpecialPresentLabelWidth));

                // The cast to float keeps the division from being integer division. For 3 hits in
                // 1000 draws, integer division gives 0, while this gives 0.3.
                float _par = (float)m_OrderSpecialPresentLot1stParams.m_Result[key] / m_OrderSpecialPresentLot1stParams.m_TotalCount * 100.0f;
                GUILayout.Label(m_OrderSpecialPresentLot1stParams.m_Result[key] + " (" + _par + ")", GUILayout.MaxWidth(m_SpecialPresentNameWidth));

                GUILayout.EndHorizontal();
            }
        }
        else
        {
            if (GUILayout.Button("Present Lot(1st island)", GUILayout.Width(200), GUILayout.Height(30)))
            {
                m_IsOrderSpecialPresentLot1stShow = true;
            }
        }
    }

    /// <summary>
    /// Same layout as the first-island section. Here the draws come from CustomerManager for the
    /// first entry in its static customer data list.
    /// </summary>
    void SpecialPresentLot2nd()
    {
        if (m_IsOrderSpecialPresentLot2ndShow)
        {
            if (GUILayout.Button("Hide", GUILayout.Width(200), GUILayout.Height(30)))
            {
                m_IsOrderSpecialPresentLot2ndShow = false;
            }

            GUILayout.BeginHorizontal();
            if (GUILayout.Button("Reset"))
            {
                m_OrderSpecialPresentLot2ndParams = new OrderSpecialPresentLot();
            }
            if (GUILayout.Button("Lot"))
            {
                // The check reads the static list, but the draw goes through the singleton
                // instance.
                if (0 < CustomerManager.m_CustomerData.Count)
                {
                    for (int i = 0; i < m_OrderSpecialPresentLot2ndParams.LOT_COUNT; i++)
                    {
                        m_OrderSpecialPresentLot2ndParams.m_TotalCount++;
                        // Each draw may return several presents, and each one is counted against
                        // the single draw.
                        foreach (var present in CustomerManager.sInstance.Debug_LotSpecialItem(CustomerManager.m_CustomerData[0]))
                        {
                            var item = (ItemList)present.ItemId;

                            if (m_OrderSpecialPresentLot2ndParams.m_Result.ContainsKey(item))
                            {
                                m_OrderSpecialPresentLot2ndParams.m_Result[item]++;
                            }
                            else
                            {
                                m_OrderSpecialPresentLot2ndParams.m_Result.Add(item, 1);
                            }
                        }
                    }
                }
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Total ", GUILayout.MaxWidth(m_SpecialPresentLabelWidth));
            GUILayout.Label(m_OrderSpecialPresentLot2ndParams.m_TotalCount.ToString(), GUILayout.MaxWidth(m_SpecialPresentNameWidth));
            GUILayout.EndHorizontal();

            foreach (var key in m_OrderSpecialPresentLot2ndParams.m_Result.Keys)
            {
                GUILayout.BeginHorizontal();

                GUILayout.Label(GameString.GetString(key.ToString()), GUILayout.MaxWidth(m_SpecialPresentLabelWidth));

                // The percentage is of draws, not of presents. For example, 120 of 1000 draws
                // shows 12.
                float _par = (float)m_OrderSpecialPresentLot2ndParams.m_Result[key] / m_OrderSpecialPresentLot2ndParams.m_TotalCount * 100.0f;
                GUILayout.Label(m_OrderSpecialPresentLot2ndParams.m_Result[key] + " (" + _par + ")", GUILayout.MaxWidth(m_SpecialPresentNameWidth));

                GUILayout.EndHorizontal();
            }
        }
        else
        {
            if (GUILayout.Button("Present Lot(2nd island)", GUILayout.Width(200), GUILayout.Height(30)))
            {
                m_IsOrderSpecialPresentLot2ndShow = true;
            }
        }
    }

    /// <summary>
    /// Shows one button per hide-and-seek target from the current event models. Pressing one sends
    /// ten seek requests, and the counts shown below fill in as their replies arrive.
    /// </summary>
    void HideSeekLot()
    {
        if (m_IsHideSeekLotShow)
        {
            if (GUILayout.Button("Hide", GUILayout.Width(200), GUILayout.Height(30)))
            {
                m_IsHideSeekLotShow = false;
            }

            GUILayout.BeginHorizontal();
            if (GUILayout.Button("Reset"))
            {
                m_HideSeekLotParams = new HideSeekLotParams();
            }
            GUILayout.EndHorizontal();

            // The event model is fetched again every frame. A null list draws no target buttons.
            List<UserHideSeekEventModel> hideSeekEventModels = EL_Singleton<HideSeekEventController>.GetInstance().GetModel();
            if (hideSeekEventModels != null)
            {
                foreach (var hideSeekEventModel in hideSeekEventModels)
                {
                    foreach (var target in hideSeekEventModel.targets)
                    {
                        GUILayout.BeginHorizontal();
                        if (GUILayout.Button(target.name))
                        {
                            // Results are not in the counts during this frame. They come later in
                            // the API callbacks.
                            HideSeekObjectLot(target);
                        }
                        GUILayout.EndHorizontal();
                    }
                }
            }

            GUILayout.BeginHorizontal();
            GUILayout.Label("Total ", GUILayout.MaxWidth(100));
            GUILayout.Label(m_HideSeekLotParams.m_TotalCount.ToString(), GUILayout.MaxWidth(200));
            GUILayout.EndHorizontal();

            foreach (var key in m_HideSeekLotParams.m_Result.Keys)
            {
                GUILayout.BeginHorizontal();

                // Each row shows the item's display text and the reward count, then how many times
                // that reward was received.
                GUILayout.Label(GameString.GetString(key.item.ToString()) + ":" + key.itemCount.ToString(), GUILayout.MaxWidth(200));
                GUILayout.Label(m_HideSeekLotParams.m_Result[key].ToString(), GUILayout.MaxWidth(200));
                GUILayout.EndHorizontal();
            }
        }
        else
        {
            if (GUILayout.Button("HideSeek Lot", GUILayout.Width(200), GUILayout.Height(30)))
            {
                m_IsHideSeekLotShow = true;
            }
        }
    }

    /// <summary>
    /// Sends ten seek requests for the target without waiting for any of them. Each successful
    /// callback adds one to the total and counts the reward. Failed requests are logged and
    /// skipped, so one press can add fewer than ten to the total.
    /// </summary>
    void HideSeekObjectLot(UserHideSeekEventObjectModel model)
    {
        for (int _i = 0; _i < 10; _i++)
        {
            // The home id is the current map type's integer value plus one. For example, map value
            // 0 gives home id 1.
            int _homeId = (int)PlayerController.I.GetMapType() + 1;
            var _api = new HideSeekEventSeek(model, _homeId);

            _api.SetWaitSignal(false);
            _api.Request((error, seek) =>
            {
                if (error.hasError)
                {
                    Debug.LogError(error.message);
                    return;
                }

                // The callback reads m_HideSeekLotParams when it runs. A reply that arrives after
                // Reset is therefore counted in the new holder.
                m_HideSeekLotParams.m_TotalCount++;

                // Rewards that are equal by item and count fall into one key, because of the
                // comparer this dictionary was built with.
                ItemRewardModel _item = seek.reward;
                if (m_HideSeekLotParams.m_Result.ContainsKey(_item))
                {
                    m_HideSeekLotParams.m_Result[_item]++;
                }
                else
                {
                    m_HideSeekLotParams.m_Result.Add(_item, 1);
                }
            });

        }
    }


    /// <summary>
    /// Lists the cdp save entries for the current island, one per text line in the form "p :
    /// i1,i2,". Below that it repeats the hide-and-seek count rows.
    /// </summary>
    void CustomDecoPartsSaveData()
    {
        if (m_IsCustomDecoShow)
        {
            if (GUILayout.Button("Hide", GUILayout.Width(200), GUILayout.Height(30)))
            {
                m_IsCustomDecoShow = false;
            }

            GUILayout.BeginHorizontal();
            GUILayout.Label("Total ", GUILayout.MaxWidth(100));

            //セーブデータのリストを取得
            List<CDPModel> _list = null;
            // The first island's data is used when on the first map. Any other map reads the
            // second island's data.
            if (PlayerController.I.IsFirstMap())
            {
                _list = SaveDataManager.GetSaveData().m_firstIslandData.cdp;
            }
            else
            {
                _list = SaveDataManager.GetSaveData().m_secondIslandData.cdp;
            }

            //取得をリストにして貯蓄したのち取得リストを描画にて実装
            StringBuilder _sb = new StringBuilder();
            foreach (CDPModel _content in _list)
            {
                // For an entry with p 2 and i {5,7}, this builds "2 : 5,7," followed by a newline.
                _sb.Append(_content.p.ToString()).Append(" : ");
                foreach (int _int in _content.i)
                {
                    _sb.Append(_int.ToString()).Append(",");
                }
                _sb.Append("\n");
            }

            // All entries go into one label, so every line is capped at 200 units wide.
            GUILayout.Label(_sb.ToString(), GUILayout.MaxWidth(200));

            GUILayout.EndHorizontal();

            // These rows read the same holder as the HideSeekLot section, so both sections show
            // the same counts.
            foreach (var key in m_HideSeekLotParams.m_Result.Keys)
            {
                GUILayout.BeginHorizontal();

                GUILayout.Label(GameString.GetString(key.item.ToString()) + ":" + key.itemCount.ToString(), GUILayout.MaxWidth(200));
                GUILayout.Label(m_HideSeekLotParams.m_Result[key].ToString(), GUILayout.MaxWidth(200));
                GUILayout.EndHorizontal();
            }
        }
        else
        {
            if (GUILayout.Button("CustomDeco SaveData", GUILayout.Width(200), GUILayout.Height(30)))
            {
                m_IsCustomDecoShow = true;
            }
        }
    }

    /// <summary>
    /// Shows the fishing lottery. The Lot button samples the fishing point LOT_COUNT times and
    /// counts each fish by name. Unlike the present sections, no percentage is shown.
    /// </summary>
    void GoldFishLot()
    {
        if (m_IsGoldFishLotShow)
        {
            if (GUILayout.Button("Hide", GUILayout.Width(200), GUILayout.Height(30)))
            {
                m_IsGoldFishLotShow = false;
            }

            GUILayout.BeginHorizontal();
            if (GUILayout.Button("Reset"))
            {
                m_GoldFishLotParams = new GoldFishLotParam();
            }
            if (GUILayout.Button("Lot"))
            {
                // Lot only runs while at least one visiting cat exists, even though the draws come
                // from the fishing point.
                if (0 < ShopLineManager.sInstance.m_VisitCats.Count)
                {
                    for (int i = 0; i < m_GoldFishLotParams.LOT_COUNT; i++)
                    {
                        // The total goes up before the null check. With 1000 draws of which 50
                        // return null, the total shows 1000 while the rows add up to 950.
                        m_GoldFishLotParams.m_TotalCount++;

                        // A null result means no fish was drawn this time, and it is not counted
                        // under any key.
                        var fish = FishingController.sInstance.m_FishingPoint.Debug_LotFishListParam();
                        if (fish == null)
                        {
                            continue;
                        };

                        // fish.Name serves as the ItemList key, so rows sort by its enum value.
                        if (m_GoldFishLotParams.m_Result.ContainsKey(fish.Name))
                        {
                            m_GoldFishLotParams.m_Result[fish.Name]++;
                        }
                        else
                        {
                            m_GoldFishLotParams.m_Result.Add(fish.Name, 1);
                        }
                    }
                }
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Label("Total ", GUILayout.MaxWidth(100));
            GUILayout.Label(m_GoldFishLotParams.m_TotalCount.ToString(), GUILayout.MaxWidth(200));
            GUILayout.EndHorizontal();

            foreach (var key in m_GoldFishLotParams.m_Result.Keys)
            {
                GUILayout.BeginHorizontal();

                // The fish name is shown through the game's string lookup, using the enum member's
                // name as the key.
                GUILayout.Label(GameString.GetString(key.ToString()), GUILayout.MaxWidth(100));
                var value = m_GoldFishLotParams.m_Result[key];
                GUILayout.Label(value.ToString(), GUILayout.MaxWidth(200));
                GUILayout.EndHorizontal();
            }
        }
        else
        {
            if (GUILayout.Button("Fishing Lot", GUILayout.Width(200), GUILayout.Height(30)))
            {
                m_IsGoldFishLotShow = true;
            }
        }
    }
}
