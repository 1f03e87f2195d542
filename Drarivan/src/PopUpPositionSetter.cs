/*
 * Lays out the special item popup. The icon count picks one, two or three rows, which selects both
 * the background scale and a table of icon positions, and icons past the count are hidden.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopUpPositionSetter : MonoBehaviour
{
    /// <summary>
    /// スペシャルアイテムアイコン
    /// </summary>
    public exSprite[] m_Icons;

    /// <summary>
    /// スペシャルアイテム背景
    /// </summary>
    public exSprite m_Bg;

    /// <summary>
    /// スペシャルアイテム背景のスケールリスト
    /// </summary>
    private Dictionary<int, Vector2> m_BgScales = new Dictionary<int, Vector2>()
    {
        {0, new Vector2(1f, 1f) },
        {1, new Vector2(1.5f, 1.5f) },
        {2, new Vector2(2.0f, 2.0f) },
    };

    /// <summary>
    /// スペシャルアイテムアイコンの座標リスト
    /// </summary>
    private Dictionary<int, Vector3[]> m_IconPositions = new Dictionary<int, Vector3[]>()
    {
        { 0, new Vector3[] {
            new Vector3(-100f, 200f, -1f),
            new Vector3(-225f, 100f, -1f)
        } },
        {1, new Vector3[] {
            new Vector3(-100f, 275f, -1f),
            new Vector3(-230f, 200f, -1f),
            new Vector3(-330f, 90f, -1f),
            new Vector3(-240f, 330f, -1f),
            new Vector3(-360f, 215f, -1f)
        } },
        {2, new Vector3[] {
            new Vector3(-75f, 360f, -1f),
            new Vector3(-180f, 315f, -1f),
            new Vector3(-280f, 240f, -1f),
            new Vector3(-390f, 170f, -1f),
            new Vector3(-460f, 85f, -1f),
            new Vector3(-120f, 465f, -1f),
            new Vector3(-245f, 405f, -1f),
            new Vector3(-345f, 345f, -1f),
            new Vector3(-445f, 270f, -1f),
            new Vector3(-545f, 185f, -1f),
            new Vector3(-215f, 510f, -1f),
        } },
    };

    // 3行目に突入するアイテムの個数
    static int ITEM_COUNT_OVER_THREEE_LINE = 5;

    // 2行目に突入するアイテムの個数
    static int ITEM_COUNT_OVER_TWO_LINE = 2;

    // 1行目に突入するアイテムの個数
    static int ITEM_COUNT_OVER_ONE_LINE = 1;

    /// <summary>
    /// サービスアイテムのポップアップアイコンのセッター
    /// </summary>
    /// <param name="iconCount">アイテムの数</param>
    public void SetPopUpIcon(int iconCount)
    {
        int lineCount = GetLineCount(iconCount);
        m_Bg.gameObject.SetActive(true);
        // Both tables are keyed by row count minus one. Example: 4 icons give 2 rows, so key 1
        // applies, with background scale 1.5 and the first four of the five two-row positions.
        m_Bg.scale = m_BgScales[lineCount - 1];
        int index = 0;
        foreach (exSprite icon in m_Icons)
        {
            // Only icons with an index below iconCount are shown. The position tables hold 2
            // entries for one row, 5 for two and 11 for three, so iconCount must stay within those
            // sizes.
            if (index < iconCount)
            {
                icon.gameObject.SetActive(true);
                icon.transform.localScale = Vector3.one;
                icon.transform.localPosition = m_IconPositions[lineCount - 1][index];
            }
            else
            {
                icon.gameObject.SetActive(false);
            }
            index++;
        }
    }

    /// <summary>
    /// アイテムの数から何行で表示されるかを返す
    /// </summary>
    /// <param name="iconCount">アイコンの数</param>
    /// <returns>何行で表示されるか</returns>
    private int GetLineCount(int iconCount)
    {
        // More than 5 icons gives 3 rows, 3 to 5 gives 2, and 0 to 2 gives 1. A count of 0 still
        // shows the background, with every icon hidden.
        if (ITEM_COUNT_OVER_THREEE_LINE < iconCount)
        {
            return 3;
        }
        else if (ITEM_COUNT_OVER_TWO_LINE < iconCount)
        {
            return 2;
        }
        return 1;
    }
}
