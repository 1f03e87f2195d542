/*
 * Keyframes for an object, kept in step with a sprite animation. Each clip names its sprite clip
 * in syncTarget and lists frames that hold a value, a visibility flag and a local transform.
 * ObjectAnimation keeps the clip and value currently applied.
 */
using UnityEngine;
using System;

public class ObjectAnimation : MonoBehaviour {

	public ObjectAnimationClip current;
	public float value;
	public ObjectAnimationClip[] clips;
}

public class ObjectAnimationClip : ScriptableObject {

	[Serializable]
	public class Frame {
		public int    index;
		public float  value;
		public bool   visiable = true;
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
	}

	public exSpriteAnimClip syncTarget;
	public Frame[] frames = new Frame[1];
	
	private static int _FrameToIndex (Frame frame) {
		return frame.index;
	}

	/// <summary>
	/// Returns null when the position found by ArrayBoundUtility.LowerBound, searching with
	/// _FrameToIndex, falls outside frames.
	/// </summary>
	public Frame GetFrame (int frameIndex) {
		int index = ArrayBoundUtility.LowerBound (frames, frameIndex, _FrameToIndex);
		return (0 <= index && index < frames.Length) ? frames[index] : null;
	}
}
