/*
 * Two camera targets: Game is 0 and UI is 1.
 */
using UnityEngine;

public enum TargetCameraType
{
	Game,
	UI,
}
