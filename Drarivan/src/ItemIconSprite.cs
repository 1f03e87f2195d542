/*
 * Shows an item icon on an exSprite, sized into an IconWidth by IconHeight box, with an optional
 * overlay sprite for a few item types. Each SetSprite variant resolves the image through
 * SpriteUtility, starts a dynamic-atlas load, hides the renderer and queues the sprite in
 * spriteLoad. Update then re-enables each queued sprite once its load has finished. Scaling runs
 * after the image is chosen because it divides by the sprite's width and height. SetOption runs
 * last because the overlay copies the main sprite's scale.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ItemIconSprite : MonoBehaviour {
	/// <summary>
	/// Item currently shown. Every SetSprite variant sets it and SetImage resets it to NONE. It is
	/// read when scaling, for the clam shrink, and when SetScale refreshes the overlay.
	/// </summary>
	[SerializeField]
	private ItemList Type;
	public	exSprite		sprite;
	public exSprite			option;

	/// <summary>
	/// When true, Start does not display the serialized Type, leaving the image to a later
	/// SetSprite call.
	/// </summary>
	public bool				changeFlag;

	/// <summary>
	/// Fixed scale override. Vector2.zero means unset; any other value is copied straight to
	/// sprite.scale, bypassing the icon box and the clam shrink.
	/// </summary>
	private Vector2			m_AbsScale = Vector2.zero;
	/// <summary>
	/// Target icon box width. Together with IconHeight it is divided by the sprite's size to get
	/// its scale, and an iconScale argument overwrites both for later calls too.
	/// </summary>
	[SerializeField]
	private float			IconWidth	= 100.0f;
	[SerializeField]
	private float			IconHeight	= 100.0f;
	[SerializeField]
	private bool			m_autoNormalize = true;

	/// <summary>
	/// When true, FISHFISHCLAM keeps full size instead of the 0.55 factor.
	/// </summary>
	public bool				ClamSizeIgnore;

	/// <summary>
	/// Remembered so that SetupSprite can apply a SetEnabled call made before the sprite was found.
	/// </summary>
	private	bool			visibility = true;

	/// <summary>
	/// Sprites whose dynamic load is pending while their renderer is hidden; Update drains this
	/// list.
	/// </summary>
	private List<exSprite>	spriteLoad = new List<exSprite>();

	public bool AutoNormalize {
		get { return m_autoNormalize; }
		set { m_autoNormalize = value; }
	}

	/// <summary>
	/// Looks up the exSprite on this GameObject only when none is assigned. It then applies the
	/// stored visibility and switches the sprite to manual, asynchronous loading, so loads start
	/// from the calls in this class.
	/// </summary>
	public void SetupSprite()
	{
		if( this.sprite == null ) {
			this.sprite = GetComponent<exSprite>();
			this.sprite.enabled = this.visibility;
			this.sprite.dynamicAtlasAutoLoad = false;
			this.sprite.loadAsync = true;
		}
	}

	// Use this for initialization
	void Start () {
		this.SetupSprite();
		// Unless changeFlag is set, shows the serialized Type. The option overlay is configured
		// for loading the same way as the main sprite.
		if( !this.changeFlag ) {
			this.SetSprite( this.Type );
		}
		if( this.sprite != null ) {
			this.sprite.dynamicAtlasAutoLoad = false;
			this.sprite.loadAsync = true;
		}
		if( this.option != null ) {
			this.option.dynamicAtlasAutoLoad = false;
			this.option.loadAsync = true;
		}
	}

    void Update()
    {
        // Walks the pending list each frame. After RemoveAt the index steps back, so the element
        // shifted into slot i is not skipped.
        for (int i = 0; i < this.spriteLoad.Count; ++i)
        {
            // 負荷分散を行わないと大量のリソースのダウンロードが走り
            // タイムアウトしてしまうため分散を行う
            if (this.spriteLoad[i] != null)
            {
                // A sprite not using the dynamic atlas has nothing to wait for, so it is shown and
                // dropped at once.
                if (this.spriteLoad[i].IsDynamic == false)
                {
                    this.spriteLoad[i].GetComponent<Renderer>().enabled = true;
                    this.spriteLoad.RemoveAt(i);
                    --i;
                    continue;
                }
                else if (DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(this.spriteLoad[i]) == true)
                {
                    // Once the manager reports the blit complete, the renderer is shown and the
                    // mesh is refreshed from the dynamic atlas before the entry is removed.
                    this.spriteLoad[i].GetComponent<Renderer>().enabled = true;
                    this.spriteLoad[i].UpdateDynamicAtlasMesh();
                    this.spriteLoad.RemoveAt(i);
                    --i;
                    continue;
                }
            }
        }
    }

    /// <summary>
    /// Stores the override only; it takes effect on the next scale call, such as SetScale or
    /// SetSprite.
    /// </summary>
    public void SetAbsoluteScale( Vector2 scale ){
		m_AbsScale = scale;
	}

	public void SetScaleNoNormalize() {
		// Stretches each axis separately to fill the box: a 200x50 sprite in a 100x100 box gets
		// scale (0.5, 2).
		if( m_AbsScale == Vector2.zero ) {
			sprite.scale = new Vector2( IconWidth / sprite.width, IconHeight / sprite.height );

			if( Type == ItemList.FISHFISHCLAM && !ClamSizeIgnore ){
				sprite.scale *= 0.55f;
			}
		}else{
			sprite.scale = m_AbsScale;
		}
	}

	/// <summary>
	/// Applies m_AbsScale when it is set. Otherwise it fits the sprite into the icon box: uniformly
	/// when m_autoNormalize is on, and per axis through SetScaleNoNormalize when it is off.
	/// </summary>
	private void _SetSpriteScale( Vector2? iconScale = null ){
		if( m_AbsScale == Vector2.zero ) {
			if( iconScale != null ){
				IconWidth = ((Vector2)iconScale).x;
				IconHeight = ((Vector2)iconScale).y;
			}
			if( m_autoNormalize ) {
				// The smaller ratio keeps the aspect and fits both sides: a 200x50 sprite in a
				// 100x100 box gives min(0.5, 2) = 0.5, showing it as 100x25.
				float scale = Mathf.Min( IconWidth / sprite.width, IconHeight / sprite.height );
				sprite.scale = new Vector2( scale, scale );

				if( Type == ItemList.FISHFISHCLAM && !ClamSizeIgnore ){
					sprite.scale *= 0.55f;
				}
			} else {
				this.SetScaleNoNormalize();
			}
		}else{
			sprite.scale = m_AbsScale;
		}
	}

    /// <summary>
    /// With readFlag false, any pending load on the sprite is cancelled and the new load runs at
    /// MIDDLE priority. With readFlag true, the pending queue and the sprite's read name are
    /// cleared instead, and the load runs at HIGH priority.
    /// </summary>
    private void _SetSpriteImage(ItemList type, bool readFlag = false)
    {
        if (!readFlag)
        {
            sprite.CancelLoad();
        }
        else
        {
            this.spriteLoad.Clear();
            sprite.ReadNameClear();
        }
        // Item and colour variation are applied before LoadDynamicSprite, so the load fetches the
        // final image.
        SpriteUtility.SetItemSprite(this.sprite, type, ItemMaterialType.Default);
        GameController.ColorVariationDeco(type, this.sprite);
        if (!readFlag)
        {
            sprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.MIDDLE);
        }
        else
        {
            sprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.HIGH);
        }
        this.spriteLoad.Add(sprite);
        // Hidden until Update sees the load finish, so the previous or a half-loaded image is not
        // drawn.
        this.sprite.GetComponent<Renderer>().enabled = false;
    }

    /// <summary>
    /// Same flow as _SetSpriteImage without readFlag, but resolves the image through
    /// SpriteUtility.SetItemSprite2.
    /// </summary>
    private void _SetSpriteImage2(ItemList type)
    {
        sprite.CancelLoad();
        SpriteUtility.SetItemSprite2(this.sprite, type, ItemMaterialType.Default);
        GameController.ColorVariationDeco(type, this.sprite);
        sprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.MIDDLE);
        this.spriteLoad.Add(sprite);
        this.sprite.GetComponent<Renderer>().enabled = false;
    }

    /// <summary>
    /// Same flow, but requests the SimpleColor material variant of the item image.
    /// </summary>
    private void _SetSpriteImageSimpleColor( ItemList type ){
		sprite.CancelLoad();
		SpriteUtility.SetItemSprite( this.sprite, type, ItemMaterialType.SimpleColor );
		GameController.ColorVariationDeco( type, this.sprite );
		sprite.LoadDynamicSprite( DynamicAtlas.ResourceLoader.PRIORITY.MIDDLE );
		this.spriteLoad.Add( sprite );
		this.sprite.GetComponent<Renderer>().enabled = false;
	}

	/// <summary>
	/// Loads an image by sprite name instead of by item, with no colour variation applied.
	/// </summary>
	private void _SetSpriteImageByName( string name ){
		sprite.CancelLoad();
		SpriteUtility.SetSpriteFromName( this.sprite, name, ItemMaterialType.Default );
		sprite.LoadDynamicSprite( DynamicAtlas.ResourceLoader.PRIORITY.MIDDLE );
		this.spriteLoad.Add( sprite );
		this.sprite.GetComponent<Renderer>().enabled = false;
	}

	/// <summary>
	/// Rescales first, then rebuilds the overlay so it copies the new main scale; SetOption reloads
	/// the overlay image as well.
	/// </summary>
	public void SetScale( Vector2 scale ) {
		this._SetSpriteScale( scale );
		if( this.option != null ){
			this.SetOption( this.Type );
		}
	}

	/// <summary>
	/// For NONE the current image stays in place and only the scale and overlay are updated.
	/// SetOption's default case then hides the overlay.
	/// </summary>
	public void SetSprite( ItemList type, Vector2? iconScale = null ){
		this.SetupSprite();
		this.Type = type;
		if( this.Type != ItemList.NONE ){
			this._SetSpriteImage( type );
		}
		this._SetSpriteScale( iconScale );
		if( this.option != null ){
			this.SetOption( type );
		}
	}

    /// <summary>
    /// Like SetSprite, but passes clearFlag through as readFlag, so true drops all pending loads
    /// and loads this image at HIGH priority.
    /// </summary>
    public void SetSprite(ItemList type, bool clearFlag, Vector2? iconScale = null)
    {
        this.SetupSprite();
        this.Type = type;
        if (this.Type != ItemList.NONE)
        {
            this._SetSpriteImage(type, clearFlag);
        }
        this._SetSpriteScale(iconScale);
        if (this.option != null)
        {
            this.SetOption(type);
        }
    }

    /// <summary>
    /// Like SetSprite, but uses the SetItemSprite2 image lookup.
    /// </summary>
    public void SetSprite2(ItemList type , Vector2? iconScale = null)
    {
        this.SetupSprite();
        this.Type = type;
        if (this.Type != ItemList.NONE)
        {
            this._SetSpriteImage2(type);
        }
        this._SetSpriteScale(iconScale);
        if (this.option != null)
        {
            this.SetOption(type);
        }
    }

    public void SetSpriteSimpleColor( ItemList type, Vector2? iconScale = null ){
		this.SetupSprite();
		this.Type = type;
		if( this.Type != ItemList.NONE ){
			this._SetSpriteImageSimpleColor( type );
		}
		this._SetSpriteScale( iconScale );
		if( this.option != null ){
			this.SetOption( type );
		}
	}
	/*
	次回ガチャ予告商品画像向け
	*/
	public void SetImage( String name, Vector2? iconScale = null ){
		this.SetupSprite();
		// Type is reset to NONE, so the clam shrink and a later SetScale overlay refresh treat
		// this as a plain image. The overlay itself is left untouched here.
		this.Type = ItemList.NONE;
		this._SetSpriteImageByName( name );
		this._SetSpriteScale( iconScale );
	}

    public void SetImage2(String name, Vector2? iconScale = null)
    {
        this.SetupSprite();
        this.Type = ItemList.NONE;
        this._SetSpriteImageByName(name);
        this._SetSpriteScale(iconScale);
    }

    /// <summary>
    /// For the listed items, this activates the overlay, cancels its pending load and assigns the
    /// named frame. It then queues the overlay in spriteLoad like the main sprite and copies the
    /// main scale. Any other item, NONE included, deactivates the overlay. option must be non-null,
    /// which each caller checks.
    /// </summary>
    public void SetOption( ItemList item ){
		switch( item ){
		//温泉
		case ItemList.HINOKIBATH:
		//チャレンジ不可温泉背景分
            {
			// 親が負荷分散対象ではないが、子の背景のみ分散させる
			this.option.gameObject.SetActive( true );
			// The hinoki bath frame comes from the atlas of the exSprite on this GameObject; the
			// other cases use the overlay's own atlas.
			exAtlas parentAtlas = this.gameObject.GetComponent<exSprite>().atlas;
			this.option.CancelLoad();
			this.option.SetSprite( parentAtlas, parentAtlas.GetIndexByName( "hinokibath_front" ) );
			this.option.LoadDynamicSprite( DynamicAtlas.ResourceLoader.PRIORITY.MIDDLE );
			this.spriteLoad.Add( this.option );
			this.option.GetComponent<Renderer>().enabled = false;
			// Copied after _SetSpriteScale has run, so the overlay matches the icon size.
			this.option.scale = this.sprite.scale;
			this.SetOptionTransform();
			break;
            }
		case ItemList.MUSHROOMHOUSE:
			{
			this.option.gameObject.SetActive( true );
			this.option.CancelLoad();
			this.option.SetSprite( this.option.atlas, this.option.atlas.GetIndexByName( "mushHouse_Close" ) );
			this.option.LoadDynamicSprite( DynamicAtlas.ResourceLoader.PRIORITY.MIDDLE );
			this.spriteLoad.Add( this.option );
			this.option.GetComponent<Renderer>().enabled = false;
			this.option.scale = this.sprite.scale;
			this.SetOptionTransform();
			break;
			}
		case ItemList.HALLOWEENHOUSE:
			{
			this.option.gameObject.SetActive( true );
			this.option.CancelLoad();
			this.option.SetSprite( this.option.atlas, this.option.atlas.GetIndexByName( "HALLOWEENHOUSE_Close" ) );
			this.option.LoadDynamicSprite( DynamicAtlas.ResourceLoader.PRIORITY.MIDDLE );
			this.spriteLoad.Add( this.option );
			this.option.GetComponent<Renderer>().enabled = false;
			this.option.scale = this.sprite.scale;
			this.SetOptionTransform();
			break;
			}
		case ItemList.BRICKHOUSE:
			{
			this.option.gameObject.SetActive( true );
			this.option.CancelLoad();
			this.option.SetSprite( this.option.atlas, this.option.atlas.GetIndexByName( "house_brick_close" ) );
			this.option.LoadDynamicSprite( DynamicAtlas.ResourceLoader.PRIORITY.MIDDLE );
			this.spriteLoad.Add( this.option );
			this.option.GetComponent<Renderer>().enabled = false;
			this.option.scale = this.sprite.scale;
			this.SetOptionTransform();
			break;
			}
		case ItemList.PINWHEELYELLOW:
		case ItemList.PINWHEELORANGE:
		case ItemList.PINWHEELRED:
		case ItemList.PINWHEELPINK:
		case ItemList.PINWHEELLIGHTPINK:
		case ItemList.PINWHEELPURPLE:
		case ItemList.PINWHEELBLUE:
		case ItemList.PINWHEELLIGHTBLUE:
		case ItemList.PINWHEELGREEN:
		case ItemList.PINWHEELWHITE:
			{
			//風車共通処理
			this.option.gameObject.SetActive( true );
			this.option.CancelLoad();
			this.option.SetSprite( this.option.atlas, this.option.atlas.GetIndexByName( "pinwheel_00" ) );
			this.option.LoadDynamicSprite( DynamicAtlas.ResourceLoader.PRIORITY.MIDDLE );
			this.spriteLoad.Add( this.option );
			this.option.GetComponent<Renderer>().enabled = false;
			this.option.scale = this.sprite.scale;
			// Pinwheels pass false, placing the overlay at z +0.1 instead of -0.1.
			this.SetOptionTransform(false);
			break;
			}
		default:
			this.option.gameObject.SetActive( false );
			break;
		}
	}

	/// <summary>
	/// Only the local z changes and x and y are kept: z is -0.1 when isFront is true and +0.1
	/// otherwise.
	/// </summary>
	void SetOptionTransform( bool isFront = true ){
		var current = this.option.transform.localPosition;
		this.option.transform.localPosition = new Vector3( current.x, current.y, isFront ? -0.1f : 0.1f );
	}

	public void InitColor(){
		if( this.sprite == null ){
			this.SetupSprite();
		}
		if( this.sprite != null ){
			this.sprite.color = Color.white;
		}
	}

	/// <summary>
	/// Also stored, so a sprite found later by SetupSprite starts with this visibility.
	/// </summary>
	public void SetEnabled(bool enabled) {
		visibility = enabled;
		if( this.sprite != null ) {
			this.sprite.enabled = visibility;
		}
	}

	public void SetColor(Color c){
		if (null != this.sprite) {
			this.sprite.color = c;
		}
	}

	public void SetOffset(Vector2 offset)
	{
		if (null != this.sprite) {
			this.sprite.offset = offset;
		}
	}
}
