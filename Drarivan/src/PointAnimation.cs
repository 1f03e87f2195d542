/*
 * Flies a point star from a given position to a random spot below it, then shakes the UI and plays
 * a sound. Init is called on a template and spawns a configured copy. Play drives the copy with an
 * iTween value from 0 to 1, calling _StarAnimation on each step and _Finish at the end.
 */
using UnityEngine;
using System.Collections;
using System;

public class PointAnimation : MonoBehaviour
{
    [SerializeField]
    private float m_AnimationTime;
    private Vector3 m_FirstPos;
    private Vector3 m_EndPos;
    private Action m_Callback;

    public void Init(Transform parent, Vector3 pos, int count, Action callback = null)
    {
        // Init sets up the clone's fields, not the template's own. The clone is placed one unit in
        // front of the parent on z.
        GameObject pointAnimation = Instantiate(this.gameObject);
        pointAnimation.SetParent(parent);
        pointAnimation.transform.position = new Vector3(pos.x, pos.y, parent.position.z - 1);

        PointAnimation setting = pointAnimation.GetComponent<PointAnimation>();
        setting.m_FirstPos = pointAnimation.transform.localPosition;
        setting.m_EndPos =  new Vector3(UnityEngine.Random.Range(-0.8f, 0f), -2f, -1f);
        setting.m_Callback = callback;

        // Each count step adds 0.1 s of delay, so stars spawned with counts 0, 1 and 2 start at 0,
        // 0.1 and 0.2 s.
        setting.Play(count * 0.1f);
    }

    private void Play(float delay)
    {
        // iTween calls onupdate and oncomplete by method name, so renaming _StarAnimation or
        // _Finish breaks the animation.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f,
                                                              "time", 0.7f,
                                                              "delay", delay,
                                                              "easetype", "easeInQuad",
                                                              "onupdate", "_StarAnimation",
                                                              "oncomplete", "_Finish"));
    }

    private void _StarAnimation(float time)
    {
        PointAnimation setting = GetComponent<PointAnimation>();
        setting.transform.localPosition = Vector3.Slerp(setting.m_FirstPos, setting.m_EndPos, time);
    }

    private void _Finish()
    {
        PointAnimation setting = GetComponent<PointAnimation>();

        // 揺れ演出と音
        iTween.ShakePosition(transform.parent.parent.gameObject, iTween.Hash("amount", new Vector3(30, 30, 0), "time", 0.3f));
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.ShopExperience, 0.4f, -1);

        setting.transform.Find("StarParticle").GetComponent<ParticleEmitter>().emit = false;
        setting.transform.Find("Point").GetComponent<exSprite>().color = Color.clear;


        if (setting.m_Callback != null)
        {
            setting.m_Callback();
        }
        
        // The object is removed 3 s later rather than at once; the Point sprite is already cleared
        // and particle emission stopped.
        StartCoroutine(_DestroyThis());
    }

    private IEnumerator _DestroyThis()
    {
        yield return new WaitForSeconds(3);
        Destroy(this.gameObject);
    }
}
