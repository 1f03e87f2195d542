/*
 * Fishing-battle tutorial demo that sets the comment text from localized string keys and spawns
 * hit effects over the tutorial fish. Each effect clones a template from Field/HitEffectObjects,
 * places it just in front of the fish, parents it under Field/HitEffectBox, and uses iTween to
 * move it upward and spin it. When the rotation tween ends, iTween sends _SetUIStar or
 * _FadeOutStar to this object, depending on whether the clone contains a FishingStarAnimation.
 * DestroyHitEffect clears the box.
 */
using UnityEngine;

public class TutorialAnime_FightFish : TutorialAnimeBase
{
    [SerializeField]
    Transform m_Hand = null;

    [SerializeField]
    GameObject  m_TutorialFish = null;

    [SerializeField]
    TextMeshHelper m_CommentText = null;

    protected override void Awake()
    {
        base.Awake();
        m_CommentText.text = GameString.GetString("FISHINGBATTLETUTORIALCOMMENT1");
    }

    protected override void ResetAnimation()
    {
        // A reset shows the fish again and goes back to the first comment.
        base.ResetAnimation();

        m_TutorialFish.SetActive(true);
        m_CommentText.text = GameString.GetString("FISHINGBATTLETUTORIALCOMMENT1");
    }

    public void ShowText1()
    {
        m_CommentText.text = GameString.GetString("FISHINGBATTLETUTORIALCOMMENT1");
    }

    public void ShowText2()
    {
        m_CommentText.text = GameString.GetString("FISHINGBATTLETUTORIALCOMMENT2");
    }

    /// <summary>
    /// Clones the StarBig template once and sends it toward a point 100 units above the fish while
    /// it turns to z = 361.
    /// </summary>
    public void CreateBigHitEffect()
    {
        GameObject prefab = null;
        Transform root = this.transform.FindChild("Field/HitEffectBox");
        System.Collections.Generic.List<GameObject> starList = new System.Collections.Generic.List<GameObject>();
        System.Collections.Generic.List<Vector3> posList = new System.Collections.Generic.List<Vector3>();
        // Uses the fish's world position moved one unit toward the camera on z.
        Vector3 posCT = m_TutorialFish.transform.position + new Vector3(0.0f, 0.0f, -1.0f);

        float deg = 361.0f;

        prefab = this.transform.FindChild("Field/HitEffectObjects/StarBig").gameObject;
        starList.Add(GameObject.Instantiate(prefab));
        posList.Add((posCT) + new Vector3(0,100,0));

        for (int i = 0; i < starList.Count; i++)
        {
            starList[i].transform.position = posCT;
            starList[i].SetParent(this.transform.FindChild("Field/HitEffectBox"));
            starList[i].transform.localScale = Vector3.one;
            _SetMoveAnimation(starList[i], posList[i], deg);
        }
    }

    /// <summary>
    /// Same flow as CreateBigHitEffect, with the Batsu template and a final z rotation of 360.
    /// </summary>
    public void CreateBatsuHitEffect()
    {
        GameObject prefab = null;
        Transform root = this.transform.FindChild("Field/HitEffectBox");
        System.Collections.Generic.List<GameObject> starList = new System.Collections.Generic.List<GameObject>();
        System.Collections.Generic.List<Vector3> posList = new System.Collections.Generic.List<Vector3>();
        Vector3 posCT = m_TutorialFish.transform.position + new Vector3(0.0f, 0.0f, -1.0f);

        float deg = 360.0f;

        prefab = this.transform.FindChild("Field/HitEffectObjects/Batsu").gameObject;
        starList.Add(GameObject.Instantiate(prefab));
        posList.Add((posCT) + new Vector3(0,100,0));

        for (int i = 0; i < starList.Count; i++)
        {
            starList[i].transform.position = posCT;
            starList[i].SetParent(this.transform.FindChild("Field/HitEffectBox"));
            starList[i].transform.localScale = Vector3.one;
            _SetMoveAnimation(starList[i], posList[i], deg);
        }
    }

    public void DestroyHitEffect()
    {
        // Destroys every child of the box, including effects whose tweens are still running.
        foreach (Transform child in this.transform.FindChild("Field/HitEffectBox"))
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Moves obj to endPos over 0.3 s with an elastic ease, and rotates its z to deg over the same
    /// time, after the same optional delay.
    /// </summary>
    void _SetMoveAnimation(GameObject obj, Vector3 endPos, float deg, float delay = 0.0f)
    {
        iTween.MoveTo(obj, iTween.Hash("position", endPos, "time", 0.3f, "delay", delay, "easetype", "easeOutElastic"));

        GameObject uiship = null;
        // Searches inactive children as well; if several match, the last one found is used.
        foreach (FishingStarAnimation star in obj.GetComponentsInChildren<FishingStarAnimation>(true))
        {
            uiship = star.gameObject;
        }
        if (uiship != null)
        {
            // The completion message carries the child that holds FishingStarAnimation; the branch
            // below passes the effect itself.
            iTween.RotateTo(obj, iTween.Hash("z", deg, "time", 0.3f, "delay", delay, "easetype", "easeOutBack", "oncomplete", "_SetUIStar", "oncompletetarget", this.gameObject, "oncompleteparams", uiship));
        }
        else
        {
            iTween.RotateTo(obj, iTween.Hash("z", deg, "time", 0.3f, "delay", delay, "easetype", "easeOutBack", "oncomplete", "_FadeOutStar", "oncompletetarget", this.gameObject, "oncompleteparams", obj));
        }
    }
}
