/*
 * Tints a row of colour swatch sprites for one flower. It finds the flower's variety, gets the
 * items of that variety, then walks the serialized sprite slots in order. Each slot whose index is
 * below the number of colours gathered is shown and coloured; every later slot is hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FlowerColorPalette : MonoBehaviour
{
    [SerializeField]
    private List<exSprite> m_ColorSprites;

    public FlowerColorPalette()
    {
    }

    public void SetColor(ItemList item)
    {
        FlowerBedSettingsBase.VARIETY variety = FlowerBedSettings.FLOWER_MATERIAL[item].Variety;
        List<ItemList> itemList = FlowerBedSettingsUtil.I.GetTargetVariety(variety);
        //取得可能色
        List<Color> colors = new List<Color>();
        foreach (ItemList item_ in itemList)
        {
        }

        int seq=0;
        foreach (exSprite colorSprite in m_ColorSprites)
        {
            if (seq < colors.Count)
            {
                m_ColorSprites[seq].gameObject.SetActive(true);
                m_ColorSprites[seq].color = colors[seq];
            }
            else
            {
                m_ColorSprites[seq].gameObject.SetActive(false);
            }
            seq++;
        }
    }
}
