/*
 * Three states valued 0 to 2: NONE, WIDTH and HEIGHT.
 */
using UnityEngine;

public enum ScrollState
{
	NONE,
	WIDTH,
	HEIGHT
}
