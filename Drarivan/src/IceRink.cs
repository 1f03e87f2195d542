using UnityEngine;

/// <summary>
/// スケートリンクのタイル: registers itself with TileDecopartsManager under its map coordinate
/// while it is placed, so others can find the rink at a grid.
/// </summary>
public class IceRink : DecopartsManager
{
	private Vector2Int m_RegisteredCoord = Vector2Int.minValue;

	protected override void OnChangePosition()
	{
		_Unregister();
		m_RegisteredCoord = objManager.m_Coord;
		TileDecopartsManager.I.UpdateIceRink(m_RegisteredCoord, this);
	}

	void OnDestroy()
	{
		_Unregister();
	}

	void _Unregister()
	{
		if (m_RegisteredCoord == Vector2Int.minValue || TileDecopartsManager.I == null)
		{
			return;
		}
		// Another rink may have taken the coordinate since; only our own entry is removed.
		if (TileDecopartsManager.I.GetIceRink(m_RegisteredCoord) == this)
		{
			TileDecopartsManager.I.UnregisterIceRink(m_RegisteredCoord, this);
		}
		m_RegisteredCoord = Vector2Int.minValue;
	}
}
