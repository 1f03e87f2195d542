/*
 * Looks up the price icon offset and the price tag width from the number of digits in a price, for
 * 1 to 8 digits.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopDialogUtility
{

    /// <summary>
    /// お金のアイコンを何桁めから表示するか.
    /// </summary>
    private static readonly Dictionary<int, Vector3> m_PricePosition = new Dictionary<int, Vector3>(){
        {1, new Vector3(-15f, 0f, -1f)},
        {2, new Vector3(-25f, 0f, -1f)},
        {3, new Vector3(-45f, 0f, -1f)},
        {4, new Vector3(-60f, 0f, -1f)},
        {5, new Vector3(-70f, 0f, -1f)},
        {6, new Vector3(-85f, 0f, -1f)},
        {7, new Vector3(-100f, 0f, -1f)},
        {8, new Vector3(-100f, 0f, -1f)},
    };

    private static readonly Dictionary<int, int> m_PriceTagWidth = new Dictionary<int, int>(){
        {1, 200},
        {2, 200},
        {3, 200},
        {4, 200},
        {5, 200},
        {6, 220}, 
        {7, 240},
        {8, 240},
    };

    /// <summary>
	/// 桁に応じたお金アイコンのポジションを返却する.
	/// </summary>
	/// <param name="digit"></param>
	/// <returns></returns>
    public static Vector3 GetPriceIconPosition(int digit)
    {
        // Digit counts outside 1 to 8 get a far-off position of 999 on every axis. Example: 6
        // digits give (-85, 0, -1).
        if (m_PricePosition.ContainsKey(digit))
        {
            return m_PricePosition[digit];
        }
        else
        {
            // 圏外.
            return new Vector3(999f, 999f, 999f);
        }

    }

    public static int GetPriceTagWidth(int digit)
    {
        // Widths stay at 200 up to 5 digits, then become 220 for 6 and 240 for 7 or 8; any other
        // count gives 0.
        if (m_PriceTagWidth.ContainsKey(digit))
        {
            return m_PriceTagWidth[digit];
        }
        else
        {
            return 0;
        }
    }

}
