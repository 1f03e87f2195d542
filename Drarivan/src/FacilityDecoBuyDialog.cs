/*
 * Shows one of two decoration purchase panels: a main panel with the product icon, production time
 * and name for the current level, and a sub panel with the time one more sub decoration saves,
 * plus either a stamp effect or a caution. SetMainActive and SetSubActive each reset the shared
 * stamp flag and pending-icon list, then record the item that the help button later passes to the
 * hint dialog. Icons load as dynamic sprites with their renderers hidden and wait in m_SpriteList.
 * Update reveals each icon once its load and blit complete, and keeps the stamp object's
 * visibility in line with its scale.
 */
using UnityEngine;
using System.Collections.Generic;

public class FacilityDecoBuyDialog : MonoBehaviour
{
	/// <summary>
	///  変表示サイズ
	/// </summary>
	public const float FotnWidth = 14.5f;

	/// <summary>
	///  メイン表示UI
	/// </summary>
  [SerializeField]
	private GameObject m_UIMain;

	/// <summary>
	///  サブ表示UI
	/// </summary>
  [SerializeField]
	private GameObject m_UISub;

	/// <summary>
	///  メインアイテムアイコン
	/// </summary>
  [SerializeField]
	private exSprite m_MainItemIcon;

	/// <summary>
	///  メイン生産時間
	/// </summary>
  [SerializeField]
	private TextMeshHelper m_MainSpecText;

	/// <summary>
	/// メイン生産名前
	/// </summary>
  [SerializeField]
	private TextMeshHelper m_MainProductNameText;

	/// <summary>
	///  サブアイテムアイコン
	/// </summary>
  [SerializeField]
	private exSprite m_SubItemIcon;

	/// <summary>
	///  サブ短縮時間
	/// </summary>
  [SerializeField]
	private TextMeshHelper m_SubShortCutTimeText;

	/// <summary>
	///  サブ短縮時間表記
	/// </summary>
	[SerializeField]
	private GameObject m_SubShortCutTimeAccount;

	/// <summary>
	/// サブ生産名前
	/// </summary>
  [SerializeField]
	private TextMeshHelper m_SubProductNameText;

	/// <summary>
	///  サブ生産名前表記
	/// </summary>
	[SerializeField]
	private GameObject m_SubProductNameAccount;

	/// <summary>
	///  サブスタンプ表示
	/// </summary>
	[SerializeField]
	private Animation m_SubStamp;

	/// <summary>
	///  サブスタンプパーティクル
	/// </summary>
	[SerializeField]
	private ParticleEmitter m_SubStampParticle1;

	/// <summary>
	///  サブスタンプパーティクル
	/// </summary>
	[SerializeField]
	private ParticleEmitter m_SubStampParticle2;

	/// <summary>
	///  サブ購入文字表示
	/// </summary>
	[SerializeField]
	private GameObject m_SubBuy;

	/// <summary>
	///  サブメイン無し注意文字表示
	/// </summary>
  [SerializeField]
	private TextMeshHelper m_SubCautionNoneMainText;

	/// <summary>
	///  サブメイン無し注意文字シャドウ用
	/// </summary>
  [SerializeField]
	private TextMeshHelper m_SubCautionNoneMainText2;

	/// <summary>
	///  サブ設置数が多すぎる注意文字表示
	/// </summary>
  [SerializeField]
	private TextMeshHelper m_SubCautionManySubText;

	/// <summary>
	/// Set only when a panel is shown (act true); ButtonPressed hands it to the hint dialog.
	/// </summary>
	private ItemList m_Item = ItemList.NONE;
	/// <summary>
	/// True only after SetSubActive has started the stamp animation; Update manages the stamp's
	/// active state only while it is set.
	/// </summary>
	private bool m_StampFlag = false;
  /// <summary>
  /// Icons whose dynamic sprite is still loading and whose renderer is disabled; Update removes
  /// each one once it is revealed.
  /// </summary>
  private List<exSprite> m_SpriteList = new List<exSprite>();

	public void ButtonPressed( ButtonManager iButton )
	{
		switch( iButton.name )
		{
		case "HelpButton":
			UIController.OpenFacilityDecoHintDialog( m_Item );
			break;
		}
	}

	void Update()
	{
		if( m_SubStamp != null && m_StampFlag == true )
		{
			// lossyScale is the world scale, so this also reacts to scaling on parents: a zero or
			// negative axis deactivates the stamp, and a positive scale on both axes reactivates
			// it.
			if( m_SubStamp.transform.lossyScale.x <= 0 || m_SubStamp.transform.lossyScale.y <= 0 )
			{
				if( m_SubStamp.gameObject.activeInHierarchy == true )
				{
					m_SubStamp.gameObject.SetActive( false );
				}
			}
			else
			{
				if( m_SubStamp.gameObject.activeInHierarchy == false )
				{
					m_SubStamp.gameObject.SetActive( true );
				}
			}
		}
    
    // Going forward while removing needs the i-- after RemoveAt, or the entry that shifts into
    // slot i would be skipped this frame. An icon whose blit notification returns false stays
    // listed and is retried next frame.
    for (int i = 0; i < m_SpriteList.Count; i++)
    {
      if (m_SpriteList[i].IsLoadComplete())
      {
        if (DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_SpriteList[i]))
        {
          m_SpriteList[i].GetComponent<Renderer>().enabled = true;
          m_SpriteList.RemoveAt(i);
          i--;
        }
      }
    }
	}

	/// <summary>
	///  メインダイアログ表示
	/// </summary>
	public void SetMainActive( bool act, ItemList item = ItemList.NONE )
	{
		FacilityDecoCsv.InnerClass facilityDecoCsv = GameController.GetFacilityDecoParam( item );
		FacilityDecoCsv.LevelParam levelParam = null;

		if( m_UIMain != null )
		{
			m_UIMain.SetActive( act );
		}

		// This reset runs even when hiding, so an icon queued by an earlier call is no longer
		// revealed by Update.
		m_StampFlag = false;
    m_SpriteList.Clear();

		if( act == false )
		{
			return;
		}

		m_Item = item;

		if( facilityDecoCsv != null )
		{
			// Level stays 0 unless GetFacilityDecoMainCount2 returns true; then it is the item's
			// sub decoration count, so two attached subs show the level-2 production time.
			int level = 0;
			if( GameController.GetFacilityDecoMainCount2( item ) == true )
			{
				level = GameController.GetFacilityDecoSubCount( item, true );
			}

			levelParam = facilityDecoCsv.GetLevelParam( level );
		}

		if( m_MainItemIcon != null )
		{
			m_MainItemIcon.CancelLoad();
			SpriteUtility.SetItemSprite3(m_MainItemIcon, facilityDecoCsv.ProductItem, ItemMaterialType.Default);
      m_MainItemIcon.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.MIDDLE);
      // The renderer stays off until Update sees the load finish, so no blank or stale sprite is
      // shown.
      m_MainItemIcon.GetComponent<Renderer>().enabled = false;
      m_SpriteList.Add(m_MainItemIcon);

			// The icon is scaled by 0.8 times the configured size; an IconSize of 1.5 gives a
			// scale of 1.2 on both axes.
			m_MainItemIcon.scale = new Vector2( 0.8f, 0.8f ) * facilityDecoCsv.IconSize;
		}

		string text = m_MainProductNameText.text;

		if( m_MainSpecText != null && levelParam != null )
		{
      m_MainSpecText.text = levelParam.GetProductionTime();
      text = m_MainSpecText.text;
      // The "Text1" child is moved along x by the value GetByteCount returns for the rendered text
      // mesh, so the label after the time follows the variable text length.
      m_MainSpecText.transform.FindChild("Text1").localPosition = new Vector3(FacilityDecoCsv.GetByteCount(m_MainSpecText.m_TextMesh), 0f, -0.01f);
    }

		if( m_MainProductNameText != null && facilityDecoCsv != null )
		{
			m_MainProductNameText.text = GameString.GetString( facilityDecoCsv.ProductItem.ToString() );
      text = m_MainProductNameText.text;
      // The "Text2" label follows the product name in the same way.
      m_MainProductNameText.transform.FindChild("Text2").localPosition = new Vector3(FacilityDecoCsv.GetByteCount(m_MainProductNameText.m_TextMesh), 0f, -0.01f);
		}
	}

	/// <summary>
	///  サブダイアログ表示
	/// </summary>
	public void SetSubActive( bool act, ItemList item = ItemList.NONE )
	{
		FacilityDecoCsv.InnerClass facilityDecoCsv = GameController.GetFacilityDecoParam( item );
		FacilityDecoCsv.LevelParam beforeLevelParam = null;
		FacilityDecoCsv.LevelParam afterLevelParam = null;

		if( m_UISub != null )
		{
			m_UISub.SetActive( act );
		}

		m_StampFlag = false;
    m_SpriteList.Clear();

		if( act == false )
		{
			// Hiding the sub panel also stops both stamp emitters and clears their live particles.
			m_SubStampParticle1.emit = false;
			m_SubStampParticle1.ClearParticles();

			m_SubStampParticle2.emit = false;
			m_SubStampParticle2.ClearParticles();
			return;
		}

		m_Item = item;

		if( facilityDecoCsv != null )
		{
			// The level counts the sub decorations already on the main decoration. Before is the
			// current level and after is the level this purchase would reach, so a missing
			// after-parameter means no further level exists.
			int level = GameController.GetFacilityDecoSubCount(facilityDecoCsv.MainDeco, true);
			beforeLevelParam = facilityDecoCsv.GetLevelParam( level );
			afterLevelParam = facilityDecoCsv.GetLevelParam( level+1 );
		}

		int mainLevel = GameController.GetFacilityDecoMainCount( facilityDecoCsv.MainDeco );

		// When any parameter is missing or no main decoration exists, every sub element is hidden
		// first, then only the elements that apply are shown again.
		if( beforeLevelParam == null || afterLevelParam == null || mainLevel <= 0 )
		{
			m_SubItemIcon.gameObject.SetActive( false );
			m_SubShortCutTimeText.gameObject.SetActive( false );
			m_SubShortCutTimeAccount.gameObject.SetActive( false );
			m_SubProductNameText.gameObject.SetActive( false );
			m_SubProductNameAccount.gameObject.SetActive( false );
			m_SubStamp.gameObject.SetActive( false );

			m_SubStampParticle1.emit = false;
			m_SubStampParticle1.ClearParticles();

			m_SubStampParticle2.emit = false;
			m_SubStampParticle2.ClearParticles();

			m_SubCautionNoneMainText.gameObject.SetActive( false );
			m_SubCautionNoneMainText2.gameObject.SetActive( false );

			m_SubCautionManySubText.gameObject.SetActive( false );
			m_SubBuy.SetActive( false );

			// With no next level (sub count at its limit), only the too-many caution and the main
			// decoration's icon are shown, and the method stops here.
			if( beforeLevelParam == null || afterLevelParam == null )
			{
				m_SubCautionManySubText.gameObject.SetActive( true );
				SetSubItemIcon( facilityDecoCsv.MainDeco );
				return;
			}
			else if( mainLevel <= 0 )
			{
				beforeLevelParam = facilityDecoCsv.GetLevelParam( 0 );
				afterLevelParam = facilityDecoCsv.GetLevelParam( 1 );

				m_SubCautionNoneMainText.gameObject.SetActive( false );
				m_SubCautionManySubText.gameObject.SetActive( false );
				m_SubBuy.SetActive( true );
			}
		}
		else
		{
			m_SubCautionNoneMainText.gameObject.SetActive( false );
			m_SubCautionManySubText.gameObject.SetActive( false );
			m_SubBuy.SetActive( true );
		}

		SetSubItemIcon( facilityDecoCsv.MainDeco );

		if( m_SubShortCutTimeText != null && beforeLevelParam != null && afterLevelParam != null )
		{
			m_SubShortCutTimeText.gameObject.SetActive( true );
            // The saved time is the difference between the two levels' production times; 600
            // before and 540 after is formatted as GetTime(60).
            m_SubShortCutTimeText.text = FacilityDecoCsv.LevelParam.GetTime( beforeLevelParam.ProductionTime - afterLevelParam.ProductionTime );
		}

		if( m_SubShortCutTimeAccount != null )
		{
			string text = m_SubShortCutTimeText.text;

			m_SubShortCutTimeAccount.gameObject.SetActive( true );
      // The unit label is placed after the time text, using the offset computed from the text
      // mesh.
      m_SubShortCutTimeAccount.transform.localPosition = new Vector3(FacilityDecoCsv.GetByteCount(m_SubShortCutTimeText.m_TextMesh), 0f, -0.1f);
		}

		if( m_SubProductNameText != null )
		{
			m_SubProductNameText.gameObject.SetActive( true );
			m_SubProductNameText.text = GameString.GetString( facilityDecoCsv.MainDeco.ToString() );
		}

		if( m_SubProductNameAccount != null )
		{
			string text = m_SubProductNameText.text;

			m_SubProductNameAccount.gameObject.SetActive( true );
      m_SubProductNameAccount.transform.localPosition = new Vector3(FacilityDecoCsv.GetByteCount(m_SubProductNameText.m_TextMesh), 0f, -0.1f);
		}

		if( m_SubStamp != null )
		{
			m_SubStamp.gameObject.SetActive( false );

			if( beforeLevelParam != null && afterLevelParam != null )
			{
				// The stamp plays only when the next level raises StackCount. Particle1 is
				// switched to continuous emission, Particle2 gets a single Emit burst, and
				// m_StampFlag hands the stamp's visibility to Update.
				if( beforeLevelParam.StackCount < afterLevelParam.StackCount )
				{
					m_StampFlag = true;
					m_SubStamp.gameObject.SetActive( true );

					m_SubStampParticle1.emit = true;
					m_SubStampParticle2.Emit();
					m_SubStamp.Play("FacilityDecoStamp");
				}
			}
		}
	}

  /// <summary>
  /// サブアイテムアイコンのセット
  /// </summary>
  /// <param name="item"></param>
  private void SetSubItemIcon( ItemList item )
	{
		// Follows the main icon's pattern: cancel any earlier load, assign the sprite, start the
		// load, hide the renderer and queue it for Update to reveal.
		if( m_SubItemIcon != null )
		{
			m_SubItemIcon.gameObject.SetActive( true );
			m_SubItemIcon.CancelLoad();
			SpriteUtility.SetItemSprite3(m_SubItemIcon, item, ItemMaterialType.Default);
        m_SubItemIcon.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.MIDDLE);
        m_SubItemIcon.GetComponent<Renderer>().enabled = false;
        m_SpriteList.Add(m_SubItemIcon);
                              
		}
	}
}
