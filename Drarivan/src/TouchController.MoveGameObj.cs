/*
 * Turns one frame of touch input into map interaction: GetInput supplies the current screen
 * position and phase, and the method branches on that phase. On Began it raycasts into the scene,
 * fires immediate reactions on characters, animals, items and buttons, picks a single target into
 * m_HitObj and may start a harvest. Stationary frames time a long press that either lifts a
 * movable object into moving mode or shows a character nameplate. Moved frames cancel the
 * selection after a slide, keep harvesting by swiping, or drag the lifted object over the grid and
 * check whether it can be placed. On release the target's popup, meter or dialog opens, and unless
 * m_PushDisideButtonFlag is set MovingModeEnd runs; the phases share state only through member
 * fields such as m_HitObj, m_ObjTouchFlag, m_MovingModeFlag, m_StartHarvest and m_Deltatime, so
 * the Began branch has to run first for a touch to make sense.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// タッチコントローラー
/// </summary>
public partial class TouchController : MonoBehaviour
{
    /// <summary>
	/// オブジェクト移動処理
	/// </summary>
    private void CheckMoveGameObj()
    {
        Vector3 _tap_pos = Vector3.zero;	// タップ位置を一時保存する用
        TouchPhase _touch_phase = TouchPhase.Canceled;	// タップフェーズを一時保存する用

        // Both values are out parameters, so GetInput has to set them; the position is a screen
        // point and the phase selects the Began, Stationary or combined Moved and release branch
        // below.
        GetInput(out _tap_pos, out _touch_phase);

        // Touch start: the target for the whole touch is chosen here. The Stationary, Moved and
        // release branches read the fields set in this branch on later frames, so they assume it
        // ran first.
        if (_touch_phase == TouchPhase.Began)
        {//タップ直後
            // m_PrevInputPosition and m_MoveGameObjectBeganFlag are refreshed only while
            // Input.touchCount is above zero; with no reported touch, the ray below uses the
            // position stored on an earlier touch.
            if (Input.touchCount > 0)
            {
                m_PrevInputPosition = _tap_pos;
                m_MoveGameObjectBeganFlag = true;
            }

            // The slide start is converted through the assist camera, the same camera used for
            // m_SlideTouchNowPos in the Moved branch, so the two points can be compared by
            // distance there.
            m_SlideTouchBeganPos = m_TouchAssistCamera.ScreenToWorldPoint(m_PrevInputPosition);
            m_CameraTouchBeganPos = this.m_GameCamera.transform.position;
            // Per-touch state is reset: movement count, Reverb values, hold timer and the harvest
            // and order-cat flags. m_ObjTouchFlag starts false and turns true only when a target
            // is chosen below; m_OthersTouchFlag starts true and is cleared by a lift or by a
            // slide in moving mode.
            m_TouchMoveCount = 0;
            m_Reverb_X = 0.0f;
            m_Reverb_Y = 0.0f;
            m_ObjTouchFlag = false;
            m_OthersTouchFlag = true;
            m_StartHarvest = false;
            m_SelectOrderCat = false;
            m_Deltatime = 0.0f;
            bool throuthFlag = false;

            // Objects that pass the hit tests are gathered here instead of being selected at once;
            // the filtering loop after the raycast picks the single target from them.
            List<GameObject> Cmplist = new List<GameObject>();

            //オブジェクト移動
            Ray _Ray = m_GameCamera.ScreenPointToRay(m_PrevInputPosition);

            // Outside moving mode every collider on the ray is examined and can react; in moving
            // mode only the nearest hit is tested, and only to resume dragging.
            if (!m_MovingModeFlag)
            {
                // RaycastAll makes no promise about the order of its results, so the index 0 test
                // below refers to the first array entry, not necessarily the nearest collider.
                RaycastHit[] _rayHit = Physics.RaycastAll(_Ray);

                for (int i = 0; i < _rayHit.Length; i++)
                {
                    RaycastHit _hit = _rayHit[i];
                    Transform _tr = _hit.transform;
                    ObjectManager _objmana = _tr.GetComponent<ObjectManager>();//デフォルトオブジェクトのインフォ
                    Character _character = _tr.GetComponent<Character>();
                    // GetComponentInParent lets any child of a traveler base point react. A child
                    // named MailBox is left to the normal tag handling below.
                    var travBase = _tr.GetComponentInParent<TravelerBasePoint>();
                    // 郵便ポストは除く
                    if (travBase != null && _tr.name != "MailBox")
                    {
                        // The Dictionary child opens the traveler dictionary and informs its
                        // tutorial; other children ask the base for its traveler.
                        if (_tr.name == "Dictionary")
                        {
                            UIController.OpenTravelerDictionary();
                            Tutorial_TravelerDictionary.OnTapDictionary();
                        }
                        else
                        {
                            Character traveler = travBase.GetMyTraveler();
                            if (traveler != null)
                            {
                                // A true result from SpeechTraveler ends the whole method at once,
                                // so no target is selected, popups stay open and the remaining
                                // hits get no reaction.
                                if (this.SpeechTraveler(traveler))
                                {
                                    return;
                                }
                            }
                        }
                    }

                    // && binds tighter than ||, so this reads: first array entry, has a Character,
                    // tagged Chara, and either its state allows a nameplate or the second map is
                    // open. The loop then breaks with Cmplist still empty, so no object target is
                    // chosen for this touch.
                    if (i == 0 && _character != null && _tr.tag == "Chara" && AccessoryUtil.IsNamePlateEnableState(_character.State)
                            || i == 0 && _character != null && _tr.tag == "Chara" && PlayerController.I.IsSecondMapOpened())
                    {
                        // SpeechTraveler is asked first; only when it returns false does the
                        // character get its begin-touch handling and then its TapReaction.
                        if (this.SpeechTraveler(_character))
                        {
                            return;
                        }

                        // Character.TapReaction 実行
                        this.TouchPhaseBeginCharacter(_character, _hit);
                        _character.TapReaction();

                        break;
                    }
                    else if (_tr.tag == "GameObject" || _tr.tag == "OrderChara" || _tr.tag == "NonColorChangGameObject")
                    {
                        // Read as (touchable texture and not throuthFlag) or no ObjectManager: an
                        // object without ObjectManager skips the texture test and goes straight to
                        // the collider check.
                        if (IsTextureTouchable(_hit) && !throuthFlag || _objmana == null)
                        {
                            // IsUnImportantBoxCollider also receives the whole hit array, so
                            // whether this object qualifies can depend on what else lies on the
                            // ray.
                            if (IsUnImportantBoxCollider(_hit, _rayHit))
                            {
                                Cmplist.Add(_tr.gameObject);
                            }
                        }
                    }
                    else if (_character != null && _tr.tag == "Chara")
                    {
                        // Character.TapReaction 実行
                        _character.TapReaction();
                        // A Chara hit that is not the first entry, or whose state failed the test
                        // above, reacts before SpeechTraveler is asked; the scan goes on unless
                        // speech starts.
                        if (this.SpeechTraveler(_character))
                        {
                            return;
                        }
                    }
                    else if (_character != null && _tr.tag == "Customer")
                    {
                        // Character.TapReaction 実行
                        _character.TapReaction();
                    }
                    else if (_tr.tag == "FieldAnimal")
                    {
                        // The managers are probed in this order and only the first one found gets
                        // OnTouch.
                        MoleAnimationManager _mole = null;
                        CrabAnimationManager _crab = null;
                        HideSeekEventObjectManager _hideObj = null;
                        ButterflyAnimationManager _chou = null;
                        FunassyiMoleAnimationManager _funassyiMole = null;

                        if ((_mole = _tr.GetComponent<MoleAnimationManager>()) != null)
                        {
                            _mole.OnTouch();
                        }
                        else if ((_crab = _tr.GetComponent<CrabAnimationManager>()) != null)
                        {
                            _crab.OnTouch();
                        }
                        else if ((_hideObj = _tr.GetComponent<HideSeekEventObjectManager>()) != null)
                        {
                            _hideObj.OnTouch();
                        }
                        else if ((_chou = _tr.GetComponent<ButterflyAnimationManager>()) != null)
                        {
                            _chou.OnTouch();
                        }
                        else if ((_funassyiMole = _tr.GetComponent<FunassyiMoleAnimationManager>()) != null)
                        {
                            _funassyiMole.OnTouch();
                        }

                        // Any FieldAnimal hit clears m_HitObj and returns, even when none of the
                        // managers was present, so candidate selection, AllPopUpClose and the item
                        // lookup are skipped for this touch.
                        m_HitObj = null;
                        return;
                    }
                    else if (_tr.tag == "AreaCollider" || _tr.tag == "AreaObstacleCollider")
                    {
                        // なにもしない
                    }
                    else if (_tr.tag == "ExtendObject")
                    {
                        // An ExtendObject becomes m_HitObj immediately without entering Cmplist; a
                        // Cmplist candidate chosen after the loop replaces it, and this branch
                        // alone does not set m_ObjTouchFlag.
                        m_HitObj = _tr.gameObject;
                    }
                    else if (_tr.tag.Equals("CruiseShip"))
                    {
                        // The tap is forwarded only when the hit carries a CruiseShipHit whose
                        // cruiseShip reference is set.
                        var hit = _tr.GetComponent<CruiseShipHit>();
                        if (hit != null && hit.cruiseShip != null)
                        {
                            hit.cruiseShip.TapAction();
                        }
                    }

                    // Itemが存在している場合にアイテムの落下をする
                    if (_tr.name == "NetworkItem" || _tr.name == "LocalItem")
                    {
                        // This name check runs after the tag handling, for every hit. The item's
                        // parent transform is read directly, and GetRockStarItem is called only
                        // while DialogManager reports no forefront panel.
                        var rockManager = _tr.parent.GetComponent<RockManager>();
                        if (rockManager != null && Singleton<DialogManager>.I.ForefrontPanel == null)
                        {
                            rockManager.GetRockStarItem();
                        }
                    }

                    // Buttons set to TouchType.Begin fire here for every hit that carries one;
                    // buttons set to TouchType.Ended fire in the release branch on m_HitObj
                    // instead.
                    ButtonOnGame _button_on_game = _tr.GetComponent<ButtonOnGame>();
                    if (_button_on_game != null && _button_on_game.touchType == ButtonOnGame.TouchType.Begin)
                    {
                        _button_on_game.Touch(_tap_pos);
                    }
                }

                // heightTexTouch becomes true when Cmplist has more than one entry and one of them
                // is named CATHOUSE; it then lets DecoPartTile candidates through.
                var heightTexTouch = false;
                // Example: Cmplist filled as [A, CATHOUSE, Deco] is reversed to [Deco, CATHOUSE,
                // A]. With three entries and CATHOUSE present, Deco passes, CATHOUSE is skipped
                // and A passes last, so m_HitObj ends as A. Without CATHOUSE, a DecoPartTile is
                // skipped whenever there are two or more candidates.
                Cmplist.Reverse();
                foreach (var candidate in Cmplist)
                {
                    if (candidate == null) continue;

                    foreach (var entry in Cmplist)
                    {
                        if (Cmplist.Count > 1 && entry.name == "CATHOUSE")
                        {
                            heightTexTouch = true;
                        }
                    }

                    // A lone CATHOUSE can still be selected; it is skipped only when it shares the
                    // ray with other candidates.
                    if (Cmplist.Count > 1 && candidate.name == "CATHOUSE") continue;

                    var deco = candidate.GetComponent<DecoPartTile>();
                    if (deco != null && !heightTexTouch && Cmplist.Count > 1) continue;


                    // There is no break, so each candidate that survives the filters repeats these
                    // steps and overwrites m_HitObj; the last survivor in reversed order is the
                    // final target.
                    throuthFlag = true;
                    // 前回タッチしていたObjを保管
                    if (m_OldHitObj != m_HitObj) m_OldHitObj = m_HitObj;
                    // m_OldHitObj keeps the target from before this assignment so its Focus child
                    // can be hidden now and compared again on release, where the new target's
                    // Focus is shown.
                    if (m_HitObj != candidate.transform.gameObject)
                    {
                        m_HitObj = candidate.transform.gameObject;
                    }
                    if (m_OldHitObj != null)
                    {
                        // The previous target's Focus is hidden as soon as a new candidate is
                        // taken.
                        Transform _FocusTr = m_OldHitObj.transform.FindChild("Focus");
                        if (_FocusTr != null && !m_MovingModeFlag)
                        {
                            _FocusTr.gameObject.SetActive(false);
                        }
                    }
                    // If the chosen object is the one recorded in m_MovingObjInfo, dragging can
                    // resume through m_MovingObjFlag.
                    if (m_MovingObjInfo != null && m_HitObj == m_MovingObjInfo)
                    {
                        m_MovingObjFlag = true;
                    }
                    // m_ObjTouchFlag lets the Stationary and release branches act on this target;
                    // m_ObjButtonTouchFlag makes the release branch call ButtonCheck once.
                    m_ObjTouchFlag = true;
                    m_ObjButtonTouchFlag = true;
                }
            } else
			{
				// Physics.Raycast reports only the nearest hit. m_MovingObjFlag and m_ObjTouchFlag
				// are set only when that hit is m_MovingObjInfo and passes the same tag and
				// texture rules as above.
				RaycastHit _hit;

                // タッチリリース時と何かしらの理由で同時コールされた場合はホールドしない
                if (Physics.Raycast(_Ray, out _hit))
                {
                    ObjectManager _objmana = _hit.transform.GetComponent<ObjectManager>();
                    if (_hit.transform.tag == "GameObject" || _hit.transform.tag == "OrderChara" || _hit.transform.tag == "NonColorChangGameObject")
                    {
                        if (IsTextureTouchable(_hit) || _objmana == null)
                        {
                            if (m_MovingObjInfo != null && _hit.transform.gameObject == m_MovingObjInfo)
                            {
                                m_MovingObjFlag = true;
                                m_ObjTouchFlag = true;
                            }
                        }
                    }
                }
            }
            // 開いてるかもしれない開発ポップアップ
            UIController.AllPopUpClose();

            // 一番前にあるオブジェクトに触れた
            if (m_HitObj != null && !m_MovingModeFlag && m_ObjTouchFlag)
            {
                // This harvest step runs only for a target chosen in this touch outside moving
                // mode. Field, tree, flower bed and the APIARY name are tried in turn and at most
                // one of them acts, after which the object gets TapDark.
                ObjectManager obj = m_HitObj.GetComponent<ObjectManager>();

                // 畑＆果物タッチ処理
                if (obj != null)
                {
                    FieldManager _field;
                    TreeManager _tree;
                    FlowerBedManager _flower;
                    if ((_field = m_HitObj.GetComponent<FieldManager>()) != null)
                    {
                        // A finished field sets m_StartHarvest, which blocks lifting, leaves
                        // camera and focus untouched on release, and lets Moved frames harvest
                        // further fields, fruit and beds the finger passes over.
                        if (_field.m_State == FieldManager.FieldState.FINISH)
                        {
                            m_StartHarvest = true;
                            //果物を回収
                            _field.OnTap();
                        }
                    }
                    else if ((_tree = m_HitObj.GetComponent<TreeManager>()) != null)
                    {
                        if (_tree.m_State == TreeManager.TreeState.FINISH)
                        {
                            // Only the first active fruit sprite that has a FruitManager is cut
                            // per tap, followed by CheckFruit on the tree.
                            foreach (exSprite _sp in _tree.m_Fruits)
                            {
                                if (_sp.gameObject.activeSelf)
                                {
                                    FruitManager _fruit = _sp.GetComponent<FruitManager>();
                                    if (_fruit != null)
                                    {
                                        _fruit.FruitCut();
                                        _tree.CheckFruit();
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else if ((_flower = m_HitObj.GetComponent<FlowerBedManager>()) != null)
                    {
                        if (_flower.m_GrowState == FlowerBedManager.GrowState.FINISH)
                        {
                            m_StartHarvest = true;
                            _flower.HarvestFlower();

                            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.PatchTap);
                        }
                    }

                    else if (m_HitObj.name == "APIARY")
                    {
                        // The bee is found by the child path GameObject/BEE under the APIARY
                        // object and harvested only when its state is FINISH.
                        AnimalManager _bee = m_HitObj.transform.FindChild("GameObject/BEE").GetComponent<AnimalManager>();
                        if (_bee != null && _bee.m_State == AnimalManager.AnimalState.FINISH)
                        {
                            _bee.CheckType("HARVEST");
                        }
                    }

                    // Objectのタップ処理
                    obj.TapDark();
                }

                // Fruit and balloons are checked even when the target has no ObjectManager. A
                // fruit whose parent tree is FINISH is cut; a balloon gets OnTouch(true) and the
                // method returns, skipping the item lookup.
                FruitManager _hitFruit = null;
                BalloonAnimationManager _balloon = null;
                if ((_hitFruit = m_HitObj.GetComponent<FruitManager>()) != null)
                {
                    TreeManager _tree = _hitFruit.transform.parent.GetComponent<TreeManager>();
                    if (_tree != null && _tree.m_State == TreeManager.TreeState.FINISH)
                    {
                        m_StartHarvest = true;
                        _hitFruit.FruitCut();
                        _tree.CheckFruit();
                    }
                }
                else if ((_balloon = m_HitObj.GetComponent<BalloonAnimationManager>()) != null)
                {
                    _balloon.OnTouch(true);
                    return;
                }
            }
			// m_HitObj is not cleared by the resets above, so this can also apply to a target kept
			// from an earlier touch. A name matching an item is parsed into the ItemList value
			// that the lift code later passes to GetDiamondSide; Enum.Parse throws if the name is
			// not a member.
			if (m_HitObj != null && GameController.IsExistItem(m_HitObj.transform.name))
			{
				this.m_HitObjectItem = (ItemList)System.Enum.Parse(typeof(ItemList), m_HitObj.transform.name);
			}
        }
        else if (_touch_phase == TouchPhase.Stationary)
        {//タップ中&移動停止
            // Held without moving: long-press timing. Nothing happens unless a target was chosen
            // on Began and moving mode is off.
            if (!m_MovingModeFlag && m_ObjTouchFlag)
            {
                // レイ
                Ray _Ray = m_GameCamera.ScreenPointToRay(m_PrevInputPosition);
                // The ray is cast from m_PrevInputPosition, the stored start position, and work
                // continues only while m_HitObj is still among its hits.
                RaycastHit[] _rayHit = Physics.RaycastAll(_Ray);
                foreach (RaycastHit _hit in _rayHit)
                {
                    if (m_HitObj == _hit.transform.gameObject)
                    {
                        ObjectManager _objmana = m_HitObj.GetComponent<ObjectManager>();
                        if (_hit.transform.tag == "GameObject" || _hit.transform.tag == "NonColorChangGameObject")
                        {
                            // Lifting requires an ObjectManager whose m_MoveObjectFlag is set, and
                            // no harvest or order-cat selection in this touch.
                            if (_objmana != null && _objmana.m_MoveObjectFlag && !m_StartHarvest && !m_SelectOrderCat)
                            {
                                // Objects carrying BlockController never start the long press
                                // here.
                                if (m_HitObj.GetComponent<BlockController>()) continue;
                                
                                // 壊れている施設は移動できない
                                var facility = m_HitObj.GetComponent<ProcessingFacilityManager>();
                                if (facility != null && facility.m_HadBroken)
                                    continue;

                                // m_Deltatime adds the frame time for each frame the press is held
                                // on the target. Example: at 60 frames per second each frame adds
                                // about 0.0167, so one second of holding takes about 60 frames.
                                m_Deltatime += Time.deltaTime;

                                // While PlayerController reports move mode as inactive the timer
                                // is zeroed every frame, so neither lifting nor lifting-ready can
                                // start.
                                if (!PlayerController.IsMoveModeActived())
                                {
                                    m_Deltatime = 0.0f;
                                }
                                // The lift-up threshold is tested first; the lifting-ready flag in
                                // the else branch is set only while the timer is above
                                // START_LIFTING_TIME_SEC but not yet above START_LIFTUP_TIME_SEC.
                                if (START_LIFTUP_TIME_SEC < m_Deltatime)
                                {//一定時間押しっぱなしでオブジェ移動開始
                                    // Entering moving mode: the target is recorded as the moving
                                    // object, m_OthersTouchFlag is cleared and popups are closed
                                    // before the object's colliders are switched for moving.
                                    m_MovingObjInfo = m_HitObj;
                                    m_MovingModeFlag = true;
                                    m_MovingObjFlag = true;
                                    m_OthersTouchFlag = false;
                                    UIController.AllPopUpClose();

                                    // コライダー変更
                                    ColliderChange(_objmana, true);
                                    // 移動開始
                                    if (m_HitObj != null)
                                    {
                                        // エフェクトリセット
                                        _objmana.LiftReady();

                                        // 持ち上げOKエフェクト
                                        _objmana.m_IsBlink = true;

                                        //MovingModeの時はフチが消えてるはずだからFocusを消す
                                        Transform _FocusTr = m_HitObj.transform.FindChild("Focus");
                                        if (_FocusTr != null)
                                        {
                                            _FocusTr.gameObject.SetActive(false);
                                        }
                                        // The map is given -1, an empty name and ItemList.NONE for
                                        // the object's coordinate and EdgeLength; Moved frames
                                        // then test free space against this map with IsSpaced.
                                        MapController.sInstance.SetObjectType(_objmana.m_Coord,
                                                                              m_HitObj.GetComponent<ObjectManager>().EdgeLength(),
                                                                              -1, _objmana, string.Empty, ItemList.NONE, false);
                                        // m_CanPutFlag starts true and is recomputed from IsSpaced
                                        // on every Moved frame while dragging.
                                        m_CanPutFlag = true;
                                        // アイテムのタイプから持ち上げの切り取りのカウントをマイナスする
                                        int _side = GameController.GetDiamondSide(this.m_HitObjectItem);
                                        // _side comes from m_HitObjectItem, which Began sets only
                                        // when the target's name matches an ItemList member; the
                                        // move assist opens at the object's position with
                                        // m_PurchaseFlag.
                                        OpenObjectMoveAssist(this.m_MovingObjInfo.transform.position, _side,
                                                                this.m_MovingObjInfo, this.m_PurchaseFlag);
                                        // m_OldCoord keeps the cell the object was lifted from
                                        // before Moved frames overwrite m_Coord, and the static
                                        // ObjectManager.m_MovingObject is pointed at this object.
                                        _objmana.m_OldCoord = _objmana.m_Coord;
                                        ObjectManager.m_MovingObject = _objmana;
                                    }
                                }
                                else if (START_LIFTING_TIME_SEC < m_Deltatime && _objmana.m_MoveObjectFlag)
                                {
                                    // m_StartLifting is cleared again by a slide past the
                                    // threshold or on release.
                                    _objmana.m_StartLifting = true;
                                }
                            }
                        }

                        // キャラ長押しでネームプレート表示
                        else if (_hit.transform.tag == "Chara" && !m_StartHarvest && !m_SelectOrderCat)
                        {
                            // The character long press shares m_Deltatime with the object timer
                            // and is likewise zeroed while move mode is inactive.
                            m_Deltatime += Time.deltaTime;
                            if (!PlayerController.IsMoveModeActived())
                            {
                                m_Deltatime = 0.0f;
                            }
                            // The nameplate opens once the hold passes SHOW_NAMEPLATE_TIME_SEC and
                            // is not reopened while already active.
                            if (SHOW_NAMEPLATE_TIME_SEC < m_Deltatime && !UIController.sInstance.NamePlate.gameObject.activeSelf)
                            {
                                Character ch = _hit.transform.GetComponent<Character>();
                                if (ch != null && ch.IsNormal())
                                {
                                    if (AccessoryUtil.IsNamePlateEnableState(ch.State) ||
                                        PlayerController.I.IsSecondMapOpened() && AccessoryUtil.IsAccessoryShopEnableState(ch.State))
                                    {
                                        // Bit 0 marks a nameplate-enabled state and bit 1 an open
                                        // second map. Example: an enabled state on the first map
                                        // gives 1; the same with the second map open gives 3; an
                                        // accessory-shop state that is not nameplate-enabled, with
                                        // the second map open, gives 2.
                                        int flags = 0;
                                        flags |= AccessoryUtil.IsNamePlateEnableState(ch.State) ? 1 << 0 : 0;
                                        flags |= PlayerController.I.IsSecondMapOpened() ? 1 << 1 : 0;
                                        this.ShowCharacterNamePlate(ch, this.m_HitObj, this.m_GameCamera, this.m_UICamera, flags);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        else
        {//タップリリース
            // The enclosing else covers Moved, Ended and Canceled; Moved drives deselection, swipe
            // harvest and dragging.
            if (_touch_phase == TouchPhase.Moved)
            {
                // The current slide point uses the assist camera, matching m_SlideTouchBeganPos.
                m_SlideTouchNowPos = m_TouchAssistCamera.ScreenToWorldPoint(_tap_pos);

                // ドラッグされていたら処理
                if (!m_MovingModeFlag)
                {
                    // レイ
                    Ray _Ray = m_GameCamera.ScreenPointToRay(_tap_pos);
                    // Here the ray follows the current finger position, so the hold keeps counting
                    // only while the finger stays over m_HitObj.
                    RaycastHit[] _rayHit = Physics.RaycastAll(_Ray);
                    foreach (RaycastHit _hit in _rayHit)
                    {
                        if (m_HitObj == _hit.transform.gameObject)
                        {
                            ObjectManager _objmana = null;
                            if (m_HitObj != null)
                            {
                                _objmana = m_HitObj.GetComponent<ObjectManager>();
                            }
                            if (_hit.transform.tag == "GameObject" || _hit.transform.tag == "NonColorChangGameObject")
                            {
                                // This repeats the Stationary lift-up path for a finger that
                                // drifts while held. The distance check further down zeroes
                                // m_Deltatime on every frame the finger is more than 0.3 from its
                                // start, so only a hold near its start reaches the threshold.
                                if (_objmana != null && _objmana.m_MoveObjectFlag && !m_StartHarvest && !m_SelectOrderCat)
                                {
                                    // 壊れている施設は移動できない
                                    var facility = m_HitObj.GetComponent<ProcessingFacilityManager>();
                                    if (facility != null && facility.m_HadBroken)
                                        continue;

                                    m_Deltatime += Time.deltaTime;
                                    if (!PlayerController.IsMoveModeActived())
                                    {
                                        m_Deltatime = 0.0f;
                                    }
                                    if (m_Deltatime > START_LIFTUP_TIME_SEC)
                                    {//一定時間押しっぱなしでオブジェ移動開始
                                        // Same lift-up steps as in the Stationary branch; the two
                                        // copies need to stay in step when one changes.
                                        m_MovingObjInfo = m_HitObj;
                                        m_MovingModeFlag = true;
                                        m_MovingObjFlag = true;
                                        m_OthersTouchFlag = false;
                                        UIController.AllPopUpClose();

                                        // コライダー変更
                                        this.ColliderChange(_objmana, true);

                                        // 移動開始
                                        if (m_HitObj != null)
                                        {
                                            // エフェクトリセット
                                            _objmana.LiftReady();
                                            // 持ち上げOKエフェクト
                                            _objmana.m_IsBlink = true;

                                            //MovingModeの時はフチが消えてるはずだからFocusを消す
                                            Transform _FocusTr = m_HitObj.transform.FindChild("Focus");
                                            if (_FocusTr != null)
                                            {
                                                _FocusTr.gameObject.SetActive(false);
                                            }
                                            MapController.sInstance.SetObjectType(_objmana.m_Coord,
                                                                                  m_HitObj.GetComponent<ObjectManager>().EdgeLength(),
                                                                                  -1, _objmana, string.Empty, ItemList.NONE, false);
                                            m_CanPutFlag = true;
                                            // アイテムのタイプから持ち上げの切り取りのカウントをマイナスする
                                            int _side = GameController.GetDiamondSide(this.m_HitObjectItem);
                                            OpenObjectMoveAssist(this.m_MovingObjInfo.transform.position, _side, 
                                                                    this.m_MovingObjInfo, this.m_PurchaseFlag);
                                            _objmana.m_OldCoord = _objmana.m_Coord;
                                            ObjectManager.m_MovingObject = _objmana;
                                        }
                                    }
                                }
                            }
                        }
                        else if (m_StartHarvest)
                        {
                            // A swipe that started on a finished crop harvests every other field,
                            // ripe tree fruit and finished flower bed the finger passes; the
                            // field's OnTap is called here without a state check.
                            FieldManager _field = null;
                            FruitManager _fruit = null;
                            FlowerBedManager _flower = null;
                            if ((_field = _hit.transform.GetComponent<FieldManager>()) != null)
                            {
                                _field.OnTap();
                            }
                            else if ((_fruit = _hit.transform.GetComponent<FruitManager>()) != null)
                            {
                                TreeManager _tree = _fruit.transform.parent.GetComponent<TreeManager>();
                                if (_tree != null && _tree.m_State == TreeManager.TreeState.FINISH)
                                {
                                    m_StartHarvest = true;
                                    _fruit.FruitCut();
                                    _tree.CheckFruit();
                                }
                            }
                            else if ((_flower = _hit.transform.GetComponent<FlowerBedManager>()) != null)
                            {
                                if (_flower.m_GrowState == FlowerBedManager.GrowState.FINISH)
                                {
                                    _flower.HarvestFlower();

                                    EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.PatchTap);
                                }
                            }
                        }
                    }
                }

                //スライドの動きが0.3f移動してたらこれ以上オブジェが触られてない判定でUI非表示
                if (Vector2.Distance(m_SlideTouchBeganPos, m_SlideTouchNowPos) > 0.3f && !m_StartHarvest && !m_SelectOrderCat)
                {
                    // The enclosing test compares the points as Vector2, so z is dropped. Example:
                    // start (0, 0), now (0.2, 0.25) gives about 0.32, above 0.3. Outside moving
                    // mode this deselects: lifting, colour and scale are reset and m_ObjTouchFlag
                    // and the timer are cleared, which also skips the release handling.
                    if (!m_MovingModeFlag)
                    {
                        if (m_HitObj != null && m_ObjTouchFlag)
                        {
                            ObjectManager _objmana = m_HitObj.GetComponent<ObjectManager>();
                            if (_objmana != null)
                            {
                                _objmana.m_StartLifting = false;
                                _objmana.TapWhite();
                                _objmana.SetDefaultScale();
                            }
                        }
                        m_ObjTouchFlag = false;
                        m_Deltatime = 0.0f;
                    }
                    else
                    {
                        // In moving mode a slide only clears m_OthersTouchFlag; the carried object
                        // keeps following the finger.
                        m_OthersTouchFlag = false;
                    }
                }

                // Dragging needs both moving mode and m_MovingObjFlag, which is set when a lift
                // starts or when Began re-grabs m_MovingObjInfo.
                if (m_MovingModeFlag && m_MovingObjFlag && !m_StartHarvest && !m_SelectOrderCat)
                {//オブジェ移動中
                    Vector2Int _centerCoord;
                    // CheckNearPoint turns the finger's world point into a placement position and
                    // the matching cell in _centerCoord.
                    Vector3 _obj_pos = this.CheckNearPoint(this.m_GameCamera.ScreenToWorldPoint(_tap_pos) , out _centerCoord);
                    ObjectManager _objmana = m_HitObj.GetComponent<ObjectManager>();
                    if (_objmana != null)
                    {
                        // m_SideDiamond is passed to IsSpaced as a truncated integer square root:
                        // 4 gives 2, 9 gives 3, and 5 would also give 2.
                        int _sideDiamond = m_HitObj.GetComponent<ObjectManager>().m_SideDiamond;

                        // The object sits one unit below the returned y, and its z follows y,
                        // offset by m_GameObj's z and -9. Example: position (4, 6) with m_GameObj
                        // at z 0 becomes (4, 5, -3).
                        m_HitObj.transform.position = new Vector3(_obj_pos.x, _obj_pos.y - 1.0f, 
                                                                         _obj_pos.y + this.m_GameObj.transform.position.z + (-9.0f));
                        this.MoveObjectMoveAssist(this.m_HitObj.transform.position);

                        // m_Coord follows the drag every frame; the lift-off cell stays in
                        // m_OldCoord.
                        _objmana.m_Coord = _centerCoord;

                        // 配置できるかチェック
                        if (!MapController.sInstance.IsSpaced(_centerCoord, (int)Mathf.Sqrt(_sideDiamond), _objmana))
                        {
                            // Blocked cells turn the object red with blinking colour and forbid
                            // placing through m_CanPutFlag; free cells restore white and allow it.
                            _objmana.TapRed();
                            _objmana.m_BlinkColorFlag = true;
                            m_CanPutFlag = false;
                        }
                        else
                        {
                            _objmana.TapWhite();
                            _objmana.m_BlinkColorFlag = false;
                            m_CanPutFlag = true;
                        }
                    }
                }
            }
            else if (_touch_phase == TouchPhase.Ended || m_MoveGameObjectBeganFlag)
            {//オブジェクトリリース
                // Release, also reached by a Canceled phase while m_MoveGameObjectBeganFlag is
                // still set. colorFlag decides at the end whether a non-object sprite gets its
                // colour reset to white.
                bool colorFlag = true;
                m_MoveGameObjectBeganFlag = false;

                // Handling runs only for a target selected in this touch and not while moving mode
                // is active.
                if (m_ObjTouchFlag && !m_MovingModeFlag && m_HitObj != null)
                {
                    // The target's world position goes to the screen through the game camera and
                    // back into world space through the UI camera; the popup anchors below are
                    // built from that UI position.
                    Vector3 _obj_pos = m_GameCamera.WorldToScreenPoint(m_HitObj.transform.position);
                    Vector3 _obj_uipos = m_UICamera.ScreenToWorldPoint(_obj_pos);
                    // The bar offset shrinks as the camera zooms out. Example: orthographicSize 10
                    // gives -50 * (10 / 10) = -50; size 5 gives -100; size 20 gives -25.
                    Vector3 _bar_pos = new Vector3(_obj_uipos.x,
                                                           _obj_uipos.y + (-50 * (10.0f / m_GameCamera.orthographicSize)), -50.0f);
                    Vector3 _popup_bar_pos = new Vector3(_obj_uipos.x,
                                                         _obj_uipos.y + (50 * (SECOND_CAMERA_Y_OFFSET / m_GameCamera.orthographicSize)), -50.0f);
                    // Example: orthographicSize 10 gives (-70 + 260) / 2 = 95 above the target;
                    // size 20 gives (-140 + 260) / 2 = 60.
                    Vector3 _popup_hight_pos = new Vector3(_obj_uipos.x,
                                                           _obj_uipos.y + (-7.0f * m_GameCamera.orthographicSize + 260.0f) / 2.0f, -50.0f);

                    // Read before AllPopUpClose, so the nameplate check below uses whether the
                    // nameplate was showing before popups were closed.
                    bool is_name_plate_enable = UIController.sInstance.NamePlate.gameObject.activeSelf;
                    UIController.AllPopUpClose();

                    if(!m_StartHarvest)
                    {
                        GameController.SetCameraPositionDiff(m_HitObj.transform.position, m_HitObj.transform);
                    }
                    // ネームプレートオープン
                    if (m_HitObj.transform.tag == "Chara")
                    {
                        var _chara = m_HitObj.transform.GetComponent<Character>();
                        if (_chara != null)
                        {
                            // The nameplate reopens on release only if it was already showing, the
                            // character is normal and either nameplate-enabled or
                            // accessory-shop-enabled on an open second map; flags use the same
                            // bits as in the Stationary branch.
                            if (is_name_plate_enable && _chara.IsNormal())
                            {
                                if (AccessoryUtil.IsNamePlateEnableState(_chara.State) ||
                                    PlayerController.I.IsSecondMapOpened() && AccessoryUtil.IsAccessoryShopEnableState(_chara.State))
                                {
                                    int flags = 0;
                                    flags |= AccessoryUtil.IsNamePlateEnableState(_chara.State) ? 1 << 0 : 0;
                                    flags |= PlayerController.I.IsSecondMapOpened() ? 1 << 1 : 0;
                                    UIController.sInstance.NamePlateActiveOn(_chara, _bar_pos, flags);
                                }
                            }
                            // 特殊な状態や色付きのキャラの場合、スプライトの色を変えない
                            if (_chara.State == CharacterState.GateNyan ||
                                _chara.State == CharacterState.ExtendCat || _chara.State == CharacterState.ExtendCat2 ||
                                _chara.charaColor != Color.white)
                            {
                                // Special states and tinted characters keep their sprite colour on
                                // release.
                                colorFlag = false;
                            }
                        }
                    }

                    // 畑のタップ
                    FieldManager _field = m_HitObj.GetComponent<FieldManager>();
                    // The component checks from here on are separate ifs, so an object carrying
                    // several of these components gets each matching reaction in turn. A field in
                    // NONE opens the harvest popup; any other state shows its grow meter.
                    if (_field != null && !m_StartHarvest)
                    {
                        // 育成メーターを開く
                        if (_field.m_State == FieldManager.FieldState.NONE)
                        {
                            // One unit above the target plus GameController.m_DiffCameraPosition
                            // is converted to a screen point for the popup.
                            Vector3 _popup_pos = m_GameCamera.WorldToScreenPoint(m_HitObj.transform.position + new Vector3(0, 1, 0) + GameController.m_DiffCameraPosition);

                            UIController.HarvestPopUpOpen(_popup_pos);
                        }
                        else
                        {
                            UIController.GrowMeterActiveOn(_field, _popup_bar_pos);
                        }
                        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.PatchTap);
                        TutorialController.OnTapField(_field);
                    }

                    if (m_HitObj != null && !m_StartHarvest && !m_SelectOrderCat)
                    {
                        // The target's Focus is shown and, when the target changed, the previous
                        // target's Focus is hidden; both are skipped during harvest or order-cat
                        // selection.
                        Transform _FocusTr = m_HitObj.transform.FindChild("Focus");
                        if (_FocusTr != null)
                        {
                            _FocusTr.gameObject.SetActive(true);
                            if (m_OldHitObj != null && m_HitObj != m_OldHitObj)
                            {
                                Transform _OldFocusTr = m_OldHitObj.transform.FindChild("Focus");
                                if (_OldFocusTr != null)
                                {
                                    _OldFocusTr.gameObject.SetActive(false);
                                }
                            }
                        }
                    }

                    // フラワーベッドのタップ
                    FlowerBedManager _FlowerBed = m_HitObj.GetComponent<FlowerBedManager>();
                    // Flower beds follow the field pattern: NONE opens the flower bed popup, other
                    // states show the grow meter.
                    if (_FlowerBed != null && !m_StartHarvest)
                    {
                        if (_FlowerBed.m_GrowState == FlowerBedManager.GrowState.NONE)
                        {
                            Vector3 _popup_pos = m_GameCamera.WorldToScreenPoint(m_HitObj.transform.position + new Vector3(0, 1, 0) + GameController.m_DiffCameraPosition);
                            UIController.FlowerBedPopUpOpen(_popup_pos);
                        }
                        else
                        {
                            UIController.GrowMeterActiveOn(_FlowerBed, _popup_bar_pos);
                        }
                        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.PatchTap);
                    }

                    // エクスプローラータップ
                    ExplorerManager _Explorer = m_HitObj.GetComponent<ExplorerManager>();
                    // Explorer: NONE with no working cat opens the popup, FINISH collects through
                    // OnTap, EXPLORING shows the meter; other states only play the tap sound.
                    if (_Explorer != null)
                    {
                        // エクスプローラーポップアップオープン
                        if (_Explorer.m_ExplorerState == ExplorerManager.ExplorerState.NONE && !_Explorer.IsWorkingCat)
                        {
                            Vector3 _popup_pos = m_GameCamera.WorldToScreenPoint(m_HitObj.transform.position + new Vector3(0, 1, 0) + GameController.m_DiffCameraPosition);

                            UIController.ExplorerPopUpOpen(_popup_pos);
                        }
                        // エクスプローラー回収
                        else if (_Explorer.m_ExplorerState == ExplorerManager.ExplorerState.FINISH)
                        {
                            _Explorer.OnTap();
                        }
						else if (_Explorer.m_ExplorerState == ExplorerManager.ExplorerState.EXPLORING)
                        {
                            UIController.GrowMeterActiveOn(_Explorer, _popup_bar_pos);
                        }
                        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.PatchTap);
                    }

                    // 魚っちタップ
                    FisheryManager fishery = m_HitObj.GetComponentInParent<FisheryManager>();
                    // GetComponentInParent makes children of the fishery, such as BuoyParent,
                    // count as fishery taps.
                    if (null != fishery)
                    {
                        // 建築中の場合、または魚っち救助中の場合は小屋ではなくメーターを開く
                        if (FisheryManager.IsUsingBoatRepairing() == false)
                        {
                            // 魚っちポップアップオープン
                            if (FisheryManager.FisheryState.NONE == fishery.m_FisheryState && false == fishery.IsWorkingCat)
                            {
                                // Outside boat repair, NONE with no working cat opens the popup,
                                // FINISH collects, and states where IsDisplayTime is true show the
                                // meter.
                                UIController.FisheryPopUpOpen();
                            }

                            // 魚っち回収
                            else if (FisheryManager.FisheryState.FINISH == fishery.m_FisheryState)
                            {
                                fishery.OnTap();
                            }

							// 魚っち進行中(移動とアイドルを除く)はメーターを開く
							else if (true == fishery.IsDisplayTime())
							{
								UIController.GrowMeterActiveOn(fishery, _popup_bar_pos);
							}
                        }
                        else
                        {
                            // While IsUsingBoatRepairing is true the meter is shown whatever the
                            // fishery's state.
                            UIController.GrowMeterActiveOn(fishery, _popup_bar_pos);
                        }

                        if ("BuoyParent" == m_HitObj.name)
                        {
                            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Buoy);
                        }
                        else
                        {
                            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.PatchTap);
                        }
                    }

                    // Any target under a TravelerBasePoint passes the popup bar position to it.
                    TravelerBasePoint travelerBase = m_HitObj.GetComponentInParent<TravelerBasePoint>();
                    if (null != travelerBase)
                    {
                        travelerBase.OnTapped(_popup_bar_pos);
                    }

                    // 施設猫タップ
                    FacilityCharaManager facilityChara = m_HitObj.GetComponent<FacilityCharaManager>();
                    // A facility cat forwards the tap to its parent facility when it has one.
                    if (null != facilityChara && null != facilityChara.GetParentFacility())
                    {
                        facilityChara.GetParentFacility().OnTap();

                        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonTap);
                    }
                    // 加工施設タップ
                    ProcessingFacilityManager processingFacility = m_HitObj.GetComponent<ProcessingFacilityManager>();
                    if (null != processingFacility)
                    {
                        // Broken facilities take OnTap first, facilities under construction show
                        // the meter at the zoom-based height, and the rest take OnTap.
                        if (processingFacility.m_HadBroken)
                        {
                            processingFacility.OnTap();
                        }
                        else if (processingFacility.IsBuilding)
                        {
                            UIController.GrowMeterActiveOn(processingFacility, _popup_hight_pos);
                        }
                        else
                        {
                            processingFacility.OnTap();

                            // チュートリアルでスクープファクトリ敗れた時に敗れた状態でボタンを表示させるため
                            if (processingFacility.name == "SCOOPFACTORY" &&
                                 TutorialController.IsTutorialEnd("LetsExplorer") == false)
                            {
                                // Only for SCOOPFACTORY while the LetsExplorer tutorial is
                                // unfinished: the tutorial is told of the tap and skipped when an
                                // explorer tool already exists.
                                Tutorial_LetsExplorer.OnTapScoopFactory();

                                if(Tutorial_LetsExplorer.IsExistExplorerTool())
                                {
                                    Tutorial_LetsExplorer.OnTutorialSkip();
                                }
                            }

                        }

                        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonTap);
                    }

                    // イベント施設のタップ
                    EventFacilityManager _EventFacility = m_HitObj.GetComponent<EventFacilityManager>();
                    if (_EventFacility != null)
                    {
                        _EventFacility.OnTap();
                        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonTap);
                    }

                    FacilityDecoMain _FacilityDeco = m_HitObj.GetComponent<FacilityDecoMain>();
                    if (_FacilityDeco != null)
                    {
                        // When OnTap returns false the meter is shown at the target's UI position
                        // with no vertical offset.
                        if (!_FacilityDeco.OnTap())
                        {
                            _popup_bar_pos = new Vector3(_obj_uipos.x,
                                                  _obj_uipos.y , -50.0f);
                            UIController.GrowMeterActiveOn(_FacilityDeco, _popup_bar_pos);
                        }
                        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.PatchTap);
                    }

                    AmuseAdBalloonManager balloon = m_HitObj.GetComponent<AmuseAdBalloonManager>();
                    AmuseBuildingManager amuse = m_HitObj.GetComponent<AmuseBuildingManager>();
                    // Tapping the ad balloon acts on its AmuseBuildingManager when the hit object
                    // has none of its own.
                    if (balloon != null && amuse == null)
                    {
                        amuse = balloon.Manager;
                    }

                    if (amuse != null)
                    {
                        if (amuse.IsBuilding)
                        {
                            UIController.GrowMeterActiveOn(amuse, _popup_hight_pos);
                        }
                        else
                        {
                            // A finished building gets the tap as a game-camera world point.
                            amuse.OnTap(m_GameCamera.ScreenToWorldPoint(_tap_pos));
                        }
                        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonTap);
                    }

                    // イベント猫フライトシップタップ
                    var ship = m_HitObj.GetComponent<ShipController>();
                    // The ship, tram and tram cat components each get their own tap call when
                    // present.
                    if(ship != null)
                    {
                        ship.OnPushShip();
                    }

                    // イベント猫トラムタップ
                    var tram = m_HitObj.GetComponent<TramController>();
                    if (tram != null)
                    {
                        tram.OnTapped();
                    }

                    // イベント猫トラムタップ
                    var tramCat = m_HitObj.GetComponent<TramCatController>();
                    if (tramCat != null)
                    {
                        tramCat.OnTapped();
                    }

                    // イベント交配
                    var eventBreed = m_HitObj.GetComponent<EventBreedManager>();
                    if(eventBreed != null)
                    {
                        // The event breed supplies its own popup anchor, converted to a screen
                        // point after adding m_DiffCameraPosition.
                        var popupPos = this.m_GameCamera.WorldToScreenPoint(
                            eventBreed.GetPopupPosition() + GameController.m_DiffCameraPosition);
                        eventBreed.OnTouch(m_HitObj, popupPos, _popup_hight_pos);
                    }

                    // アップグレードベント
                    var upgradeEvent = m_HitObj.GetComponent<UpgradeEventManager>();
                    if (upgradeEvent != null)
                    {
                        // Upgrade events anchor one unit above the target's local position.
                        var popupPos = this.m_GameCamera.WorldToScreenPoint(
                            m_HitObj.transform.localPosition + new Vector3(0.0f, 1.0f, 0.0f) + GameController.m_DiffCameraPosition);
                        upgradeEvent.OnTouch(m_HitObj, popupPos, _popup_hight_pos);
                    }

                    // 家畜小屋タップ
                    DomesticAnimalManager _domesticAnimalManager = m_HitObj.GetComponent<DomesticAnimalManager>();
                    if (_domesticAnimalManager != null)
                    {
                        Vector3 _popup_pos = Vector3.zero;
                        // Popup height depends on the animal type: +6 for CHICKEN and BEE, +8 for
                        // COW and PIG. Any other type leaves _popup_pos at zero, without the house
                        // position.
                        switch (_domesticAnimalManager.m_AnimalType)
                        {
                            case DomesticAnimalManager.AnimalType.CHICKEN:
                                _popup_pos = _domesticAnimalManager.transform.localPosition + new Vector3(0, 6, 0);
                                break;
                            case DomesticAnimalManager.AnimalType.BEE: 
                                _popup_pos = _domesticAnimalManager.transform.localPosition + new Vector3(0, 6, 0);
                                break;
                            case DomesticAnimalManager.AnimalType.COW: 
                                _popup_pos = _domesticAnimalManager.transform.localPosition + new Vector3(0, 8, 0);
                                break;
                            case DomesticAnimalManager.AnimalType.PIG: 
                                _popup_pos = _domesticAnimalManager.transform.localPosition + new Vector3(0, 8, 0);
                                break;
                            default: break;
                        }

                        int domesticId = _domesticAnimalManager.m_DomesticAnimalId;

						// 家畜の完了アイテムの個数が０のとき
						if( _domesticAnimalManager.GetCompletionItemCount() == 0)
						{
							// 逃げた家畜の数を数える
							int escapecount = 0;
							AnimalManager _growingAnimal = null;
							// With no completion items, active child animals are counted: each in
							// NONE adds to escapecount, and the last one found in GROW is kept for
							// the meter.
							foreach (Transform child in _domesticAnimalManager.m_AnimalsObject.transform)
							{
								AnimalManager _animalManager = child.GetComponent<AnimalManager>();
								if (_animalManager != null && _animalManager.gameObject.activeSelf )
								{
									if( _animalManager.m_State == AnimalManager.AnimalState.NONE )
									{
										escapecount++;
									}
									else if( _animalManager.m_State == AnimalManager.AnimalState.GROW )
									{
										_growingAnimal = _animalManager;
									}
								}
							}
							// Any NONE animal opens the animal popup in harvest mode and notifies
							// the house; otherwise a growing animal's meter is shown, labelled
							// with its state name. If neither exists, only the sound plays.
							if( escapecount > 0 )
							{
	                            _popup_pos = m_GameCamera.WorldToScreenPoint(_popup_pos + GameController.m_DiffCameraPosition);
	                            UIController.AnimalPopUpOpen(_popup_pos, harvest: true, domesticId: domesticId, hitObj: m_HitObj);
								_domesticAnimalManager.PopUpOpen();
							}
							else
							{
								if( _growingAnimal != null )
								{
                                    UIController.GrowMeterActiveOn(_growingAnimal, _popup_hight_pos, _growingAnimal.m_State.ToString());
								}
							}
						}
						// 家畜の完了アイテムの個数が０でない時
						else if( _domesticAnimalManager.GetCompletionItemCount() > 0)
						{
							// With completion items waiting, the tap collects them instead.
							_domesticAnimalManager.OnGetCompletionItem();
						}

						EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonTap);
                    }

                    // 家畜（ニワトリ）タップ
                    AnimalManager _animalHouseAnimalManager = m_HitObj.GetComponent<AnimalManager>();
                    if (_animalHouseAnimalManager != null && !m_StartHarvest)
                    {
                        // Tapping a single animal resolves its house through m_Parent and uses the
                        // same height table as a house tap.
                        DomesticAnimalManager _parent_domestic = _animalHouseAnimalManager.m_Parent.GetComponent<DomesticAnimalManager>();
                        if (_parent_domestic != null)
                        {
                            Vector3 _popup_pos = Vector3.zero;
                            switch (_parent_domestic.m_AnimalType)
                            {
                                case DomesticAnimalManager.AnimalType.CHICKEN:
                                    _popup_pos = _parent_domestic.transform.localPosition + new Vector3(0, 6, 0);
                                    break;
                                case DomesticAnimalManager.AnimalType.BEE:
                                    _popup_pos = _parent_domestic.transform.localPosition + new Vector3(0, 6, 0);
                                    break;
                                case DomesticAnimalManager.AnimalType.COW:
                                    _popup_pos = _parent_domestic.transform.localPosition + new Vector3(0, 8, 0);
                                    break;
                                case DomesticAnimalManager.AnimalType.PIG:
                                    _popup_pos = _parent_domestic.transform.localPosition + new Vector3(0, 8, 0);
                                    break;
                                default: break;
                            }

                            int domesticId = _parent_domestic.m_DomesticAnimalId;

							// 家畜の完了アイテムの個数が０のとき
							if( _parent_domestic.GetCompletionItemCount() == 0)
							{
								// With no completion items, an animal in NONE or FINISH opens the
								// house's animal popup and any other state shows its meter; the
								// animal's voice then plays by its object name.
								if( _animalHouseAnimalManager.m_State == AnimalManager.AnimalState.NONE || _animalHouseAnimalManager.m_State == AnimalManager.AnimalState.FINISH  )
								{
		                            _popup_pos = m_GameCamera.WorldToScreenPoint(_popup_pos + GameController.m_DiffCameraPosition);
		                            UIController.AnimalPopUpOpen(_popup_pos, harvest: true, domesticId: domesticId, hitObj: m_HitObj);
									_parent_domestic.PopUpOpen();
								}
								else
								{
									// 成長・採掘メーターを開く
                                    UIController.GrowMeterActiveOn(_animalHouseAnimalManager, _popup_hight_pos, _animalHouseAnimalManager.m_State.ToString());
								}
								switch (_animalHouseAnimalManager.name)
								{
									case "CHICKEN":	EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Chicken);	break;
									case "BEE":		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Bee);		break;
									case "COW":		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Cow);		break;
									case "PIG":		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Pig);		break;
								}
							
							}
							// 家畜の完了アイテムの個数が０でない時
							else if( _parent_domestic.GetCompletionItemCount() > 0)
							{
								// When items are waiting, tapping an animal collects them and
								// plays no voice.
								_parent_domestic.OnGetCompletionItem();
							}
						}
                    }

                    // Tree popups sit two units above the tree in NONE and three in WAIT; both
                    // open the tree popup.
                    TreeManager _tree = m_HitObj.GetComponent<TreeManager>();
                    if (_tree != null)
                    {
                        if (_tree.m_State == TreeManager.TreeState.NONE)
                        {
                            //育成開始
                            Vector3 _popup_pos = _tree.transform.localPosition + new Vector3(0, 2, 0);
                            _popup_pos = m_GameCamera.WorldToScreenPoint(_popup_pos + GameController.m_DiffCameraPosition);
                            UIController.TreePopUpOpen(_popup_pos);
                        }
                        else if (_tree.m_State == TreeManager.TreeState.WAIT)
                        {
                            Vector3 _popup_pos = _tree.transform.localPosition + new Vector3(0, 3, 0);
                            _popup_pos = m_GameCamera.WorldToScreenPoint(_popup_pos + GameController.m_DiffCameraPosition);
                            UIController.TreePopUpOpen(_popup_pos);
                        }
                        else if (_tree.m_State == TreeManager.TreeState.DIE || _tree.m_State == TreeManager.TreeState.ASPHYXIA || _tree.m_State == TreeManager.TreeState.SIGN_REGROW)
                        {
                            // Dead, asphyxiated or regrow-sign trees open a tool popup unless
                            // LockedPopUp is set: the sign popup when the tree is ASPHYXIA, the
                            // traveler function is unlocked and the Traveler tutorial is done,
                            // otherwise the axe popup.
                            if (!_tree.LockedPopUp)
                            {
                                Vector3 _popup_pos = _tree.transform.localPosition + new Vector3(0, 3, 0);
                                _popup_pos = m_GameCamera.WorldToScreenPoint(_popup_pos + GameController.m_DiffCameraPosition);

                                // 枯れてるかもしれない看板ポップアップ
                                if (_tree.m_State == TreeManager.TreeState.ASPHYXIA && FunctionController.I.IsFunctionUnlocked(FunctionType.TRAVELER) && TutorialController.IsTutorialEnd("Traveler"))
                                {
                                    // 旅人発見バージョン
                                    UIController.SignPopUpOpen(_popup_pos, ToolPopUp.Type.SINGLE);
                                }
                                else
                                {
                                    // 通常バージョン
                                    UIController.AXPopUpOpen(_popup_pos, ToolPopUp.Type.SINGLE);
                                }
                            }
                        }
                        // 育成・採掘メーターを開く
                        else if (_tree.m_State != TreeManager.TreeState.FINISH)
                        {
                            // Any other state except FINISH shows the meter; a FINISH tree only
                            // plays the sound here.
                            UIController.GrowMeterActiveOn(_tree, _popup_hight_pos);
                        }

                        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Seeding);
                    }


                    // A tapped fruit acts for its parent tree.
                    FruitManager _fruit = m_HitObj.GetComponent<FruitManager>();
                    if (_fruit != null)
                    {
                        TreeManager _fruitTree = _fruit.transform.parent.GetComponent<TreeManager>();
                        exSprite _fruitSprite = _fruit.transform.GetComponent<exSprite>();
                        if (_fruitTree != null)
                        {
                            // m_HitObj is replaced by the tree, so every check after this one,
                            // including the ObjectManager reset and ButtonOnGame at the end, works
                            // on the tree rather than the fruit.
                            m_HitObj = _fruitTree.gameObject;
                            Vector3 _tree_pos = m_GameCamera.WorldToScreenPoint(_fruitTree.transform.position);
                            Vector3 _tree_uipos = m_UICamera.ScreenToWorldPoint(_tree_pos);
                            // Fruit meters anchor 100 units left of the tree's UI position and
                            // SECOND_CAMERA_Y_OFFSET below it.
                            Vector3 _fruit_bar_pos = new Vector3(_tree_uipos.x - 100, _tree_uipos.y - SECOND_CAMERA_Y_OFFSET, -50.0f);

                            if (_fruitTree.m_State == TreeManager.TreeState.WAIT)
                            {
                                //育成開始
                                Vector3 _popup_pos = _fruitTree.transform.position + new Vector3(0, 5, 0);
                                _popup_pos = m_GameCamera.WorldToScreenPoint(_popup_pos + GameController.m_DiffCameraPosition);
                                UIController.TreePopUpOpen(_popup_pos);
                                //マウスオーバー演出キャンセル
                                if (_fruitSprite != null)
                                {
                                    // Setting the fruit sprite to white cancels its hover tint
                                    // when the popup opens.
                                    _fruitSprite.color = Color.white;
                                }
                            }
                            else if (_fruitTree.m_State == TreeManager.TreeState.DIE || _fruitTree.m_State == TreeManager.TreeState.ASPHYXIA || _fruitTree.m_State == TreeManager.TreeState.SIGN_REGROW)
                            {
                                if (!_fruitTree.LockedPopUp)
                                {
                                    Vector3 _popup_pos = _fruitTree.transform.position + new Vector3(0, 5, 0);
                                    _popup_pos = m_GameCamera.WorldToScreenPoint(_popup_pos + GameController.m_DiffCameraPosition);

                                    // 枯れてるかもしれない看板ポップアップ
                                    if (_fruitTree.m_State == TreeManager.TreeState.ASPHYXIA &&FunctionController.I.IsFunctionUnlocked(FunctionType.TRAVELER) && TutorialController.IsTutorialEnd("Traveler"))
                                    {
                                        // 旅人発見バージョン
                                        UIController.SignPopUpOpen(_popup_pos, ToolPopUp.Type.SINGLE);
                                    }
                                    else
                                    {
                                        // 通常バージョン
                                        UIController.AXPopUpOpen(_popup_pos, ToolPopUp.Type.SINGLE);
                                    }

                                    //マウスオーバー演出キャンセル
                                    if (_fruitSprite != null)
                                    {
                                        _fruitSprite.color = Color.white;
                                    }
                                }
                            }
                            else if (_fruitTree.m_State != TreeManager.TreeState.FINISH && _fruitTree.m_State != TreeManager.TreeState.NONE)
                            {
                                // 育成・採掘メーターを開く
                                UIController.GrowMeterActiveOn(_fruitTree, _fruit_bar_pos);
                            }
                        }
                        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Seeding);
                    }

                    // 気球判定
                    BalloonAnimationManager _balloon = m_HitObj.GetComponent<BalloonAnimationManager>();
                    // A balloon keeps its brightness because its meter may be showing.
                    if (_balloon != null)
                    {
                        // 気球がタップされてメーターが出るなら明るさを変えないように
                        colorFlag = false;
                    }

                    // 石採掘ポップアップオープン
                    RockManager _rock = m_HitObj.GetComponent<RockManager>();
                    // Rock popups use the target's local position, two units up for OBSTRACLE_BIG
                    // and one otherwise; m_NecessaryPickAxCount is cast straight to
                    // ToolPopUp.Type.
                    if (_rock != null && !_rock.m_IsBroken)
                    {
                        // 座標だけここで
                        Vector3 _pos = Vector3.zero;

                        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Rock);

                        // オブジェクトが大きい場合は高さを調整
                        if (_rock.m_RockType == RockManager.RockType.OBSTRACLE_BIG)
                        {
                            _pos = m_GameCamera.WorldToScreenPoint(m_HitObj.transform.localPosition + new Vector3(0, 2, 0) + GameController.m_DiffCameraPosition);
                        }
                        else
                        {
                            _pos = m_GameCamera.WorldToScreenPoint(m_HitObj.transform.localPosition + new Vector3(0, 1, 0) + GameController.m_DiffCameraPosition);
                        }

                        UIController.PickaxPopUpOpen(_pos, (ToolPopUp.Type)_rock.m_NecessaryPickAxCount);
                    }

                    // 障害物の木採集ポップアップオープン
                    ObstacleTreeManager _obtm = m_HitObj.GetComponent<ObstacleTreeManager>();
                    // Only obstacle trees without an m_TreeManager open the axe popup, seven units
                    // above, with the needed axe count cast to ToolPopUp.Type.
                    if (_obtm != null && _obtm.m_TreeManager == null)
                    {
                        // 座標だけここで
                        Vector3 _pos = Vector3.zero;

                        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Seeding);

                        _pos = m_GameCamera.WorldToScreenPoint(m_HitObj.transform.localPosition + new Vector3(0, 7, 0) + GameController.m_DiffCameraPosition);

                        UIController.AXPopUpOpen(_pos, (ToolPopUp.Type)_obtm.m_NecessaryAxCount);
                    }



                    // _Extend starts as the target's own ExtendFieldManager; the BushCollider
                    // handling may clear it or replace it with a signboard.
                    ExtendFieldManager _Extend = m_HitObj.GetComponent<ExtendFieldManager>();

                    if (m_HitObj.name == "BushCollider")
                    {
                        // On the second map the ground belongs to an ExtendAreaObject on the
                        // collider or its parent; CanExtend chooses between the unlock dialog, the
                        // meter while extending, and a caution.
                        if (PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP)
                        {
                            // 第二マップの地面
                            _Extend = null;

                            ExtendAreaObject extendArea = m_HitObj.GetComponent<ExtendAreaObject>();
                            if (extendArea == null && m_HitObj.transform.parent != null)
                            {
                                extendArea = m_HitObj.transform.parent.GetComponent<ExtendAreaObject>();
                            }
                            if (extendArea != null)
                            {
                                ExtendAreaObject.Type exType = extendArea.CanExtend();
                                if (exType == ExtendAreaObject.Type.Enable)
                                {
                                    // 解放ダイアログ
                                    EL_Singleton<ExtendAreaManager>.GetInstance().OpenExtendDialog(extendArea.GetID());
                                }
                                else if (exType == ExtendAreaObject.Type.Extending)
                                {
                                    // 解放中なら「解放中」
                                    Vector3 _clickPos = this.m_UICamera.ScreenToWorldPoint(_tap_pos);
                                    // The meter anchor is 100 units left of the UI-space tap point
                                    // and SECOND_CAMERA_Y_OFFSET below it.
                                    Vector3 _adjustPos = new Vector3(_clickPos.x - 100, _clickPos.y - SECOND_CAMERA_Y_OFFSET, -50.0f);
                                    UIController.GrowMeterActiveOn(extendArea, _adjustPos, "kanban");
                                }
                                else
                                {
                                    CreateFieldCaution(m_HitObj.transform, GameString.GetString("FIELDCAUTION2"), Color.black, -1, m_GameCamera.ScreenToWorldPoint(_tap_pos));
                                }
                            }
                        }
                        else
                        {
                            //他の地面をタップした場合は注意書きを消す
                            if (MapController.I.GetBushManager() != null)
                            {
                                //直前にタップしたSignBoardか、もう使っていない古いSignBoardの文字を提示しておく
                                foreach (ExtendFieldManager signBoard in MapController.I.GetBushManager().GetSignBoards())
                                {
                                    int id = signBoard.m_SignboardId;
                                    // Each signboard covers five extend ids starting at id * 5.
                                    // Example: id 2 covers 10 to 14, so a next extend id of 12
                                    // matches when the tapped collider's parent is named
                                    // BushList12; the signboard then becomes both _Extend and
                                    // m_HitObj.
                                    int extendid = signBoard.GetNextExtendId();

                                    //看板の文字が他看板の物になっていたら
                                    if ((id * 5 <= extendid) && (extendid < (id * 5) + 5) &&
                                        m_HitObj.transform.parent.name == "BushList" + extendid)
                                    {
                                        //看板を拡張させたいので書き換え
                                        _Extend = signBoard;
                                        m_HitObj = _Extend.gameObject;
                                        break;
                                    }
                                }

                                //直前にタップしたSignBoardの場合はExtendがnullの可能性がある
                                if (_Extend == null)
                                {
                                    // With no signboard chosen, caution objects under any bush's
                                    // BushCollider child, found by m_FieldCautionText's name plus
                                    // (Clone), are destroyed before a new caution is created.
                                    foreach (Transform tr in MapController.I.GetBushManager().transform)
                                    {
                                        Transform cautionTransform = tr.FindChild("BushCollider/" + m_FieldCautionText.name + "(Clone)");
                                        if (cautionTransform != null)
                                        {
                                            Destroy(cautionTransform.gameObject);
                                        }
                                    }

                                    //ここでは拡張はできないので、注意書きだけ生成
                                    CreateFieldCaution(m_HitObj.transform, GameString.GetString("FIELDCAUTION2"), Color.black, -1, m_GameCamera.ScreenToWorldPoint(_tap_pos));
                                }
                            }
                        }

                        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonTap);
                    }

                    if (_Extend != null)
                    {
                        TutorialController.OnTapExtendField(_Extend);
                        // Extension is refused in order: a player level below the unlock level
                        // shows a caution with that level; signboards 2 and 3 or a staircase
                        // without an opened bridge, and signboards 5 and 6 without an opened
                        // staircase, show a caution with the extend limit; otherwise an idle field
                        // starts extending and a field already extending shows its meter.
                        if (PlayerController.GetLevel() < _Extend.GetUnlockLevel())
                        {
                            //次に必要なレベルの説明注意書きを提示
                            CreateFieldCaution(_Extend.transform, string.Format(GameString.GetString("FIELDCAUTION0"), _Extend.GetUnlockLevel().ToString()), Color.black, 1, m_GameCamera.ScreenToWorldPoint(_tap_pos));
                        }
                        else if (((_Extend.m_SignboardId == 2 || _Extend.m_SignboardId == 3 || _Extend.IsStaircase()) && !_Extend.HasOpenedBridge()) || ((_Extend.m_SignboardId == 5 || _Extend.m_SignboardId == 6) && !_Extend.HasOpenedStaircase()))
                        {
                            //橋や階段が必要な場合は、注意書きを提示する
                            CreateFieldCaution(_Extend.transform, string.Format(GameString.GetString("FIELDCAUTION2"), _Extend.GetExtendLimit().ToString()), Color.black, -1, m_GameCamera.ScreenToWorldPoint(_tap_pos));
                        }
                        else if (!_Extend.m_IsExtending)
                        {
                            //拡張開始
                            _Extend.SetExtendParam();
                        }
                        else
                        {
                            Vector3 _clickPos = this.m_UICamera.ScreenToWorldPoint(_tap_pos);
                            Vector3 _adjustPos = new Vector3(_clickPos.x - 100, _clickPos.y - SECOND_CAMERA_Y_OFFSET, -50.0f);
                            //拡張中ならメータを表示
                            UIController.GrowMeterActiveOn(_Extend, _adjustPos);
                        }

                        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonTap);
                    }
                    // Lock cautions supply their own text and icon count.
                    ExtendFieldLockCaution _ExtendLockCaution = m_HitObj.GetComponent<ExtendFieldLockCaution>();
                    if (_ExtendLockCaution != null)
                    {
                        //この拡張地に関する注意書きを提示する
                        CreateFieldCaution(_ExtendLockCaution.transform, _ExtendLockCaution.GetCautionText(), Color.black, _ExtendLockCaution.GetCautionIconCount(), m_GameCamera.ScreenToWorldPoint(_tap_pos));
                    }

                    // Tapping the wave background spawns a ripple at the tap point.
                    if (m_HitObj.name == "Bg_Wavegradetion")
                    {
                        CreateRipple(m_HitObj.transform, m_GameCamera.ScreenToWorldPoint(_tap_pos), true);
                    }

                    // ロックビル右上の星発生場所をタップした時メーターを開く
                    RockStarGenerator rockStarGenerator = m_HitObj.GetComponent<RockStarGenerator>();
                    if (rockStarGenerator != null)
                    {
                        rockStarGenerator.OnTap();
                    }

                    // お花辞典を開く
                    if (m_HitObj.GetComponent<FlowerDictionary>() != null)
                    {
                        // The dictionary and board objects open their dialogs by name.
                        UIController.OpenDialog("DialogFlowerDictionary");
                    }

                    if (m_HitObj.GetComponent<MissionBoard>() != null)
                    {
                        UIController.OpenDialog("DialogMissionBoard");
                    }

                    // 絵画辞典を開く
                    if (m_HitObj.GetComponent<EaselController>() != null && m_HitObj.GetComponent<Easel>() == null)
                    {
                        // Only an EaselController without an Easel opens the puzzle dictionary.
                        UIController.OpenPuzzleDictionary(m_HitObj.GetComponent<EaselController>());
                    }

                    // 施設強化ダイアログを開く
                    if (m_HitObj.GetComponent<FacilityEnhancer>() != null)
                    {
                        UIController.OpenFacilityEnhanceDialog();
                    }

                    // 旅人辞典
                    if (m_HitObj.GetComponent<TravelerDictionaryObj>() != null)
					{
						m_HitObj.GetComponent<TravelerDictionaryObj>().OnPressed();
					}


                    // オーダーアイランドキャラのタップ
                    if (m_HitObj.transform.tag == "OrderChara")
                    {
                        // Order characters keep their colour; after the tutorial hook and the
                        // voice, a character waiting at the shop opens the shop order dialog.
                        colorFlag = false;

                        OrderIsland1Character chara = m_HitObj.transform.GetComponent<OrderIsland1Character>();
                        if (chara != null)
                        {
                            TutorialController.OnTapOrderChara();
                            EL_Singleton<SoundManager>.GetInstance().Play(chara.m_CatManager.m_VoidId);

                            if (chara.CharaState == OrderIsland1Character.State.WAITSHOP)
                            {
                                UIController.OpenShopOrderDialog(chara.m_CatManager);
                            }
                        }
                    }

                    // ButtonCheck runs once per chosen target; the flag is cleared first so a
                    // later release without a new Began does not repeat it.
                    if (m_ObjButtonTouchFlag)
                    {
                        m_ObjButtonTouchFlag = false;
                        ButtonCheck(m_HitObj, "EndedObj");
                    }

                    // オブジェクトの移動フラグをfalseにする
                    ObjectManager _objmana = m_HitObj.GetComponent<ObjectManager>();
                    // After the fruit branch this can be the parent tree rather than the tapped
                    // fruit.
                    exSprite _exsp = m_HitObj.transform.GetComponent<exSprite>();
                    if (_objmana != null && m_ObjTouchFlag)
                    {
                        // 持ち上げOK効果音の再生
                        if (!_objmana.m_StartLifting && GameController.sInstance.m_ItemList.Param[_objmana.m_ObjectType].ShopType == ShopType.DECORATION)
                        {
                            // The tap sound plays only for decoration items that did not reach
                            // lifting-ready; m_ObjectType indexes GameController's item list
                            // parameters.
                            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CommonTap);
                        }

                        // Lift effects are reset before OnFixed lets the object run its own
                        // release step.
                        _objmana.m_BlinkColorFlag = false;
                        _objmana.m_StartLifting = false;

                        // 通常回復
                        _objmana.RemoveBlink();
                        _objmana.SetDefaultScale();

                        // オブジェクトごとの処理
                        _objmana.OnFixed();

                        // 装飾パーツは位置の微調整がある
                        if (_objmana.GetComponent<DecopartsManager>() != null)
                        {
                            // Decoration parts also return to their default position.
                            _objmana.SetDefaultPosition();
                        }

                        _TapDecoparts(_objmana);
                    }
                    // オブジェクトじゃない場合
                    else if (_exsp != null)
                    {
                        // 色を変えてよい場合はスプライトの色を戻す
                        if (colorFlag)
                        {
                            // Non-object sprites return to white unless a branch above cleared
                            // colorFlag.
                            _exsp.color = Color.white;
                        }
                    }


                    // ボタンオブジェクトなどの終了タッチ
                    ButtonOnGame _button_on_game = m_HitObj.GetComponent<ButtonOnGame>();
                    // Buttons set to TouchType.Ended fire on release with the release position.
                    if (_button_on_game != null && _button_on_game.touchType == ButtonOnGame.TouchType.Ended)
                    {
                        _button_on_game.Touch(_tap_pos);
                    }
                }

                // ドラッグと認識しているのでスライドしてるかもしれないターンを抜ける
                if (!m_PushDisideButtonFlag)
                {
                    // MovingModeEnd(false) runs for every release that reaches here unless
                    // m_PushDisideButtonFlag is set, whether or not a target was handled above.
                    MovingModeEnd(false);
                }

                // Clearing m_ObjTouchFlag stops Stationary frames and the next release from acting
                // on the target until Began selects again; the timer restarts from zero.
                m_ObjTouchFlag = false;
                m_Deltatime = 0.0f;
            }
        }
    }
}
