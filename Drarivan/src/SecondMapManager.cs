/*
 * Finds field, park, waterfall and wave meshes under fixed child paths, switches their shared
 * materials to the "Custom/MapModel alpha" shader, and lets callers swap their textures.
 * Initialize must run before the texture setters, which use the materials it fetches. Each frame
 * Update scrolls the river material's texture offset to the right and moves the wave material's
 * offset sideways and up and down, doing nothing for a material that is still unset. Because
 * sharedMaterial is edited, every renderer using those materials sees the new shader, textures and
 * offsets.
 */
using UnityEngine;

public class SecondMapManager : MonoBehaviour
{
	private Transform m_field;		// フィールド
	private Transform m_park;		// 公園
	private Transform m_waterFallLow;		// 低い滝
	private Transform m_waterFallHigh;		// 高い滝
	private Transform m_wave;		// 波

	private Material	m_fieldMat;	// フィールドのマテリアル
	private Material	m_parkMat;	// 公園のマテリアル
	private Material	m_riverMat;	// 川のマテリアル
	private Material	m_waveMat;	// 津波のマテリアル

	private readonly string TRANS_FIELD = "nyanko_Island2/Tile/Mesh_field";
	private readonly string TRANS_PARK = "nyanko_Island2/center/Mesh_park";
	private readonly string TRANS_WATER_FALL_LOW = "nyanko_Island2/WaterfallAll/Mesh_waterFallLow";
	private readonly string TRANS_WATER_FALL_HIGH = "nyanko_Island2/WaterfallAll/Mesh_waterFallHigh";
	private readonly string TRANS_WAVE = "nyanko_Island2/wave/Mesh_wave";

	private static readonly Vector2 BASE_RIVER_OFFSET = new Vector2 (0.875f, 0.0f);	// 川の初期状態
	private Vector2 m_riverOffset = BASE_RIVER_OFFSET;						// 現在の川
	private Vector2 m_waveOffset = new Vector2 (0.8f, 0.0f);				// 現在の津波
	private float m_waveY;

	private bool isAdd = false;

	/// <summary>
	/// 初期化処理
	/// </summary>
	public void Initialize ()
	{
		// FindChild returns null for a missing path, and the checks below then leave that material
		// unset.
		this.m_field = this.gameObject.transform.FindChild (TRANS_FIELD);
		this.m_park = this.gameObject.transform.FindChild (TRANS_PARK);
		this.m_waterFallLow = this.gameObject.transform.FindChild (TRANS_WATER_FALL_LOW);
		this.m_waterFallHigh = this.gameObject.transform.FindChild (TRANS_WATER_FALL_HIGH);
		this.m_wave = this.gameObject.transform.FindChild (TRANS_WAVE);

		if (this.m_field != null) {
			this.m_fieldMat = m_field.GetComponent<Renderer> ().sharedMaterial;
		}
		if (this.m_park != null) {
			this.m_parkMat = m_park.GetComponent<Renderer> ().sharedMaterial;
		}
		if(this.m_waterFallLow != null) {
			this.m_riverMat = m_waterFallLow.GetComponent<Renderer> ().sharedMaterial;
		}
		if(this.m_wave != null) {
			this.m_waveMat = m_wave.GetComponent<Renderer> ().sharedMaterial;
		}


		var shader = Shader.Find ("Custom/MapModel alpha");	// 透過のシェーダに
		this.m_fieldMat.shader = shader;
		this.m_parkMat.shader = shader;
		this.m_riverMat.shader = shader;
		this.m_waveMat.shader = shader;
	}

	/// <summary>
	/// フィールドのテクスチャを設定
	/// </summary>
	/// <param name="_tex">指定のテクスチャ</param>
	public void	SetFieldTexture ( Texture2D	_tex ){
		// River and wave get the field texture too; their animated offsets scroll over that same
		// image.
		this.m_fieldMat.mainTexture = _tex;
		this.m_riverMat.mainTexture = _tex;
		this.m_waveMat.mainTexture = _tex;
	}

	/// <summary>
	/// 公園のテクスチャを設定
	/// </summary>
	/// <param name="_tex">指定のテクスチャ</param>
	public void SetParkTexture(Texture2D _tex)
	{
		this.m_parkMat.mainTexture = _tex;
	}

	private void Update ()
	{
		UpdateRiverAnime ();	// 川のアニメーション
		UpdateWaveAnime ();	// 津波のアニメーション
	}

	/// <summary>
	/// 川のアニメーション（UVアニメ）処理
	/// </summary>
	void UpdateRiverAnime()
	{
		if(this.m_riverMat != null) {
			// The offset grows by 0.001 per frame, not per second, rising from 0.875 past 1 in
			// about 125 frames before resetting, so the river loops over one eighth of the texture
			// width.
			m_riverOffset += Vector2.right * 0.001f;
			if (m_riverOffset.x > 1) {
				m_riverOffset = BASE_RIVER_OFFSET;
			}
			this.m_riverMat.mainTextureOffset = m_riverOffset;
		}
	}

	/// <summary>
	/// 津波のアニメーション（UVアニメ）処理
	/// </summary>
	void UpdateWaveAnime()
	{
		if(this.m_waveMat != null) {
			float DELATA_PER_FRAME = Mathf.PI / 180.0f;		// 津波のアニメの角度の増減値
			// Sine clamped at zero: while m_waveY runs from 0 to π, waveY dips from 0.015 to 0 and
			// back; at π/2 val is 0.015, so waveY is 0.
			var val = (Mathf.Max (0.0f, Mathf.Sin (this.m_waveY)) * 0.015f);
			var waveY = 0.015f - val;	// 津波アニメのY座標

			// X advances 0.001 per frame; when the next step would pass 1 it drops back by 0.25
			// instead, so starting at 0.8 it cycles between about 0.75 and 1.
			if (this.m_waveOffset.x + 0.001f > 1.0f)
			{
				// ループ処理
				m_waveOffset = new Vector2 (this.m_waveOffset.x - 0.25f + 0.001f, waveY);
			}
			else
			{
				// 移動処理
				m_waveOffset = new Vector2 (this.m_waveOffset.x + 0.001f, waveY);
			}

			this.m_waveMat.mainTextureOffset = m_waveOffset;	// 動きをセット


			// 上下アニメのカウンタ処理
			this.m_waveY += DELATA_PER_FRAME;
			// m_waveY rises one degree in radians per frame; once it passes π by five steps it is
			// pulled back by π plus ten steps, to about five steps below zero. A cycle thus lasts
			// about 190 frames, roughly ten of them with waveY held at 0.015.
			if (m_waveY >= (Mathf.PI + DELATA_PER_FRAME * 5)) {
				m_waveY -= (Mathf.PI + DELATA_PER_FRAME * 10);
			}
		}
	}
}
