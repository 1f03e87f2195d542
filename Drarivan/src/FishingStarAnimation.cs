/*
 * Flies a star from the game world into the fishing gauge's cat icon. SetUp moves the object under
 * the icon, converts its position from the main camera to the UI camera, destroys its old parent
 * and starts _Routine. The routine slerps it toward the icon, then hides it, plays a sound, shakes
 * the icon and destroys itself two seconds later.
 */
using UnityEngine;
using System.Collections;

public class FishingStarAnimation : MonoBehaviour {
    private GameObject parentGameStar;
    private Vector3 startPos;
    private float positionRate;
    private Vector3 goalPos = new Vector3(0, 0, -1);
    [SerializeField]
    private float speed = 0.01f;

	public void SetUp()
	{
        parentGameStar = transform.parent.gameObject;

        // The move under the icon has to happen before Destroy(parentGameStar) below, because
        // destroying a parent also destroys its children.
        gameObject.SetParent(GameObject.Find("UI").transform.FindChild("UIFishingFight/FishGauge/CatIcon"));
        Vector3 pos = GameController.sInstance.m_MainCamera.WorldToScreenPoint(transform.position);
        transform.position = UIController.sInstance.m_UICamera.ScreenToWorldPoint(new Vector3(pos.x, pos.y, 0));
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
        startPos = transform.localPosition;
        gameObject.SetActive(true);
        Destroy(parentGameStar);
        StartCoroutine(_Routine());
	}

    private void OnDisable()
    {
        Destroy(gameObject);
    }

    private IEnumerator _Routine()
    {
        // Vector3.Slerp clamps t to 1, so once positionRate passes 1 the star sits on goalPos and
        // the loop ends; with speed 0.01 that takes about 100 frames.
        while (Vector3.Distance(transform.localPosition, goalPos) > 0.1f)
        {
            transform.localPosition = Vector3.Slerp(startPos, goalPos, positionRate);
            positionRate += speed;
            yield return null;
        }

        _Hide();
        _PlaySound();
        iTween.ShakePosition(transform.parent.gameObject, iTween.Hash("amount", new Vector3(20, 20, 0), "time", 0.3f));

        yield return new WaitForSeconds(2);
        Destroy(gameObject);
    }

    private void _Hide()
    {
        GetComponent<exSprite>().enabled = false;
        transform.FindChild("spark").GetComponent<ParticleEmitter>().emit = false;
    }

    private void _PlaySound()
    {
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.ExperienceEnter, -1);
    }
}
