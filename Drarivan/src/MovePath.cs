using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A path that a cat follows point by point (CharacterStateBase.MovePathAsync), each point reached by walking,
/// running or jumping.
/// </summary>
public class MovePath
{
	public enum Type
	{
		Walk,
		Running,
		Jump,
	}

	public class Point
	{
		public Vector3 position;
		public Type type;

		public Point(Vector3 position, Type type)
		{
			this.position = position;
			this.type = type;
		}
	}

	public Point[] points = new Point[0];
}
