// Stand-in for the ex2D plug-in's sprite: an atlas element on a quad, with the dynamic-atlas load state of its texture.
using DynamicAtlas;
using UnityEngine;

public class exSprite : exSpriteBase
{
	[SerializeField] exAtlas m_Atlas;
	[SerializeField] int m_Index = -1;
	bool m_HFlipped;

	public bool loadAsync;
	public bool dynamicAtlasAutoLoad = true;

	// Dynamic atlas: the texture asked for (read name), its priority, the texture shown now and its place on the atlas page.
	string m_ReadName;
	ResourceLoader.PRIORITY m_Priority = ResourceLoader.PRIORITY.MIDDLE;
	string m_NowTextureName;
	Texture2D m_PageTexture;
	Rect m_PageCoords;

	public exAtlas atlas { get { return m_Atlas; } }
	public int index { get { return m_Index; } }
	public bool isHFlipped { get { return m_HFlipped; } }
	public bool IsDynamic { get { return m_Atlas != null && m_Atlas.dynamic; } }

	exAtlas.Element element { get { return m_Atlas != null && m_Index >= 0 && m_Index < m_Atlas.elements.Count ? m_Atlas.elements[m_Index] : null; } }
	public string textureName { get { var e = element; return e == null ? null : e.name; } }
	public string textureGUID { get { var e = element; return e == null ? null : e.guid; } }

	protected override Rect uvRect { get { var e = element; return m_PageTexture != null ? m_PageCoords : e == null ? base.uvRect : e.coords; } }
	protected override bool uvFlipped { get { return m_HFlipped; } }

	public void SetSprite(exAtlas atlas, int index, bool resize = true)
	{
		m_Atlas = atlas;
		m_Index = index;
		var e = element;
		if (e != null && resize && !customSize)
		{
			m_Width = useTextureOffset ? e.originalWidth : e.trimRect.width;
			m_Height = useTextureOffset ? e.originalHeight : e.trimRect.height;
		}
		m_Dirty = true;
		if (!IsDynamic) { CancelLoad(); m_PageTexture = null; m_NowTextureName = textureName; }
		else if (dynamicAtlasAutoLoad) LoadDynamicSprite();
	}

	// A given material goes on the renderer; without one the renderer keeps its own.
	public void SetSprite(exAtlas atlas, int index, bool resize, Material material)
	{
		var r = GetComponent<Renderer>();
		if (material != null && r != null) r.sharedMaterial = material;
		SetSprite(atlas, index, resize);
	}

	public void SetSprite(exAtlas atlas, string guid, bool resize = true)
	{
		SetSprite(atlas, atlas == null ? -1 : atlas.GetIndexByGUID(guid), resize);
	}

	public void HFlip()
	{
		m_HFlipped = !m_HFlipped;
		m_Dirty = true;
	}

	// Asks the dynamic atlas for the texture of the current element, unless it is the one already asked for.
	public void LoadDynamicSprite(ResourceLoader.PRIORITY? priority = null)
	{
		if (priority.HasValue) m_Priority = priority.Value;
		var e = element;
		if (!IsDynamic || e == null || e.name == m_ReadName) return;
		m_ReadName = e.name;
		DynamicSpriteManager.LoadDynamicSprite(this, e.name, e.originalWidth, e.originalHeight, m_Priority, OnBlit);
		if (!loadAsync) DynamicSpriteManager.Loader.Update();
	}

	void OnBlit(Texture2D page, Rect pixels)
	{
		m_PageTexture = page;
		m_PageCoords = new Rect(pixels.x / page.width, pixels.y / page.height, pixels.width / page.width, pixels.height / page.height);
		m_NowTextureName = m_ReadName;
		m_Dirty = true;
	}

	public void SetDynamicSpritePriority(ResourceLoader.PRIORITY priority)
	{
		m_Priority = priority;
		DynamicSpriteManager.SetPriority(this, priority);
	}

	public void CancelLoad()
	{
		if (m_ReadName == null) return;
		DynamicSpriteManager.CancelLoad(this);
		m_ReadName = null;
	}

	public bool IsLoadComplete()
	{
		bool failed = false;
		return IsLoadComplete(ref failed);
	}

	// A sprite off the dynamic atlas has nothing to wait for.
	public bool IsLoadComplete(ref bool failed)
	{
		failed = false;
		return !IsDynamic || DynamicSpriteManager.IsLoadComplete(this, out failed);
	}

	// Takes up the page place that NotifyBlitComplete handed over.
	public void UpdateDynamicAtlasMesh()
	{
		Commit();
	}

	public string GetNowTextureName()
	{
		return m_NowTextureName;
	}

	public void ReadNameClear()
	{
		m_ReadName = null;
	}

	void OnDestroy()
	{
		CancelLoad();
	}
}
