/*
 * Shows an obtained item and grants it once its animation ends. SetItem points every sprite at the
 * item, starts an immediate dynamic load and hides the sprites. Update reveals each sprite once
 * its load and blit have finished. StartToShutterAnimation waits for the animation manager, adds
 * the count stored by SetItem, updates the UI, and destroys this object one frame later.
 */
using DynamicAtlas;
using Drarivan.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GetItemAnimation : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so the most recently awakened instance is the one held.
	/// </summary>
	public static GetItemAnimation sInstance;

	public GetItemAnimationManager m_AnimeManager;

	[SerializeField]
	private List<exSprite> m_Sprites;

	private bool isTouched;

	private int m_Count;

	private ItemList m_Item = ItemList.NONE;

	private void Awake()
	{
		GetItemAnimation.sInstance = this;
	}

	private void Update()
	{
		List<exSprite>.Enumerator enumerator = this.m_Sprites.GetEnumerator();
		try {
			while (enumerator.MoveNext()) {
				exSprite sprite = enumerator.Current;
				// NotifyBlitComplete is reached only after IsLoadComplete returns true. The sprite
				// is re-enabled on every frame in which both checks hold.
				if (sprite.IsLoadComplete() && DynamicSpriteManager.NotifyBlitComplete(sprite)) {
					sprite.enabled = true;
				}
			}
		} finally {
			((IDisposable)enumerator).Dispose();
		}
	}

	public void SetItem(ItemList item, int count, Vector2 scale)
	{
		this.m_Item = item;
		this.m_Count = count;
		List<exSprite>.Enumerator enumerator = this.m_Sprites.GetEnumerator();
		try {
			while (enumerator.MoveNext()) {
				exSprite sprite = enumerator.Current;
				// Any earlier load is cancelled before the new item sprite is assigned.
				sprite.CancelLoad();
				SpriteUtility.SetItemSprite3(sprite, item, ItemMaterialType.Default);
				sprite.LoadDynamicSprite(ResourceLoader.PRIORITY.IMMEDIATE);
				sprite.scale = scale;
				sprite.enabled = false;
			}
		} finally {
			((IDisposable)enumerator).Dispose();
		}
	}

	public void StartToShutterAnimation(ItemRewardModel reward)
	{
		base.StartCoroutine(this._DelaySetGetItem(reward, delegate {
			UnityEngine.Object.Destroy(base.gameObject);
		}));
	}

	private IEnumerator _DelaySetGetItem(ItemRewardModel reward, Action onFinish)
	{
		while (this.m_AnimeManager.IsAnimationPlaying()) {
			yield return null;
		}
		// The item comes from reward but the amount comes from m_Count, so SetItem must run first;
		// without it the count is 0.
		PlayerController.AddItemCount(reward.item, this.m_Count);
		this.m_AnimeManager.SetUIItems(reward.item);
		// One frame passes between the UI update and the destroy callback.
		yield return null;
		onFinish();
		yield break;
	}
}
