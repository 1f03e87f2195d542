/*
 * Button model registered under UIButtonType.ORDER for the "OrderLine" prefab; it is enabled by
 * default, but it is shown only when several game conditions also hold.
 */
using UnityEngine;

namespace Drarivan.Models
{
    [SubClass(UIButtonType.ORDER)]
    public class OrderUIButtonModel : UIButtonModel
    {
        public OrderUIButtonModel()
        {
            m_enable = true;
        }
        
        public OrderUIButtonModel(bool active)
        {
            m_enable = active;
        }

        public override string GetPrefabName()
        {
            return "OrderLine";
        }
        
        /// <summary>
        /// Needs m_enable, player level 5 or above and FriendIslandController.In() false, then the
        /// map's tutorial: "UnlockOrderFormButton" on FIRST_MAP, "Island2_Opening3" on SECOND_MAP.
        /// At level 4 it returns false before the map is checked.
        /// </summary>
        public override bool Enabled()
        {
            bool isEnable = false;
            
            // Map types other than FIRST_MAP and SECOND_MAP leave isEnable false, so the button stays
            // hidden there.
            if(m_enable && PlayerController.GetLevel() >= 5 && !FriendIslandController.In())
            {
                switch(PlayerController.I.GetMapType())
                {
                    case MAP_TYPE.FIRST_MAP:
                        isEnable = TutorialController.IsTutorialEnd("UnlockOrderFormButton");
                        break;
                    case MAP_TYPE.SECOND_MAP:
                        isEnable = TutorialController.IsTutorialEnd("Island2_Opening3");
                        break;
                }
            }
            return isEnable;
        }
    }
}
