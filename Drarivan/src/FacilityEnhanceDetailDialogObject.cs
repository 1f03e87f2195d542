/*
 * Draws one facility cell of the enhance dialog: an item icon, a shadow copy of that icon, and a
 * row of locked and unlocked stars. SetFacilityID must run before the star and shadow methods,
 * because they read the m_FacilityId and m_FacilityItemList it sets. SetIcon starts asynchronous
 * loads with both renderers off, and FixedUpdate turns each renderer on once its load and blit
 * both report complete. Star positions spread the facility's ability count across StarWidth, and
 * the unlocked count decides which stars and whether the shadow are shown.
 */
using DynamicAtlas;
using System;
using System.Collections.Generic;
using UnityEngine;

public class FacilityEnhanceDetailDialogObject : MonoBehaviour
{
	public FACILITY_ID m_FacilityId;
	public ItemList m_FacilityItemList;
	[SerializeField]
	private float StarWidth = 150f;
	public FacilityEnhanceDetailDialogObject.UI m_UI = new FacilityEnhanceDetailDialogObject.UI();

	[Serializable]
	public class UI
	{
		public exSprite m_ItemIconSprite;

		public exSprite m_ItemIconShadowSprite;

		public List<exSprite> m_StarLock;

		public List<exSprite> m_StarUnlock;

		public ButtonManager m_ButtonManager;
	}

	public FACILITY_ID GetFacilityId()
	{
		return this.m_FacilityId;
	}

	public ItemList GetFacilityItemList()
	{
		return this.m_FacilityItemList;
	}

	/// <summary>
	/// Polled every physics step, so a renderer is switched on on the first step where both checks
	/// pass for its sprite.
	/// </summary>
	private void FixedUpdate()
	{
		// Both checks must pass; until then the sprite keeps the hidden state SetIcon gave it.
		if (this.m_UI.m_ItemIconSprite.IsLoadComplete() && DynamicSpriteManager.NotifyBlitComplete(this.m_UI.m_ItemIconSprite))
		{
			this.m_UI.m_ItemIconSprite.GetComponent<Renderer>().enabled = true;
		}
		if (this.m_UI.m_ItemIconShadowSprite.IsLoadComplete() && DynamicSpriteManager.NotifyBlitComplete(this.m_UI.m_ItemIconShadowSprite))
		{
			this.m_UI.m_ItemIconShadowSprite.GetComponent<Renderer>().enabled = true;
		}
	}

	public void SetFacilityID(FACILITY_ID facilityId)
	{
		this.m_FacilityId = facilityId;
		this.m_FacilityItemList = FacilityUtil.FacilityId2ItemList(facilityId);
	}

	public void SetIcon(ItemList item)
	{
		// Any load already in progress is cancelled before the new item is assigned, so a reused
		// cell starts from the requested item only.
		this.m_UI.m_ItemIconSprite.loadAsync = true;
		this.m_UI.m_ItemIconSprite.dynamicAtlasAutoLoad = false;
		this.m_UI.m_ItemIconSprite.CancelLoad();
		SpriteUtility.SetItemSprite3(this.m_UI.m_ItemIconSprite, item, ItemMaterialType.Default);
		this.m_UI.m_ItemIconSprite.LoadDynamicSprite(ResourceLoader.PRIORITY.MIDDLE);
		this.m_UI.m_ItemIconSprite.scale = ShopIconUtil.GetItemIconScale(item, this.m_UI.m_ItemIconSprite);
		// Stays hidden until FixedUpdate sees the load and blit finish.
		this.m_UI.m_ItemIconSprite.GetComponent<Renderer>().enabled = false;
		// The shadow gets the same item, load priority and scale as the icon; SetIconShadow
		// separately decides whether its object is active at all.
		this.m_UI.m_ItemIconShadowSprite.loadAsync = true;
		this.m_UI.m_ItemIconShadowSprite.dynamicAtlasAutoLoad = false;
		this.m_UI.m_ItemIconShadowSprite.CancelLoad();
		SpriteUtility.SetItemSprite3(this.m_UI.m_ItemIconShadowSprite, item, ItemMaterialType.Default);
		this.m_UI.m_ItemIconShadowSprite.LoadDynamicSprite(ResourceLoader.PRIORITY.MIDDLE);
		this.m_UI.m_ItemIconShadowSprite.scale = ShopIconUtil.GetItemIconScale(item, this.m_UI.m_ItemIconShadowSprite);
		this.m_UI.m_ItemIconShadowSprite.GetComponent<Renderer>().enabled = false;
	}

	public void SetStarCase()
	{
		int allAbilitiesCount = FacilityEnhanceUtil.GetAllAbilitiesCount(this.m_FacilityItemList);
		// Spacing between stars: with 4 abilities and width 150 the step is 50, giving x = -75,
		// -25, 25, 75. With exactly one ability the single star is centred.
		float starStep = (allAbilitiesCount > 1) ? this.StarWidth / (float)(allAbilitiesCount - 1) : 0f;
		float firstStarX = (allAbilitiesCount > 1) ? this.StarWidth / 2f * -1f : 0f;
		// Stars past the ability count are hidden. If the list holds fewer stars than there are
		// abilities, the extra abilities get no star.
		for (int i = 0; i < this.m_UI.m_StarLock.Count; i++)
		{
			if (i < allAbilitiesCount)
			{
				this.m_UI.m_StarLock[i].gameObject.SetActive(true);
				this.m_UI.m_StarLock[i].transform.localPosition = new Vector3(firstStarX + starStep * (float)i, 0f, -1f);
			}
			else
			{
				this.m_UI.m_StarLock[i].gameObject.SetActive(false);
			}
		}
	}

	public void SetStar()
	{
		int allAbilitiesCount = FacilityEnhanceUtil.GetAllAbilitiesCount(this.m_FacilityItemList);
		float starStep = (allAbilitiesCount > 1) ? this.StarWidth / (float)(allAbilitiesCount - 1) : 0f;
		float firstStarX = (allAbilitiesCount > 1) ? this.StarWidth / 2f * -1f : 0f;
		// Unlocked stars reuse the case positions from SetStarCase so each one sits over its case.
		// Example: 4 abilities with 2 unlocked shows stars at x = -75 and -25 and hides the
		// others.
		int unlockedStarCount = FacilityEnhanceUtil.GetUnlockedStarCount(this.m_FacilityId);
		for (int i = 0; i < this.m_UI.m_StarUnlock.Count; i++)
		{
			if (i < allAbilitiesCount)
			{
				this.m_UI.m_StarUnlock[i].transform.localPosition = new Vector3(firstStarX + starStep * (float)i, 0f, -1f);
				if (i < unlockedStarCount)
				{
					this.m_UI.m_StarUnlock[i].gameObject.SetActive(true);
				}
				else
				{
					this.m_UI.m_StarUnlock[i].gameObject.SetActive(false);
				}
			}
			else
			{
				this.m_UI.m_StarUnlock[i].gameObject.SetActive(false);
			}
		}
	}

	public void SetIconShadow()
	{
		int allAbilitiesCount = FacilityEnhanceUtil.GetAllAbilitiesCount(this.m_FacilityItemList);
		int unlockedStarCount = FacilityEnhanceUtil.GetUnlockedStarCount(this.m_FacilityId);
		// The shadow is shown only when every ability is unlocked. For example, 4 of 4 shows it
		// and 3 of 4 hides it.
		if (allAbilitiesCount == unlockedStarCount)
		{
			this.m_UI.m_ItemIconShadowSprite.gameObject.SetActive(true);
		}
		else
		{
			this.m_UI.m_ItemIconShadowSprite.gameObject.SetActive(false);
		}
	}
}
