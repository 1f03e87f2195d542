using UnityEngine;


/// <summary>
/// プレゼントの箱用スクリプト
/// </summary>
public class WearPresentBox : MonoBehaviour
{
    /// <summary>
    /// Never assigned in the code shown, so SetSprite depends on it being set from elsewhere.
    /// </summary>
    ItemIconSprite m_Itemsprite;

    public void SetSprite(ItemList item)
    {
        m_Itemsprite.SetSprite(item);
    }
}
