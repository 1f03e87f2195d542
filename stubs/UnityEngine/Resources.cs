// Stand-in for the Unity engine: Resources, finding only what the host registered (EngineLoop.RegisterResource).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Builds each registered asset on its first load and caches it; LoadAsync returns a request
    /// that is already done, unlike Unity's, which finishes over later frames, and
    /// UnloadUnusedAssets frees nothing here.
    /// </summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Func<Object>> s_Registered = new Dictionary<string, Func<Object>>();
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object o;
            Func<Object> make;
            if (!s_Loaded.TryGetValue(path, out o) || o == null)
            {
                if (!s_Registered.TryGetValue(path, out make)) return null;
                s_Loaded[path] = o = EngineLoop.BuildAsset(make);
            }
            if (o is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
            return systemTypeInstance.IsInstanceOfType(o) ? o : null;
        }
        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { m_Asset = Load(path, type), m_IsDone = true, m_Progress = 1f }; }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var kv in new List<KeyValuePair<string, Object>>(s_Loaded)) if (kv.Value == (object)assetToUnload) s_Loaded.Remove(kv.Key);
        }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_IsDone = true, m_Progress = 1f }; }
    }
}
