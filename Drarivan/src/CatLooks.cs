/*
 * Builds and applies a cat's outfit: a body color, a flower tint and a list of part GameObject
 * names. One constructor takes these values directly. The other rolls them from the part children
 * under ShopLineManager's order character, picking a weighted random head, eye and mouth filtered
 * by sex type and then adding every special part. SetLooks then walks the children of a given
 * parent, shows those whose names are in the list, hides the rest and reports the shown parts in
 * activeOptions. Parts are matched by GameObject name alone.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// ネココーデ用クラス
/// </summary>
public class CatLooks
{
    // ボディカラー
    public Color m_Color = Color.white;

    // 猫のパーツリスト
    public List<string> m_OptionList;

    /// <summary>
    /// Head part taken when the order is a fish order. It is also never picked in the eye or mouth
    /// rolls.
    /// </summary>
    private readonly string FISH_ORDER_PART_NAME = "HACHIMAKI";
    /// <summary>
    /// Head part taken for Pikanyan orders and skipped in normal head rolls.
    /// </summary>
    private readonly string PIKA_ORDER_PART_NAME = "PIKA";

    /// <summary>
    /// Tints for the FLOWER_BASE part; one is picked for each rolled cat.
    /// </summary>
    Color[] m_FlowerColorList =
	{
	new Color(1f, 0.298f, 0.349f, 1f),
	new Color(0f, 0.611f, 1f, 1f),
	new Color(0.808f, 0.565f, 0.961f, 1f),
	new Color(1f, 0.537f, 0.745f, 1f),
	new Color(1f, 0.816f, 0.086f, 1f),
	new Color(1f, 0.184f, 0.078f, 1f)
	};

    /// <summary>
    /// Body colors for rolled cats, shared by the rolling constructor and GetRandomCatColor.
    /// </summary>
    static Color[] m_CatColorList =
    {
        new Color(1f, 0.91f, 0f, 1f),
        new Color(1f, 0.54f, 0.99f, 1f),
        new Color(0f, 0.78f, 1f, 1f),
        new Color(0.62f, 0.53f, 0.3f, 1f),
        new Color(0.9f, 0.82f, 0.24f, 1f),
        new Color(0.96f, 0.83f, 0.47f, 1f),
        new Color(1f, 0.51f, 0.73f, 1f),
        new Color(1f, 0.68f, 0.09f, 1f),
        new Color(0.84f, 1f, 0f, 1f),
        new Color(0.73f, 0.91f, 1f, 1f),
        new Color(0.69f, 0.63f, 0.95f, 1f),
        new Color(1f, 0.68f, 0.8f, 1f),
        new Color(0.95f, 1f, 0.09f, 1f),
        new Color(0.99f, 0.76f, 0.87f, 1f),
        new Color(0.71f, 0.93f, 1f, 1f),
        new Color(0.66f, 0.46f, 0.94f, 1f),
        new Color(1f, 0.92f, 0f, 1f)
    };

    private enum SEX
    {
        MALE = 1, FEMALE = 2
    }

    public static Color GetRandomCatColor()
    {
        return m_CatColorList[UnityEngine.Random.Range(0, m_CatColorList.Length - 1)];
    }

    public Color m_FlowerColor;

    /// <summary>
    /// 取置き -> 目 -> 花での型の作成用
    /// </summary>
    /// <param name="color"></param>
    /// <param name="optionList"></param>
    public CatLooks(Color color, List<string> optionList, Color flowerColor)
    {
        m_Color = color;
        m_OptionList = optionList;
        m_FlowerColor = flowerColor;
    }

    /// <summary>
    /// Reads the part templates from ShopLineManager.sInstance.GetOrderCharacterOption(), so that
    /// must already be set up when this constructor runs.
    /// </summary>
    public CatLooks(OrderIsland1CharaManager manager, bool isFishOrder, bool isPikanyan)
    {
        Transform options = ShopLineManager.sInstance.GetOrderCharacterOption();

        //ボディ
        int index = UnityEngine.Random.Range(0, m_CatColorList.Length - 1);
        m_Color = m_CatColorList[index];

        // 花パーツの色
        m_FlowerColor = m_FlowerColorList[UnityEngine.Random.Range(0, m_FlowerColorList.Length - 1)];

        m_OptionList = new List<string>();

        //リストに突っ込む
        List<CatOptionManager> CatOptionList = new List<CatOptionManager>();
        foreach (Transform child in options)
        {
            CatOptionManager comp = child.GetComponent<CatOptionManager>();
            if (comp != null)
            {
                CatOptionList.Add(comp);
            }
        }

        //性別を選択
        int SexType = UnityEngine.Random.Range(1, 3);
        if (isFishOrder)
        {
            SexType = 1;
        }

        if (isPikanyan)
        {
            SexType = 2;
        }

        //頭を決める
        float rnd = UnityEngine.Random.value;
        float rateBuffer = 0;
        foreach (var option in from i in CatOptionList where i.m_OptionType == CatOptionManager.PartType.HEAD select i)
        {
            rateBuffer += option.m_PartRate;
            // ピカニャンの帽子指定がある時
            if (isPikanyan)
            {
                if (option.name == PIKA_ORDER_PART_NAME)
                {
                    // Every child sharing this name is added, so duplicate children give duplicate
                    // entries.
                    IEnumerable<CatOptionManager> sel = CatOptionList.Where(c => c.name == option.name);
                    foreach (var lis in sel.Select(c => c.gameObject))
                    {
                        m_OptionList.Add(lis.name);
                    }
                    break;
                }
            }
            else
            {
                if (isFishOrder && option.name == FISH_ORDER_PART_NAME)
                {
                    IEnumerable<CatOptionManager> sel = CatOptionList.Where(c => c.name == option.name);
                    foreach (var lis in sel.Select(c => c.gameObject))
                    {
                        m_OptionList.Add(lis.name);
                    }
                    break;
                }
                else if (!isFishOrder && rnd < rateBuffer)
                {
                    // A winning part of the other sex ends the roll with no head instead of trying
                    // the next part. Sex type 0 fits both.
                    if (option.m_PartSexType != 0 && option.m_PartSexType != SexType)
                    {
                        break;
                    }

                    // ピカニャンの場合はスルー
                    if (option.name == PIKA_ORDER_PART_NAME)
                    {
                        continue;
                    }

                    // FLOWER_BASE also brings in FLOWER_INNER, and its template sprite is tinted
                    // with the rolled flower color.
                    if (option.name == "FLOWER_BASE")
                    {
                        option.GetComponent<exSprite>().color = m_FlowerColor;

                        IEnumerable<CatOptionManager> sel = CatOptionList.Where(c => 
                            c.name == option.name ||
                            c.name == "FLOWER_INNER"
                        );
                        foreach (var lis in sel.Select(c => c.gameObject))
                        {
                            m_OptionList.Add(lis.name);
                        }
                    }
                    else
                    {
                        IEnumerable<CatOptionManager> sel = CatOptionList.Where(c => c.name == option.name);
                        foreach (var lis in sel.Select(c => c.gameObject))
                        {
                            m_OptionList.Add(lis.name);
                        }
                    }
                    break;
                }
            }
        }


        //目を決める
        rnd = UnityEngine.Random.value;
        rateBuffer = 0;
        foreach (var option in from i in CatOptionList where i.m_OptionType == CatOptionManager.PartType.EYE select i)
        {
            rateBuffer += option.m_PartRate;
            // Same weighted pick for eyes with a fresh rnd. A winning HACHIMAKI is passed over,
            // and the roll moves on to the next part.
            if (rnd < rateBuffer && option.name != FISH_ORDER_PART_NAME)
            {
                if (option.m_PartSexType != 0 && option.m_PartSexType != SexType)
                {
                    break;
                }

                IEnumerable<CatOptionManager> sel = CatOptionList.Where(c => c.name == option.name);
                foreach (var lis in sel.Select(c => c.gameObject))
                {
                    m_OptionList.Add(lis.name);
                }
                break;
            }
        }


        //口を決める
        rnd = UnityEngine.Random.value;
        rateBuffer = 0;
        // The mouth roll mirrors the eye roll with its own rnd.
        foreach (var option in from i in CatOptionList where i.m_OptionType == CatOptionManager.PartType.MOUTH select i)
        {
            rateBuffer += option.m_PartRate;
            if (rnd < rateBuffer && option.name != FISH_ORDER_PART_NAME)
            {
                if (option.m_PartSexType != 0 && option.m_PartSexType != SexType)
                {
                    break;
                }

                IEnumerable<CatOptionManager> sel = CatOptionList.Where(c => c.name == option.name);
                foreach (var lis in sel.Select(c => c.gameObject))
                {
                    m_OptionList.Add(lis.name);
                }
                break;
            }
        }

        //残りを格納
        foreach (var option in from i in CatOptionList where i.m_OptionType == CatOptionManager.PartType.SPECIAL select i)
        {
            m_OptionList.Add(option.name);
            option.m_ViewSpecialFlag = false;
        }
    }

    /// <summary>
    /// OptionListを元にネココーデの見た目を変更する
    /// </summary>
    /// <param name="option">ネココーデのオプションの親</param>
    public void SetLooks(Transform option, List<CatOptionManager> activeOptions)
    {
        activeOptions.Clear();

        if (m_OptionList != null)
        {
            foreach (Transform child in option)
            {
                CatOptionManager comp = child.GetComponent<CatOptionManager>();

                if (comp != null)
                {

					// MABUTA is always hidden, yet it is still reported in activeOptions with its
					// special flag cleared, whether or not it is in the list.
					if (comp.name == "MABUTA")
					{
						child.gameObject.SetActive(false);
						comp.m_ViewSpecialFlag = false;
						activeOptions.Add(comp);
					}
					else
					{
						if (m_OptionList.Contains(comp.name))
	                    {
	                        comp.gameObject.SetActive(true);
							activeOptions.Add(comp);
	                    }
	                    else
	                    {
	                        comp.gameObject.SetActive(false);
	                    }
	
	                    // 花の色指定
	                    if (comp.name == "FLOWER_BASE")
	                    {
	                        comp.GetComponent<exSprite>().color = m_FlowerColor;
	                    }
					}

                }
            }
        }
    }
}
