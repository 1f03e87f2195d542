/*
 * Holds the tunnel decoration's scene objects and its inspector-set entry points and routes for
 * the pink, blue, yellow and sit positions; InitForSlot shows the decoration through SetDisplay.
 */
using System;

public partial class Cat17Tunnel : DecopartsManager
{
	/// <summary>
	/// The constant is not read anywhere in this class.
	/// </summary>
	private const int ROUTE_MAX = 3;

	public UnityEngine.GameObject[] object3D;

	public UnityEngine.Vector2 inEntryPink;

	public UnityEngine.Vector2 inEntryBlue;

	public UnityEngine.Vector2 inEntryYellow;

	public UnityEngine.Vector2 inEntrySitLeft;

	public UnityEngine.Vector2 inEntrySitRight;

	public UnityEngine.Vector2 outEntryPink;

	public UnityEngine.Vector2 outEntryYellow;

	public RouteParam[] pinkRoute;

	public RouteParam[] blueRoute;

	public RouteParam[] yellowRoute;

	public RouteParam[] sitLeftRoute;

	public RouteParam[] sitRightRoute;

	public RouteParam[] pinkOutRoute;

	public RouteParam[] yellowOutRoute;

	public UnityEngine.Vector3[] pipeLine;

	public void InitForSlot()
	{
		SetDisplay(true);
	}

	public void SetDisplay(bool boolean)
	{
		// Each object3D entry is switched before this component's own GameObject; an empty array
		// only switches that GameObject.
		for (int i = 0; i < object3D.Length; i++)
		{
			object3D[i].SetActive(boolean);
		}
		base.gameObject.SetActive(boolean);
	}
}
