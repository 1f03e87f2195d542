/*
 * Loads a tutorial texture from "Tutorial/" plus AssetName when none is assigned, and puts it on
 * the material in Start. On destroy, it detaches the texture and unloads it.
 */
using UnityEngine;

public class TutorialInit : MonoBehaviour
{
	public Material CurrentMaterial = null;		// 配置先ﾏﾃﾘｱﾙ
	public Texture  ResTexture      = null;		// 配置ﾃｸｽﾁｬ
	public string	AssetName		= string.Empty;

	void Start ()
	{
		if( ResTexture == null )
			ResTexture = ResUtils.LoadResource<Texture>( "Tutorial/" + this.AssetName );

		if( CurrentMaterial != null )
			CurrentMaterial.mainTexture = ResTexture;
	}

	void OnDestroy ()
	{
		// The material is detached first so that it no longer refers to the texture being
		// unloaded.
		if( CurrentMaterial != null )
			CurrentMaterial.mainTexture = null;

		if( ResTexture != null )
		{
			ResUtils.UnloadResource( ResTexture );
			ResTexture = null;
		}
	}
}
