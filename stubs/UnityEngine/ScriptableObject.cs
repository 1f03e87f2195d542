// Stand-in for the Unity engine: data objects that live outside the scene.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Creates instances through EngineLoop; a class name is looked up in every loaded assembly.
    /// </summary>
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type) { return EngineLoop.CreateScriptable(type); }
        public static ScriptableObject CreateInstance(string className)
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = a.GetType(className);
                if (t != null && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
            }
            return null;
        }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }
}
