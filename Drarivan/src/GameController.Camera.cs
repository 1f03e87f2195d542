/*
 * Moves the main camera to keep a tapped map object in view, and also holds item-table lookups,
 * tick-based time helpers, a debug level-up and the spawning of friend-island objects, all on the
 * shared static sInstance. For the camera, the static SetCameraPositionDiff first asks
 * IsMoveCameraPermitted about the object. It then turns the object's position into a target in
 * m_ToCameraPos and raises m_CameraMoveFlag. CameraMove and CameraSize step the cameras toward
 * m_ToCameraPos and m_ApproachCameraSize, and TouchCameraMoveReset stops both. The name and id
 * lookups depend on _InitializeItemTable having filled name2item and objectId2item first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public partial class GameController : MonoBehaviour
{
	/// <summary>
	/// Works in viewport space (0 to 1 across the screen). It raises the focus point by a height
	/// that depends on the object's diamond side. If that point falls outside a per-object box of
	/// limits, it picks a camera target that brings the point back just inside the box. The result
	/// is written into shared fields rather than returned: m_FocusObject, m_FromCameraPos,
	/// m_ToCameraPos, m_CameraMoveFlag and m_DiffCameraPosition.
	/// </summary>
	public static void SetCameraPositionDiff(Vector3 position,Transform hitObject){

		// A hit on an animal is redirected to the animal's parent, so the permission check, the
		// side lookup and the focus all use the enclosure and its position.
		AnimalManager animalManager = hitObject.GetComponent<AnimalManager>();
		if(animalManager != null){
			hitObject = (animalManager.m_Parent); 
			position  = hitObject.position;
		}
		// Returns before any shared field is touched, so a refused tap leaves the current focus
		// and camera target unchanged.
		if(!IsMoveCameraPermitted(hitObject)){
			return;
		}
		sInstance.m_FocusObject = hitObject;
		ObjectManager objectManager = hitObject.GetComponent<ObjectManager>();
		// The side comes from ObjectManager first, then from ExplorerManager. An object with
		// neither is logged and ignored, again before any camera state changes.
		int side = 0;
		if(objectManager != null){
			side = objectManager.m_SideDiamond;
		}else{
			ExplorerManager explorerManager	 = hitObject.GetComponent<ExplorerManager>();
			if(explorerManager != null){
				side = explorerManager.GetSideDiamond();
			}else{
				Debug.LogError("Invalid object specified. " + hitObject.name);
				return;
			}
		}
		
		// Height of the focus point above the object's position, chosen by side and sometimes by
		// name. For example, side 9 gives 6, but the RASCALEVENTHOUSE object on side 9 gives 10. A
		// side with no case is logged and keeps a height of 0.
		float up = 0.0f; // 注視点の高さ
		switch (side)
		{
		case 1:
			up = 2.0f;
		
			string[] names = { "APPLETREE",
							"BANANATREE",
							"CACAOTREE",
							"COCONUTTREE",
							"PEARTREE",
							"ALMONDTREE",
							"COFFEETREE" };
			
			// The names are compared against the enum's string form, so a renamed GameObject no
			// longer matches and falls back to the side's default height of 2.
			if(hitObject.name == ""+ ItemList.TREE1	||
			   hitObject.name == ""+ ItemList.TREE2	||
			   hitObject.name == ""+ ItemList.TREE3	)
			{ 
				up = 8.0f; 
			}
			else if(names.Contains(hitObject.name))
			{
				up = 5.0f; 
			}
			else if(hitObject.name == ItemList.TREEBIG5.ToString())
			{
				up = 4.0f;
			}
			break;
		case 4:
			up = 4.0f;
			break;
		case 9:
			up = 6.0f;
			if(hitObject.name == ItemList.RASCALEVENTHOUSE.ToString() )
			{
				up = 10.0f;
			}
			break;
		case 16:
			up = 8.0f;
			break;
		default:
			Debug.LogError("Invalid diamond side specified.");
			break;
		}
		position = new Vector3(position.x, position.y + up, position.z); 

		// 座標をビューポート座標系に変換する
		Vector2 viwport = Vector2.zero;
		// WorldToViewportPoint returns a Vector3, and assigning it to a Vector2 drops the depth.
		// Only the x and y viewport coordinates are used from here on.
		viwport = sInstance.m_MainCamera.WorldToViewportPoint(position);

		sInstance.m_CameraMoveRate  = 1.0f;
		sInstance.m_CameraMoveFlag = true;

		// 移動フラグを初期化
		bool isMoveX = false;
		bool isMoveZ = false;
		// ビューポート座標系で移動距離を出す
		float moveX = 0.0f;
		float moveZ = 0.0f;
		// The four limits bound the screen box the focus point must stay inside: left and right on
		// x, "up" and "derun" on y. Each branch below sets all four of them.
		float leftLimitPoint = 0.0f;
		float rightLimitPoint = 0.0f;
		float upLimitPoint = 0.0f;
		float derunLimitPoint = 0.0f;
		int   harvestCount;
		switch(side)
		{
		case 1:
			if(hitObject.name == "FIELD")
			{ 
				harvestCount = HarvestActiveCount();
				rightLimitPoint = 0.9f;
				derunLimitPoint = 0.2f;
				// The more harvest entries are active, the larger the left limit and the smaller
				// the up limit, which keeps the field further right and lower on screen. For
				// example, a count above the size-2 threshold gives left 0.5 and up 0.3.
				if( harvestCount <= HarvestPopUpHelper.ICON_POSITION_SIZE_1_COUNT){
					leftLimitPoint = 0.3f;
					upLimitPoint = 0.6f;
				}else if(harvestCount <= HarvestPopUpHelper.ICON_POSITION_SIZE_2_COUNT){
					leftLimitPoint = 0.4f;
					upLimitPoint = 0.4f;
				}else{
					leftLimitPoint = 0.5f;
					upLimitPoint = 0.3f;
				}
			}
			else if(hitObject.name == "FLOWERBED")
			{ 
				// The limits widen in the same three steps as the field branch, keyed on the
				// active flower-bed count (1–2, 3–5, 6–11). Any other count is logged and leaves
				// all four limits at 0.
				switch (GetActiveFlowerBedCount()) {
				case 1:	case 2:
					rightLimitPoint = 0.9f;
					leftLimitPoint = 0.3f;
					upLimitPoint = 0.6f;
					derunLimitPoint = 0.2f;
					break;
				case 3:	case 4:	case 5:
					rightLimitPoint = 0.9f;
					leftLimitPoint = 0.4f;
					upLimitPoint = 0.4f;
					derunLimitPoint = 0.2f;
					break;
				case 6:	case 7:	case 8:	case 9:	case 10: case 11:
					rightLimitPoint = 0.9f;
					leftLimitPoint = 0.5f;
					upLimitPoint = 0.3f;
					derunLimitPoint = 0.2f;
					break;
				default:
					Debug.Log("Invalid number specified.");
					break;
				}
			}
			else if(hitObject.name == ""+ ItemList.TREE1 ||
					hitObject.name == ""+ ItemList.TREE2 ||
					hitObject.name == ""+ ItemList.TREE3 ||
					
					hitObject.name == "APPLETREE"	||
					hitObject.name == "BANANATREE" ||	
					hitObject.name == "CACAOTREE" ||			
					hitObject.name == "COCONUTTREE"||
					hitObject.name == "PEARTREE" ||
					hitObject.name == "ALMONDTREE" ||
					hitObject.name == "COFFEETREE" )
			{
				rightLimitPoint = 0.8f;
				leftLimitPoint = 0.3f;
				upLimitPoint = 0.7f;
				derunLimitPoint = 0.3f;
			}
			else if(hitObject.name == ItemList.TREEBIG5.ToString()){
				rightLimitPoint = 0.9f;
				leftLimitPoint = 0.1f;
				upLimitPoint = 0.7f;
				derunLimitPoint = 0.3f;
			}
			else
			{
				rightLimitPoint = 0.9f;
				leftLimitPoint = 0.3f;
				upLimitPoint = 0.7f;
				derunLimitPoint = 0.2f;
			}
			break;
		case 4:
			rightLimitPoint = 0.9f;
			derunLimitPoint = 0.3f;
			leftLimitPoint = 0.1f;
			upLimitPoint = 0.7f;

			// Objects on side 4 or 9 that carry an EventBreedManager get a tighter left limit of
			// 0.4.
			if(hitObject.GetComponent<EventBreedManager>() != null){
				leftLimitPoint = 0.4f;
				upLimitPoint   = 0.5f;
			}
			break;
		case 9:
			rightLimitPoint = 0.8f;
			derunLimitPoint = 0.4f;
			leftLimitPoint = 0.2f;
			upLimitPoint = 0.7f;
			if(hitObject.GetComponent<EventBreedManager>() != null){
				leftLimitPoint  = 0.4f;
				upLimitPoint  = 0.7f;
			}
			break;
		case 16:
			rightLimitPoint = 0.7f;
			leftLimitPoint = 0.3f;
			upLimitPoint = 0.7f;
			derunLimitPoint = 0.5f;
			break;
		default:
			Debug.LogError("Invalid diamond side specified.");
			break;
		}
		// Processing facilities skip the limit box and are always moved to a fixed screen spot.
		// moveZ_2 grows with the zoom: at an orthographic size of 25 it is 0.2, at 12.5 it is 0.1.
		ProcessingFacilityManager processingFacilityManager = hitObject.GetComponent<ProcessingFacilityManager>();
		if(processingFacilityManager != null){
			float moveZ_2 = sInstance.m_MainCamera.orthographicSize / 25f * 0.2f;
			isMoveX = true;
			isMoveZ = true;
			// Centring the camera on viewport (vx - 0.2, vy + 0.4 - moveZ_2) puts the object at x
			// 0.7 and y 0.1 + moveZ_2. At size 25 that is y 0.3.
			moveX = viwport.x - 0.7f + 0.5f;
			moveZ = viwport.y - 0.1f - moveZ_2 + 0.5f;
		}else{
			if(viwport.x < leftLimitPoint)
			{
				// Each branch moves the camera by exactly the overshoot, so the point ends on the
				// limit it crossed. For example, left 0.3 with vx 0.1 gives moveX 0.3, which is a
				// shift of 0.2 to the left and leaves the point at 0.3. An axis inside its limits
				// keeps moveX or moveZ at 0 and its flag false.
				moveX = 0.5f - (leftLimitPoint - viwport.x);
				isMoveX = true;
			}
			else if(viwport.x > rightLimitPoint)
			{
				moveX = 0.5f + (viwport.x - rightLimitPoint);
				isMoveX = true;
			}
			if(viwport.y > upLimitPoint)
			{
				moveZ = 0.5f + (viwport.y - upLimitPoint);
				isMoveZ = true;
			}
			else if(viwport.y < derunLimitPoint)
			{
				moveZ = 0.5f - (derunLimitPoint - viwport.y);
				isMoveZ = true;
			}
		}
		// The new viewport point is the centre the camera should have. The Vector3 built here is
		// stored back into the Vector2, so the viewport z passed to ViewportToWorldPoint is 0.
		viwport = new Vector3(moveX, moveZ);

		// カメラの位置
		sInstance.m_FromCameraPos = sInstance.m_MainCamera.transform.position;
		sInstance.m_ToCameraPos	  = sInstance.m_MainCamera.ViewportToWorldPoint(viwport);

		// 移動量足し引き
		if(isMoveX || isMoveZ)
		{
			// An axis that needs no move keeps the camera's current coordinate, so a 0 in moveX or
			// moveZ never reaches the target. "z" here is the world y axis, and the camera's own
			// depth is kept unchanged.
			float x = isMoveX ? sInstance.m_ToCameraPos.x : sInstance.m_MainCamera.transform.position.x;
			float z = isMoveZ ? sInstance.m_ToCameraPos.y : sInstance.m_MainCamera.transform.position.y;
			sInstance.m_ToCameraPos = new Vector3(x,z,sInstance.m_MainCamera.transform.position.z);

			sInstance.m_CameraMoveFlag = true;
			// The difference is current position minus target. It is the zero vector whenever
			// neither axis needs to move.
			m_DiffCameraPosition = sInstance.m_MainCamera.transform.position - sInstance.m_ToCameraPos;
		}
		else
		{
			sInstance.m_CameraMoveFlag = false;
			m_DiffCameraPosition = Vector3.zero;
		}
		
		sInstance.m_CameraMoveRate  = 1.0f;
	}

	/// <summary>
	/// The checks run in a fixed order and the first one that decides wins. Objects matching none
	/// of the checks fall to the final false, so a new kind of tappable object needs its own check
	/// here.
	/// </summary>
	private static bool IsMoveCameraPermitted(Transform hitObj){

		bool ret = false;

		// These collider names are refused before any component checks, whatever components they
		// carry.
		switch (hitObj.name)
		{
		case "OverBridgeFieldCollider":
		case "BushCollider":
		case "Bg_Wavegradetion":
		case "TutorialCover":
			return false;
		}
		if (hitObj.GetComponent<ExtendFieldManager>() != null)
		{
			return false;
		}
		if (hitObj.GetComponent<BalloonAnimationManager>() != null)
		{
			return false;
		}

		// Fields, flower beds and explorers are allowed only in their NONE state. In any other
		// state they fall through to the later checks instead of being refused here.
		FieldManager fieldHittedManager = hitObj.GetComponent<FieldManager>();
		if (fieldHittedManager != null && fieldHittedManager.m_State == FieldManager.FieldState.NONE)
		{
			ret = true;
			return ret;
		}
		FlowerBedManager flowerHittedManager = hitObj.GetComponent<FlowerBedManager>();
		if (flowerHittedManager != null &&flowerHittedManager.m_GrowState == FlowerBedManager.GrowState.NONE)
		{
			ret = true;
			return ret;
		}
		ExplorerManager explorerHittedManager =hitObj.GetComponent<ExplorerManager>();
		if (explorerHittedManager != null && explorerHittedManager.m_ExplorerState == ExplorerManager.ExplorerState.NONE)
		{
			ret = true;
			return ret;
		}
		// A processing facility is refused unless it is wrapping and has at least one completed
		// item. Even when it passes, it only falls through, and permission still depends on a
		// later check returning true.
		ProcessingFacilityManager processingFacilityManager = hitObj.GetComponent<ProcessingFacilityManager>();
		if (processingFacilityManager != null)
		{
			if (processingFacilityManager.IsWrapping() == false ||
				processingFacilityManager.GetCompletionItemCount() == 0)
			{
				ret = false;
				return ret;
			}

		}
		// Event facilities are refused while they hold no completed items. Otherwise they fall
		// through like processing facilities.
		EventFacilityManager eventFacilityManager = hitObj.GetComponent<EventFacilityManager>();
		if (eventFacilityManager != null)
		{
			if (eventFacilityManager.GetCompletionItemCount() == 0)
			{
				ret = false;
				return ret;
			}
		}
		// A breed event is allowed only when it is breedable, has no completed item and is not
		// breeding.
		EventBreedManager eventBreedManager = hitObj.GetComponent<EventBreedManager>();
		if (eventBreedManager != null)
		{
			if (eventBreedManager.IsBreedable() && (eventBreedManager.HasCompletionItem() == false) && (eventBreedManager.IsBreeding() == false))
			{
				ret = true;
				return ret;
			}
		}
		// Animal houses are allowed when nothing is completed and not every active animal is
		// growing.
		DomesticAnimalManager dam = hitObj.GetComponent<DomesticAnimalManager>();
		if (dam != null)
		{
			if (dam.GetCompletionItemCount() == 0)
			{
				if (dam.ActiveAnimalAllGrowing() == false)
				{
					ret = true;
					return ret;
				}
			}
		}
		// Animals decide outright in both directions, so no later check is reached for them.
		AnimalManager animalManager = hitObj.GetComponent<AnimalManager>();
		if (animalManager != null)
		{
			if(animalManager.m_State == AnimalManager.AnimalState.NONE)
			{
				ret = true;
				return ret;
			}
			else
			{
				ret = false;
				return ret;
			}
		}

		//小さな実っている木の処理
		FruitManager fruitObject = hitObj.GetComponent<FruitManager>();
		if(fruitObject != null)
		{
			// Fruit is judged by the TreeManager on its parent transform. A tree in NONE or WAIT
			// allows the move.
			TreeManager objectManager = fruitObject.transform.parent.GetComponent<TreeManager>();
			if(objectManager != null)
			{
				if( objectManager.m_State == TreeManager.TreeState.NONE || 
					objectManager.m_State == TreeManager.TreeState.WAIT)
				{
					ret =  true;
					return ret;
				}
			}
		}


		TreeManager treeObject = hitObj.GetComponent<TreeManager>();
		if(treeObject != null)
		{
			if( treeObject.m_State == TreeManager.TreeState.NONE || 
				treeObject.m_State == TreeManager.TreeState.WAIT)
			{
				ret =  true;
				return ret;
			}
		}

		// Obstacle trees and rocks are always allowed, whatever their state.
		ObstacleTreeManager obstacleTreeObject = hitObj.GetComponent<ObstacleTreeManager>();
		if(obstacleTreeObject != null){
			ret = true;
			return ret;
		}

		RockManager rockObject = hitObj.GetComponent<RockManager>();
		if(rockObject != null){
			ret = true;
			return ret;
		}

		return ret;
	}

	/// <summary>
	/// Unlike SetCameraPositionDiff, this runs no permission check and uses no limit box. The
	/// offsets double the point's distance from (0.8, 0.2): with the point at (0.5, 0.5) the centre
	/// becomes (0.2, 0.8). It raises m_CameraSizeFlag and leaves m_CameraMoveFlag as it is.
	/// </summary>
	public static void SetCameraMoveOrder(Vector3 position ,Transform hitObject){

		sInstance.m_FocusObject = hitObject;

		// 座標をビューポート座標系に変換する
		Vector2 viwport = Vector2.zero;
		viwport = sInstance.m_MainCamera.WorldToViewportPoint(position);

		// ビューポート座標系で移動距離を出す
		float moveX = viwport.x - 0.8f;
		float moveZ = viwport.y - 0.2f;

		// ビューポート座標系のベクトルを出す
		float x = viwport.x + moveX;
		float z = viwport.y + moveZ;

		// Rounds each coordinate to one decimal place, for example 0.47 to 0.5. Mathf.Round sends
		// exact .5 cases to the even integer.
		x = Mathf.Round(x * 10) / 10;
		z = Mathf.Round(z * 10) / 10;

		viwport = new Vector3(x, z);

		// カメラの位置セット
		sInstance.m_FromCameraPos = sInstance.m_MainCamera.transform.position;
		sInstance.m_ToCameraPos	  = sInstance.m_MainCamera.ViewportToWorldPoint(viwport);

		// カメラを動かすフラグ
		sInstance.m_CameraSizeFlag = true;
	}
	/// <summary>
	/// Each call moves the camera a fraction m_CameraMoveDeltaTime of the remaining distance. Lerp
	/// clamps t to 0–1, so 0 leaves it in place and 1 snaps it onto m_ToCameraPos.
	/// </summary>
	private void CameraMove()
	{
		sInstance.m_MainCamera.transform.position = Vector3.Lerp(sInstance.m_MainCamera.transform.position, sInstance.m_ToCameraPos, m_CameraMoveDeltaTime);
	}
	/// <summary>
	/// The main camera and the touch-assist camera are interpolated with the same target and the
	/// same t, so their orthographic sizes stay matched.
	/// </summary>
	private void CameraSize(){
		sInstance.m_MainCamera.orthographicSize = Mathf.Lerp(sInstance.m_MainCamera.orthographicSize,m_ApproachCameraSize,m_CameraSizeDeltaTime);
		sInstance.m_TouchController.m_TouchAssistCamera.orthographicSize = Mathf.Lerp (
			sInstance.m_TouchController.m_TouchAssistCamera.orthographicSize, 
			m_ApproachCameraSize,
			m_CameraSizeDeltaTime);
	}




	/// <summary>
	/// This instance overload only sets the target and the flag. It leaves m_FromCameraPos and
	/// m_DiffCameraPosition unchanged, unlike the static overload.
	/// </summary>
	public void SetCameraPositionDiff(Vector3 toPosition)
	{
		m_CameraMoveFlag = true;
		m_ToCameraPos = toPosition;
	}
	/// <summary>
	/// Sets only the size target and the flag. The step fraction m_CameraSizeDeltaTime is not
	/// changed here.
	/// </summary>
	public void SetCameraSize(float toSize)
	{
		m_CameraSizeFlag = true;
		m_ApproachCameraSize = toSize;
	}


	/// <summary>
	/// Clears both flags and zeroes both step fractions, so a later CameraMove or CameraSize call
	/// with t 0 leaves the camera unchanged.
	/// </summary>
	public static void TouchCameraMoveReset(){
		sInstance.m_CameraSizeFlag = false;
		sInstance.m_CameraSizeDeltaTime = 0.0f;
		
		sInstance.m_CameraMoveFlag = false;
		sInstance.m_CameraMoveDeltaTime = 0.0f;
	}
	
	// DEBUG:
	/// <summary>
	/// 開発者用の機能でレベルをアップさせるよ。
	/// </summary>
	/// <param name="level">何レベル上げるかね</param>
	public static void DeBugAddLevel(int level)
	{
		// 初期化
		LevelController levelController 	= sInstance.m_LevelController;
		// addShopItemCount and unlockItemList are filled in the loop below.
		ItemListParam 	itemListParam		= sInstance.m_ItemList;
		int				addShopItemCount 	= 0;
		List<ItemList> 	unlockItemList		= new List<ItemList>();	

		// The thresholds use the level the player will reach, current plus level, so a jump past 2
		// or 5 also opens the shop and order-line buttons.
		if (PlayerController.GetLevel() + level >= 2) {
			//ショップボタンを出しちゃう
			TutorialController.ButtonFlag1 = false;
			TutorialController.sInstance.ActiveShopButton();
		}

		if (PlayerController.GetLevel() + level >= 5) {
			//ラインボタンを出しちゃう
			TutorialController.IsOrderLineButtonLock = false;
			TutorialController.sInstance.ActiveOrderLineButton();
		}
		
		// ディベロパー用の機能で、レベルアップした時の処理と同等の処理を行う
		for(int i = PlayerController.GetLevel() + 1; i < PlayerController.GetLevel() + level; i++ ) {
			// アイテムのアンロック
			if (levelController.Param[i].LevelUnLockItem_0 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemListParam.Param[(int)levelController.Param[i].LevelUnLockItem_0].FunctionType) == true)
			{
				// The loop covers levels current+1 up to current+level-1. For example, level 5
				// with an add of 3 processes level rows 6 and 7. Each of the six unlock slots in a
				// row gets the same treatment, and only when the item is not NONE and its function
				// is unlocked.
				unlockItemList.Add(levelController.Param[i].LevelUnLockItem_0);

				// The item count is granted only when the row's count is positive.
				if (0 < levelController.Param[i].LevelUnLockItemCount_0)
				{
					PlayerController.AddItemCount(levelController.Param[i].LevelUnLockItem_0, levelController.Param[i].LevelUnLockItemCount_0);	
				}
				// Only items whose ShopType is neither NONE nor CROP are registered in the shop,
				// order and colour-variation lists.
				if (	itemListParam.Param[(int)levelController.Param[i].LevelUnLockItem_0].ShopType != ShopType.NONE && 
				    	itemListParam.Param[(int)levelController.Param[i].LevelUnLockItem_0].ShopType != ShopType.CROP ) {
					addShopItemCount ++;
		// NEWオーダーに防具追加
					PlayerController.AddNewShopItemList(levelController.Param[i].LevelUnLockItem_0);
					//NEW WANTにデータ追加
					PlayerController.AddShopLineItemList(levelController.Param[i].LevelUnLockItem_0);	

					//Color Variation のデータ作成
					PlayerController.ColorVariationDecoAdd(levelController.Param[i].LevelUnLockItem_0);

				}
			}
			
			//アイテムのアンロック
			if (levelController.Param[i].LevelUnLockItem_1 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemListParam.Param[(int)levelController.Param[i].LevelUnLockItem_1].FunctionType) == true)
			{
				unlockItemList.Add(levelController.Param[i].LevelUnLockItem_1);

				if (0 < levelController.Param[i].LevelUnLockItemCount_1)
				{
					PlayerController.AddItemCount(levelController.Param[i].LevelUnLockItem_1, levelController.Param[i].LevelUnLockItemCount_1);	
				}
				if (	itemListParam.Param[(int)levelController.Param[i].LevelUnLockItem_1].ShopType != ShopType.NONE && 
				    	itemListParam.Param[(int)levelController.Param[i].LevelUnLockItem_1].ShopType != ShopType.CROP ) {
					addShopItemCount ++;
		// NEWオーダーに防具追加
					PlayerController.AddNewShopItemList(levelController.Param[i].LevelUnLockItem_1);
					//NEW WANTにデータ追加
					PlayerController.AddShopLineItemList(levelController.Param[i].LevelUnLockItem_1);

					//Color Variation のデータ作成
					PlayerController.ColorVariationDecoAdd(levelController.Param[i].LevelUnLockItem_1);
				}
			}
			
			//アイテムのアンロック
			if (levelController.Param[i].LevelUnLockItem_2 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemListParam.Param[(int)levelController.Param[i].LevelUnLockItem_2].FunctionType) == true)
			{
				unlockItemList.Add(levelController.Param[i].LevelUnLockItem_2);

				if (0 < levelController.Param[i].LevelUnLockItemCount_2)
				{
					PlayerController.AddItemCount(levelController.Param[i].LevelUnLockItem_2, levelController.Param[i].LevelUnLockItemCount_2);	
				}
				if (	itemListParam.Param[(int)levelController.Param[i].LevelUnLockItem_2].ShopType != ShopType.NONE && 
				    	itemListParam.Param[(int)levelController.Param[i].LevelUnLockItem_2].ShopType != ShopType.CROP ) {
					addShopItemCount ++;
		// NEWオーダーに防具追加
					PlayerController.AddNewShopItemList(levelController.Param[i].LevelUnLockItem_2);
					//NEW WANTにデータ追加
					PlayerController.AddShopLineItemList(levelController.Param[i].LevelUnLockItem_2);

					//Color Variation のデータ作成
					PlayerController.ColorVariationDecoAdd(levelController.Param[i].LevelUnLockItem_2);

				}
			}
			
			//アイテムのアンロック
			if (levelController.Param[i].LevelUnLockItem_3 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemListParam.Param[(int)levelController.Param[i].LevelUnLockItem_3].FunctionType) == true)
			{
				unlockItemList.Add(levelController.Param[i].LevelUnLockItem_3);

				if (0 < levelController.Param[i].LevelUnLockItemCount_3)
				{
					PlayerController.AddItemCount(levelController.Param[i].LevelUnLockItem_3, levelController.Param[i].LevelUnLockItemCount_3);	
				}
				if (	itemListParam.Param[(int)levelController.Param[i].LevelUnLockItem_3].ShopType != ShopType.NONE && 
				    	itemListParam.Param[(int)levelController.Param[i].LevelUnLockItem_3].ShopType != ShopType.CROP ) {
					addShopItemCount ++;
		// NEWオーダーに防具追加
					PlayerController.AddNewShopItemList(levelController.Param[i].LevelUnLockItem_3);
					//NEW WANTにデータ追加
					PlayerController.AddShopLineItemList(levelController.Param[i].LevelUnLockItem_3);

					//Color Variation のデータ作成
					PlayerController.ColorVariationDecoAdd(levelController.Param[i].LevelUnLockItem_3);
				}
			}
			
			//アイテムのアンロック
			if (levelController.Param[i].LevelUnLockItem_4 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemListParam.Param[(int)levelController.Param[i].LevelUnLockItem_4].FunctionType) == true)
			{
				unlockItemList.Add(levelController.Param[i].LevelUnLockItem_4);

				if (0 < levelController.Param[i].LevelUnLockItemCount_4)
				{
					PlayerController.AddItemCount(levelController.Param[i].LevelUnLockItem_4, levelController.Param[i].LevelUnLockItemCount_4);	
				}
				if (	itemListParam.Param[(int)levelController.Param[i].LevelUnLockItem_4].ShopType != ShopType.NONE && 
				    	itemListParam.Param[(int)levelController.Param[i].LevelUnLockItem_4].ShopType != ShopType.CROP ) {
					addShopItemCount ++;
		// NEWオーダーに防具追加
					PlayerController.AddNewShopItemList(levelController.Param[i].LevelUnLockItem_4);
					//NEW WANTにデータ追加
					PlayerController.AddShopLineItemList(levelController.Param[i].LevelUnLockItem_4);

					//Color Variation のデータ作成
					PlayerController.ColorVariationDecoAdd(levelController.Param[i].LevelUnLockItem_4);

				}
			}
			
			//アイテムのアンロック
			if (levelController.Param[i].LevelUnLockItem_5 != ItemList.NONE && FunctionController.I.IsFunctionUnlocked(itemListParam.Param[(int)levelController.Param[i].LevelUnLockItem_5].FunctionType) == true)
			{
				unlockItemList.Add(levelController.Param[i].LevelUnLockItem_5);

				if (0 < levelController.Param[i].LevelUnLockItemCount_5)
				{
					PlayerController.AddItemCount(levelController.Param[i].LevelUnLockItem_5, levelController.Param[i].LevelUnLockItemCount_5);	
				}
				if (	itemListParam.Param[(int)levelController.Param[i].LevelUnLockItem_5].ShopType != ShopType.NONE && 
				    	itemListParam.Param[(int)levelController.Param[i].LevelUnLockItem_5].ShopType != ShopType.CROP ) {
					addShopItemCount ++;
		// NEWオーダーに防具追加
					PlayerController.AddNewShopItemList(levelController.Param[i].LevelUnLockItem_5);
					//NEW WANTにデータ追加
					PlayerController.AddShopLineItemList(levelController.Param[i].LevelUnLockItem_5);

					//Color Variation のデータ作成
					PlayerController.ColorVariationDecoAdd(levelController.Param[i].LevelUnLockItem_5);
				}
			}
		}
		
		// レベルアップの時はここでやることは終了
		PlayerController.sInstance.m_Level =  PlayerController.GetLevel() + level - 1;
		// Together with the line above, this sets both levels to current+level-1 before AddLevel
		// and AddDummyLevel run. With 5 and an add of 3, both levels are set to 7.
		PlayerController.sInstance.m_DummyLevel =  PlayerController.GetDummyLevel() + level - 1;

		PlayerController.AddLevel();
		PlayerController.AddDummyLevel();
	}
	
	/// <summary>
	///	指定したアイテムの数を田畑、施設の探索数を数える
	/// </summary>
	/// <param name="item"> アイテム名 </param>
	/// <returns> 指定したアイテムの数</returns>
	public static int GetFieldItemCount(ItemList item)
	{
		// Sums up to three sources for one item: fields growing it, valuable trees bearing it, and
		// active animals in the matching house. An item matching none of them returns 0.
		ItemListParam itemListParam = sInstance.m_ItemList;
		
		// 指定したアイテムの数
		int itemCount = 0;

		// ElementAtOrDefault returns null for an out-of-range id, which gets logged with the table
		// length. The ShopType check below indexes the table directly.
		ItemListParam.InnerClass itemParam = itemListParam.Param.ElementAtOrDefault ((int)item);
		if (null == itemParam) 
		{
			Debug.LogError (  item + " int:" + (int)item + " length:" + itemListParam.Param.Length  );
		}

		// Fields are searched only for items whose ShopType is CROP. Fields in NONE are not counted.
		if (itemListParam.Param[(int)item].ShopType == ShopType.CROP) {

			// 田畑を検索
			foreach (FieldManager  field in sInstance.FieldBox) {
				// A field counts when it is in any state other than NONE and its m_GrowItem is the
				// item.
				if (field.m_State != FieldManager.FieldState.NONE && field.m_GrowItem == item) {
					itemCount++;
				}
			}
		}

		// 実のなる木を検索
		if(item == ItemList.BANANA || item == ItemList.APPLE || item == ItemList.CACAO || item == ItemList.COCONUT || item == ItemList.PEAR) {
			// Only the five fruit items look under the "ValuableTreeBox" child of m_Game. If that
			// child is absent, this source adds 0.
			Transform treeBox = sInstance.m_Game.transform.FindChild("ValuableTreeBox");
			if(treeBox != null) {
				foreach(Transform trans in treeBox) {
					TreeManager manager = trans.GetComponent<TreeManager>();
					if(manager != null) {
						// Trees in DIE or NONE are excluded. The tree's m_GrowItem is cast to
						// ItemList before the comparison.
						if(manager.m_State != TreeManager.TreeState.DIE && 
						   manager.m_State != TreeManager.TreeState.NONE && 
						   (ItemList)manager.m_GrowItem == item) {
							itemCount++;
						}
					}
				}
			}
		}

		// 施設を検索する
		if(item == ItemList.CHICKEN || item == ItemList.BEE || item == ItemList.COW || item == ItemList.PIG) {
			// 探す動物小屋を書き込む
			string searchHouse = string.Empty;
			// 探す子名前を書き込む
			string searchChildName = string.Empty;
			
			// Maps each animal to the name of its house container and the path, under that
			// container, of the object whose children are counted.
			switch(item) {
			case ItemList.CHICKEN:
				searchHouse = "ChickenCoopBox";
				searchChildName = "CHICKENCOOP/GameObject";
				break;
			case ItemList.BEE:
				searchHouse = "ApiaryBox";
				searchChildName = "APIARY/GameObject";
				break;
			case ItemList.COW:
				searchHouse = "CowPastureBox";
				searchChildName = "COWPASTURE/GameObject";
				break;
			case ItemList.PIG:
				searchHouse = "PigPenBox";
				searchChildName = "PIGPEN/GameObject";
				break;
			}
			
			// Every direct child of m_Game with the matching name is searched, so two containers
			// with the same name both add to the count.
			foreach (Transform trans in sInstance.m_Game.transform) {
				if(trans.name == searchHouse) {
					Transform childObject = trans.FindChild (searchChildName);
					if (childObject != null) {
						foreach (Transform childTrans in childObject) {
							// activeSelf reads each animal's own active flag, not whether its
							// parents are active.
							if(childTrans.gameObject.activeSelf) {
								itemCount++;
							}
						}
					}
				}
			}
		}
		
		return itemCount;
	}
	
	/// <summary>
	/// パラメータを基にGameの直下オブジェクトである、箱系のTransformを取得する
	/// </summary>
	/// <returns> Gameの直下オブジェクトである、小屋の箱系のTransform</returns>
	/// <param name="boxItem"> 探す小屋のパラメータ</param>
	public Transform GetAnimalBoxTransform(ItemList boxItem)
	{
		// 探す動物小屋を書き込む
		string searchHouse;
		// Any item other than the four house items returns null without searching.
		switch(boxItem) {
		case ItemList.CHICKENCOOP:
			searchHouse = "ChickenCoopBox";
			break;
		case ItemList.APIARY:
			searchHouse = "ApiaryBox";
			break;
		case ItemList.COWPASTURE:
			searchHouse = "CowPastureBox";
			break;
		case ItemList.PIGPEN:
			searchHouse = "PigPenBox";
			break;
		default:
			return null;
		}
		
		// Returns the first direct child of m_Game with the name, or null when there is none.
		foreach (Transform trans in sInstance.m_Game.transform) {
			if(trans.name == searchHouse) {
				return trans;
			}
		}
		
		return null;
	}


	/// <summary>
	///	指定したアイテムのパラメータを取得する
	/// </summary>
	/// <param name="item"> アイテム名 </param>
	/// <returns> 指定したアイテムのパラメータ</returns>
	/// 
	public static ItemListParam.InnerClass GetItemParam(ItemList item)
	{
		// Ids outside 0 up to 3899 return null instead of indexing the table.
		if ( (int)item < 0 || 3900 <= (int)item)
		{
			return null;
		}

		return 	sInstance.m_ItemList.Param[(int)item];
	}

	public static ItemListParam.InnerClass GetItemParam(string name)
	{
		// GetItemNameByName logs and returns NONE for an unregistered name, so an unknown name
		// gives null here.
		ItemList item = GetItemNameByName (name);

		if (ItemList.NONE == item) {
			return null;
		}
		
		return 	GetItemParam(item);
	}

	public static ItemListParam.InnerClass GetItemParamByObjectId(int id)
	{
		// An unknown id falls back to the entry registered under object id 0.
		if (sInstance.objectId2item.ContainsKey(id))
		{	
			return sInstance.objectId2item[ id ];
		}
		return sInstance.objectId2item[ 0 ];
	}

	public static int GetEnumCountByObjectId(int id)
	{
		// Looks up the id without a ContainsKey check and returns the entry's ObjectName as its
		// integer value.
		return (int)sInstance.objectId2item[ id ].ObjectName;
	}

	/// <summary>
	/// Items the table.
	/// </summary>
	private void _InitializeItemTable()
	{
		// Every row is registered twice, by ObjectName text and by ObjectId. Because rows are
		// inserted with Add, names and ids must be distinct, and the tables must be empty when
		// this runs.
		foreach(ItemListParam.InnerClass inc in this.m_ItemList.Param)
		{
			name2item.Add(inc.ObjectName.ToString(), inc);
			objectId2item.Add (inc.ObjectId, inc);
		}
	}

	private void _InitializeOrderListIsland2()
	{
		// The static Initialize flag on the OrderListIsland2 type means Init runs once, no matter
		// how many controllers reach this point.
		if (m_OrderListIsland2 != null && !global::OrderListIsland2.Initialize) {
			m_OrderListIsland2.Init ();
			global::OrderListIsland2.Initialize = true;
		}
	}

	public static bool IsExistItem(string name)
	{
		return sInstance.name2item.ContainsKey(name);
	}

	public static bool TryGetItemByName(string name, out ItemListParam.InnerClass item)
	{
		return sInstance.name2item.TryGetValue(name, out item);
	}

	/// <summary>
	/// 名前とともに登録されている品物を返す
	/// </summary>
	public static ItemList GetItemNameByName(string name)
	{
		ItemListParam.InnerClass item = null;
		// The lookup key is the exact ObjectName text as registered in _InitializeItemTable.
		if (!sInstance.name2item.TryGetValue (name, out item)) {
			Debug.LogError ("Not Registry Accessory " + name);
			return ItemList.NONE;
		}
		return item.ObjectName;
	}

	public static List<ItemListParam.InnerClass> GetItemsByShopType(ShopType type)
	{
		
		// Builds a new list on each call, in the dictionary's enumeration order. It is empty when
		// no item has the type.
		return sInstance.name2item
			.Where(c => c.Value.ShopType == type)
			.Select(c => c.Value)
			.ToList<ItemListParam.InnerClass>();
	}

	/// <summary>
	/// ゲーム時間(内部時間＝日本時間のクトン互換)
	/// </summary>
	/// <returns>現在時刻</returns>
	public static long GetNowTime()
	{
		// Uses DateTime.Now, the device's local clock, in ticks of 100 ns (10,000,000 per second).
		// A change of clock or time zone shifts every result built from it.
		long time = System.DateTime.Now.Ticks;
		return time;
	}
	
	/// <summary>
	/// 現在時刻と設定された時刻との差
	/// </summary>
	/// <param name="time">アプリ上部演算値</param>
	/// <returns>現在時刻と設定された時刻との差</returns>
	public static long GetDiffTime(long time)
	{
		// Converts the tick difference to whole seconds by integer division, which truncates
		// toward zero. A stored time 25,000,000 ticks ago gives 2.
		long now_time = GetNowTime();
		
		//３．ミリ秒以下は無視して、秒で計算
		long work = (now_time - time) / 10000000L;
		
		return work;
	}
	
	/// <summary>
	/// 現在時刻から指定秒数後の時刻
	/// </summary>
	/// <param name="time">秒数</param>
	/// <returns>現在時刻から指定秒数後の時刻</returns>
	public static long GetAfterTime(long time)
	{
		// Converts seconds to ticks (×10,000,000) before adding. For example, 90 seconds adds
		// 900,000,000 ticks to now.
		long now_time = GetNowTime();
		
		// 秒×1000L*1000L*10L
		long work = now_time + (time * 1000L * 1000L * 10L );
		
		return work;
	}
	
	/// <summary>
	/// 現在時刻から指定秒数後の時刻
	/// </summary>
	/// <param name="time">秒数</param>
	/// <returns>現在時刻から指定秒数後の時刻</returns>
	public static long GetAfterTime(float time)
	{
		// The float overload allows fractional seconds. 1.5 adds 15,000,000 ticks, and the cast to
		// long drops any part of a tick.
		long now_time = GetNowTime();
		
		// 秒×1000L*1000L*10L
		long work = (now_time + (long)(time * (1000L * 1000L * 10L) ));
		
		return work;
	}
	

// WatchController.csから移動
	/// <summary>
	/// ルビー数字で残り時間をスキップ出来るSTONEの必要数
	/// </summary>
	/// <param name="time">残り時間（秒）</param>
	/// <returns>必要なRUBY数</returns>
	public static int getShortageRubyCount(long time)
	{
		// 秒数
		if (time <= 60L) {
			return 1;
		}

		// Beyond one minute, the cost is round(sqrt(5 × whole minutes + 20) / 5). 3600 seconds
		// gives 60 minutes, sqrt(320) = 17.89, then 3.58, which rounds to 4. 61 seconds gives
		// sqrt(25) / 5 = 1. Math.Round sends exact halves to the even number.
		return (int) System.Math.Round((double)(Mathf.Sqrt((float)(5L * (time / 60L) + 20L)) / 5f));
	}
// ↑WatchController.cs

	// 時間をコンバートする
	public string ConvertTimer(int second)
	{
		// Zero-pads values below 10 to two digits, so 5 becomes "05" and 12 stays "12".
		System.Converter<int, string> nConvert = (int num) => (num >= 10) ? num.ToString() : "0" + num.ToString();

		// 時間 5630秒 93分 01時間33分50秒
		int min = second / 60; // 分
		
		// Under a minute gives "00:ss" and under an hour gives "mm:ss". For example, 45 gives
		// "00:45" and 125 gives "02:05".
		if (second < 60)
		{
			return "00:" + nConvert(second);
		}else if (second < 3600){
			// 1時間未満
			return nConvert(min) + ":" + nConvert(second - 60 * min);
		}	
		
		// 5630 seconds gives min 93, hour 1, min 33 and second 50, so "01:33:50". Hours are not
		// wrapped at 24.
		int hour = min / 60; // 時間
		min = min - (60 * hour); // 分
		second = second - (3600 * hour) - (60 * min );
		
		// 普通はこの処理に来るはず、時分秒で書く
		return nConvert(hour) + ":" + nConvert(min) + ":" + nConvert(second);
	}

	private void CreateFriendObj()
	{
		// A null sub-data object or event list skips the event items but not the cat-food and
		// flower-seed steps below.
		if (FriendIslandController.s_subData != null)
		{
			List<string> eventList = FriendIslandController.s_subData.eventList;
			if (eventList != null)
				foreach (string eventType in eventList)
				{	
					CreateFriendIslandItem(eventType);
				}
		}

		if (FriendIslandController.IsCatFood)
			CreateCatFood();

		if (FriendIslandController.IsButterfly)
			CreateFlowerSeed();
	}

	private void CreateCatFood()
	{	
		List <Vector2Int> 	coordlist = MapController.sInstance.GetTransientPuttableCoords(false);

		if (coordlist.Count <= 0)
			return;

		// Random.Range with integer bounds excludes the maximum, so any index from 0 to Count-1
		// can be picked.
		Vector2Int coord = coordlist[UnityEngine.Random.Range(0, coordlist.Count)];

		GameObject catFood = GameObject.Instantiate(m_CatFood);
		catFood.transform.parent = m_StarRockBox.transform; //shagai no basho
		// Stripping "(Clone)" gives the spawned object its prefab's name, which matters wherever
		// objects are matched by name.
		catFood.transform.name = catFood.transform.name.Replace("(Clone)", string.Empty);

		ObjectManager objectManager = catFood.GetComponent<ObjectManager>();
		// The object is placed on the map first, and the puttable coordinates are refreshed
		// afterwards, so a later pick does not reuse this cell.
		objectManager.SetOnMap(coord, 234);
		MapController.sInstance.SetTransientPuttableCoords();
	}

}
