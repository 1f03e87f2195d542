/*
 * Loads Resources assets through a static path-keyed cache, so repeated loads of one path return
 * the first object loaded.
 */
using UnityEngine;
using System.Collections.Generic;

public static class ResUtils
{
    private static Dictionary<string, UnityEngine.Object> m_resCache = new Dictionary<string, UnityEngine.Object>();

    public static UnityEngine.Object LoadResource(string path)
    {
        return ResUtils.LoadResource(path, typeof(UnityEngine.Object));
    }

    public static UnityEngine.Object LoadResource(string path, System.Type type)
    {
        // The key is the path alone, so a later call with another type gets the object cached for
        // the first type. A failed load is cached too, as null.
        if (ResUtils.m_resCache.ContainsKey(path))
        {
            return ResUtils.m_resCache[path];
        }
        UnityEngine.Object cachedObj = Resources.Load(path, type);
        ResUtils.m_resCache.Add(path, cachedObj);
        return cachedObj;
    }

    public static T LoadResource<T>(string path) where T : UnityEngine.Object
    {
        // The cast throws InvalidCastException if the cached object is not a T.
        return (T)((object)ResUtils.LoadResource(path, typeof(T)));
    }

    public static void UnloadResource(UnityEngine.Object obj)
    {
        // Finds the path by a linear scan of the values and drops that entry, then unloads the
        // asset whether or not it was cached.
        if (ResUtils.m_resCache.ContainsValue(obj))
        {
            string key = string.Empty;
            foreach (KeyValuePair<string, UnityEngine.Object> keyValuePair in ResUtils.m_resCache)
            {
                if (keyValuePair.Value == obj)
                {
                    key = keyValuePair.Key;
                    break;
                }
            }
            if (!string.IsNullOrEmpty(key))
            {
                ResUtils.m_resCache.Remove(key);
            }
        }
        Resources.UnloadAsset(obj);
    }
}
