// Stand-in for the Unity engine: asset bundles (blank: a bundle read from bytes holds no assets).
namespace UnityEngine
{
    public class AssetBundle : Object
    {
        bool m_Unloaded;

        internal AssetBundle(byte[] bytes) { }
        AssetBundle() { }

        public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
        {
            return new AssetBundleCreateRequest { m_Bundle = new AssetBundle(binary), m_IsDone = true, m_Progress = 1f };
        }

        // Blank bundles hold nothing by any name.
        public Object LoadAsset(string name)
        {
            if (m_Unloaded) Debug.LogError("The AssetBundle was unloaded: " + name);
            return null;
        }

        public void Unload(bool unloadAllLoadedObjects) { m_Unloaded = true; }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle m_Bundle;
        public AssetBundle assetBundle { get { return m_Bundle; } }
    }
}
