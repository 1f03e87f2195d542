using UnityEngine;

public class ShopBackground : MonoBehaviour {
	
	[SerializeField] private Renderer	m_BackgroundRenderer;
	private Vector2						m_offset;

	// Use this for initialization
	void Start () {
		if(m_BackgroundRenderer != null) {
			// Starts from the material's existing offset so the first scroll adds to it instead of
			// jumping back to zero.
			m_offset = m_BackgroundRenderer.material.GetTextureOffset("_MainTex");
		}

	}

	/// <summary>
	/// テクスチャオフセット値の加算.
	/// </summary>
	/// <param name="moveDirection">移動方向</param>
	public void AddTextureOffset(Vector2 moveDirection) {
		// Offsets build up over time; Normarize keeps them inside [0,1) so the float value never
		// keeps growing.
		m_offset += moveDirection;
		SetTextureOffset(m_offset);
	}

	/// <summary>
	/// テクスチャオフセット値の設定.
	/// </summary>
	/// <param name="offset">設定値</param>
	private void SetTextureOffset(Vector2 offset) {
		if(m_BackgroundRenderer.material != null) {
			//offsetをNormarizeを行ってから代入
			m_offset = Normarize(offset);
			m_BackgroundRenderer.material.SetTextureOffset("_MainTex", m_offset);
		}
	}

	/// <summary>
	/// テクスチャオフセットのNormarize.
	/// </summary>
	/// <returns>The normarize.</returns>
	/// <param name="v">V.</param>
	private Vector2 Normarize(Vector2 v) {
		//X座標
		if(v.x >= 1.0f) {
			v.x = v.x - 1.0f;
		}
		else if(v.x < 0.0f) {
			v.x = v.x + 1.0f;
		}

		//Y座標
		if(v.y >= 1.0f) {
			v.y = v.y - 1.0f;
		}
		else if(v.y < 0.0f) {
			v.y = v.y + 1.0f;
		}

		return v;
	}
}
