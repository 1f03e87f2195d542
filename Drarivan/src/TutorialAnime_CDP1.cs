/*
 * Shows an icon sprite that loads asynchronously into a dynamic atlas, keeping its renderer off
 * until both the load and the blit have finished.
 */
using UnityEngine;

public class TutorialAnime_CDP1 : TutorialAnimeBase
{
    [SerializeField]
    exSprite m_Icon = null;

    protected override void Awake()
    {
        base.Awake();

        // If no sprite info exists for the icon's texture name, the icon is left as the scene set
        // it up.
        SpriteUtility.SpriteInfo spriteInfo = SpriteUtility.GetSpriteInfo(m_Icon, m_Icon.textureName);

        if (spriteInfo == null)
        {
            return;
        }

        m_Icon.loadAsync = true;
        m_Icon.dynamicAtlasAutoLoad = false;
        m_Icon.CancelLoad();
        m_Icon.SetSprite(spriteInfo.atlas, spriteInfo.index);
        m_Icon.GetComponent<MeshRenderer>().enabled = false;
        m_Icon.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.LOW);
    }

    void Update()
    {
        // Checked every frame: the renderer shows only once loading is complete and
        // NotifyBlitComplete returns true, and is hidden in every other case.
        if (m_Icon.IsLoadComplete())
        {
            if (DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_Icon) == true)
            {
                m_Icon.GetComponent<MeshRenderer>().enabled = true;
            }
            else
            {
                m_Icon.GetComponent<MeshRenderer>().enabled = false;
            }
        }
        else
        {
            m_Icon.GetComponent<MeshRenderer>().enabled = false;
        }
    }

    protected override void ResetAnimation()
    {
        base.ResetAnimation();
    }

}
