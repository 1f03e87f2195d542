using UnityEngine;

/// <summary>
/// Kind of obstacle on a SpaceType.OBSTACLE space: a standing tree, or the stump left after it is cut down.
/// </summary>
public enum ObstableType
{
	TREE,		// 木
	TREE_STUMP,	// 切り株
}
