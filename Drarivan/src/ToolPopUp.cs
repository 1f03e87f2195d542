/*
 * Popup that shows one or five tool sprites together with an item count. Open lays out the first N
 * sprites, where N is the Type value, from the matching position list, hides the rest and plays
 * the opening animation. DragSprite then keeps only the first sprite visible. Close hides the
 * popup and returns every sprite to the five-sprite positions at unit scale.
 */
using System.Collections.Generic;
using UnityEngine;

public class ToolPopUp : MonoBehaviour
{
    public enum Type
    {
      /// <summary>
      /// These values also give how many sprites Open shows.
      /// </summary>
      SINGLE = 1,
      PENTA = 5,
    }

    [SerializeField]
    private List<Vector3> m_SpritePositionsSingle;   //スプライトの単数
    [SerializeField]
    private List<Vector3> m_SpritePositionsPenta;   //スプライトの複数
    [SerializeField]
    private exSprite m_Background;                   //背景
    [SerializeField]
    private Animation m_Animation;                   //アニメーション
    [SerializeField]
    private List<exSprite> m_Sprites;                //スプライト

    [SerializeField]
    private TextMeshHelper m_CountText;              //テキストカウンター
    [SerializeField]
    private exSpriteBorder m_CountBorder;            //カウンターの罫線
    
    // ツールポップアップを開く
    public void Open(Type type)
    {
        gameObject.SetActive(true);
        switch(type){
            case Type.PENTA:
                m_Background.scale = new Vector2(1.1f, 1.1f);
                // m_SpritePositionsPenta needs an entry for each of the first five sprites.
                for (int i = 0; i < m_Sprites.Count; ++i)
                {
                    if (i < (int)type)
                    {
                        m_Sprites[i].transform.localPosition = m_SpritePositionsPenta[i];
                        m_Sprites[i].transform.localScale = Vector3.one;
                        m_Sprites[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        m_Sprites[i].gameObject.SetActive(false);
                    }
                }
                break;
            case Type.SINGLE:
                m_Background.scale = new Vector2(0.9f, 0.9f);
                for (int i = 0; i < m_Sprites.Count; ++i)
                {
                    if (i < (int)type)
                    {
                        m_Sprites[i].transform.localPosition = m_SpritePositionsSingle[i];
                        m_Sprites[i].transform.localScale = Vector3.one;
                        m_Sprites[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        m_Sprites[i].gameObject.SetActive(false);
                    }
                }
                break;
            // Reached only by Type values cast from other numbers. Here the sprites keep whatever
            // state they already had.
            default:
                m_Background.scale = new Vector2(1.0f, 1.0f);
                break;
        }
        

        m_Animation.Play("OpenPopUp");
    }

    // 対象へスプライトを移動させる
    public void DragSprite()
    {
        for (int i = 0; i < m_Sprites.Count; ++i)
        {
            // Sprite 0 is the only one kept visible while dragging.
            if (i == 0)
            {
                m_Sprites[i].gameObject.SetActive(true);
            }
            else
            {
                m_Sprites[i].gameObject.SetActive(false);
            }
        }
    }
    
    // ツールポップアップを閉じる
    public void Close()
    {
        gameObject.SetActive(false);
        //スプライトを元に戻しておく
        for(int i = 0; i<m_Sprites.Count; ++i){
            // The five-sprite list is indexed for every sprite, so it must hold at least as many
            // entries as m_Sprites.
            m_Sprites[i].transform.localPosition = m_SpritePositionsPenta[i];
            m_Sprites[i].transform.localScale = Vector3.one;
        }
    }
    public void SetCount(ItemList item)
    {
        int count = PlayerController.GetItemCount(item);
        // The text comes from the UI controller's count formatter, and the border width is set
        // from the same count.
        m_CountText.SetText(UIController.GetItemCountText(count));
        m_CountBorder.width = (count <= 99) ? ((count <= 999) ? 70 : 100) : 90;
    }
}
