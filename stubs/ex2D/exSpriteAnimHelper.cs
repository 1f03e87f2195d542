// Stand-in for the ex2D plug-in's animation pump: steps every enabled exSpriteAnimation once a frame.
using System.Collections.Generic;
using UnityEngine;

public static class exSpriteAnimHelper
{
	static readonly List<exSpriteAnimation> s_Animations = new List<exSpriteAnimation>();
	internal static int lastFrame = int.MinValue;

	internal static void Add(exSpriteAnimation anim)
	{
		if (!s_Animations.Contains(anim)) s_Animations.Add(anim);
	}

	internal static void Remove(exSpriteAnimation anim)
	{
		s_Animations.Remove(anim);
	}

	public static void AllLateUpdate()
	{
		if (lastFrame == Time.frameCount) return;
		lastFrame = Time.frameCount;
		float dt = Time.deltaTime;
		foreach (var anim in s_Animations.ToArray())
		{
			if (anim != null) anim.Step(dt);
		}
	}
}
