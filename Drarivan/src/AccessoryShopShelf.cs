/*
 * Tags a shop shelf with a type and index and caches its transform and the mannequins beneath it.
 * Clear drops both caches so they are rebuilt on next access.
 */
using System.Collections.Generic;
using UnityEngine;

public class AccessoryShopShelf : MonoBehaviour
{
	public enum ShelfType
	{
		COORDINATE,
		RECOMMEND,
		HEAD,
		BODY
	}

	public AccessoryShopShelf.ShelfType m_Type;

	public int m_Index;

	private Transform m_cachedTransform;

	private List<AccessoryMannequin> m_cachedMannequins;

	public Transform CachedTransform
	{
		get
		{
			Transform cachedTransform = this.m_cachedTransform ?? base.transform;
			this.m_cachedTransform = cachedTransform;
			return cachedTransform;
		}
	}

	/// <summary>
	/// The list is rebuilt when it is missing or empty, or when its count differs from the number
	/// of direct children. GetComponentsInChildren also finds nested and own components and skips
	/// inactive ones, so in such layouts the list is rebuilt on every access.
	/// </summary>
	public List<AccessoryMannequin> CachedMannequins
	{
		get
		{
			if (this.m_cachedMannequins == null || this.m_cachedMannequins.Count == 0) {
				this.m_cachedMannequins = new List<AccessoryMannequin>(base.GetComponentsInChildren<AccessoryMannequin>());
			}
			if (this.m_cachedMannequins.Count != base.transform.childCount) {
				this.m_cachedMannequins = new List<AccessoryMannequin>(base.GetComponentsInChildren<AccessoryMannequin>());
			}
			return this.m_cachedMannequins;
		}
	}

	public void Clear()
	{
		this.m_cachedTransform = null;
		this.m_cachedMannequins = null;
	}
}
