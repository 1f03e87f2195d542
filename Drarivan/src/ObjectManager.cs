using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 配置物. Every object on the map carries one: its item, its cell (the lowest corner of its square), its turn and the
/// colour of its sprites while it is lifted and moved.
/// </summary>
public class ObjectManager : MonoBehaviour
{
	public static List<ObjectManager> m_AllObject = new List<ObjectManager>();

	/// <summary>
	/// The object the player is moving now, null when none.
	/// </summary>
	public static ObjectManager m_MovingObject;

	public Vector2Int m_Coord = Vector2Int.minValue;
	public Vector2Int m_OldCoord = Vector2Int.minValue;
	public ItemList m_Item = ItemList.NONE;
	public int m_ObjectType = -1;
	public int m_SideDiamond = 1;
	public bool m_IsBlink;
	public bool m_BlinkColorFlag;
	public bool m_MoveObjectFlag = true;
	public bool m_StartLifting;
	public bool m_freezeChangeCollider;
	[NonSerialized] public List<exSprite> m_ObjectAllSprite = new List<exSprite>();

	public bool IsQuickPutAway { get; set; }
	public bool HasTurned { get { return m_HasTurned; } }

	private bool m_HasTurned;
	private bool m_IsFixed = true;
	private bool m_IsReady;
	private bool m_IsReLoading;
	private bool m_BuySelect;
	private bool m_DistanceCancel;
	private int m_GridType;
	private string m_Folder = string.Empty;
	private Vector3 m_DefaultScale = Vector3.one;
	private float m_BlinkTime;

	private static readonly Color COLOR_RED = new Color(1f, 0.4f, 0.4f, 1f);
	private static readonly Color COLOR_DARK = new Color(0.5f, 0.5f, 0.5f, 1f);

	private void Awake()
	{
		m_DefaultScale = transform.localScale;
		if (m_Item == ItemList.NONE) SetItemFromName();
		if (!m_AllObject.Contains(this)) m_AllObject.Add(this);
	}

	private void OnDestroy()
	{
		m_AllObject.Remove(this);
		if (m_MovingObject == this) m_MovingObject = null;
	}

	private void Update()
	{
		// Lifted objects blink between white and their fault colour (red where they cannot be put).
		if (!m_IsBlink) return;
		m_BlinkTime += Time.deltaTime;
		float brightness = 0.6f + 0.4f * Mathf.Abs(Mathf.Sin(m_BlinkTime * Mathf.PI));
		Color baseColor = m_BlinkColorFlag ? COLOR_RED : Color.white;
		SetSpriteColor(new Color(baseColor.r * brightness, baseColor.g * brightness, baseColor.b * brightness, 1f));
	}

	/// <summary>
	/// The item comes from the object name, the names the prefabs carry.
	/// </summary>
	public void SetItemFromName()
	{
		string itemName = gameObject.name.Replace("(Clone)", string.Empty).Trim();
		if (Enum.IsDefined(typeof(ItemList), itemName))
		{
			m_Item = (ItemList)Enum.Parse(typeof(ItemList), itemName);
			m_ObjectType = (int)m_Item;
			int side = GameController.GetDiamondSide(m_Item);
			if (side > 0) m_SideDiamond = side;
		}
	}

	/// <summary>
	/// 一辺のマス数: the smallest edge whose square holds the diamonds.
	/// </summary>
	public int EdgeLength()
	{
		int edge = 1;
		while (edge * edge < m_SideDiamond) edge++;
		return edge;
	}

	public Vector3 GetCenter()
	{
		var map = MapController.sInstance;
		if (map == null || !map.Inside(m_Coord)) return transform.position;
		int edge = EdgeLength() - 1;
		return (map.GetPositionByCoord(m_Coord) + map.GetPositionByCoord(m_Coord + new Vector2Int(edge, edge))) * 0.5f;
	}

	/// <summary>
	/// Puts the object on the map at coord, as objectType (its own item when null), and sets it there.
	/// </summary>
	public void SetOnMap(Vector2Int coord, int? objectType = null)
	{
		if (objectType.HasValue)
		{
			m_ObjectType = objectType.Value;
			if (m_ObjectType >= 0)
			{
				m_Item = (ItemList)m_ObjectType;
				int side = GameController.GetDiamondSide(m_Item);
				if (side > 0) m_SideDiamond = side;
			}
		}
		m_Coord = coord;
		var map = MapController.sInstance;
		if (map != null && map.Inside(coord))
		{
			map.SetObjectType(coord, EdgeLength(), m_ObjectType, this, gameObject.name, m_Item, GetComponent<DecoPartTile>() != null);
			Vector3 p = map.GetMapGrid(coord).m_MapPoint;
			transform.localPosition = new Vector3(p.x, p.y - 1f, p.y - 10f);
		}
		if (!m_AllObject.Contains(this)) m_AllObject.Add(this);
		m_IsFixed = true;
	}

	/// <summary>
	/// Loads the object's sprites (textures come through the resource loader); onLoaded runs once they are set.
	/// </summary>
	public void SpriteLoad(MapController.AREA area, Action onLoaded)
	{
		m_IsReLoading = m_IsReady;
		UpdateSpriteInfos();
		m_IsReady = true;
		m_IsReLoading = false;
		if (onLoaded != null) onLoaded();
	}

	public bool IsReady() { return m_IsReady; }
	public bool IsReLoading() { return m_IsReLoading; }

	public void SetGridType(int gridType) { m_GridType = gridType; }
	public void SetFolder(string folder) { m_Folder = folder; }

	public void UpdateSpriteInfos()
	{
		m_ObjectAllSprite = new List<exSprite>(GetComponentsInChildren<exSprite>(true));
	}

	#region ターン
	/// <summary>
	/// Mirrors the object left to right.
	/// </summary>
	public void ObjectTurn()
	{
		m_HasTurned = !m_HasTurned;
		Vector3 s = transform.localScale;
		transform.localScale = new Vector3(-s.x, s.y, s.z);
		m_DefaultScale = new Vector3(-m_DefaultScale.x, m_DefaultScale.y, m_DefaultScale.z);
	}

	/// <summary>
	/// Children added after a turn are mirrored to match.
	/// </summary>
	public void TurnChilds()
	{
		foreach (Transform child in transform)
		{
			Vector3 s = child.localScale;
			child.localScale = new Vector3(-s.x, s.y, s.z);
		}
	}
	#endregion

	#region 移動
	public bool IsFixed() { return m_IsFixed; }

	/// <summary>
	/// Called as the object is lifted: it remembers where it stood and becomes the moving object.
	/// </summary>
	public void LiftReady()
	{
		m_OldCoord = m_Coord;
		m_IsFixed = false;
		m_MovingObject = this;
		transform.localScale = m_DefaultScale * 1.1f;
	}

	/// <summary>
	/// Called once the object is put down.
	/// </summary>
	public void OnFixed()
	{
		m_IsFixed = true;
		m_IsBlink = false;
		m_StartLifting = false;
		m_BuySelect = false;
		if (m_MovingObject == this) m_MovingObject = null;
		TapWhite();
	}

	public void SetBuySelectFlag() { m_BuySelect = true; m_IsFixed = false; }

	public void ReqDistanceCancel(bool cancel) { m_DistanceCancel = cancel; }

	/// <summary>
	/// Back to the cell it was lifted from.
	/// </summary>
	public void SetDefaultPosition()
	{
		if (m_OldCoord == Vector2Int.minValue || MapController.sInstance == null || !MapController.sInstance.Inside(m_OldCoord)) return;
		m_Coord = m_OldCoord;
		Vector3 p = MapController.sInstance.GetMapGrid(m_Coord).m_MapPoint;
		transform.localPosition = new Vector3(p.x, p.y - 1f, p.y - 10f);
	}

	public void SetDefaultScale() { transform.localScale = m_DefaultScale; }

	/// <summary>
	/// Into storage: off the map and gone; in put-away mode it is kept for the mode's undo.
	/// </summary>
	public void PutAway()
	{
		m_IsBlink = false;
		PutAwayModeController.I.EnqueueInfo(this);
		Destroy();
	}

	public void Destroy()
	{
		m_AllObject.Remove(this);
		if (m_MovingObject == this) m_MovingObject = null;
		UnityEngine.Object.Destroy(gameObject);
	}
	#endregion

	#region 色
	public void TapWhite() { SetSpriteColor(Color.white); }
	public void TapRed() { SetSpriteColor(COLOR_RED); }
	public void TapDark() { SetSpriteColor(COLOR_DARK); }

	public void RemoveBlink()
	{
		m_IsBlink = false;
		m_BlinkColorFlag = false;
		m_BlinkTime = 0f;
		TapWhite();
	}

	private void SetSpriteColor(Color color)
	{
		if (m_ObjectAllSprite == null) return;
		foreach (var sprite in m_ObjectAllSprite)
		{
			if (sprite != null) sprite.color = color;
		}
	}
	#endregion
}
