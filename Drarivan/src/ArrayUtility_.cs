/*
 * List helpers built on UnityEngine.Random: an in-place Fisher-Yates shuffle and a uniform random
 * pick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public static class ArrayUtility_
{
    public static void Shuffle<T>(this IList<T> list)
    {
        var n = list.Count;
        for (var i = 0; i < n - 1; i++)
        {
            // The int Range excludes its maximum, so each slot swaps with itself or a later one.
            var correct = Random.Range(i, n);
            var t = list[i];
            list[i] = list[correct];
            list[correct] = t;
        }
    }

    public static T RandomElement<T>(this IList<T> list)
    {
        return list[Random.Range(0, list.Count)];
    }
}
