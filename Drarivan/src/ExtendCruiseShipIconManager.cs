/*
 * Picks a cruise ship icon from the ship's current level and loads it dynamically, keeping the
 * renderer hidden until the texture is ready. SetIcon, also reached through UISet, chooses the
 * sprite name and scale and starts the load. Update turns the renderer back on once loading and
 * blitting are complete. DissableButton switches off the collider and ButtonManager when they are
 * present.
 */
using UnityEngine;

public class ExtendCruiseShipIconManager : MonoBehaviour
{
    public exSprite m_ExtendCruiseShipIcon;

    public static Vector2[] ExtendCruiseShipIconScale = new Vector2[]
    {
        new Vector2(2.0f, 2.0f),
        new Vector2(2.0f, 2.0f),
        new Vector2(2.0f, 2.0f),
        new Vector2(2.0f, 2.0f),
        new Vector2(2.0f, 2.0f)
    };

    /**
* @brief UI表示セット系をまとめて行う処理
* @detail 新宿島など誘致操作の際を意識しまとめて処理している
*/
    public void UISet()
    {
        this.SetIcon();
    }

    /**
     * @brief ボタン無効化
     */
    public void DissableButton()
    {
        Collider collider = this.GetComponent<Collider>();
        if (collider != null)
        {
            collider.enabled = false;
        }

        var bm = this.GetComponent<ButtonManager>();
        if (bm != null)
        {
            bm.enabled = false;
        }
    }

    /**
     * @brief 非表示設定
     */
    public void SetHide()
    {
    }

    void Update()
    {
        exSprite icon = m_ExtendCruiseShipIcon;
        // Checked only on frames whose count is divisible by 3, such as 30 but not 31; the
        // renderer is switched on only here, while SetIcon switches it off.
        if (Time.frameCount % 3 == 0
        && icon.IsLoadComplete()
        && DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(icon))
        {
            //テクスチャが書き込み完了した場合
            icon.GetComponent<Renderer>().enabled = true;
        }
    }

    /**
     * @brief ステージの状況と購入状況に応じた表示へ変更
     */
    public void SetIcon()
    {
        CruiseShipInfo.KIND nCruiseShipLevel = MapController.GetCruiseShipLevel(1);

        Vector2 scale = Vector2.one;
        // NONE maps to index 0 and other levels map to their enum value, which must stay below the
        // five entries of ExtendCruiseShipIconScale.
        int levelIndex = nCruiseShipLevel != CruiseShipInfo.KIND.NONE ? (int)nCruiseShipLevel : 0;

        string iconName = string.Empty;
        switch (nCruiseShipLevel)
        {
            // NONE and LEVEL_01 share one icon, as do LEVEL_04 and LEVEL_05; any other value
            // leaves the name empty.
            case CruiseShipInfo.KIND.NONE:
            case CruiseShipInfo.KIND.LEVEL_01:
                iconName = "secondship1_2_item";
                break;
            case CruiseShipInfo.KIND.LEVEL_02:
                iconName = "secondship1_item";
                break;
            case CruiseShipInfo.KIND.LEVEL_03:
                iconName = "secondship2_item";
                break;
            case CruiseShipInfo.KIND.LEVEL_04:
                iconName = "secondship3_item";
                break;
            case CruiseShipInfo.KIND.LEVEL_05:
                iconName = "secondship3_item";
                break;
        }

        exSprite icon = m_ExtendCruiseShipIcon;
        exAtlas atlas = icon.atlas;
        icon.scale = ExtendCruiseShipIconScale[levelIndex];
        // Any pending load is cancelled before the sprite is switched, and the renderer is then
        // disabled so the texture stays hidden until Update re-enables it.
        icon.CancelLoad();
        icon.SetSprite(atlas, atlas.GetIndexByName(iconName));
        icon.LoadDynamicSprite();
        
        icon.GetComponent<MeshRenderer>().enabled = false;
    }
}
