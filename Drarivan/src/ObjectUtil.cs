/// <summary>
/// オブジェクトUtil.
/// </summary>
public static class ObjectUtil
{
    /// <summary>
    /// 一辺のダイヤ数の最大値.
    /// </summary>
    private static int SIDE_MAX = 5;

    /// <summary>
    /// ダイヤ数判定.
    /// ※ダイヤ数は1, 4, 9, 16, 25が有効.
    /// </summary>
    /// <param name="sideDiamond">チェックするダイヤ数.</param>
    /// <returns>判定結果 => true:ダイヤ数が有効な値 false:無効な値</returns>
    public static bool isDiamondSizeEnable(int sideDiamond)
    {
        bool result = false;

        // Compares against squares 1 to SIDE_MAX, so the valid counts are 1, 4, 9, 16 and 25; zero
        // and negative values return false.
        for (var i = 1; i <= SIDE_MAX; ++i)
        {
            if (sideDiamond == UnityEngine.Mathf.Pow(i, 2))
            {
                result = true;
                break;
            }
        }

        return result;
    }
}
