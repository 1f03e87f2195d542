/*
 * Flies a harvested item's icon from its spawn point toward a goal while shrinking it, then hides
 * it, shakes the storage icons, plays a sound and destroys itself. SetCropItemSprite is meant to
 * run first. It loads the sprite, keeps the renderer off until DynamicSpriteManager reports the
 * blit complete (polled in Update), and picks the goal. UpdateAnimation then advances a progress
 * value each frame. Position and scale follow progress up to 1, the arrival effects fire once past
 * 1, and the object is destroyed past 2.
 */
using System;
using DynamicAtlas;
using UnityEngine;

public class UICropAnimation : MonoBehaviour
{
	/// <summary>
	/// Cap on the extra progress added per frame. m_AddTime starts at 0.001 and grows by 1.3 each
	/// frame, so it reaches this cap after 12 growth frames.
	/// </summary>
	private const float ADD_TIME_LIMIT = 0.02f;

	private exSprite ___ThisSprite;

	private Renderer ___ThisRenderer;

	public ItemList m_GrowItem;

	private float m_DeltaTime;

	private float m_AddTime;

	private Vector3 m_UICropFirstPos;

	private Vector3 m_UICropGoalPos;

	private bool m_HasDisableFinished;

	private float m_RandomY;

	private Vector2 m_DefaultScale;

	private Vector2 m_GoalScale = new Vector2(0.5f, 0.5f);

	private exSprite m_WaitSprite;

	private Renderer m_WaitSpriteRenderer;

	[SerializeField]
	private ParticleEmitter m_Spark1;

	[SerializeField]
	private ParticleEmitter m_Spark2;

	private exSprite m_ThisSprite
	{
		get
		{
			if (___ThisSprite == null)
			{
				___ThisSprite = GetComponent<exSprite>();
			}
			return ___ThisSprite;
		}
	}

	private Renderer m_ThisRenderer
	{
		get
		{
			if (___ThisRenderer == null)
			{
				___ThisRenderer = GetComponent<Renderer>();
			}
			return ___ThisRenderer;
		}
	}

	private void Start()
	{
		m_UICropFirstPos = base.transform.localPosition;
		m_AddTime = 0.001f;
		m_ThisRenderer.enabled = false;
	}

	private void Update()
	{
		UpdateAnimation();
		// Update reads m_WaitSpriteRenderer, so SetCropItemSprite must run before the first frame.
		// Once the renderer is on, the check short-circuits and the blit is not polled again.
		if (!m_WaitSpriteRenderer.enabled && DynamicSpriteManager.NotifyBlitComplete(m_WaitSprite))
		{
			m_WaitSpriteRenderer.enabled = true;
			m_WaitSprite = null;
		}
	}

	public void SetCropItemSprite(ItemList item, Vector2 scale, bool isSparkEnable)
	{
		SpriteUtility.SetItemSprite(m_ThisSprite, item, ItemMaterialType.Default);
		// A zero scale keeps the size SetItemSprite chose. m_DefaultScale is read after this, so
		// the shrink starts from the final size.
		if (scale != Vector2.zero)
		{
			m_ThisSprite.scale = scale;
		}
		m_ThisSprite.LoadDynamicSprite(ResourceLoader.PRIORITY.IMMEDIATE);
		m_ThisRenderer.enabled = false;
		m_WaitSprite = m_ThisSprite;
		m_WaitSpriteRenderer = m_WaitSprite.GetComponent<Renderer>();

		m_DefaultScale = m_ThisSprite.scale;
		if (base.transform.parent == null)
		{
			// With no parent, local position is world space, so the goal is 100 units left of the
			// shutter icon. UpdateAnimation recomputes this each frame so the goal follows the
			// icon.
			m_UICropGoalPos = UIController.sInstance.m_ShutterIcon.position + Vector3.left * 100f;
		}
		else
		{
			float side = 0f;
			Vector3 position = base.transform.parent.position;
			// With a parent, the goal is in parent space. x is 1 or -1, matching the side of the
			// parent the icon is already on. Event items scatter y over ±1 and others over ±0.1.
			if (position.x < base.transform.position.x)
			{
				side = 1f;
			}
			else
			{
				side = -1f;
			}
			if (item == ItemList.PANDACOIN)
			{
				m_UICropGoalPos = new Vector3(side, UnityEngine.Random.Range(-0.1f, 0.1f), 0f);
			}
			else if (ItemUtility.IsEventItem(item))
			{
				m_UICropGoalPos = new Vector3(side, UnityEngine.Random.Range(-1f, 1f), 0f);
			}
			else
			{
				m_UICropGoalPos = new Vector3(side, UnityEngine.Random.Range(-0.1f, 0.1f), 0f);
			}
		}
		if (m_Spark1 != null)
		{
			m_Spark1.gameObject.SetActive(isSparkEnable);
		}
		if (m_Spark2 != null)
		{
			m_Spark2.gameObject.SetActive(isSparkEnable);
		}
	}

	public void UpdateAnimation()
	{
		if (m_DeltaTime > 0.1f)
		{
			m_AddTime *= 1.3f;
		}
		m_AddTime = Mathf.Min(ADD_TIME_LIMIT, m_AddTime);
		if (base.transform.parent == null)
		{
			m_UICropGoalPos = UIController.sInstance.m_ShutterIcon.position + Vector3.left * 100f;
		}
		// At 60 fps each frame adds about 0.0133 plus m_AddTime, so progress passes 0.1 after
		// about 7 frames and reaches 1 after roughly 40 frames.
		m_DeltaTime += Time.deltaTime * 0.8f + m_AddTime;
		// Slerp and Lerp clamp progress at 1. Between 1 and 2 the icon therefore rests at the
		// goal, already invisible, until it is destroyed.
		base.transform.localPosition = Vector3.Slerp(m_UICropFirstPos, m_UICropGoalPos, m_DeltaTime);
		m_ThisSprite.scale = Vector2.Lerp(m_DefaultScale, m_GoalScale, m_DeltaTime);
		// The flag keeps the arrival effects to one frame, even though progress stays above 1 for
		// many frames.
		if (1f < m_DeltaTime && !m_HasDisableFinished)
		{
			m_HasDisableFinished = true;
			m_ThisSprite.color = Color.clear;
			if (base.transform.parent != null)
			{
				StartStrageIconShake(base.transform.parent);
				// Iterating a Transform visits its direct children, this object included. Each one
				// shakes only if it has an Animation holding the clip.
				foreach (Transform item in base.transform.parent)
				{
					StartStrageIconShake(item);
				}
			}
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.BarnEnter, -1);
		}
		if (2f < m_DeltaTime)
		{
			m_DeltaTime = 0f;
			DestroyThis();
		}
	}

	private void StartStrageIconShake(Transform t)
	{
		Animation iconAnimation = t.GetComponent<Animation>();
		if (iconAnimation != null)
		{
			string clipName = "StrageIconShake";
			AnimationState animationState = iconAnimation[clipName];
			if (animationState != null)
			{
				iconAnimation.Play(clipName);
			}
		}
	}

	private void DestroyThis()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
