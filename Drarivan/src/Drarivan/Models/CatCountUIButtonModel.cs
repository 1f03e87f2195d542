/*
 * Button model registered under UIButtonType.CATCOUNT that loads the "CatCount" prefab and is
 * shown exactly when m_enable is set, which the parameterless constructor makes true.
 */
using UnityEngine;

namespace Drarivan.Models
{
    [SubClass(UIButtonType.CATCOUNT)]
    public class CatCountUIButtonModel : UIButtonModel
    {
        public CatCountUIButtonModel()
        {
            m_enable = true;
        }
        
        public CatCountUIButtonModel(bool active)
        {
            m_enable = active;
        }

        public override string GetPrefabName()
        {
            return "CatCount";
        }
        
        public override bool Enabled()
        {
            return m_enable;
        }
    }
}
