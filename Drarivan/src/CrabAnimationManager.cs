/*
 * Drives one crab on the field through a small state machine. The crab slides and fades in, idles
 * and wanders, and hops when tapped. It then slides back, fades out and destroys itself. Each
 * state method advances m_DeltaTime and resets it to zero on every transition, and EndAnimation
 * uses that reset to run its one-time rewards on its first frame. A normal crab reacts to a single
 * tap. A big crab counts repeated taps for a few seconds after the first one and turns the count
 * into seed rewards at the end. Seeds and bonus drops are spawned through coroutines, and
 * WaitDestroy removes the object once its experience-star children are gone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CrabAnimationManager : MonoBehaviour
{

	public exSprite m_CrabSprite;
	public exSprite m_CrabShadow;
	public bool m_IsBigAnimal;
	public FlowerSeed m_FlowerSeedPrefab;

	private Vector3 m_StartPos;
	private Vector3 m_LastPos;
	private Vector3 m_TargetPos;
	private float m_DeltaTime;
	/// <summary>
	/// START is enum value 0, so the field's default value makes a new crab begin in the entry
	/// state without being set.
	/// </summary>
	private AnimState m_AnimState;
	private float m_RandomWait;
	private bool m_IsTouched;
	private float m_BigCrabTimer;
	/// <summary>
	/// A big crab accepts taps only until m_BigCrabTimer passes this many seconds after its first
	/// touch.
	/// </summary>
	private float m_BigCrabLimit = 5.0f;
	public TextMeshHelper m_Counter;
	private int m_TouchCount;

	public enum AnimState
	{
		NONE = -1,
		START,
		MOVE,
		WAIT,
		TOUCH,
		END,
		WAIT_DESTROY
	}

	void Start ()
	{
		m_StartPos = gameObject.transform.localPosition;
		m_CrabSprite.color = Color.clear;
		m_CrabShadow.color = Color.clear;
		m_BigCrabTimer = 0.0f;
		if (m_Counter != null) {
			m_Counter.gameObject.SetActive (false);
		}
	}

	void Update ()
	{
		// The tap window starts with the first touch and stops counting once the crab is ending.
		if (m_IsBigAnimal && m_IsTouched && m_AnimState != AnimState.END && m_AnimState != AnimState.WAIT_DESTROY) {
			m_BigCrabTimer += Time.deltaTime;
		}
		switch (m_AnimState) {
		case AnimState.START:
			StartAnimation ();
			break;
		case AnimState.WAIT:
			WaitAnimation ();
			break;
		case AnimState.MOVE:
			MoveAnimation ();
			break;
		case AnimState.TOUCH:
			TouchAnimation ();
			break;
		case AnimState.END:
			EndAnimation ();
			break;
		case AnimState.WAIT_DESTROY:
			break;
		}
	}

	private void StartAnimation ()
	{
		// The 0.2 factor makes the slide last 5 seconds, covering 5 units in +x. The fade uses
		// twice the progress, so the crab is fully opaque after 2.5 seconds.
		m_DeltaTime += Time.deltaTime * 0.2f;
		gameObject.transform.localPosition = Vector3.Lerp (m_StartPos, new Vector3 (m_StartPos.x + 5.0f, m_StartPos.y, m_StartPos.z), m_DeltaTime);
		if (m_DeltaTime <= 0.5f) {
			m_CrabSprite.color = Color.Lerp (Color.clear, Color.white, m_DeltaTime * 2.0f);
			m_CrabShadow.color = Color.Lerp (Color.clear, Color.white, m_DeltaTime * 2.0f);
		}
		
		if (m_DeltaTime >= 1.0f) {
			m_DeltaTime = 0;
			m_LastPos = gameObject.transform.localPosition;
			m_AnimState = AnimState.WAIT;
		}
	}

	private void WaitAnimation ()
	{
		m_DeltaTime += Time.deltaTime;
		if (m_DeltaTime >= 1.0f) {
			m_DeltaTime = 0;
			m_LastPos = gameObject.transform.localPosition;
			// Each second there is a 10% chance to leave. Otherwise a second roll starts a move
			// with 20% probability, about 18% overall, and the crab keeps waiting in the remaining
			// cases.
			if (Random.value < 0.1f) {
				m_AnimState = AnimState.END;
			} else if (Random.value < 0.2f) {
				// The target x lies within ±3 of the resting point start+5, so between start+2 and
				// start+8. y and z stay where the crab is.
				m_TargetPos = new Vector3 (m_StartPos.x + 5.0f + Random.Range (-3.0f, 3.0f), m_LastPos.y, m_LastPos.z);
				m_AnimState = AnimState.MOVE;
			}
		}
	}

	private void MoveAnimation ()
	{
		// The 0.3 factor makes each move take about 3.3 seconds.
		m_DeltaTime += Time.deltaTime * 0.3f;
		gameObject.transform.localPosition = Vector3.Lerp (m_LastPos, m_TargetPos, m_DeltaTime);
		if (m_DeltaTime >= 1.0f) {
			m_DeltaTime = 0;
			m_AnimState = AnimState.WAIT;
		}
	}

	private void TouchAnimation ()
	{
		m_DeltaTime += Time.deltaTime;
		if (m_DeltaTime >= 3.0f) {
			m_DeltaTime = 0.0f;
			// After the hop, the sprite returns to its resting height and upright rotation. The
			// big crab rests at 1.1 and the normal crab at 0.27.
			m_CrabSprite.transform.localPosition = new Vector3 (0.0f, m_IsBigAnimal ? 1.1f : 0.27f, 0.0f);
			m_CrabSprite.transform.localEulerAngles = Vector3.zero;
			// A big crab still inside its tap window returns to WAIT so it can be tapped again. A
			// normal crab, or a big crab past the window, leaves.
			m_AnimState = (m_IsBigAnimal && m_BigCrabTimer <= m_BigCrabLimit) ? AnimState.WAIT : AnimState.END;
		} else {
			// The hop rises to height 3 in the first 0.1 s, then falls over the next 0.2 s. The
			// flip reaches 180 degrees at 0.2 s because Lerp clamps its factor. The sprite then
			// rests until 3 s.
			if (m_DeltaTime <= 0.1f) {
				m_CrabSprite.transform.localPosition = Vector3.Lerp (new Vector3 (0, 0.25f, 0), new Vector3 (0, 3.0f, 0), m_DeltaTime * 5.0f);
			} else {
				m_CrabSprite.transform.localPosition = Vector3.Lerp (new Vector3 (0, 3.0f, 0), new Vector3 (0, m_IsBigAnimal ? 0.85f : 0.2f, 0), (m_DeltaTime - 0.1f) * 5.0f);
			}
			m_CrabSprite.transform.localEulerAngles = Vector3.Lerp (Vector3.zero, new Vector3 (0.0f, 0.0f, 180.0f), m_DeltaTime * 5.0f);
		}
	}

	private void EndAnimation ()
	{
		// m_DeltaTime is zero only on the first END frame, because both WAIT and TOUCH reset it
		// before switching. The rewards below therefore run once.
		if (m_DeltaTime == 0.0f) {
			if (m_IsBigAnimal) {
				if (m_IsTouched) {
					if (TutorialController.IsTutorialEnd ("SearchSeed")) {
						// Integer division floors the touch count per reward unit, and the result
						// is clamped to the configured maximum. Each unit draws one seed lot.
						int count = Mathf.Clamp (m_TouchCount / FlowerBedSettings.BIG_CRAB_SEED_RATIO, 0, FlowerBedSettings.BIG_CRAB_MAX_COUNT);
						List<Pair<ItemList, int>> seeds = new List<Pair<ItemList, int>> ();
						for (int i = 0 ; i < count ; i++) {
							seeds.Add (FlowerBedSettingsUtil.I.LotBigCrab ());
						}
						// The action log is sent with the whole seed list before any seed
						// animation starts.
						WebRequest.sInstance.sendTapBigCrabActionLog (seeds, m_TouchCount);
						StartCoroutine (_AnySeeds (seeds));
					}
					if (EL_Singleton<BonusItemController>.I != null) {
						// Each drop result expands into result.count copies of its item, so
						// ShowDropItem receives one entry per dropped piece.
						List<BonusItemController.ResultData> drops = EL_Singleton<BonusItemController>.I.LotItems (BonusItemController.DropType.MOLE_CRAB, ItemList.NONE, 1);
						if (drops != null && drops.Count > 0) {
							List<ItemList> items = new List<ItemList> ();
							foreach (BonusItemController.ResultData resultData in drops) {
								for (int i = 0 ; i < resultData.count ; i++) {
									items.Add (resultData.item);
								}
							}
							EL_Singleton<BonusItemController>.I.ShowDropItem (items, gameObject.transform.position);
						}
					}
				}
			} else if (m_IsTouched) {
				// A normal crab gives a seed only after the tutorial step is done, and then only
				// with probability NORMAL_CRAB_SEED_RATE.
				if (TutorialController.IsTutorialEnd ("SearchSeed") && (Random.value < FlowerBedSettings.NORMAL_CRAB_SEED_RATE)) {
					Pair<ItemList, int> seed = FlowerBedSettingsUtil.I.LotNormalCrab ();
					WebRequest.sInstance.sendTapCrabActionLog ((int)seed.Key, seed.Value);
					StartCoroutine (_AutoGetSeedAnimation (seed));
				}
				if (EL_Singleton<BonusItemController>.I != null) {
					List<BonusItemController.ResultData> drops = EL_Singleton<BonusItemController>.I.LotItems (BonusItemController.DropType.MOLE_CRAB, ItemList.NONE, 1);
					if (drops != null && drops.Count > 0) {
						List<ItemList> items = new List<ItemList> ();
						foreach (BonusItemController.ResultData resultData in drops) {
							for (int i = 0 ; i < resultData.count ; i++) {
								items.Add (resultData.item);
							}
						}
						EL_Singleton<BonusItemController>.I.ShowDropItem (items, gameObject.transform.position);
					}
				}
			}
		}
		m_DeltaTime += Time.deltaTime;
		// The crab slides from where it stood back to its spawn point over one second and fades
		// out during the second half.
		gameObject.transform.localPosition = Vector3.Lerp (m_LastPos, m_StartPos, m_DeltaTime);
		if (m_DeltaTime >= 0.5f) {
			m_CrabSprite.color = Color.Lerp (Color.white, Color.clear, (m_DeltaTime - 0.5f) * 2.0f);
			m_CrabShadow.color = Color.Lerp (Color.white, Color.clear, (m_DeltaTime - 0.5f) * 2.0f);
		}
		if (m_DeltaTime >= 1.0f) {
			if (m_IsBigAnimal) {
				// Only a big crab decrements the crab count here. A normal crab already
				// decremented it on its first touch.
				AnimalController.sInstance.DecrementCrabCount ();
			}
			StartCoroutine (WaitDestroy ());
			// In WAIT_DESTROY, Update does nothing, so EndAnimation cannot run again while the
			// coroutine waits.
			m_AnimState = AnimState.WAIT_DESTROY;
		}
	}

	/// <summary>
	/// Every accepted tap restarts the hop from zero. A big crab stops accepting taps once its
	/// window has expired or it is leaving. The counter is styled at 0.2 and white below 10 taps,
	/// at 0.3 and yellow from 10 to 19, and at 0.4 and pink from 20 on.
	/// </summary>
	public void OnTouch ()
	{
		if (m_IsBigAnimal) {
			if (m_BigCrabTimer > m_BigCrabLimit || m_AnimState == AnimState.END) {
				return;
			}
			m_TouchCount++;
			if (m_TouchCount > 0) {
				m_Counter.GetComponent<TextMesh> ().characterSize = (m_TouchCount < 10) ? 0.2f : ((m_TouchCount < 20) ? 0.3f : 0.4f);
				m_Counter.Color = (m_TouchCount < 10) ? Color.white : ((m_TouchCount < 20) ? Color.yellow : new Color (0.976f, 0.275f, 0.435f));
				m_Counter.SetText (m_TouchCount.ToString ());
				m_Counter.GetComponent<Animation> ().Play ("Counter");
				m_Counter.gameObject.SetActive (true);
			}
		} else {
			if (m_IsTouched) {
				return;
			}
			AnimalController.sInstance.DecrementCrabCount ();
		}
		// Only the first touch snaps the crab fully visible, even if it is still fading in.
		if (!m_IsTouched) {
			m_CrabSprite.color = Color.white;
			m_CrabShadow.color = Color.white;
		}
		m_IsTouched = true;
		GameController.CreateExpStar (gameObject, ItemList.WHEAT);
		EL_Singleton<SoundManager>.GetInstance ().Play (SoundManager.SE.BarnEnter2);
		m_DeltaTime = 0;
		m_LastPos = gameObject.transform.localPosition;
		m_AnimState = AnimState.TOUCH;
	}

	/// <summary>
	/// After recording the achievement, the coroutine yields once per "ExpStar(Clone)" child and
	/// repeats while any remain. After about 5 seconds it stops counting and destroys the crab. If
	/// there are no such children, the crab is destroyed on the same frame.
	/// </summary>
	private IEnumerator WaitDestroy ()
	{
		float deltatime = 0;
		if (m_IsTouched) {
			if (m_IsBigAnimal) {
				AchievementController.sInstance.Overwrite ("MAX_TAP_BIG_CRAB", m_TouchCount);
			} else {
				AchievementController.sInstance.CountUp ("DESTROY_CRAB", 1);
			}
		}
		int count;
		do {
			count = 0;
			deltatime += Time.deltaTime;
			if (deltatime < 5.0f) {
				foreach (Transform child in gameObject.transform) {
					if (child.name == "ExpStar(Clone)") {
						count++;
						yield return null;
					}
				}
			}
		} while (count > 0);
		Destroy (gameObject);
	}

	/// <summary>
	/// Starts one seed animation per lot, spaced 0.3 s apart, so several lots overlap in time.
	/// </summary>
	private IEnumerator _AnySeeds (List<Pair<ItemList, int>> seeds)
	{
		foreach (Pair<ItemList, int> seed in seeds) {
			StartCoroutine (_AutoGetSeedAnimation (seed));
			yield return new WaitForSeconds (0.3f);
		}
	}
	
	/// <summary>
	/// Spawns seed.Value seed objects under the seed box, each carrying a count of one, 0.2 s
	/// apart, starting at the crab's position.
	/// </summary>
	private IEnumerator _AutoGetSeedAnimation (Pair<ItemList, int> seed)
	{
		for (int i = 0 ; i < seed.Value ; ++i) {
			FlowerSeed auto_seed_object = Instantiate (m_FlowerSeedPrefab) as FlowerSeed;
			auto_seed_object.transform.parent = GameController.sInstance.m_FlowerSeedBox.gameObject.transform;
			auto_seed_object.transform.position = gameObject.transform.position;
			auto_seed_object.transform.localScale = Vector3.one;
			auto_seed_object.gameObject.SetActive (true);
			auto_seed_object.SetItem (seed.Key, 1);
			auto_seed_object.StartToShutterAnimation (seed);
			yield return new WaitForSeconds (0.2f);
		}
	}
}
