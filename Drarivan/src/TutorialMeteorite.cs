/*
 * Plays a meteor sequence. The object moves from its local position to the first rock coordinate
 * over m_ToStarTime while two emitters run. Smoke then bursts at each smoke coordinate, and after
 * m_WaitSmokeTime rocks are placed on the map at every rock coordinate. GetAnimationTime returns
 * the fixed m_AnimationTime field, not a sum of these waits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialMeteorite : MonoBehaviour
{
	[SerializeField] private GameObject m_RockObject = null;
	[SerializeField] private GameObject m_SmokeParticle = null;
	
	[SerializeField] private ParticleEmitter m_GusParticle = null;
	[SerializeField] private ParticleEmitter m_CenterParticle = null;

	[SerializeField] private Vector2Int[] m_RockCoords = null;
	[SerializeField] private Vector2Int[] m_SmokeCoords = null;
	
	[SerializeField] private float m_ToStarTime = 0;					// 星から生成位置までの時間
	[SerializeField] private float m_WaitSmokeTime = 0;					// 生成後煙の待機時間
	public float m_AnimationTime = 5f;									// 全体待機時間

	public void StartAnimation()
	{
		StartCoroutine(_Animation());
	}

	public float GetAnimationTime()
	{
		return m_AnimationTime;
	}

	private IEnumerator _Animation()
	{
		float deltaTime = 0;
		float limitTime = m_ToStarTime;

		m_GusParticle.emit = true;
		m_CenterParticle.emit = true;

		Vector3 fromPos = transform.localPosition;
		Vector3 _starPos = MapController.sInstance.GetPositionByCoord(m_RockCoords[0]);
		// Z comes from the target's y minus 1, e.g. a position with y 4 gives z 3.
		Vector3 toPos = new Vector3(_starPos.x,_starPos.y,_starPos.y-1.0f);

		// If m_ToStarTime is 0 the loop is skipped, so the division below never sees zero;
		// Vector3.Lerp clamps t, so the last frame lands exactly on toPos.
		while (deltaTime < limitTime)
		{
			deltaTime += Time.deltaTime;

			transform.localPosition = Vector3.Lerp(fromPos, toPos, deltaTime / limitTime);

			yield return null;
		}

		m_GusParticle.emit = false;
		m_CenterParticle.emit = false;

		// Rocks follow the smoke after one m_WaitSmokeTime, and the coroutine then waits that time
		// again before ending.
		OneShotSmokeParticle();

		// 煙待って
		yield return new WaitForSeconds(m_WaitSmokeTime);
		
		// 岩生成
		GenerateRock();



		// なんか待って
		yield return new WaitForSeconds(m_WaitSmokeTime);
	}

	private void GenerateRock()
	{
		string itemkey = ItemList.ROCK.ToString();
		GameObject prefab = GameController.sInstance.GetItemPrefab(itemkey);

		for (int i = 0; i < m_RockCoords.Length; ++i)
		{
			GameObject rockObject = UnityEngine.Object.Instantiate(prefab);
			// Strips Unity's "(Clone)" suffix so the object keeps the prefab's name.
			rockObject.transform.name = rockObject.transform.name.Replace("(Clone)", string.Empty);
			Vector2Int coord = m_RockCoords[i];
			
			rockObject.transform.parent = GameObject.Find("Game").transform.Find("RockBox");
			
			ObjectManager manager = rockObject.GetComponent<ObjectManager>();
			
			if (manager != null)
			{
				manager.m_Item = ItemList.ROCK;
				manager.m_ObjectType = (int)ItemList.ROCK;
				manager.m_OldCoord = Vector2Int.minValue;
				// Puttable coordinates are recalculated after each rock rather than once after the
				// loop.
				manager.SetOnMap(coord);
				
				// 再計算
				MapController.sInstance.SetTransientPuttableCoords();
			}
			
			MeshCollider col = rockObject.GetComponent<MeshCollider>();
			col.enabled = false;
		}
	}

	private void OneShotSmokeParticle()
	{
		for (int i = 0; i < m_SmokeCoords.Length; ++i)
		{
			GameObject smoke = UnityEngine.Object.Instantiate(m_SmokeParticle);
			smoke.transform.position = MapController.sInstance.GetPositionByCoord(m_SmokeCoords[i]);

			OneShot oneShot = smoke.GetComponent<OneShot>();
			if (oneShot != null)
			{
				oneShot.SetOneShot(1.8f);		// Particle長い
			}
		}
	}
}
