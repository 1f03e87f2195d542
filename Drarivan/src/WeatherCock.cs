/// <summary>
/// 風見鶏のデコパーツ
/// </summary>
using UnityEngine;
using System.Collections;

/// <summary>
/// Turns the object around Y in bursts of random wind, each followed by a random pause.
/// </summary>
public class WeatherCock : MonoBehaviour {
	public enum WindVelocity {
		NONE = 1,
		FLIP,
		SOFT,
		TYPHOON,
	}
	WindVelocity type;
	float freq = 0;
	[SerializeField]
	private float DEFAULT_WAIT_TIME = 20;
	[SerializeField]
	private float SOFT_BREEZE_TIME = 10;
	[SerializeField]
	private float FLIP_TIME = 8;
	[SerializeField]
	private float TYPHOON_TIME = 4;
	[SerializeField]
	private float m_dTheta = 0.5f;
	[SerializeField]
	private float F_flip = 1f;
	[SerializeField]
	private float F_soft = 3f;
	[SerializeField]
	private float F_typhoon = 6f;
	// Use this for initialization
	void Start () {
		StartCoroutine("RandomRotation");
	}
	
	/// <summary>
	/// Endless loop: pick a wind type, rotate each frame by GetWindVelocity degrees for that type's
	/// duration, then rest with type NONE.
	/// </summary>
	IEnumerator RandomRotation() {
		float t = 0;
		while(true) {
			type = GetWindType();
			float WAIT_TIME = GetWaitTime(type);
			t = 0;
			while(t < WAIT_TIME) {
				freq = GetWindVelocity(type, t, Time.deltaTime);
				Vector3 rot = transform.rotation.eulerAngles;
				rot.y += freq;
				transform.rotation = Quaternion.Euler(rot);
				t += Time.deltaTime;
				yield return null;
			}
			t = 0;
			type = WindVelocity.NONE;
			// The pause bound is drawn again each frame, between half of DEFAULT_WAIT_TIME and all
			// of it.
			while(t < Random.Range(DEFAULT_WAIT_TIME * 0.5f, DEFAULT_WAIT_TIME)) {
				t += Time.deltaTime;
				yield return null;
			}
			yield return null;
		}
	}

	WindVelocity GetWindType() {
		// The integer range gives 0 to 98: 50 values map to SOFT, 30 to FLIP and 19 to TYPHOON.
		int rnd = Random.Range(0, 99);
		if(rnd < 50) {return WindVelocity.SOFT; }
		else if(rnd < 80) { return WindVelocity.FLIP;}
		return WindVelocity.TYPHOON;
	}

	float GetWaitTime(WindVelocity type) {
		if(type == WindVelocity.FLIP) {return FLIP_TIME;}
		else if(type == WindVelocity.SOFT) {return SOFT_BREEZE_TIME;}
		return TYPHOON_TIME;
	}

	/// <summary>
	/// Returns this frame's yaw step as 360 * m_dTheta * dt times a profile. SOFT peaks at F_soft
	/// mid-burst, FLIP changes direction with a sine at F_flip Hz, and TYPHOON rises toward 10 but
	/// is capped at F_typhoon.
	/// </summary>
	float GetWindVelocity(WindVelocity type, float time, float dt) {
		float freq = 0;
		switch(type) {
			case WindVelocity.NONE:
			return freq;
		case WindVelocity.SOFT:
			freq = 360 * m_dTheta * dt * calcQuadraticFunction(F_soft, SOFT_BREEZE_TIME / 2f, time);
			break;
		case WindVelocity.FLIP:
			freq = 360 * m_dTheta * dt * Mathf.Sin(2 * Mathf.PI * F_flip * time);
			break;
		case WindVelocity.TYPHOON:
			freq = freq = 360 * m_dTheta * dt * calcQuadraticFunction(10, TYPHOON_TIME / 2f, time, true, F_typhoon);
			break;
		default:
			freq = 0;
			break;
		}
		return freq;
	}

	/// <summary>
	/// ガウス過程
	/// </summary>
	/// <returns>The gaussian.</returns>
	/// <param name="a"> a * freq</param>
	/// <param name="t">time T / 2</param>
	/// <param name="T">total time</param>
	/// <param name="Normalize">correct size</param>
	private float Gaussian(float a, float t, float T, bool Normalize = false) {

		if(a <= 0f || t < 0f || T <= 0f) return 0f;

		float pow = 3f;
		float space = 1f;
		if(Normalize) {
			a *= pow;
		}
		// Maps t onto 0 to 6 so that the exponential term peaks at x = 3, the midpoint t = T / 2.
		float x = t / T * 6;
		return a / Mathf.Sqrt(2 *  Mathf.PI * space) + Mathf.Exp(-Mathf.Pow(x - pow, 2) / space);
	}

	private float getHalfSin(float a, float t, float T) {
		return a * Mathf.Sin(Mathf.PI  * t / T);
	}

	/// <summary>
	/// Parabola that is zero at t = 0 and t = 2p and peaks at q when t = p, clamped at zero. For
	/// example, q = 10, p = 2, t = 1 gives 7.5, which compress lowers to a threshold of 6.
	/// </summary>
	private float calcQuadraticFunction(float q, float p, float t, bool compress = false, float threshould = 0f) {

		if(p <= 0f || q <= 0f) {
			return 0f;
		}

		float a = q / Mathf.Pow(p, 2);
		float f = -a * Mathf.Pow(t - p, 2) + q;
	
		if(compress && threshould < f) {
			return threshould;
		}
		return f < 0 ? 0 : f;
	}

	/// <summary>
	/// Phase in radians of a carrier at Fc, modulated by a cosine at Fs with depth m. FM_freq
	/// converts it to degrees.
	/// </summary>
	private float FM_omega(float Fc, float Fs, float m, float t) {
		return 2 * Mathf.PI * Fc * t + m * Mathf.Cos(2 * Mathf.PI * Fs * t);
	}

	private float FM_freq(float Fc, float Fs, float m, float t) {
		return this.FM_omega(Fc, Fs, m, t) * 180 / Mathf.PI;
	}
}
