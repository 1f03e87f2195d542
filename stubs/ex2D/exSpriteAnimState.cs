// Stand-in for the ex2D plug-in's playing state of one clip: its name, the frame end times and the time played.
using System.Collections.Generic;
using UnityEngine;

public class exSpriteAnimState
{
	public string name;
	public exSpriteAnimClip clip;
	public float time;
	public float length;
	public List<float> frameTimes = new List<float>();

	public exSpriteAnimState(exSpriteAnimClip clip)
	{
		this.clip = clip;
		name = clip.name;
		foreach (var fi in clip.frameInfos)
		{
			length += fi.length / Mathf.Max(clip.speed, 0.0001f);
			frameTimes.Add(length);
		}
	}

	// Index of the frame shown at the given time.
	public int GetFrameIndex(float t)
	{
		if (frameTimes.Count == 0) return -1;
		if (clip.wrapMode == WrapMode.Loop && length > 0) t = Mathf.Repeat(t, length);
		for (int i = 0; i < frameTimes.Count; ++i)
		{
			if (t < frameTimes[i]) return i;
		}
		return frameTimes.Count - 1;
	}
}
