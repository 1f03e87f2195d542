using UnityEngine;

/// <summary>
/// Kind of a map space, as passed to MapController.SetObjectType with an ObstableType. NONE 0 is an open space.
/// </summary>
public enum SpaceType
{
	NONE,
	OBSTACLE,	// 障害物
}
