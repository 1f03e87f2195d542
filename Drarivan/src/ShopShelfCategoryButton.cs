/*
 * Shows a shelf's category icon, loaded asynchronously into a dynamic atlas, while a default icon
 * covers the wait. SetSprite assigns the sprites and starts the state machine. Update then starts
 * the load, polls until loading and blitting finish, applies the mesh, and swaps the default icon
 * for the real one. Hide cancels any load and goes back to WAIT.
 */
using UnityEngine;
using DynamicAtlas;

public class ShopShelfCategoryButton : MonoBehaviour {

	public enum STATE
	{
		WAIT = 0,
		INIT_WAIT,
		LOADING,
		VISIBLE,
		READY,
		NUM,
	}

	[SerializeField] private GameObject m_DefaultIcon;
	[SerializeField] private exSprite m_CategoryIcon;

	private Renderer m_CategoryIconRenderer;
	private Renderer CategoryIconRenderer { get { return m_CategoryIconRenderer ?? (m_CategoryIconRenderer = m_CategoryIcon.GetComponent<Renderer>()); } }

	/// <summary>
	/// WAIT and READY are idle; Update does work only in INIT_WAIT, LOADING and VISIBLE.
	/// </summary>
	private STATE m_State = STATE.WAIT;
	
	private readonly string DEFAULT_IMAGE_NAME = "Common";
	private readonly string IMAGE_NAME = "_sb";

	/*
	 * Mono Behaviour Method.
	 */
	private void Update()
	{
		switch (m_State)
		{
		case STATE.WAIT:
			
			break;

		case STATE.INIT_WAIT:
			
			SpriteLoad();
			
			m_State = STATE.LOADING;
			
			break;

		case STATE.LOADING:

			StateLoading();
		
			break;
	
		case STATE.VISIBLE:

			StateVisible();
			
			break;
			
		case STATE.READY:

			break;


		}
		
	}
	
	/*
	 * Method.
	 */
	public void SetSprite(string fileName)
	{
		gameObject.SetActive(true);
		//Loading中はDefault表示
		m_DefaultIcon.SetActive(true);
		//最終的に描画したいスプライトのRendererはオフにしとく
		CategoryIconRenderer.enabled = false;
		// Async loading is on and auto-load is off, so the load is started explicitly by
		// SpriteLoad on the next Update.
		m_CategoryIcon.loadAsync = true;
		m_CategoryIcon.dynamicAtlasAutoLoad = false;
		// Cancels any load still pending from an earlier SetSprite before new sprites are
		// assigned.
		m_CategoryIcon.CancelLoad();

		//デフォルト貼る
		SpriteUtility.SetSpriteFromName(m_CategoryIcon, DEFAULT_IMAGE_NAME + IMAGE_NAME, ItemMaterialType.Default);
		// Sprite names get the "_sb" suffix, so "Common" becomes "Common_sb".
		SpriteUtility.SetSpriteFromName(m_CategoryIcon, fileName + IMAGE_NAME, ItemMaterialType.Default);

		//以降update内で処理
		m_State = STATE.INIT_WAIT;
	}

	/// <summary>
	/// リソースのロードを開始
	/// </summary>
	private void SpriteLoad()
	{
		if(m_CategoryIcon != null)
		{
			m_CategoryIcon.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.MIDDLE);
		}
	}

	/// <summary>
	/// リソース待ち状態
	/// </summary>
	private void StateLoading()
	{
		// Each Update raises the load priority to HIGH until loading completes, then waits for the
		// blit before applying the mesh. The state stays LOADING the whole time.
		if(!IsLoading())
		{
			return;
		}

		if(!CheckBlitComplete())
		{
			return;
		}

		ApplyBlitComplete();

		m_State = STATE.VISIBLE;
	}
	
	/// <summary>
	/// まだアイコンがロードできてない時のピコピコ対策
	/// </summary>
	/// <returns><c>true</c>, if complete was checked, <c>false</c> otherwise.</returns>
	private bool IsLoading()
	{
		// Returns true once loading is complete or when there is no icon. While loading is still
		// running, it raises the priority to HIGH.
		bool ret = true;
		
		if(m_CategoryIcon != null)
		{
			if(!m_CategoryIcon.IsLoadComplete())
			{
				m_CategoryIcon.SetDynamicSpritePriority(DynamicAtlas.ResourceLoader.PRIORITY.HIGH);
				
				ret = false;
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Blit待ち確認
	/// </summary>
	/// <returns><c>true</c>, if blit complete was checked, <c>false</c> otherwise.</returns>
	private bool CheckBlitComplete()
	{
		if(m_CategoryIcon != null)
		{
			if(!DynamicSpriteManager.NotifyBlitComplete(m_CategoryIcon))
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// リソースを張りつける処理
	/// </summary>
	private void ApplyBlitComplete()
	{
		if(m_CategoryIcon != null)
		{
			m_CategoryIcon.UpdateDynamicAtlasMesh();
		}
	}

	/// <summary>
	/// 張りつけてから最初の一回
	/// </summary>
	private void StateVisible()
	{
		//Radererを戻す
		CategoryIconRenderer.enabled = true;
		//デフォルトは無効に
		m_DefaultIcon.SetActive(false);

		//貼りつけ終了
		m_State = STATE.READY;
	}

	/*
	 * Method.
	 */
	public void Hide() {
		// 先にロード開始していたら止める
		m_CategoryIcon.CancelLoad();

		CategoryIconRenderer.enabled = false;
		m_DefaultIcon.SetActive(false);

		this.gameObject.SetActive(false);

		// Resetting to WAIT keeps Update from resuming a cancelled load.
		m_State = STATE.WAIT;
	}

}
