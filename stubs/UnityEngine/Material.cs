// Stand-in for the Unity engine: the material (keeps its shader, textures and colour; renders nothing).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        // Property name -> value, as two lists so that a copied material keeps its own.
        List<string> m_Keys = new List<string>();
        List<object> m_Values = new List<object>();

        public Material(Material source) { shader = source.shader; name = source.name; m_Keys.AddRange(source.m_Keys); m_Values.AddRange(source.m_Values); }
        Material() { }

        public Shader shader { get; set; }

        object Get(string key) { int i = m_Keys.IndexOf(key); return i >= 0 ? m_Values[i] : null; }
        void Set(string key, object v) { int i = m_Keys.IndexOf(key); if (i >= 0) m_Values[i] = v; else { m_Keys.Add(key); m_Values.Add(v); } }

        public Color color { get { return Get("_Color") is Color c ? c : Color.white; } set { Set("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return Get("_MainTex_ST") is Vector2 v ? v : Vector2.one; } set { Set("_MainTex_ST", value); } }

        public Texture GetTexture(string name) { return Get(name) as Texture; }
        public void SetTexture(string name, Texture value) { Set(name, value); }
        public Vector2 GetTextureOffset(string name) { return Get(name + "_Offset") is Vector2 v ? v : Vector2.zero; }
        public void SetTextureOffset(string name, Vector2 value) { Set(name + "_Offset", value); }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();

        // Every name is served: one shader object per name.
        public static Shader Find(string name)
        {
            Shader s;
            // Unity returns null for a shader name it cannot find, but here each unknown name
            // makes and caches a new shader.
            if (!sShaders.TryGetValue(name, out s)) sShaders[name] = s = new Shader { name = name };
            return s;
        }
    }
}
