/*
 * Switches an exSprite between its starting texture and a variant whose name adds the "___turn"
 * suffix, depending on whether the object has turned. Atlas indexes found by name are kept in a
 * static cache that all instances share.
 */
using UnityEngine;

using System.Collections.Generic;

public class TurnChangeCDPSprite : MonoBehaviour
{
    /// <summary>
    /// Shared by every instance and keyed by sprite name. Only successful lookups are stored, so a
    /// missing name is looked up again on every call.
    /// </summary>
    private static Dictionary<string, int> m_CacheSpriteIndex = new Dictionary<string, int>();

    private string m_DefaultTextureName;
    private string m_TurnedTextureName;

    private exSprite m_Sprite;

    //=================================================================
    // 初期化
    //=================================================================
    /** -----------------------------------------------------------------
    * @brief  Awake
    * @return None
    */
    private void Awake()
    {
        m_Sprite = transform.GetComponent<exSprite>();

        // Captures the texture name the sprite has in Awake. That name and its suffixed form are
        // the only two textures used.
        m_DefaultTextureName = m_Sprite.textureName;
        m_TurnedTextureName  = m_DefaultTextureName + "___turn";
    }

    //=================================================================
    /** -----------------------------------------------------------------
    * @brief  テクスチャの更新
    * @return None
    */
    public void UpdateSprite( bool hasTurned )
    {
        string turnedTextureName = ( hasTurned ) ? m_TurnedTextureName : m_DefaultTextureName;
        SpriteUtility.SpriteInfo targetSprite = SpriteUtility.GetSpriteInfo( null, turnedTextureName );

        // Returns without changing anything when no sprite info is found for the name.
        if( targetSprite == null )
        {
            return;
        }

        int targetIndex = -1;
        if( false == m_CacheSpriteIndex.TryGetValue( turnedTextureName, out targetIndex ) )
        {
            targetIndex = targetSprite.atlas.GetIndexByName( turnedTextureName );
            if( targetIndex != -1 )
            {
                m_CacheSpriteIndex.Add( turnedTextureName, targetIndex );
            }
        }

        //指定されたスプライトがなければ、指定のスプライトにしない
        if( targetIndex != -1 )
        {
            // Cancels any pending load before switching, then starts loading the new sprite.
            m_Sprite.CancelLoad();

            m_Sprite.SetSprite( targetSprite.atlas, targetIndex );
            m_Sprite.LoadDynamicSprite();

            // Makes the x scale positive and keeps y as it is.
            m_Sprite.scale = new Vector2( Mathf.Abs(m_Sprite.scale.x), m_Sprite.scale.y );
        }
    }
}
