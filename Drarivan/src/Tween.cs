/*
 * Maps a progress value through Ease and interpolates from start to end. The delegate getters
 * capture the ease type, and the named helpers give fixed curves for direct calls. Any ease type
 * that Ease does not list falls back to linear.
 */
using UnityEngine;

/// <summary>
/// Easing functions by iTween ease type: each maps start, end and a 0..1 progress to a value.
/// </summary>
public static class Tween
{
	public delegate float EasingFunction(float start, float end, float value);
	public delegate Vector3 EasingFunctionVector3(Vector3 start, Vector3 end, float value);

	public static EasingFunction GetEasingFunction(iTween.EaseType type)
	{
		// Example: easeInQuad with s=0, e=10, v=0.5 gives the eased fraction 0.25, so the result
		// is 2.5.
		return (s, e, v) => s + (e - s) * Ease(type, v);
	}

	public static EasingFunctionVector3 GetEasingFunctionVector3(iTween.EaseType type)
	{
		return (s, e, v) => s + (e - s) * Ease(type, v);
	}

	public static float linear(float start, float end, float value) { return start + (end - start) * value; }
	public static Vector3 linear(Vector3 start, Vector3 end, float value) { return start + (end - start) * value; }
	public static Vector3 easeInOutQuad(Vector3 start, Vector3 end, float value) { return start + (end - start) * Ease(iTween.EaseType.easeInOutQuad, value); }
	public static float easeOutCubic(float start, float end, float value) { return start + (end - start) * Ease(iTween.EaseType.easeOutCubic, value); }
	public static float easeOutElastic(float start, float end, float value) { return start + (end - start) * Ease(iTween.EaseType.easeOutElastic, value); }
	/// <summary>
	/// Computed directly, not through Ease. Example: value 0.5 gives -0.5 × (cos(π/2) - 1) = 0.5.
	/// </summary>
	public static float easeInOutSine(float start, float end, float value) { return start + (end - start) * -0.5f * (Mathf.Cos(Mathf.PI * value) - 1f); }

	/// <summary>
	/// Eased fraction for a progress t in 0..1; easeOutBack and easeOutElastic overshoot 1 on the way.
	/// </summary>
	static float Ease(iTween.EaseType type, float t)
	{
		switch (type)
		{
			case iTween.EaseType.easeInQuad: return t * t;
			// Both halves give 0.5 at t=0.5 (2 × 0.25 and 1 - 2 × 0.25), so the curve has no jump.
			case iTween.EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			case iTween.EaseType.easeInCubic: return t * t * t;
			case iTween.EaseType.easeOutCubic: t -= 1f; return t * t * t + 1f;
			case iTween.EaseType.easeInOutQuart: return t < 0.5f ? 8f * t * t * t * t : 1f - 8f * Mathf.Pow(1f - t, 4f);
			case iTween.EaseType.easeInOutQuint: return t < 0.5f ? 16f * Mathf.Pow(t, 5f) : 1f - 16f * Mathf.Pow(1f - t, 5f);
			// At t=0, t becomes -1 and the formula gives -1 + 1 = 0. At t=1 it gives 1. In between
			// it rises above 1 before settling.
			case iTween.EaseType.easeOutBack: { const float s = 1.70158f; t -= 1f; return t * t * ((s + 1f) * t + s) + 1f; }
			case iTween.EaseType.easeOutElastic:
				// The end points and anything outside them return exactly 0 or 1, clamped.
				if (t <= 0f || t >= 1f) return Mathf.Clamp01(t);
				return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * (2f * Mathf.PI) / 0.3f) + 1f;
			default: return t;
		}
	}
}
