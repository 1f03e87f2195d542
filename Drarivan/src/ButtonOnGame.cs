/*
 * Passes a touch on to a configured receiver by sending the named message with the touch position,
 * then plays an optional tap animation.
 */
using UnityEngine;

public class ButtonOnGame : MonoBehaviour
{
	public enum TouchType{
		Begin,
		Ended
	}

    [SerializeField]
    private GameObject callbackObject = null;

    [SerializeField]
    private string method = null;

    [SerializeField]
    private AnimationClip tapAnimationClip = null;

    [SerializeField]
    private Animation animationObj = null;

	/// <summary>
	/// Tells callers which touch phase this button answers to; nothing in this class reads it.
	/// </summary>
	[SerializeField]
	public TouchType touchType = TouchType.Ended;

    public void Touch(Vector3 inputPosition)
    {
        // With no receiver or no method name, nothing happens, not even the animation.
        if (callbackObject == null || string.IsNullOrEmpty(method)){
            return;
        }

        callbackObject.SendMessage(method, inputPosition);

        // The clip plays only if the Animation component already holds a clip with the same name.
        if (tapAnimationClip != null && animationObj != null && animationObj[tapAnimationClip.name] != null){
            animationObj.Play(tapAnimationClip.name);
        }
    }
}
