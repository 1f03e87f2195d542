using UnityEngine;


/// <summary>
/// プレゼントの箱用スクリプト
/// </summary>
public class WearPresentBox : MonoBehaviour
{
    /// <summary>
    /// Set on the prefab, as the other icon holders' sprite fields are.
    /// </summary>
    [SerializeField]
    ItemIconSprite m_Itemsprite;

    public void SetSprite(ItemList item)
    {
        m_Itemsprite.SetSprite(item);
    }
}
