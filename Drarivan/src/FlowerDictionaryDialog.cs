/*
 * Shows the flower dictionary dialog. StartOpen switches to the dictionary BGM, groups unlocked
 * flower params into four season maps ordered by number, and starts CreateDictionary.
 * CreateDictionary lays out a season badge and a five-column photo grid per season, then fills the
 * collected and achievement counters. Photo objects are cached by item name and repositioned on
 * each open rather than recreated. StartClose restores the main BGM and refreshes the book icon,
 * and FinishClose drops the season maps, so the maps exist only between StartOpen and FinishClose.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class FlowerDictionaryDialog : DialogBase
{
    public GameObject m_PhotoObject;
    [SerializeField]
    private FlowerParam m_FlowerParams;

    /// <summary>
    /// Photos survive across opens and are named after their item so CreateDictionary can find them
    /// again. The list being empty is also what decides that guide lines still need building, which
    /// happens on the first open.
    /// </summary>
    private List<GameObject> m_CachedPhotoList = new List<GameObject>();

    private Color PHOTO_BG_NORMAL = Color.white;
    private Color PHOTO_BG_COMPLEATE = new Color(1f, 0.9140625f, 0.265625f);

    /// <summary>
    /// Season maps are keyed by flower number, so each season's photos are laid out in ascending
    /// number order; they are rebuilt in StartOpen and set to null in FinishClose.
    /// </summary>
    private SortedDictionary<int, FlowerDictionaryObject.Data> m_SpringFlowerParams;
    private SortedDictionary<int, FlowerDictionaryObject.Data> m_SummerFlowerParams;
    private SortedDictionary<int, FlowerDictionaryObject.Data> m_AutumnFlowerParams;
    private SortedDictionary<int, FlowerDictionaryObject.Data> m_WinterFlowerParams;

    /// <summary>
    /// Season header badges; each is shown only when its season has at least one unlocked flower.
    /// </summary>
    [SerializeField]
    private GameObject m_SpringBadge;
    [SerializeField]
    private GameObject m_SummerBadge;
    [SerializeField]
    private GameObject m_AutumnBadge;
    [SerializeField]
    private GameObject m_WinterBadge;

    public override void ButtonReleased(ButtonManager iButton)
    {
        String name = iButton.name;
        // Only the close button is handled: it closes this dialog by its own object name without
        // animation, and every other button is ignored.
        switch (name)
        {
            case "CloseButton":
                UIController.CloseDialogNonAnimation(base.name, null);
                break;
            default:
                break;
        }
    }

    public void BeforeAction()
    {
    }

    /// <summary>
    /// 開くアニメーション中
    /// </summary>
    protected override void StartOpen()
    {
        SoundManager sm = EL_Singleton<SoundManager>.GetInstance();
		// The dictionary BGM starts only after the current BGM has faded out over one second, with
		// all sound effects stopped in between.
		sm.FadeoutBGM(1.0f, () => {
			EL_Singleton<SoundManager>.GetInstance().StopAllSE();
			EL_Singleton<SoundManager>.GetInstance().FadeinBGM(1.0F, BGMClips.BGM_FlowerDictionary_DL, null);
		});
        // The season maps must exist before the coroutine starts, since CreateDictionary reads
        // their counts on its first step.
        CreateFlowerParamsBySeason();
        StartCoroutine(CreateDictionary());
    }
    /// <summary>
    /// 開くアニメーション開始時
    /// </summary>
    protected override void Open()
    {
    }
    /// <summary>
    /// 開くアニメーションが終わった時
    /// </summary>
    protected override void FinishOpen()
    {
        // Paired with CameraFarOn in StartClose.
        GameController.CameraFarOff();
    }
    /// <summary>
    /// 開いている
    /// </summary>
    protected override void Opened()
    {
        CheckTouch();
        UpdateReverb();
        OverLimitCheck();
    }
    /// <summary>
    /// 閉じるアニメーション開始時
    /// </summary>
    protected override void StartClose()
    {
        // The book icon is refreshed on close so its pop state reflects flowers still new after
        // browsing; the null check covers scenes without the icon.
        if (FlowerDictionary.sInstance != null)
        {
            FlowerDictionary.sInstance.Check();
        }
        GameController.CameraFarOn();

        // Mirrors StartOpen: fade out, stop sound effects, then fade the main BGM back in.
        EL_Singleton<SoundManager>.GetInstance().FadeoutBGM(1.0f, () => {
            EL_Singleton<SoundManager>.GetInstance().StopAllSE();
            EL_Singleton<SoundManager>.GetInstance().FadeinBGM(1.0F, SoundManager.GetMainBGM(), null);
        });
    }
    /// <summary>
    /// 閉じるアニメーション開始
    /// </summary>
    protected override void Close()
    {
    }
    /// <summary>
    /// 閉じるアニメーションが終わった時
    /// </summary>
    protected override void FinishClose()
    {
        // Clearing the maps means the next open always regroups from the current unlock and
        // collection state.
        ResetFlowerParamsBySeason();
        gameObject.SetActive(false);
    }

    public override bool IsMoneyEnable()
    {
        return false;
    }

    IEnumerator CreateDictionary()
    {
        // Five column x positions 230 units apart; each grid row is 320 units lower than the one
        // before.
        float[] xList = { -420, -190, 40, 270, 500 };
        // count totals each season's rows (flowers / 5 rounded up) plus 3. For example, spring 5,
        // summer 3, autumn 0 and winter 7 give 1 + 1 + 0 + 2 + 3 = 7.
        float yInterval = -320;
        //フラグ数をカウント
        int count = Mathf.CeilToInt(m_SpringFlowerParams.Count/5f) + Mathf.CeilToInt(m_SummerFlowerParams.Count/5f) +
            Mathf.CeilToInt(m_AutumnFlowerParams.Count / 5f) + Mathf.CeilToInt(m_WinterFlowerParams.Count / 5f) + 3;
        int seq = 0;
        Vector3 baseLine = new Vector3(0, -30, 0);
        int all = m_FlowerParams.Params.Length;
        int allCount = 0;
        int badgeCount = 0;
        int allAchieveCount = 0;
        int badgeAchieveCount = 0;
        Transform lines = transform.FindChild("BgBase/Scroller/Lines");
        GameObject line = lines.FindChild("Line").gameObject;
        Vector3 baseLinePos = line.transform.localPosition;

        // Runs only while no photo is cached, which is the first open; each counted row gets 6
        // copies of Line, each copy 80 units below the previous one.
        if (m_CachedPhotoList.Count == 0)
        {
            for (int row = 0; row < count; row++)
            {
                for (int i = 1; i <= 6; i++)
                {
                    GameObject guideLine = GameObject.Instantiate(line);
                    guideLine.SetParent(lines);
                    guideLine.SetlocalPosition(baseLinePos + new Vector3(0, (-80 * (row * 6 + i)), 0));
                    guideLine.SetlocalOneScale();
                }
            }
        }

        // The value passed to SetLimit grows with the row count: 7 rows give 7 × 320 − 30 = 2210.
        SetLimit(-(count * yInterval) + baseLine.y);
        // Yields once, so photos and counters are placed on the following frame.
        yield return null;

        seq = 0;
        //春
        count = 0;
        // seq is 0 here, so the badge sits at y = 100 + count × -320 − 30; for spring, where count
        // is 0, that is (-590, 70, -1).
        m_SpringBadge.transform.localPosition = new Vector3(-590, 100, -1) + new Vector3(0, (count + Mathf.CeilToInt(seq/5)) * yInterval, 0) + baseLine;
        m_SpringBadge.SetActive(m_SpringFlowerParams.Count > 0);
        foreach (KeyValuePair<int, FlowerDictionaryObject.Data> list in m_SpringFlowerParams)
        {
            // Photos are reused by item name across opens. The position is set on every open,
            // so existing photos follow the current row layout.
            GameObject photoObj = m_CachedPhotoList.FirstOrDefault(c => c.name == list.Value.item.ToString());
            // A photo not yet cached is created once from m_PhotoObject under m_ScrollObj with
            // unit scale and added to the cache.
            if (photoObj == null)
            {
                photoObj = GameObject.Instantiate(m_PhotoObject);
                photoObj.name = list.Value.item.ToString();
				photoObj.transform.parent = m_ScrollObj.transform;
                photoObj.transform.localScale = Vector3.one;
                m_CachedPhotoList.Add(photoObj);
            }
            photoObj.transform.localPosition = new Vector3(xList[count + (seq % 5)], (count + Mathf.CeilToInt(seq / 5)) * yInterval, -1) + baseLine;
            var flowerDictionaryObject = photoObj.GetComponent<FlowerDictionaryObject>();
            // Each photo receives its data and OnTappedFlowerButton as its tap callback.
            flowerDictionaryObject.SetPhoto(list.Value, OnTappedFlowerButton);
            seq++;
            // badgeCount counts collected flowers. Every achievement state adds to the achievement
            // total, and states above 0 add to the achieved count, so states {0, 2, 1} give 2 of
            // 3.
            if (list.Value.hasGet)
            {
                badgeCount++;
            }
            foreach(var achieve in list.Value.achieveStateList)
            {
                if (achieve > 0) badgeAchieveCount++;
                allAchieveCount++;
            }
        }
        seq = 0;
        // Moves past this season's rows plus one row for the next season's header. For
        // example, 5 flowers reserve 2 rows.
        count += Mathf.CeilToInt(m_SpringFlowerParams.Count / 5f) + 1;

        //夏
        m_SummerBadge.transform.localPosition = new Vector3(-590, 100, -1) + new Vector3(0, (count + Mathf.CeilToInt(seq / 5)) * yInterval, 0) + baseLine;
        m_SummerBadge.SetActive(m_SummerFlowerParams.Count > 0);
        foreach (KeyValuePair<int, FlowerDictionaryObject.Data> list in m_SummerFlowerParams)
        {
            GameObject photoObj = m_CachedPhotoList.FirstOrDefault(c => c.name == list.Value.item.ToString());
            if (photoObj == null)
            {
                photoObj = GameObject.Instantiate(m_PhotoObject);
                photoObj.name = list.Value.item.ToString();
				photoObj.transform.parent = m_ScrollObj.transform;
                photoObj.transform.localScale = Vector3.one;
                m_CachedPhotoList.Add(photoObj);
            }
            // seq / 5 is integer division, so seq 7 lands in column 7 % 5 = 2 (x = 40) on row
            // count + 1.
            photoObj.transform.localPosition = new Vector3(xList[seq % 5], (count + Mathf.CeilToInt(seq / 5)) * yInterval, -1) + baseLine;
            var flowerDictionaryObject = photoObj.GetComponent<FlowerDictionaryObject>();
            flowerDictionaryObject.SetPhoto(list.Value, OnTappedFlowerButton);
            seq++;
            if (list.Value.hasGet)
            {
                badgeCount++;
            }
            foreach (var achieve in list.Value.achieveStateList)
            {
                if (achieve > 0) badgeAchieveCount++;
                allAchieveCount++;
            }
        }
        seq = 0;
        count += Mathf.CeilToInt(m_SummerFlowerParams.Count / 5f) + 1;

        //秋
        m_AutumnBadge.transform.localPosition = new Vector3(-590, 100, -1) + new Vector3(0, (count + Mathf.CeilToInt(seq / 5)) * yInterval, 0) + baseLine;
        m_AutumnBadge.SetActive(m_AutumnFlowerParams.Count > 0);
        foreach (KeyValuePair<int, FlowerDictionaryObject.Data> list in m_AutumnFlowerParams)
        {
            GameObject photoObj = m_CachedPhotoList.FirstOrDefault(c => c.name == list.Value.item.ToString());
            if (photoObj == null)
            {
                photoObj = GameObject.Instantiate(m_PhotoObject);
                photoObj.name = list.Value.item.ToString();
				photoObj.transform.parent = m_ScrollObj.transform;
                photoObj.transform.localScale = Vector3.one;
                m_CachedPhotoList.Add(photoObj);
            }
            photoObj.transform.localPosition = new Vector3(xList[seq % 5], (count + Mathf.CeilToInt(seq / 5)) * yInterval, -1) + baseLine;
            var flowerDictionaryObject = photoObj.GetComponent<FlowerDictionaryObject>();
            flowerDictionaryObject.SetPhoto(list.Value, OnTappedFlowerButton);
            seq++;
            if (list.Value.hasGet)
            {
                badgeCount++;
            }
            foreach (var achieve in list.Value.achieveStateList)
            {
                if (achieve > 0) badgeAchieveCount++;
                allAchieveCount++;
            }
        }
        seq = 0;
        count += Mathf.CeilToInt(m_AutumnFlowerParams.Count / 5f) + 1;

        //冬
        m_WinterBadge.transform.localPosition = new Vector3(-590, 100, -1) + new Vector3(0, (count + Mathf.CeilToInt(seq / 5)) * yInterval, 0) + baseLine;
        m_WinterBadge.SetActive(m_WinterFlowerParams.Count > 0);
        foreach (KeyValuePair<int, FlowerDictionaryObject.Data> list in m_WinterFlowerParams)
        {
            GameObject photoObj = m_CachedPhotoList.FirstOrDefault(c => c.name == list.Value.item.ToString());
            if (photoObj == null)
            {
                photoObj = GameObject.Instantiate(m_PhotoObject);
                photoObj.name = list.Value.item.ToString();
				photoObj.transform.parent = m_ScrollObj.transform;
                photoObj.transform.localScale = Vector3.one;
                m_CachedPhotoList.Add(photoObj);
            }
            photoObj.transform.localPosition = new Vector3(xList[seq % 5], (count + Mathf.CeilToInt(seq / 5)) * yInterval, -1) + baseLine;
            var flowerDictionaryObject = photoObj.GetComponent<FlowerDictionaryObject>();
            flowerDictionaryObject.SetPhoto(list.Value, OnTappedFlowerButton);
            seq++;
            if (list.Value.hasGet)
            {
                badgeCount++;
            }
            foreach (var achieve in list.Value.achieveStateList)
            {
                if (achieve > 0) badgeAchieveCount++;
                allAchieveCount++;
            }
        }

        // The collected total is shown over every entry in m_FlowerParams, including flowers
        // skipped in CreateFlowerParamsBySeason because their function is locked.
        transform.FindChild("AllCount/Flower/CountText").GetComponent<TextMeshHelper>().SetText("<color='#ff53f4'>" + badgeCount + "</color>/" + all);
        // Achievements show achieved states over all states counted across the four seasons.
        transform.FindChild("AllCount/Achieve/CountText").GetComponent<TextMeshHelper>().SetText("<color='#feff8e'>" + badgeAchieveCount + "</color>/" + allAchieveCount);
        yield return null;
    }

    void CreateFlowerParamsBySeason()
    {
        m_SpringFlowerParams = new SortedDictionary<int, FlowerDictionaryObject.Data>();
        m_SummerFlowerParams = new SortedDictionary<int, FlowerDictionaryObject.Data>();
        m_AutumnFlowerParams = new SortedDictionary<int, FlowerDictionaryObject.Data>();
        m_WinterFlowerParams = new SortedDictionary<int, FlowerDictionaryObject.Data>();
        foreach (FlowerParam.Param param in m_FlowerParams.Params)
        {
            //機能が解禁されていなかったらスキップ
            ItemListParam.InnerClass itemParam = GameController.GetItemParam(param.Name);
            // A flower whose item function is still locked gets no entry, so it has no photo and
            // adds nothing to the counts.
            if (!FunctionController.I.IsFunctionUnlocked(itemParam.FunctionType))
            {
                continue;
            }
            FlowerDictionaryObject.Data data = new FlowerDictionaryObject.Data(
                FlowerBedController.I.HasGettedFlowerOnDictionary(param.Name),
                param.Number, param.Name, param.Season,
                FlowerBedController.I.GetFlowerAchieveStateList(param.Name), FlowerBedController.I.IsNewFlowerOnDictionary(param.Name));

            // Add throws ArgumentException if two flowers of one season share a number; a season
            // outside these four cases is not added to any map.
            switch (param.Season)
            {
                case FlowerParam.Season.SPRING:
                    m_SpringFlowerParams.Add(data.number, data);
                    break;
                case FlowerParam.Season.SUMMER:
                    m_SummerFlowerParams.Add(data.number, data);
                    break;
                case FlowerParam.Season.AUTUMN:
                    m_AutumnFlowerParams.Add(data.number, data);
                    break;
                case FlowerParam.Season.WINTER:
                    m_WinterFlowerParams.Add(data.number, data);
                    break;
            }
        }
    }

    void ResetFlowerParamsBySeason()
    {
        m_SpringFlowerParams = null;
        m_SummerFlowerParams = null;
        m_AutumnFlowerParams = null;
        m_WinterFlowerParams = null;
    }

    public void OnTappedFlowerButton(ItemList item)
    {
        // Called when a photo is tapped; opens the detail view with the tapped item and its param
        // looked up by name.
        FlowerBedController.I.OpenDictionaryDetail(item, m_FlowerParams.GetParamByName(item));
    }
}
