/*
 * Turns one pointer per frame, from a touch or the mouse, into icon dragging, button presses and
 * drop actions on world objects. GetInput reduces the input to a screen position and a TouchPhase,
 * and CheckMoveUIObj branches on that phase. On press it hit-tests the UI camera, on hold or move
 * it drags the held icon, and on release it acts on whichever manager component m_HitObj carries
 * before resetting the shared flags. Because of that, m_HitUI, m_MoveUIBeganPos, m_OldHitUI and
 * the flag fields carry state from one call to the next and must be set on press before the drag
 * and release frames read them. CheckNearPoint finds the nearest grid point that can take the
 * object currently being moved, and the two decoration helpers handle taps on decoration objects.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class TouchController : MonoBehaviour {
        /// <summary>
        /// 更新(タッチ移動)
        /// </summary>
        public void CheckMoveUIObj() {
                //1回目のクリックやタップ

                // タッチ情報
                Vector3 inputPosition = Vector3.zero;       //!< カメラに映っている位置
                // Canceled is the default that GetInput leaves when no touch is active and no
                // mouse-button state applies. No branch tests for it directly, but it still
                // reaches the release branch while m_MoveUIObjectBeganFlag is set.
                TouchPhase inputPhase = TouchPhase.Canceled;//!< 接地状態

                // タッチ情報取得
                GetInput(out inputPosition, out inputPhase);

                //Touchした
                if (inputPhase == TouchPhase.Began) {

                        // This flag stays true through Stationary and Moved frames and is cleared
                        // only in the release branch. So a later frame whose phase is none of
                        // Began, Stationary or Moved (for example Canceled) still runs the release
                        // handling, exactly once.
                        m_MoveUIObjectBeganFlag = true; //タッチ移動開始中のフラグ立てる
                        // Every new press restarts the counters and m_IsMoved. m_IsMoved becomes
                        // true only after a Moved frame.
                        m_TouchMoveCount = 0;		//タッチ移動の回数リセット
                        m_Reverb_X = 0;         	//タッチの移動量をリセット
                        m_Reverb_Y = 0;         	//タッチの移動量をリセット
                        m_IsMoved = false;

                        m_TouchingFlag = true;
                        // Each press clears CapsulePos1 and the camera's touch-move state through
                        // GameController before any hit test is made.
                        CapsulePos1 = Vector3.zero;
                        GameController.TouchCameraMoveReset();

                        //タイトル後1回目のタッチなら
                        if (Input.touchCount > 0) m_PrevInputPosition = inputPosition;

                        // m_PrevInputPosition holds the press point for both kinds of input.
                        // GetInput stores the mouse position there on mouse-down and leaves
                        // inputPosition at zero, and the line above copies the touch position
                        // there for touches. The world point computed here is the origin for every
                        // later drag delta.
                        m_MoveUITouchBeganPos = m_UICamera.ScreenToWorldPoint(m_PrevInputPosition);

                        //タッチした位置からマウスカーソル方向(Vector3)
                        Ray ray = m_UICamera.ScreenPointToRay(m_PrevInputPosition);
                        // The ray goes from the UI camera through the press point. Only the first
                        // collider hit is looked at, and its tag decides whether it is treated as
                        // a draggable icon, a plain UI element or a button.
                        RaycastHit raycasthit;

                        //ray方向に障害物（カメラ外の障害物なら無効)
                        if (Physics.Raycast(ray, out raycasthit)) {
                                // The "UIObject" tag marks an icon that can be dragged. Its object
                                // and starting local position are kept so that the Stationary,
                                // Moved and release branches can move it and put it back.
                                if (raycasthit.transform.tag == "UIObject") {//タッチしたものが移動できるUIだったら
                                        m_MoveUIFlag = true;			//UI移動フラグ立てる
                                        m_HitUI = raycasthit.transform.gameObject;//ヒットしたゲームオブジェクトを格納
                                        // Most drop outcomes put the icon back at this position,
                                        // so it has to be captured before any movement happens.
                                        m_MoveUIBeganPos = m_HitUI.transform.localPosition;	//UIの現在位置を格納

                                        //振動（触れたとき）
                                        m_HitUI.GetComponent<Animation>().Play("SelectObjectAnimation");
                                        // The sound and any popup drag sprite depend on the icon's
                                        // name. Names not listed get the generic popup tap sound.
                                        switch (raycasthit.transform.name) {
                                                case "AX":
                                                        UIController.sInstance.m_AXPopUp.DragSprite();
                                                        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.PopUpTap);
                                                        break;
                                                case "PICKAX":
                                                        UIController.sInstance.m_PickaxPopUp.DragSprite();
                                                        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.SickleTap);
                                                        break;
                                                case "BASKET":
                                                        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.DrumTap);
                                                        break;
                                                default:
                                                        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.PopUpTap);
                                                        break;
                                        }
                                        // The tutorial is told the name of every draggable icon
                                        // that is pressed, after its sound has played.
                                        TutorialController.OnTapPopupItem(raycasthit.transform.name);
                                } else if (raycasthit.transform.tag == "UI" || raycasthit.transform.tag == "Scroller" || raycasthit.transform.tag == "ShutterItem") {
                                        // A hit on UI, Scroller or ShutterItem only marks a UI
                                        // touch. If the hit object's parent has a
                                        // ShutterParentManager, that manager's state is forced to
                                        // OPEN.
                                        m_UITouchFlag = true;

                                        var shutter = raycasthit.transform.parent.GetComponent<ShutterParentManager>();
                                        if (shutter != null)
                                                shutter.m_ShutterState = ShutterParentManager.ShutterState.OPEN;

                                } else if (raycasthit.transform.tag == "Button") {
                                        // A button gets a "Began" ButtonCheck and is remembered in
                                        // m_OldHitUI. Moved frames can then send "Moved" when the
                                        // pointer leaves it, and the release can send "Ended" if
                                        // the pointer never left.
                                        m_UITouchFlag = true;
                                        ButtonCheck(raycasthit.transform.gameObject, "Began");
                                        m_OldHitUI = raycasthit.transform.gameObject;
                                }
                        }
                } else if (inputPhase == TouchPhase.Stationary) {
                        // Stationary places the icon exactly as Moved does. For mouse input,
                        // GetInput reports Stationary only while the cursor sits at
                        // m_PrevInputPosition, which is the press point.
                        m_MoveUITouchNowPos = m_UICamera.ScreenToWorldPoint(inputPosition); //タッチした位置計算

                        //移動量
                        Vector3 vec = m_MoveUITouchNowPos - m_MoveUITouchBeganPos;

                        //移動後の位置計算
                        float x = vec.x + m_MoveUIBeganPos.x;
                        // The new position is the icon's starting local position plus the world
                        // delta under the UI camera, with FIRST_CAMERA_Y_OFFSET added on y.
                        // Example: a press at world (1, 2) now at (3, 5), with the icon starting
                        // at local (10, 20, z), gives (12, 23 + FIRST_CAMERA_Y_OFFSET, z). The z
                        // value always stays at its starting value.
                        float y = vec.y + m_MoveUIBeganPos.y + FIRST_CAMERA_Y_OFFSET;

                        // The null check lets these frames run when the press did not pick up a
                        // draggable icon. The Moved branch guards the icon the same way.
                        if (m_HitUI != null) m_HitUI.transform.localPosition = new Vector3(x, y, m_MoveUIBeganPos.z);//移動させる

                } else if (inputPhase == TouchPhase.Moved) {
                        m_MoveUITouchNowPos = m_UICamera.ScreenToWorldPoint(inputPosition); //タッチした位置計算

                        //移動量
                        Vector3 vec = m_MoveUITouchNowPos - m_MoveUITouchBeganPos;

                        //移動後の位置計算
                        float x = vec.x + m_MoveUIBeganPos.x;
                        float y = vec.y + m_MoveUIBeganPos.y + FIRST_CAMERA_Y_OFFSET;
                        if (m_HitUI != null) m_HitUI.transform.localPosition = new Vector3(x, y, m_MoveUIBeganPos.z);
                        // While a button is remembered, each Moved frame casts again from the
                        // current pointer. As soon as the ray hits a different object or nothing
                        // at all, the button gets a "Moved" check and is forgotten, so the release
                        // will not send it "Ended".
                        if (m_OldHitUI) {
                                Ray ray = m_UICamera.ScreenPointToRay(inputPosition);
                                RaycastHit hit;

                                if (Physics.Raycast(ray, out hit)) {
                                        if (m_OldHitUI != hit.transform.gameObject) {
                                                ButtonCheck(m_OldHitUI, "Moved");
                                                m_OldHitUI = null;
                                        }
                                } else {
                                        ButtonCheck(m_OldHitUI, "Moved");
                                        m_OldHitUI = null;
                                }
                        }
                        // Marks that at least one Moved frame has occurred since the press.
                        m_IsMoved = true;
                } else if (inputPhase == TouchPhase.Ended || m_MoveUIObjectBeganFlag) {
                        // Release branch. It runs on Ended, and also on the first later frame
                        // whose phase is not Began, Stationary or Moved while a press is still
                        // open.
                        m_MoveUIObjectBeganFlag = false;//タッチ移動の開始中フラグを戻す
                        // Drop handling applies only when a draggable icon was picked up in this
                        // gesture. m_MoveUIFlag is cleared at the end of this branch and also on
                        // the watering-can failure path.
                        if (m_MoveUIFlag && m_HitUI != null) {	//移動できるタグのUIなら
                                //aに移動してきたUIが配置できるかと、コスト足りているかのbool入れる
                                if (m_HitObj != null) {
                                        // All eight components are looked up first, but the
                                        // else-if chain below acts only on the first one present,
                                        // in this order: field, event breed, flower bed, tree,
                                        // rock, domestic animal, animal, explorer.
                                        FieldManager fieldMana = m_HitObj.transform.GetComponent<FieldManager>();
                                        FlowerBedManager flowerMana = m_HitObj.transform.GetComponent<FlowerBedManager>();

                                        ObstacleTreeManager treeMana = m_HitObj.transform.GetComponent<ObstacleTreeManager>();
                                        RockManager rockMana = m_HitObj.transform.GetComponent<RockManager>();

                                        DomesticAnimalManager animalMana = m_HitObj.GetComponent<DomesticAnimalManager>();
                                        AnimalManager aniMana = m_HitObj.GetComponent<AnimalManager>();
                                        ExplorerManager explorerMana = m_HitObj.transform.GetComponent<ExplorerManager>();
                                        EventBreedManager eventBreedMana = m_HitObj.transform.GetComponent<EventBreedManager>();

                                        //マナビが植える処理
                                        if (fieldMana != null) {
                                                // Only an empty plot (NONE) takes a crop. In any
                                                // other state the plot only hides its focus mark,
                                                // returns the icon and closes the popup.
                                                if (fieldMana.m_State == FieldManager.FieldState.NONE) {
                                                        // The icon's name must spell an ItemList member
                                                        // exactly, because Enum.Parse throws
                                                        // ArgumentException for any other string.
                                                        ItemList itemType = (ItemList)System.Enum.Parse(typeof(ItemList), m_HitUI.transform.name);

                                                        //すでに目的地にネコが向かっているか判定する(同じ目的地のネコは1匹のみ)
                                                        m_AlreadyFarmingFlag = CatController.IsAlreadyWorking(itemType);

                                                        //前回の焦点を消す
                                                        Transform focusMark = m_HitObj.transform.FindChild("Focus");
                                                        if (focusMark != null) {
                                                                focusMark.gameObject.SetActive(false);
                                                        }

                                                        // Stock is checked before cats, so a player who has
                                                        // neither sees the crop dialog. A cat already
                                                        // working on this item counts as available, so with
                                                        // IsAlreadyWorking true the crop is planted even
                                                        // when no cat is free.
                                                        if (PlayerController.GetItemCount(itemType) < 1) {	//生産物が足りない
                                                                UIController.OpenCautionDialogOfEmptyCrops(itemType);	//ダイアログを開く
                                                        } else if (PlayerController.GetFreeCatCount() < 1 && m_AlreadyFarmingFlag == false) {//フリーなネコがいないし、すでに農業をしているわけでない
                                                                UIController.OpenCatEmptyDialog();    	                                            //ネコ不足ダイアログを開く
                                                        } else {
                                                                GoCat(m_HitObj.transform.name);			                                    //ネコが農地に向かう
                                                                fieldMana.SetGrowTarget(m_HitUI.transform.name);		                            //栽培を開始
                                                                // Only the success path uses up the item. The cat is
                                                                // sent by the plot object's name, growing starts
                                                                // with the icon's name, and CreateUseItems gets the
                                                                // plot transform with the offset (0, 3.5, -2).
                                                                CreateUseItems(m_HitObj.transform, itemType, new Vector3(0.0f, 3.5f, -2.0f));       //アイテムを減らす
                                                        }

                                                        // Whatever the outcome of the checks above, the
                                                        // popup closes and the icon goes back to where it
                                                        // was when pressed.
                                                        UIController.HarvestPopUpClose();		      //栽培ポップアップを閉じる
                                                        m_HitUI.transform.localPosition = m_MoveUIBeganPos;   //位置を元に戻す(tag:ItemPopUp用)
                                                        m_HitUI.GetComponent<Animation>().Play("ReleaseObjectAnimation");//振動（離したとき）
                                                } else if (fieldMana.m_State != FieldManager.FieldState.NONE) {
                                                        //前回の焦点を消す
                                                        Transform focusMark = m_HitObj.transform.FindChild("Focus");
                                                        if (focusMark != null) {
                                                                focusMark.gameObject.SetActive(false);
                                                        }

                                                        m_HitUI.transform.localPosition = m_MoveUIBeganPos;             //位置を元に戻す(tag:ItemPopUp用)
                                                        m_HitUI.GetComponent<Animation>().Play("ReleaseObjectAnimation");//振動（離したとき）
                                                        UIController.HarvestPopUpClose();                               //栽培ポップアップを閉じる
                                                }

                                                //育てるイベントの処理
                                        } else if (eventBreedMana != null) {
                                                // Nothing happens unless the spot can be bred and is
                                                // not already breeding. Unlike plots, there is no
                                                // already-working exception here, so zero free cats
                                                // always opens the cat dialog.
                                                if (eventBreedMana.IsBreedable()) {     // 育てられていない
                                                        if (eventBreedMana.IsBreeding()) {  // 育てている最中
                                                                // 何もしない
                                                        } else {
                                                                //前回の焦点を消す
                                                                Transform focusMark = m_HitObj.transform.FindChild("Focus");
                                                                if (focusMark != null) {
                                                                        focusMark.gameObject.SetActive(false);
                                                                }

                                                                ItemList itemType = (ItemList)System.Enum.Parse(typeof(ItemList), m_HitUI.transform.name);
                                                                // Items that fail IsBreedableItem skip the dialogs,
                                                                // the start of breeding, the popup close and the
                                                                // icon reset.
                                                                if (eventBreedMana.IsBreedableItem(itemType)) { // 条件満たしたアイテム
                                                                        if (PlayerController.GetItemCount(itemType) < 1) {      // アイテムが足りない
                                                                                // The enum value is cast to an index into
                                                                                // m_ItemList.Param, so the order of ItemList must
                                                                                // match that table. STAFF items get the plain
                                                                                // empty-crop dialog, and all other shop types get
                                                                                // the shortage dialog.
                                                                                if (GameController.sInstance.m_ItemList.Param[(int)itemType].ShopType == ShopType.STAFF) { // アイテムを外部から増やせない
                                                                                        UIController.OpenCautionDialogOfEmptyCrops(itemType);	        // アイテム不足ダイアログを開く
                                                                                } else {                                                                // アイテムを外部から増やせる
                                                                                        // ショート可能なダイアログを開く
                                                                                        Dictionary<string, int> args = new Dictionary<string, int>() {
                                                                                                { "Item_0", (int)itemType },
                                                                                                { "ShortageCountItem_0", 0 },
                                                                                        };
                                                                                        // The chosen item is stored on the breed manager
                                                                                        // before the dialog opens. The arguments give item 0
                                                                                        // as its enum integer, with a shortage count of 0.
                                                                                        eventBreedMana.m_PopupSelectingItem = itemType;
                                                                                        UIController.OpenCautionDialog( CautionDialog.CautionType.SHORTAGE_EVENT_BREED, args );
                                                                                }

                                                                        } else if (PlayerController.GetFreeCatCount() < 1) {    // フリーなネコがいない
                                                                                UIController.OpenCatEmptyDialog();              // ネコ不足ダイアログを開く

                                                                        } else {
                                                                                GoCat(m_HitObj.transform.name);                 // ネコが育てる場所に向かう
                                                                                eventBreedMana.StartBreed(itemType);            // 育成を開始
                                                                                CreateUseItems(m_HitObj.transform, itemType, new Vector3(0.0f, 3.5f, -2.0f));       //アイテムを減らす
                                                                        }

                                                                        UIController.EventBreedPopUpClose();                    // 育成ポップアップを閉じる
                                                                        m_HitUI.transform.localPosition = m_MoveUIBeganPos;     // 位置を元に戻す
                                                                        m_HitUI.GetComponent<Animation>().Play("ReleaseObjectAnimation");// 振動（離したとき）

                                                                }
                                                        }
                                                }

                                                //花畑の処理
                                        } else if (flowerMana != null) {
                                                // Works like the plot branch, but uses GrowState,
                                                // the flower-seed dialog and a CreateUseItems offset
                                                // with z at -7.
                                                if (flowerMana.m_GrowState == FlowerBedManager.GrowState.NONE) {
                                                        ItemList itemType = (ItemList)System.Enum.Parse(typeof(ItemList), m_HitUI.transform.name);

                                                        //すでに目的地にネコが向かっているか判定する(同じ目的地のネコは1匹のみ)
                                                        m_AlreadyFarmingFlag = CatController.IsAlreadyWorking(itemType);

                                                        //前回の焦点を消す
                                                        Transform focusMark = m_HitObj.transform.FindChild("Focus");
                                                        if (focusMark != null) {
                                                                focusMark.gameObject.SetActive(false);
                                                        }

                                                        if (PlayerController.GetItemCount(itemType) < 1) {//花の種が足りない
                                                                UIController.OpenCautionDialogOfEmptyFlowerSeed(itemType);//花の種不足ダイアログを開く
                                                        } else if (PlayerController.GetFreeCatCount() < 1 && m_AlreadyFarmingFlag == false) {//フリーなネコがいないし、すでに花を育てる作業に運用されているわけでない
                                                                UIController.OpenCatEmptyDialog();                              //ネコ不足ダイアログを開く
                                                        } else {
                                                                GoCat(m_HitObj.transform.name);			                //ネコが花畑に向かう
                                                                // Planting takes the icon's name as a string, while
                                                                // the stock check above used the parsed ItemList
                                                                // value.
                                                                flowerMana.PlantFlowerSeed(m_HitUI.transform.name);		//花を植える開始
                                                                CreateUseItems(m_HitObj.transform, itemType, new Vector3(0.0f, 3.5f, -7.0f));       //アイテムを減らす
                                                        }

                                                        UIController.FlowerBedPopUpClose();		//花畑ポップアップを閉じる
                                                        m_HitUI.transform.localPosition = m_MoveUIBeganPos;	//位置を元に戻す(tag:ItemPopUp用)
                                                        m_HitUI.GetComponent<Animation>().Play("ReleaseObjectAnimation");	//振動（離したとき）
                                                } else if (flowerMana.m_GrowState != FlowerBedManager.GrowState.NONE) {
                                                        //前回の焦点を消す
                                                        Transform focusMark = m_HitObj.transform.FindChild("Focus");
                                                        if (focusMark != null) {
                                                                focusMark.gameObject.SetActive(false);
                                                        }

                                                        m_HitUI.transform.localPosition = m_MoveUIBeganPos;//位置を元に戻す(tag:ItemPopUp用)
                                                        m_HitUI.GetComponent<Animation>().Play("ReleaseObjectAnimation");//振動（離したとき）
                                                        UIController.FlowerBedPopUpClose();//花畑ポップアップを閉じる
                                                }

                                                //木の処理
                                        } else if (treeMana != null) {
                                                // The axe check and the name checks below are two
                                                // separate ifs. An axe dropped while
                                                // m_FruitTouchFlag is set does not cut the tree, but
                                                // it does reach the fruit branch further down.
                                                if (m_HitUI.transform.name == "AX" || m_HitUI.transform.name == "SignAxe") {
                                                        if (!m_FruitTouchFlag && !m_CutTreeFlag)//実がタッチされていない状態＆木を切っていない状態なら
                                                        {
                                                                m_HitUI.transform.localPosition = m_MoveUIBeganPos;//位置を元に戻す(tag:ItemPopUp用)
                                                                m_HitUI.GetComponent<Animation>().Play("ReleaseObjectAnimation");//振動（離したとき）
                                                                // The icon is reset and its release animation starts
                                                                // before CutDownTree runs.
                                                                CutDownTree(treeMana);	//木を切って、資材をくれる
                                                        }
                                                }

                                                // The sign icon uses the same guards as the axe: no
                                                // fruit touch and no tree already being cut.
                                                if ((m_HitUI.transform.name == "SignIcon") && !m_FruitTouchFlag && !m_CutTreeFlag) {
                                                        SetTreeSignBoard(treeMana);
                                                } else if (m_HitUI.transform.name == "WateringCan") {
                                                        // The TreeManager is read from the same object as
                                                        // ObstacleTreeManager and is used without a null
                                                        // check.
                                                        var man = m_HitObj.transform.GetComponent<TreeManager>();

                                                        // The can is accepted when a cat is free, or when a
                                                        // cat is already working on the tree's grow item.
                                                        // Growth then starts only from WAIT or NONE; in any
                                                        // other state nothing is reset here.
                                                        if (
                                                                PlayerController.GetFreeCatCount() > 0 ||
                                                                CatController.IsAlreadyWorking((ItemList)man.m_GrowItem)
                                                                ) {
                                                                if (man.m_State == TreeManager.TreeState.WAIT || man.m_State == TreeManager.TreeState.NONE) {
                                                                        man.SetGrowStart();

                                                                        m_HitUI.GetComponent<Animation>().Play("ReleaseObjectAnimation");//振動（離したとき）
                                                                        m_HitUI.transform.localPosition = m_MoveUIBeganPos;
                                                                        UIController.TreePopUpClose();
                                                                }
                                                        } else {//フリーな猫がいない＝長押し離し時
                                                                UIController.OpenCatEmptyDialog();

                                                                m_HitUI.transform.localPosition = m_MoveUIBeganPos;
                                                                m_HitUI.GetComponent<Animation>().Play("ReleaseObjectAnimation");

                                                                //全部falseにして、処理を通さないような処置
                                                                m_UITouchFlag = false;
                                                                // The failure path clears the touch, touchable and
                                                                // move flags and drops m_HitUI. Because m_HitUI is
                                                                // now null, the Detail cleanup at the end of the
                                                                // release skips this icon.
                                                                m_TouchableFlag = false;
                                                                m_MoveUIFlag = false;
                                                                UIController.TreePopUpClose();
                                                                if (m_HitUI != null) m_HitUI = null;

                                                                // This log appears only in builds where
                                                                // Property.release is false.
                                                                if (!Property.release) Debug.Log("Free cat is not enough!!");
                                                        }
                                                } else if (m_FruitTouchFlag) {
                                                        // A fruit touch ends with the flag cleared, the
                                                        // popup closed and the icon put back, with no
                                                        // animation.
                                                        m_FruitTouchFlag = false;
                                                        UIController.TreePopUpClose();
                                                        m_HitUI.transform.localPosition = m_MoveUIBeganPos;
                                                }

                                                //岩の処理
                                        } else if (rockMana != null) {
                                                // Rocks react only to the PICKAX icon. Any other
                                                // icon name does nothing in this branch.
                                                if (m_HitUI.transform.name == "PICKAX")//岩専用ツールだったら
                                                {
                                                        m_HitUI.transform.localPosition = m_MoveUIBeganPos;//位置を元に戻す(tag:ItemPopUp用)
                                                        m_HitUI.GetComponent<Animation>().Play("ReleaseObjectAnimation");//振動（離したとき）
                                                        CrushRock(rockMana);			//岩を砕く
                                                }
                                                //家畜の処理
                                        } else if (animalMana != null) { // 家畜（=作物が選択されているのか）
                                                // Dropping on the pen object itself. While
                                                // m_CareAnimalFlag is set, feeding is skipped here
                                                // and the care block after the chain sends the cat
                                                // instead.
                                                AnimalManager animalManager = null;
                                                if (m_CareAnimalFlag == false) {
                                                        ItemList animalItem = (ItemList)animalMana.m_GrowItem;		   //畜産物の種類を格納
                                                        ItemList foodItem = ItemList.NONE;
                                                        // Maps the produce to the food it needs: EGG to
                                                        // WHEAT, HONEY to ASTRAGALUS, MILK to CORN and PORK
                                                        // to CARROT. Any other produce leaves foodItem at
                                                        // NONE, and the stock check then reads the count for
                                                        // NONE.
                                                        switch (animalItem) {
                                                                case ItemList.EGG:
                                                                        foodItem = ItemList.WHEAT;
                                                                        break;
                                                                case ItemList.HONEY:
                                                                        foodItem = ItemList.ASTRAGALUS;
                                                                        break;
                                                                case ItemList.MILK:
                                                                        foodItem = ItemList.CORN;
                                                                        break;
                                                                case ItemList.PORK:
                                                                        foodItem = ItemList.CARROT;
                                                                        break;
                                                        }

                                                        //すでに目的地にネコが向かっているか判定する(同じ目的地のネコは1匹のみ)
                                                        m_AlreadyAimalCareFlag = CatController.IsAlreadyWorking(animalMana.gameObject);

                                                        if (PlayerController.GetItemCount(foodItem) < 1) {
                                                                //アイテム不足ダイアログを開く
                                                                UIController.OpenCautionDialogOfEmptyCrops(foodItem);
                                                        } else if (PlayerController.GetFreeCatCount() < 1 && m_AlreadyAimalCareFlag == false) { // フリーなネコがいないし、すでに畜産業をしているわけでない
                                                                //ネコ不足ダイアログを開く
                                                                UIController.OpenCatEmptyDialog();
                                                        } else {
                                                                // Feeds only the first child animal that is active,
                                                                // in state NONE, and whose CheckType accepts the
                                                                // food's name. If no child qualifies, no item is
                                                                // used, no cat is sent and no gauge appears.
                                                                foreach (Transform child in animalMana.m_AnimalsObject.transform)
                                                                {
                                                                        var man = child.GetComponent<AnimalManager>();
                                                                        if (man != null && man.gameObject.activeSelf &&
                                                                            man.m_State == AnimalManager.AnimalState.NONE && man.CheckType(foodItem.ToString())) {
                                                                                CreateUseItems(man.transform, foodItem, new Vector3(1.0f, 3.0f, -1.0f));       //アイテムを減らす
                                                                                animalManager = man;
                                                                                GoCat(animalManager.name);
                                                                                break;
                                                                        }
                                                                }
                                                        }
                                                }

                                                //位置を元に戻す(tag:ItemPopUp用)
                                                m_HitUI.transform.localPosition = new Vector3(-110.0f, 110.0f, -1.0f);
                                                // The icon has just been moved to the fixed local
                                                // point (-110, 110, -1) instead of m_MoveUIBeganPos.
                                                // This happens whether or not an animal was fed.
                                                m_HitUI.GetComponent<Animation>().Play("ReleaseObjectAnimation");	//振動（離したとき）

                                                // ゲージ表示
                                                if (animalManager != null) {
                                                        // The gauge position goes from the animal's world
                                                        // position to the screen through the game camera,
                                                        // then back to a world point through the UI camera,
                                                        // with z pinned at -50.
                                                        var wordPos = animalManager.transform.position;
                                                        var screenPos = m_GameCamera.WorldToScreenPoint(wordPos);
                                                        var uiWordPos = m_UICamera.ScreenToWorldPoint(screenPos);
                                                        var newUiPos = new Vector3(uiWordPos.x, uiWordPos.y, -50.0f
                                                        );
                                                        UIController.GrowMeterActiveOn(animalManager, newUiPos,
                                                                animalManager.m_State.ToString());
                                                }
                                                //動物の処理
                                        } else if (aniMana != null) {
                                                // Dropping on an animal: the pen is resolved through
                                                // m_Parent, and then the same feeding rules apply.
                                                animalMana = aniMana.m_Parent.GetComponent<DomesticAnimalManager>();
                                                AnimalManager animalManager = null;
                                                // Here the icon reset and the gauge sit inside this
                                                // check. So while the care flag is set, only the
                                                // care block after the chain moves the icon.
                                                if (m_CareAnimalFlag == false) {
                                                        ItemList animalItem = (ItemList)animalMana.m_GrowItem;		    //畜産物の種類を格納
                                                        ItemList foodItem = ItemList.NONE;
                                                        switch (animalItem) {
                                                                case ItemList.EGG:
                                                                        foodItem = ItemList.WHEAT;
                                                                        break;
                                                                case ItemList.HONEY:
                                                                        foodItem = ItemList.ASTRAGALUS;
                                                                        break;
                                                                case ItemList.MILK:
                                                                        foodItem = ItemList.CORN;
                                                                        break;
                                                                case ItemList.PORK:
                                                                        foodItem = ItemList.CARROT;
                                                                        break;
                                                        }

                                                        //すでに目的地にネコが向かっているか判定する(同じ目的地のネコは1匹のみ)
                                                        m_AlreadyAimalCareFlag = CatController.IsAlreadyWorking(animalMana.gameObject);

                                                        if (PlayerController.GetItemCount(foodItem) < 1) {
                                                                UIController.OpenCautionDialogOfEmptyCrops(foodItem);	//アイテム不足ダイアログを開く
                                                        } else if (PlayerController.GetFreeCatCount() < 1 && m_AlreadyAimalCareFlag == false) { // フリーなネコがいないし、すでに畜産業をしているわけでない
                                                            UIController.OpenCatEmptyDialog();    		                    //ネコ不足ダイアログを開く
                                                        } else {
                                                            foreach (Transform child in animalMana.m_AnimalsObject.transform)
                                                            {
                                                                    var man = child.GetComponent<AnimalManager>();
                                                                    if (man != null && man.gameObject.activeSelf &&
                                                                        man.m_State == AnimalManager.AnimalState.NONE && man.CheckType(foodItem.ToString()))
                                                                    {
                                                                        CreateUseItems(man.transform, foodItem, new Vector3(1.0f, 3.0f, -1.0f));       //アイテムを減らす
                                                                        animalManager = man;
                                                                        GoCat(animalManager.name);
                                                                        break;
                                                                    }
                                                            }
                                                        }

                                                        //位置を元に戻す(tag:ItemPopUp用)
                                                        m_HitUI.transform.localPosition = new Vector3(-110.0f, 110.0f, -1.0f);
                                                        m_HitUI.GetComponent<Animation>().Play("ReleaseObjectAnimation");	//振動（離したとき）

                                                        // ゲージ表示
                                                        if (animalManager != null) {
                                                                var wordPos = animalManager.transform.position;
                                                                var screenPos = m_GameCamera.WorldToScreenPoint(wordPos);
                                                                var uiWordPos = m_UICamera.ScreenToWorldPoint(screenPos);
                                                                var newUiPos = new Vector3(uiWordPos.x, uiWordPos.y, -50.0f
                                                                );
                                                                UIController.GrowMeterActiveOn(animalManager, newUiPos,
                                                                        animalManager.m_State.ToString());
                                                        }
                                                }
                                                //探索の処理
                                        } else if (explorerMana != null) {
                                                // Exploring starts only when the spot is idle and no
                                                // cat is working there. The shovel icon's name is
                                                // parsed as an ItemList member.
                                                if (explorerMana.m_ExplorerState == ExplorerManager.ExplorerState.NONE && !explorerMana.IsWorkingCat) {
                                                        ItemList spadeItem = (ItemList)System.Enum.Parse(typeof(ItemList), m_HitUI.transform.name);

                                                        if (PlayerController.GetItemCount(spadeItem) < 1) {
                                                                UIController.OpenCautionDialogOfEmptyExplorerScoop(spadeItem);	//シャベルが足りない
                                                        } else if (PlayerController.GetFreeCatCount() < 1) {
                                                                UIController.OpenCatEmptyDialog();    	                                                                        //ネコ不足ダイアログを開く
                                                        } else {
                                                                GoCat(m_HitObj.transform.name);			                                                        //ネコが農地に向かう
                                                                explorerMana.StartExploring(m_HitUI.transform.name);		                                        //栽培を開始
                                                                CreateUseItems(m_HitObj.transform, spadeItem, new Vector3(0.0f, 3.5f, -7.0f));	        	//アイテムを減らす
                                                        }

                                                        UIController.ExplorerPopUpClose();		      //ポップアップを閉じる
                                                        m_HitUI.transform.localPosition = m_MoveUIBeganPos;   //位置を元に戻す(tag:ItemPopUp用)
                                                        m_HitUI.GetComponent<Animation>().Play("ReleaseObjectAnimation");//振動（離したとき）

                                                } else if (explorerMana.m_ExplorerState == ExplorerManager.ExplorerState.FINISH && Singleton<DialogManager>.I.ForefrontPanel == null) {
                                                        // A finished exploration opens its receive flow only
                                                        // when DialogManager has no panel in front.
                                                        explorerMana.OnTap();//終わっていたら、受け取りダイアログを開く

                                                } else if (explorerMana.m_ExplorerState == ExplorerManager.ExplorerState.EXPLORING) {
                                                        // While exploring, a drop only puts the icon back
                                                        // and closes the popup.
                                                        m_HitUI.transform.localPosition = m_MoveUIBeganPos;                 //位置を元に戻す(tag:ItemPopUp用)
                                                        m_HitUI.GetComponent<Animation>().Play("ReleaseObjectAnimation");   //振動（離したとき）
                                                        UIController.ExplorerPopUpClose();                                  //オブジェクト情報ポップアップを閉じる
                                                }
                                        }
                                } else if (m_HitUI.transform.localPosition != m_MoveUIBeganPos) { //移動するポップアップが元の場所にないのなら
                                        // With no target object, a moved icon only plays its
                                        // release animation. Its position is not restored in this
                                        // branch.
                                        m_HitUI.GetComponent<Animation>().Play("ReleaseObjectAnimation");	//振動（離したとき）
                                }
                        }

                        //種まきをしたかどうかのフラグ立っていたら
                        if (m_SeedsFlag || m_IsFlowerBedSeed) {
                                // These seed flags send a cat to m_HitObj after the chain,
                                // independent of which branch ran.
                                GoCat(m_HitObj.transform.name);
                        }

                        //動物のお世話をしたかどうかのフラグ立っていたら
                        if (m_CareAnimalFlag) {
                                // For animal care the cat goes to m_HitObj, the icon moves to the
                                // same fixed point the feeding branches use, and the animal popup
                                // closes.
                                GoCat(m_HitObj.transform.name);//猫オーパー

                                if (m_HitUI != null) {
                                        m_HitUI.transform.localPosition = new Vector3(-110.0f, 110.0f, -1.0f);
                                }
                                UIController.AnimalPopUpClose();//ポップアップを閉じる

                                //キャラの位置にレベルゲージを表示する
                                if (m_LastHitAnimal != null) {
                                        // The gauge is placed over m_LastHitAnimal with the same
                                        // camera conversion as the feeding branches. The field is
                                        // then cleared, whether or not it carried an
                                        // AnimalManager.
                                        AnimalManager animalMana = m_LastHitAnimal.GetComponent<AnimalManager>();

                                        if (animalMana != null) {
                                                var wordPos = animalMana.transform.position;
                                                var screenPos = m_GameCamera.WorldToScreenPoint(wordPos);
                                                var uiPos = m_UICamera.ScreenToWorldPoint(screenPos);
                                                var newUiPos = new Vector3(uiPos.x, uiPos.y, -50.0f);
                                                UIController.GrowMeterActiveOn(animalMana, newUiPos, animalMana.m_State.ToString());
                                        }
                                        m_LastHitAnimal = null;
                                }
                        }

                        //一回クリックした(上げた)ら最初の状態に戻す
                        m_UITouchFlag = false;
                        // These flags describe one gesture only and are cleared on every release,
                        // after all the checks above have read them.
                        m_MoveUIFlag = false;
                        m_SeedsFlag = false;
                        m_IsFlowerBedSeed = false;
                        m_CutTreeFlag = false;
                        m_CareAnimalFlag = false;

                        if (m_OldHitUI != null) {
                                // "Ended" reaches a button only if the pointer was still over it;
                                // otherwise a Moved frame has already forgotten it.
                                ButtonCheck(m_OldHitUI, "Ended");
                                m_OldHitUI = null;
                        }

                        //UIに移動可能なオブジェクトがタッチされた後なら
                        if (m_HitUI != null) {
                                //ShutterItemのDetailを閉じる
                                foreach (Transform child in m_HitUI.transform) {
                                        // Only direct children named "Detail" are hidden. Deeper
                                        // descendants are not searched.
                                        if (child != null && child.name == "Detail") {
                                                child.gameObject.SetActive(false);
                                        }
                                }
                                m_HitUI = null;
                        }
                        // Clearing the touching flag last marks the gesture as fully finished for
                        // other code that reads it.
                        m_TouchingFlag = false;
                }
        }

        /// <summary>
        /// タッチ情報を取得する
        /// </summary>
        /// <param name="aInputPhase">取得したタッチ情報を代入するポインタ</param>
        void GetInput(out Vector3 aInputPosition, out TouchPhase aInputPhase) {
                // Defaults for frames with no touch and no mouse-button event or hold.
                aInputPosition = Vector3.zero;       // カメラに映っている位置
                aInputPhase = TouchPhase.Canceled;   // 接地状態

                // モバイルのタッチ方法
                if (Input.touchCount > 0) {
                        // Touch takes priority: while any touch exists, only touch 0 is read and
                        // the mouse is ignored.
                        aInputPosition = Input.GetTouch(0).position;
                        aInputPhase = Input.GetTouch(0).phase;
                } else if (Input.GetMouseButtonDown(0)) {//マウスクリックした時
			// On mouse-down the reported position stays at zero. The press point is stored in
			// m_PrevInputPosition, which the Began branch reads instead.
			aInputPhase = TouchPhase.Began;		//タッチ開始

                        //マウスの位置を保存し初期化
			m_PrevInputPosition = Input.mousePosition;
		} else if (m_PrevInputPosition == Input.mousePosition && Input.GetMouseButton(0)) {//位置が変わっていない時
			// Held means Stationary when the cursor is exactly at the press point and Moved
			// anywhere else. The comparison is with the press point, not with the previous frame.
			aInputPhase = TouchPhase.Stationary;	//タッチ静置中

                        //マウスの位置を保存し初期化
			aInputPosition = Input.mousePosition;
		} else if (m_PrevInputPosition != Input.mousePosition && Input.GetMouseButton(0)) {//位置が変わった時

			aInputPhase = TouchPhase.Moved;		//タッチ移動

                        //マウスの位置を保存し初期化
			aInputPosition = Input.mousePosition;
		} else if (Input.GetMouseButtonUp(0)) {//マウスクリックをやめた時
			// On the release frame GetMouseButton(0) is already false, so the two held checks fail
			// and this check is reached.
			aInputPhase = TouchPhase.Ended;		//タッチ終了

                        //マウスの位置を保存し初期化
			aInputPosition = Input.mousePosition;
		}
	}

	/// <summary>
	/// タッチ地点で最も近いグリッド位置を計算する
	/// </summary>
	/// <param name="touchPoint">タッチした位置</param>
	public Vector3 CheckNearPoint(Vector3 touchPoint, out Vector2Int outCoord) {
                // The touch's z is set to 0, so only x and y of the touch count, compared against
                // the full map point.
                touchPoint = new Vector3(touchPoint.x, touchPoint.y, 0.0f);

                Vector3 nearGrid = Vector3.zero;
                float nearestSqrDistance = float.MaxValue;
                // If no grid cell qualifies, the method returns Vector3.zero and this minValue
                // coordinate.
                outCoord = Vector2Int.minValue;

                //マップの描画上のグリッドの座標
		foreach (Vector2Int grid in MapController.sInstance.GetAllGridCoords()) {

			//配置する座標
			Vector2Int _grid = grid;

			//エリア外なら
			if (MapController.sInstance.GetGrid(_grid).m_ObjectType == MAP_ID.NOT_GRID) continue;

			//アイテム持っているなら
			if (GetMovingObject() != null) {
				// When an object is being moved, each cell must also have its far corner inside
				// the map and not NOT_GRID. The object is fetched again for every cell.
				ObjectManager _man = GetMovingObject().GetComponent<ObjectManager>();

				// Example: EdgeLength 3 gives len 2, so the cell (5, 5) is kept only if (3, 7) is
				// inside the map and is a grid cell.
				int len = _man.EdgeLength() - 1;
				Vector2Int _chkGrid = _grid + new Vector2Int(-len, +len);
				if (!MapController.sInstance.Inside(_chkGrid) || MapController.sInstance.GetGrid(_chkGrid).m_ObjectType == MAP_ID.NOT_GRID) continue;
			}

			Vector3 worldPoint = MapController.sInstance.GetMapGrid(grid).m_MapPoint;
			// Squared distance gives the same order as true distance without a square root.
			float sqrDistance = (touchPoint - worldPoint).sqrMagnitude;

			// The strict comparison keeps the first cell found when two distances are equal.
			if (nearestSqrDistance > sqrDistance) {
				nearestSqrDistance = sqrDistance;
				nearGrid = worldPoint;
				outCoord = grid;
			}
		}
		return nearGrid;
	}

	/*
	 * 装飾の拡張用タップ時アニメ再生
	 */
        private void _PlayDecopartsTapAnime(GameObject obj) {
                // The method does nothing when the object has no Animation component, or when a
                // clip is already playing.
                var anime = obj.GetComponent<Animation>();
                if (anime == null) return;
                if (anime.isPlaying) return;

                // Tries each clip name in m_DecopartsTapAnime that exists on the object. Play
                // stops the other clips on the same layer by default, so when several names exist,
                // the last one in the array is left playing.
                for (int i = 0; i < m_DecopartsTapAnime.Length; i++) {
                        if (anime.GetClip(m_DecopartsTapAnime[i]) != null) {
                                anime.Play(m_DecopartsTapAnime[i]);
                        }
                }
        }

	/// <summary>
	/// Handles a tap on a decoration object. Objects with a DecopartsManager may send a free cat
	/// and play the tap animation. Plain decorations only animate, and a pond also ripples.
	/// </summary>
	private void _TapDecoparts(ObjectManager obj) {
		DecopartsManager dcoMan = obj.GetComponent<DecopartsManager>();

		if (dcoMan != null) {
			// The cat is sent only when the decoration can be used and is not already animating.
			// The tap animation also needs IsAnimationEnable.
			if (dcoMan.CanUsing()) {
                                if (!dcoMan.IsPlayingAnimation()) { 
					CatController.GotoFreeCatToDecoparts(obj);

					if (dcoMan.IsAnimationEnable()) {
						_PlayDecopartsTapAnime(obj.gameObject);
					}
				}
			}

			// TapAction runs on every tap of a managed decoration, even when the checks above sent
			// no cat.
			dcoMan.TapAction();

		} else {//通常なら

			// Without a DecopartsManager, the tap animation plays with no cat and no conditions
			// beyond those inside the helper.
			_PlayDecopartsTapAnime(obj.gameObject);

                }

                // The ripple is checked separately from the branches above, so a pond ripples
                // whether or not it has a DecopartsManager.
                var pond = obj.GetComponent<DecoPond>();
                if ( pond != null) {
                        pond.PlayRipple();
                }
        }
}
