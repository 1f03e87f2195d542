// Stand-in for the ex2D plug-in's sprite animation clip asset: a list of atlas frames with their lengths.
using System.Collections.Generic;
using UnityEngine;

public class exSpriteAnimClip : ScriptableObject
{
	[System.Serializable]
	public class FrameInfo
	{
		public exAtlas atlas;
		public int index = -1;
		public float length = 1.0f / 60.0f;

		public string textureName
		{
			get { return atlas != null && index >= 0 && index < atlas.elements.Count ? atlas.elements[index].name : null; }
		}
	}

	// A method of the object that the clip calls when its playing time passes the event's time.
	[System.Serializable]
	public class EventInfo
	{
		public float time;
		public string methodName;
		public int intParam;
	}

	public List<FrameInfo> frameInfos = new List<FrameInfo>();
	public List<EventInfo> eventInfos = new List<EventInfo>();
	public WrapMode wrapMode = WrapMode.Once;
	public float speed = 1.0f;

	// Length at speed 1.
	public float length
	{
		get { float l = 0; foreach (var fi in frameInfos) l += fi.length; return l; }
	}
}
