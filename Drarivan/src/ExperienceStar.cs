/*
 * A world-space experience star. After its fade-out it spawns a UI star under the experience gauge
 * at the same screen position, telling it which item and how many points to add. Update waits for
 * the alpha animation to end, then calls SetUIStar, restores white and hides the object. SetUIStar
 * then recycles or destroys the star according to its flags.
 */
using UnityEngine;

public class ExperienceStar : MonoBehaviour
{
    public GameObject m_UIStarObj;
    [EnumProperty("ItemList")]
    public ItemListProperty m_GrowItem = (ItemListProperty)ItemList.WHEAT;
    public bool m_DestroySelfFlag = false;
    [System.NonSerialized]
    public bool m_Recycle = false;

    private EX2D_AlphaAnimation m_AlphaScript = null;
    /// <summary>
    /// A value of -1 means the item table's ExperiencePoint is used. SetAnotherExperience with any
    /// value of 0 or more overrides it.
    /// </summary>
    private int m_anotherExp = -1;

    private void Update()
    {
        // m_AlphaScript is set only by StartAlphaAnimation and cleared here, so the handoff
        // happens once per fade.
        if (m_AlphaScript != null && !m_AlphaScript.IsAnimate())
        {
            SetUIStar();
            m_AlphaScript = null;
            GetComponent<exSprite>().color = Color.white;
            gameObject.SetActive(false);
        }
    }

    private void StartAlphaAnimation()
    {
        exSprite sp = GetComponent<exSprite>();
        m_AlphaScript =
            GetComponent<EX2D_AlphaAnimation>();
        m_AlphaScript.SetAnimation(
            sp,
            EX2D_AlphaAnimation.AnimationType.FADE_OUT,
            0.05f);
    }
    public void SetAnotherExperience(int _exp)
    {
        m_anotherExp = _exp;
    }
    public void SetUIStar()
    {
        GameObject uiStar;
        UIExpStarAnimation starAnimation;
        uiStar = Object.Instantiate(m_UIStarObj);
        uiStar.transform.parent = UIController.sInstance.m_ExperienceGauge.transform;
        // Converts the world position to screen space with the main camera, then to UI-camera
        // world space at Z 0. Local Z is then forced to -6.
        Vector3 pos = GameController.sInstance.m_MainCamera.WorldToScreenPoint(transform.position);
        uiStar.transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(pos.x, pos.y, 0));
        uiStar.transform.localPosition = new Vector3(uiStar.transform.localPosition.x, uiStar.transform.localPosition.y, -6);
        starAnimation = uiStar.GetComponent<UIExpStarAnimation>();
        starAnimation.m_AddExpItem = GameController.sInstance.m_ItemList.Param[(int)m_GrowItem].ObjectName;
        if (m_anotherExp < 0)
        {
            starAnimation.m_AddExpPoint = GameController.sInstance.m_ItemList.Param[(int)m_GrowItem].ExperiencePoint;
        }
        else
        {
            starAnimation.m_AddExpPoint = m_anotherExp;
        }
        // The parent's name overrides both sources. Under "Crab(Clone)" the star gives 2 whatever
        // m_anotherExp is, and other names leave the value unchanged.
        if (transform.parent != null)
        {
            var name = transform.parent.name;
            switch (name)
            {
                case "Mole(Clone)":
                case "BigMole(Clone)":
                    starAnimation.m_AddExpPoint = 1;
                    break;
                case "Crab(Clone)":
                case "BigCrab(Clone)":
                    starAnimation.m_AddExpPoint = 2;
                    break;
                case "Fish(Clone)":
                case "BigFish(Clone)":
                    starAnimation.m_AddExpPoint = 3;
                    break;
            }
        }
        // m_Recycle is checked first, so a recycled star is never destroyed here even if
        // m_DestroySelfFlag is set.
        if (m_Recycle)
        {
            GameController.RecycleExpStar(this);
        }
        else if (m_DestroySelfFlag)
        {
            Object.Destroy(gameObject);
        }
    }
}
