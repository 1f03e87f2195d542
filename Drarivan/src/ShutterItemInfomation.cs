/*
 * Fills one item's info panel from a shelf item: it copies the count text, picks a localized name,
 * and sets the icon. The font size is reduced from 8 to 6 when the name is judged long.
 */
using UnityEngine;
using System.Text;

public class ShutterItemInfomation : MonoBehaviour
{
    [SerializeField] private TextMeshHelper m_ItemCount;
    [SerializeField] private TextMeshHelper m_ItemName;
    [SerializeField] private ItemIconSprite m_itemIcon;

    public void SetItem(ItemList targetItem, ShutterShelf.Item itemInfo)
    {
        m_ItemCount.SetText(itemInfo.counter.text);

        // Looks up the "_r" name variant first; if it is missing, the code falls back to the plain
        // key and then to the enum name.
        var name = GameString.GetString(ItemNameCache.ToStringCache(targetItem) + "_r");
        // Sets how long a name may get before it is shrunk: 14 for English and 7 for the others.
        var limitCount = Property.LanguageIndex == Property.LANGUAGES.EN ? 14 : 7;
        var wrapCount = 0;
        if (name != null)
        {
            if (Property.LanguageIndex == Property.LANGUAGES.JP)
            {
                // In Japanese, wrapCount is the index of "(", and a line break is inserted before
                // it, so only the text before the parenthesis counts. If there is no "(",
                // wrapCount is -1 and the name keeps size 8.
                wrapCount = name.IndexOf("(");
                if(wrapCount >= 0) name = name.Insert(wrapCount, "\n").ToString();
            }
            else
            {
                wrapCount = name.Length;
            }
        }
        else
        {
            // Fallback names leave wrapCount at 0, so they always show at size 8.
            name = GameString.GetString(targetItem.ToString());
            if (name == null)
            {
                name = targetItem.ToString();
            }
        }

        // For example, a 15-character English name gives 15 >= 14, so it uses size 6.
        m_ItemName.SetCharacterSize(wrapCount >= limitCount ? 6 : 8);
        m_ItemName.SetText(name);

        m_itemIcon.SetSprite(targetItem);
    }
}
