/*
 * Gathers stateless helpers used across the game: nearest-point search, weighted and plain random
 * picks built on UnityEngine.Random, small integer and easing maths, number formatting, Unix-time
 * conversion, asset unloading and type lookup by name. The only shared state is the two static
 * fields, and UNIX_EPOCH anchors the time conversions. Weighted picking comes in two forms. The
 * int form is Lottery, with a generic overload that reads weights through a getter. The float form
 * is GetRandom.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// @class  Util
/// @brief  便利クラス
/// </summary>
public static class Util
{
    public static float Epsilon = 1.192093e-07f;

    public static DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// ------------------------------------------------
    /// @brief  一番近い点を返す
    /// ------------------------------------------------
    public static Vector3 GetNearPoint(Vector3 p, IList<Vector3> points)
    {
        return points[GetNearPointIndex(p, points)];
    }

    /// ------------------------------------------------
    /// @brief  一番近い点のインデックスを返す
    /// ------------------------------------------------
    public static int GetNearPointIndex(Vector3 p, IList<Vector3> points)
    {
        var nearPointIndex = 0;
        // Compares squared lengths, which order the same as distances but need no square root; at
        // least one point is required because index 0 is read first.
        var nearDist = (points[0] - p).sqrMagnitude;
        for (var i = 1; i < points.Count; ++i)
        {
            var dist = (points[i] - p).sqrMagnitude;
            // The strict comparison keeps the earliest index on ties, so two equally near points
            // return the lower index.
            if (nearDist > dist)
            {
                nearPointIndex = i;
                nearDist = dist;
            }
        }
        return nearPointIndex;
    }

    /// ------------------------------------------------
    /// @brief 宝くじジェネレータ
    /// @param[in] ratios 当選確率
    /// ------------------------------------------------
    public static int Lottery(int[] ratios)
    {
        var total = 0;
        foreach (var e in ratios) total += e;
        // When the weights sum to zero, the pick falls back to a uniform index.
        if (total == 0) return UnityEngine.Random.Range(0, ratios.Length);
        // r lies in [0, total), and the loop subtracts each weight until r falls inside one.
        // Example: ratios {3,0,2}, total 5: r of 0–2 picks 0, and r of 3–4 becomes 0–1 after
        // subtracting 3, which picks 2; a zero weight is never picked.
        var r = UnityEngine.Random.Range(0, total);
        for (var i = 0; i < ratios.Length; ++i)
        {
            if (r < ratios[i])
            {
                return i;
            }
            else
            {
                r -= ratios[i];
            }
        }
        return 0;
    }

    /// <summary>
    /// Copies each element's weight through getter into an int array and defers to the int Lottery,
    /// so the same zero-sum fallback applies.
    /// </summary>
    public static int Lottery<T>(T[] ratioArray, System.Func<T, int> getter)
    {
        var ratios = new int[ratioArray.Length];
        for (var i = 0; i < ratioArray.Length; ++i)
        {
            ratios[i] = getter(ratioArray[i]);
        }
        return Lottery(ratios);
    }

    /// ------------------------------------------------
    /// @brief 引数から要素をランダムで取り出します。
    /// ------------------------------------------------
    public static T SelectRandom<T>(params T[] args)
    {
        return ArrayUtility_.RandomElement(args);
    }

    public static bool RandomBool()
    {
        // The integer max of Range is exclusive, so the draw is 0 or 1 with equal chance.
        return UnityEngine.Random.Range(0, 2) == 0;
    }

    public static Vector3 OnCirclePointXZ(float angle, float radius = 1.0f)
    {
        return new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle)) * radius;
    }

    public static void Swap<T>(ref T a, ref T b)
    {
        var t = a;
        a = b;
        b = t;
    }

    public static bool Percent(int p)
    {
        // Draws 0–99, so p of 0 or less never succeeds, 100 or more always does, and p = 30
        // succeeds for 30 of the 100 values.
        return UnityEngine.Random.Range(0, 100) < p;
    }

    public static bool IsInRange(int target, int min, int max)
    {
        return min <= target && target <= max;
    }

    /// <summary>
    /// Counts set bits with pairwise, nibble and byte sums; the masks cover only the low 16 bits,
    /// so higher bits are ignored, e.g. 0x10003 gives 2.
    /// </summary>
    public static int GetBitCount(int bits)
    {
        bits = (bits & 0x5555) + ((bits >> 1) & 0x5555);
        bits = (bits & 0x3333) + ((bits >> 2) & 0x3333);
        bits = (bits & 0x0f0f) + ((bits >> 4) & 0x0f0f);
        return (bits & 0x00FF) + ((bits >> 8) & 0x00FF);
    }

    /// <summary>
    /// Returns the smallest i from 1 up with i*i &gt;= n, which is the ceiling of the square root:
    /// n = 10 gives 4, n = 9 gives 3, and any n &lt;= 1 gives 1.
    /// </summary>
    public static int Sqrt(int n)
    {
        int i = 1;
        while (i * i < n) ++i;
        return i;
    }

    public static string Number2StringComma(int num)
    {
        return Number2StringComma((long)num);
    }

    public static string Number2StringComma(long num)
    {
        // The #,0 pattern groups thousands with the current culture's separator, e.g. 1234567 as
        // 1,234,567 under en-US, and still prints 0 for zero.
        return string.Format("{0:#,0}", num);
    }

    public static string FormatItemCount(int count)
    {
        // Caps the display at three digits, so 1000 and above show as 999+.
        return count <= 999 ? count.ToString() : "999+";
    }

    /// <summary>
    /// Computes start + d*t²: t = 0 gives start, t = 0.5 gives a quarter of the way, and t = 1
    /// gives end.
    /// </summary>
    public static float EasingCubicIn(float t, float start, float end)
    {
        var d = (end - start);
        return d * t * t + start;
    }

    /// <summary>
    /// Computes start + d*(2t − t²), the mirrored curve: t = 0.5 gives three quarters of the way,
    /// and t = 1 gives end.
    /// </summary>
    public static float EasingCubicOut(float t, float start, float end)
    {
        var d = (end - start);
        return -d * t * (t - 2f) + start;
    }

    /// <summary>
    /// Treats utc as whole seconds after UNIX_EPOCH and converts the UTC result to the machine's
    /// local time zone with ToLocalTime, so 0 maps to the epoch shifted by the local offset.
    /// </summary>
    public static DateTime UTC2JST(long utc)
    {
        return UNIX_EPOCH.AddSeconds(utc).ToLocalTime();
    }

    public static long UTC2JST_tick(long utc)
    {
        return UTC2JST(utc).Ticks;
    }

    /// <summary>
    /// 重み付きリストからランダムに1件取り出す
    /// </summary>
    /// <returns>The random.</returns>
    /// <param name="materialList">重み付きリスト(重みは小数可)</param>
    public static T GetRandom<T>(List<KeyValuePair<float, T>> materialList)
    {
        // A null or empty list yields default(T).
        if (materialList == null || materialList.Count == 0)
        {
            return default(T);
        }

        var weight = 0f;
        float totalWeight = 0f;
        var i = 0;
        for (i = 0; i < materialList.Count; i++)
        {
            totalWeight += materialList[i].Key;
        }

        // The float Range includes both ends, and an entry wins when the draw is at or below the
        // running total; weights 0.5 and 1.5 give the first entry for draws 0–0.5 and the second
        // above that.
        var random = UnityEngine.Random.Range(0f, totalWeight);

        for (i = 0; i < materialList.Count; i++)
        {
            weight += materialList[i].Key;
            if (random <= weight)
            {
                return materialList[i].Value;
            }
        }

        return default(T);
    }

    public static long Abs(long v)
    {
        return v <= 0 ? -v : v;
    }

    /// <summary>
    /// あるだけメモリ使うので禁止
    /// 起動時処理のみで
    /// </summary>
    /// <returns>The unused assets routine.</returns>
    public static IEnumerator UnloadUnusedAssetsRoutine()
    {
        // Runs two rounds of collection, finalizer wait and unload, yielding on each unload
        // operation so the calling coroutine resumes only after that operation completes.
        for (var i = 0; i < 2; ++i)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            yield return Resources.UnloadUnusedAssets();
        }
    }

    public static void UnloadUnusedAssets()
    {
        // GCをかけて起動時処理用アセットを解放する
        for (var i = 0; i < 2; ++i)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // Unlike the routine, this does not wait on the returned operation, so the second
            // round starts without waiting for the first unload to finish.
            Resources.UnloadUnusedAssets();
        }
    }

    public static Type GetType(string typeName)
    {
        // Searches the firstpass assembly first and, if nothing is found there, returns whatever
        // the main game assembly lookup gives.
        var type = UnityEngine.Types.GetType(typeName, "Assembly-CSharp-firstpass");

        if (type != null) return type;

        return UnityEngine.Types.GetType(typeName, "Assembly-CSharp");
    }
}
