/*
 * Displays one reward entry: a count text built from a format string, a name whose ¥n markers
 * become line breaks, an accepted marker, and an item icon for item rewards. SetItemData and
 * SetColorData are called by the shelf, depending on the reward type.
 */
using System;

using UnityEngine;

public class TravelerRewardKindObj : MonoBehaviour
{
    [SerializeField] private TextMeshHelper m_rewardCount;
    [SerializeField] private TextMeshHelper m_rewardName;
    [SerializeField] private ItemIconSprite m_rewardIcon;
    [SerializeField] private GameObject m_acceptedObj;

    TravelerDialogDictionaryHint m_parent;

    //アイテムの場合はアイテムIDの参照元
    private int m_itemID = -1;

    /**
    * @breif 初期化
    */
    public void Initialize( TravelerDialogDictionaryHint _parent )
    {
        this.m_parent = _parent;
    }
    /**
    * @brief 報酬データセット
    * @param [in] _itemID アイテムID
    */
    public void SetItemData( int _cnt, int _itemID, string _text, bool _isAccept )
    {
        // 報酬個数-テキスト
        this.m_rewardCount.SetText( string.Format( GameString.GetString( "TRAVELER_REWARD_KIND" ), _cnt ) );
        this.m_acceptedObj.SetActive( _isAccept );
        this.m_rewardIcon.gameObject.SetActive( true );

        // The sprite is changed only when the id differs from the last one applied, so refilling
        // with the same item skips SetSprite.
        if( _itemID != m_itemID )
        {
            // 報酬-アイテム画像
            this.m_itemID = _itemID;
            // Every accessory item shows one fixed icon instead of its own sprite.
            if( ItemUtility.IsAccessories( (ItemList)_itemID ) )
            {
                this.m_rewardIcon.SetSprite( ItemList.CLHEADFUNASSYI1 );
            }
            else
            {
                this.m_rewardIcon.SetSprite( ( ItemList )_itemID );
            }
        }

        // Replaces each literal ¥n marker in the text with a platform line break.
        this.m_rewardName.SetText( _text.Replace( "¥n", Environment.NewLine ) );
    }
    /**
     * @brief 報酬データセット
     * @param [in] _color 色
     */
    public void SetColorData( int _cnt, Color _color, string _text, bool _isAccept )
    {
        // 報酬個数-テキスト
        this.m_rewardCount.SetText( string.Format( GameString.GetString( "TRAVELER_REWARD_KIND" ), _cnt ) );
        // Color rewards show no icon. The icon is switched back on by the next SetItemData.
        this.m_rewardIcon.gameObject.SetActive( false );

        this.m_rewardName.SetText( _text.Replace( "¥n", Environment.NewLine ) );
        this.m_acceptedObj.SetActive( _isAccept );
    }
}
