using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A butterfly that flies from flower bed to flower bed. After m_MinMoveCount flights it may fly away;
/// a tap gives a seed and sends it off.
/// </summary>
public class ButterflyAnimationManager : MonoBehaviour
{
	public enum AnimeState
	{
		START,
		STAY,
		MOVE,
		TOUCH,
		END,
		WAIT_DESTROY
	}

	public exSprite m_Sprite;
	public FlowerSeed m_FlowerSeedPrefab;

	private AnimeState m_State = AnimeState.START;
	private float m_DeltaTime;
	private float m_StayTime;
	private int m_MoveCount;
	private int m_MinMoveCount = 3;
	private Vector3 m_LastPos;
	private Vector3 m_TargetPos;

	public AnimeState State
	{
		get { return m_State; }
	}

	/// <summary>
	/// The flights made before the butterfly may leave; int.MaxValue keeps it until tapped.
	/// </summary>
	public void SetMinMoveCount(int count)
	{
		m_MinMoveCount = count;
	}

	void Start()
	{
		FlowerBedSettingsUtil.I.AddButterflyDayCount();
		if (m_Sprite != null) {
			m_Sprite.color = Color.clear;
		}
	}

	void Update()
	{
		m_DeltaTime += Time.deltaTime;
		switch (m_State) {
		case AnimeState.START:
			SetAlpha(m_DeltaTime);
			if (m_DeltaTime >= 1.0f) {
				SetAlpha(1.0f);
				ToStay();
			}
			break;
		case AnimeState.STAY:
			if (m_DeltaTime >= m_StayTime) {
				if (m_MoveCount >= m_MinMoveCount && Random.value < 0.3f) {
					ToEnd();
				} else {
					ToMove();
				}
			}
			break;
		case AnimeState.MOVE:
			// One flight takes 3 s and rises and falls a little on the way.
			float t = Mathf.Clamp01(m_DeltaTime / 3.0f);
			transform.position = Vector3.Lerp(m_LastPos, m_TargetPos, t) + Vector3.up * Mathf.Sin(t * Mathf.PI);
			if (t >= 1.0f) {
				m_MoveCount++;
				ToStay();
			}
			break;
		case AnimeState.TOUCH:
			if (m_DeltaTime >= 1.0f) {
				ToEnd();
			}
			break;
		case AnimeState.END:
			// Flies up and fades out over 2 s.
			transform.position = m_LastPos + Vector3.up * (m_DeltaTime * 3.0f);
			SetAlpha(1.0f - m_DeltaTime * 0.5f);
			if (m_DeltaTime >= 2.0f) {
				m_State = AnimeState.WAIT_DESTROY;
				StartCoroutine(WaitDestroy());
			}
			break;
		}
	}

	private void SetAlpha(float alpha)
	{
		if (m_Sprite != null) {
			m_Sprite.color = new Color(1.0f, 1.0f, 1.0f, Mathf.Clamp01(alpha));
		}
	}

	private void ToStay()
	{
		m_DeltaTime = 0;
		m_StayTime = Random.Range(2.0f, 5.0f);
		m_State = AnimeState.STAY;
	}

	/// <summary>
	/// Picks another flower bed; with none the butterfly stays where it is.
	/// </summary>
	private void ToMove()
	{
		List<Transform> beds = new List<Transform>();
		foreach (Transform t in AnimalController.sInstance.m_FlowerBedBox) {
			beds.Add(t);
		}
		m_DeltaTime = 0;
		m_LastPos = transform.position;
		m_TargetPos = beds.Count > 0 ? beds[Random.Range(0, beds.Count)].position + Vector3.up * 2.5f : m_LastPos;
		m_State = AnimeState.MOVE;
	}

	private void ToEnd()
	{
		m_DeltaTime = 0;
		m_LastPos = transform.position;
		m_State = AnimeState.END;
	}

	public void OnTouch()
	{
		if (m_State == AnimeState.TOUCH || m_State == AnimeState.END || m_State == AnimeState.WAIT_DESTROY) {
			return;
		}
		SetAlpha(1.0f);
		GameController.CreateExpStar(gameObject, ItemList.WHEAT);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.BarnEnter2);
		m_DeltaTime = 0;
		m_State = AnimeState.TOUCH;
		// On a friend's island the server gives the day's seed (into the visitor's present box); at home it is drawn here.
		if (FriendIslandController.In()) {
			WebRequest.sInstance.GetFlowerSeedItem((FlowerSeedGetItemModel result) => GetSeed(new Pair<ItemList, int>(result.GetItemType(), result.count)), null);
			return;
		}
		GetSeed(FlowerBedSettingsUtil.I.LotButterfly());
	}

	private void GetSeed(Pair<ItemList, int> seed)
	{
		WebRequest.sInstance.sendTapButterflyActionLog((int)seed.Key, seed.Value);
		StartCoroutine(_AutoGetSeedAnimation(seed));
	}

	private IEnumerator WaitDestroy()
	{
		// Waits for the exp stars under it, at most about 5 s.
		float deltatime = 0;
		while (deltatime < 5.0f && transform.Find("ExpStar(Clone)") != null) {
			deltatime += Time.deltaTime;
			yield return null;
		}
		Destroy(gameObject);
	}

	private IEnumerator _AutoGetSeedAnimation(Pair<ItemList, int> seed)
	{
		for (int i = 0 ; i < seed.Value ; ++i) {
			FlowerSeed auto_seed_object = Instantiate(m_FlowerSeedPrefab);
			auto_seed_object.transform.parent = GameController.sInstance.m_FlowerSeedBox.gameObject.transform;
			auto_seed_object.transform.position = gameObject.transform.position;
			auto_seed_object.transform.localScale = Vector3.one;
			auto_seed_object.gameObject.SetActive(true);
			auto_seed_object.SetItem(seed.Key, 1);
			auto_seed_object.StartToShutterAnimation(seed);
			yield return new WaitForSeconds(0.2f);
		}
	}
}
