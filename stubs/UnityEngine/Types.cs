// Stand-in for the Unity engine: looking up a script type by assembly name.
using System;
using System.Reflection;

namespace UnityEngine
{
    public static class Types
    {
        // The scripts are not built into Unity's assemblies (Assembly-CSharp ...) here, so a name that no loaded
        // assembly has falls back to every loaded assembly.
        public static Type GetType(string typeName, string assemblyName)
        {
            var all = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var a in all) if (a.GetName().Name == assemblyName) return a.GetType(typeName);
            foreach (var a in all) { var t = a.GetType(typeName); if (t != null) return t; }
            return null;
        }
    }
}
