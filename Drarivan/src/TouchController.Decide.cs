/*
 * Handles what happens when the player confirms or cancels placing an object on the map, and what
 * follows a confirmed placement. The decide and cancel handlers read the purchase, ruby-purchase
 * and reposit flags to choose one of several outcomes: finalize the placement, ask about a
 * continuous purchase, check coins, or destroy or return the held object. The continuous-placement
 * coroutines share ShopDialog.SuccessionInfo, a 1-based map of recorded coordinates, and use its
 * last two entries to choose where the next copy goes. Collider swapping, purchase particles and
 * character tap handling (name plates, traveler speech and present requests) sit alongside.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

public partial class TouchController : MonoBehaviour
{
	public class UseItems
	{
		public Transform Obj { get; set; }

		public ItemList Item { get; set; }
	}

	public enum TouchState
	{
		Ready = 0,
		Pinch,
		Slide,
	}

	/// <summary>
	/// Swaps obj between a box collider (meshTobox true) and a mesh collider, unless
	/// m_freezeChangeCollider is set. Object.Destroy takes effect at the end of the frame, so the
	/// old collider still exists while the new one is added in the same call.
	/// </summary>
	public void ColliderChange(ObjectManager obj, bool meshTobox)
	{
		if (obj.m_freezeChangeCollider)
		{
			return;
		}
		MeshCollider mc = obj.GetComponent<MeshCollider>();
		BoxCollider bc = obj.GetComponent<BoxCollider>();
		if (meshTobox)
		{
			if (mc != null)
			{
				UnityEngine.Object.Destroy(mc);
			}
			// An existing box collider is kept as it is; only a freshly added one gets sized.
			if (bc == null)
			{
				// 앞은 Diamond의 크기입니다.
				obj.gameObject.AddComponent<BoxCollider>();
				BoxCollider new_bc = obj.GetComponent<BoxCollider>();
				if (new_bc != null)
				{
					// Center and size are chosen by m_SideDiamond; any value other than 1, 4, 9,
					// 16 or 25 leaves the new box at the size Unity gives it on creation.
					switch (obj.m_SideDiamond)
					{
						case 1:
						{
							new_bc.center = new Vector3(0, 2, -500f);
							new_bc.size = new Vector3(6, 6, SHOW_NAMEPLATE_TIME_SEC);
							break;
						}
						case 4:
						{
							new_bc.center = new Vector3(0, 4, -500f);
							new_bc.size = new Vector3(8, 8, SHOW_NAMEPLATE_TIME_SEC);
							break;
						}
						case 9:
						{
							new_bc.center = new Vector3(0, 4, -500f);
							new_bc.size = new Vector3(12, 8, SHOW_NAMEPLATE_TIME_SEC);
							break;
						}
						case 16:
						{
							new_bc.center = new Vector3(0, 4, -500f);
							new_bc.size = new Vector3(16, 8, SHOW_NAMEPLATE_TIME_SEC);
							break;
						}
						case 25:
						{
							new_bc.center = new Vector3(0, 12, -500f);
							new_bc.size = new Vector3(18, SECOND_CAMERA_Y_OFFSET, SHOW_NAMEPLATE_TIME_SEC);
							break;
						}
					}		
				}
			}
		}
		else
		{
			// Both collider kinds are removed before a new MeshCollider is added, so repeated
			// calls do not stack colliders once the deferred destroys run.
			if (bc != null)
			{
				UnityEngine.Object.Destroy(bc);
			}		
			if (mc != null)
			{
				UnityEngine.Object.Destroy(mc);
			}		

			ItemListParam.InnerClass ic = GameController.GetItemParam(obj.m_Item);
			// Shop types listed in m_meshRenableTable get extra handling when the renderer is
			// disabled: the sprite's shared mesh is refreshed and then handed to the new collider
			// explicitly.
			if (ic != null && m_meshRenableTable.Contains(ic.ShopType))
			{
				bool disabled = false;
				MeshRenderer mr = obj.GetComponent<MeshRenderer>();
				Mesh updatedMesh = null;
				if (mr != null && !mr.enabled)
				{
					disabled = true;
					exSprite ex = obj.GetComponent<exSprite>();
					MeshFilter mf = obj.GetComponent<MeshFilter>();
					if (ex != null && mf != null)
					{
						updatedMesh = mf.sharedMesh;
						if (updatedMesh != null)
						{
							// Bounds and normals are recalculated before ForceUpdateMesh so the
							// collider built from this mesh matches the sprite's current shape.
							updatedMesh.RecalculateBounds();
							updatedMesh.RecalculateNormals();
							ex.ForceUpdateMesh(updatedMesh);
						}
					}
				}
				MeshCollider meshCollider = obj.gameObject.AddComponent<MeshCollider>();
				// Only the disabled-renderer path assigns sharedMesh; otherwise the MeshCollider
				// keeps whatever mesh AddComponent picked up.
				if (disabled && updatedMesh != null)
				{
					meshCollider.sharedMesh = updatedMesh;
				}
			}
			else
			{
				obj.gameObject.AddComponent<MeshCollider>();
			}
		}
	}

	//購入したものにパーティクルを付ける
	private void CreateParticle(GameObject moveobject)
	{
        ObjectManager om = moveobject.GetComponent<ObjectManager>();

		List<Vector2Int> coordlist = new List<Vector2Int>();

		if (om != null)
		{
			int edge = om.EdgeLength();
			int count = om.m_SideDiamond;

			int x = om.m_Coord.x;
			int y = om.m_Coord.y;

			// Cells are listed row by row from m_Coord, x decreasing within a row and y increasing
			// per row. With edge 2 and count 4 the cells are (x,y), (x-1,y), (x,y+1), (x-1,y+1).
			// One particle is then spawned 5 units in front of each cell.
			for (int i = 0; i < count; i++)
				coordlist.Add(new Vector2Int(x - (i % edge), y + (i / edge)));

			for (int i = 0; i < coordlist.Count; i++)
			{
				GameObject particle = UnityEngine.Object.Instantiate(m_PurchaseParticle) as GameObject;
				Vector3 pos = MapController.sInstance.GetPositionByCoord(coordlist[i]);
				particle.transform.position = new Vector3(pos.x, pos.y, pos.z - 5);
				OneShot os = particle.GetComponent<OneShot>();
				if (os != null)
					os.SetOneShot(1.8f);
			}
		}
	}

	//Ruby購入系の分岐
	public void PurchaseRubyResult()
	{
		// m_RubyPurchaseOKFlag is raised only for the duration of MovingModeEnd(false), so that
		// call sees the ruby purchase as confirmed. It and m_RubyPurchaseFlag are cleared
		// afterwards.
		m_RubyPurchaseOKFlag = true;
		m_RubyPurchaseTransmitting = false;
		m_PurchaseFlag = false;
		MovingModeEnd(false);
		m_RubyPurchaseOKFlag = false;
		m_RubyPurchaseFlag = false;
	}

	public void PurchaseRubyFailure()
	{
		// On failure, the transmitting flag and the decide-button flag are cleared so the button
		// can be pressed again; the purchase flags stay set.
		m_RubyPurchaseTransmitting = false;
		m_PushDisideButtonFlag = false;
	}

	public static void SetRubyRubyPurchaseFlag(bool flag)
	{
		sInstance.m_RubyPurchaseFlag = flag;
	}
	//Ruby購入系


	//決定ボタン押したとき
	public void OnPushDecideButton()
	{
		// Plain moves (no purchase, ruby or reposit flag) are finalized at once. Otherwise, while
		// a continuous placement has recorded coordinates and its confirmation dialog is not up,
		// that dialog opens first. Confirming finalizes; closing clears HashSuccessionDialogShown,
		// so the next press asks again.
		if (!m_PurchaseFlag && !m_RubyPurchaseFlag && !m_RepositFlag)
		{
			sInstance.SetPushDisideButton(true);
			sInstance.MovingModeEnd(false);
			sInstance.PushDecideButton();
		}
		else if (!m_RepositFlag && 0 < ShopDialog.sInstance.SuccessionInfo.Count && !ShopDialog.sInstance.HashSuccessionDialogShown)
		{
			// Set before opening, so a press while the dialog is already shown skips this branch
			// and falls to the ones below.
			ShopDialog.sInstance.HashSuccessionDialogShown = true;

			ItemList info = m_MovingObjInfo.GetComponent<ObjectManager>().m_Item;
			UIController.OpenSuccessionBuyDialog(
				info,
				() =>
				{
					sInstance.SetPushDisideButton(true);
					sInstance.MovingModeEnd(false);
					sInstance.PushDecideButton();
				},
				() =>
				{
					ShopDialog.sInstance.HashSuccessionDialogShown = false;
				}
			);
		}
		else if (m_PurchaseFlag && GameController.GetEventCurrencyPrice(m_MovingObjInfo.GetComponent<ObjectManager>().m_Item) > 0)
		{
			// Items priced in event currency are finalized here without a coin check.
			sInstance.SetPushDisideButton(true);
			sInstance.MovingModeEnd(false);
			sInstance.PushDecideButton();
		}
		else if (m_PurchaseFlag && GameController.GetEventCurrencyPrice(m_MovingObjInfo.GetComponent<ObjectManager>().m_Item) <= 0)
        {
            // HasMoney receives the coin price negated. If the player is short, the caution dialog
            // gets money minus price; for example, 300 coins against a price of 500 gives -200.
            int coinPrice = GameController.GetCoinPrice(m_MovingObjInfo.GetComponent<ObjectManager>().m_Item);

            if (PlayerController.HasMoney(-coinPrice))
            {
                sInstance.SetPushDisideButton(true);
                sInstance.MovingModeEnd(false);
                sInstance.PushDecideButton();
            }
            else
            {
				UIController.OpenShotageMoneyCaution((int)PlayerController.GetMoney() - coinPrice);
            }
			
        }
		else
		{
			// Reached only when m_PurchaseFlag is false and the ruby-purchase or reposit flag is
			// set, because the two branches above take every purchase case.
			sInstance.SetPushDisideButton(true);
			sInstance.MovingModeEnd(false);
			sInstance.PushDecideButton();
		}
	}

	public void OnPushCancelButton()
	{
		// Purchase or reposit means the held object was created for this placement, so it is
		// destroyed. Otherwise an existing object was being moved, and it goes back to its old
		// position.
		if (sInstance.GetPurchaseFlag() || sInstance.GetRepositFlag())
		{
			SetMovingModeFlag(false);
			// Called before TargetObject is cleared so the tutorial receives the cancelled object.
			TutorialController.OnAssistButtonCancel(ObjectMoveAssistButtons.sInstance.TargetObject);
			sInstance.CloseObjectMoveAssist();
			SetRubyRubyPurchaseFlag(false);
			sInstance.SetPurchaseFlag(false);
			sInstance.SetRepositFlag(false);
			if (ObjectMoveAssistButtons.sInstance.TargetObject != null)
			{
				// Detached from its parent before DestroyImmediate, which removes the object
				// within this call rather than at the end of the frame.
				ObjectMoveAssistButtons.sInstance.TargetObject.transform.parent = null;
			}
			UnityEngine.Object.DestroyImmediate(ObjectMoveAssistButtons.sInstance.TargetObject.gameObject);
			ObjectMoveAssistButtons.sInstance.TargetObject = null;
			
			//ダイアログ開いてあげる
			if (ShopDialog.sInstance == null || ShopDialog.sInstance.SuccessionInfo.Count == 0)
			{
				// The shop dialog reopens only when no ShopDialog instance exists or no continuous
				// placement is in progress.
				UIController.OpenDialog("DialogSHOP", null);
			}
		}
		else
		{
			SetMovingModeFlag(false);
			TutorialController.OnAssistButtonCancel(ObjectMoveAssistButtons.sInstance.TargetObject);
			sInstance.CloseObjectMoveAssist();
			//OldPosithin処理
			sInstance.ReturnOldPosithin(ObjectMoveAssistButtons.sInstance.TargetObject);
			ObjectMoveAssistButtons.sInstance.TargetObject = null;
		}
		// Both cancel paths re-run the connection checks for connector and tile deco parts, since
		// the layout may have changed.
		GameController.sInstance.m_ConnectDecoPart.AllDecoPartCheck();
		GameController.sInstance.m_ConnectTileDecoPart.AllDecoPartCheck();
	}

	/// <summary>
	/// Places another copy of a bought object next to it. It waits one frame first, then stops if
	/// obj is gone (Unity null), is excluded by IgnoreContinuousReposit, or is not eligible per
	/// IsContinuousRepositEnable.
	/// </summary>
	IEnumerator _SuccessionBuy(ObjectManager obj)
	{
		yield return null;
		
		if (obj == null)
		{
			yield break;
		}

		if (IgnoreContinuousReposit.IsTarget(obj.m_Item))
		{
			yield break;
		}

		DecoPartConnect connect = null;
		DecoPartTile tile = null;
		if (IsContinuousRepositEnable(obj, out connect, out tile))
		{
			//TileかDecopartConnectか
			bool isTile = (connect == null);

			// A coin price of -1 marks an item sold for rubies, so its ruby price is shown
			// instead. The price text appears only after the continuous-buy dialog has been shown,
			// with the amount negated.
			int coinPrice = GameController.GetCoinPrice(obj.m_Item);
			int rubyPrice = GameController.GetRubyPrice(obj.m_Item);
			bool isRubyItem = (coinPrice == -1);

			if (ShopDialog.sInstance.HashSuccessionDialogShown)
			{
				if (isRubyItem)
				{
					GameController.sInstance.CreateFieldText(m_ObjectMoveAssist.transform,
						Util.Number2StringComma(rubyPrice * -1),
						new Color32(29, 82, 91, 255),
						FieldText.IconType.RUBY);
				}
				else
				{
					GameController.sInstance.CreateFieldText(m_ObjectMoveAssist.transform,
						Util.Number2StringComma(coinPrice * -1),
						new Color32(29, 82, 91, 255),
						FieldText.IconType.COIN);
				}
			}

			//座標リストの構築
			//まず、元々の座標を登録
			ShopDialog.sInstance.SuccessionInfo.Add(ShopDialog.sInstance.SuccessionInfo.Count + 1,
				MapController.sInstance.Position2NearCoord(obj.transform.localPosition) -
				new Vector2Int(1, 0));

			//次に、直前とその次を比較して、続きの座標を生成
			Vector2Int nextCoord = Vector2Int.minValue;
			// Each placement appends its coordinate (the nearest map coordinate minus (1,0)) under
			// key Count+1, so keys run 1, 2, 3 and so on. With two or more entries, the next cell
			// continues the line from entry count-1 to entry count. With only the first entry, any
			// empty neighbor is taken.
			int count = ShopDialog.sInstance.SuccessionInfo.Count;
			if (2 <= count)
			{
				nextCoord = MapController.sInstance.GetSuccessionNextCoord(
					isTile,
					ShopDialog.sInstance.SuccessionInfo[count - 1],
					ShopDialog.sInstance.SuccessionInfo[count]);
			}
			//２回目の時は、使っていない座標で適当なものを使う
			else
			{
				Dictionary<MapController.MAP_DIRECTION, Vector2Int> choices =
					MapController.sInstance.GetNeighborEmptyCoord(
						isTile,
						ShopDialog.sInstance.SuccessionInfo[count]
					);
				if (0 != choices.Count)
				{
					nextCoord = choices.First().Value;
				}
			}


			// If no neighbor was empty, nextCoord is still minValue and no copy is created.
			if (Vector2Int.minValue != nextCoord)
			{
                //最後にオブジェクト作る
                ObjectManager newObject = GameController.sInstance.ItemPurchase((ItemList)obj.m_ObjectType, isRubyItem, obj.HasTurned, nextCoord);
                GameCamera.MoveHighSpeed((Vector2)newObject.transform.localPosition);
			}
		}
	}

	/// <summary>
	/// Records coordinates and chooses the next cell the same way as _SuccessionBuy, but takes the
	/// copy from the player's box when one is stocked. With none in stock the copy is bought
	/// instead, except for NONSEASON shop items, which are not placed at all.
	/// </summary>
	IEnumerator _SuccessionReposit(ObjectManager obj)
	{
		yield return null;
		if (obj == null)
		{
			yield break;
		}

		if (IgnoreContinuousReposit.IsTarget(obj.m_Item))
		{
			yield break;
		}

		DecoPartConnect connect = null;
		DecoPartTile tile = null;
		if (IsContinuousRepositEnable(obj, out connect, out tile))
		{
			//TileかDecopartConnectか
			bool isTile = (connect == null);

			//Aは出ていないので、Shop側に出せる二回目以降かを問う
			if (PlayerController.GetCountInBox(obj.m_Item) == 0)
			{
				ShopType shopType =
					GameController.sInstance.m_ItemList.Param[obj.m_ObjectType].ShopType;
				if (shopType != ShopType.NONSEASON)
				{
					int coinPrice = GameController.GetCoinPrice(obj.m_Item);
					// Ruby items are again detected by a coin price of -1; no price text is shown
					// on this path.
					bool isRubyItem = (coinPrice == -1);

					//座標リストの構築
					//まず、元々の座標を登録
					ShopDialog.sInstance.SuccessionInfo.Add(ShopDialog.sInstance.SuccessionInfo.Count + 1,
						MapController.sInstance.Position2NearCoord(obj.transform.localPosition) -
						new Vector2Int(1, 0));

					//次に、直前とその次を比較して、続きの座標を生成
					Vector2Int nextCoords = Vector2Int.minValue;
					int count = ShopDialog.sInstance.SuccessionInfo.Count;
					if (2 <= count)
					{
						nextCoords = MapController.sInstance.GetSuccessionNextCoord(
							isTile,
							ShopDialog.sInstance.SuccessionInfo[count - 1],
							ShopDialog.sInstance.SuccessionInfo[count]);
					}
					//２回目の時は、使っていない座標で適当なものを使う
					else
					{
						Dictionary<MapController.MAP_DIRECTION, Vector2Int> choices =
							MapController.sInstance.GetNeighborEmptyCoord(
								isTile,
								ShopDialog.sInstance.SuccessionInfo[count]
							);
						if (0 != choices.Count)
						{
							KeyValuePair<MapController.MAP_DIRECTION, Vector2Int> first =
								choices.First();
							nextCoords = first.Value;
						}
					}


					//最後にオブジェクト作る
					ObjectManager newObject = GameController.sInstance.ItemPurchase((ItemList)obj.m_ObjectType, isRubyItem, obj.HasTurned, nextCoords);
					GameCamera.MoveHighSpeed((Vector2)newObject.transform.localPosition);
				}
			}
			else
			{
				//座標リストの構築
				//まず、元々の座標を登録
				ShopDialog.sInstance.SuccessionInfo.Add(ShopDialog.sInstance.SuccessionInfo.Count + 1,
					MapController.sInstance.Position2NearCoord(obj.transform.localPosition) -
					new Vector2Int(1, 0));

				//次に、直前とその次を比較して、続きの座標を生成
				Vector2Int nextCoord = Vector2Int.minValue;
				int count = ShopDialog.sInstance.SuccessionInfo.Count;
				if (2 <= count)
				{
					nextCoord = MapController.sInstance.GetSuccessionNextCoord(
						isTile,
						ShopDialog.sInstance.SuccessionInfo[count - 1],
						ShopDialog.sInstance.SuccessionInfo[count]);
				}
				//２回目の時は、使っていない座標で適当なものを使う
				else
				{
					Dictionary<MapController.MAP_DIRECTION, Vector2Int> choices =
						MapController.sInstance.GetNeighborEmptyCoord(
							isTile,
							ShopDialog.sInstance.SuccessionInfo[count]
						);
					if (0 != choices.Count)
					{
						nextCoord = choices.First().Value;
					}
				}

				//最後にオブジェクト作る
				ObjectManager newObject = GameController.sInstance.ItemReposit((ItemList)obj.m_ObjectType, obj.HasTurned, nextCoord, true);
				GameCamera.MoveHighSpeed((Vector2)newObject.transform.localPosition);
			}
		}
	}

	/**
		@return true: 継続して置くことが出来るか.
	 */
	bool IsContinuousRepositEnable(ObjectManager manager,
		out DecoPartConnect connect,
		out DecoPartTile tile)
	{
		// Both outs start null and are filled only if the connector and tile checks are reached.
		// For fields, flowerbeds and trees both stay null, so callers treat the object as a tile.
		connect = null;
		tile = null;

		ItemList item = manager.m_Item;

		// Fields can continue unless none is in the box and fields are sold out.
		if (item == ItemList.FIELD)
		{
			//この決定は続けて置ける設定
			//Aがストックにいる、もしくは、Box以上のものに対して操作をしている
			if (PlayerController.GetCountInBox(ItemList.FIELD) == 0 &&
				SoldOutUtility.IsFieldSoldOut())
			{
				return false;
			}

			return true;
		}

		// Flowerbeds need the LetsFlower tutorial finished, then follow the same box and sold-out
		// rule.
		if (item == ItemList.FLOWERBED)
		{
			if (TutorialController.IsTutorialEnd("LetsFlower"))
			{
				//AがPositin数の中にいる、もしくは、PossitinCount以上に対して操作している
				if (PlayerController.GetCountInBox(ItemList.FLOWERBED) == 0 &&
					SoldOutUtility.IsFlowerBedSoldOut())
				{
					return false;
				}
				return true;
			}
			return false;
		}

		// Trees need only the Banana tutorial finished.
		if (ItemUtility.IsTreeItem(item))
		{
			if (TutorialController.IsTutorialEnd("Banana"))
			{
				return true;
			}
			return false;
		}

		//コネクタ系
		connect = manager.GetComponent<DecoPartConnect>();
		if (connect != null)
		{
			return true;
		}

		//Tile系
		tile = manager.GetComponent<DecoPartTile>();
		if (tile != null)
		{
			return true;
		}
		return false;
	}



#region Touchを押したとき


#region Characterを押したときの処理
	private void TapReactionWhenCharacter(GameObject hitObj, bool isNamePlateEnable, Vector3 position)
	{
		Character chara = hitObj.transform.GetComponent<Character>();
		if (chara != null)
		{
			chara.TapReaction();

			//タップ反応
			if (chara.IsNormal())
			{
				// The name plate opens when the state allows one, or when the second map is open
				// and the state allows the accessory shop. In flags, bit 0x01 marks a name-plate
				// state and 0x2 an open second map; both together give 3.
				if (AccessoryUtil.IsNamePlateEnableState(chara.State) ||
					(PlayerController.I.IsSecondMapOpened() && AccessoryUtil.IsAccessoryShopEnableState(chara.State)))
				{
					int flags = 0;
					if (AccessoryUtil.IsNamePlateEnableState(chara.State))
					{
						flags |= 0x01;
					}
					if (PlayerController.I.IsSecondMapOpened())
					{
						flags |= 0x2;
					}
					UIController.sInstance.NamePlateActiveOn(chara, position, flags);
				}
			}
		}
	}

	void TouchPhaseBeginCharacter(Character chara, RaycastHit raycastHit)
	{
		// Records the touched object for later touch phases.
		m_ObjTouchFlag = true;
		m_HitObj = raycastHit.transform.gameObject;
	}

	void ShowCharacterNamePlate(Character chara, GameObject hitObject, Camera gameCamera, Camera uiCamera, int flags)
	{
		// The world position is projected to the screen and back into UI camera space. The plate
		// is then lowered by 50 × (10 / orthographicSize), which is 50 at size 10 and 25 at size
		// 20, so the gap shrinks as the camera zooms out.
		Vector3 screenPos = gameCamera.WorldToScreenPoint(hitObject.transform.position);
		Vector3 uiPos = uiCamera.ScreenToWorldPoint(screenPos);
		Vector3 namePlatePos = new Vector3(
			uiPos.x, uiPos.y + -50.0f * (10.0f / gameCamera.orthographicSize),
			-50.0f);
		UIController.sInstance.NamePlateActiveOn(chara, namePlatePos, flags);
	}

	/// <summary>
	/// Returns true when the tap was taken as a traveler interaction. Another player's traveler
	/// that is not working shows a speech bubble with its first speech text, and tapping the bubble
	/// opens its dialog. The player's own traveler, outside a friend island, either opens its
	/// dialog or collects its present.
	/// </summary>
	private bool SpeechTraveler(Character chara)
	{
		bool isFriendIsland = FriendIslandController.In();
		
		if (!chara.IsWorking() && chara.IsTraveler())
		{
			TravelerParam param = (TravelerParam)chara.SubParam;
			List<string> speechTexts = param.GetSpeechText();
			SpeechManager speech = CatController.sInstance.SpeechNoLabel(chara, (o) =>
				{
					UIController.OpenOtherTravelerDialog(chara, () =>
						{
							param.EndSpeech();
						});
				}, 0f, speechTexts[0]);
			// When the bubble has a CatAnchor child, the traveler's speech state is attached to
			// it.
			Transform anchor = speech.transform.FindChild("CatAnchor");
			if (anchor != null)
			{
				param.SetSpeechState(anchor, 0.01f);
			}
			return true;
		}
		else if (chara.IsMyTraveler() && !isFriendIsland)
		{
			if (chara.State == CharacterState.MyTraveler)
			{
				TravelerParam param = (TravelerParam)chara.SubParam;
				UIController.OpenMyTravelerDialog(chara, () =>
					{
						param.EndSpeech();
					});
				param.SetSpeechState(null, 0.01f);
			}
			else if (chara.State == CharacterState.MyTravelerPresent)
			{
				// m_travelerPresentReceive blocks a second request while one is pending; it is
				// cleared on a network error or when the result dialog closes.
				if (m_travelerPresentReceive)
				{
					return false;
				}
				m_travelerPresentReceive = true;
				WebRequest.sInstance.ReqTravelerGetPresent(
				(result) =>
					{
						List<Drarivan.Models.ItemRewardModel> ir = result.self.presents;
						if (ir == null || ir.Count <= 0)
						{
							Debug.LogError("Present Data is Empty!");
							UIController.OpenNetworkErrorDialog(null, null);
						}
						else
						{
							if (MissionController.I != null)
							{
								MissionController.I.AddCount(MissionType.TRAVELER, 1, -1);
							}
							EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.MeowConnectStart);
							EL_Singleton<TravelerController>.GetInstance().SetPresent(false);
							// Only treasure items are added to the player's count here, before
							// their dialog opens; the dictionary is refreshed when it closes.
							if (EL_Singleton<TravelerController>.GetInstance().IsTreasureItem(ir[0].item))
							{
								string message = string.Format(GameString.GetString("TRAVELER_GET_TREASURE"),
									GameString.GetString(ItemNameCache.ToStringCache(ir[0].item)));
								PlayerController.AddItemCount(ir[0].item, ir[0].itemCount);
								UIController.OpenGetTreasure(ir[0].item, message, () =>
									{
										m_travelerPresentReceive = false;
										EL_Singleton<TravelerController>.GetInstance().UpdateDictionary();
										Tutorial_TravelerDictionary.OnGetDictionaryItem();
										EL_Singleton<TravelerController>.GetInstance().GetBasePoint().ShowPresentBox(false);
										chara.ChangeState(CharacterState.MyTraveler);
									});
							}
							else
							{
								string message = string.Format(GameString.GetString("TRAVELER_GET_ITEM"),
									GameString.GetString(ItemNameCache.ToStringCache(ir[0].item)));
								UIController.OpenGetItemDialog(ir[0].item, message, () =>
									{
										m_travelerPresentReceive = false;
										EL_Singleton<TravelerController>.GetInstance().GetBasePoint().ShowPresentBox(false);
										chara.ChangeState(CharacterState.MyTraveler);
									});
							}
						}
						// The like count, mails and other travelers are updated from the response
						// on every success path, including an empty present list.
						if (result.self != null)
						{
							EL_Singleton<TravelerController>.GetInstance().SetLikeCount(result.self.goodCount);
						}
						if (result.mails != null)
						{
							EL_Singleton<TravelerController>.GetInstance().UpdateMailList(result.mails);
						}
						if (result.others != null)
						{
							EL_Singleton<TravelerController>.GetInstance().UpdateOtherTraveler(result.others);
						}
					},
				(error) =>
					{
						UIController.OpenNetworkErrorDialog(null, null);
						m_travelerPresentReceive = false;
					});
			}
			else
			{
				// Other states of the player's own traveler are not handled, so the tap is
				// reported as not taken.
				return false;
			}
			return true;
		}
		return false;
	}
#endregion // Characterを押したときの処理

#endregion // Touchを押したとき

}
