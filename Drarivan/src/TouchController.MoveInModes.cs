/*
 * Handles per-frame touch input for three room modes: put-away (storage reform), friend island and
 * fishing. Each of the three mode handlers reads the frame's position and phase through GetInput.
 * On Began it resets the slide and object-touch fields it shares with the others, then branches on
 * the Moved, Stationary and Ended phases. Put-away mode removes each object touched or dragged
 * over through PutAwayWhenHitObject, which clears the object's map cells, stores it and destroys
 * it. The other two modes choose a target with RaycastAll on Began, cancel the tap once the finger
 * slides more than 0.3 world units, and run tap reactions on release. Fields such as m_HitObj,
 * m_ObjTouchFlag and m_Deltatime carry this state from frame to frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// -------------------------------------------------------
// タッチ操作(部屋内部)
// -------------------------------------------------------
public partial class TouchController : MonoBehaviour
{
    /////////////////////////////////////////////////////////////////////////
    // 関数
    /////////////////////////////////////////////////////////////////////////

    // -------------------------------------------------------
    // 収納リフォームモード時のタッチ判定
    // -------------------------------------------------------
	private void CheckMoveGameObjInPutAway()
    {
        // GetInput assigns both values through its out parameters, so these defaults are always
        // overwritten.
        Vector3		inputPosition	= Vector3.zero;
        TouchPhase	inputPhase		= TouchPhase.Canceled;
        
        // 前回チェック時から経過した時間
        m_PutAwayBeforeStationaryElapsedTime	+= Time.deltaTime;

        // 入力情報を判定
        GetInput(out inputPosition, out inputPhase);

        if (inputPhase == TouchPhase.Began) {

            // ビギンしたとき
            if (inputPhase == TouchPhase.Began)
            {
                // m_PrevInputPosition is refreshed only when Input.touchCount is above 0. With no
                // touch, the position from an earlier gesture is used for the start point and for
                // the hit test below.
                if (0 < Input.touchCount)
                {
		            m_PrevInputPosition	= inputPosition;
                    m_MoveGameObjectBeganFlag = true;
                }

		        // 最初の位置
		        m_SlideTouchBeganPos	= m_TouchAssistCamera.ScreenToWorldPoint(m_PrevInputPosition);
		        // The start positions and counters are reset so that later frames of this gesture
		        // start from this touch.
		        m_CameraTouchBeganPos	= m_GameCamera.transform.position;
		        m_TouchMoveCount		= 0;
		        m_Reverb_X				= 0;
		        m_Reverb_Y				= 0;

        		// タッチしてないです
		        m_ObjTouchFlag			= false;

		        // 他オブジェクトタッチは直後TRUE
		        m_OthersTouchFlag		= true;
		
		        // 収穫直後フラグ
		        m_StartHarvest			= false;
		
		        // オーダーキャットを選択した直後か
		        m_SelectOrderCat		= false;
		
		        // なにも押してない
		        m_Deltatime 		= 0f;

				// タッチ情報取得
		        GameObject	hitObject;
		        ObjectManager hitObjectManager;
        		// The first hit already puts the touched object away. A successful hit sets
        		// m_ObjTouchFlag, which lets Moved and Stationary frames keep removing objects,
        		// and zeroes the interval timer.
        		PutAwayWhenHitObject(out hitObject, out hitObjectManager, m_PrevInputPosition);
				if (hitObject != null && hitObjectManager != null)
				{
					m_ObjTouchFlag	= true;
					// Because the timer starts at zero, a hold must outlast
					// PUTAWAY_STATIONARY_INTERVAL_TIME before the next stationary put-away
					// happens.
					m_PutAwayBeforeStationaryElapsedTime	= 0.0f;
				}
				
			}
        }
        else if ( inputPhase == TouchPhase.Stationary )
        {
			// 押し続けている間、一定間隔毎に入力位置のオブジェクトを収納
			if ( m_ObjTouchFlag && PUTAWAY_STATIONARY_INTERVAL_TIME < m_PutAwayBeforeStationaryElapsedTime)
			{
				GameObject	hitObject;
				ObjectManager hitObjectManager;
	        	// Holding still repeats the put-away once per interval. The timer resets whether
	        	// or not anything was hit. If the interval were 0.5 s, a 1 s hold would trigger
	        	// about two more attempts.
	        	PutAwayWhenHitObject(out hitObject, out hitObjectManager, inputPosition);
				m_PutAwayBeforeStationaryElapsedTime	= 0.0f;
			}
		}
        else if (inputPhase == TouchPhase.Moved)
        {
			// 移動している時
			if ( m_ObjTouchFlag )
			{
				GameObject	hitObject;
				ObjectManager hitObjectManager;
	        	// Dragging tries a put-away under the finger on every Moved frame, with no
	        	// interval, as long as the gesture began on a removable object.
	        	PutAwayWhenHitObject(out hitObject, out hitObjectManager, inputPosition);
			}
		}
        else if (inputPhase == TouchPhase.Ended ||
                 m_MoveGameObjectBeganFlag == true)
        {
			// ObjectTouch終了
			m_ObjTouchFlag		= false;
		}
	}


    // -------------------------------------------------------
    // 収納モード時、入力位置のオブジェクトを収納する
    // -------------------------------------------------------
    void PutAwayWhenHitObject(out GameObject hitGameObject, out ObjectManager hitObjectManager, Vector3 inputPosition)
    {
		// Both outputs start as null, so callers see null when the lock returns early or when no
		// hit qualifies.
		hitGameObject			= null;
		hitObjectManager	= null;
        // While PutAwayModeController reports isResponeLock, the call does nothing.
        if ( PutAwayModeController.I.isResponeLock ) return;
		
		// レイと接触しているオブジェクトをすべて取得
		RaycastHit[]	hitInfos	= Physics.RaycastAll(m_GameCamera.ScreenPointToRay(inputPosition));
		// Unity does not sort RaycastAll results by distance, so the object taken is the first
		// qualifying entry in array order.
		foreach (RaycastHit info in hitInfos)
		{
			// タグ取得
			Transform				hitTransform	= info.transform;
			string					hitTag			= hitTransform.tag;		
			ObjectManager			om			= hitTransform.GetComponent<ObjectManager>();

			// A hit qualifies only if it has one of the two object tags, is touchable at the hit
			// point according to IsTextureTouchable, carries an ObjectManager, and has a shop type
			// that PutAwayModeController accepts.
			if (hitTag != "GameObject" && hitTag != "NonColorChangGameObject") {continue;}
			if (IsTextureTouchable(info) == false) {continue;}
			if (om == null) {continue;}
			if (hitTransform.gameObject == null) {continue;}

			// The shop type comes from om.m_Item. The storing step below looks the item up by the
			// transform's name instead.
			ShopType shopType = GameController.GetItemParam(om.m_Item).ShopType;
            if ( PutAwayModeController.I.IsPutAway(om, shopType) == false ) {
            	continue;
            }
			
			hitGameObject			= hitTransform.gameObject;

			hitObjectManager	= om;

			break;
		}
		
		// Removal happens in a fixed order. Map cells are cleared first, then the object is marked
		// quick and put away, then stored, then any parent container is notified, and it is
		// destroyed last.
		if (hitGameObject != null && hitObjectManager != null)
		{	// データ消去してからObjectManagerを消去
			// Writes type -1 across the footprint given by m_Coord and EdgeLength. This must
			// happen while the ObjectManager still exists.
			MapController.sInstance.SetObjectType(hitObjectManager.m_Coord,
												 hitObjectManager.EdgeLength(),
												 -1,
												 hitObjectManager);
			hitObjectManager.IsQuickPutAway = true;
			
			hitObjectManager.PutAway();
            // The object goes into a box only when the purchase flag is off. When the flag is on,
            // the object is still removed from the map and destroyed but is not added to any box.
            if (sInstance.GetPurchaseFlag() == false) {						// お店外から呼ばれてないのでおうちに収納

                // アイテム情報
                ItemListParam.InnerClass objItem = GameController.GetItemParam(hitObjectManager.transform.name);
                // CDP_MAIN items go into the CDPBox through their CustomDecoPartsObject component.
                // All other items are added by ObjectName to the player's box list.
                if (objItem.ShopType == ShopType.CDP_MAIN)
                {
                    GameController.sInstance.CDPBox.OnInBoxObject(hitObjectManager.GetComponent<CustomDecoPartsObject>());
                }
                else
                {
                    // おうちのボックスへ
                    PlayerController.AddBoxItemList(objItem.ObjectName);
                }

            }

			// Colliderとってる親または後ろの親にもObjectManagerを操作したことを伝えるように修正
			if (hitObjectManager.transform.parent == GameController.sInstance.m_ConnectDecoPart.transform) {
				// If the object is a direct child of one of the two connected deco-part
				// containers, that container re-runs AllDecoPartCheck so the linked parts update
				// after the removal.
				GameController.sInstance.m_ConnectDecoPart.AllDecoPartCheck();
			}else if (hitObjectManager.transform.parent == GameController.sInstance.m_ConnectTileDecoPart.transform) {
				GameController.sInstance.m_ConnectTileDecoPart.AllDecoPartCheck();
			}
			
			// Destroy runs last, after the map data, the box and the containers have been updated.
			hitObjectManager.Destroy();
		}
		return;
	}

    // -------------------------------------------------------
    // フレンズとのゲーム起動中のタッチ判定
    // -------------------------------------------------------
    void CheckMoveGameObjInFriendIsland()
    {
        // 入力情報
        Vector3 inputPosition   = Vector3.zero;
        TouchPhase inputPhase   = TouchPhase.Canceled;

        // 入力情報を判定
        GetInput(out inputPosition, out inputPhase);

        // Began resets the same shared state as the other modes. Unless an object is being moved,
        // it then picks a tap target from all the ray hits.
        if (inputPhase == TouchPhase.Began) {
            // ビギンしたとき
            if (0 < Input.touchCount)
            {
                m_PrevInputPosition = inputPosition;
                m_MoveGameObjectBeganFlag = true;
            }

            // 最初の位置
            m_SlideTouchBeganPos = m_TouchAssistCamera.ScreenToWorldPoint(m_PrevInputPosition);
            m_CameraTouchBeganPos = m_GameCamera.transform.position;
            m_TouchMoveCount = 0;
            m_Reverb_X = 0f;
            m_Reverb_Y = 0f;

            // タッチしてないです
            m_ObjTouchFlag = false;

            // 他オブジェクトタッチは直後TRUE
            m_OthersTouchFlag = true;

            // 収穫直後択された直後か
            m_StartHarvest = false;

            // オーダーキャットさされた直後か
            m_SelectOrderCat = false;

            // なにも押してない
            m_Deltatime = 0f;

            // ものをタッチしたら入力対象とする	
	        bool upperFlag				= false;		// 2枚目以下にヒットしたらfalse
            List<GameObject> hitObjectList = new List<GameObject>();
	        // レイと接触しているオブジェクトをすべて取得
	        Ray			ray			= m_GameCamera.ScreenPointToRay(m_PrevInputPosition);
            // While m_MovingModeFlag is set, no target is chosen on Began; only the popups are
            // closed.
            if (m_MovingModeFlag == false)
            {
                RaycastHit[] hitInfos = Physics.RaycastAll(ray);
                foreach (RaycastHit info in hitInfos)
                {
                    // ゲーム内タグチェック
                    ObjectManager om = info.transform.GetComponent<ObjectManager>();
                    if (info.transform.tag == "GameObject" ||
                        info.transform.tag == "NonColorChangGameObject" ||
                        info.transform.tag == "CATFOOD")
                    {
                        // upperFlag is still false in this loop, because it is set only in the
                        // later loop. An object-tagged hit therefore qualifies if its texture is
                        // touchable or it has no ObjectManager, and IsUnImportantBoxCollider also
                        // accepts it.
                        if ((IsTextureTouchable(info) == true && upperFlag == false) || om == null)
                        {
                            if (IsUnImportantBoxCollider(info, hitInfos) == true)
                            {
                                hitObjectList.Add(info.transform.gameObject);
                            }
                        }
                    }
                    else if (info.transform.tag == "Chara")
                    {
                        // Characters and field animals react right away on Began and are never
                        // added as candidates.
                        TapReactionWhenCharacter(info.transform.gameObject, false, Vector3.zero);
                    }
                    else if (info.transform.tag == "FieldAnimal")
                    {
                        ButterflyAnimationManager aniMan = info.transform.GetComponent<ButterflyAnimationManager>();
                        if (aniMan != null)
                        {
                            aniMan.OnTouch();
                        }
                    }
                }
                bool isFoodHouseExist = false;
                // After the reverse, each accepted candidate overwrites m_HitObj. The final target
                // is therefore the accepted candidate that came earliest in the raycast order.
                hitObjectList.Reverse();
                foreach (GameObject candidate in hitObjectList)
                {
                    if (candidate == null) continue;
                    DecoPartTile dpt = candidate.GetComponent<DecoPartTile>();
                    foreach (GameObject entry in hitObjectList)
                    {
                        // isFoodHouseExist becomes true as soon as any candidate is named CATHOUSE
                        // while there is more than one candidate, and it stays true for the
                        // candidates that follow.
                        if (hitObjectList.Count > 1 && entry.name == "CATHOUSE")
                        {
                            isFoodHouseExist = true;
                        }
                    }
                    // With several candidates, a CATHOUSE is skipped, and a DecoPartTile is
                    // skipped unless a CATHOUSE is also present. For [tile, tree], the tile is
                    // skipped and the tree is kept. For [tile, CATHOUSE], the CATHOUSE is skipped
                    // and the tile is kept. A single candidate is never skipped.
                    if (hitObjectList.Count > 1 && candidate.name == "CATHOUSE") continue;
                    if (dpt != null && isFoodHouseExist == false && hitObjectList.Count > 1)
                    {
                        continue;
                    }
                    upperFlag = true;

                    // 前のオブジェクトを初期化する
                    if (m_OldHitObj != m_HitObj)
                    {
                        // m_OldHitObj keeps the previous target before m_HitObj is replaced.
                        m_OldHitObj = m_HitObj;
                    }

                    // 現在のオブジェクト情報を格納
                    if (m_HitObj != candidate.transform.gameObject)
                    {
                        m_HitObj    = candidate.transform.gameObject;
                    }

                    // Marks the gesture as an object tap. A slide clears m_ObjTouchFlag, and then
                    // the release does nothing.
                    m_ObjTouchFlag  = true;
                    m_ObjButtonTouchFlag    = true;
                }
            }

            // ポップアップを閉じる
	        UIController.AllPopUpClose();
        }
        else if (inputPhase == TouchPhase.Moved)
        {
            // 移動してるとき

            m_SlideTouchNowPos      = m_TouchAssistCamera.ScreenToWorldPoint(inputPosition);

            // スライドしたか
            if (Vector2.Distance(m_SlideTouchBeganPos, m_SlideTouchNowPos) > 0.3f)
            {
                //	スライドしたらタッチを外す
                m_ObjTouchFlag       = false;
                // The distance is measured in the assist camera's world space. A start at (0,0)
                // and a current point at (0.2,0.25) give about 0.32, which cancels the tap.
                m_Deltatime          = 0;
            }
        }
        else if (inputPhase == TouchPhase.Ended ||
                 m_MoveGameObjectBeganFlag == true)
        {
            // This branch also runs for a Stationary or Canceled frame while
            // m_MoveGameObjectBeganFlag is set. Clearing the flag makes the release handling run
            // once per gesture.
            m_MoveGameObjectBeganFlag = false;

	        // 手を離したとき
            if (m_ObjTouchFlag == true && !m_MovingModeFlag && m_HitObj != null)
            {
                // 船へのタップ反応
                ShipController ship = m_HitObj.GetComponent<ShipController>();
                // The reactions are independent, so a target with several of these components gets
                // each of them in turn.
                if (ship != null)
                {
                    ship.OnPushShip();
                }

                // トラムへのタップ反応
                TramController tram = m_HitObj.GetComponent<TramController>();
                if (tram != null)
                {
                    tram.OnTapped();
                }

				// 装飾品系の扱い
				ObjectManager objManager = m_HitObj.GetComponent<ObjectManager>();
                if (objManager != null)
                {
                    // Deco parts, custom deco parts and active event facilities play the tap
                    // sound, lose their blink and lifting state, return to default scale, are
                    // fixed, and are then passed to _TapDecoparts.
                    if (ItemUtility.IsDecopart(objManager.m_Item) ||
                        ItemUtility.IsCustomDecopart(objManager.m_Item) ||
                        ItemUtility.IsEventFacilityActive(objManager))
                    {
                        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonTap, -1);
                        objManager.m_BlinkColorFlag     = false;
                        objManager.m_StartLifting       = false;
                        objManager.RemoveBlink();
                        objManager.SetDefaultScale();
                        objManager.OnFixed();
                        _TapDecoparts(objManager);
                    }
                }

                // エサへのタップ反応
                CatFood catFood = m_HitObj.GetComponent<CatFood>();
                if (catFood != null)
                {
                    catFood.Tap();
                }
			}
		}
	}

    /// <summary>
    /// 釣りモードでのカメラ移動
    /// (ゲーム起動中のタッチ判定)
    /// </summary>
    void CheckMoveGameObjInFishing()
    {
        // 入力情報
		Vector3 inputPosition   = Vector3.zero;
		TouchPhase inputPhase   = TouchPhase.Canceled;

	    // 入力情報を判定
        GetInput(out inputPosition, out inputPhase);

        if ( inputPhase == TouchPhase.Began )
        {
            // ビギンしたとき
            if (0 < Input.touchCount)
            {
                m_PrevInputPosition = inputPosition;
                m_MoveGameObjectBeganFlag = true;
            }

            // 最初の位置
            m_SlideTouchBeganPos = m_TouchAssistCamera.ScreenToWorldPoint(m_PrevInputPosition);
            m_CameraTouchBeganPos = m_GameCamera.transform.position;
            m_TouchMoveCount = 0;
            m_Reverb_X = 0f;
            m_Reverb_Y = 0f;

            // タッチしてないです
            m_ObjTouchFlag = false;

            // 他オブジェクトタッチは直後TRUE
            m_OthersTouchFlag = true;

            // 収穫直後択された直後か
            m_StartHarvest = false;

            // オーダーキャットさされた直後か
            m_SelectOrderCat = false;

            // なにも押してない
            m_Deltatime = 0f;

            // ものをタッチしたら入力対象とする	
            bool upperFlag = false;     // 2枚目以下にヒットしたらfalse

			// レイと接触しているオブジェクトをすべて取得
			Ray ray = m_GameCamera.ScreenPointToRay(m_PrevInputPosition);
            // upperFlag is always false here, so the branch depends only on m_MovingModeFlag.
            // While an object is being moved, only the nearest hit from Physics.Raycast is
            // checked, to see whether the finger grabbed the moving object again.
            if (m_MovingModeFlag == false && upperFlag == false)
            {
                // タッチ情報出た順に取得
                RaycastHit[] hitInfos = Physics.RaycastAll(ray);

                foreach (RaycastHit info in hitInfos)
                {
                    // ゲーム内タグチェック
                    ObjectManager om = info.transform.GetComponent<ObjectManager>();

					// 建物と装飾
                    if ((info.transform.tag == "GameObject" || info.transform.tag == "OrderChara" || info.transform.tag == "NonColorChangGameObject") && ((IsTextureTouchable(info) == true && upperFlag == false) || om == null))
                    {
						Transform focusTransform;			
                        // After the first accepted hit sets upperFlag, later hits pass only if
                        // they lack an ObjectManager. Each such hit replaces m_HitObj, so a later
                        // hit without an ObjectManager wins.
                        if (IsUnImportantBoxCollider(info, hitInfos) == true)
                        {
                            upperFlag = true;

                            // 前のオブジェクトを初期化する
                            if (m_OldHitObj != m_HitObj)
                            {
                                m_OldHitObj = m_HitObj;
                            }

                            // 現在のオブジェクト情報を格納
                            if (m_HitObj != info.transform.gameObject)
                            {
                                m_HitObj = info.transform.gameObject;
                            }

                            // フォーカス画像OFF
                            if (m_OldHitObj != null)
                            {
                                // Hides the Focus child of the previous target, but only outside
                                // moving mode.
                                focusTransform = m_OldHitObj.transform.FindChild("Focus");
                                if (focusTransform != null)
                                {
                                    if (m_MovingModeFlag == false)
                                    {
                                        focusTransform.gameObject.SetActive(false);
                                    }
                                }
                            }

                            // フォーカス画像ON
                            if (m_MovingObjInfo != null)
                            {
                                // Touching the object that is currently being moved sets
                                // m_MovingObjFlag.
                                if (m_HitObj == m_MovingObjInfo)
                                {
                                    m_MovingObjFlag = true;
                                }
                            }

                            m_ObjTouchFlag = true;
                            m_ObjButtonTouchFlag = true;
                        }
					}

                    // ボタンへのタッチ判定
                    ButtonOnGame button = info.transform.GetComponent<ButtonOnGame>();
                    {
                        // Begin-type buttons fire here for every hit that has one, separately from
                        // the object filter above.
                        if (button != null && button.touchType == ButtonOnGame.TouchType.Begin)
                        {
                            button.Touch(inputPosition);
                        }
                    }
                }
            }
            else
            {
                RaycastHit hitInfo;
                if (Physics.Raycast(ray, out hitInfo) == true)
                {
                    // ゲーム内タグチェック
                    ObjectManager om = hitInfo.transform.GetComponent<ObjectManager>();
                    if (hitInfo.transform.tag == "GameObject" || 
				        hitInfo.transform.tag == "OrderChara" || 
				        hitInfo.transform.tag == "NonColorChangGameObject") {
                	
						
                        if (IsTextureTouchable(hitInfo) == true || om == null)
                        {
                            // フォーカス画像ON
                            if (m_MovingObjInfo != null) {
                                // In moving mode, a touch counts only if the nearest hit is the
                                // moving object itself.
                                if (hitInfo.transform.gameObject == m_MovingObjInfo) {
                                    m_MovingObjFlag = true;
                                    m_ObjTouchFlag  = true;
                                }
                            }
                        }
                    }
                }
            }

            // ポップアップを閉じる
            UIController.AllPopUpClose();
        }
        else if (inputPhase == TouchPhase.Moved)
        {
            // 移動してるとき

            m_SlideTouchNowPos      = m_TouchAssistCamera.ScreenToWorldPoint(inputPosition);

            ///////////////////////////////////////////
            // 移動モード中かで判別

            if (m_MovingModeFlag == false)
            {
                // ものをタッチしたら入力対象とする		
                // レイと接触しているオブジェクトをすべて取得
                Ray ray = m_GameCamera.ScreenPointToRay(inputPosition);
                // Moved frames cast the ray again to check that the finger is still on m_HitObj.
                // The lift timer advances only while it is.
                RaycastHit[] hits = Physics.RaycastAll(ray);

                foreach (RaycastHit info in hits)
                {
                    if (m_HitObj == info.transform.gameObject)
                    {
                        ObjectManager om = null;
                        if (m_HitObj != null)
                        {
                            om = m_HitObj.GetComponent<ObjectManager>();
                        }

                        // 移動動作
                        if (info.transform.tag == "GameObject" ||
                            info.transform.tag == "NonColorChangGameObject")
                        {
                            if (om != null &&
                                om.m_MoveObjectFlag == true && 
                                m_StartHarvest == false && 
                                m_SelectOrderCat == false)
                            {
                                // m_Deltatime grows only while the finger stays on a movable
                                // ObjectManager and neither a harvest start nor an order-cat
                                // selection is in effect. It is forced back to 0 whenever
                                // PlayerController reports that move mode is not active.
                                m_Deltatime += Time.deltaTime;

                                // ゲームモードより変化中は移動してはいけないモードと分離
                                if ( PlayerController.IsMoveModeActived() == false ) {
                                    m_Deltatime = 0f;
                                }

                                // Once the hold passes START_LIFTUP_TIME_SEC, the object enters
                                // moving mode. Popups close, child colliders switch, the object
                                // blinks and its focus is hidden, its map cells are cleared, and
                                // the move assist opens. Its coordinate is saved to m_OldCoord,
                                // and it becomes ObjectManager.m_MovingObject.
                                if (m_Deltatime > START_LIFTUP_TIME_SEC)
                                {
                                    m_MovingObjInfo = m_HitObj;

                                    m_MovingModeFlag = true;

                                    m_MovingObjFlag = true;

                                    m_OthersTouchFlag = false;

		                            UIController.AllPopUpClose();

                                    // 子供のコライダーを切り替える
                                    ColliderChange(om, true);
                                    if (m_HitObj != null)
                                    {
                                        om.LiftReady();
                                        om.m_IsBlink = true;
                                        
                                        Transform focusTransform = m_HitObj.transform.FindChild("Focus");
                                        if (focusTransform != null)
                                        {
                                            focusTransform.gameObject.SetActive(false);
                                        }

                                        // 一時的にデータを削除
                                        MapController.sInstance.SetObjectType(om.m_Coord, 
                                         			 		                  m_HitObj.GetComponent<ObjectManager>().EdgeLength(),
                                         			 		                  -1,
                                         			 		                  om);
                                         
                                        // m_CanPutFlag is set only after the object's own cells
                                        // have been cleared.
                                        m_CanPutFlag = true;

                                        // 移動補助を開く
				                        int diamondSide	= GameController.GetDiamondSide(m_HitObjectItem);
                                        OpenObjectMoveAssist(m_MovingObjInfo.transform.position,
                                                             diamondSide,
                                                             m_MovingObjInfo,
                                                             m_PurchaseFlag);
                                        om.m_OldCoord = om.m_Coord;
                                        ObjectManager.m_MovingObject = om;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // スライドしたか
            if (Vector2.Distance(m_SlideTouchBeganPos, m_SlideTouchNowPos) > 0.3f && !m_StartHarvest && !m_SelectOrderCat)
            {
                // ブロック以外なら
                if (m_MovingModeFlag == false)
                {
                    //	選択中のオブジェクトがあればタップ解除
                    if (m_HitObj != null && m_ObjTouchFlag == true)
                    {
                        // Outside moving mode, a slide past 0.3 cancels the tap and restores a
                        // touched object's lifting state, colour and scale. In moving mode it only
                        // clears m_OthersTouchFlag. No slide check runs right after a harvest
                        // start or an order-cat selection.
                        ObjectManager om = m_HitObj.GetComponent<ObjectManager>();
                        if (om != null)
                        {
	                        om.m_StartLifting = false;
	                        om.TapWhite();
	                        om.SetDefaultScale();
                        }
                    }

                    //	スライドしたらタッチを外す
                    m_ObjTouchFlag       = false;
                    m_Deltatime          = 0;
                }
                else
                {
                    m_OthersTouchFlag    = false;
                }
            }
        }
        else if (inputPhase == TouchPhase.Ended ||
                 m_MoveGameObjectBeganFlag == true) {
        
            // As in friend-island mode, a non-Moved frame with m_MoveGameObjectBeganFlag set also
            // ends the gesture, and clearing the flag makes this run once.
            m_MoveGameObjectBeganFlag = false;
			// colorFlag becomes false for characters in the GateNyan, ExtendCat or ExtendCat2
			// state, so their sprite tint is left as it is below.
			bool colorFlag = true;

            // 手を離したとき	ブロック＆タップ解除
            if (m_ObjTouchFlag == true && !m_MovingModeFlag && m_HitObj != null)
            {
                // ポップアップを閉じる
                UIController.AllPopUpClose();

				if (m_HitObj.transform.tag == "Chara")
				{
					Character character = m_HitObj.transform.GetComponent<Character>();
					if (character != null)
					{
						if (character.State == CharacterState.GateNyan ||
							character.State == CharacterState.ExtendCat ||
							character.State == CharacterState.ExtendCat2)
						{
							colorFlag = false;
						}
					}
				}

                if (!m_StartHarvest)
                {
                    // The camera is moved toward the tapped object unless a harvest has just
                    // started.
                    GameController.SetCameraPositionDiff(m_HitObj.transform.position, m_HitObj.transform);
                }

                // 静的建造物へのタップ反応
                FacilityCharaManager facilityCharaManager = m_HitObj.GetComponent<FacilityCharaManager>();
                // A tap on a FacilityCharaManager with a parent facility forwards OnTap to that
                // facility and plays the tap sound.
                if (facilityCharaManager != null && facilityCharaManager.GetParentFacility() != null)
                {
					facilityCharaManager.GetParentFacility().OnTap();
                    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonTap, -1);
                }

                // タップリップル
                if (m_HitObj.name == "Bg_Wavegradetion")
                {
                    // The background named Bg_Wavegradetion spawns a ripple at the release point,
                    // in game-camera world space.
                    CreateRipple(m_HitObj.transform, m_GameCamera.ScreenToWorldPoint(inputPosition), true);
                }

                // Button checks run only for targets flagged at Began, and only once, because the
                // flag is cleared.
                if (m_ObjButtonTouchFlag == true)
                {
                    m_ObjButtonTouchFlag = false;
                    //	ボタンのチェッカー
                    ButtonCheck(m_HitObj, "EndedObj");
                }

				// 装飾品系の扱い
				ObjectManager objManager = m_HitObj.GetComponent<ObjectManager>();
                // 建造物系の扱い
                exSprite hitSprite   = m_HitObj.transform.GetComponent<exSprite>();
                // An ObjectManager target plays the tap sound only if it is a decoration that is
                // not lifting, then gets the same reset as in friend-island mode. DecopartsManager
                // objects also go back to their default position. Without an ObjectManager, an
                // exSprite is tinted white unless colorFlag is false.
                if (objManager != null && m_ObjTouchFlag)
                {
                    // 動かない装飾品の時は音鳴らす
                    if (objManager.m_StartLifting == false && GameController.sInstance.m_ItemList.Param[objManager.m_ObjectType].ShopType == ShopType.DECORATION)
                    {
                        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonTap, -1);
                    }
                    objManager.m_BlinkColorFlag     = false;
                    objManager.m_StartLifting       = false;
                    objManager.RemoveBlink();
                    objManager.SetDefaultScale();
                    objManager.OnFixed();
                    if (objManager.GetComponent<DecopartsManager>() != null)
                        objManager.SetDefaultPosition();
                    _TapDecoparts(objManager);
                }
                else if ( hitSprite != null) {
					// 特定のキャラの時は色を戻さない
					if (colorFlag) {
                    	// タッチ終了状態に戻す
                    	hitSprite.color  = Color.white;
                    }
                }

                ButtonOnGame button = m_HitObj.GetComponent<ButtonOnGame>();
                // Ended-type buttons fire on release, after the Begin-type buttons that fired at
                // touch start.
                if (button != null && button.touchType == ButtonOnGame.TouchType.Ended)
                {
                    button.Touch(inputPosition);
                }
			}

			// Unless the decide button was pushed, MovingModeEnd(false) runs on every release,
			// including after a lift.
			if (m_PushDisideButtonFlag ==false) {
		        MovingModeEnd(false);
			}

	        // ObjectTouch終了
	        m_ObjTouchFlag      = false;
	        // The tap flag and the hold timer are cleared so that the next gesture starts fresh.
	        m_Deltatime         = 0;
		}
	}
}
