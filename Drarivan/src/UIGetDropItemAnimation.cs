/*
 * Moves an item icon along a curve to the event facility point counter icon, shrinking it and
 * spinning non-decoration items. It then hides the icon, shakes the point icon, plays a sound and
 * destroys itself one second later. SetItemSprite is the entry point: it calls Init to capture the
 * start state and target, sizes the sprite by item type, and starts _DropAnimationRoutine, so no
 * Update is involved. The loop ends once progress reaches 1.
 */
using System.Collections;
using UnityEngine;

public class UIGetDropItemAnimation : MonoBehaviour
{
	private float m_DeltaTime;

	private float m_AddTime;

	private readonly float m_AddTimeLimit = 0.02f;

	public readonly Vector3 m_MoveToPos = new Vector3(1f, 3f, 0f);

	private Vector3 m_StartPos;

	private Vector3 m_EndPos;

	private bool m_DisableFlag;

	private float m_RotateAngle;

	private readonly Vector2 m_GoalScale = new Vector2(0.5f, 0.5f);

	private Vector2 m_DefaultScale;

	public exSprite thisSprite;

	public exSprite itemOption;

	public exSprite backLight;

	public Transform particle;

	public Vector2 dropOffset;

	public float dropTime = 1f;

	public float waitTime = 1f;

	private void Init()
	{
		m_DefaultScale = thisSprite.scale;
		m_StartPos = base.transform.localPosition;
		m_AddTime = 0.001f;
		Transform icon = EventFacilityPointCounterManager.sInstance.transform.FindChild("Objects/UITarget/IconParent/Icon");
		if (icon != null)
		{
			// Adds the icon's world offset from this object to the local position, putting the
			// target in the same space as localPosition. If the icon is missing, m_EndPos keeps
			// its old value, which is (0,0,0) on a new object.
			m_EndPos = icon.position - base.transform.position + base.transform.localPosition;
		}
	}

	private IEnumerator _DropAnimationRoutine(Vector3 offset)
	{
		Vector3 dropPos = m_StartPos + new Vector3(Random.Range(0f - dropOffset.x, dropOffset.x), dropOffset.y, m_StartPos.z);
		Vector3 centerDrop = Vector3.Lerp(m_StartPos, dropPos, 0.5f);
		centerDrop.y = m_StartPos.y;
		// Both Lerp ends are the same point, so center sits 400 units below the target. It is then
		// jittered by up to dropOffset on each axis, which bends each curve differently.
		Vector3 center = Vector3.Lerp(m_EndPos - Vector3.up * 400f, m_EndPos - Vector3.up * 400f, 0.5f);
		center.x += Random.Range(0f - dropOffset.x, dropOffset.x);
		center.y += Random.Range(0f - dropOffset.y, dropOffset.y);
		Bezier2 dropBeizer = new Bezier2(m_StartPos, centerDrop, dropPos);
		// Quadratic curve from the start, pulled toward center plus the caller's offset, ending on
		// the target icon.
		Bezier2 moveBeizer = new Bezier2(m_StartPos, center + offset, m_EndPos);
		thisSprite.scale = m_GoalScale;
		while (m_DeltaTime < 1f)
		{
			if (m_DeltaTime > 0.1f)
			{
				m_AddTime *= 1.3f;
			}
			if (m_AddTime > m_AddTimeLimit)
			{
				m_AddTime = m_AddTimeLimit;
			}
			// Uses the same progress step as the other flights with a 1.2 factor. Once past 0.1,
			// m_AddTime grows by 1.3 per frame up to 0.02.
			m_DeltaTime += Time.deltaTime * 1.2f + m_AddTime;
			base.transform.localPosition = moveBeizer.GetPointAtTime(m_DeltaTime);
			if (m_RotateAngle > 0f)
			{
				// 720 degrees is two full turns over the flight. Decoration items have an angle of
				// 0 and skip rotation.
				base.transform.localEulerAngles = Vector3.Lerp(Vector3.zero, new Vector3(0f, 0f, m_RotateAngle), m_DeltaTime);
			}
			thisSprite.scale = Vector2.Lerp(m_DefaultScale, m_GoalScale, m_DeltaTime);
			if (itemOption != null)
			{
				itemOption.scale = Vector2.Lerp(m_DefaultScale, m_GoalScale, m_DeltaTime);
			}
			yield return null;
		}
		m_DisableFlag = true;
		GetComponent<exSprite>().color = Color.clear;
		if (itemOption != null)
		{
			itemOption.color = Color.clear;
		}
		UIController.sInstance.m_EventFacilityPointIcon.Play("StrageIconShake");
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.BarnEnter, -1);
		// WaitForSeconds uses scaled time, so the hidden object lingers one game second before it
		// is destroyed.
		yield return new WaitForSeconds(1f);
		m_DeltaTime = 0f;
		DestroyThis();
		yield return null;
	}
	public void SetItemSprite(ItemList item, Vector3 offset)
	{
		Init();
		// Both values come from the item's row in the global item list, indexed by the enum value.
		ShopType shopType = GameController.sInstance.m_ItemList.Param[(int)item].ShopType;
		int diamondSide = GameController.sInstance.m_ItemList.Param[(int)item].DiamondSide;
		ItemIconSprite itemIconSprite = GetComponent<ItemIconSprite>();
		if (ItemUtility.IsShopTypeDecoparts(shopType))
		{
			m_RotateAngle = 0f;
			// Decoration sizes follow DiamondSide: 1 gives 150, 4 gives 350, 9 gives 400, 16 gives
			// 250, and any other value gives 120. Other items get 50 and a middle anchor.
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
			itemIconSprite.SetSprite(item, new Vector2(50f, 50f));
			SetAnchorMiddleCenter();
		}
		// Re-read after SetSprite, because Init captured the scale before the new size was
		// applied. The shrink then runs from this size to 0.5.
		m_DefaultScale = thisSprite.scale;
		StartCoroutine(_DropAnimationRoutine(offset));
	}

	private void DestroyThis()
	{
		Object.Destroy(base.gameObject);
	}

	private void SetAnchorBottomCenter()
	{
		thisSprite.anchor = exPlane.Anchor.LowerCenter;
		backLight.anchor = exPlane.Anchor.LowerCenter;
		// With the bottom anchor the particle sits at local y 50. SetAnchorMiddleCenter resets it
		// to 0.
		particle.transform.localPosition = new Vector3(particle.transform.localPosition.x, 50f, particle.transform.localPosition.z);
	}

	private void SetAnchorMiddleCenter()
	{
		thisSprite.anchor = exPlane.Anchor.MiddleCenter;
		backLight.anchor = exPlane.Anchor.MiddleCenter;
		particle.transform.localPosition = new Vector3(particle.transform.localPosition.x, 0f, particle.transform.localPosition.z);
	}
}
