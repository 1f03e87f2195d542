/*
 * Makes a tappable star that shrinks while pressed and springs back on release with an eased scale
 * tween, emitting particles whose spread grows the further the star had shrunk. Update polls
 * SimpleTapUtility each frame, and the camera it uses comes from the Inspector or from SetCamera.
 */
using UnityEngine;
using System.Collections;

public class Star : MonoBehaviour {
    [SerializeField]
    ParticleEmitter tapParticleEmitter;
    [SerializeField]
    Camera mainCamera;
    /// <summary>
    /// Captured in Awake as the emitter's configured random velocity. It is the ceiling that each
    /// release scales down from.
    /// </summary>
    Vector3 maxRndVelocity;
    [SerializeField]
    float minScale = 0.7f;
    [SerializeField]
    float scaleDownTime = 1f;
    [SerializeField]
    float backTime = 2f;
    [SerializeField]
    iTween.EaseType backEaseType = iTween.EaseType.easeOutElastic;
    SimpleTapUtility tapUtility = new SimpleTapUtility();

    public bool EnabledTap {
        set { tapUtility.EnabledTap = value; }
    }
    void Awake ()
    {
        // Awake runs before Start, so the full velocity is saved before any tap changes
        // rndVelocity.
        maxRndVelocity = tapParticleEmitter.rndVelocity;
    }
	// Use this for initialization
	void Start ()
    {
        if(null != mainCamera) {
            tapUtility.AddCamera(mainCamera);
        }
    }

    /// <summary>
    /// Only takes effect when no camera is assigned yet, so a camera set in the Inspector or by an
    /// earlier call is kept.
    /// </summary>
    public void SetCamera(Camera _cam)
    {
        if (null == mainCamera)
        {
            mainCamera = _cam;
            tapUtility.AddCamera(mainCamera);
        }
    }

    void _OnTapBegin() {
        // On an object tagged Opening, iTween.Stop() with no arguments stops every running iTween
        // in the scene before the new tween starts.
        if(tag == "Opening") {
            iTween.Stop();
        }
        iTween.ScaleTo(gameObject, Vector3.one * minScale, scaleDownTime);
    }
    private void _OnTapEnd() {
        if(tag == "Opening") {
            iTween.Stop();
        }

        var param = new Hashtable();
        param.Add("scale", Vector3.one);
        param.Add("time", backTime);
        param.Add("easetype", backEaseType);
        iTween.ScaleTo(gameObject, param);
        // InverseLerp(1, minScale, x) gives 0 at full size and 1 at minScale, clamped to that
        // range. For example, with minScale 0.7 and a release at scale 0.85, the factor is 0.5, so
        // particles get half the saved velocity. The scale is read right after the new tween is
        // started, so it reflects how far the star had shrunk when released.
        tapParticleEmitter.rndVelocity = maxRndVelocity * Mathf.InverseLerp(1f, minScale, gameObject.transform.localScale.x);
        tapParticleEmitter.Emit();
    }
	// Update is called once per frame
	void Update () {
        // Polls the tap state every frame. Setting EnabledTap passes the value on to the same
        // utility.
        tapUtility.CheckTouch();
    }
}
