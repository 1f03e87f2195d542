using UnityEngine;

namespace DynamicAtlas
{
    /// <summary>
    /// A loaded asset and the number of holders using it; its owner unloads it once the count is back at zero.
    /// </summary>
    public class ReferenceCountingAsset
    {
        private Object m_Resource;

        private int m_RefCount;

        public int Version { get; set; }

        public Object Resource
        {
            get { return m_Resource; }
        }

        public int RefCount
        {
            get { return m_RefCount; }
        }

        public void SetResource(Object resource)
        {
            m_Resource = resource;
        }

        public void AddRef()
        {
            m_RefCount++;
        }

        public void Release()
        {
            if (m_RefCount > 0)
            {
                m_RefCount--;
            }
        }

        public bool IsZeroRefCount()
        {
            return m_RefCount <= 0;
        }

        /// <summary>
        /// An AssetBundle is unloaded keeping the objects already taken from it; any other asset is just let go.
        /// </summary>
        public void Unload()
        {
            AssetBundle bundle = m_Resource as AssetBundle;
            if (bundle != null)
            {
                bundle.Unload(false);
            }
            m_Resource = null;
        }
    }
}
