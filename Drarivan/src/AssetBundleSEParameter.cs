/*
 * Supplies sound-effect clips from an asset bundle named se_ plus CHARA_NAME, which subclasses
 * override per character; with the default empty name the bundle is just se_.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// AssetBundle をアクセスする専用パラメータ.
/// AssetbundleName_Effect
/// </summary>
public class AssetBundleSEParameter : SEParameter
{
	private const string ASSETBUNDLE_PREFIX = "se_";

	public virtual string ROOT_PATH
	{
		get
		{
			return "Assets/Brarovik/Art/" + RESOURCE_BASE_PATH;
		}
	}
	public virtual string RESOURCE_BASE_PATH
	{
		get { return "Sound/SE"; }
	}
	public virtual string CHARA_NAME {
		get { return string.Empty; }
	}

	public string ASSETBUNDLE_URL
	{
		get
		{
			return ASSETBUNDLE_PREFIX + CHARA_NAME;
		}
	}

	public override AudioClip GetClip(string path)
	{
		// Only the file name of path is used as the asset name, so Sound/SE/click.wav becomes
		// click.wav. Returns null if the bundle or name is missing or the asset is not an
		// AudioClip.
		string assetbundleName = ASSETBUNDLE_PREFIX + CHARA_NAME;
		var resource = Singleton<ResourceManager>.I.GetResource(assetbundleName);
		if (resource == null)
		{
			return null;
		}

		string audioName = Path.GetFileName(path);

		if (resource.Contains(audioName) == false)
		{
			return null;
		}
		var clip = resource.Load(audioName) as AudioClip;
		if (clip == null)
		{
			return null;
		}

		return clip;
	}
}
