/*
 * Animates a sprite's colour and scale relative to base values captured in Awake. Blinking colour
 * and pulsing scale are two independent back-and-forth effects that Update runs once SetBlinking
 * or SetScaling switches them on. Fadein and Fadeout use iTween to drive _Set from 0 to 1 or from
 * 1 to 0, lowering alpha while enlarging the sprite. Only the fade-out deactivates the object when
 * it completes.
 */
using UnityEngine;

public class CircleFadeout : MonoBehaviour
{
	exSprite sprite;
	Vector2 scale;
	Color color;

    [SerializeField]
	float fadeoutTime;
    [SerializeField]
	float fadeoutScale;

    [SerializeField]
	Color blinkingColorBegin;
    [SerializeField]
	Color blinkingColorEnd;
    [SerializeField]
	float movingScaleRateBegin;
    [SerializeField]
	float movingScaleRateEnd;

    bool blinking;
    float blinkingProgress;
    float blinkingTurnTime;

    bool scaling;
    float scalingProgress;
    float scalingTurnTime;




	void Awake()
	{
		sprite = GetComponent<exSprite>();
		color = sprite.color;
		scale = sprite.scale;
	}


    void Update()
    {
        if (blinking) _UpdateBlinking();
        if (scaling) _UpdateScale();
    }


    void _UpdateBlinking()
    {
        // The sign of blinkingTurnTime holds the direction: a positive value moves progress up
        // towards 1 and a negative value moves it down to 0, and each clamp flips the sign. With
        // turnTime 0.5 the stored value is 0.25, so progress climbs from 0 to 1 in 0.25 s and
        // falls back in another 0.25 s.
        blinkingProgress += Time.deltaTime / blinkingTurnTime;

        Debug.Log(blinkingProgress);

        if (blinkingTurnTime > 0.0f)
        {
            if (blinkingProgress > 1.0f)
            {
                blinkingProgress = 1.0f;
                blinkingTurnTime = -blinkingTurnTime;
            }
        }
        else
        {
            if (blinkingProgress < 0.0f)
            {
                blinkingProgress = 0.0f;
                blinkingTurnTime = -blinkingTurnTime;
            }
        }

        sprite.color = color * _GetBlinkingColor();
    }




    void _UpdateScale()
    {
        // Same ping-pong scheme as the blinking: the sign of scalingTurnTime decides whether
        // progress rises or falls.
        scalingProgress += Time.deltaTime / scalingTurnTime;
        if (scalingTurnTime > 0.0f)
        {
            if (scalingProgress > 1f)
            {
                scalingProgress = 1f;
                scalingTurnTime = -scalingTurnTime;
            }
        }
        else
        {
            if (scalingProgress < 0f)
            {
                scalingProgress = 0f;
                scalingTurnTime = -scalingTurnTime;
            }
        }

        sprite.scale = scale * _GetMovingScaleRate();
    }




    public void SetBlinking(bool on, float turnTime = 0.5f)
    {
        if (blinking == on) return;
        blinking = on;
        // Half the turn time is stored, since one full turn goes up and back. A call with an
        // unchanged state returns early and keeps the old timing.
        blinkingTurnTime = turnTime * 0.5f;
        if (!on) sprite.color = color;
    }




    public void SetScaling(bool on, float turnTime = 0.5f)
    {
        if (scaling == on) return;
        scaling = on;
        scalingTurnTime = turnTime * 0.5f;
        if (!on) sprite.scale = scale;
    }




    Color _GetBlinkingColor()
    {
        return Color.Lerp(blinkingColorBegin, blinkingColorEnd, blinkingProgress);
    }




    float _GetMovingScaleRate()
    {
        return Mathf.Lerp(movingScaleRateBegin, movingScaleRateEnd, scalingProgress);
    }




    public void Fadein()
	{
		gameObject.SetActive(true);
		iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "onupdatetarget", gameObject, "onupdate", "_Set", "time", fadeoutTime));
	}


	public void Fadeout()
	{
		// The current scale, which may include a scaling pulse, becomes the base that _Set
		// enlarges during the fade-out. Fadein reuses whatever base was captured last.
		scale = sprite.scale;

		iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "onupdatetarget", gameObject, "onupdate", "_Set", "oncomplete", "_OnCompleted", "time", fadeoutTime));
	}


	void _Set(float a)
	{
		Color currentColor = color;
		currentColor.a *= a;
        if (blinking) currentColor *= _GetBlinkingColor();
		sprite.color = currentColor;

		// The factor grows as alpha falls. With fadeoutScale 0.5, a=1 gives 1 and a=0 gives 1.5.
		float currentScale = fadeoutScale * (1f - a) + 1f;
		sprite.scale = scale * currentScale;
	}


	void _OnCompleted()
	{
		gameObject.SetActive(false);
	}
}
