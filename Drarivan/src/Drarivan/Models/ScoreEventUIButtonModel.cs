/*
 * Button model under UIButtonType.SCOREEVENT for the "UIScoreEvent" prefab; off by default, and
 * even when switched on it stays hidden while FriendIslandController.In() returns true.
 */
using UnityEngine;

namespace Drarivan.Models
{
    [SubClass(UIButtonType.SCOREEVENT)]
    public class ScoreEventUIButtonModel : UIButtonModel
    {
        public ScoreEventUIButtonModel()
        {
            m_enable = false;
        }
        
        public ScoreEventUIButtonModel(bool active)
        {
            m_enable = active;
        }

        public override string GetPrefabName()
        {
            return "UIScoreEvent";
        }
        
        public override bool Enabled()
        {
            return m_enable && !FriendIslandController.In();
        }
    }
}
