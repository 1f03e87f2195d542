/*
 * Button model under UIButtonType.UPGRADEEVENT for the "UIUpgradeEvent" prefab; off by default,
 * and even when switched on it stays hidden while FriendIslandController.In() returns true.
 */
using UnityEngine;

namespace Drarivan.Models
{
    [SubClass(UIButtonType.UPGRADEEVENT)]
    public class UpgradeEventUIButtonModel : UIButtonModel
    {
        public UpgradeEventUIButtonModel()
        {
            m_enable = false;
        }
        
        public UpgradeEventUIButtonModel(bool active)
        {
            m_enable = active;
        }

        public override string GetPrefabName()
        {
            return "UIUpgradeEvent";
        }
        
        public override bool Enabled()
        {
            return m_enable && !FriendIslandController.In();
        }
    }
}
