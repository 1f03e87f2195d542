/*
 * Drives a looping tutorial demo on a legacy Animation component. Play picks a clip by name,
 * records the hand's starting pose, appends an event at the clip's end and starts playback; that
 * event calls OnFinishAnimation, which resets the scene and plays again. The first completion also
 * turns on the tutorial's close button. Subclasses extend the reset step to restore their own
 * objects, and use the shared helpers for the hand tap, the popup, item icons, spawned item
 * animations and short animal jumps. Spawned objects and registered animals are kept in lists so
 * that each reset can destroy or reposition them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The Animation this attribute guarantees holds the clip that Play looks up by name and the end
/// event that keeps the loop going.
/// </summary>
[RequireComponent(typeof(Animation))]
public class TutorialAnimeBase : MonoBehaviour
{
    /// <summary>
    /// Hand pose captured in Play and restored on every reset; until Play runs these are zero
    /// position, unit scale and no rotation.
    /// </summary>
    private Vector3 defaultHandPosition = Vector3.zero;
    private Vector3 defaultHandScale = Vector3.one;
    private Quaternion defaultHandRotate = Quaternion.identity;
    [SerializeField]
    protected GameObject handImage = null;

    [SerializeField]
    protected GameObject popup = null;

    [SerializeField]
    protected GameObject itemIcon = null;

    [SerializeField]
    protected GameObject itemIconOnpopup = null;

    /// <summary>
    /// Makes the close button switch on only after the first full run, not on every loop.
    /// </summary>
    bool alreadyFinished = false;

    /// <summary>
    /// Objects spawned during one run; ResetAnimation destroys them and empties the list.
    /// </summary>
    private List<GameObject> deleteObjectWhenReset = new List<GameObject>();

    [SerializeField]
    UseItemAnimation useItemAnimePrefab = null;


    /// <summary>
    /// Spawns an item-use animation under parent at a world position and registers it so the next
    /// reset removes it.
    /// </summary>
    protected void CreateUseItemAnimation(Vector3 position, ItemList item, Transform parent)
    {
        // ItemAnimationの開始位置は子供の位置にあるのでその補正を加える
        position += new Vector3(0, 218.75f, -2);

        // The animation is created at the origin and parented before its world position is set, so
        // the local position read two lines below is relative to parent.
        var itemAnime = UseItemAnimation.Instantiate(useItemAnimePrefab, item, Vector3.zero, 0);
        itemAnime.transform.parent = parent;
        itemAnime.transform.position = position;
        // m_lastPositionY is set 156.25 below the instance's local y; for example, a local y of
        // 400 gives 243.75.
        itemAnime.m_lastPositionY = itemAnime.transform.localPosition.y - 156.25f;

        deleteObjectWhenReset.Add(itemAnime.gameObject);
    }

    protected virtual void Awake()
    {
        if (popup)
        {
            popup.SetActive(false);
            popup.transform.localScale = Vector3.zero;
        }

        // Hides every sibling of the hand image under its parent and makes sure the parent itself
        // is active, so only the hand shows at start.
        if (handImage)
        {
            var enumerator = handImage.transform.parent.GetEnumerator();
            while (enumerator.MoveNext() != false)
            {
                Transform p = (Transform)enumerator.Current;
                if (p != handImage.transform)
                {
                    p.gameObject.SetActive(false);
                }
            }
            handImage.transform.parent.gameObject.SetActive(true);
        }

        if (itemIcon)
        {
            itemIcon.SetActive(false);
        }
        // The icon on the popup starts visible; ShowItemIcon later swaps it for itemIcon.
        if (itemIconOnpopup)
        {
            itemIconOnpopup.SetActive(true);
        }
    }

    /// <summary>
    /// Reached through the AnimationEvent that Play adds at the clip's end, by function name.
    /// Resetting and replaying here makes the demo loop without end.
    /// </summary>
    protected virtual void OnFinishAnimation()
    {
        if (!alreadyFinished)
        {
            alreadyFinished = true;
            TutorialController.ActiveCloseButton();
        }

        ResetAnimation();
        GetComponent<Animation>().Play();
    }

    /// <summary>
    /// Returns the scene to its starting state for a fresh run. It reads animeState, so it must not
    /// run before Play has found a state; Play and the end event only reach it after that.
    /// </summary>
    protected virtual void ResetAnimation()
    {
        if (popup != null)
        {
            popup.SetActive(false);
        }

        if(itemIcon != null)
        {
            itemIcon.SetActive(false);
        }
        if (itemIconOnpopup)
        {
            itemIconOnpopup.SetActive(true);
        }

        // Rewinds the clip that Play selected.
        animeState.time = 0;
        if (handImage)
        {
            var handTransform = handImage.transform;
            handTransform.localPosition = defaultHandPosition;
            handTransform.localScale = defaultHandScale;
            handTransform.localRotation = defaultHandRotate;
        }

        // Destroys the item animations spawned during the run, then clears the list so they are
        // not destroyed twice.
        foreach (var obj in deleteObjectWhenReset)
        {
            Destroy(obj);
        }
        deleteObjectWhenReset.Clear();

        // Runs last, so stopping all coroutines also halts any jump that would otherwise keep
        // moving an animal after its position is restored.
        ResetAnimalPosition();
    }

    /// <summary>
    /// Set by Play; it stays null until Play runs, and also when the name is not found.
    /// </summary>
    AnimationState animeState;

    public void Play(TutorialBase tutorial, string animeName)
    {
        // The state is stored before the null check; on a missing name the method logs and returns
        // without capturing, resetting or playing anything.
        AnimationState state = GetComponent<Animation>()[animeName];
        this.animeState = state;

        if (state == null)
        {
            Debug.LogError("指定されたアニメ'" + animeName + "'がありません");
            return;
        }

        // The hand pose is captured before ResetAnimation so the first reset keeps the pose set in
        // the scene.
        if (handImage)
        {
            var handTransform = handImage.transform;
            this.defaultHandPosition = handTransform.localPosition;
            this.defaultHandScale = handTransform.localScale;
            this.defaultHandRotate = handTransform.localRotation;
        }

        // Fires OnFinishAnimation at the clip's full length. Each call to Play appends another
        // such event to the clip.
        AnimationEvent animationEvent = new AnimationEvent();
        animationEvent.time = state.length;
        animationEvent.stringParameter = "OnFinishAnimation";
        animationEvent.functionName = "OnFinishAnimation";
        GetComponent<Animation>().GetClip(animeName).AddEvent(animationEvent);

        ResetAnimation();
        // Play() without a name starts the component's default clip.
        GetComponent<Animation>().Play();
    }


    /// <summary>
    /// Parallel lists: animalList[i] pairs with animalStartPosition[i], and i is the index that
    /// JumpAnimal takes.
    /// </summary>
    List<GameObject> animalList = new List<GameObject>();
    List<Vector3> animalStartPosition = new List<Vector3>();
    /// <summary>
    /// The order of registration sets the index that JumpAnimal and the subclasses' Action(i) use.
    /// </summary>
    protected void AddAnimalJumpTarget(GameObject obj)
    {
        animalList.Add(obj);
        animalStartPosition.Add(obj.transform.localPosition);
    }
    private void ResetAnimalPosition()
    {
        for (int i = 0; i < animalList.Count; i++)
        {
            animalList[i].transform.localPosition = animalStartPosition[i];
        }
        this.StopAllCoroutines();
    }
    protected void JumpAnimal(int i)
    {
        StartCoroutine(_JumpAnimal(i));
    }

    /// <summary>
    /// t rises by 3 per second, so a jump lasts about a third of a second. The animal moves up one
    /// local unit while t &lt; 0.5 and comes back down after that. For example, at t = 0.25 it is
    /// 0.5 up on the way up, and at t = 0.75 it is 0.5 up on the way down.
    /// </summary>
    IEnumerator _JumpAnimal(int i)
    {
        float t = 0;
        var trans = animalList[i].transform;
        var start = trans.localPosition;
        var end = start + Vector3.up;
        while (t < 1.0f)
        {
            t += Time.deltaTime * 3.0f;
            if (t < 0.5f)
            {
                trans.localPosition = Vector3.Lerp(start, end, t + t);
            }
            else
            {
                trans.localPosition = Vector3.Lerp(end, start, (t - 0.5f) * 2f);
            }
            // WaitForSeconds(0) resumes on a later frame, giving one step per frame.
            yield return new WaitForSeconds(0);
        }
        // The last step can overshoot t = 1, so the animal is snapped back to its exact start.
        trans.localPosition = start;
    }

    /// <summary>
    /// Plays the hand's "Tap" clip forward from its first frame. UnTap plays the same clip backward
    /// from its end.
    /// </summary>
    public void Tap()
    {
        var state = handImage.GetComponent<Animation>()["Tap"];
        state.speed = 1;
        state.normalizedTime = 0;
        handImage.GetComponent<Animation>().Play("Tap");
    }

    public void UnTap()
    {
        var state = handImage.GetComponent<Animation>()["Tap"];
        state.speed = -1;
        state.normalizedTime = 1;
        handImage.GetComponent<Animation>().Play("Tap");
    }

    /// <summary>
    /// Sample applies the clip's first pose in the same frame the popup is activated. Two sound
    /// effects play together with it.
    /// </summary>
    public void OpenPopup()
    {
        popup.SetActive(true);
        popup.GetComponent<Animation>().Play("OpenPopUp");
        popup.GetComponent<Animation>().Sample();

        SoundManager.GetInstance().Play(SoundManager.SE.BarnEnter);
        SoundManager.GetInstance().Play(SoundManager.SE.PatchTap);
    }

    public void ClosePopup()
    {
        popup.SetActive(false);
    }

    /// <summary>
    /// Swaps the popup's icon for the standalone item icon.
    /// </summary>
    public void ShowItemIcon()
    {
        if(itemIcon)
        {
            itemIcon.SetActive(true);
        }
        if (itemIconOnpopup)
        {
            itemIconOnpopup.SetActive(false);
        }
        SoundManager.GetInstance().Play(SoundManager.SE.PopUpTap);
    }

    public void HideItemIcon()
    {
        itemIcon.SetActive(false);
    }
}
