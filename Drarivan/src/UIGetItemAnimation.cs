/*
 * Flies a collected item's icon toward a fixed local point, shrinking it and spinning
 * non-decoration items. It then hides the icon, shakes the icon matching the target type, plays a
 * sound and destroys itself. Awake caches the option sprite, back light and particle children, and
 * SetItemSprite sets the target type and sizes the sprite. Update advances progress every frame,
 * with the arrival effects past 1 and destruction past 2.
 */
using UnityEngine;

public class UIGetItemAnimation : MonoBehaviour
{
	/// <summary>
	/// Selects destination and arrival icon. SPECIAL_POINT flies to m_MoveToPos2 and the others to
	/// m_MoveToPos. SHOP and PUTAWAY shake their button icons, while the rest only play the sound.
	/// </summary>
	public enum TARGET_TYPE
	{
		NONE = 0,
		SHUTTER = 1,
		SHOP = 2,
		PUTAWAY = 3,
		SPECIAL_POINT = 4
	}

	private float m_DeltaTime;

	private float m_AddTime;

	private readonly float m_AddTimeLimit = 0.02f;

	public readonly Vector3 m_MoveToPos = new Vector3(1f, 3f, 0f);

	private Vector3 m_MoveFromPos;

	private bool m_DisableFlag;

	private float m_RotateAngle;

	private exSprite m_ThisSprite;

	private readonly Vector2 m_GoalScale = new Vector2(0.5f, 0.5f);

	private Vector2 m_DefaultScale;

	private exSprite m_ItemOption;

	private exSprite m_BackLight;

	private Transform m_Particle;

	private TARGET_TYPE m_TargetType;

	private Vector3 m_MoveToPos2 = new Vector3(-1f, 3f, 0f);

	private void Awake()
	{
		m_ItemOption = base.transform.Find("UIGetItemOption").GetComponent<exSprite>();
		m_BackLight = base.transform.Find("BackLight").GetComponent<exSprite>();
		m_Particle = base.transform.Find("Particle");
		// Replaces the field's (-1, 3, 0) initializer with m_MoveToPos, so SetMoveToPos2 only
		// takes effect when called after Awake.
		m_MoveToPos2 = m_MoveToPos;
	}

	private void Start()
	{
		m_ThisSprite = GetComponent<exSprite>();
		m_DefaultScale = m_ThisSprite.scale;
		m_MoveFromPos = base.transform.localPosition;
		m_AddTime = 0.001f;
	}

	private void Update()
	{
		if (m_DeltaTime > 0.1f)
		{
			m_AddTime *= 1.3f;
		}
		if (m_AddTime > m_AddTimeLimit)
		{
			m_AddTime = m_AddTimeLimit;
		}
		// At 60 fps each frame adds about 0.02 from time plus m_AddTime. m_AddTime starts at 0.001
		// and, once progress passes 0.1, grows by 1.3 per frame to the 0.02 cap.
		m_DeltaTime += Time.deltaTime * 1.2f + m_AddTime;
		if (m_TargetType != TARGET_TYPE.SPECIAL_POINT)
		{
			base.transform.localPosition = Vector3.Slerp(m_MoveFromPos, m_MoveToPos, m_DeltaTime);
		}
		else
		{
			base.transform.localPosition = Vector3.Slerp(m_MoveFromPos, m_MoveToPos2, m_DeltaTime);
		}
		if (m_RotateAngle > 0f)
		{
			// Vector3.Lerp clamps at 1, so the spin ends after exactly two full turns.
			base.transform.localEulerAngles = Vector3.Lerp(Vector3.zero, new Vector3(0f, 0f, m_RotateAngle), m_DeltaTime);
		}
		m_ThisSprite.scale = Vector2.Lerp(m_DefaultScale, m_GoalScale, m_DeltaTime);
		if (m_ItemOption != null)
		{
			// The option sprite shrinks from the main sprite's default scale, not its own.
			m_ItemOption.scale = Vector2.Lerp(m_DefaultScale, m_GoalScale, m_DeltaTime);
		}
		// Movement and scale are clamped after 1, so from 1 to 2 the hidden icon waits at the
		// goal. The flag keeps the effects to a single frame.
		if (m_DeltaTime > 1f && !m_DisableFlag)
		{
			m_DisableFlag = true;
			GetComponent<exSprite>().color = Color.clear;
			if (m_ItemOption != null)
			{
				m_ItemOption.color = Color.clear;
			}
			if (m_TargetType == TARGET_TYPE.SHOP)
			{
				UIController.sInstance.m_ShopButtonIcon.Play("StrageIconShake");
			}
			else if (m_TargetType == TARGET_TYPE.PUTAWAY)
			{
				UIController.sInstance.m_PutAwayModeBoxIcon.Play("StrageIconShake");
			}
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.BarnEnter, -1);
		}
		else if (m_DeltaTime > 2f)
		{
			m_DeltaTime = 0f;
			DestroyThis();
		}
	}

	public void SetItemSprite(ItemList item, TARGET_TYPE targetType)
	{
		m_TargetType = targetType;
		// SetItemSprite can run before Start, so the sprite is fetched here if Start has not done
		// so yet.
		if (m_ThisSprite == null)
		{
			m_ThisSprite = GetComponent<exSprite>();
		}
		ShopType shopType = GameController.sInstance.m_ItemList.Param[(int)item].ShopType;
		int diamondSide = GameController.sInstance.m_ItemList.Param[(int)item].DiamondSide;
		ItemIconSprite itemIconSprite = GetComponent<ItemIconSprite>();
		if (ItemUtility.IsShopTypeDecoparts(shopType))
		{
			m_RotateAngle = 0f;
			// Decoration items are not rotated and are sized by DiamondSide: 1 gives 150, 4 gives
			// 350, 9 gives 400, 16 gives 250, and any other value gives 120.
			if (diamondSide == 1)
			{
				itemIconSprite.SetSprite(item, new Vector2(150f, 150f));
			}
			else if (diamondSide == 4)
			{
				itemIconSprite.SetSprite(item, new Vector2(350f, 350f));
			}
			else if (diamondSide == 9)
			{
				itemIconSprite.SetSprite(item, new Vector2(400f, 400f));
			}
			else if (diamondSide == 16)
			{
				itemIconSprite.SetSprite(item, new Vector2(250f, 250f));
			}
			else
			{
				itemIconSprite.SetSprite(item, new Vector2(120f, 120f));
			}
			SetAnchorBottomCenter();
		}
		else
		{
			m_RotateAngle = 720f;
			// Non-decoration items use 150 here with the middle anchor and a 720-degree spin.
			itemIconSprite.SetSprite(item, new Vector2(150f, 150f));
			SetAnchorMiddleCenter();
		}
		// Captured after SetSprite, so the shrink to 0.5 starts from the new size.
		m_DefaultScale = m_ThisSprite.scale;
	}

	private void DestroyThis()
	{
		Object.Destroy(base.gameObject);
	}

	private void SetAnchorBottomCenter()
	{
		// Relies on m_BackLight and m_Particle cached in Awake.
		m_ThisSprite.anchor = exPlane.Anchor.LowerCenter;
		m_BackLight.anchor = exPlane.Anchor.LowerCenter;
		m_Particle.transform.localPosition = new Vector3(m_Particle.transform.localPosition.x, 50f, m_Particle.transform.localPosition.z);
	}

	private void SetAnchorMiddleCenter()
	{
		m_ThisSprite.anchor = exPlane.Anchor.MiddleCenter;
		m_BackLight.anchor = exPlane.Anchor.MiddleCenter;
		m_Particle.transform.localPosition = new Vector3(m_Particle.transform.localPosition.x, 0f, m_Particle.transform.localPosition.z);
	}

	public void SetMoveToPos2(Vector3 pos)
	{
		m_MoveToPos2 = pos;
	}
}
