/*
 * Switches an exSprite between two textures set in the inspector when the ObjectManager on the
 * same object changes its turned state, and applies the inspector scale every frame. While the
 * sprite loads dynamically, it refreshes the atlas mesh once the dynamic sprite manager reports
 * the blit as complete.
 */
using System;

using UnityEngine;

public class TurnChangeSprite : MonoBehaviour
{
    private ObjectManager   m_ObjManager;
    private exSprite        m_Sprite;

    /// <summary>
    /// Turned state that was last applied. Update compares it with the current state so that the
    /// texture is switched only on a change.
    /// </summary>
    private bool            m_UpdateFlg;

    //============================
    [SerializeField]
    private Vector2         textureScale;

    [SerializeField]
    private String          defaultTextureName;
    [SerializeField]
    private String          turnedTextureName;

    //-----------------------------------------------------
    //初期化
    //-----------------------------------------------------
    private void        Awake()
    {
        m_ObjManager     = transform.GetComponent<ObjectManager>();
        m_Sprite        = transform.GetComponent<exSprite>();
    }

    //-----------------------------------------------------
    //-----------------------------------------------------
    private void        Start()
    {
        // The flag is set only when a manager exists, but the next line reads the manager in any
        // case.
        if( m_ObjManager != null )
        {
            m_UpdateFlg = m_ObjManager.HasTurned;
        }

        // テクスチャセット
        if( m_ObjManager.HasTurned )
        {
            SetSpriteFromName( turnedTextureName );
        }
        else
        {
            SetSpriteFromName( defaultTextureName );
        }
    }

    //-----------------------------------------------------
    //-----------------------------------------------------
    private void        Update()
    {
        m_Sprite.scale = textureScale;

        //回ったかどうか
        if( m_UpdateFlg != m_ObjManager.HasTurned )
        {
            if( m_ObjManager.HasTurned )
            {
                SetSpriteFromName( turnedTextureName );
            }
            else
            {
                SetSpriteFromName( defaultTextureName );
            }
            m_UpdateFlg = m_ObjManager.HasTurned;
        }

        //Atlasの更新
        if( m_Sprite != null && m_Sprite.IsLoadComplete() && DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete( m_Sprite ) )
        {
            m_Sprite.UpdateDynamicAtlasMesh();
        }
    }

    //-----------------------------------------------------
    //-----------------------------------------------------
    private void        SetSpriteFromName( string name )
    {
        // Cancels any pending load, sets the named sprite through SpriteUtility with the default
        // material, then starts the dynamic load.
        m_Sprite.CancelLoad();
        SpriteUtility.SetSpriteFromName( m_Sprite, name, ItemMaterialType.Default );
        m_Sprite.LoadDynamicSprite();
    }
}
