/*
 * Per-cell grid state: object and tile codes, an object id starting at int.MinValue, grid
 * coordinates, and NonSerialized scene points.
 */
using System;
using UnityEngine;
using SaveModel2 = SaveDataModel_2;

public class MapGridController
{
	public int m_ObjectType;

	public int m_ObjectId = -2147483648;

	public int m_TileType;

	[NonSerialized]
	public UnityEngine.Vector3 m_MapPoint;

	[NonSerialized]
	public UnityEngine.Vector3 m_CharaWalkPoint;

	public Vector2Int m_Coord;

	public bool m_IsExtended;
}
