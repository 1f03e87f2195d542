using DynamicAtlas;

/// <summary>
/// Keeps a cached asset alive while held: the reference is taken on creation and let go when the holder is collected,
/// after which ResourceManager unloads the asset.
/// </summary>
public class ResourceHolder
{
	private ReferenceCountingAsset m_Asset;

	public ResourceHolder(ReferenceCountingAsset asset)
	{
		m_Asset = asset;
		m_Asset.AddRef();
	}

	~ResourceHolder()
	{
		m_Asset.Release();
	}

	public UnityEngine.Object Resource
	{
		get { return m_Asset.Resource; }
	}

	/// <summary>
	/// Whether the held asset bundle has an asset of this name.
	/// </summary>
	public bool Contains(string name)
	{
		return Load(name) != null;
	}

	public UnityEngine.Object Load(string name)
	{
		UnityEngine.AssetBundle bundle = m_Asset.Resource as UnityEngine.AssetBundle;
		return bundle != null ? bundle.LoadAsset(name) : null;
	}
}
