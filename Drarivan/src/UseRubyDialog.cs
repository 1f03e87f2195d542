using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Dialog that spends rubies to finish a timer at once (one item or all matching ones together), or
/// to buy missing tools, materials or coins. A SetDialog overload fills it, SetTimer keeps the
/// time, gauge and price current while it is open, and UseRubyResult applies the purchase and
/// closes it.
/// </summary>
public class UseRubyDialog : DialogBase
{	
	[SerializeField] public TextMeshHelper m_DescriptionFont = null;			// [HAND]説明文の表示用
	[SerializeField] public TextMeshHelper m_SkipTimeCountSingleFont = null;	// [HAND]「今すぐ」のルビー数表示用
	[SerializeField] public TextMeshHelper m_SkipTimeCountAllFont = null;		// [HAND]「まとめて今すぐ」のルビー数表示用
	[SerializeField] public TextMeshHelper m_SkipTimeTitleSingleFont = null;	// [HAND]説明文のタイトル（単体）用
	[SerializeField] public TextMeshHelper m_SkipTimeTitleAllFont = null;		// [HAND]説明文のタイトル（全体）用
	[SerializeField] public TextMeshHelper m_SkipTimeSingleCountFont = null;
	[SerializeField] public TextMeshHelper m_SkipTimeSingleTitleFont = null;
	[SerializeField] public TextMeshHelper m_NormalCountFont = null;			// [HAND]「はい」の下の数字用
	[SerializeField] public Transform m_TextRubyIcon = null;					// [HAND]アイコンのテキスト追従用
	[SerializeField] public TextMeshHelper m_CoinCountText = null;				// [HAND]コインの所持数表示用

	// [HAND]ルビー使用ダイアログ上部のボタン管理リスト
	[SerializeField] public GameObject m_NormalButtonList = null;			// [HAND]通常使用時のはい・キャンセル
	[SerializeField] private GameObject m_SkipTimeButtonList = null;		// [HAND]まとめて算出時
	[SerializeField] private GameObject m_SkipTimeSingleButtonList = null;	// [HAND]単体サイズ計算時に使用

    [SerializeField] public exSprite m_UISprite = null;
    [SerializeField] public exAtlas m_UIAtlas = null;
    [SerializeField] public exAtlas m_MainAtlas = null;
    [SerializeField] public exAtlas m_Main2Atlas = null;
    [SerializeField] public exAtlas m_DynamicsAtlas = null;
	[SerializeField] exAtlas m_OrderAtlas = null;
    [SerializeField] public exAtlas m_PKidsAtlas = null;
    [SerializeField] public Transform m_MoneyCounter = null;	// ★[HAND]このDialogのcoinのサイズをちっちゃくするために
    [SerializeField] public Transform m_RubyCounter = null;
    /// <summary>
    /// Set aside but never read in this class.
    /// </summary>
    [NonSerialized] Vector3 m_MoneyCounterDefPos;
    [NonSerialized] Vector3 m_RubyCounterDefPos;
	
	/// <summary>
	/// Guards against a double press of the OK buttons. FinishOpen and ResetDoubleTouch clear it
	/// again.
	/// </summary>
	public	bool					m_IsPushOkButton = false;			// はいを押したかどうか
	public GameObject m_GrowMeter = null;
	public List<ItemList> m_TargetItemList = null;
	/// <summary>
	/// Amount granted for shortage_tools and shortage_explorertools. Only the tool cases of the
	/// first SetDialog set it; every other path leaves it at 0.
	/// </summary>
	public int          m_ToolCount;
	public exSpriteBorder m_Meter= null;
	public TextMeshHelper m_Timer= null;
	public exSprite m_GrowItemSprite = null;
	public UseRubyType m_UseRubyType;
	/// <summary>
	/// Price currently shown. SetTimer recomputes it from the remaining seconds, so it can change
	/// while the dialog is open.
	/// </summary>
	int								    m_RubyCount = 0;// 現在求められているルビー数
	/// <summary>
	/// When true, Opened runs SetTimer again so the time, gauge and price are refreshed.
	/// </summary>
	private bool						m_GrowMeterFlag = false;

	public GameObject m_ShortageItemSprites = null; // [HAND]不足素材切り替え用のスプライト置き場
	/// <summary>
	/// Coins granted for buy_money. Only the BUY_COIN case of SetDialog sets it.
	/// </summary>
	private int         m_AddCoinCount;

	/// <summary>
	/// Tells SetTimer to close the dialog on its animal, breed, upgrade, tree and facility
	/// branches, which check this flag instead of a negative remaining time.
	/// </summary>
	public bool							m_FinishTimerFlag = false;
    public FieldManager Field               = null;
    public FlowerBedManager             m_FlowerBed = null;
	public ExplorerManager				m_Explorer = null;
	public FisheryManager				m_Fishery = null;
    public AnimalManager Animal             = null;
	public EventBreedManager			m_EventBreed = null;
	public UpgradeEventManager			m_UpgradeEvent = null;
    public TreeManager Tree                 = null;
    public ProcessingFacilityManager Facility = null;
	public AmuseBuildingManager			m_Amuse = null;
	public ProcessingFacilityUI         FacilityUI;
	public EventFacilityUI				m_EventFacilityUI;
    public OrderLineDialogIsland1Cat    m_OrderLineMenuIsland1Cat = null;
	public OrderLineDialogIsland2Cat m_OrderLineMenuIsland2Cat = null;
	public OrderLineMenuFunassyi		m_OrderLineMenuFunassyi = null;
	public OrderLineMenuGachapin		m_OrderLineMenuGachapin = null;
	public OrderLineMenuMukku			m_OrderLineMenuMukku = null;
	public OrderUserItem				m_OrderUserItem = null;
	public OrderUserItemIsland2			m_OrderUserItemIsland2 = null;
	public ExtendFieldManager ExtendField   = null;
	public ExtendBuildingObject ExtendBuilding = null;
	public FishingRodDialog				m_FishingRodDialog = null;
	public GrowMeterObjBase				m_growObjBase = null;
	public UseRubyManager				m_useRubyManager = null;
	public FacilityDecoMain				m_FacilityDecoMain = null;

    /// <summary>
    /// Localisation key for the description. Each setup path overwrites it, and the switch at the
    /// end of SetDialog picks the format arguments by this value.
    /// </summary>
    string m_DescriptionKeyString = "USE_RUBY_TEXT_0";
	// 各マネージャー紐づけ初期化
	private void ResetAllManager()
	{
        Field					= null;
        m_FlowerBed				= null;
        m_Explorer				= null;
        Animal					= null;
        Tree					= null;
        Facility				= null;
		FacilityUI				= null;
		m_EventFacilityUI		= null;
		m_Amuse					= null;
		m_EventBreed            = null;
        m_OrderLineMenuIsland1Cat = null;
		m_OrderLineMenuIsland2Cat = null;
		m_OrderLineMenuFunassyi = null;
		m_OrderLineMenuGachapin = null;
		m_OrderLineMenuMukku	= null;
		m_OrderUserItem			= null;
		m_OrderUserItemIsland2	= null;
		ExtendField				= null;
		ExtendBuilding			= null;
		m_FishingRodDialog		= null;
		m_Fishery				= null;
		m_growObjBase			= null;
		m_useRubyManager		= null;
		m_FacilityDecoMain		= null;
	}
	
    // Unity Interface 
    void FixedUpdate()
    {
        // Dynamic-atlas sprites load asynchronously. Once loaded, the blit is reported on each
        // fixed step.
        if( ( this.m_UISprite != null ) && this.m_UISprite.IsLoadComplete() && ( this.m_UISprite.atlas.dynamic == true ) )
        {
            DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete( this.m_UISprite, this.m_UISprite.textureName );
        }
        
        if( ( this.m_GrowItemSprite != null ) && this.m_GrowItemSprite.IsLoadComplete() )
        {
            DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete( this.m_GrowItemSprite, this.m_GrowItemSprite.textureName );
			// The grow sprite is hidden in StartOpen and on the dynamic-load path, and shown here
			// only once loading is complete.
			this.m_GrowItemSprite.GetComponent<Renderer>().enabled = true;
        }
    }
	
	// Dialog Interface 
	protected override void StartOpen()
	{
        if( this.m_UISprite != null )
        {
            // The sprites are loaded explicitly with a priority in SetDialog, so automatic loading
            // is turned off and loading is made asynchronous.
            this.m_UISprite.dynamicAtlasAutoLoad = false;
            this.m_UISprite.loadAsync = true;
        }
        
        if( this.m_GrowItemSprite != null )
        {
            this.m_GrowItemSprite.dynamicAtlasAutoLoad = false;
            this.m_GrowItemSprite.loadAsync = true;
			this.m_GrowItemSprite.GetComponent<Renderer>().enabled = false;
        }

		// English text needs the description moved to y = 175.
		if ( Property.LanguageIndex == Property.LANGUAGES.EN )
		{
			Vector3 newPos = this.m_DescriptionFont.transform.localPosition;
			newPos.y = 175.0f;
			this.m_DescriptionFont.transform.localPosition = newPos;
		}

		m_FinishTimerFlag = false;
	}
	
	protected override void Open()
	{
        // [HAND]アイコン追従処理
        Bounds rt = m_DescriptionFont.GetComponent<Renderer>().bounds;
        // Keeps the ruby icon pinned to the lower-left corner of the description text bounds. It
        // is repeated in FinishOpen and SetTimer because the text, and so its bounds, can change.
        m_TextRubyIcon.position = rt.min;
    }
	
	protected override void FinishOpen()
	{
        // [HAND]アイコン追従処理
        Bounds rt = m_DescriptionFont.GetComponent<Renderer>().bounds;
        m_TextRubyIcon.position = rt.min;

		// Open again for input: a new display accepts one press of OK.
		m_IsPushOkButton = false;
	}
	
	protected override void Opened()
	{
		// When the dialog was set up for a timer, the values are refreshed the moment it is fully
		// open, so they do not lag behind the time spent on the open animation.
		CheckTouch();

		if (m_GrowMeterFlag) {
			SetTimer();
		}
	}
	
	protected override void StartClose()
	{
		// 操作不可
	}
	
	protected override void Close()
	{
	}
	
	protected override void FinishClose()
	{
		// Drops every source link and timer flag before the object is deactivated, so the next
		// SetDialog starts clean.
		ResetAllManager();
		m_GrowMeterFlag = false;
		m_FinishTimerFlag = false;
		gameObject.SetActive(false);
	}
	
	// override DialogBase
	public override void ButtonReleased( ButtonManager iButton )
	{
		switch (iButton.name)
		{
			// はい
			case "ButtonOK":
				// ２回押し回避
				if (m_IsPushOkButton == false) 
				{
					// Set before anything else, so a second release in the same display does
					// nothing.
					m_IsPushOkButton = true;

                    // チュートリアル中のスキップ禁止
					if (m_UseRubyType != UseRubyType.NONE && m_RubyCount > 0)
                    {
						// The final argument is false for a single purchase and true on the "all"
						// branch below.
						WebRequest.sInstance.CheckRuby(m_UseRubyType.ToString(), m_RubyCount.ToString(), ItemList.NONE, false, null);
                    }
					

					TutorialController.OnPushOkRubyDialog();

					UIController.CloseFacility();
					UIController.CloseEventFacility();
				}
				break;
			case "ButtonOKAll":
				// ２回押し回避
				if (m_IsPushOkButton == false) 
				{
					m_IsPushOkButton = true;
					
                    // The "all" price is recomputed at press time, so it reflects the remaining
                    // times at that moment rather than the number last displayed.
                    int count = GetSkiptimeAllRubyCount();
					if (m_UseRubyType != UseRubyType.NONE && count > 0)
                    {
                        WebRequest.sInstance.CheckRuby(m_UseRubyType.ToString(), count.ToString(), ItemList.NONE, true, null);
                    }

					TutorialController.OnPushOkRubyDialog();

					UIController.CloseFacility();
					UIController.CloseEventFacility();
				}
				break;
			// しない
			case "CloseButton":
				UIController.CloseDialog(name);
				break;
		}
	}
	
	/// <summary>
	/// For callers that keep the dialog open after a press, for example when the ruby check fails,
	/// so OK can be pressed again.
	/// </summary>
	public void ResetDoubleTouch()
	{
		m_IsPushOkButton = false;
	}
	
	// [HAND]ダイアログ用の値のセット用
	public void SetDialog(int rubyCount, CautionDetailType type, int coinCount = 0, int toolCount = 1)
	{
		m_FinishTimerFlag = false;
		// とりあえず初期化
		m_TargetItemList.Clear();
		// Cleared here because only the tool cases assign it again.
		m_ToolCount = 0;
		ResetAllManager();
		
		// とりあえず指定できた情報を紐づけ
		m_RubyCount = rubyCount;
		m_NormalCountFont.SetText( m_RubyCount.ToString() );
		m_CoinCountText.gameObject.SetActive( false );
		// Default size and position of the item sprite. BUY_COIN changes them below, so every call
		// restores them first.
		m_UISprite.scale = new Vector2( 2.5f, 2.5f );
		m_UISprite.transform.localPosition = new Vector3( 0.0f, 0.0f, -3.0f );
		m_NormalButtonList.SetActive(true);
		m_SkipTimeButtonList.SetActive(false);
		m_SkipTimeSingleButtonList.SetActive(false);
		// Stops any load still pending from a previous use before a new texture is chosen.
		this.m_UISprite.CancelLoad();

		// 固有の内容に投げる（汎用スプライトはスプライト中にスケールがかかっているのでスキップ）
		switch( type )
		{
			// ツールを求めてきている場合
			case CautionDetailType.SHORTAGE_AX:			// 斧
			case CautionDetailType.SHORTAGE_PICKAX:		// つるはし
				if( type == CautionDetailType.SHORTAGE_AX )
				{
					m_TargetItemList.Add( ItemList.AX );
				}
				else if( type == CautionDetailType.SHORTAGE_PICKAX )
				{
					m_TargetItemList.Add( ItemList.PICKAX );
				}
				// Index 0 holds the tool actually asked for and is what gets shown and granted.
				// The extra AX appended after it is never read by index 0.
				m_DescriptionKeyString = "ISLAND2_USE_RUBY_TEXT1";
				m_TargetItemList.Add( ItemList.AX );
				// How many tools UseRubyResult grants. The same number is passed to the
				// description as argument {2}.
				m_ToolCount = toolCount;
				m_UseRubyType = UseRubyType.shortage_tools;
				m_GrowMeterFlag = false;
				m_GrowMeter.SetActive(false);
                m_UISprite.gameObject.SetActive(true);
				m_ShortageItemSprites.SetActive ( false );
				SpriteUtility.SetItemSprite3( m_UISprite, m_TargetItemList[0] );
			break;

			// すくいを求めてきている場合
			case CautionDetailType.SHORTAGE_SCOOP:		// おさかなのすくい
				m_DescriptionKeyString = "USE_RUBY_TEXT_5";
				m_TargetItemList.Add( ItemList.EXPLORERSCOOP );
				m_ToolCount = toolCount;
				m_UseRubyType = UseRubyType.shortage_explorertools;
				m_GrowMeterFlag = false;
				m_GrowMeter.SetActive(false);
				m_UISprite.gameObject.SetActive(true);
				m_ShortageItemSprites.SetActive ( false );
				SpriteUtility.SetItemSprite3( m_UISprite, m_TargetItemList[0] );
				break;
			// おさかなのすくい（いい）
			case CautionDetailType.SHORTAGE_SCOOP_GOOD:
				m_DescriptionKeyString = "USE_RUBY_TEXT_5";
				m_TargetItemList.Add( ItemList.EXPLORERSCOOPGOOD );
				m_ToolCount = toolCount;
				m_UseRubyType = UseRubyType.shortage_explorertools;
				m_GrowMeterFlag = false;
				m_GrowMeter.SetActive(false);
				m_UISprite.gameObject.SetActive(true);
				m_ShortageItemSprites.SetActive ( false );
				SpriteUtility.SetItemSprite3( m_UISprite, m_TargetItemList[0] );
				break;
			// おさかなのすくい（ベスト）
			case CautionDetailType.SHORTAGE_SCOOP_BEST:
				m_DescriptionKeyString = "USE_RUBY_TEXT_5";
				m_TargetItemList.Add( ItemList.EXPLORERSCOOPBEST );
				m_ToolCount = toolCount;
				m_UseRubyType = UseRubyType.shortage_explorertools;
				m_GrowMeterFlag = false;
				m_GrowMeter.SetActive(false);
				m_UISprite.gameObject.SetActive(true);
				m_ShortageItemSprites.SetActive ( false );
				SpriteUtility.SetItemSprite3( m_UISprite, m_TargetItemList[0] );
				break;
			// おさかなのすくい（スペシャル）
			case CautionDetailType.SHORTAGE_SCOOP_STAR:
				m_DescriptionKeyString = "USE_RUBY_TEXT_5";
				m_TargetItemList.Add( ItemList.EXPLORERSCOOPSTAR );
				m_ToolCount = toolCount;
				m_UseRubyType = UseRubyType.shortage_explorertools;
				m_GrowMeterFlag = false;
				m_GrowMeter.SetActive(false);
				m_UISprite.gameObject.SetActive(true);
				m_ShortageItemSprites.SetActive ( false );
				SpriteUtility.SetItemSprite3( m_UISprite, m_TargetItemList[0] );
				break;

			// [COIN_SHOP] コインが不足している場合
			case CautionDetailType.BUY_COIN:
				m_DescriptionKeyString = "USE_RUBY_TEXT_6";
				m_TargetItemList.Add( ItemList.COIN );
				m_UseRubyType = UseRubyType.buy_money;
				m_GrowMeterFlag = false;
				m_GrowMeter.SetActive(false);
				m_UISprite.gameObject.SetActive(true);
				m_ShortageItemSprites.SetActive ( false );
				m_CoinCountText.gameObject.SetActive( true );
				m_CoinCountText.SetText( Util.Number2StringComma( coinCount ) + " " + GameString.GetString("COIN_COUNT") );
				SpriteUtility.SetItemSprite3( m_UISprite, m_TargetItemList[0] );
				m_UISprite.scale = new Vector2( 2.0f, 2.0f );
				m_UISprite.transform.localPosition = new Vector3( -200.0f, 0.0f, -3.0f );
				Debug.Log("coin_count:"+coinCount);
				// Kept for UseRubyResult, which grants this many coins on buy_money.
				m_AddCoinCount = coinCount;
				break;
		}
        
        // Spriteの描画
        m_UISprite.LoadDynamicSprite( DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE );
        // A non-dynamic atlas sprite without a mesh would not render, so an empty one is created
        // for it.
        if( ( this.m_UISprite.atlas != null ) && ( this.m_UISprite.atlas.dynamic == false ) && ( this.m_UISprite.meshFilter.mesh == null ) )
        {
            this.m_UISprite.meshFilter.mesh = new Mesh();
        }
        
		// Format arguments by key: {0} is always the ruby count; USE_RUBY_TEXT_5 adds the item
		// name as {1}; ISLAND2_USE_RUBY_TEXT1 also adds the tool count as {2}.
		switch( m_DescriptionKeyString )
		{
            case "USE_RUBY_TEXT_5":
				// ツールの場合は所持数が１以下のとき
				m_DescriptionFont.SetText( string.Format( GameString.GetString( m_DescriptionKeyString ), m_RubyCount.ToString(), GameString.GetStringInSentence( m_TargetItemList[0].ToString() ) ) );
			break;
			
			// とってこーの数では指定する
			case "ISLAND2_USE_RUBY_TEXT1":
				m_DescriptionFont.SetText( string.Format( GameString.GetString( m_DescriptionKeyString ), m_RubyCount.ToString(), GameString.GetStringInSentence( m_TargetItemList[0].ToString() ), toolCount.ToString()));
			break;
		
			default:
				m_DescriptionFont.SetText( string.Format( GameString.GetString( m_DescriptionKeyString ), m_RubyCount.ToString() ) );
			break;
		}
	}
	
	// [HAND]説明文用の値のセット用
	// mngObj → スクリーン上の該当農場、建物等
	public void SetDialog(int count, GameObject mngObj, CautionDetailType type)
	{
		m_FinishTimerFlag = false;
		// とりあえず初期化
		m_TargetItemList.Clear();
		m_ToolCount = 0;
		ResetAllManager();

		m_CoinCountText.gameObject.SetActive( false );
		m_UISprite.scale = new Vector2( 2.5f, 2.5f );
		m_UISprite.transform.localPosition = new Vector3( 0.0f, 0.0f, -3.0f );
		// All three button rows are hidden here; the branch on type at the end turns on the right
		// one.
		m_NormalButtonList.SetActive(false);
		m_SkipTimeButtonList.SetActive(false);
		m_SkipTimeSingleButtonList.SetActive(false);
        
        string spriteTextureName = string.Empty;
        // Atlas used for spriteTextureName unless a block below picks another.
        exAtlas spriteAtlas = m_UIAtlas;
        
		FieldManager magFld = mngObj.GetComponent<FieldManager>();
			
		if(magFld != null)
		{
            this.Field				= magFld;
			m_DescriptionKeyString = "USE_RUBY_ALLITEM1";
			m_SkipTimeTitleSingleFont.SetTextByKeyString("USE_RUBY_ALLITEM2");
			m_SkipTimeTitleAllFont.SetTextByKeyString("USE_RUBY_ALLITEM3");
            m_TargetItemList.Add( Field.m_GrowItem );
			m_UseRubyType = UseRubyType.skiptime_crops;
		}



		FacilityDecoMain objFD = mngObj.GetComponent<FacilityDecoMain>();
		if(objFD != null)
		{
			m_FacilityDecoMain = objFD;
			m_DescriptionKeyString = "USE_RUBY_ALLITEM1";
			m_SkipTimeTitleSingleFont.SetTextByKeyString("USE_RUBY_ALLITEM2");
			
			// Items still to finish = stockable maximum - completed items, e.g. 5 - 2 = 3. The
			// "all" title and the icon list both use this count.
			int fItemCount =  m_FacilityDecoMain.GetStockableMaxCount() - m_FacilityDecoMain.GetCompleteItemCount;
			m_SkipTimeTitleAllFont.text = fItemCount.ToString() + GameString.GetString("USE_RUBY_ALLITEM4");
			
			// One copy of the product per unfinished item, so the "all" button shows one icon for
			// each.
			for(int i = 0 ; i < fItemCount ; i++)
			{
				m_TargetItemList.Add( m_FacilityDecoMain.GetProductItem() );
			}
			m_UseRubyType = UseRubyType.skiptime_facility_deco;
			SetButtonItemSprite( m_TargetItemList );
		}
		
        FlowerBedManager flowerBedMngComponent = mngObj.GetComponent<FlowerBedManager>();
			
		if(flowerBedMngComponent != null)
		{
			m_FlowerBed				= flowerBedMngComponent;
            
            m_DescriptionKeyString = "USE_RUBY_ALLITEM1";
            m_SkipTimeTitleSingleFont.SetTextByKeyString("USE_RUBY_ALLITEM2");
            m_SkipTimeTitleAllFont.SetTextByKeyString("USE_RUBY_ALLITEM3");
            m_TargetItemList.Add( m_FlowerBed.m_GrowItem );
			m_UseRubyType = UseRubyType.skiptime_flowers;
		}
		ExplorerManager mngExp = mngObj.GetComponent<ExplorerManager>();
		
		if(mngExp != null)
		{
			m_Explorer				= mngExp;
			m_DescriptionKeyString = "USE_RUBY_TEXT_11";
			m_TargetItemList.Add(m_Explorer.m_ExplorerItem);
			m_UseRubyType = UseRubyType.skiptime_explorer;
		}

		FisheryManager magFish = mngObj.GetComponent<FisheryManager>();
			
		if(magFish != null)
		{
			if(type == CautionDetailType.SKIPTIME)
			{
				m_Fishery				= magFish;

				// The same boat is shown either way; whether it is being repaired decides only the
				// text and the type, which in turn choose the timer in SetTimer.
				if( !FisheryManager.IsUsingBoatRepairing() )
				{
					m_DescriptionKeyString = "USE_RUBY_TEXT_12";
					m_TargetItemList.Add( FisheryController.sInstance.m_UsingBoat );
					m_UseRubyType = UseRubyType.skiptime_fishery;
				}
				else
				{
					m_DescriptionKeyString = "USE_RUBY_TEXT_11";
					m_TargetItemList.Add( FisheryController.sInstance.m_UsingBoat );
					m_UseRubyType = UseRubyType.skiptime_repair_boat;
				}
			}
			else if (type == CautionDetailType.SHORTAGE_REPAIR)
			{
	            spriteTextureName = "box";
				m_DescriptionKeyString = "USE_RUBY_TEXT_4";

				m_UseRubyType = UseRubyType.shortage_material_boat_repair;
				ItemListParam param = GameController.sInstance.m_ItemList;
				
				IEnumerable<ItemIconSprite> stock = this.m_ShortageItemSprites.GetComponentsInChildren < ItemIconSprite > ( true ).Where ( c => c.name == "ItemSprite" );

				// Only items with no shop type carry the four material slots. A slot may hold
				// NONE, and its icon is then hidden.
				if ( param.Param [ ( int ) FisheryController.sInstance.m_UsingBoat ].AnyThingShopType == ShopType.NONE )
				{
					m_TargetItemList.Add ( param.Param [ ( int ) FisheryController.sInstance.m_UsingBoat ].Material_0 );
					m_TargetItemList.Add ( param.Param [ ( int ) FisheryController.sInstance.m_UsingBoat ].Material_1 );
					m_TargetItemList.Add ( param.Param [ ( int ) FisheryController.sInstance.m_UsingBoat ].Material_2 );
					m_TargetItemList.Add ( param.Param [ ( int ) FisheryController.sInstance.m_UsingBoat ].Material_3 );
				}
				
				int loopCount = 0;
				// The icons are matched to the list by position, so the list must have at least as
				// many entries as there are "ItemSprite" children.
				foreach ( ItemIconSprite sprite in stock )
				{
					if ( m_TargetItemList [ loopCount ] != ItemList.NONE )
					{
						sprite.gameObject.SetActive ( true );
						sprite.SetSprite(m_TargetItemList [ loopCount ] );
					}
					else 
					{
						sprite.gameObject.SetActive ( false );
					}
					
					loopCount ++;
				}
			}
		}
			
        var magAnl = mngObj.GetComponent<AnimalManager>();
        if(magAnl != null)
        {
			this.Animal				= magAnl;
            m_DescriptionKeyString = "USE_RUBY_ALLITEM1";
            m_SkipTimeTitleSingleFont.SetTextByKeyString("USE_RUBY_ALLITEM2");
            m_SkipTimeTitleAllFont.SetTextByKeyString("USE_RUBY_ALLITEM3");
            m_TargetItemList.Add( (ItemList)Animal.m_GrowItem );
			m_UseRubyType = UseRubyType.skiptime_animal;
        }

		// EventBreed
		EventBreedManager magBm = mngObj.GetComponent<EventBreedManager>();
		if(magBm != null)
		{
			m_EventBreed = magBm;

			if(type == CautionDetailType.SHORTAGE)
			{
	            spriteTextureName = "box";
				m_DescriptionKeyString = "USE_RUBY_TEXT_4";
				
				m_UseRubyType = UseRubyType.shortage_material;
				IEnumerable < ItemIconSprite > stock
						= this.m_ShortageItemSprites.GetComponentsInChildren < ItemIconSprite > ( true ).Where ( c => c.name == "ItemSprite" );
				m_TargetItemList.Add ( m_EventBreed.m_PopupSelectingItem );
				// Padded with NONE to four entries so the positional icon loop below has one entry
				// per slot and hides the unused ones.
				m_TargetItemList.Add ( ItemList.NONE );
				m_TargetItemList.Add ( ItemList.NONE );
				m_TargetItemList.Add ( ItemList.NONE );
				
				int loopCount = 0;
				foreach ( ItemIconSprite sprite in stock )
				{
					if ( m_TargetItemList [ loopCount ] == ItemList.NONE )
					{
						sprite.gameObject.SetActive ( false );
					}else{
						sprite.gameObject.SetActive ( true );
						sprite.SetSprite ( m_TargetItemList [ loopCount ] );
					}
					
					loopCount ++ ;
				}
				
				// Replaces shortage_material set above; this is the type UseRubyResult and the log
				// methods see.
				m_UseRubyType = UseRubyType.shortage_event_breed;

			}else{
				m_DescriptionKeyString = "USE_RUBY_ALLITEM1";
				m_SkipTimeTitleSingleFont.SetTextByKeyString("USE_RUBY_ALLITEM2");
				m_SkipTimeTitleAllFont.SetTextByKeyString("USE_RUBY_ALLITEM3");
				m_TargetItemList.Add( (ItemList)m_EventBreed.m_GrowItem );
				m_UseRubyType = UseRubyType.skiptime_event_breed;
			}
		}

        var magUpgradeEvent = mngObj.GetComponent<UpgradeEventManager>();
        if(magUpgradeEvent != null)
        {
            this.m_UpgradeEvent = magUpgradeEvent;

            m_DescriptionKeyString = "USE_RUBY_ALLITEM1";
            m_SkipTimeTitleSingleFont.SetTextByKeyString("USE_RUBY_ALLITEM2");
            m_SkipTimeTitleAllFont.SetTextByKeyString("USE_RUBY_ALLITEM3");
            m_TargetItemList.Add( (ItemList)m_UpgradeEvent.model.nextId );
            m_UseRubyType = UseRubyType.skiptime_upgrade_event;
        }

        var magTree = mngObj.GetComponent<TreeManager>();
        if(magTree != null)
        {
			this.Tree				= magTree;
            m_DescriptionKeyString = "USE_RUBY_ALLITEM1";
            m_SkipTimeTitleSingleFont.SetTextByKeyString("USE_RUBY_ALLITEM2");
            m_SkipTimeTitleAllFont.SetTextByKeyString("USE_RUBY_ALLITEM3");
            m_TargetItemList.Add( (ItemList)Tree.m_GrowItem );
			m_UseRubyType = UseRubyType.skiptime_fruit;
        }

        var magAmuse = mngObj.GetComponent<AmuseBuildingManager>();
        if(magAmuse != null)
        {
			this.m_Amuse = magAmuse;
			m_DescriptionKeyString = "USE_RUBY_TEXT_0";
			m_TargetItemList.Add( GameController.sInstance.m_ItemList.Param[(int)m_Amuse.m_ItemListID].ObjectName );
			m_UseRubyType = UseRubyType.skiptime_building;
        }
        
        var magFacility = mngObj.GetComponent<ProcessingFacilityManager>();
        if(magFacility != null)
        {
			this.Facility = magFacility;
			m_DescriptionKeyString = "USE_RUBY_TEXT_0";
			m_TargetItemList.Add( GameController.sInstance.m_ItemList.Param[(int)Facility.FacilityItemListId].ObjectName );
			m_UseRubyType = UseRubyType.skiptime_building;
        }

        var magFacilityUI = mngObj.GetComponent<ProcessingFacilityUI>();
        if(magFacilityUI != null)
        {
			this.FacilityUI			= magFacilityUI;
			if(type == CautionDetailType.SKIPTIME)
			{
				m_DescriptionKeyString = "USE_RUBY_ALLITEM1";
				m_SkipTimeTitleSingleFont.SetTextByKeyString("USE_RUBY_ALLITEM2");
				m_SkipTimeTitleAllFont.SetTextByKeyString("USE_RUBY_ALLITEM3");
				// The first waiting item is the one in progress and becomes the shown icon.
				m_TargetItemList.Add( FacilityUI.m_FacilityManager.GetWaitItemList()[0].item );
				m_UseRubyType = UseRubyType.skiptime_goods;

				// [HAND]FieldリストにあるFacilityのItemListのうち、FacilityIdが316(釣具/FISHBAITFACTORY)のものを抽出してみる
				if( FacilityUI.m_FacilityManager != null )
				{
					// The bait factory uses the same UI but is billed and logged under its own
					// type, chosen by the facility name.
					GetFacilityInfoInFacilityId getFacilityInfo = new GetFacilityInfoInFacilityId( FacilityUI.m_FacilityManager.m_ProcessingFacilityId );
					string sName = getFacilityInfo.GetName();
					if( sName == "FISHBAITFACTORY" )
						m_UseRubyType = UseRubyType.skiptime_fishingbait;
				}
			}
			// [HAND]FacilityUIの拡張申し込み用の値でルビー計算を行う
			else if( type == CautionDetailType.EXTEND )
			{
				spriteTextureName = "FULL_FACILITY";
				m_DescriptionKeyString = "USE_RUBY_TEXT_1";
				m_UseRubyType = UseRubyType.extend_facilitybox;
			}
			// [HAND]足りない建材
			else if (type == CautionDetailType.SHORTAGE )
			{
				spriteTextureName = "box";
				m_DescriptionKeyString = "USE_RUBY_TEXT_4";
				
				m_UseRubyType = UseRubyType.shortage_material;
				ItemListParam param = GameController.sInstance.m_ItemList;
				IEnumerable < ItemIconSprite > stock
						= this.m_ShortageItemSprites.GetComponentsInChildren < ItemIconSprite > ( true ).Where ( c => c.name == "ItemSprite" );
				if ( param.Param [ ( int ) FacilityUI.m_TargetItem ].AnyThingShopType == ShopType.NONE )
				{
					m_TargetItemList.Add ( param.Param [ ( int ) FacilityUI.m_TargetItem ].Material_0 );
					m_TargetItemList.Add ( param.Param [ ( int ) FacilityUI.m_TargetItem ].Material_1 );
					m_TargetItemList.Add ( param.Param [ ( int ) FacilityUI.m_TargetItem ].Material_2 );
					m_TargetItemList.Add ( param.Param [ ( int ) FacilityUI.m_TargetItem ].Material_3 );
				}
				//いずれ花屋の為の記述
				else if ( param.Param [ ( int ) FacilityUI.m_TargetItem ].AnyThingShopType == ShopType.FLOWER )
				{
					ItemList targetItem = FacilityUI.m_TargetItem;
                    
					Dictionary<ItemList, int> seeds = FlowerBedSettingsUtil.I.LoadLotFloristGoods ( FacilityUI.m_TargetItem );
					foreach ( KeyValuePair<ItemList, int> seed in seeds )
					{
						m_TargetItemList.Add ( seed.Key );
					}
					
					// Pads the list with NONE after the seeds so the positional icon loop below
					// still finds an entry for each slot.
					for ( int i = seeds.Count - 1 ; i < stock.Count () ; i ++ )
					{
						m_TargetItemList.Add ( ItemList.NONE );
					}
				}
				
				int loopCount = 0;
				foreach ( ItemIconSprite sprite in stock )
				{
					if ( m_TargetItemList [ loopCount ] != ItemList.NONE )
					{
						sprite.gameObject.SetActive ( true );
						sprite.SetSprite(m_TargetItemList [ loopCount ] );
					}
					else 
					{
						sprite.gameObject.SetActive ( false );
					}
					
					loopCount ++ ;
				}
			}
        }

		var magEventFacilityUI = mngObj.GetComponent<EventFacilityUI>();
		if(magEventFacilityUI != null)
		{
			this.m_EventFacilityUI	= magEventFacilityUI;
			if(type == CautionDetailType.SKIPTIME)
			{
				m_DescriptionKeyString = "USE_RUBY_ALLITEM1";
				m_SkipTimeTitleSingleFont.SetTextByKeyString("USE_RUBY_ALLITEM2");
				m_SkipTimeTitleAllFont.SetTextByKeyString("USE_RUBY_ALLITEM3");
				m_TargetItemList.Add( m_EventFacilityUI.m_EventFacilityManager.GetWaitItemList()[0].item );
				m_UseRubyType = UseRubyType.skiptime_goods;
				
			}
			else if (type == CautionDetailType.SHORTAGE )
			{
				spriteTextureName = "box";
				m_DescriptionKeyString = "USE_RUBY_TEXT_4";
				
				m_UseRubyType = UseRubyType.shortage_material;
				ItemListParam param = GameController.sInstance.m_ItemList;
				IEnumerable < ItemIconSprite > stock
						= this.m_ShortageItemSprites.GetComponentsInChildren < ItemIconSprite > ( true ).Where ( c => c.name == "ItemSprite" );
				if ( param.Param [ ( int ) m_EventFacilityUI.m_TargetItem ].AnyThingShopType == ShopType.NONE )
				{
					m_TargetItemList.Add ( param.Param [ ( int ) m_EventFacilityUI.m_TargetItem ].Material_0 );
					m_TargetItemList.Add ( param.Param [ ( int ) m_EventFacilityUI.m_TargetItem ].Material_1 );
					m_TargetItemList.Add ( param.Param [ ( int ) m_EventFacilityUI.m_TargetItem ].Material_2 );
					m_TargetItemList.Add ( param.Param [ ( int ) m_EventFacilityUI.m_TargetItem ].Material_3 );
				}
				
				int loopCount = 0;
				foreach ( ItemIconSprite sprite in stock )
				{
					if ( m_TargetItemList [ loopCount ] != ItemList.NONE )
					{
						sprite.gameObject.SetActive ( true );
						sprite.SetSprite(m_TargetItemList [ loopCount ] );
					}
					else 
					{
						sprite.gameObject.SetActive ( false );
					}
					
					loopCount ++ ;
				}
			}
		}

        var magOrderMenuIsland1 = mngObj.GetComponent<OrderLineDialogIsland1Cat>();
        if(magOrderMenuIsland1 != null)
        {
			this.m_OrderLineMenuIsland1Cat = magOrderMenuIsland1;

			spriteTextureName = "kago";
            m_DescriptionKeyString = "USE_RUBY_ALLNYANKO1";
            m_SkipTimeTitleSingleFont.SetTextByKeyString("USE_RUBY_ALLNYANKO2");
            m_SkipTimeTitleAllFont.SetTextByKeyString("USE_RUBY_ALLNYANKO3");
			m_UseRubyType = UseRubyType.skiptime_visitor;
        }

        var magOrderMenuIsland2 = mngObj.GetComponent<OrderLineDialogIsland2Cat>();
        if(magOrderMenuIsland2 != null)
        {
			this.m_OrderLineMenuIsland2Cat = magOrderMenuIsland2;
			
			spriteTextureName = "order2_tray";
			spriteAtlas = this.m_OrderAtlas;
			m_DescriptionKeyString = "USE_RUBY_ALLNYANKO1";
			m_SkipTimeTitleSingleFont.SetTextByKeyString("USE_RUBY_ALLNYANKO2");
			m_SkipTimeTitleAllFont.SetTextByKeyString("USE_RUBY_ALLNYANKO3");
			m_UseRubyType = UseRubyType.skiptime_visitor;
        }
		
		var magOrderMenuFunassyi = mngObj.GetComponent<OrderLineMenuFunassyi>();
		if(magOrderMenuFunassyi != null)
		{
			this.m_OrderLineMenuFunassyi = magOrderMenuFunassyi;
			spriteTextureName = "IconAtlasFunassy";
			spriteAtlas = m_MainAtlas;
			m_DescriptionKeyString = "USE_RUBY_FUNASSYI1";
			m_SkipTimeSingleTitleFont.SetTextByKeyString("USE_RUBY_FUNASSYI2");
			m_UseRubyType = UseRubyType.skiptime_visitor_event;
		}
		
		var magOrderMenuGachapin = mngObj.GetComponent<OrderLineMenuGachapin>();
		if(magOrderMenuGachapin != null)
		{
			this.m_OrderLineMenuGachapin = magOrderMenuGachapin;
			spriteTextureName = "GachapinUpperBody";
			spriteAtlas = m_PKidsAtlas;
			m_DescriptionKeyString = "USE_RUBY_PKIDSGACHA1";
			m_SkipTimeSingleTitleFont.SetTextByKeyString("USE_RUBY_PKIDSGACHA2");
			m_UseRubyType = UseRubyType.skiptime_visitor_event;
		}
		
		var magOrderMenuMukku = mngObj.GetComponent<OrderLineMenuMukku>();
		if(magOrderMenuMukku != null)
		{
			this.m_OrderLineMenuMukku = magOrderMenuMukku;
			spriteTextureName = "MukkuUpperBody";
			spriteAtlas = m_PKidsAtlas;
			m_DescriptionKeyString = "USE_RUBY_PKIDSMUKKU1";
			m_SkipTimeSingleTitleFont.SetTextByKeyString("USE_RUBY_PKIDSMUKKU2");
			m_UseRubyType = UseRubyType.skiptime_visitor_event;
		}

		OrderUserItem magOrderUserItem = mngObj.GetComponent<OrderUserItem>();
		if(magOrderUserItem != null)
		{
			this.m_OrderUserItem = magOrderUserItem;
			m_DescriptionKeyString = "USE_RUBY_TEXT_5";
			m_TargetItemList.Add( m_OrderUserItem.m_Item );
			m_UseRubyType = UseRubyType.shortage_orderitem;
			IEnumerable < ItemIconSprite > stock
					= this.m_ShortageItemSprites.GetComponentsInChildren < ItemIconSprite > ( true ).Where ( c => c.name == "ItemSprite" );
			// Every shortage slot shows the same single item.
			foreach ( ItemIconSprite sprite in stock )
			{
				sprite.gameObject.SetActive ( true );
				sprite.SetSprite(m_TargetItemList [ 0 ] );
			}
		}

		OrderUserItemIsland2 magOrderUserItemIsland2 = mngObj.GetComponent<OrderUserItemIsland2>();
		if(magOrderUserItemIsland2 != null)
		{
			this.m_OrderUserItemIsland2 = magOrderUserItemIsland2;
			m_DescriptionKeyString = "USE_RUBY_TEXT_5";
			m_TargetItemList.Add( m_OrderUserItemIsland2.m_Item );
			m_UseRubyType = UseRubyType.shortage_orderitem;
			IEnumerable < ItemIconSprite > stock
					= this.m_ShortageItemSprites.GetComponentsInChildren < ItemIconSprite > ( true ).Where ( c => c.name == "ItemSprite" );
			foreach ( ItemIconSprite sprite in stock )
			{
				sprite.gameObject.SetActive ( true );
				sprite.SetSprite( m_TargetItemList[0] );
			}
		}

		m_useRubyManager = mngObj.GetComponent<UseRubyManager>();
		if(m_useRubyManager != null)
		{
			m_DescriptionKeyString = "USE_RUBY_TEXT_5";
			m_TargetItemList.Add( m_useRubyManager.GetItem() );
			m_UseRubyType = UseRubyType.shortage_event_order;
			IEnumerable < ItemIconSprite > stock
					= this.m_ShortageItemSprites.GetComponentsInChildren < ItemIconSprite > ( true ).Where ( c => c.name == "ItemSprite" );
			foreach ( ItemIconSprite sprite in stock )
			{
				sprite.gameObject.SetActive ( true );
				sprite.SetSprite(m_TargetItemList [ 0 ] );
			}
		}

		var magExtendField = mngObj.GetComponent<ExtendFieldManager>();
		if(magExtendField != null)
		{
			this.ExtendField			= magExtendField;

			spriteTextureName = "kanban";
			spriteAtlas = m_MainAtlas;
			// A bridge needs different description text; the type stays the same.
			if(ExtendField.IsBridge())	// [HAND] 拡張する場所が橋かどうか。橋の場合はテキスト表示変更につき
			{
				m_DescriptionKeyString = "USE_RUBY_TEXT_7";
			}else{
				m_DescriptionKeyString = "USE_RUBY_TEXT_3";
			}
            m_UseRubyType = UseRubyType.skiptime_extendfield;
		}


		// 建築物用
		var magExBuilding = mngObj.GetComponent<ExtendBuildingObject>();
		if(magExBuilding != null)
		{
			this.ExtendBuilding		= magExBuilding;
			switch(magExBuilding.BuildingType)
			{
				case ExtendBuildingObject.ExtendBuildingType.TRAM:
					spriteTextureName = "secondtram_1";
					spriteAtlas = m_DynamicsAtlas;
					break;
				case ExtendBuildingObject.ExtendBuildingType.FISHERY:
					spriteTextureName = "pelagickanban";
					spriteAtlas = m_DynamicsAtlas;
					break;
				case ExtendBuildingObject.ExtendBuildingType.NORMAL:
				default:
					spriteTextureName = "kanban";
					spriteAtlas = m_MainAtlas;
					break;
			}
			// The building object supplies its own text key, so it is not chosen here.
			m_DescriptionKeyString = magExBuilding.UseRubyTextKey;
			m_UseRubyType = UseRubyType.skiptime_building;
		}

		// 汎用用（棚やろうどうがdefaultから変わりました）
		var magGrowObj = mngObj.GetComponent<GrowMeterObjBase>();
		if(magGrowObj != null)
		{
			this.m_growObjBase			= magGrowObj;

			// Generic grow objects supply their image, text key and type. If they give no atlas,
			// the main atlas is used.
			spriteTextureName = m_growObjBase.GetImageName();
			if(m_growObjBase.GetImageAtlas() == null)
				spriteAtlas = m_MainAtlas;
			else
				spriteAtlas = m_growObjBase.GetImageAtlas();
			m_DescriptionKeyString		= m_growObjBase.GetUseRubyText();
            m_UseRubyType				= m_growObjBase.GetUseRubyType();
		}

		var magFishingRodDialog = mngObj.GetComponent<FishingRodDialog>();
		if(magFishingRodDialog != null)
		{
			this.m_FishingRodDialog = magFishingRodDialog;

			m_TargetItemList.Add(m_FishingRodDialog.GetSelectedRod());
			spriteAtlas = m_MainAtlas;
			m_DescriptionKeyString = "USE_RUBY_TEXT_9";
			m_UseRubyType = UseRubyType.skiptime_fishingrod;
		}

        // The caller's price is shown first. In timer modes SetTimer runs right after and may
        // replace it with the price for the remaining time.
        m_RubyCount = count;
        m_NormalCountFont.SetText( m_RubyCount.ToString() );
        m_SkipTimeCountSingleFont.SetText( m_RubyCount.ToString() );
        m_SkipTimeSingleCountFont.SetText( m_RubyCount.ToString() );
		// SKIPTIME shows the timer and gauge. Types that support "finish all" get the two-button
		// row with the summed price; the others get the plain OK row.
		if(type == CautionDetailType.SKIPTIME)	// [HAND]Growじゃない場合。ダイアログの時間とゲージを表示するかどうか
		{
			m_GrowMeterFlag = true;
			m_GrowMeter.SetActive(true);
            m_UISprite.gameObject.SetActive(false);
            m_ShortageItemSprites.SetActive ( false );
            if(spriteTextureName != string.Empty)
            {
                string          item_guid = spriteAtlas.GetGUIDByName(spriteTextureName);
                m_GrowItemSprite.CancelLoad();
                // Scaled to fit 75 units, then shown straight away, since an atlas texture looked
                // up by name needs no asynchronous load.
                UIController.sInstance.SetSpriteAutoScale(m_GrowItemSprite, item_guid , 75.0f, spriteAtlas);
                m_GrowItemSprite.GetComponent<Renderer>().enabled = true;
            }
            else
            {
                m_GrowItemSprite.CancelLoad();
                SpriteUtility.SetItemSprite3( m_GrowItemSprite, m_TargetItemList[0] );
                UIController.sInstance.SetSpriteAutoScale(m_GrowItemSprite, m_GrowItemSprite.textureGUID, 75.0f, m_GrowItemSprite.atlas);
                // Item textures load dynamically, so the sprite stays hidden until FixedUpdate
                // sees the load complete.
                m_GrowItemSprite.LoadDynamicSprite( DynamicAtlas.ResourceLoader.PRIORITY.IMMEDIATE );
				this.m_GrowItemSprite.GetComponent<Renderer>().enabled = false;
            }
            SetTimer();
			if(IsSkiptimeAllType(m_UseRubyType))
				{
				// Also fills the "all" icons through SetButtonItemSprite as a side effect.
				m_SkipTimeCountAllFont.SetText(GetSkiptimeAllRubyCount().ToString());
				m_NormalButtonList.SetActive(false);
				m_SkipTimeButtonList.SetActive(true);
				m_SkipTimeSingleButtonList.SetActive(false);
			}else{
				m_NormalButtonList.SetActive(true);
				m_SkipTimeButtonList.SetActive(false);
				m_SkipTimeSingleButtonList.SetActive(false);
			}
		}
        // Growのタイマーじゃない場合は価格予告ダイアログのSpeedUp
        else if(type == CautionDetailType.SKIPTIME_SINGLE)	// [HAND]Growじゃない場合。ダイアログの時間とゲージを表示するかどうか
		{
			m_GrowMeterFlag = true;
			m_GrowMeter.SetActive(true);
            m_UISprite.gameObject.SetActive(false);
            m_ShortageItemSprites.SetActive ( false );
            if(spriteTextureName != string.Empty)
            {
                int             item_index = spriteAtlas.GetIndexByName(spriteTextureName);
                UIController.sInstance.SetSpriteAutoScale(m_GrowItemSprite, item_index , 75.0f, spriteAtlas);
            }
            else
            {
                SpriteUtility.SetItemSprite3( m_GrowItemSprite, m_TargetItemList[0] );
                UIController.sInstance.SetSpriteAutoScale(m_GrowItemSprite, m_GrowItemSprite.atlas.GetIndexByName(m_GrowItemSprite.textureName), 75.0f, m_GrowItemSprite.atlas);
            }
            SetTimer();
			m_NormalButtonList.SetActive(false);
			m_SkipTimeButtonList.SetActive(false);
			m_SkipTimeSingleButtonList.SetActive(true);
        }

		// 拡張時
		else if(type == CautionDetailType.EXTEND)
		{
			m_GrowMeterFlag = false;
			m_GrowMeter.SetActive(false);
            m_UISprite.gameObject.SetActive(true);
            m_ShortageItemSprites.SetActive ( false );
			// EXTEND always shows a sprite taken from the UI atlas by name.
			m_UISprite.SetSprite( m_UIAtlas, m_UIAtlas.GetIndexByName(spriteTextureName) );
			m_NormalButtonList.SetActive(true);
			m_SkipTimeButtonList.SetActive(false);
			
		}

		else if(type == CautionDetailType.SHORTAGE)
		{
			m_GrowMeterFlag = false;
			m_GrowMeter.SetActive(false);
            m_UISprite.gameObject.SetActive(false);
            m_ShortageItemSprites.SetActive ( true );
			m_NormalButtonList.SetActive(true);
			m_SkipTimeButtonList.SetActive(false);
		}
		
		else if(type == CautionDetailType.SHORTAGE_REPAIR)
		{
			m_GrowMeterFlag = false;
			m_GrowMeter.SetActive(false);
			m_UISprite.gameObject.SetActive(false);
			m_ShortageItemSprites.SetActive ( true );
			m_NormalButtonList.SetActive(true);
			m_SkipTimeButtonList.SetActive(false);
		}
		
		else
		{
			m_GrowMeterFlag = false;
			m_GrowMeter.SetActive(false);
            m_UISprite.gameObject.SetActive(false);
            m_ShortageItemSprites.SetActive ( false );
			m_NormalButtonList.SetActive(true);
			m_SkipTimeButtonList.SetActive(false);
		}
        
        // Spriteの描画
        if( ( this.m_UISprite.atlas != null ) && ( this.m_UISprite.atlas.dynamic == false ) && ( this.m_UISprite.meshFilter.mesh == null ) )
        {
            this.m_UISprite.meshFilter.mesh = new Mesh();
        }
        
		// Same formatting rule as in the other overload: only USE_RUBY_TEXT_5 passes the item name
		// as {1}.
		switch( m_DescriptionKeyString )
		{
            case "USE_RUBY_TEXT_5":
				// ツールの場合は所持数が１以下のとき
				m_DescriptionFont.SetText( string.Format( GameString.GetString( m_DescriptionKeyString ), m_RubyCount.ToString(), GameString.GetStringInSentence( m_TargetItemList[0].ToString() ) ) );
			break;
			
			default:
				m_DescriptionFont.SetText( string.Format( GameString.GetString( m_DescriptionKeyString ), m_RubyCount.ToString() ) );
			break;
		}
	}

	// [HAND] タイマーの計算（やっていることは今すぐボタンのルビー数計算と全く一緒）
	private void SetTimer()	// 時間とゲージを設定するメソッド
	{
		int rtTimer = 0;
		// Reset every call, because only the Facility branch turns the text red.
		m_Timer.SetColor(ColorTable.TEXT_BLACK);
		if(this.Field!= null)
		{
			// [HAND]表示していてタイマーが0秒以下になったら（Observerで判定しているので、ここで止めてあげないと、おそらく0以下で止まっていると思う。止める処理をつけておく。
			rtTimer = (int)(GrowMeter.sInstance.Farm.m_GrowTime - GrowMeter.sInstance.Farm.m_FixedTime);
			if( rtTimer < 0 )
			{
				UIController.CloseDialog(name);
				return;
			}
			m_Timer.SetText(GameController.sInstance.ConvertTimer( rtTimer ));
            float gaugeSize = GrowMeter.sInstance.Farm.m_FixedTime / GrowMeter.sInstance.Farm.m_GrowTime;
            m_Meter.scale = new Vector2(gaugeSize , 1.0f);
		}else if(m_FacilityDecoMain != null){
				rtTimer = (int)(GrowMeter.sInstance.m_FacilityDecoMain.GetWaitTime() - GrowMeter.sInstance.m_FacilityDecoMain.GetDeltaTime());
				// Also closes once the stock is full, since no more items can be finished.
				if( rtTimer < 0 || m_FacilityDecoMain.IsStockMaxCount() )
				{
					UIController.CloseDialog(name);
					return;
				}
				m_Timer.SetText(GameController.sInstance.ConvertTimer( rtTimer ));
				float gaugeSize = (float)GrowMeter.sInstance.m_FacilityDecoMain.GetDeltaTime() / (float)GrowMeter.sInstance.m_FacilityDecoMain.GetWaitTime();
				m_Meter.scale = new Vector2(gaugeSize , 1.0f);
		}else if( this.m_FlowerBed != null )
		{
			rtTimer = (int)(GrowMeter.sInstance.m_FlowerBed.m_GrowTime - GrowMeter.sInstance.m_FlowerBed.m_ElapsedTime);
			if( rtTimer < 0 )
			{
				UIController.CloseDialog(name);
				return;
			}
			m_Timer.SetText(GameController.sInstance.ConvertTimer( rtTimer ));
			float gaugeSize = GrowMeter.sInstance.m_FlowerBed.m_ElapsedTime / GrowMeter.sInstance.m_FlowerBed.m_GrowTime;
			m_Meter.scale = new Vector2(gaugeSize , 1.0f);
		}else if(m_Explorer != null)
		{
			rtTimer = (int)(GrowMeter.sInstance.m_Explorer.m_ExplorerTime - GrowMeter.sInstance.m_Explorer.m_ElapsedTime);
			if( rtTimer < 0 )
			{
				UIController.CloseDialog(name);
				return;
			}
			m_Timer.SetText(GameController.sInstance.ConvertTimer(rtTimer));
			float gaugeSize = GrowMeter.sInstance.m_Explorer.m_ElapsedTime / GrowMeter.sInstance.m_Explorer.m_ExplorerTime;
			m_Meter.scale = new Vector2(gaugeSize, 1.0f);
		}
		else if ( m_Fishery != null )
		{
			// Both fishery timers close at zero or below, but only the fishing timer closes the
			// dialog; the repair timer just shows the final values and returns.
			float gaugeSize = 0.0f;
		
			// 釣り中の場合は特にこの動作をしない
			if ( !FisheryManager.IsUsingBoatRepairing() )
			{
				rtTimer = ( int ) ( m_Fishery.m_FisheryTime - m_Fishery.m_ElapsedTime );
				gaugeSize = m_Fishery.m_ElapsedTime / m_Fishery.m_FisheryTime;
				
				// 0秒以下になったら
				if ( rtTimer <= 0 )
				{
					m_Timer.SetText ( GameController.sInstance.ConvertTimer ( rtTimer ) );
					m_Meter.scale = new Vector2 ( gaugeSize, 1.0f );
					UIController.CloseDialog ( name );
					
					return;
				}
			}
			// 船を直している場合
			else
			{
				rtTimer = ( int ) ( m_Fishery.m_RepairTime - m_Fishery.m_ElapsedRepairTime );
				gaugeSize = m_Fishery.m_ElapsedRepairTime / m_Fishery.m_RepairTime;

				if ( rtTimer <= 0 )
				{
					m_Timer.SetText ( GameController.sInstance.ConvertTimer ( rtTimer ) );
					m_Meter.scale = new Vector2 ( gaugeSize, 1.0f );
					return;
				}
			}
			
			m_Timer.SetText ( GameController.sInstance.ConvertTimer ( rtTimer ) );
			m_Meter.scale = new Vector2 ( gaugeSize, 1.0f );
		}
        else if(this.Animal != null)
        {
            rtTimer = (int)(GrowMeter.sInstance.Animal.GrowTime - GrowMeter.sInstance.Animal.m_FixedTime);
			if( m_FinishTimerFlag )
			{
				UIController.CloseDialog(name);
				return;
			}
            m_Timer.SetText(GameController.sInstance.ConvertTimer( rtTimer ));
            float gaugeSize = GrowMeter.sInstance.Animal.m_FixedTime / GrowMeter.sInstance.Animal.GrowTime;
            m_Meter.scale = new Vector2(gaugeSize , 1.0f);
        }
		else if(m_EventBreed != null)
		{
			rtTimer = (int)(GrowMeter.sInstance.m_EventBreedManager.GetGrowTime() - GrowMeter.sInstance.m_EventBreedManager.GetBreedFixedTime());
			if( m_FinishTimerFlag )
			{
				UIController.CloseDialog(name);
				return;
			}
			m_Timer.SetText(GameController.sInstance.ConvertTimer( rtTimer ));
			// Capped at 1 so the bar never draws past full.
			float gaugeSize = Mathf.Min(1.0f, GrowMeter.sInstance.m_EventBreedManager.GetBreedFixedTime() / GrowMeter.sInstance.m_EventBreedManager.GetGrowTime());
			m_Meter.scale = new Vector2(gaugeSize , 1.0f);
		}
        else if(m_UpgradeEvent != null)
        {
			// The remaining time comes in ticks and is turned into whole seconds, e.g. 600,000,000
			// ticks = 60 s.
			rtTimer = (int)System.TimeSpan.FromTicks(m_UpgradeEvent.GetUpgradeRemainigTime()).TotalSeconds;
			if( m_FinishTimerFlag )
			{
				UIController.CloseDialog(name);
				return;
			}
			m_Timer.SetText(GameController.sInstance.ConvertTimer( rtTimer ));
			float gaugeSize = (float)((double)m_UpgradeEvent.GetUpgradeElapsedTime() / (double)m_UpgradeEvent.GetUpgradeTotalTime());
			m_Meter.scale = new Vector2(gaugeSize , 1.0f);
        }
        else if(this.Tree != null)
        {
            rtTimer = (int)(GrowMeter.sInstance.Tree.GetGrowTime() - GrowMeter.sInstance.Tree.m_FixedTime);
			if( m_FinishTimerFlag )
			{
				UIController.CloseDialog(name);
				return;
			}
            m_Timer.SetText(GameController.sInstance.ConvertTimer( rtTimer ));
            float gaugeSize = GrowMeter.sInstance.Tree.m_FixedTime/GrowMeter.sInstance.Tree.GetGrowTime();
            m_Meter.scale = new Vector2(gaugeSize , 1.0f);
        }
        
        else if(this.FacilityUI != null)
        {
            rtTimer = (int)FacilityUI.m_FacilityManager.m_WaitTime - (int)FacilityUI.m_FacilityManager.m_DeltaTime;
			if( m_FinishTimerFlag )
			{
				UIController.CloseDialog(name);
				return;
			}
            m_Timer.SetText(GameController.sInstance.ConvertTimer( rtTimer ));
            float gaugeSize =FacilityUI.m_FacilityManager.m_DeltaTime/FacilityUI.m_FacilityManager.m_WaitTime;
            m_Meter.scale = new Vector2(gaugeSize , 1.0f);
        }
        
        else if(this.Facility != null)
        {
			rtTimer = GrowMeter.sInstance.Facility.GetBuildingRemainingTime();
            // [HAND]表示していてタイマーが0秒以下になったら（Observerで判定しているので、ここで止めてあげないと、おそらく0以下で止まっていると思う。止める処理をつけておく。
            if( rtTimer < 0 )
            {
                UIController.CloseDialog(name);
                return;
            }
            m_Timer.SetText(GameController.sInstance.ConvertTimer( rtTimer ));

            // Shown in red when the building is waiting on materials.
            if( GrowMeter.sInstance.Facility.IsBuildingShortageEnable() )
            {
                m_Timer.SetColor(ColorTable.TEXT_RED);
            }

			float gaugeSize = GrowMeter.sInstance.Facility.GetBuildingMeterScale();
            m_Meter.scale = new Vector2(gaugeSize , 1.0f);
        }
        
        else if(this.m_EventFacilityUI != null)
		{
			rtTimer = (int)m_EventFacilityUI.m_EventFacilityManager.waitTime - (int)m_EventFacilityUI.m_EventFacilityManager.deltaTime;
			if( m_FinishTimerFlag )
			{
				UIController.CloseDialog(name);
				return;
			}
			m_Timer.SetText(GameController.sInstance.ConvertTimer( rtTimer ));
			float gaugeSize = m_EventFacilityUI.m_EventFacilityManager.deltaTime/m_EventFacilityUI.m_EventFacilityManager.waitTime;
			m_Meter.scale = new Vector2(gaugeSize , 1.0f);
		}
		
		else if(this.m_Amuse != null)
        {
			rtTimer = (int)(GrowMeter.sInstance.m_Amuse.m_BuildingTime - GrowMeter.sInstance.m_Amuse.m_BuildingFixedTime);
            // [HAND]表示していてタイマーが0秒以下になったら（Observerで判定しているので、ここで止めてあげないと、おそらく0以下で止まっていると思う。止める処理をつけておく。
            if( rtTimer < 0 )
            {
                UIController.CloseDialog(name);
                return;
            }
            m_Timer.SetText(GameController.sInstance.ConvertTimer( rtTimer ));
			float gaugeSize = GrowMeter.sInstance.m_Amuse.m_BuildingFixedTime / GrowMeter.sInstance.m_Amuse.m_BuildingTime;
            m_Meter.scale = new Vector2(gaugeSize , 1.0f);
        }
		else if(m_OrderLineMenuIsland1Cat != null)
		{
			rtTimer = (int)m_OrderLineMenuIsland1Cat.GetDiffTime();
			if( rtTimer < 0 )
			{
				UIController.CloseDialog(name);
				return;
			}
			m_Timer.SetText(GameController.sInstance.ConvertTimer( rtTimer ));
			// GetDiffTime is the time left, so the filled part is (max - left) / max, e.g. max 600
			// and 150 left gives 0.75.
			float gaugeSize = ((float)m_OrderLineMenuIsland1Cat.m_RevisitMaxTime-(float)m_OrderLineMenuIsland1Cat.GetDiffTime())/m_OrderLineMenuIsland1Cat.m_RevisitMaxTime;
			m_Meter.scale = new Vector2(gaugeSize , 1.0f);
			
		}
		else if(m_OrderLineMenuIsland2Cat != null)
		{
			rtTimer = (int)m_OrderLineMenuIsland2Cat.GetDiffTime();
			if( rtTimer < 0 )
			{
				UIController.CloseDialog(name);
				return;
			}
			m_Timer.SetText(GameController.sInstance.ConvertTimer( rtTimer ));
			float gaugeSize = ((float)m_OrderLineMenuIsland2Cat.m_RevisitMaxTime-(float)m_OrderLineMenuIsland2Cat.GetDiffTime())/m_OrderLineMenuIsland2Cat.m_RevisitMaxTime;
			m_Meter.scale = new Vector2(gaugeSize , 1.0f);
			
		}
		else if(m_OrderLineMenuFunassyi != null)
		{
			rtTimer = (int)m_OrderLineMenuFunassyi.GetDiffTime();
			if( rtTimer < 0 )
			{
				UIController.CloseDialog(name);
				return;
			}
			m_Timer.SetText(GameController.sInstance.ConvertTimer( rtTimer ));
			float gaugeSize = ((float)m_OrderLineMenuFunassyi.m_RevisitMaxTime-(float)m_OrderLineMenuFunassyi.GetDiffTime())/m_OrderLineMenuFunassyi.m_RevisitMaxTime;
			m_Meter.scale = new Vector2(gaugeSize , 1.0f);
		}
		else if (m_OrderLineMenuGachapin != null)
		{
			rtTimer = (int)m_OrderLineMenuGachapin.GetDiffTime();
			if( rtTimer < 0 )
			{
				UIController.CloseDialog(name);
				return;
			}
			m_Timer.SetText(GameController.sInstance.ConvertTimer( rtTimer ));
			float gaugeSize = ((float)m_OrderLineMenuGachapin.m_RevisitMaxTime-(float)m_OrderLineMenuGachapin.GetDiffTime())/m_OrderLineMenuGachapin.m_RevisitMaxTime;
			m_Meter.scale = new Vector2(gaugeSize , 1.0f);	
		}
		else if (m_OrderLineMenuMukku != null)
		{
			rtTimer = (int)m_OrderLineMenuMukku.GetDiffTime();
			if( rtTimer < 0 )
			{
				UIController.CloseDialog(name);
				return;
			}
			m_Timer.SetText(GameController.sInstance.ConvertTimer( rtTimer ));
			float gaugeSize = ((float)m_OrderLineMenuMukku.m_RevisitMaxTime-(float)m_OrderLineMenuMukku.GetDiffTime())/m_OrderLineMenuMukku.m_RevisitMaxTime;
			m_Meter.scale = new Vector2(gaugeSize , 1.0f);	
		}
		else if(this.ExtendField != null)
		{
			rtTimer = (int)ExtendField.GetDiffTime();
			if( rtTimer < 0 )
			{
				UIController.CloseDialog(name);
				return;
			}
            m_Timer.SetText(GameController.sInstance.ConvertTimer( rtTimer ));
			// Filled part = (total - left) / total, e.g. total 3600 and 900 left gives 0.75.
			float gaugeSize = ((float)ExtendField.GetExtendTime() - (float)rtTimer) / ExtendField.GetExtendTime();

            m_Meter.scale = new Vector2(gaugeSize , 1.0f);
		}
		else if(this.ExtendBuilding != null)
		{
			rtTimer = (int)ExtendBuilding.GetDiffTime();
			if( rtTimer < 0 )
			{
				UIController.CloseDialog(name);
				return;
			}
			m_Timer.SetText(GameController.sInstance.ConvertTimer( rtTimer ));
			float gaugeSize = ((float)ExtendBuilding.GetExtendTime() - rtTimer) / (float)ExtendBuilding.GetExtendTime();
			
			m_Meter.scale = new Vector2(gaugeSize , 1.0f);
		}
		else if(this.m_FishingRodDialog != null)
		{
			rtTimer = (int)this.m_FishingRodDialog.GetDiffTime();
			if( rtTimer < 0 )
			{
				UIController.CloseDialog(name);
				return;
			}
			m_Timer.SetText(GameController.sInstance.ConvertTimer( rtTimer ));

			// (float)の範囲が怖いので分割
			float fDivTemp = this.m_FishingRodDialog.GetRepairFullTime();
			float gaugeSize = (fDivTemp - rtTimer) / fDivTemp;

			m_Meter.scale = new Vector2(gaugeSize, 1.0f);
		}
		else if(this.m_growObjBase != null)
		{
			// 表示していてタイマーが0秒以下になったら（Observerで判定しているので、ここで止めてあげないと、おそらく0以下で止まっていると思う。止める処理をつけておく。
			rtTimer = (int)this.m_growObjBase.GetRestTime();
			// Closes when the object reports that it is finished, not when the time turns
			// negative.
			if( this.m_growObjBase.IsFinished() )
			{
				UIController.CloseDialog(name);
				return;
			}
			m_Timer.SetText(GameController.sInstance.ConvertTimer( (int)this.m_growObjBase.GetRestTime() ));
			float gaugeSize = ((float)this.m_growObjBase.GetGrowTime() - (float)this.m_growObjBase.GetRestTime()) / (float)this.m_growObjBase.GetGrowTime();
			m_Meter.scale = new Vector2(gaugeSize, 1.0f);
		}

		// Price for the seconds left. When no branch above matched, rtTimer stays 0 and the price
		// for 0 seconds is used.
		int rubyCount = GameController.getShortageRubyCount(rtTimer);
		// The text is rebuilt only when the price changes. Only {0} is filled here, so a key that
		// also takes an item name gets just the count.
		if( m_RubyCount != rubyCount )
		{
			m_RubyCount = rubyCount;
            m_DescriptionFont.SetText( string.Format( GameString.GetString( m_DescriptionKeyString ), m_RubyCount.ToString() ) );
        	m_NormalCountFont.SetText( m_RubyCount.ToString() );
        	m_SkipTimeCountSingleFont.SetText( m_RubyCount.ToString() );
        	// The new text can have a different width, so the icon is moved to the new bounds.
        	Bounds rt = m_DescriptionFont.GetComponent<Renderer>().bounds;
        	m_TextRubyIcon.position = rt.min;
		}
		
		// Recomputed on every refresh, which also refreshes the "all" icons.
		m_SkipTimeCountAllFont.SetText(GetSkiptimeAllRubyCount().ToString());
		
	}
	
	// 即時消化を押す時の処理（countに引数のルビー値が代入されているのであまり必要ないかも）
    public void UseRubyResult(bool isSkipAll = false)
	{
		// まとめて購入
		if (isSkipAll)
		{
			switch(m_UseRubyType)
			{
				case UseRubyType.skiptime_crops:			// 作物
					if( this.Field!= null )
					{
						this.Field.SkipTimeAll();
					}
					break;
					case UseRubyType.skiptime_facility_deco:
						if( m_FacilityDecoMain != null )
						{
							m_FacilityDecoMain.SkipTimeAll();
						}
						break;
				case UseRubyType.skiptime_flowers:			// 花
					if( m_FlowerBed != null )
						m_FlowerBed.SkipTimeAll();
					
					break;
				case UseRubyType.skiptime_fruit:			// 果物
					if( this.Tree != null )
					{
						this.Tree.SkipTimeAll();
					}
					break;
				case UseRubyType.skiptime_animal:			// 動物系
					if( this.Animal != null )
					{
						this.Animal.SkipTimeAll();
					}
					break;
					
				case UseRubyType.skiptime_goods:			// 加工場
				case UseRubyType.skiptime_fishingbait:
					if( this.FacilityUI != null )
					{
						this.FacilityUI.SkipTimeAll();
					}
					if (m_EventFacilityUI != null)
					{
						this.m_EventFacilityUI.SkipTimeAll();
					}
					break;
					
				case UseRubyType.skiptime_visitor:			// [HAND]にゃんこ
					if( this.m_OrderLineMenuIsland1Cat != null )
					{
						this.m_OrderLineMenuIsland1Cat.SkipTimeAll();
					}
					if (m_OrderLineMenuIsland2Cat != null)
					{
						this.m_OrderLineMenuIsland2Cat.SkipTimeAll();
					}
					break;
				
				case UseRubyType.skiptime_visitor_event:	//[HAND] △、ガチャピン、むっくん
					if( m_OrderLineMenuFunassyi != null )
					{
						this.m_OrderLineMenuFunassyi.SkipTimeAll();
					}
					if ( m_OrderLineMenuGachapin != null )
					{
						this.m_OrderLineMenuGachapin.SkipTimeAll();
					}
					if ( m_OrderLineMenuMukku != null )
					{
						this.m_OrderLineMenuMukku.SkipTimeAll();
					}
					break;
				
				default:
				break;
			}
		}
		// 単体購入
		else
		{
	        switch(m_UseRubyType)
	        {
				case UseRubyType.skiptime_crops:			// 作物
                    if( this.Field!= null )
                    {
                        this.Field.SkipTime();
                    }
                break;
				case UseRubyType.skiptime_facility_deco:
					if( m_FacilityDecoMain != null )
					{
						m_FacilityDecoMain.SkipTime();
					}
					break;
                case UseRubyType.skiptime_flowers:			// 花
					if( m_FlowerBed != null )
						m_FlowerBed.SkipTime();
				break;
				case UseRubyType.skiptime_explorer:			// おさかな
					if( m_Explorer != null )
					{
						m_Explorer.SkipTime();
					}
					break;
				case UseRubyType.skiptime_fishery:			// 釣り
				case UseRubyType.skiptime_repair_boat:		// 釣りの修理
					if ( m_Fishery != null )
					{
						m_Fishery.SkipTime();
					}
					break;
                case UseRubyType.skiptime_animal:			// 動物系
					if( this.Animal != null )
					{
						this.Animal.SkipTime();
					}
				break;
                case UseRubyType.skiptime_event_breed:			// イベント
					if( m_EventBreed != null )
					{
						m_EventBreed.SkipTime();
					}
				break;
				case UseRubyType.shortage_event_breed:			// イベント：素材の交換
					if( m_EventBreed != null )
					{
						PlayerController.AddItemCount( m_EventBreed.m_PopupSelectingItem, 1 );
					}
				break;
				case UseRubyType.skiptime_upgrade_event:        // アップグレードイベント
					if( m_UpgradeEvent != null )
					{
						m_UpgradeEvent.SkipTime();
					}
				break;
				case UseRubyType.skiptime_fruit:			// 果物
					if( this.Tree != null )
					{
						this.Tree.SkipTime();
					}
				break;
					
				case UseRubyType.skiptime_goods:			// 加工場
				case UseRubyType.skiptime_fishingbait:
					if( this.FacilityUI != null )
					{
						this.FacilityUI.SkipTime();
					}
					if (m_EventFacilityUI != null)
					{
						this.m_EventFacilityUI.SkipTime();
					}
				break;
					
                case UseRubyType.skiptime_building:			// 建物（いまのところ加工場専用）
                    if( this.Facility != null )
                    {
                        this.Facility.SkipTime();
                    }
                    if( this.m_Amuse != null )
                    {
                        this.m_Amuse.SkipTime();
                    }

					if( this.ExtendBuilding != null )
					{
						this.ExtendBuilding.SkipTime();
					}

                break;
				case UseRubyType.skiptime_fishingrod:		// 釣り竿将軍
					if( m_FishingRodDialog != null )
					{
						m_FishingRodDialog.SkipTime( m_TargetItemList[0] );
					}
					break;
				case UseRubyType.extend_facilitybox:	// [HAND]加工施設の拡張
					if( this.FacilityUI != null )
					{
						this.FacilityUI.AddSpace();
					}
					break;
				case UseRubyType.skiptime_visitor:			// [HAND]にゃんこ
					if( this.m_OrderLineMenuIsland1Cat != null )
					{
						this.m_OrderLineMenuIsland1Cat.SkipTime();
					}
					if (m_OrderLineMenuIsland2Cat != null)
					{
						this.m_OrderLineMenuIsland2Cat.SkipTime();
					}
					break;
				case UseRubyType.skiptime_visitor_event:	//[HAND] △、ガチャピン、むっくん
					if( m_OrderLineMenuFunassyi != null )
					{
						this.m_OrderLineMenuFunassyi.SkipTime();
					}
					if (m_OrderLineMenuGachapin != null)
					{
						this.m_OrderLineMenuGachapin.SkipTime();
					}
					if (m_OrderLineMenuMukku != null)
					{
						this.m_OrderLineMenuMukku.SkipTime();
					}
					break;
				case UseRubyType.skiptime_extendfield:		// [HAND] 農場の拡張
					if( ExtendField != null )
					{
						ExtendField.SkipTime();
					}
					else if( m_growObjBase != null )
					{
						ExtendAreaObject obj = m_growObjBase.gameObject.GetComponent<ExtendAreaObject>();
						if( obj != null )
							obj.SkipTime();
					}
				break;
				case UseRubyType.shortage_event_order:	// [HAND] ルビーイベントで足りないアイテムを購入する場合
					if( m_useRubyManager != null )
					{
						m_useRubyManager.OnAddItem();
					}
					break;
					
				// [HAND]GrowMeterObjクラスを使用するクラス（タイマー周辺が多く流用可能）
				case UseRubyType.skiptime_event_order:	// [HAND] 不足の場合はオーダークラスの共通処理を後に呼び出す。
				case UseRubyType.skiptime_repair_traveler:
				case UseRubyType.skiptime_traveler:
					if( m_growObjBase != null )
					{
						m_growObjBase.OnUseRuby();
					}
					break;
				case UseRubyType.shortage_orderitem:
					if( m_OrderUserItem != null )
					{
						m_OrderUserItem.AddShortageItem();
					}
					if( m_OrderUserItemIsland2 != null )
					{
						m_OrderUserItemIsland2.AddShortageItem();
					}
					break;
				// ルビーの交換所で交換する場合
				case UseRubyType.shortage_tools:
				case UseRubyType.shortage_explorertools:
					
					// Grants the number of tools set in SetDialog for the item at index 0.
					PlayerController.AddItemCount( m_TargetItemList [ 0 ], m_ToolCount );
					
					break;
				
				// 釣りボートの修理
				case UseRubyType.shortage_material_boat_repair:	// 不足素材（建材用）の計算処理に大変じよく似ていますが、計算を書いている途中で気がついてしまったので、今度また時間があるときに共通化を考えよう
				{
					ItemListParam param = GameController.sInstance.m_ItemList;
					List<int> materialCount = new List<int>();
					
					if ( param.Param [ ( int ) FisheryController.sInstance.m_UsingBoat ].AnyThingShopType == ShopType.NONE )
					{
						materialCount.Add ( param.Param [ ( int ) FisheryController.sInstance.m_UsingBoat ].MaterialCount_0 );
						materialCount.Add ( param.Param [ ( int ) FisheryController.sInstance.m_UsingBoat ].MaterialCount_1 );
						materialCount.Add ( param.Param [ ( int ) FisheryController.sInstance.m_UsingBoat ].MaterialCount_2 );
						materialCount.Add ( param.Param [ ( int ) FisheryController.sInstance.m_UsingBoat ].MaterialCount_3 );
					}
					
					// Tops up only the shortfall for each material, e.g. 5 needed with 2 owned
					// adds 3. Holding enough adds nothing. The shortfall is indexed by position in
					// the same order as the four material slots filled in SetDialog.
					for ( int mCount = 0 ; mCount < m_TargetItemList.Count ; mCount ++ )
					{
						if ( m_TargetItemList [ mCount ] != ItemList.NONE )
						{
							int shortageMaterialCount = materialCount [ mCount ] - PlayerController.GetItemCount ( m_TargetItemList [ mCount ] );
							
							if ( shortageMaterialCount > 0 )
							{
								PlayerController.AddItemCount ( m_TargetItemList [ mCount ], shortageMaterialCount );
							}
						}
					}
					
					// Repair starts only after the materials have been topped up, so it finds them
					// in stock.
					FisheryManager.StartRepairBoat ();

					break;
				}

				// [COIN_SHOP] コイン購入时の処理（現在位置は暫定的保留中）
				case UseRubyType.buy_money:
					// Adds to both the displayed counter (AddDummyMoney) and the real balance
					// (AddMoney).
					PlayerController.AddDummyMoney( m_AddCoinCount, true );
					PlayerController.AddMoney( m_AddCoinCount, false, "buy_money" );
					
                    // The money log is sent only for a non-zero amount.
                    if( m_AddCoinCount != 0 )
                    {
                        WebRequest.sInstance.sendGetMoneyActionLog( m_AddCoinCount, "CoinShop", "none" );
                    }
					break;

				// きまったものを購入する場合（不足素材の場合）
				// この処理はあくまで不足素材を作るだけで、どのFacilityに合うかどうかはFacilityUIに任せている。ちぢめたい
				case UseRubyType.shortage_material:
					if( this.FacilityUI != null )
					{
						ItemListParam param = GameController.sInstance.m_ItemList;
						List<int> materialCount = new List<int>();
						if ( param.Param [ ( int ) FacilityUI.m_TargetItem ].AnyThingShopType == ShopType.NONE )
						{
							materialCount.Add ( param.Param [ ( int ) FacilityUI.m_TargetItem ].MaterialCount_0 );
							materialCount.Add ( param.Param [ ( int ) FacilityUI.m_TargetItem ].MaterialCount_1 );
							materialCount.Add ( param.Param [ ( int ) FacilityUI.m_TargetItem ].MaterialCount_2 );
							materialCount.Add ( param.Param [ ( int ) FacilityUI.m_TargetItem ].MaterialCount_3 );
						}
						//いずれ花屋の為の記述
						else if ( param.Param [ ( int ) FacilityUI.m_TargetItem ].AnyThingShopType == ShopType.FLOWER )
						{
							ItemList targetItem = FacilityUI.m_TargetItem;
							Dictionary<ItemList, int> seeds = FlowerBedSettingsUtil.I.LoadLotFloristGoods ( FacilityUI.m_TargetItem );

							foreach ( KeyValuePair<ItemList, int> seed in seeds )
							{
								materialCount.Add ( seed.Value );
							}
						}
						
						// Same shortfall rule as the boat repair: the need minus what is owned,
						// added only when positive. Production starts afterwards so it finds the
						// materials.
						for ( int i = 0 ; i < m_TargetItemList.Count ; i ++ )
						{
							if ( m_TargetItemList [ i ] != ItemList.NONE )
							{
								int shortageMaterialCount = materialCount [ i ] - PlayerController.GetItemCount ( m_TargetItemList [ i ] );
								
								if ( shortageMaterialCount > 0 )
								{
									PlayerController.AddItemCount ( m_TargetItemList [ i ], shortageMaterialCount );
								}
							}
						}
						
						this.FacilityUI.StartMakeItem();
					}
					if(this.m_EventFacilityUI != null)
					{
						ItemListParam param = GameController.sInstance.m_ItemList;
						List<int> materialCount = new List<int>();
						if ( param.Param [ ( int ) m_EventFacilityUI.m_TargetItem ].AnyThingShopType == ShopType.NONE )
						{
							materialCount.Add ( param.Param [ ( int ) m_EventFacilityUI.m_TargetItem ].MaterialCount_0 );
							materialCount.Add ( param.Param [ ( int ) m_EventFacilityUI.m_TargetItem ].MaterialCount_1 );
							materialCount.Add ( param.Param [ ( int ) m_EventFacilityUI.m_TargetItem ].MaterialCount_2 );
							materialCount.Add ( param.Param [ ( int ) m_EventFacilityUI.m_TargetItem ].MaterialCount_3 );
						}
						
						for ( int i = 0 ; i < m_TargetItemList.Count ; i ++ )
						{
							if ( m_TargetItemList [ i ] != ItemList.NONE )
							{
								int shortageMaterialCount = materialCount [ i ] - PlayerController.GetItemCount ( m_TargetItemList [ i ] );
								
								if ( shortageMaterialCount > 0 )
								{
									PlayerController.AddItemCount ( m_TargetItemList [ i ], shortageMaterialCount );
								}
							}
						}
						
						this.m_EventFacilityUI.StartMakeItem();

					}
				break;
			}
		}

		// お知らせのところからも来る可能性があるので、それぞれの状況に応じて閉じていく
		if( Singleton<DialogManager>.I.ForefrontPanel != null
			&& Singleton<DialogManager>.I.ForefrontPanel.name == "DialogSHOP")
		{
			UIController.CloseDialog("DialogSHOP");
		}
		else if(Singleton<DialogManager>.I.ForefrontPanel != null
			&& Singleton<DialogManager>.I.ForefrontPanel.name == "DialogSHOPAkindo")
		{
			UIController.CloseShopAkindoDialog();
			UIController.CloseDialog("DialogSHOP");
		}
		else
		{
			UIController.CloseDialog(name);
		}
	}
	
	// [HAND]サーバにアクションログを送る処理
	// WebRequest.sInstance.sendSkipTimeActionLog(商品名, AddRuby, UseRuby内容, useRubyの種類＝GetRubyの時に必要);
    public void SendSkipTImeActionLog(bool isSkipAll, string useRuby)
	{
		switch(m_UseRubyType)
		{
			case UseRubyType.skiptime_crops:			// 作物
				if( this.Field!= null )
				{
					this.Field.SendSkipTimeActionLog(isSkipAll, useRuby);
				}
			break;
			case UseRubyType.skiptime_facility_deco:
				if( m_FacilityDecoMain != null )
				{
					m_FacilityDecoMain.SendSkipTimeActionLog(isSkipAll, useRuby);
				}
				break;
			case UseRubyType.skiptime_flowers:			// 花
				if( m_FlowerBed != null )
					m_FlowerBed.SendSkipTimeActionLog(isSkipAll, useRuby);
				
				break;
		case UseRubyType.skiptime_explorer:			// おさかな
				if( m_Explorer != null )
				{
					m_Explorer.SendSkipTimeActionLog(isSkipAll, useRuby, m_UseRubyType);
				}
				break;
		case UseRubyType.skiptime_fishery:			// 釣り
		case UseRubyType.skiptime_repair_boat:		// 釣りの修理
				if ( m_Fishery != null )
				{
					m_Fishery.SendSkipTimeActionLog(isSkipAll, useRuby, m_UseRubyType);
				}
				break;
			case UseRubyType.skiptime_fruit:			// 果物
				if( this.Tree != null )
				{
					this.Tree.SendSkipTimeActionLog(isSkipAll, useRuby);
				}
				break;
			case UseRubyType.skiptime_animal:			// 動物系
				if( this.Animal != null )
				{
					this.Animal.SendSkipTimeActionLog(isSkipAll, useRuby);
				}
				break;
			case UseRubyType.skiptime_event_breed:			// イベント
				if( m_EventBreed != null )
				{
					m_EventBreed.SendSkipTimeActionLog(isSkipAll, useRuby);
				}
				break;
			case UseRubyType.shortage_event_breed:			// イベント：素材
				if( m_EventBreed != null )
				{
					m_EventBreed.SendShortageActionLog(useRuby);
				}
				break;
			case UseRubyType.skiptime_upgrade_event:			// アップグレードイベント
				if( m_UpgradeEvent != null )
				{
					m_UpgradeEvent.SendSkipTimeActionLog(isSkipAll, useRuby);
				}
				break;
			case UseRubyType.skiptime_goods:			// 加工場
            case UseRubyType.skiptime_fishingbait:      // 釣り餌
				if( this.FacilityUI != null )
				{
					this.FacilityUI.SendSkipTimeActionLog(isSkipAll, useRuby, m_UseRubyType);
				}
				if( this.m_EventFacilityUI != null )
				{
					this.m_EventFacilityUI.SendSkipTimeActionLog(isSkipAll, useRuby, m_UseRubyType);
				}
				break;
				
			case UseRubyType.skiptime_visitor:			// [HAND]にゃんこ
				if( this.m_OrderLineMenuIsland1Cat != null )
				{
					this.m_OrderLineMenuIsland1Cat.SendSkipTimeActionLog(isSkipAll, useRuby);
				}
				if( this.m_OrderLineMenuIsland2Cat != null )
				{
					this.m_OrderLineMenuIsland2Cat.SendSkipTimeActionLog(isSkipAll, useRuby);
				}
				break;
				
			case UseRubyType.skiptime_visitor_event:
				if( this.m_OrderLineMenuFunassyi != null )
				{
					this.m_OrderLineMenuFunassyi.SendSkipTimeActionLog(isSkipAll, useRuby);
				}
				if( this.m_OrderLineMenuGachapin != null )
				{
					this.m_OrderLineMenuGachapin.SendSkipTimeActionLog(isSkipAll, useRuby);
				}
				if( this.m_OrderLineMenuMukku != null )
				{
					this.m_OrderLineMenuMukku.SendSkipTimeActionLog(isSkipAll, useRuby);
				}
				break;
			case UseRubyType.skiptime_building:			// 建物（いまのところ加工場専用）
				if( this.Facility!= null )
				{
					this.Facility.SendSkipTimeActionLog(isSkipAll, useRuby, m_UseRubyType);
				}
				if( this.m_Amuse!= null )
				{
					this.m_Amuse.SendSkipTimeActionLog(isSkipAll, useRuby, m_UseRubyType);
				}
				break;
			case UseRubyType.skiptime_extendfield:
				if( ExtendField != null )
				{
					ExtendField.SendSkipTimeActionLog(isSkipAll, useRuby);
				}
				else if( m_growObjBase != null )
				{
					ExtendAreaObject obj = m_growObjBase.gameObject.GetComponent<ExtendAreaObject>();
					if( obj != null )
					{
						obj.SendSkipActionLog(isSkipAll, useRuby);
					}
				}
				break;
			case UseRubyType.skiptime_fishingrod:		// [HAND]釣り竿将軍
				if( this.m_FishingRodDialog != null )
				{
					m_FishingRodDialog.SendSkipTimeActionLog(isSkipAll, useRuby, m_TargetItemList[0]);
				}
				break;
			default:
			break;
		}
	}
	
	// [HAND]加工施設の場合は購入ログを送信する（つもり）
	public void SendAddFacilityCountActionLog(string useRuby)
	{
		switch(m_UseRubyType)
		{
			case UseRubyType.extend_facilitybox:		// [HAND]加工施設の増設
				if( this.FacilityUI != null )
				{
					this.FacilityUI.SendAddSpaceActionLog(useRuby);
				}
			break;
		}
	}

	// 「まとめて今すぐ」が存在するかチェック
	public bool IsSkiptimeAllType(UseRubyType type)
	{
		switch(type)
		{
			// まとめて今すぐ
			case UseRubyType.skiptime_crops:		// 作物
				case UseRubyType.skiptime_facility_deco:
			case UseRubyType.skiptime_fruit:		// 果物
			case UseRubyType.skiptime_animal:		// 動物系
			case UseRubyType.skiptime_goods:		// 加工品
			case UseRubyType.skiptime_visitor:		// にゃんこ
			case UseRubyType.skiptime_fishingbait:		// フィッシングベイト
			case UseRubyType.skiptime_flowers:			// 花
				return true;

			// その他
			default:
				return false;
		}
	}

	// スキップタイムオール用にタイマーがONになっている全てのアイテム数取得
	public int GetSkiptimeAllRubyCount()
	{
		int rubyCount = 0;
		List<ItemList> items = new List<ItemList>();

		switch(m_UseRubyType)
		{
			case UseRubyType.skiptime_crops:			// 作物
				if( Field != null )
				{
                    foreach( FieldManager fieldMag in GameController.sInstance.FieldBox )
                    {
                        // Matches by growing item, compared through its name.
                        if( Field.m_GrowItem.ToString() == fieldMag.m_GrowItem.ToString() )
                        {
                            var time = fieldMag.GetRemainingTime();
                            if( time > 0 )
                            {
						        rubyCount += GameController.getShortageRubyCount(time);
						        items.Add( fieldMag.m_GrowItem );
                            }
                        }
                    }

					SetButtonItemSprite( items );
				}
			break;

				case UseRubyType.skiptime_facility_deco:

				if( m_FacilityDecoMain != null )
				{
							// The facility gives the combined price itself; this method only
							// checks that time is left.
							int time = m_FacilityDecoMain.GetAllRemainingTime();
							if( time > 0 )
							{
								rubyCount += m_FacilityDecoMain.GetAllSkipRubyCount();
								
								
								// 完成品じゃないものを表示
								for(int i = 0 ; i < m_FacilityDecoMain.GetStockableMaxCount() - m_FacilityDecoMain.GetCompleteItemCount ; i++)
								{
									items.Add( m_FacilityDecoMain.GetProductItem() );
								}
								
								int fItemCount =  m_FacilityDecoMain.GetStockableMaxCount() - m_FacilityDecoMain.GetCompleteItemCount;
								m_SkipTimeTitleAllFont.text = fItemCount.ToString() + GameString.GetString("USE_RUBY_ALLITEM4");
							}
					SetButtonItemSprite( items );
				}
			break;
			case UseRubyType.skiptime_flowers:			// 花
				if( m_FlowerBed != null )
				{
					foreach( Transform flowerBed in GameController.sInstance.m_FlowerBedBox.transform )
					{
						FlowerBedManager obj = flowerBed.GetComponent<FlowerBedManager>();
	                    if( obj != null && m_FlowerBed.m_GrowItem.ToString() == obj.m_GrowItem.ToString() )
	                    {
							var time = obj.GetRemainingTime();
							if( time > 0 )
							{
						        rubyCount += GameController.getShortageRubyCount(time);
						        items.Add( obj.m_GrowItem );
							}
	                    }
					}
					
					SetButtonItemSprite( items );
				}
			break;
			// 果物
			case UseRubyType.skiptime_fruit:
				if( Tree != null )
				{
					foreach( Transform tree in GameController.sInstance.m_ValuableTreeBox.transform )
					{
						TreeManager obj = tree.GetComponent<TreeManager>();
                        if( ( obj != null ) && ( obj.m_GrowItem.ToString() == Tree.m_GrowItem.ToString() ) )
                        {
							int time = obj.GetRemainingTime();
							if( time > 0 )
							{
					        	rubyCount += GameController.getShortageRubyCount(time);
					        	items.Add( (ItemList)obj.m_GrowItem );
							}
                        }
					}
					
					SetButtonItemSprite( items );
				}
			break;
			
			// 動物系
			case UseRubyType.skiptime_animal:
				if( Animal != null )
				{
					Transform animalTable= null;

					switch(Animal.m_AnimalType)
					{
						case AnimalManager.AnimalType.CHICKEN:
							animalTable = GameController.sInstance.m_ChickenCoopBox.transform;
							break;
						case AnimalManager.AnimalType.BEE:
							animalTable = GameController.sInstance.m_ApiaryBox.transform;
							break;
						case AnimalManager.AnimalType.COW:
							animalTable = GameController.sInstance.m_CowPastureBox.transform;
							break;
						case AnimalManager.AnimalType.PIG:
							animalTable = GameController.sInstance.m_PigPenBox.transform;
							break;
					}
					
					// Animals sit one level down, under a child named "GameObject" of each
					// enclosure.
					foreach( Transform nando in animalTable )
					{
						Transform animalBox = nando.FindChild("GameObject");
						if( animalBox != null )
						{
							foreach( Transform animalTr in animalBox )
							{
		                        AnimalManager obj = animalTr.GetComponent<AnimalManager>();
		                        if( obj != null && obj.m_AnimalType == Animal.m_AnimalType )
		                        {
									var time = obj.GetRemainingTime();
									if( time > 0 )
									{
								        rubyCount += GameController.getShortageRubyCount(time);
								        items.Add( (ItemList)obj.m_GrowItem );
							        }
			                    }
		                	}
		            	}
					}

					SetButtonItemSprite( items );
				}
			break;

			// 加工場
			case UseRubyType.skiptime_goods:
			case UseRubyType.skiptime_fishingbait:
				if( this.FacilityUI != null && this.FacilityUI.m_FacilityManager != null )
				{
                    bool front = true;
                    foreach( float waitTime in this.FacilityUI.m_FacilityManager.m_WaitTimeList )
                    {
                        // The first queue entry is in progress, so its price uses the time left
                        // (wait - elapsed); the later entries use their full wait time.
                        if( front )
                        {
                            rubyCount += GameController.getShortageRubyCount( (long)FacilityUI.m_FacilityManager.m_WaitTime - (long)FacilityUI.m_FacilityManager.m_DeltaTime );
                            front = false;
                        }
                        else if( (int)waitTime > 0 )
                        {
					        rubyCount += GameController.getShortageRubyCount( (long)waitTime );
                        }
                    }

					List < ItemList > list = new List < ItemList > (  );
					for ( int loopCount = 0 ; loopCount < FacilityUI.m_FacilityManager.GetWaitItemList ().Count ; loopCount ++ )
					{
						list.Add ( FacilityUI.m_FacilityManager.GetWaitItemList ()[ loopCount ].item );
					}
					
					SetButtonItemSprite ( list );
				}
				if( this.m_EventFacilityUI != null && this.m_EventFacilityUI.m_EventFacilityManager != null)
				{
					bool front = true;
					foreach( float waitTime in this.m_EventFacilityUI.m_EventFacilityManager.waitTimeList )
					{
						if( front )
						{
							rubyCount += GameController.getShortageRubyCount((long)m_EventFacilityUI.m_EventFacilityManager.waitTime - (long)m_EventFacilityUI.m_EventFacilityManager.deltaTime);
							front = false;
						}
						else if( (int)waitTime > 0 )
						{
							rubyCount += GameController.getShortageRubyCount( (long)waitTime );
						}
					}
					List < ItemList > list = new List < ItemList > (  );
					for ( int loopCount = 0 ; loopCount < m_EventFacilityUI.m_EventFacilityManager.GetWaitItemList().Count ; loopCount ++ )
					{
						list.Add ( m_EventFacilityUI.m_EventFacilityManager.GetWaitItemList()[ loopCount ].item );
					}
					
					SetButtonItemSprite ( list );
				}
			break;

			// にゃんこ
			case UseRubyType.skiptime_visitor:
                if( this.m_OrderLineMenuIsland1Cat != null )
                {
                    var menus = UIController.GetDialog<OrderLineDialog>("DialogOrderLine").m_Island1List;
                    menus.ForEach( (menu)=>{
                            // Island 1 counts only visitors active in the hierarchy; island 2
                            // counts every visitor whose timer is running.
                            if( menu.gameObject.activeInHierarchy && menu.m_IsCountingTime ) {
                                // The difference is negated before being priced.
                                rubyCount += GameController.getShortageRubyCount(-1 * GameController.GetDiffTime(menu.m_RevisitTime));
						        items.Add( ItemList.NYANKO );
                            }
                        });
					SetButtonItemSprite( items );
                }
				if( this.m_OrderLineMenuIsland2Cat != null )
				{
					var menus = UIController.GetDialog<OrderLineDialog>("DialogOrderLine").m_Island2List;
					menus.ForEach( (menu)=>{
						if( menu.m_IsCountingTime ) {
							rubyCount += GameController.getShortageRubyCount(-1 * GameController.GetDiffTime(menu.m_RevisitTime));
							items.Add( ItemList.NYANKO );
						}
					});
					SetButtonItemSprite( items );
				}
			break;
			
			default:
			return 0;
		}

		return rubyCount;
	}
	// [HAND]ビジターをはじめ、動物系の生物、ミニゲーム全般アイテムの画像を差し替える
	private void SetButtonItemSprite( List < ItemList > itemlist ) 
	{
		// [HAND]アイテム取得画像を影響し替える
		if ( itemlist.Count > 0 )
		{
			// 今すぐ
			ItemIconSprite sprite = m_SkipTimeButtonList.transform.FindChild ( "ButtonOK/ItemSprite" ).GetComponent < ItemIconSprite > (  );
			exSprite nowSprite = sprite.GetComponent < exSprite > (  );
			
			// クリアにして透明にしたら初期化
			if ( itemlist [ 0 ] == ItemList.NONE )
			{
				// A clear colour hides the icon for NONE.
				nowSprite.color = Color.clear;
			}
			// ねこは普通のatlasじゃないので別計算（とりあえずleaderだけ）
			else if ( itemlist [ 0 ] == ItemList.NYANKO )
			{
				// A cat keeps its colour once tinted, so that repeated refreshes from SetTimer do
				// not pick a new random colour each time.
				if ( nowSprite.color == Color.white )
				{
					nowSprite.color = CatLooks.GetRandomCatColor ();
				}
				sprite.SetSprite(itemlist [ 0 ] );
			}
			// ねこ以外は画像は問答無用で上書き
			else
			{
				nowSprite.color = Color.white;
				sprite.SetSprite(itemlist [ 0 ] );
			}
			
			// 下の数が多いやつはうまくいかないので先に作成しておいて、sortしておく
			List < ItemIconSprite > iconSprites = new List < ItemIconSprite > (  );
			foreach ( Transform trans in m_SkipTimeButtonList.transform.FindChild ( "ButtonOKAll/Items" ) ) 
			{
				ItemIconSprite tmpSprite = trans.GetComponent < ItemIconSprite > (  );
				if ( tmpSprite != null )
				{
					iconSprites.Add ( tmpSprite );
					// All icons are hidden first, so slots left from a longer earlier list do not
					// stay visible.
					tmpSprite.gameObject.SetActive ( false );
				}
			}
			// Sorting the children by name gives a fixed slot order, whatever order the hierarchy
			// returns them in.
			iconSprites.Sort ( new Comparison < ItemIconSprite  > ( ( a, b ) => { return System.String.Compare ( a.name, b.name ); } ) );
			
			
			// 下の数
			for ( int i = 0 ; i < itemlist.Count ; i ++ )
			{
				if ( i >= iconSprites.Count )
				{
					break;
				}
				
				exSprite allsprite = iconSprites [ i ].GetComponent < exSprite > (  );
				
				// ねこは普通のatlasじゃないので別計算（とりあえずleaderだけ）
				if ( itemlist [ i ] == ItemList.NYANKO )
				{
					if ( allsprite.color == Color.white )
					{
						allsprite.color = CatLooks.GetRandomCatColor ();
					}
				}
				// ねこ以外に戻す（たぶんは使わないが・・・）
				else
				{
					allsprite.color = Color.white;
				}
				
				iconSprites [ i ].SetSprite(itemlist [ i ] );
				iconSprites [ i ].gameObject.SetActive ( true );
			}

			// [HAND]スキップタイム用
			ItemIconSprite sprite2 = m_SkipTimeSingleButtonList.transform.FindChild ( "ButtonOK/ItemSprite" ).GetComponent < ItemIconSprite > (  );
			exSprite nowSprite2 = sprite2.GetComponent < exSprite > (  );

			// クリアにして透明にしたら初期化
			if ( itemlist [ 0 ] == ItemList.NONE )
			{
				nowSprite2.color = Color.clear;
			}
			// ねこは普通のatlasじゃないので別計算（とりあえずleaderだけ）
			else if ( itemlist [ 0 ] == ItemList.NYANKO )
			{
				if ( nowSprite2.color == Color.white )
				{
					nowSprite2.color = CatLooks.GetRandomCatColor ();
				}
				sprite2.SetSprite(itemlist [ 0 ] );
			}
			// ねこ以外は画像は問答無用で上書き
			else
			{
				nowSprite2.color = Color.white;
				sprite2.SetSprite(itemlist [ 0 ] );
			}
		}
	}
	
	// [HAND]
	public override bool IsMoneyEnable()
	{
		// Always reports money as enabled for this dialog.
		return true;
	}
}
