/*
 * Loads sound-effect AudioClips from Unity Resources under a base folder that subclasses can
 * replace by overriding RESOURCE_BASE_PATH.
 */
using UnityEngine;

public class SEParameter : ScriptableObject
{
	public virtual string ROOT_PATH
	{
		get
		{
			return "Assets/Brarovik/Resources/" + RESOURCE_BASE_PATH;
		}
	}

	public virtual string RESOURCE_BASE_PATH
	{
		get
		{
			return "SE";
		}
	}

	/// <summary>
	/// Loads by the raw path without the base folder, unlike GetClip.
	/// </summary>
	protected void _Cache(string path)
	{
		AudioClip value = (AudioClip)Resources.Load(path);
		SoundManager.ClipDict.Add(path, value);
	}

	public virtual AudioClip GetClip(string path)
	{
		AudioClip audioClip = null;
		if (string.IsNullOrEmpty(path))
		{
			Debug.LogWarning("AudioClip path is null");
			return null;
		}
		string path2 = AssetPathUtils.CombinePaths(RESOURCE_BASE_PATH, path);
		audioClip = (Resources.Load(path2) as AudioClip);
		// A missing asset, or one that is not an AudioClip, comes back null from the as cast and
		// is logged as an error.
		if (audioClip == null)
		{
			Debug.LogError("Audioclip is not found. path : " + path2);
			return null;
		}
		return audioClip;
	}
}
