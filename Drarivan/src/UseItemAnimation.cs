/*
 * Plays a short used-item effect. Created through the static Instantiate with an item and a start
 * delay, it loads the item's sprite hidden and plays the seeding sound at once. After the delay it
 * shows the sprite while it shrinks, moves to m_lastPositionY, stops its child emitters and fades
 * out, then destroys itself.
 */
using UnityEngine;

public class UseItemAnimation : MonoBehaviour
{
	private float m_StartDelayTime = 0;
	private float m_StartDelayLimit;
	private float m_DeltaTime = 0;
	private exSprite m_Sprite;
	private Vector3 m_FirstPos;
	private Vector3 m_LastPos;
	private ItemList m_Item;
	private bool m_EmitterOffFlag = false;
	[HideInInspector]
	public float m_lastPositionY = 1.0f;

	public static UseItemAnimation Instantiate(UseItemAnimation prefab, ItemList item, Vector3 pos, float startDelayLimit)
	{
		UseItemAnimation clone = Instantiate(prefab, pos, Quaternion.identity);
		clone.m_Item = item;
		clone.m_StartDelayLimit = startDelayLimit;
		return clone;
	}

	// Use this for initialization
	void Start()
	{
		m_Sprite = GetComponent<exSprite>();
		m_Sprite.loadAsync = true;
		m_Sprite.dynamicAtlasAutoLoad = false;
		m_Sprite.GetComponent<Renderer>().enabled = false;
		SpriteUtility.SetItemSprite(m_Sprite, m_Item);
		float camSize = TouchController.sInstance.m_GameCamera.orthographicSize;
		// Scale grows with camera size, from 0.015 at size 5 to 0.045 at size 20, until Animate
		// overrides it.
		float scale = ((camSize - 5.0f) / 15.0f) * 0.03f;
		m_Sprite.scale = new Vector2(0.015f + scale, 0.015f + scale);
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Seeding);
		m_FirstPos = transform.localPosition;
		m_LastPos = new Vector3(m_FirstPos.x, m_lastPositionY, m_FirstPos.z);
	}

	// Update is called once per frame
	void Update()
	{
		m_StartDelayTime += Time.deltaTime;
		if(m_StartDelayTime < m_StartDelayLimit)
		{
			return;
		}
		if(m_Sprite != null && m_Sprite.IsLoadComplete())
		{
			DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_Sprite, m_Sprite.textureName);
			m_Sprite.GetComponent<Renderer>().enabled = true;
		}
		Animate();
	}

	void Animate()
	{
		// Progress grows 0.8 per second, so the effect lasts about 1.25 seconds after the delay;
		// scale reaches its end at progress 0.5, emitters stop after 0.3, and the fade runs from
		// 0.7 to 1.0.
		m_DeltaTime += Time.deltaTime * 0.8f;

		m_Sprite.scale = Vector2.Lerp(new Vector2(0.021f, 0.021f), new Vector2(0.01f, 0.01f), m_DeltaTime*2f);
		if(m_DeltaTime > 0.7f)
		{
			m_Sprite.color = Color.Lerp(Color.white, new Color(1, 1, 1, 0), (m_DeltaTime - 0.7f) / 0.3f);
		}
		else if(m_DeltaTime > 0.3f)
		{
			UnActiveEmitter();
		}
		transform.localPosition = Vector3.Lerp(m_FirstPos, m_LastPos, m_DeltaTime);

		if(m_DeltaTime > 1.0f)
		{
			Destroy(gameObject);
		}
	}

	private void UnActiveEmitter()
	{
		if(!m_EmitterOffFlag)
		{
			m_EmitterOffFlag = true;
			foreach(Transform obj in transform)
			{
				var emitter = obj.GetComponent<ParticleEmitter>();
				if(emitter != null)
				{
					emitter.emit = false;
				}
			}
		}
	}
}
