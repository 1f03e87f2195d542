/*
 * Reference-counts textures for materials listed in the inspector so they can be loaded and
 * unloaded per scene. Awake copies each serialized entry into a static table keyed by material and
 * then destroys its own GameObject, so the table outlives the component. Retain loads the main
 * texture, plus an optional alpha texture, on the first reference and counts later ones. Release
 * unloads both textures when the count drops back to zero. Retain and Release calls for a material
 * must be balanced.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// テクスチャリソースの生成/破棄を行う
/// </summary>
public class TextureManager : MonoBehaviour 
{
	// 各sceneで以下処理を追加してください
	//   Start()時 : TextureManager.Retains(materials_to_use);
	//   Destroy時 : TextureManager.Releases(materials_to_use);

	[Serializable]
	public class MappingInfo_
	{
		public Material material;
		public string   texturePath;		// テクスチャファイルのパス
		public string   alphaTexturePath;	// アルファテクスチャファイルのパス
	}

	private const string alphaTexPropertyName = "_AlphaTex";
	/// <summary>
	/// These are the inspector entries. They are read only once, in Awake.
	/// </summary>
	[SerializeField] private MappingInfo_[] mappingInfo;

	public class MappingInfo {
		public Material material;
		public string   texturePath;		// テクスチャファイルのパス
		public string   alphaTexturePath;	// アルファテクスチャファイルのパス
		public int 		refcnt;				// 参照カウンタ
	}
	/// <summary>
	/// This table is static, so registrations from every instance accumulate and persist across
	/// scenes.
	/// </summary>
	private static Dictionary<Material, MappingInfo> material2info = new Dictionary<Material, MappingInfo>();

	/// <summary>
	/// テクスチャ情報をマッピングテーブルへ登録
	/// </summary>
	private void Awake()
	{
		foreach( var i in mappingInfo ) {
			var material  = i.material;
			// Entries with no material are skipped.
			if( object.ReferenceEquals( material, null ) ) {
				continue;
			}

			var info = new MappingInfo();
			info.material          = material;
			info.texturePath       = i.texturePath;
			info.alphaTexturePath  = i.alphaTexturePath;
			info.refcnt            = 0;
			// When a material is listed more than once, the first registration wins and later
			// paths are ignored.
			if ( !material2info.ContainsKey(info.material) ) {
				material2info.Add (info.material, info);
			}
		}
		Destroy( gameObject );
	}


	/// <summary>
	/// テクスチャ読み込みまとめ関数(各シーンからコールすること)
	/// </summary>
	public static void Retains( params Material[] materials )
	{
		foreach( var material in materials ) {
			Retain( material );
		}
	}

	public static void Retain( Material material )
	{
		if (material == null) {
			return;
		}

		MappingInfo info = null;
		if (!material2info.TryGetValue(material, out info)) {
			return;
		}

		// A count of zero or below means nothing is loaded yet. The count is set to 1 only when
		// the main texture loads, so a failed load leaves it unchanged and the next Retain tries
		// again.
		if (info.refcnt <= 0) {
			var texture = ResUtils.LoadResource<Texture2D>(info.texturePath);
			if (texture != null) {
				info.material.mainTexture = texture;
				info.refcnt = 1;
			}
			else {
				Debug.LogError( "テクスチャがありません " + info.texturePath );
			}

			// The alpha texture is loaded whenever a path is set, even if the main texture failed
			// to load.
			if (!String.IsNullOrEmpty(info.alphaTexturePath)) {
				texture = ResUtils.LoadResource<Texture2D>(info.alphaTexturePath);
				info.material.SetTexture(alphaTexPropertyName, texture);
			}
		}
		else {
			info.refcnt++;
		}
	}


	/// <summary>
	/// テクスチャ生成破棄まとめ関数(各シーンから呼ぶ)
	/// </summary>
	public static void Releases( params Material[] materials )
	{
		foreach( var material in materials ) {
			Release( material );
		}
	}

	public static void Release( Material material )
	{
		if (material == null) {
			return;
		}

		MappingInfo info = null;
		if (!material2info.TryGetValue(material, out info)) {
			return;
		}

		// Any remaining reference keeps the textures loaded.
		if ((--info.refcnt) > 0) {
			return;
		}
		// Going negative means Release ran more times than Retain; this is logged and nothing is
		// unloaded. A Retain after a failed load followed by a Release produces exactly this,
		// leaving the count at -1.
		if (info.refcnt < 0) {
			Debug.LogError( "テクスチャ " + info.texturePath + " のReleaseがRetainより多いです" );
			return;
		}

		// The material is detached from the texture before it is unloaded.
		var texture = info.material.mainTexture;
		info.material.mainTexture = null;
		ResUtils.UnloadResource( texture );

		if (!String.IsNullOrEmpty(info.alphaTexturePath)) {
			texture = info.material.GetTexture(alphaTexPropertyName);
			info.material.SetTexture(alphaTexPropertyName, null);
			ResUtils.UnloadResource(texture);
		}
	}
}
