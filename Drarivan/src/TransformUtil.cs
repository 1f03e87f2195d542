/*
 * Collects every descendant of a transform in depth-first pre-order: each child, then all of that
 * child's descendants, before the next sibling, leaving out the target itself.
 */
using System.Collections.Generic;
using UnityEngine;
 
public static class TransformUtil
{
    public static List<Transform> FindChildRecursive(Transform target)
    {
		var ret = new List<Transform>();
        if (target.childCount == 0){ return ret; }
        for (int idx = 0; idx < target.childCount; idx++)
        {
			var child = target.GetChild(idx);
			ret.Add(child);
			foreach (var childTransform in FindChildRecursive(child))
			{
				ret.Add(childTransform);
			}
        }
        return ret;
    }
}
