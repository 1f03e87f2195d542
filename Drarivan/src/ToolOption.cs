/*
 * Shows two tool sprites for a chosen item, loading them on demand and keeping each hidden until
 * it has loaded. ToolOptionSpriteSet picks the tool sprite for both slots and requests any load
 * still needed. Update then switches each renderer on or off every frame by its load state.
 * ToolOptionScale sizes both slots alike.
 */
using UnityEngine;

public class ToolOption : MonoBehaviour {
    /// <summary>
    /// Both slots must be assigned, since every method uses them without a null check.
    /// </summary>
    public exSprite m_ToolOption1;
    public exSprite m_ToolOption2;

    /// <summary>
    /// Each sprite is rendered only once its dynamic load is complete, so blank sprites are never
    /// drawn.
    /// </summary>
    void Update () {
        // Checked every frame, so each renderer follows the load state without any callback from
        // the loader.
        if(!m_ToolOption1.IsLoadComplete()){
            m_ToolOption1.GetComponent<Renderer>().enabled = false;
        }else{
            m_ToolOption1.GetComponent<Renderer>().enabled = true;
        }
        if(!m_ToolOption2.IsLoadComplete()){
            m_ToolOption2.GetComponent<Renderer>().enabled = false;
        }else{
            m_ToolOption2.GetComponent<Renderer>().enabled = true;
        }

    }

    /// <summary>
    /// The 10-pack items show the single tool's sprite on both slots. Any other item leaves the
    /// sprites unchanged.
    /// </summary>
    public void ToolOptionSpriteSet(ItemList item){
        if(item == ItemList.AX10){
            SpriteUtility.SetItemSprite3(m_ToolOption1, ItemList.AX, ItemMaterialType.Default);
            SpriteUtility.SetItemSprite3(m_ToolOption2, ItemList.AX, ItemMaterialType.Default);
            // A load is requested only while the sprite is incomplete, and Update reveals it once
            // loading finishes.
            if(!m_ToolOption1.IsLoadComplete()){
                m_ToolOption1.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.MIDDLE);
            }
            if(!m_ToolOption2.IsLoadComplete()){
                m_ToolOption2.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.MIDDLE);
            }
        }else if(item == ItemList.PICKAX10){
            SpriteUtility.SetItemSprite3(m_ToolOption1, ItemList.PICKAX, ItemMaterialType.Default);
            SpriteUtility.SetItemSprite3(m_ToolOption2, ItemList.PICKAX, ItemMaterialType.Default);
            if(!m_ToolOption1.IsLoadComplete()){
                m_ToolOption1.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.MIDDLE);
            }
            if(!m_ToolOption2.IsLoadComplete()){
                m_ToolOption2.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.MIDDLE);
            }
        }
    }

    /// <summary>
    /// Both slots receive the same scale value.
    /// </summary>
    public void ToolOptionScale( Vector2 scale){
        m_ToolOption1.scale = scale;
        m_ToolOption2.scale = scale;
    }
}
