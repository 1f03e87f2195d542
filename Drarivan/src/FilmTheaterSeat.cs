/*
 * Drives the effects of one theater seat. Heart, confetti and star prefabs are each spawned at
 * most once as a child of the seat, and each is found again by its prefab name, so "(Clone)" is
 * stripped from new instances. When the parent ObjectManager has turned, spawn positions are
 * mirrored on X, and the star's yaw is mirrored too. ResetEffects puts the seat back at its local
 * origin and destroys those children.
 */
using UnityEngine;

/// <summary>
/// 映画館の座席
/// </summary>
public class FilmTheaterSeat : MonoBehaviour
{
	[SerializeField]
	private ObjectManager m_ParentObjectManager;

	//ハート
	[SerializeField]
	private HeartOneShot m_Heart;

	[System.Serializable]
	public class HeartOneShot
	{
		public Animation prefab;
		public Vector3 startPos;
	}

	//紙吹雪
	[SerializeField]
	private Flush m_Flush;

	[System.Serializable]
	public class Flush
	{
		public ParticleSystem prefab;
		public Vector3 startPos;
	}

	//星
	[SerializeField]
	private Star m_Star;

	[System.Serializable]
	public class Star
	{
		public ParticleSystem prefab;
		public Vector3 startPos;
		public Vector3 startRotate;
	}

	//演出リセット
	public void ResetEffects()
	{
		// Puts the seat back on its parent's origin after shake or roll movement.
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.Euler(Vector3.zero);
		DeleteHeart();
		DeleteFlush();
		// Removes the star inline, in the same way DeleteHeart and DeleteFlush remove theirs.
		Transform star = transform.FindChild(m_Star.prefab.name);
		if (star != null)
		{
			GameObject.Destroy(star.gameObject);
		}
	}

	public void GenerateHeart()
	{
		Transform heart = transform.FindChild(m_Heart.prefab.name);
		if (heart == null)
		{
			var instance = GameObject.Instantiate(m_Heart.prefab);
			// Stripping "(Clone)" lets later FindChild calls with the prefab name find this
			// instance.
			instance.transform.name = instance.transform.name.Replace("(Clone)", string.Empty);
			instance.transform.parent = transform;
			if (m_ParentObjectManager.HasTurned == true)
			{
				// A turned parent mirrors the spawn point across X, so a startPos of (1, 2, 0)
				// becomes (-1, 2, 0).
				instance.transform.localPosition = new Vector3(m_Heart.startPos.x * -1, m_Heart.startPos.y, m_Heart.startPos.z);
			}
			else
			{
				instance.transform.localPosition = new Vector3(m_Heart.startPos.x, m_Heart.startPos.y, m_Heart.startPos.z);
			}
			instance.transform.localRotation = Quaternion.Euler(Vector3.zero);
			instance.Play("HeartOneShot3");
		}
		else
		{
			//再生中でなければ再生
			Animation ani = heart.GetComponent<Animation>();
			// An existing heart is replayed only once its clip has ended, so repeated calls do not
			// restart it partway through.
			if(ani.IsPlaying("HeartOneShot3") == false)
			{
				ani.Play("HeartOneShot3");
			}
		}
	}

	public void DeleteHeart()
	{
		Transform heart = transform.FindChild(m_Heart.prefab.name);
		if (heart != null)
		{
			GameObject.Destroy(heart.gameObject);
		}
	}

	public void GenerateFlush()
	{
		// While a confetti child already exists, further calls do nothing.
		Transform flush = transform.FindChild(m_Flush.prefab.name);
		if (flush == null)
		{
			var instance = GameObject.Instantiate(m_Flush.prefab);
			instance.transform.name = instance.transform.name.Replace("(Clone)", string.Empty);
			instance.transform.parent = transform;
			if (m_ParentObjectManager.HasTurned == true)
			{
				instance.transform.localPosition = new Vector3(m_Flush.startPos.x * -1, m_Flush.startPos.y, m_Flush.startPos.z);
			}
			else
			{
				instance.transform.localPosition = new Vector3(m_Flush.startPos.x, m_Flush.startPos.y, m_Flush.startPos.z);
			}
		}
	}

	public void DeleteFlush()
	{
		Transform flush = transform.FindChild(m_Flush.prefab.name);
		if (flush != null)
		{
			GameObject.Destroy(flush.gameObject);
		}
	}

	public void GenerateStar()
	{
		Transform star = transform.FindChild(m_Star.prefab.name);
		if (star == null)
		{
			var instance = GameObject.Instantiate(m_Star.prefab);
			instance.transform.name = instance.transform.name.Replace("(Clone)", string.Empty);
			instance.transform.parent = transform;
			if (m_ParentObjectManager.HasTurned == true)
			{
				instance.transform.localPosition = new Vector3(m_Star.startPos.x * -1, m_Star.startPos.y, m_Star.startPos.z);
				// When turned, the yaw is negated along with X so the star faces the mirrored way.
				instance.transform.localRotation = Quaternion.Euler(new Vector3(m_Star.startRotate.x, m_Star.startRotate.y * -1, m_Star.startRotate.z));
			}
			else
			{
				instance.transform.localPosition = new Vector3(m_Star.startPos.x, m_Star.startPos.y, m_Star.startPos.z);
				instance.transform.localRotation = Quaternion.Euler(new Vector3(m_Star.startRotate.x, m_Star.startRotate.y, m_Star.startRotate.z));
			}
		}
	}
}
