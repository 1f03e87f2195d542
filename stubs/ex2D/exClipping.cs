// Stand-in for the ex2D plug-in's clipping plane: keeps the planes it clips.
using System.Collections.Generic;
using UnityEngine;

public class exClipping : exPlane
{
	public List<exPlane> planes = new List<exPlane>();

	public void AddPlane(exPlane plane)
	{
		if (!planes.Contains(plane)) planes.Add(plane);
	}
}
