using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Drarivan.Models;

/// <summary>
/// Puts the hiding objects of one hide-and-seek event on the island: every APPER_INTERVAL seconds, with APPER_RATE %,
/// one of the targets (drawn by weight) appears on a free cell while fewer than enableCount stand, seeks remain for this
/// island and the trigger item (if any) is placed.
/// </summary>
public class HideSeekEventGenerator : MonoBehaviour
{
	private UserHideSeekEventModel m_Model;
	private System.Action<int, List<UserHideSeekEventRemainingModel>> m_OnSeek;
	private Dictionary<HideSeekEventObjectManager, int> m_Objects = new Dictionary<HideSeekEventObjectManager, int>();
	private float m_Interval;

	public int EventId
	{
		get { return m_Model.eventId; }
	}

	public void SetParam(UserHideSeekEventModel model, System.Action<int, List<UserHideSeekEventRemainingModel>> onSeek)
	{
		m_Model = model;
		m_OnSeek = onSeek;
	}

	public void RegisterObjectManager(HideSeekEventObjectManager obj, Vector2Int coord)
	{
		MapController.sInstance.RegisterTransientCoords(coord, obj);
	}

	public void UnregisterObjectManager(HideSeekEventObjectManager obj, Vector2Int coord)
	{
		m_Objects.Remove(obj);
	}

	/// <summary>
	/// Takes every object of the event away, then itself.
	/// </summary>
	public void RequestDestroy(System.Action onDestroyed)
	{
		foreach (HideSeekEventObjectManager obj in m_Objects.Keys.ToList())
		{
			if (obj != null) obj.DestoryObject();
		}
		m_Objects.Clear();
		Destroy(gameObject);
		if (onDestroyed != null) onDestroyed();
	}

	void Update()
	{
		m_Interval += Time.deltaTime;
		if (m_Model == null || m_Interval < HideSeekEventConfig.APPER_INTERVAL)
		{
			return;
		}
		m_Interval = 0.0f;
		if (CanAppear() && Random.Range(0, 100) < HideSeekEventConfig.APPER_RATE)
		{
			Appear();
		}
	}

	private bool CanAppear()
	{
		if (FriendIslandController.In() || PlayerController.GetLevel() < HideSeekEventConfig.MIN_LEVEL || m_Objects.Count >= m_Model.enableCount)
		{
			return false;
		}
		// The island id is the map type plus one, as the seek request sends it.
		int islandId = (int)PlayerController.I.GetMapType() + 1;
		UserHideSeekEventRemainingModel seek = m_Model.seeks.FirstOrDefault(x => x.islandId == islandId);
		if (seek == null || seek.remainingCount <= 0)
		{
			return false;
		}
		ItemList trigger = m_Model.triggerItem;
		if (trigger != ItemList.NONE)
		{
			int objectId = GameController.GetItemParam(trigger).ObjectId;
			return MapController.sInstance.GetAllGrids().Any(x => x.m_ObjectType == objectId);
		}
		return true;
	}

	private void Appear()
	{
		List<UserHideSeekEventObjectModel> targets = m_Model.targets;
		if (m_Model.hasOriginal)
		{
			targets = targets.Where(x => !m_Objects.Values.Contains(x.id)).ToList();
		}
		List<Vector2Int> freeSpace = MapController.sInstance.GetTransientPuttableCoords(true);
		int total = targets.Sum(x => x.weight);
		if (total <= 0 || freeSpace.Count == 0)
		{
			return;
		}
		int r = Random.Range(0, total);
		UserHideSeekEventObjectModel target = targets.First(x => (r -= x.weight) < 0);
		GameObject prefab = Resources.Load<GameObject>(target.name);
		if (prefab == null)
		{
			Debug.LogError(target.name + " prefab isn't found.");
			return;
		}
		GameObject go = Instantiate(prefab);
		go.transform.parent = transform;
		Vector2Int coord = freeSpace[Random.Range(0, freeSpace.Count)];
		Vector3 pos = MapController.sInstance.GetPositionByCoord(coord);
		go.transform.localPosition = pos + new Vector3(0, 0, pos.y + 0.1f);
		HideSeekEventObjectManager obj = go.GetComponent<HideSeekEventObjectManager>();
		obj.SetParam(this, m_Model.eventId, target, coord, m_OnSeek);
		m_Objects.Add(obj, target.id);
		// The cell is taken at once so the next appearance does not pick it too.
		MapController.sInstance.RegisterTransientCoords(coord, obj);
	}
}
