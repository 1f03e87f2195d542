// Stand-in for the Unity engine: a scene object holding a Transform and components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true, m_Asset, m_DontDestroy;
        readonly Transform m_Transform;

        /// <summary>
        /// Any int is kept as the layer here, whereas Unity accepts only layers 0 to 31 and logs an
        /// error for any other value.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is kept as the tag here, whereas Unity throws a UnityException when the tag
        /// is not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_Asset = EngineLoop.s_AssetMode > 0;
            m_Transform = new Transform();
            Attach(m_Transform);
            if (!m_Asset) EngineLoop.s_Objects.Add(this);
            foreach (var t in components) AddComponent(t);
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour mb && !m_Asset) EngineLoop.s_Behaviours.Add(mb);
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var r in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (r != null && GetComponent(r) == null) AddComponent(r);
            var c = (Component)Activator.CreateInstance(type, true);
            FillDefaults(c, 0);
            Attach(c);
            if (c is MonoBehaviour mb && EngineLoop.s_Suspend == 0 && activeInHierarchy) EngineLoop.Wake(mb);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public T GetComponent<T>() { foreach (var c in m_Components) if (c is T t && !c.m_Destroyed) return t; return default(T); }
        public Component GetComponent(Type type) { foreach (var c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c; return null; }
        public Component GetComponent(string type) { foreach (var c in m_Components) if (c.GetType().Name == type && !c.m_Destroyed) return c; return null; }
        public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in m_Components) if (c is T t && !c.m_Destroyed) l.Add(t); return l.ToArray(); }

        // Depth first, this object first; inactive objects only when asked.
        internal void Collect<T>(List<T> into, bool includeInactive, bool first)
        {
            if (!includeInactive && !m_ActiveSelf) return;
            foreach (var c in m_Components) if (c is T t && !c.m_Destroyed) { into.Add(t); if (first) return; }
            foreach (var child in m_Transform.m_Children) { if (first && into.Count > 0) return; child.gameObject.Collect(into, includeInactive, first); }
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { var l = new List<T>(); if (includeInactive || activeChain) Collect(l, includeInactive, true); return l.Count > 0 ? l[0] : default(T); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); if (includeInactive || activeChain) Collect(l, includeInactive, false); return l.ToArray(); }
        public T GetComponentInParent<T>()
        {
            for (var t = m_Transform; t != null; t = t.m_Parent)
                if (t.gameObject.activeChain) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default(T);
        }

        public bool activeSelf { get { return m_ActiveSelf; } }
        internal bool activeChain { get { for (var t = m_Transform; t != null; t = t.m_Parent) if (!t.gameObject.m_ActiveSelf) return false; return true; } }
        public bool activeInHierarchy { get { return !m_Destroyed && activeChain && !m_Transform.root.gameObject.m_Asset; } }
        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was != now) { if (now) EngineLoop.Activate(this); else EngineLoop.Deactivate(this); }
        }


        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool found = false;
            foreach (var c in m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed && EngineLoop.FindMethod(mb.GetType(), methodName, false) != null) { found = true; EngineLoop.CallByName(mb, methodName, value, false); }
            if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public static GameObject Find(string name)
        {
            name = name.TrimStart('/');
            foreach (var go in EngineLoop.s_Objects)
            {
                if (go.m_Destroyed || go.m_Transform.m_Parent != null || !go.activeInHierarchy) continue;
                if (name.IndexOf('/') < 0) { var f = FindActive(go, name); if (f != null) return f; }
                else { var t = go.name == name.Substring(0, name.IndexOf('/')) ? go.m_Transform.Find(name.Substring(name.IndexOf('/') + 1)) : null; if (t != null && t.gameObject.activeInHierarchy) return t.gameObject; }
            }
            return null;
        }
        static GameObject FindActive(GameObject go, string name)
        {
            if (!go.m_ActiveSelf) return null;
            if (go.name == name) return go;
            foreach (var c in go.m_Transform.m_Children) { var f = FindActive(c.gameObject, name); if (f != null) return f; }
            return null;
        }
    }
}
