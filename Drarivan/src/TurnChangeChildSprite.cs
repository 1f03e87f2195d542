/*
 * Keeps a child exSprite matched to the turned state of an ObjectManager. It applies the scale, an
 * optional offset and one of two texture names in Start, and again every frame for as long as the
 * manager reports it is not fixed. Name-to-index lookups go through a static cache shared by all
 * instances.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TurnChangeChildSprite : MonoBehaviour
{
    [SerializeField]
    private Vector2     textureScale;

    [SerializeField]
    private Vector2     defaultOffset;
    [SerializeField]
    private Vector2     turnedOffset;

    [SerializeField]
    private string      defaultTextureName;
    [SerializeField]
    private string      turnedTextureName;

    [SerializeField]
    private ObjectManager   objManager;

    // 向きに応じてオフセットを切り替えるかどうか
    [SerializeField]
    private bool        useOffset;

    private exSprite    m_Sprite;
    private exAtlas     m_Atlas;

    //スプライト名からアトラス内インデックスを引くためのキャッシュ
    private static Dictionary<string, int> m_CacheSpriteIndex = new Dictionary<string, int>();

    //-----------------------------------
    //初期化
    //-----------------------------------
    private void        Awake()
    {
        m_Sprite    = transform.GetComponent<exSprite>();
        m_Atlas     = m_Sprite.atlas;
    }

    private void        Start()
    {
        SetTurnChangeSprite();
    }

    private void        Update()
    {
        // Keeps re-applying the sprite while the manager is not fixed, even when the turned state
        // has not changed. Once it is fixed, the sprite stays as it is.
        if( !objManager.IsFixed() )
        {
            SetTurnChangeSprite();
        }
    }

    private void SetSpriteFromName( String name )
    {

        int index = -1;
        SpriteUtility.SpriteInfo targetSprite = SpriteUtility.GetSpriteInfo( null, name );
        if( targetSprite == null )
        {
            return;
        }

        // When the lookup gives an atlas, it replaces m_Atlas for this and later calls.
        if( targetSprite.atlas != null )
        {
            m_Atlas = targetSprite.atlas;
        }

        // 同じ名前がすでに登録されていたらそのインデックスを返す。なければ登録してからインデックスを返す
        if( true == m_CacheSpriteIndex.ContainsKey( name ) )
        {
            index = m_CacheSpriteIndex[name];
        }
        else
        {
            index = m_Atlas.GetIndexByName( name );
            if( index == -1 )
            {
                // A name that is not in the atlas leaves the sprite unchanged and is not cached.
                return;
            }
            m_CacheSpriteIndex.Add( name, index );
        }

        if( index != -1 )
        {
            m_Sprite.CancelLoad();
            m_Sprite.SetSprite( m_Atlas, index );
            m_Sprite.LoadDynamicSprite();
        }
    }

    private void SetTurnChangeSprite()
    {
        // The scale is applied on every call, before the texture switch.
        m_Sprite.scale  = textureScale;

        if( objManager.HasTurned )
        {
            if( useOffset )
            {
                m_Sprite.offset = turnedOffset;
            }

            SetSpriteFromName( turnedTextureName );
        }
        else
        {
            if( useOffset )
            {
                m_Sprite.offset = defaultOffset;
            }

            SetSpriteFromName( defaultTextureName );
        }
    }
}
