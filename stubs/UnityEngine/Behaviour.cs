// Stand-in for the Unity engine: a component that can be enabled and disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                var mb = this as MonoBehaviour;
                if (mb == null || m_GameObject == null || !m_GameObject.activeInHierarchy) return;
                if (!value) { if (mb.m_Live) EngineLoop.Disable(mb); } else if (mb.m_Awoken && !mb.m_Live) EngineLoop.Enable(mb);
            }
        }
    }
}
