/*
 * Runs the moving mode of a touch controller. It decides which raycast hits count as touchable and
 * starts placement of a bought or stored item. It then ends that placement by charging the player,
 * updating box and save data, and resetting state, or it puts the object back where it was.
 * ItemDisposition sets the shared m_ flags and opens the move assist. MovingModeEnd reads those
 * same flags to choose between committing, returning early while a ruby check is pending, and
 * showing a caution. RubyPurchase holds m_RubyPurchaseTransmitting during its server request, so
 * MovingModeEnd keeps returning until the OK flag is true and the transmit flag is false. Static
 * helpers classify item names and spawn caution text, ripples and item-use effects.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using Drarivan.Models;
using Drarivan.Models.Apis;

public partial class TouchController : MonoBehaviour {

	/// <summary>
	/// テクスチャーのアルファ値をチェックする
	/// </summary>
	bool IsTextureTouchable( RaycastHit hitObj )
	{
		// A BoxCollider hit skips the alpha test and always counts as touchable.
		UnityEngine.BoxCollider boxCollider = hitObj.collider as UnityEngine.BoxCollider;
		if( boxCollider != null )
			return true;

 		// Any other hit must carry both an ObjectManager and an exSprite, or it is rejected.
 		if ( hitObj.transform.GetComponent<ObjectManager>() == null )
 			return false;
		
		exSprite sprite = hitObj.transform.GetComponent<exSprite>();
		if ( sprite == null )
			return false;
		
		MeshCollider collider = hitObj.transform.GetComponent<MeshCollider>();
		// A disabled MeshCollider rejects the hit, but having no MeshCollider at all does not.
		if ( collider != null )
		{
			if ( !collider.enabled )
			{
				return false;
			}
		}

		// テクスチャーのpxCoordだとレイヤー違いのMeshColliderでエラーがおきるので、
		// テクスチャー座標を取得してGetPixelする。32x32サイズならGetPixelの方が早い
		if ( sprite.atlas != null && sprite.atlas.touchTexture != null ) {
			Texture2D texture = sprite.atlas.touchTexture;
			Vector2 textureCoord = hitObj.textureCoord;
			// Converts the UV hit point to a pixel. For a 32-wide texture and u = 0.99,
			// RoundToInt(31.68) gives 32, which the clamp turns into 31, so u = 1.0 still stays
			// inside the texture.
			int x = Mathf.Clamp( Mathf.RoundToInt( texture.width * textureCoord.x ), 0, texture.width - 1 );
			int y = Mathf.Clamp( Mathf.RoundToInt( texture.height * textureCoord.y ), 0, texture.height - 1 );
			Color pixel = texture.GetPixel( x, y );
			// Only a pixel whose alpha is exactly zero rejects the touch; any partly transparent
			// pixel accepts it.
			return pixel.a != 0f;
		}

		Renderer renderer = sprite.GetComponent<Renderer>();
		if ( renderer != null && renderer.sharedMaterial != null ) {
			// RenderTextureにアクセスしてアルファ値を判定する
			Texture texture = renderer.sharedMaterial.mainTexture;
			if ( texture != null && texture is RenderTexture ) {
				// ReadPixels reads from whatever RenderTexture is active, so the material's
				// texture is made active here and the previous one is restored before returning.
				RenderTexture lastActive = RenderTexture.active;
				
				// A 1x1 scratch texture is made for every check and destroyed right after the
				// single pixel is read.
				Texture2D pixelTex = new Texture2D( 1, 1, TextureFormat.ARGB32, false );
				RenderTexture.active = texture as RenderTexture;
				
				Vector2 textureCoord = hitObj.textureCoord;
				int x = Mathf.Clamp( Mathf.RoundToInt( texture.width * textureCoord.x ), 0, texture.width - 1 );
				int y = Mathf.Clamp( Mathf.RoundToInt( texture.height * textureCoord.y ), 0, texture.height - 1 );
				
				pixelTex.ReadPixels( new Rect( x, y, 1f, 1f ), 0, 0 );
				bool isOK = pixelTex.GetPixel( 0, 0 ).a > 0f;
					
				UnityEngine.Object.DestroyImmediate( pixelTex );
				RenderTexture.active = lastActive;
				return isOK;
			}
		}
		// Sprites with no renderer or material, or whose main texture is not a RenderTexture,
		// count as not touchable.
		return false;
	}

	/// <summary>
	/// Returns false only when the hit is one of the two named objects, the array holds more than
	/// one hit, and at least one hit has a MeshCollider. For example, the bush collider plus a
	/// mesh-collider tree gives false. Every other path, including a null array, returns true.
	/// </summary>
	bool IsUnImportantBoxCollider( RaycastHit hitObj, RaycastHit[] hitObjects )
	{
		if ( hitObjects == null )
			return true;
		
		if ( hitObj.transform.name == "Bg_Wavegradetion" || hitObj.transform.name == "BushCollider" ) {
			bool hasMeshCollider = false;
			foreach( var otherHit in hitObjects ) {
				if ( otherHit.transform.GetComponent<MeshCollider>() != null ) {
					hasMeshCollider = true;
					break;
				}
			}
			// A single-element array returns true even when that one hit carries a MeshCollider.
			if ( hitObjects.Length > 1 ) {
				if ( hasMeshCollider )
					return false;
			}
			return true;
		}
		return true;
	}

	/// <summary>
	/// Enters moving mode for an item. isPurchase picks the purchase path or the reposit path, so
	/// exactly one of m_PurchaseFlag and m_RepositFlag is true. Both m_HitObj and m_MovingObjInfo
	/// point at the item, and MovingModeEnd later reads them.
	/// </summary>
	public void ItemDisposition( GameObject item, bool isPurchase, bool isRubyPrice )
	{
		m_MovingObjFlag = false;
		m_MovingModeFlag = true ;
		m_OthersTouchFlag = false;
		m_ObjTouchFlag = false;
		m_PurchaseFlag = isPurchase;
		m_RepositFlag = !isPurchase;
		m_RubyPurchaseFlag = isRubyPrice;
		m_RubyPurchaseOKFlag = false;
		m_HitObj = item;
		m_MovingObjInfo = item;
		
		ObjectManager hitObjInfo = m_HitObj.GetComponent<ObjectManager>();
		if ( hitObjInfo != null )
		{
			hitObjInfo.m_IsBlink = true;
			ObjectManager.m_MovingObject = hitObjInfo;
			int edge = hitObjInfo.EdgeLength();
			// An EdgeLength of -1 is treated as unplaceable. Otherwise free space at the current
			// coord gives a white tint and m_CanPutFlag true, and anything else gives a red blink.
			if ( edge != -1 && MapController.sInstance.IsSpaced(hitObjInfo.m_Coord, edge, hitObjInfo) ) {
				hitObjInfo.TapWhite();
				hitObjInfo.m_BlinkColorFlag = false;
				m_CanPutFlag = true;
			} else {
				hitObjInfo.TapRed();
				hitObjInfo.m_BlinkColorFlag = true;
				m_CanPutFlag = false;
			}

			// 強制設置
			Vector2Int forcePos;
			// For a forced position, the coord is overwritten, the purchase flag is forced on, and
			// MovingModeEnd(true) commits at once without showing the move assist.
			if ( !ForceDispositionManager.IsForceDisposition(hitObjInfo, out forcePos) ) {
				OpenObjectMoveAssist(hitObjInfo.transform.position, hitObjInfo.m_SideDiamond, hitObjInfo.gameObject, m_PurchaseFlag);
				ColliderChange(hitObjInfo, true);
			} else {
				hitObjInfo.m_Coord = forcePos;
				m_PurchaseFlag = true;
				sInstance.MovingModeEnd(true);
			}
		}
	}

	/// <summary>
	/// 施設かどうか
	/// </summary>
	public static bool IsFacility( string name )
	{
		return FacilityUtil.GetFacilityNames().Contains( name );
	}

	/// <summary>
	/// イベント施設かどうか
	/// </summary>
	public static bool IsEventFacility( string name )
	{
		return EventFacilityUtil.GetEventFacilityNames().Contains( name );
	}

	/// <summary>
	/// 施設装飾かどうか
	/// </summary>
	public static bool IsFacilityDeco( string name )
	{
		// Enum.IsDefined guards Enum.Parse, so a name that is not an exact ItemList member returns
		// false instead of throwing.
		if ( !Enum.IsDefined(typeof(ItemList), name) )
			return false;
		ItemList item = (ItemList)Enum.Parse( typeof(ItemList), name );
		var param = GameController.GetItemParam( item );
		if ( param == null )
			return false;

		// Only the two product shop types count as facility decoration.
		if ( param.ShopType == ShopType.PRODUCT_MAIN || 
		     param.ShopType == ShopType.PRODUCT_SUB)
			return true;

		return false;
	}

	/// <summary>
	/// イーゼルかどうか
	/// </summary>
	public static bool IsEasel( ItemList item )
	{
		var param = GameController.GetItemParam( item );
		if ( param == null )
			return false;

		return param.ShopType == ShopType.EASEL;
	}

	// Amuseかどうか
	public static bool IsAmuse( string name ) 
	{
		return amuseNames.Contains( name );
	}

	/// <summary>
	/// 猫を行動させる
	/// </summary>
	public  void GoCat( string type )
	{
		// Names are checked in this order: facilities, then event facilities, then the switch. The
		// first two branches return early, so TutorialController.OnGoCat runs only for names that
		// reach the switch.
		if ( IsFacility(type) ) {
			CatController.Facility( m_HitObj );
			return;
		} else if ( IsEventFacility(type) ) {
			var facility = m_HitObj.GetComponent<EventFacilityManager>();
			// Only one specific event facility id sends a cat; other event facilities do nothing.
			if ( facility != null && facility.eventFacilityId == EVENT_FACILITY_ID.LAWSONSHOP ) {
				CatController.EventFacility_Welsatec( facility );
			}
			return;
		} else {
			switch( type ) {
				case "BUILDING":
					CatController.Build( m_HitObj );
					break;
				case "ROCK":
				case "ROCKSTAR":
					CatController.RockDestroy( m_HitObj );
					break;
				case "ROCKBIG5":
					CatController.RockBigDestroy( m_HitObj );
					break;
				case "TREEDESTROY":
					CatController.TreeDestroy( m_HitObj );
					break;
				case "TREEBIGDESTROY":
					CatController.TreeBigDestroy( m_HitObj );
					break;
				// Sends no cat, but still falls through to the tutorial notice.
				case "ACCESSORYSHOP":
					break;
				case "CHICKEN":
				case "BEE":
				case "COW":
				case "PIG": {
					// When the hit is the animal itself, the care target is the ObjectManager on
					// the animal's parent, not the animal.
					AnimalManager animalManager = m_HitObj.GetComponent< AnimalManager >();
					ObjectManager objectManager = null;
					if ( animalManager != null ) {
						objectManager = animalManager.m_Parent.transform.GetComponent< ObjectManager >();
					} else {
						objectManager = m_HitObj.GetComponent< ObjectManager >();
					}
					if ( objectManager != null ) {
						CatController.CareAnimal( objectManager.gameObject );
					}
				}
				break;
				case "CHICKENCOOP":
				case "APIARY":
				case "COWPASTURE":
				case "PIGPEN":
					CatController.CareAnimal( m_HitObj );
					break;
				default: {
					// Several event types have dedicated handlers. Any other type uses the work
					// state from EventBreedSettings. Objects with no EventBreedManager send no cat
					// but still notify the tutorial.
					EventBreedManager eventBreed = m_HitObj.GetComponent< EventBreedManager > ();
					if ( eventBreed != null ) {
						if ( eventBreed.m_EventType == EventBreedManager.EventType.RASCAL ) {
							CatController.EventBreedRascal( eventBreed );
						}else if( eventBreed.m_EventType == EventBreedManager.EventType.MARMOT ){
						    CatController.EventBreedMarmot( eventBreed );
						}else if( eventBreed.m_EventType == EventBreedManager.EventType.BIRDAREA ){
							CatController.EventBreedBirdArea( eventBreed );
						}else if( eventBreed.m_EventType == EventBreedManager.EventType.GIRAFFE ){
							CatController.EventBreedGiraffe( eventBreed );
						}else if( eventBreed.m_EventType == EventBreedManager.EventType.RYUGUFISH ){
							CatController.EventBreedRyuguFish( eventBreed );
						}else if( eventBreed.m_EventType == EventBreedManager.EventType.MOON16RABBIT ){
							CatController.EventBreedMoon16Rabbit( eventBreed );
						}else if( eventBreed.m_EventType == EventBreedManager.EventType.HALLOWEEN16TABLE ){
							CatController.EventBreedHalloween16Table( eventBreed );
						}else if( eventBreed.m_EventType == EventBreedManager.EventType.NAMEKO ){
							CatController.EventBreedNameko( eventBreed );
						}else if( eventBreed.m_EventType == EventBreedManager.EventType.HOTSPRING16MONKEY ){
							CatController.EventBreedHotSpring16Event( eventBreed );
						}else if( eventBreed.m_EventType == EventBreedManager.EventType.PENGUIN ){
							CatController.EventBreedPenguin( eventBreed );
						}else {
						    CatController.EventBreed( eventBreed, EventBreedSettings.m_Settings[ eventBreed.m_EventType ].m_WorkState );
						}
					}
				}
				break;
				}
		}

		TutorialController.OnGoCat( type );
	}
	
	/// <summary>
	///   UI部品がヒットする判定の関数
	/// </summary>
	public bool IsHittingUI(string name)
	{
		// Compares against the name of the last UI object hit, and returns false when there is
		// none.
		if ( m_OldHitUI != null )
		{

			Debug.Log("m_OldHitUI:" + m_OldHitUI);
			return name == m_OldHitUI.name;
		}
		return false;
	}

	public void     SetUITouch( bool flag ) { m_UITouchFlag = flag ; }
	public bool IsUITouch() { return m_UITouchFlag ; }

	public void SetPushDisideButton( bool flag ) { m_PushDisideButtonFlag = flag; }
	public bool GetPushDisideButton() {  return m_PushDisideButtonFlag; }

	public void SetPurchaseFlag( bool flag ) { m_PurchaseFlag = flag; }
	public bool GetPurchaseFlag() { return m_PurchaseFlag;}

	public void SetRepositFlag( bool flag ) { m_RepositFlag = flag; }
	public bool GetRepositFlag() { return m_RepositFlag;}

	/// <summary>
	/// Both accessors go through sInstance rather than this, so they always act on the singleton's
	/// moving object.
	/// </summary>
	public GameObject GetMovingObject()                  { return sInstance.m_MovingObjInfo; }
	public void       SetMovingObject( GameObject gameobject ) { sInstance.m_MovingObjInfo = gameobject; }

	/// <summary>
	/// マップ上にテキストを出現させる
	/// </summary>
	public void CreateFieldCaution( UnityEngine.Transform hitObj, string text, Color color, int iconCount )
	{
		// 生成したテキストを全て削除
		foreach( Transform child in GameController.sInstance.m_GameTextBox.transform ) {
			// Clears every existing caution before spawning, so only the new one remains once
			// Unity runs the deferred Destroy calls at the end of the frame.
			GameObject.Destroy( child.gameObject ); 
		}

		{
			GameObject cautionObj = GameObject.Instantiate(  m_FieldCautionText );
			cautionObj.transform.parent   = GameController.sInstance.m_GameTextBox.transform;
			// The text is placed at the hit object's position, shifted by -100 on z.
			cautionObj.transform.position = hitObj.position + new Vector3( 0.0f, 0.0f, -100.0f );
			cautionObj.GetComponent< FieldText >().SetParam( text, color , iconCount , cautionObj.transform.position );
		}
	}

	/// <summary>
	/// マップ上にテキストを出現させる
	/// </summary>
	public void CreateFieldCaution( UnityEngine.Transform hitObj, string text, Color color, int iconCount , UnityEngine.Vector3 textPos )
	{
		// 生成したテキストを全て削除
		foreach( Transform child in GameController.sInstance.m_GameTextBox.transform ) {
			GameObject.Destroy( child.gameObject ); 
		}
			
		{
			GameObject cautionObj = GameObject.Instantiate(  m_FieldCautionText );
			cautionObj.transform.parent   = GameController.sInstance.m_GameTextBox.transform;
			// Takes x and y from textPos and places z one unit beyond the hit object.
			cautionObj.transform.position = new Vector3(textPos.x, textPos.y, hitObj.position.z + 1.0f);
			cautionObj.GetComponent< FieldText >().SetParam( text, color , iconCount , cautionObj.transform.position );
		}
	}

	/// <summary>
	/// UI上にテキストを出現させる
	/// </summary>
	public void CreateUICaution( UnityEngine.Transform parentObj, string text, Color color, UnityEngine.Vector3 startPos )
	{
		// 生成したテキストを全て削除
		foreach ( Transform child in GameController.sInstance.m_UICautionTextBox.transform ) {
			GameObject.Destroy ( child.gameObject ); 
		}

		{
			GameObject cautionObj = GameObject.Instantiate (  m_UICautionText );
			cautionObj.transform.parent   = GameController.sInstance.m_UICautionTextBox.transform;
			// UI cautions live under their own box and are offset by -50 on z plus startPos.
			cautionObj.transform.position = parentObj.position + new Vector3(0.0f, 0.0f, -50.0f) + startPos;
			var cautionText = cautionObj.GetComponent< UICautionText > () ;
			cautionText.SetParam( text, color, cautionObj.transform.position );
		}
	}
	
	/// <summary>
	/// 波紋エフェクトを出す
	/// </summary>
	void CreateRipple( UnityEngine.Transform hitObj, Vector3 pos, bool sound = true )
	{
		if ( sound ) {
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Ripple );
		}
		
		GameObject ripple = GameObject.Instantiate(  m_Ripple );
		ripple.transform.parent = hitObj;
		// With a parent, z is one less than the parent's. With a null parent, as the static
		// overload passes, the ripple stays unparented and uses pos.z - 1.
		float z = ( hitObj == null ? pos.z : hitObj.position.z ) - 1.0f;
		ripple.transform.position = new Vector3( pos.x, pos.y, z );
	}
	
	public static void CreateRipple(Vector3 pos, bool sound = true)
	{
		// Needs sInstance to exist.
		sInstance.CreateRipple(null, pos, sound);
	}

	/// <summary>
	/// アイテム消費エフェクトを出す
	/// </summary>
	public static void CreateUseItems( UnityEngine.Transform hitObj, ItemList itemName, Vector3 pos, int count = 1 )
	{
		// Spawns count copies, each delayed by i times SHOW_NAMEPLATE_TIME_SEC. A count of 3 gives
		// delays 0, 1x and 2x, and a count of 0 or less spawns nothing.
		Vector3 objPos = hitObj.position + pos;
		for ( int i = 0; i < count; i++ ) {
			var sprite = UseItemAnimation.Instantiate( sInstance.m_UseItemSprite, itemName, objPos, i * SHOW_NAMEPLATE_TIME_SEC );
			sprite.transform.parent = hitObj;
		}
	}

	public static bool GetTouchingFlag()
	{
		// Returns false before the singleton exists instead of dereferencing it.
		if ( sInstance == null ) 
			return false ;
		
		return sInstance.m_TouchingFlag ;
	}
	

	public static void SetMovingModeFlag( bool flag )
	{
		// Unlike the getters, this does not check sInstance for null.
		sInstance.m_MovingModeFlag = flag;
	}
	
	public static bool IsMovingMode()
	{
		if ( sInstance == null ) 
			return false ;

		return sInstance.m_MovingModeFlag ;
	}



	/// <summary>
	/// オブジェクト移動のアシストを出す
	/// </summary>
	void OpenObjectMoveAssist(Vector3 position, int sideDiamond, GameObject targetObj, bool purchaseFlag)
	{
		TutorialController.OnOpenObjectMoveAssist( targetObj );

		sInstance.m_ObjectMoveAssist.transform.position = new Vector3( position.x, position.y, position.z);
		sInstance.m_ObjectMoveAssist.gameObject.SetActive(true);
		// Only square footprints have arrows. The child whose number matches sideDiamond is shown
		// and all others are hidden. A sideDiamond outside this list hides every arrow.
		int[] diaArrows = {1, 4, 9, 16, 25};
		for (int i = 0; i < diaArrows.Length; i++){
			var vArrow = sInstance.m_ObjectMoveAssist.transform.FindChild("Arrow" + diaArrows[i]);
			if(vArrow != null){
				if(diaArrows[i] == sideDiamond){
					vArrow.gameObject.SetActive(true);
				}else{
					vArrow.gameObject.SetActive(false);
				}
			}
		}
		sInstance.m_ObjectMoveAssist.GetComponent<Animation>().Play("OpenPopUp");
		
		// Relies on m_CanPutFlag having already been set, which is why ItemDisposition computes it
		// before calling here.
		m_ObjectMoveAssist.ColorChange (m_CanPutFlag);
		
		UIController.OpenObjectMoveAssistButtons(position, sideDiamond, targetObj, purchaseFlag);
	}

	/// <summary>
	/// オブジェクト移動のアシストを移動する
	/// </summary>
	void MoveObjectMoveAssist(Vector3 position)
	{
		sInstance.m_ObjectMoveAssist.transform.position = new Vector3( position.x, position.y, position.z);
		// Recolors on every move so the tint follows the latest m_CanPutFlag.
		m_ObjectMoveAssist.ColorChange(m_CanPutFlag);
		
		UIController.MoveObjectMoveAssistButtons(position);
	}

	/// <summary>
	/// オブジェクト移動のアシストを非表示にする
	/// </summary>
	public void CloseObjectMoveAssist()
	{
		sInstance.m_ObjectMoveAssist.gameObject.SetActive( false );
		UIController.CloseObjectMoveAssistButtons();
	}

	public void PushDecideButton()
	{
		// Clears only the UI touch flag; the decide-button flag is handled by SetPushDisideButton.
		sInstance.m_UITouchFlag = false;
	}

	/// <summary>
	/// Does nothing outside moving mode. A commit is attempted when forced, when the player touched
	/// elsewhere while the decide button is active, or when the decide button was pushed.
	/// </summary>
	public void MovingModeEnd( bool forceDecide = false )
	{
		ObjectManager hitObjInfo = null;
		if( m_MovingModeFlag )
		{
			m_MovingObjFlag = false;

			if ( m_PushDisideButtonFlag ) {
				// Pushing decide clears the touched-elsewhere flag first, so the purchase guard
				// below does not return early.
				m_OthersTouchFlag = false;
			}

			if( forceDecide ||
			    ( m_OthersTouchFlag && ObjectMoveAssistButtons.sInstance.IsDecideActive() ) ||
				m_PushDisideButtonFlag )
			{
				hitObjInfo = m_MovingObjInfo.GetComponent<ObjectManager>() ;

				if (m_CanPutFlag || forceDecide) {

					// A purchase is never committed just by touching elsewhere. Returning here
					// keeps moving mode active.
					if ( m_RubyPurchaseFlag || m_PurchaseFlag ) {
						if ( m_OthersTouchFlag ) {
							return;
						}
					}
					
					// RubyPurchase reports abort while its request is unsent or pending, so this
					// returns and waits for a later call.
					if ( m_RubyPurchaseFlag ) {
						bool isAbort;
						RubyPurchase( hitObjInfo, out isAbort );
						if ( isAbort ) {
							return;
						}
					}

					if (m_HitObj != null) {	// スポーン時はまだオブジェクトインスタンスがない
						// Decoration effects are requested for fresh placements (not yet moved,
						// reposits, or confirmed ruby buys), not for moving an object already on
						// the map.
						if (!m_IsMoved || m_RepositFlag || m_RubyPurchaseOKFlag) {
							var fsub = m_HitObj.GetComponent<FacilityDecoSub>();
							if (fsub != null) {
								fsub.ReqEffect();
							}
							var fmain = m_HitObj.GetComponent<FacilityDecoMain>();
							if (fmain != null) {
								fmain.DisableFirstApply();
								fmain.ReqEffect();
							}
						}

						var cdp = m_HitObj.GetComponent<CustomDecoPartsObject>();
						if (cdp != null) {
							// New objects are added to the custom deco box, while plain moves
							// rewrite the saved entry from its old position to the new coord.
							// SetPosition runs after so the old position is still readable.
							if (m_RepositFlag || m_PurchaseFlag || m_RubyPurchaseOKFlag) {
								//リポジットか購入の場合、新規にオブジェクトを追加する
								GameController.sInstance.CDPBox.OnAddObjects(cdp, hitObjInfo.m_Coord, cdp.GetSubObjectsItem());
							} else {
								//通常物の場合、セーブデータを直接いじる
								GameController.sInstance.CDPBox.UpdateSaveData(cdp.GetPosition(), hitObjInfo.m_Coord, cdp.GetSubObjectsItem());
							}
							cdp.SetPosition(hitObjInfo.m_Coord);
						}
					}

					// Commits the object to its current coord before any charging happens.
					hitObjInfo.SetOnMap( hitObjInfo.m_Coord );
					bool isNext = true;

					if( m_PurchaseFlag )	// 購入かどうか
					{
						int coinPrice    = GameController.GetCoinPriceAfterFixed( ( ItemList )hitObjInfo.m_ObjectType );
						int catCoinPrice = GameController.GetCatCoinPrice( ( ItemList )hitObjInfo.m_ObjectType );

						// A forced field placement is free while m_FieldSoundCount is nonzero.
						if( forceDecide && hitObjInfo.m_Item == ItemList.FIELD && GameController.sInstance.m_FieldSoundCount != 0 ) {
							coinPrice    = 0;
							catCoinPrice = 0;
						}

						// Both balances must cover the price. With 500 money, a price of 300
						// proceeds, while a price of 600 takes the shortage branch, which passes
						// -100 and destroys the object.
						bool isEnoughMoney         = PlayerController.GetMoney()   >= coinPrice ;	// お金が足りるか
						bool isEnoughCatCoin       = PlayerController.GetCatCoin() >= catCoinPrice ;	// ネココインが足りるか
						
						if( isEnoughMoney && isEnoughCatCoin )    	// お金もネココインも足りているかどうか
						{
							var logReason = "MovingModeEnd" + ItemNameCache.ToStringCache( ( ItemList )hitObjInfo.m_ObjectType );
							// Both the money and the dummy money are reduced by the same coin
							// price.
							PlayerController.AddMoney( -coinPrice, false, logReason );	// コインを消費


							PlayerController.AddDummyMoney( -coinPrice );
							PlayerController.SubCatCoin( catCoinPrice, ((int)hitObjInfo.m_Item).ToString());	// ネココインを消費
							PlayerController.SetDisplayCatCoin( PlayerController.GetCatCoin(), true );

							// イベント限定品は ShopDialog が所持数を確かめたイベント通貨を消費
							int eventPrice = GameController.GetEventCurrencyPrice( ( ItemList )hitObjInfo.m_ObjectType );
							// Items with an event price also spend event currency. Event id 1 uses
							// EventController, and other ids use the item count of the held
							// currency item picked by id. The log then sends the remaining balance
							// from the matching store.
							if ( eventPrice > 0 ) {
								int eventId = GameController.GetEventId( ( ItemList )hitObjInfo.m_ObjectType );
								ItemList heldCurrency = ( eventId == 2 ) ? ItemList.PEARFUNASSYI : ItemList.PKIDSCOIN;
								if ( eventId == 1 ) {
									EventController.AddEventCurrency( eventId, -eventPrice );
								}
								else {
									PlayerController.AddItemCount( heldCurrency, -eventPrice );
									UIController.SetEventCurrency( eventId );
								}
								WebRequest.sInstance.sendUseEventCurrencyActionLog( eventId, hitObjInfo.m_ObjectType, eventPrice, ( eventId == 1 ) ? EventController.GetEventCurrency( eventId ) : PlayerController.GetItemCount( heldCurrency ) );
							}

							// 使ってたらレジ音を出す
							if ( coinPrice != 0 || catCoinPrice != 0 )
								EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.Casher );

							//ルビーで買わずにコインで買った場合使ったコイン金額を送信
							if(coinPrice != 0){
								WebRequest.sInstance.sendUseMoneyActionLog(coinPrice,((ItemList)hitObjInfo.m_Item).ToString());

								// The item's shop type is looked up by its integer value, and a
								// page view is sent only for the three decoration-style shop
								// types.
								if(GameController.sInstance.m_ItemList.Param[(int)hitObjInfo.m_Item].ShopType == ShopType.DECORATION ||
								   GameController.sInstance.m_ItemList.Param[(int)hitObjInfo.m_Item].ShopType == ShopType.SEASON ||
								   GameController.sInstance.m_ItemList.Param[(int)hitObjInfo.m_Item].ShopType == ShopType.NONSEASON){
									Native.TrackPageView("/USECOIN/"+((ItemList)hitObjInfo.m_Item).ToString());
								}
							}
							
							// 購入時エフェクト
							CreateParticle( m_MovingObjInfo );

							// Trees, processing facilities and amusement buildings start their own
							// post-purchase state. The latter two also send a cat to build.
							var tree = hitObjInfo.GetComponent< TreeManager >();
							if ( tree != null ) {
								tree.SetWait();
							}

							var agri = hitObjInfo.GetComponent< ProcessingFacilityManager >();
							if ( agri != null ) {
								GoCat( "BUILDING" );
								agri.StartBuilding();
							}

							// アミューズビルの開始
							var amuse = hitObjInfo.GetComponent< AmuseBuildingManager >();
							if ( amuse != null ) {
								GoCat( "BUILDING" );
								amuse.SetBuilding();
							}

						}
						else // お金が足りない
						{
							UIController.OpenShotageMoneyCaution( (int)PlayerController.GetMoney() - coinPrice );	// お金が足りないとき
							GameObject.Destroy( hitObjInfo.gameObject ) ; // オブジェクトを消す
							UIController.CloseObjectMoveAssistButtons();
							// isNext false skips the camera move, the cat dispatch and the
							// tutorial notice below.
							isNext = false;
						}
						
						// お金が足りているとき
						if ( isNext ) {
							//カメラを移動
							if (PlayerController.IsMoveModeActived() == false) {
								//移動モードではない場合のみ
								GameCamera.Move(hitObjInfo.transform.position + new Vector3(0,2,0));
							}
							
							//自由にしている猫を、このデコに行かせる
							CatController.GotoFreeCatToDecoparts(hitObjInfo
							                                     , true);

							TutorialController.OnPurchaseObject( hitObjInfo );
						}
					}

					if ( m_RepositFlag ) {
						//リポジットのみ、ここでボックスからの削除を行う
						m_RepositFlag = false;
						// The object's transform name must be an exact ItemList member name, or
						// Enum.Parse throws.
						ItemList item = ( ItemList )System.Enum.Parse( typeof( ItemList ), hitObjInfo.transform.name );

						// 選択中のイーゼルが別にある場合はそちらをボックスから消す
						bool skipRemove = false;
						ItemListParam.InnerClass itemParam = GameController.GetItemParam( item );
						// When placing an easel while a different easel is selected, that selected
						// one is removed from the box instead of this one.
						if ( itemParam.ShopType == ShopType.EASEL ) {
							SaveDataModel_2 saveData = SaveDataManager.GetSaveData();
							if ( saveData != null &&
							     saveData.m_commonData != null &&
							     saveData.m_commonData.puzzleData != null ) {
								ItemList eisel = ( ItemList )saveData.m_commonData.puzzleData.selectedEasel;
								if ( eisel != ItemList.NONE && eisel != item ) {
									PlayerController.RemoveBoxItemList( eisel );	// ボックスから消す
									skipRemove = true;
								}
							}
						}

						if ( !skipRemove ) {
							PlayerController.RemoveBoxItemList( item );	// ボックスから消す
						}

						// チュートリアルでリポジット開始を送信
						TutorialController.OnRepositObject( hitObjInfo );

						//現在地に、猫を移動
						CatController.GotoFreeCatToDecoparts( hitObjInfo, true );

						//続けてリポジット処理を起動
						StartCoroutine(_SuccessionReposit( hitObjInfo ));
					}

					MapController.sInstance.SetTransientPuttableCoords ();

					// The assist's target is cleared only for a normal placement, not a forced
					// one.
					if(m_CanPutFlag && !forceDecide){
						ObjectMoveAssistButtons.sInstance.TargetObject = null;
					}

					ColliderChange(hitObjInfo, false);
				}else{
					// An unplaceable spot clears the decide press, shows a caution, and stays in
					// moving mode so the player can keep moving the object.
					m_PushDisideButtonFlag = false;

					//置けない場合は注意書きを出す
					CreateFieldCaution( m_ObjectMoveAssist.transform, GameString.GetString("FIELDCAUTION4"), Color.black, -1 );
					return;
				}

				if (hitObjInfo != null)
				{
					hitObjInfo.m_BlinkColorFlag = false;
					hitObjInfo.m_StartLifting = false;
					hitObjInfo.RemoveBlink();
					hitObjInfo.SetDefaultScale();
					hitObjInfo.OnFixed();
				}

				Transform obj = m_MovingObjInfo.transform.FindChild ("Focus");
				if (obj != null) {
					obj.gameObject.SetActive (false);
				}

				// Leaves moving mode. The ruby flags are not reset here; ItemDisposition resets
				// them on the next placement.
				m_OthersTouchFlag = false;
				m_PushDisideButtonFlag = false;
				m_CanPutFlag = false;
				m_MovingModeFlag = false ;
				ObjectManager.m_MovingObject = null;
				m_MovingObjInfo = null;
				CloseObjectMoveAssist();

				TutorialController.OnAssistButtonDecide( hitObjInfo );

				// A chained buy starts for a completed ruby purchase or a coin purchase.
				// m_PurchaseFlag is cleared only after this check.
				if ( (m_RubyPurchaseFlag && m_RubyPurchaseOKFlag && !m_RubyPurchaseTransmitting) ||
				     m_PurchaseFlag ) {
						StartCoroutine (_SuccessionBuy (hitObjInfo));
				}

				m_PurchaseFlag = false;

			}
		}
	}

	/// <summary>
	/// ルビー購入処理
	/// </summary>
	void RubyPurchase( ObjectManager obj, out bool isAbort )
	{
		// Works as three states. The first call sends a request, sets the transmitting flag and
		// aborts. Later calls abort while transmitting. Once the OK flag is true and the transmit
		// flag is false, it proceeds. When both flags are true no branch runs and isAbort stays
		// false.
		isAbort = false;

		// NOTE: 二重送信を防ぐ為に m_RubyPurchaseTransmitting でホールド
		if( !m_RubyPurchaseOKFlag && !m_RubyPurchaseTransmitting )
		{

			// 使用確認画面にメッセージを送ってサーバーにつなげに行かせる
			CustomDecoPartsObject cdp = null;
			m_RubyPurchaseTransmitting = true;
			if ( ( cdp = obj.GetComponent< CustomDecoPartsObject >() ) != null ) {
				RubyPurchaseCustomDecoParts ( obj, cdp );
			} else {
				// Animal-frame items use the box-extension ruby type, and everything else uses the
				// deco-parts type.
				UseRubyType type = ItemUtility.IsAnimalFrameItem( obj.m_Item ) ?
					UseRubyType.extend_animalbox : UseRubyType.shopitem_decoparts;
				WebRequest.sInstance.CheckRuby( type.ToString(), GameController.GetRubyPriceAfterFixed((ItemList)obj.m_ObjectType).ToString(), (ItemList)obj.m_ObjectType, false );
			}
			isAbort = true;

		}else if( !m_RubyPurchaseOKFlag && m_RubyPurchaseTransmitting ){

			// サーバー通信中
			isAbort = true;

		}else if( m_RubyPurchaseOKFlag && !m_RubyPurchaseTransmitting ){

			// サーバーからOKが出た
			if ( ItemUtility.IsAnimalFrameItem( ( ItemList )obj.m_ObjectType ) ) {
				CreateParticle( m_MovingObjInfo );				
			}else{
				//現在地に、猫を移動
				CatController.GotoFreeCatToDecoparts(obj
				                                     , true);
			}
		}
	}
	
	/// <summary>
	/// ルビー購入処理(custom_deco_parts専用)
	/// </summary>
	void RubyPurchaseCustomDecoParts( ObjectManager obj, CustomDecoPartsObject cdp )
	{
		// Builds one base model plus one model of count 1 for each part the object lacks.
		BuyItemModel baseModel = new BuyItemModel (obj.m_Item, 1);
		List <ItemList> notEnough = cdp.GetNotEnough ();
		List <BuyItemModel> partsModel = new List<BuyItemModel> ();
		for (int i = 0; i < notEnough.Count; i++) {
			partsModel.Add(new BuyItemModel (notEnough[i], 1));
		}
		// Runs two requests: first without consuming, and then, only on success, grants each
		// missing part locally, reports the result, saves and plays a sound, then sends the
		// consuming request.
		var buy = new BuyBuilding (baseModel, partsModel, doConsume: false);
		buy.Request ((errorCheck, resultCheck) => {
			// On error, the network dialog opens, the ruby dialog's double-touch guard is reset,
			// and the failure handler runs, so no parts are granted.
			if (errorCheck.hasError) {
				UIController.OpenErrorDialogByNetwork (errorCheck);
				UIController.GetDialog< UseRubyDialog >( "DialogUseRuby" ).ResetDoubleTouch();
				sInstance.PurchaseRubyFailure ();
				return;
			}
			for (int i = 0; i < notEnough.Count; i++) {
				PlayerController.AddItemCount (notEnough [i], 1);
			}
			PurchaseRubyResult ();
			AutoSave.SaveWhenNextFrame ();
			Native.TrackPageView ("/USERUBY/" + ItemNameCache.ToStringCache (baseModel.item));
			EL_Singleton<SoundManager>.GetInstance().Play( SoundManager.SE.RubyEnter );
			var consumeAct = new BuyBuilding (baseModel, partsModel, doConsume: true);
			// Both outcomes of the consuming request reset the double-touch guard; only the
			// success path above has changed local state.
			consumeAct.Request ((errorUse, resultUse) => {
				if (errorUse.hasError) {
					UIController.GetDialog< UseRubyDialog >( "DialogUseRuby" ).ResetDoubleTouch();
					return;
				}
				UIController.GetDialog< UseRubyDialog >( "DialogUseRuby" ).ResetDoubleTouch();
			});
		});
	}
	
	/// <summary>
	/// オブジェクトを元の位置に戻す
	/// </summary>
	public void ReturnOldPosithin( ObjectManager obj )
	{
		// 元に戻す
		obj.SetOnMap( obj.m_OldCoord );
		// Reverts the object to m_OldCoord with no charging or save changes. It resets the same
		// placement flags as MovingModeEnd except the decide-button and purchase flags, which are
		// left as they are.
		m_OthersTouchFlag = false;
		m_CanPutFlag = false;
		m_MovingModeFlag = false ;
		m_MovingObjInfo  = null;
		obj.m_BlinkColorFlag = false;
		obj.m_StartLifting = false;
		obj.RemoveBlink();
		obj.SetDefaultScale();
		obj.OnFixed();
		ObjectManager.m_MovingObject = null;
		CloseObjectMoveAssist();
		ColliderChange(obj, false);

		// The assist's target is cleared so the buttons stop pointing at the returned object.
		ObjectMoveAssistButtons.sInstance.TargetObject = null;
	}
}
