/*
 * Orders Vector2Int values by x, then by y when x is equal, so (1,5) sorts before (2,0).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Vector2IntComparerer : IComparer<Vector2Int>
{
    public Vector2IntComparerer() : base() {}

    public int Compare(Vector2Int a, Vector2Int b)
    {
        if (a.x != b.x) return a.x.CompareTo(b.x);

        return a.y.CompareTo(b.y);
    }
}
