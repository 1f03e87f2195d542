/**
 * @file	GameController.cs
 * @brief	ゲームのメイン制御クラス
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/**
 * @brief	全体管理クラス
 */
public partial class GameController : MonoBehaviour
{
	/// <summary>
	/// 金額取得.
	/// </summary>
	static int GetNyankoPriceInFirstIsland(int cnt)
	{
		// Maps a purchase count to a price for the first island: counts 0 to 3 all cost 100, and
		// counts from 6 to 12 step up through fixed prices to 100000. Counts past 12 fall to the
		// default formula.
		switch (cnt)
		{
			case 0:
			case 1:
			case 2:
			case 3:
				return 100;
			case 4:
				// For counts 4 and 5, LanguageIndex 0 gives the higher price (300 and 500), and
				// any other index gives 200 and 400.
				return (Property.LanguageIndex == 0 ? 300 : 200);
			case 5:
				return (Property.LanguageIndex == 0 ? 500 : 400);
			case 6:
				return 1000;
			case 7:
				return 2000;
			case 8:
				return 3000;
			case 9:
				return 5000;
			case 10:
				return 10000;
			case 11:
				return 50000;
			case 12:
				return 100000;
			default:
				// For counts of 13 and above, the price grows by 100000 per count, continuing from
				// count 12. For example, 13 gives (13 - 11) * 100000 = 200000 and 14 gives 300000.
				return (cnt - 11) * 100000;
		}
	}
	static int GetNyankoPriceInSecondIsland(int cnt)
	{
		// Counts up to 5 cost a flat 500000, because Math.Max clamps the extra part to zero. Each
		// count above 5 adds 100000, so count 7 gives 2 * 100000 + 500000 = 700000.
		return Math.Max(0, cnt - 5) * 100000 + 500000;
	}
	// =================================================
	//! @name	                FreindQuickPermitSuccessInGameScene().
	/**
	 * @brief					フレンドキャッシュリクエスト成功時に行う事.
	 */
	public static bool isAtMarkCheck(string str)
	{
		// Returns true when '@' appears at any position, including the first character, because
		// IndexOf returns 0 there and -1 only when the character is absent. A null string throws
		// here.
		if(str.IndexOf("@") >= 0)
		{
			return true;
		}

		return false;
	}
	/// <summary>
	/// Both branches close whatever panel is at the front and clear the partner LINE token. They
	/// differ only in whether the move-friend-island dialog is opened again afterwards.
	/// </summary>
	public static void FriendQuickPermitSuccessInGameScene(FriendQuickPermitModel result)
	{
		var dialog = UIController.GetDialog<MoveFriendIslandDialog>("DialogMoveFriendIsland");
		var matchingdialog = UIController.GetDialog<LineMatchingMenuDialog>("DialogLineMatchingMenu");
		// When the move-friend-island dialog is already open, closing the front panel is enough,
		// and no dialog is reopened.
		if(Singleton<DialogManager>.I.HasOpenedDialog(dialog))     //フレンド島移動ダイアログ表示中
		{
			UIController.CloseDialog(Singleton<DialogManager>.I.ForefrontPanel.name, null);
			LINEMatching.ClearPartnerLineToken();
			Debug.Log("InFriendDialog");
		}else
		{
			// When some other dialog is in front, the move-friend-island dialog is opened from the
			// close callback. This way it appears only after the front panel has been closed.
			UIController.CloseDialog(Singleton<DialogManager>.I.ForefrontPanel.name, () => UIController.OpenDialog("DialogMoveFriendIsland", false));	//後付け。
			LINEMatching.ClearPartnerLineToken();
			Debug.Log("InOtherDialog");
		}
	}

	//プレイヤーレベル6以上で斧とつるはしをショップラインナップへ追加
	public static void AXandPICKAXSell()
	{
		// The level gate sits inside the method, so callers below level 6 get no change. The four
		// add calls run in a fixed order: axe, axe ×10, pickaxe, pickaxe ×10.
		if(PlayerController.GetLevel() < 6) { return; }
		PlayerController.AddShopLineItemList(ItemList.AX);
		PlayerController.AddShopLineItemList(ItemList.AX10);
		PlayerController.AddShopLineItemList(ItemList.PICKAX);
		PlayerController.AddShopLineItemList(ItemList.PICKAX10);
	}

	/// <summary>
	/// Re-applies unlocks that the player's current progress already qualifies for. It covers axes
	/// and pickaxes at level 6, seasonal decorations at level 10, and the sushi shop at fishing
	/// level 7. It then walks the level table and grants each row's unlock items.
	/// </summary>
	private void VersionUpCheck()
	{
		//実行前にデータ更新を行う事＋バージョンアップ時にはロールバックしない事
		LevelController	levelController	=	m_LevelController;
		ItemListParam	itemList		=	m_ItemList;
				
		if (PlayerController.GetLevel() >= 6) { AXandPICKAXSell();  }
		if(PlayerController.GetLevel() >= 10) { PlayerController.sInstance.SeasenDecoAdd(); }
		if(FishingController.sInstance.m_FishingLevel >= 7) 
		{ 
			PlayerController.AddShopLineItemList(ItemList.SUSHISHOP);
		}
		PlayerController.sInstance.AddRequiredFishingLvAndPlayerLvItems(false);
		PlayerController.ColorVariationDecoAddUpDate();
		// The bound is inclusive, so rows 0 through the current level are read, and the table must
		// hold at least level + 1 rows. For example, level 10 reads rows 0..10.
		for(int i = 0; i <= PlayerController.GetLevel(); ++i)
		{
			// Each slot passes through four checks joined by &&. The item must not be NONE, it
			// must have a shop type, and its function must be unlocked. Because && short-circuits,
			// AddShopLineItemList runs last and only when the first three checks pass. The unlock
			// count is granted only when that add returns true.
			if(levelController.Param[i].LevelUnLockItem_0 != ItemList.NONE 
				&& itemList.Param[(int)levelController.Param[i].LevelUnLockItem_0].ShopType != ShopType.NONE
				&& FunctionController.I.IsFunctionUnlocked(itemList.Param[(int)levelController.Param[i].LevelUnLockItem_0].FunctionType)
				&& PlayerController.AddShopLineItemList(levelController.Param[i].LevelUnLockItem_0)
				)
			{
				PlayerController.AddItemCount(levelController.Param[i].LevelUnLockItem_0, levelController.Param[i].LevelUnLockItemCount_0);
			}
			// Slot 1 follows the same four-step rule as slot 0, using its own item and count
			// fields.
			if(levelController.Param[i].LevelUnLockItem_1 != ItemList.NONE
				&& itemList.Param[(int)levelController.Param[i].LevelUnLockItem_1].ShopType != ShopType.NONE
				&& FunctionController.I.IsFunctionUnlocked(itemList.Param[(int)levelController.Param[i].LevelUnLockItem_1].FunctionType)
				&& PlayerController.AddShopLineItemList(levelController.Param[i].LevelUnLockItem_1)
				)
			{
				PlayerController.AddItemCount(levelController.Param[i].LevelUnLockItem_1, levelController.Param[i].LevelUnLockItemCount_1);
			}
			// Slot 2 follows the same four-step rule as slot 0.
			if (levelController.Param[i].LevelUnLockItem_2 != ItemList.NONE
				&& itemList.Param[(int)levelController.Param[i].LevelUnLockItem_2].ShopType != ShopType.NONE
				&& FunctionController.I.IsFunctionUnlocked(itemList.Param[(int)levelController.Param[i].LevelUnLockItem_2].FunctionType)
				&& PlayerController.AddShopLineItemList(levelController.Param[i].LevelUnLockItem_2)
				)
			{
				PlayerController.AddItemCount(levelController.Param[i].LevelUnLockItem_2, levelController.Param[i].LevelUnLockItemCount_2);
			}
			// Slot 3 follows the same four-step rule as slot 0.
			if (levelController.Param[i].LevelUnLockItem_3 != ItemList.NONE
				&& itemList.Param[(int)levelController.Param[i].LevelUnLockItem_3].ShopType != ShopType.NONE
				&& FunctionController.I.IsFunctionUnlocked(itemList.Param[(int)levelController.Param[i].LevelUnLockItem_3].FunctionType)
				&& PlayerController.AddShopLineItemList(levelController.Param[i].LevelUnLockItem_3)
				)
			{
				PlayerController.AddItemCount(levelController.Param[i].LevelUnLockItem_3, levelController.Param[i].LevelUnLockItemCount_3);
			}
			// Slot 4 follows the same four-step rule as slot 0.
			if (levelController.Param[i].LevelUnLockItem_4 != ItemList.NONE
				&& itemList.Param[(int)levelController.Param[i].LevelUnLockItem_4].ShopType != ShopType.NONE
				&& FunctionController.I.IsFunctionUnlocked(itemList.Param[(int)levelController.Param[i].LevelUnLockItem_4].FunctionType)
				&& PlayerController.AddShopLineItemList(levelController.Param[i].LevelUnLockItem_4)
				)
			{
				PlayerController.AddItemCount(levelController.Param[i].LevelUnLockItem_4, levelController.Param[i].LevelUnLockItemCount_4);
			}
			// Slot 5 is the last of the six per-level unlock slots and follows the same rule as
			// slot 0.
			if (levelController.Param[i].LevelUnLockItem_5 != ItemList.NONE
				&& itemList.Param[(int)levelController.Param[i].LevelUnLockItem_5].ShopType != ShopType.NONE
				&& FunctionController.I.IsFunctionUnlocked(itemList.Param[(int)levelController.Param[i].LevelUnLockItem_5].FunctionType)
				&& PlayerController.AddShopLineItemList(levelController.Param[i].LevelUnLockItem_5)
				)
			{
				PlayerController.AddItemCount(levelController.Param[i].LevelUnLockItem_5, levelController.Param[i].LevelUnLockItemCount_5);
			}
		}
	}

	// =================================================
	//! フレンドアイランド用追加アトラスの管理
	private void _ManageFriendAtlas()
	{
		// Acts only when the friend-island state has changed since the last call. Entering a
		// friend island retains the extra atlas, and leaving releases it, so Retain and Release
		// stay paired. Repeated calls with no change do nothing.
		bool	nowFriend	=	FriendIslandController.In();

		if ( beforeIslandIsFriend != nowFriend )
		{
			if ( nowFriend )
			{
				TextureManager.Retain( friendIslandAtlas );
			}else
			{
				TextureManager.Release( friendIslandAtlas );
			}
		}

		// The state is stored after the comparison, so the next call compares against this call's
		// state.
		beforeIslandIsFriend	=	nowFriend;
	}

	// =================================================
	//! 販売商品のコンパレータ
	/**
	 * 販売価格の高い順に比較します。
	 */
	class ProductItemCompare:Comparer<ItemList>
	{
		/// <summary>
		/// Reads sell prices from the shared controller instance, so sInstance must be set before
		/// any sort uses this comparer.
		/// </summary>
		public override int	Compare( ItemList x, ItemList y )
		{
			ItemListParam.InnerClass[]	param	=	sInstance.m_ItemList.Param;

			// Subtracting x from y sorts by descending SellMoney. For example, x = 100 and y = 300
			// gives 200, which is positive, so x is placed after y.
			return	param[(int)y].SellMoney - param[(int)x].SellMoney;
		}
	}
	// =================================================
	//! @name	            GetAmuseTransform.
	/**
	 * @brief					アミューズオブジェから取得
	 */
	public static Transform GetAmuseTransform(string name)
	{
		// FindChild searches AmuseBox's children by name and yields null when nothing matches.
		return sInstance.AmuseBox.transform.FindChild(name);
	}
	// =================================================
	//! @name	            GetFlowerDictionaryTransform.
	/**
	 * @brief					図鑑部屋のオブジェから取得
	 */
	public static Transform GetFlowerDictionaryTransform(string name)
	{
		// Looks up a named child of FlowerDictionaryBox, returning null when absent.
		return sInstance.FlowerDictionaryBox.transform.FindChild(name);
	}
	// =================================================
	//! @name	            GetMissionBoardTransform.
	/**
	 * @brief					ミッション用木札から取得
	 */
	public static Transform GetMissionBoardTransform(string name)
	{
		// Looks up a named child of MissionBoardBox, returning null when absent.
		return sInstance.MissionBoardBox.transform.FindChild(name);
	}
	// =================================================
	//! @name	            GetFacilityTransform
	/**
	 * @brief					作業場から取得
	 */
	public static Transform GetFacilityTransform( string name )
	{
		//フィッシングの工房だったらフィッシングスタートクラスの参照先を返
		if ( name == ItemList.FISHBAITFACTORY.ToString() )
		{
			// The bait factory is returned from the fishing controller instead of being looked up
			// under FacilityBox.
			return FishingController.GetBaitFactory();
		}
		//スコップの工房だったら探索クラスの参照先を返
		if (name == ItemList.SCOOPFACTORY.ToString())
		{
			// The scoop factory is likewise returned from the explorer controller rather than from
			// FacilityBox.
			return ExplorerController.GetScoopFactory();
		}

		// Every other name is looked up among FacilityBox's children, giving null when absent.
		return sInstance.FacilityBox.transform.FindChild( name );
	}

	public static Transform GetEventFacilityTransform( string name)
	{
		return sInstance.EventFacilityBox.transform.FindChild(name);
	}

	public static int GetFacilityCount()
	{
		// This counts every direct child of FacilityBox, active or not. GetAllProcessingFacility
		// compares this count with its cache to decide whether the cache is still valid.
		return sInstance.FacilityBox.transform.childCount;
	}

	public static Transform GetFacilityDecoTransform(string name)
	{
		return sInstance.FacilityDecoBox.transform.FindChild(name);
	}

	public static List<Transform> GetFacilityDecoTransforms(string name)
	{
		var result = new List<Transform>();

		// Collects every direct child whose name matches exactly. The result is an empty list, not
		// null, when nothing matches.
		for (var i = 0; i < sInstance.FacilityDecoBox.transform.childCount; ++i)
		{
			var trans = sInstance.FacilityDecoBox.transform.GetChild(i);

			if ( trans.name.Equals(name) )
			{
				result.Add(trans);
			}
		}

		return result;
	}

	//ループ回数が少ない場合はこっちを使おう
	public static List<ObjectManager> GetFacilityDecoTransforms3(ItemList item)
	{
		var result = new List<ObjectManager>();

		// FacilityDecoBox enumerates ObjectManager entries directly, so this matches on m_Item
		// rather than on object names.
		foreach ( var elem in sInstance.FacilityDecoBox )
		{
			if ( elem.m_Item == item )
			{
				result.Add(elem);
			}
		}
		return result;
	}

	public static List<Transform> GetFacilityDecoTransforms2()
	{
		var result = new List<Transform>();

		for (var i = 0; i < sInstance.FacilityDecoBox.transform.childCount; ++i)
		{
			var target = sInstance.FacilityDecoBox.transform.GetChild(i);
			if (target != null)
			{
				result.Add(target);
			}
		}

		return result;
	}

	public static int GetFacilityDecoCount()
	{
		return sInstance.FacilityDecoBox.transform.childCount;
	}

	public static int GetEaselCount()
	{
		// Returns the number of direct children under the easel transform.
		var	trans	=	sInstance.EaselTrans;
		return	trans.childCount;
	}

	public static int GetFieldEaselCount( ItemList item )
	{
		int	count	=	0;
		var	trans	=	sInstance.EaselTrans;

		for ( int i = 0 ; i < trans.childCount ; ++i )
		{
			Transform target = trans.GetChild( i );
			// A child counts when its name equals the enum member's name. For example, every child
			// named after the item's ToString() adds one.
			if ( target.name.Equals( item.ToString() ) )
			{
				++count;
			}
		}

		return	count;
	}

	// =================================================
	//! @name	            GetMissionBoardTransforms
	/**
	 * @brief					ミッション用の木札を取得
	 */
	public static IEnumerable<Transform> GetMissionBoardTransforms()
	{
		// Iterator methods run lazily, so sInstance and its box are read only when enumeration
		// begins, not when the method is called.
		foreach (Transform child in sInstance.MissionBoardBox.transform)
		{
			yield return child;
		}
	}
	// =================================================
	//! @name	            GetFlowerBookTransforms
	/**
	 * @brief					図鑑の部屋のオブジェ取得
	 */
	public static IEnumerable<Transform> GetFlowerBookTransforms()
	{
		foreach (Transform child in sInstance.FlowerDictionaryBox.transform)
		{
			yield return child;
		}
	}
	// =================================================
	//! @name	            GetAmuseTransforms
	/**
	 * @brief					アミューズオブジェから取得
	 */
	public static IEnumerable<Transform> GetAmuseTransforms()
	{
		foreach (Transform child in sInstance.AmuseBox.transform)
		{
			yield return child;
		}
	}
	// =================================================
	//! @name	            GetCatShopTransforms
	/**
	 * @brief					ねこショップから取得
	 */
	public static IEnumerable<Transform> GetCatShopTransforms()
	{
		foreach (Transform child in sInstance.m_CatShopBox.transform)
		{
			yield return child;
		}
	}
	// =================================================
	//! @name	            GetFacilityTransforms
	/**
	 * @brief					作業場から取得
	 */
	public static IEnumerable<ProcessingFacilityManager> GetFacilityTransforms()
	{
		// Returns the FacilityBox object itself as the sequence, with no copy taken, so callers
		// enumerate its live contents.
		return sInstance.FacilityBox;
	}

	public static IEnumerable<Transform> GetFacilityDecoTransforms()
	{
		foreach ( Transform child in sInstance.FacilityDecoBox.transform )
		{
			yield return child;
		}
	}

	public static IEnumerable<EventFacilityManager> GetEventFacilityTransforms()
	{
		return sInstance.EventFacilityBox;
	}
	// =================================================
	//! @name	            CreateFieldText.
	/**
	 * @brief					フィールドテキストを生成する.
	 */
	public void CreateFieldText( Transform hitObj ,string text, Color color, FieldText.IconType iconType )
	{
		// Destroys every existing field text first, so only the new text is meant to stay. Unity's
		// Destroy is deferred, so the old objects linger until the end of the frame.
		foreach ( Transform child in sInstance.m_GameTextBox.transform )
		{
			Destroy( child.gameObject );
		}
		var itseki = Instantiate( m_FieldText );
		itseki.transform.parent = sInstance.m_GameTextBox.transform;
		// The new text is placed at the hit object's position, shifted 100 units along negative z.
		itseki.transform.position = hitObj.position + new Vector3( 0, 0, -100 );
		itseki.GetComponent<FieldText>().SetParam(text,color,iconType, itseki.transform.position);
	}
	// =================================================
	//! @name	            FieldLoad.
	/**
	 * @brief					現在のフィールドに設置されているオブジェクトの距離キャンセルを解除する.
	 */
	public bool	FieldLoad(bool cancel, out int count, MapController.AREA area = MapController.AREA.NONE )
	{
		// count is always left at 0. With an empty field list the method returns false; otherwise
		// it clears the distance cancel on every listed object and returns true.
		count = 0;
		if( m_FieldList.Count <= 0 )
		{
			return false;
		}
		foreach( var obj in m_FieldList )
		{
			obj.ReqDistanceCancel(false);
		}

		return	true;
	}

	/// <summary>
	/// This is the first half of a two-step cat shop swap. It records the current shop in
	/// m_SwapCatShop, builds the replacement hidden at the same coordinate and position, and stores
	/// the new colour in save data. SwapCatShop must be called afterwards to remove the old shop
	/// and show the new one.
	/// </summary>
	private ObjectManager ReadySwapCatShop(ItemList newShop)
	{
		bool		flip = false;
		Vector2Int	coord = new Vector2Int();
		Vector3		pos = Vector3.zero;
		ObjectManager targetObject = null;

		//ねこショップオブジェ検索
		foreach ( var shop in GetCatShopTransforms() )
		{
			// The loop stops at the first child that has an ObjectManager. If none has one,
			// coordinate, flip and position keep their zero defaults.
			if ( shop == null )
			{
				continue;
			}
			m_SwapCatShop = shop.GetComponent<ObjectManager>();
			if ( m_SwapCatShop == null )
			{
				continue;
			}
			pos = m_SwapCatShop.transform.position;
			coord = m_SwapCatShop.m_Coord;
			flip = m_SwapCatShop.HasTurned;
			break;
		}

		targetObject = ItemReposit(newShop, flip, coord, false);

		if(targetObject != null)
		{
			// The replacement stays inactive until SwapCatShop runs, so the old and new shops are
			// not shown together.
			targetObject.gameObject.SetActive(false);
			MapController.sInstance.SetObjectType(targetObject.m_Coord, targetObject.EdgeLength(), (int)newShop, targetObject, string.Empty, ItemList.NONE);
			targetObject.transform.position = pos;
		}

		//セーブデータのねこショップの色を更新
		SaveDataModel_2	saveData	=	SaveDataManager.GetSaveData();
		// Only the four CATSHOP2 colour items change the saved colour; any other item leaves it
		// untouched.
		if(saveData != null && saveData.m_secondIslandData != null)
		{
			if(newShop == ItemList.CATSHOP2_RED)
				saveData.m_secondIslandData.catShopInfo.catShopColor = CatShopInfo.KIND.RED;
			if (newShop == ItemList.CATSHOP2_GREEN)
				saveData.m_secondIslandData.catShopInfo.catShopColor = CatShopInfo.KIND.GREEN;
			if (newShop == ItemList.CATSHOP2_BLUE)
				saveData.m_secondIslandData.catShopInfo.catShopColor = CatShopInfo.KIND.BLUE;
			if (newShop == ItemList.CATSHOP2_PINK)
				saveData.m_secondIslandData.catShopInfo.catShopColor = CatShopInfo.KIND.PINK;
		}

		return targetObject;
	}

	private void SwapCatShop(ItemList newShop ,ObjectManager newObj)
	{
		// When the new object is null, the old shop is kept and nothing else changes.
		if (newObj == null)
		{
			return;
		}

		if ( m_SwapCatShop != null )
		{
			// Destroys the shop recorded by ReadySwapCatShop and clears the field, so a second
			// call does not destroy it again.
			Destroy( m_SwapCatShop.gameObject );
			m_SwapCatShop = null;
		}
		
		TouchController.sInstance.CloseObjectMoveAssist();

		if(newObj != null)
		{
			newObj.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Replaces an object in a single step. The new item is created at the old object's coordinate,
	/// flip and position. The old object is destroyed only after creation succeeds, so a null
	/// result leaves the old object in place.
	/// </summary>
	public GameObject	SwapObject( ItemList _newItem, UnityEngine.Transform _oldObj )
	{
		ObjectManager	targetObject = null;
		ObjectManager srcObj = _oldObj.GetComponent<ObjectManager>();
		if ( srcObj == null )
		{
			return	null;
		}
		bool flip = srcObj.HasTurned;
		Vector2Int coord = srcObj.m_Coord;

		targetObject	=	ItemReposit( _newItem, flip , coord , false);

		if(targetObject != null)
		{
			targetObject.gameObject.SetActive(false);
			MapController.sInstance.SetObjectType(targetObject.m_Coord, targetObject.EdgeLength(), (int)_newItem, targetObject, string.Empty, ItemList.NONE);
			targetObject.transform.position = srcObj.transform.position;
			ObjectManager objm = targetObject.GetComponent<ObjectManager>();
			if(objm != null)
			{
				// SetOnMap is given null here, whereas ReadyUpgradeObject passes the item id.
				objm.SetOnMap( targetObject.m_Coord, null );
			}
		}

		if ( targetObject == null )
		{
			return	null;
		}

		Destroy( _oldObj.gameObject );
		TouchController.sInstance.CloseObjectMoveAssist();

		targetObject.gameObject.SetActive(true);

		return	targetObject.gameObject;
	}

	/// <summary>
	/// This is the first half of an upgrade. It creates the target item hidden, at the old object's
	/// coordinate, flip and position, and stamps it on the map with the item id as createId. It
	/// also resets its scale and registers it in the field list. The old object stays until
	/// UpgradeObject runs.
	/// </summary>
	public ObjectManager	ReadyUpgradeObject( ObjectManager targetObj, ItemList toObj )
	{
		bool flip = false;
		int createId = 0;
		Vector2Int coord = new Vector2Int();
		Vector3	pos = Vector3.zero;
		ObjectManager targetObject = null;

		//この場から情報取得
		pos = targetObj.transform.position;
		createId = (int)toObj;
		coord = targetObj.m_Coord;
		flip = targetObj.HasTurned;

		targetObject = ItemReposit(toObj, flip, coord, false);

		if(targetObject != null)
		{
			targetObject.gameObject.SetActive(false);
			MapController.sInstance.SetObjectType(targetObject.m_Coord, targetObject.EdgeLength(), (int)toObj, targetObject, string.Empty, ItemList.NONE);
			targetObject.SetOnMap( coord, createId );
			targetObject.SetDefaultScale();
			targetObject.transform.position = pos;
			AddFieldList(targetObject);
		}

		return targetObject;
	}

	/// <summary>
	/// This is the second half of an upgrade. It destroys the old object and activates the new one.
	/// If the new object carries an UpgradeEventManager, it initializes that manager from the old
	/// event state.
	/// </summary>
	public void UpgradeObject( ObjectManager oldObj, ObjectManager newObj, UpgradeEventManager manager)
	{
		if (newObj == null)
		{
			return;
		}

		if ( oldObj != null )
		{
			Destroy( oldObj.gameObject );
			// Setting oldObj to null clears only the local parameter, not the caller's reference.
			oldObj = null;
		}

		TouchController.sInstance.CloseObjectMoveAssist();

		if(newObj != null)
		{
			newObj.gameObject.SetActive(true);
		}

		var newEventManager = newObj.GetComponent<UpgradeEventManager>();
		if(newEventManager != null)
		{
			// The looked-up server event only decides which branch runs; the value handed on is
			// the old manager's model. Because IsActiveEvent is called first, manager must be
			// non-null whenever the new object has an UpgradeEventManager.
			var model = UpgradeEventModelExtentions.GetTargetEvent(EventController.sInstance.upgradeEvent, newEventManager.decoId);
			if(manager.IsActiveEvent() && model != null)
			{
				newEventManager.Initialize(manager.model);
			}
			else
			{
				newEventManager.Initialize(null);
			}
		}
	}

	public void		SetServerUpgradeEvent( List<UpgradeEventModel> model )
	{
		// Passes the same server list to every UpgradeEventManager directly under UpgradeEventBox,
		// skipping children that have none.
		foreach ( Transform upgradeBase in sInstance.UpgradeEventBox.transform )
		{
			var target = upgradeBase.GetComponent<UpgradeEventManager>();
			if ( target == null )
			{
				continue;
			}
			target.SetServerParam( model );
		}
	}

	public void	UpdateDynamicHit()
	{
		// Destroyed entries compare equal to null in Unity and are pruned here. Entries whose
		// dynamicHit is set are then updated.
		for ( int i = 0 ; i < m_DecoList.Count ; ++ i )
		{
			if ( m_DecoList[i] == null )
			{
				m_DecoList.RemoveAt( i );
				// Stepping i back makes the loop revisit the same index, which now holds the next
				// element. For example, with [A, null, B], removing at 1 brings B to index 1, and
				// the loop checks it next.
				-- i;
				continue;
			}
			if ( m_DecoList[i].dynamicHit )
			{
				m_DecoList[i].UpdateDynamicHit();
			}
		}
	}

	void AddFieldList( ObjectManager obj )
	{
		// Skips objects already in the list, so repeated registrations do not duplicate entries.
		if ( ! m_FieldList.Contains( obj ) )
		{
			m_FieldList.Add( obj );
		}
		if ( obj != null )
		{
			var deco	= obj.GetComponent<DecopartsManager>();
			// dynamicHit is read only when the object is added. A decoration whose flag turns on
			// later is not picked up here.
			if ( deco != null && deco.dynamicHit )
			{
				if ( ! m_DecoList.Contains( deco ) )
				{
					m_DecoList.Add( deco );
				}
			}
		}
	}


	/// <summary>
	/// 加工施設を取得（高速化）.
	/// </summary>
	/// <returns>キャッシュした加工施設の一覧.</returns>
	public static HashSet<ProcessingFacilityManager> GetAllProcessingFacility()
	{
		// The cache is reused when its size equals FacilityBox's child count and no entry has been
		// destroyed. Otherwise it is rebuilt from FacilityBox. The same static set is returned on
		// every call, so any changes a caller makes affect the cache.
		if ( m_CachedFacilityList.Count == GetFacilityCount() && ! m_CachedFacilityList.Any( c => c == null ) )
		{
		}else
		{
			m_CachedFacilityList.Clear();
			foreach ( var tw in sInstance.FacilityBox )
			{
				if ( ! m_CachedFacilityList.Contains( tw ) )
				{
					m_CachedFacilityList.Add( tw );
				}
			}
		}
		return m_CachedFacilityList;
	}



	/// <summary>
	/// 指定アイテムの情報を取得.
	/// </summary>
	public static FacilityDecoCsv.InnerClass GetFacilityDecoParam(ItemList item)
	{
		// Returns null when there is no controller instance, no parameter table, or no entry for
		// the item.
		if(sInstance == null)
		{
			return null;
		}

		if(sInstance.FacilityDecoParam == null)
		{
			return null;
		}

		var param = sInstance.FacilityDecoParam.GetParam(item);
		if(param == null)
		{
			return null;
		}

		return param;
	}

	/// <summary>
	/// 指定アイテムレベルの情報を取得.
	/// </summary>
	public static FacilityDecoCsv.LevelParam GetFacilityDecoLevelParam(ItemList item, int level)
	{
		// Returns null for unknown items; otherwise the result is whatever GetLevelParam yields
		// for that level.
		var param = GetFacilityDecoParam(item);
		if(param == null)
		{
			return null;
		}

		return param.GetLevelParam(level);
	}

	/// <summary>
	/// 足場設置家具がどのマップに設置されているか.
	/// </summary>
	public static MAP_TYPE GetFacilityDeco(ItemList item)
	{
		// Checks the first map's saved objects before the second's. If the first map's list is
		// missing, MAX is returned at once, without checking the second map.
		var objs = SaveDataManager.GetObjectList(MAP_TYPE.FIRST_MAP);
		if(objs == null)
		{
			return MAP_TYPE.MAX;
		}

		// ContainsValue scans the saved item ids, which are keyed by coordinate, so this is a
		// linear search.
		if(objs.ContainsValue((int)item))
		{
			return MAP_TYPE.FIRST_MAP;
		}

		objs = SaveDataManager.GetObjectList(MAP_TYPE.SECOND_MAP);
		if(objs == null)
		{
			return MAP_TYPE.MAX;
		}

		if(objs.ContainsValue((int)item))
		{
			return MAP_TYPE.SECOND_MAP;
		}

		return MAP_TYPE.MAX;
	}

	/// <summary>
	/// 足場設置家具の設置数.
	/// </summary>
	public static int GetFacilityDecoMainCount(ItemList item)
	{
		// Counts fixed instances on the current map by name. It adds at most one more if the other
		// island's save holds the item, because ContainsValue reports only whether it is present.
		// For example, 2 fixed here plus presence on the other island gives 3.
		int count = 0;
		var list = GetFacilityDecoTransforms( ItemNameCache.ToStringCache( item ) );
		if(list != null)
		{
			foreach(var elem in list)
			{
				var	manager	=	elem.GetComponent<ObjectManager>();
				if ( manager == null )
				{
					continue;
				}
				
				if(manager.IsFixed())
				{
					++count;
				}
			}
		}

		Dictionary<Vector2Int,int> objData = null;
		// On the first map the second map's save is read, and on the second map the reverse. On
		// neither map, only the local count is returned.
		if(PlayerController.sInstance.IsFirstMap())
		{
			objData = SaveDataManager.GetObjectList(MAP_TYPE.SECOND_MAP);
		}
		else if (PlayerController.sInstance.IsSecondMap())
		{
			objData = SaveDataManager.GetObjectList(MAP_TYPE.FIRST_MAP);
		}
		if(objData == null)
		{
			return count;
		}

		if(objData.ContainsValue((int)item))
		{
			++count;
		}

		return count;
	}

	/// <summary>
	/// 足場設置家具の設置状況.
	/// </summary>
	public static bool GetFacilityDecoMainCount2(ItemList item)
	{
		// True when at least one instance is counted on either island.
		if(GetFacilityDecoMainCount( item ) > 0)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// 足場設置家具の下に置けるアイテムの数.
	/// </summary>
	public static int GetFacilityDecoSubCount(ItemList item, bool limit = true)
	{
		// Counts placed sub-decorations of the item on the current map, then on the other island's
		// save. With limit set, the result is clamped to GetMaxLevel.
		var param = GetFacilityDecoParam(item);
		if(param == null)
		{
			return 0;
		}

		int count = 0;
		var equipments = param.GetSubDeco();
		for(int i = 0; i < equipments.Length; ++i)
		{
			if(equipments[i] == ItemList.NONE)
			{
				continue;
			}

			var list = GetFacilityDecoTransforms3( equipments[i] );
			if(list == null || list.Count <= 0)
			{
				continue;
			}

			foreach(var elem in list)
			{
				if(elem.IsFixed())
				{
					++count;
					// The check comes after the increment, so reaching the maximum does not return
					// early. Only exceeding it does, and the result is then exactly the maximum.
					// For example, with a max of 3, the fourth match returns 3.
					if(limit && count > param.GetMaxLevel())
					{
						return param.GetMaxLevel();
					}
				}else if ( TouchController.sInstance != null && TouchController.IsMovingMode() && ! TouchController.sInstance.GetPurchaseFlag() && ! TouchController.sInstance.GetRepositFlag() )
				{
					++count;
					if ( limit && count > param.GetMaxLevel() )
					{
						return param.GetMaxLevel();
					}
				}
			}
		}
		// Without a player instance, the other island's save is not counted.
		if ( PlayerController.sInstance == null )
		{
			return count;
		}
		Dictionary<Vector2Int, int> objData = null;
		if(PlayerController.sInstance.IsFirstMap())
		{
			objData = SaveDataManager.GetObjectList(MAP_TYPE.SECOND_MAP);
		}
		else if (PlayerController.sInstance.IsSecondMap())
		{
			objData = SaveDataManager.GetObjectList(MAP_TYPE.FIRST_MAP);
		}
		if(objData == null)
		{
			return count;
		}

		for(int i = 0; i < equipments.Length; ++i)
		{
			if(equipments[i] == ItemList.NONE)
			{
				continue;
			}

			// Unlike GetFacilityDecoMainCount, every saved coordinate holding the sub-decoration's
			// id adds one here.
			foreach(var elem in objData.Values)
			{
				if(elem == (int)equipments[i])
				{
					++count;
					if(limit && count > param.GetMaxLevel())
					{
						return param.GetMaxLevel();
					}
				}
			}
		}
		return count;
	}

	public static bool CheckAnotherIslandDeco(ItemList item)
	{
		// Returns false when there is no player, when the player is on neither map, or when the
		// other island's save list is missing. It returns true only when that list contains the
		// item.
		Dictionary<Vector2Int,int> objData = null;
		if(PlayerController.sInstance != null)
		{
			if(PlayerController.sInstance.IsFirstMap())
			{
				objData = SaveDataManager.GetObjectList(MAP_TYPE.SECOND_MAP);
			}
			else if(PlayerController.sInstance.IsSecondMap())
			{
				objData = SaveDataManager.GetObjectList(MAP_TYPE.FIRST_MAP);
			}
		}
		if(objData == null)
		{
			return false;
		}

		if(objData.ContainsValue((int)item))
		{
			return true;
		}

		return false;
	}

	#region 余韻を残すやつ

	/// <summary>
	/// Pairs an Action&lt;object&gt; with an object value held alongside it.
	/// </summary>
	private class LateAction
	{
		public Action<object> func;
		public System.Object argv;
	}

	#endregion

	/// <summary>
	/// A plain record of stacked placement data. Its defaults are null references, zero positions,
	/// Use set to false, and the enum default for Direction.
	/// </summary>
	public class Island2StackInfo
	{
		public ObjectManager		Obj			=	null;
		public DecopartsManager		Deco		=	null;
		public Vector2Int			PosInt		=	Vector2Int.zero;
		public Vector3				Pos			=	Vector3.zero;
		public bool					Use			=	false;
		public Character.DIRECTION	Direction;
	}
}
