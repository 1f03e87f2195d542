/*
 * Loads accessory prefabs from Resources by name through one lazily created instance. Each
 * successfully loaded prefab is kept in a dictionary, so later requests for the same name skip
 * Resources.Load.
 */
using System.Collections.Generic;
using UnityEngine;

public class AccessoryResourceHolder
{
	private static AccessoryResourceHolder sInstance;

	private Dictionary<string, GameObject> m_LoadedGameObject = new Dictionary<string, GameObject>();

	private AccessoryResourceHolder()
	{
	}

	public static AccessoryResourceHolder I
	{
		get
		{
			if (AccessoryResourceHolder.sInstance == null) {
				AccessoryResourceHolder.sInstance = new AccessoryResourceHolder();
			}
			return AccessoryResourceHolder.sInstance;
		}
	}

	/// <summary>
	/// A name that fails to load is not cached: the call logs an error and returns null, and every
	/// later call for that name tries again.
	/// </summary>
	public GameObject GetAccessoryResource(string name)
	{
		GameObject prefab = null;
		if (this.m_LoadedGameObject.ContainsKey(name)) {
			prefab = this.m_LoadedGameObject[name];
		} else {
			prefab = UnityEngine.Resources.Load<GameObject>(name);
			if (prefab == null) {
				Debug.LogError(name + " prefab isn't found.");
			} else {
				this.m_LoadedGameObject.Add(name, prefab);
			}
		}
		return prefab;
	}
}
