/*
 * Handles a drag of an inventory icon (m_HitUI) onto scene objects. It sweeps a capsule from the
 * previous pointer world position to the current one, then acts on each tagged hit according to
 * the manager component it carries: fields and flower beds are planted, animals and breeding
 * events receive items, explorers start exploring, and fruit, rocks, obstacle trees, sign boards
 * and trees being watered respond to tools. Shared flags such as m_SeedsFlag, m_IsFlowerBedSeed
 * and m_CutTreeFlag persist between calls, so a drag that has started can keep acting on later
 * hits. When items or free cats run short, a dialog opens, the icon goes back to m_MoveUIBeganPos
 * and the touch flags are cleared. ButtonCheck separately maps touch phase strings to
 * ButtonManager callbacks and animations.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class TouchController : MonoBehaviour
{
    /// <summary>
    /// アイテムの影響を受けるオブジェクトから紐付け
    /// </summary>
    public void CheckTouchObj()
    {
        // Cleared on every call and set again only when a hit in the fallback branch is m_HitObj
        // itself, so the flag reflects this sweep alone.
        m_FacilityTouchFlag = false;

        // Only the ray's direction is used below; the capsule's ends come from ScreenToWorldPoint,
        // not from the ray origin.
        Ray ray = m_GameCamera.ScreenPointToRay(Input.mousePosition); 

        //　剣の起動位置
        if (CapsulePos1 == Vector3.zero)
        {
            // A start point equal to Vector3.zero counts as unset, so on such a call both ends get
            // the same current position and the capsule has zero length.
            CapsulePos1 = m_GameCamera.ScreenToWorldPoint(Input.mousePosition);
        }
        else
        {
            // Otherwise the previous end becomes the new start, so the capsule covers the whole
            // pointer path since the last call and catches objects crossed between frames.
            CapsulePos1 = CapsulePos2;
        }
        // 剣の終点位置
        CapsulePos2 = m_GameCamera.ScreenToWorldPoint(Input.mousePosition);

        // カプセルのradius. m_GameCamera.orthographicSizeは、いま見えてるカメラの、半分の上下幅.
        float kCapsuleRadius = 1 / Mathf.Pow(m_PinchMax, 2) * Mathf.Pow(m_GameCamera.orthographicSize, 2);

        // ray方向にカプセルを飛ばして、hitした順番に配列に入ってくる. これ、4番目は動かしちゃダメだよ.
        RaycastHit[] hits = Physics.CapsuleCastAll(CapsulePos1, CapsulePos2, kCapsuleRadius, ray.direction);

        // The radius above is orthographicSize squared divided by m_PinchMax squared: with
        // m_PinchMax 10, orthographicSize 5 gives 25/100 = 0.25 and orthographicSize 10 gives 1.0,
        // so the hit area grows with the square of the zoom. Several branches return early, which
        // also skips every remaining hit in this sweep.
        foreach(RaycastHit hit in hits)
        {
            // Hits with any other tag are ignored entirely, including by the tool checks at the
            // end of the loop.
            if(hit.transform.tag == "GameObject" || hit.transform.tag == "NonColorChangGameObject")
            {
                // 種を蒔くオブジェクト
                if (hit.transform.GetComponent<FieldManager>() != null)
                {
                    // A field qualifies if it is the target chosen when the drag began, or if
                    // seeding is already under way, which lets one drag plant several empty fields
                    // in turn.
                    if (hit.transform.gameObject == m_HitObj || m_SeedsFlag)
                    {
                        // Only fields in the NONE state take seeds; growing or finished fields are
                        // passed over.
                        if (hit.transform.GetComponent<FieldManager>().m_State == FieldManager.FieldState.NONE)
                        {
                            // Set before the stock checks, so later fields in the same drag
                            // qualify even when they are not m_HitObj.
                            m_SeedsFlag = true;
                            if (m_HitUI != null)
                            {
                                // 必要となる作物に同じ種を持ってるかを調べる
                                // The UI object's name must match an ItemList member exactly;
                                // Enum.Parse throws on any other name.
                                ItemList item = (ItemList)Enum.Parse(typeof(ItemList), m_HitUI.transform.name);
                                // When a cat is already working on this crop, having zero free
                                // cats does not block planting.
                                m_AlreadyFarmingFlag = CatController.IsAlreadyWorking(item);
                                // The Focus child of the original target is hidden, not that of
                                // the field just hit, which can differ while seeding across
                                // several fields.
                                Transform focusTransform = m_HitObj.transform.FindChild("Focus");

                                if (focusTransform != null)
                                {
                                    // Hides the focus marker whether or not the planting below
                                    // goes ahead.
                                    focusTransform.gameObject.SetActive(false);
                                }

                                // 種が0個もしくは、プレイヤーの空いてる猫が0人ならば、オプション表示
                                if (PlayerController.GetItemCount(item) < 1 || (PlayerController.GetFreeCatCount() < 1 && m_AlreadyFarmingFlag == false))
                                {
                                    // Examples of the check above: 0 seeds blocks; 3 seeds with 0
                                    // free cats and no cat already on this crop blocks; 3 seeds
                                    // with 0 free cats but a cat already farming this crop passes
                                    // and goes on to plant.
                                    UIController.HarvestPopUpClose();

                                    // 必要となる作物を所持していないならばポップアップ表示
                                    if (PlayerController.GetItemCount(item) < 1 && m_SeedsFlag == false)
                                    {
                                        // The dialog receives the missing crop item, after which
                                        // the icon is put back at the position it was dragged
                                        // from.
                                        UIController.OpenCautionDialogOfEmptyCrops(item);
                                        // 収穫メニューポップアップを切る
                                        UIController.HarvestPopUpClose();
                                        // UI画像をInventoryに戻す.
                                        m_HitUI.transform.localPosition = m_MoveUIBeganPos;
                                        // Plays the return animation only when the icon has an
                                        // Animation component and that component has the named
                                        // clip.
                                        if (m_HitUI.GetComponent<Animation>() != null && m_HitUI.GetComponent<Animation>()["ReleaseObjectAnimation"] != null)
                                        {
                                            m_HitUI.GetComponent<Animation>().Play("ReleaseObjectAnimation");
                                        }
                                        // Clearing these flags ends the drag; clearing m_SeedsFlag
                                        // also stops later fields in the drag from qualifying.
                                        m_UITouchFlag = false;
                                        m_TouchableFlag = false;
                                        m_MoveUIFlag = false;
                                        m_SeedsFlag = false;

                                        // D&D解除する.
                                        if (m_HitUI != null)
                                        {
                                            // With m_HitUI now null, the early return below is
                                            // what keeps the rest of the loop from using it.
                                            m_HitUI = null;
                                        }

                                        // Debug logging runs only when Property.release is false.
                                        if (!Property.release)
                                        {
                                            Debug.Log("Species is not enough!!");
                                        }

                                    }
                                    else if (PlayerController.GetFreeCatCount() < 1 && m_AlreadyFarmingFlag == false)
                                    {
                                        // On a cat shortage only the dialog and flags change; the
                                        // icon keeps its current position and m_HitUI stays set.
                                        UIController.OpenCatEmptyDialog();

                                        m_UITouchFlag = false;
                                        m_TouchableFlag = false;
                                        m_MoveUIFlag = false;

                                        if (!Property.release)
                                        {
                                            Debug.Log("Free cat is not enough!!");
                                        }

                                    }

                                    // カメラの自由移動を禁止
                                    if (m_SeedsFlag == false)
                                    {
                                        m_TouchableFlag = false;
                                    }

                                    // Leaves the whole method, so no other hit from this sweep is
                                    // processed after a shortage.
                                    return;
                                }

                                // 畑なら保有してる作物を植える
                                hit.transform.GetComponent<FieldManager>().SetGrowTarget(m_HitUI.transform.name);
                                // After SetGrowTarget receives the icon's name as the crop to
                                // grow, this icon's part of the harvest popup is deactivated and a
                                // used-item effect is spawned on the field with offset (0, 3.5,
                                // -2). m_HitUI is not cleared, so seeding can continue on other
                                // fields.
                                UIController.HarvestPopUpPartActiveNon(m_HitUI.gameObject);
                                CreateUseItems(hit.transform,
                                                (ItemList)Enum.Parse(typeof(ItemList), m_HitUI.name), new Vector3(0.0f, 3.5f, -2.0f));
                            }
                        }
                    }
                }
                // フラワーベッドなら花の種を植える
                else if (hit.transform.GetComponent<FlowerBedManager>() != null)
                {
                    // Same rule as for fields: the drag's original target, or any bed once flower
                    // seeding has started.
                    if (hit.transform.gameObject == m_HitObj || m_IsFlowerBedSeed)
                    {
                        if (hit.transform.GetComponent<FlowerBedManager>().m_GrowState == FlowerBedManager.GrowState.NONE)
                        {
                            // Marks flower seeding as started so other empty beds crossed later in
                            // the drag also qualify.
                            m_IsFlowerBedSeed = true;
                            if (m_HitUI != null)
                            {
                                // 必要となる作物に同じ種を持ってるかを調べる
                                ItemList item = (ItemList)Enum.Parse(typeof(ItemList), m_HitUI.transform.name);
                                // A cat already working on this seed waives the free-cat
                                // requirement below, as for fields.
                                m_AlreadyFarmingFlag = CatController.IsAlreadyWorking(item);

                                Transform focusTransform = m_HitObj.transform.FindChild("Focus");
                                if (focusTransform != null)
                                {
                                    focusTransform.gameObject.SetActive(false);
                                }

                                // 種が0個もしくは、プレイヤーの空いてる猫が0人ならば、オプション表示
                                if (PlayerController.GetItemCount(item) < 1 || (PlayerController.GetFreeCatCount() < 1 && m_AlreadyFarmingFlag == false))
                                {
                                    // The flower bed popup closes on either shortage before the
                                    // specific dialog is chosen.
                                    UIController.FlowerBedPopUpClose();

                                    // 必要となる作物を所持していないならばポップアップ表示
                                    if (PlayerController.GetItemCount(item) < 1 && m_IsFlowerBedSeed == false)
                                    {
                                        // Uses the flower seed variant of the empty-item dialog,
                                        // taking the same parsed item.
                                        UIController.OpenCautionDialogOfEmptyFlowerSeed(item);

                                        // 収穫メニューポップアップを切る
                                        UIController.FlowerBedPopUpClose();
                                        // UI画像をInventoryに戻す.
                                        m_HitUI.transform.localPosition = m_MoveUIBeganPos;
                                        if (m_HitUI.GetComponent<Animation>() != null && m_HitUI.GetComponent<Animation>()["ReleaseObjectAnimation"] != null)
                                        {
                                            m_HitUI.GetComponent<Animation>().Play("ReleaseObjectAnimation");
                                        }
                                        // Same reset as in the field branch, clearing
                                        // m_IsFlowerBedSeed instead of m_SeedsFlag.
                                        m_UITouchFlag = false;
                                        m_TouchableFlag = false;
                                        m_MoveUIFlag = false;
                                        m_IsFlowerBedSeed = false;

                                        // D&D解除する.
                                        if (m_HitUI != null)
                                        {
                                            m_HitUI = null;
                                        }

                                        if (!Property.release)
                                        {
                                            Debug.Log("Species is not enough!!");
                                        }
                                    }
                                    else if (PlayerController.GetFreeCatCount() < 1 && m_AlreadyFarmingFlag == false)
                                    {
                                        // As with fields, a cat shortage leaves the icon where it
                                        // is and keeps m_HitUI.
                                        UIController.OpenCatEmptyDialog();

                                        m_UITouchFlag = false;
                                        m_TouchableFlag = false;
                                        m_MoveUIFlag = false;

                                        if (!Property.release)
                                        {
                                            Debug.Log("Free cat is not enough!!");
                                        }

                                    }

                                    // カメラの自由移動を禁止
                                    if (m_IsFlowerBedSeed == false)
                                    {
                                        m_TouchableFlag = false;
                                    }

                                    // Leaves the method without looking at any further hits.
                                    return;
                                }

                                // PlantFlowerSeed gets the icon name; the effect offset below uses
                                // -7 on z where the field branch uses -2.
                                hit.transform.GetComponent<FlowerBedManager>().PlantFlowerSeed(m_HitUI.transform.name);
                                UIController.FlowerBedPopUpPartActiveNon(m_HitUI.gameObject);
                                CreateUseItems(hit.transform,
                                                (ItemList)Enum.Parse(typeof(ItemList), m_HitUI.name), new Vector3(0.0f, 3.5f, -7.0f));
                            }
                        }
                    }
                }
                // ペットなら鳴き声を聞かせる
                else if (hit.transform.GetComponent<AnimalManager>() != null)
                {
                    // Requires an idle animal, an icon other than the watering can, and an icon
                    // that sits directly under the animal popup; m_HitUI's name is read before its
                    // null test here.
                    if (hit.transform.GetComponent<AnimalManager>().m_State == AnimalManager.AnimalState.NONE
                        && m_HitUI.transform.name != "WateringCan" && m_HitUI != null &&
                            m_HitUI.transform.parent == UIController.sInstance.m_AnimalPopUp.transform)
                    {
                        // The item comes from the sprite's texture name, not from the object name
                        // as in the seed branches.
                        exSprite sprite = m_HitUI.GetComponent<exSprite>();
                        ItemList item = SpriteUtility.GetItemFromSpriteName(sprite.textureName);

                        // The popup is the icon's parent; the owning animal is looked up two
                        // levels above the hit transform.
                        AnimalPopUp animalPopUp = m_HitUI.transform.parent.GetComponent<AnimalPopUp>();
                        DomesticAnimalManager domesticAnimal = hit.transform.parent.parent.GetComponent<DomesticAnimalManager>();

                        // Proceeds only when the animal accepts this item name and the open popup
                        // belongs to this same domestic animal.
                        if (hit.transform.GetComponent<AnimalManager>().CheckAnimal(item.ToString()) &&
                            domesticAnimal != null && animalPopUp.IsSameObject(domesticAnimal) == true)
                        {

                            // Whether a cat already works on this animal is keyed by the animal's
                            // parent object, not by the item.
                            m_AlreadyAimalCareFlag = CatController.IsAlreadyWorking(hit.transform.GetComponent<AnimalManager>().m_Parent.gameObject);

                            // アイテムが0個もしくは、プレイヤーの空いてる猫が0人ならば、オプション表示
                            if (PlayerController.GetItemCount(item) < 1 || (PlayerController.GetFreeCatCount() < 1 && m_AlreadyAimalCareFlag == false))
                            {
                                
                                // Closes the animal popup on either shortage; the dialog-specific
                                // branches then close it again.
                                UIController.AnimalPopUpClose();

                                // 必要となるアイテムの所持数でオプション表示
                                if (PlayerController.GetItemCount(item) < 1)
                                {
                                    // An empty item opens the crop-empty dialog with the item,
                                    // whatever kind of item it is.
                                    UIController.OpenCautionDialogOfEmptyCrops(item);

                                    // アニマルポップアップを切る
                                    UIController.AnimalPopUpClose();
                                    // UI画像をInventoryに戻す.
                                    m_HitUI.transform.localPosition = m_MoveUIBeganPos;
                                    // Unlike the seed branches, the Animation component and clip
                                    // are not checked before playing.
                                    m_HitUI.GetComponent<Animation>().Play("ReleaseObjectAnimation");
                                    m_UITouchFlag = false;
                                    m_TouchableFlag = false;
                                    m_MoveUIFlag = false;

                                    // D&D解除する.
                                    if (m_HitUI != null)
                                    {
                                        m_HitUI = null;
                                    }

                                    if (!Property.release)
                                    {
                                        Debug.Log("Species is not enough!!");
                                    }

                                }
                                // 空いている猫がいないならば
                                else if (PlayerController.GetFreeCatCount() < 1 && m_AlreadyAimalCareFlag == false)
                                {

                                    // In this branch a cat shortage also returns the icon and
                                    // clears m_HitUI, unlike the field and flower bed branches.
                                    UIController.OpenCatEmptyDialog();

                                    // アニマルポップアップを切る
                                    UIController.AnimalPopUpClose();
                                    // UI画像をInventoryに戻す.
                                    m_HitUI.transform.localPosition = m_MoveUIBeganPos;
                                    m_HitUI.GetComponent<Animation>().Play("ReleaseObjectAnimation");
                                    m_UITouchFlag = false;
                                    m_TouchableFlag = false;
                                    m_MoveUIFlag = false;

                                    // D&D解除する.
                                    if (m_HitUI != null)
                                    {
                                        m_HitUI = null;
                                    }

                                    if (!Property.release)
                                    {
                                        Debug.Log("Free cat is not enough!!");
                                    }

                                }

                                // カメラの自由移動を禁止
                                m_TouchableFlag = false;

                                // Camera movement stays locked and the method returns whichever
                                // shortage applied.
                                return;
                            }

                            // CheckType decides whether care actually starts; when it returns
                            // false nothing further happens for this hit.
                            string type = item.ToString();
                            if (hit.transform.GetComponent<AnimalManager>().CheckType(type) == true)
                            {
                                // Records that care started, spawns the used-item effect on the
                                // animal and remembers which animal was cared for.
                                m_CareAnimalFlag = true;

                                CreateUseItems(hit.transform,
                                                (ItemList)Enum.Parse(typeof(ItemList), type), new Vector3(1.0f, 3.0f, -1.0f));
                                UIController.AnimalPopUpPartActiveNon(m_HitUI);

                                // Kept for later use; only set when care actually starts.
                                m_LastHitAnimal = hit.transform.gameObject;
                            }

                        }

                    }
                }
                else if (hit.transform.GetComponent<EventBreedManager>() != null)
                {
                    // Nothing happens unless the event is breedable and not already breeding.
                    if (hit.transform.GetComponent<EventBreedManager>().IsBreedable())
                    {
                        if(!hit.transform.GetComponent<EventBreedManager>().IsBreeding())
                        {
                            // The icon's grandparent must be the event breed popup; icons from
                            // other popups are ignored.
                            if (m_HitUI != null && m_HitUI.transform.parent.parent == UIController.sInstance.m_EventBreedPopUp.transform)
                            {
                                // As with animals, the item is taken from the sprite texture name.
                                exSprite sprite = m_HitUI.GetComponent<exSprite>();
                                ItemList item = SpriteUtility.GetItemFromSpriteName(sprite.textureName);

                                // アイテムが0個もしくは、プレイヤーの空いてる猫が0人ならば、オプション表示
                                if (PlayerController.GetItemCount(item) < 1 || (PlayerController.GetFreeCatCount() < 1))
                                {
                                    // There is no already-working waiver here: any zero free-cat
                                    // count blocks.
                                    if(PlayerController.GetItemCount(item) < 1)
                                    {
                                        // 植物に必要なもの
                                        if (GameController.sInstance.m_ItemList.Param[(int)item].ShopType == ShopType.CROP)
                                        {
                                            UIController.OpenCautionDialogOfEmptyCrops(item);
                                        }
                                        // それ以外
                                        else
                                        {
                                            // Non-crop items open the shortage dialog with keys
                                            // Item_0 and ShortageCountItem_0, the count passed as
                                            // 0.
                                            var dict = new Dictionary<string, int>
                                            {
                                                { "Item_0", (int)item},
                                                { "ShortageCountItem_0", 0},
                                            };
                                            // Stores the item on the event manager before the
                                            // dialog opens.
                                            hit.transform.GetComponent<EventBreedManager>().m_PopupSelectingItem = item;
                                            UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_EVENT_BREED, dict);
                                        }
                                    }
                                    else if (PlayerController.GetFreeCatCount() < 1)
                                    {
                                        // Reached only when items are present but no cat is free.
                                        UIController.OpenCatEmptyDialog();
                                    }

                                    //　BreedPopUpを切る
                                    UIController.EventBreedPopUpClose();

                                    // UI画像をInventoryに戻す.
                                    m_HitUI.transform.localPosition = m_MoveUIBeganPos;
                                    // The return animation is played without checking for the
                                    // component or clip.
                                    m_HitUI.GetComponent<Animation>().Play("ReleaseObjectAnimation");
                                    m_UITouchFlag = false;
                                    m_TouchableFlag = false;
                                    m_MoveUIFlag = false;

                                    // D&D解除する.
                                    if (m_HitUI != null)
                                    {
                                        m_HitUI = null;
                                    }

                                    // カメラの自由移動を禁止
                                    m_TouchableFlag = false;

                                    // Returns after any shortage, skipping later hits.
                                    return;
                                }

                                // Only items the event accepts start breeding; the popup closes
                                // either way below.
                                if(hit.transform.GetComponent<EventBreedManager>().IsBreedableItem(item))
                                {
                                    // The cat is sent using m_HitObj's name, and the effect spawns
                                    // on m_HitObj rather than on the hit transform.
                                    GoCat(m_HitObj.transform.name);
                                    hit.transform.GetComponent<EventBreedManager>().StartBreed(item);

                                    CreateUseItems(m_HitObj.transform, item, new Vector3(0.0f, 3.5f, -2.0f));
                                }

                                // m_HitUI is not cleared here, so later hits in the sweep still
                                // see the icon.
                                UIController.EventBreedPopUpClose();

                            }
                        }
                    }
                }
                // 探検隊選択
                else if (hit.transform.GetComponent<ExplorerManager>() != null)
                {
                    // Unlike fields, only the exact original target qualifies, and only when idle
                    // with no cat assigned.
                    if (hit.transform.gameObject == m_HitObj && hit.transform.GetComponent<ExplorerManager>().m_ExplorerState == ExplorerManager.ExplorerState.NONE
                        && hit.transform.GetComponent<ExplorerManager>().IsWorkingCat == false && m_HitUI != null)
                    {
                        // The icon name must parse to an item, as in the seed branches.
                        ItemList item = (ItemList)Enum.Parse(typeof(ItemList), m_HitUI.transform.name);

                        // アイテムが0個もしくは、プレイヤーの空いてる猫が0人ならば、オプション表示
                        if(PlayerController.GetItemCount(item) < 1 || PlayerController.GetFreeCatCount() < 1)
                        {
                            // 探検セレクトポップアップを切る
                            UIController.ExplorerPopUpClose();

                            // アイテムがない
                            if (PlayerController.GetItemCount(item) < 1)
                            {
                                // Uses the explorer-specific empty-item dialog.
                                UIController.OpenCautionDialogOfEmptyExplorerScoop(item);

                                // 探検セレクトポップアップを切る
                                UIController.ExplorerPopUpClose();
                                // UI画像をInventoryに戻す.
                                m_HitUI.transform.localPosition = m_MoveUIBeganPos;
                                if (m_HitUI.GetComponent<Animation>() != null && m_HitUI.GetComponent<Animation>()["ReleaseObjectAnimation"] != null)
                                {
                                    m_HitUI.GetComponent<Animation>().Play("ReleaseObjectAnimation");
                                }
                                m_UITouchFlag = false;
                                m_TouchableFlag = false;
                                m_MoveUIFlag = false;

                                // D&D解除する.
                                if (m_HitUI != null)
                                {
                                    m_HitUI = null;
                                }

                                if (!Property.release)
                                {
                                    Debug.Log("Species is not enough!!");
                                }

                            }
                            // 空いている猫がいないならば
                            else if (PlayerController.GetFreeCatCount() < 1)
                            {

                                // On a cat shortage the icon is not moved back and m_HitUI stays
                                // set.
                                UIController.OpenCatEmptyDialog();

                                m_UITouchFlag = false;
                                m_TouchableFlag = false;
                                m_MoveUIFlag = false;

                                if (!Property.release)
                                {
                                    Debug.Log("Free cat is not enough!!");
                                }

                            }

                            // Returns whichever shortage applied.
                            return;
                        }

                        // 探検開始処理
                        hit.transform.GetComponent<ExplorerManager>().StartExploring(m_HitUI.transform.name);
                        // After StartExploring receives the icon name, the popup part is
                        // deactivated and the effect spawned with offset (0, 3.5, -7).
                        UIController.ExplorerPopUpPartActiveNon(m_HitUI.gameObject);
                        CreateUseItems(hit.transform,
                                        (ItemList)Enum.Parse(typeof(ItemList), m_HitUI.name), new Vector3(0.0f, 3.5f, -7.0f));
                    }
                }
                else
                {
                    // Fruit picking: a hit named Fruit_0 to Fruit_7 counts; for a hit named
                    // Fruit_3 the match happens at i = 3, while a name such as Fruit_8 never
                    // matches.
                    if (m_HitUI.transform.name == "FRUITBASKET")
                    {
                        // The tree is taken from m_HitObj, so a fruit is cut only when a
                        // TreeManager sits on the original target.
                        TreeManager tree = m_HitObj.GetComponent<TreeManager>();
                        for (int i = 0; i < 8; ++i)
                        {
                            if (hit.transform.name == ("Fruit_" + i))
                            {
                                FruitManager fruit = hit.transform.GetComponent<FruitManager>();
                                if (fruit != null && tree != null)
                                {
                                    // FruitCut runs before CheckFruit so the tree re-checks with
                                    // this fruit already cut.
                                    m_FruitTouchFlag = true;

                                    fruit.FruitCut();
                                    tree.CheckFruit();

                                    // Deactivates the basket's part of the tree popup for each
                                    // fruit cut.
                                    UIController.TreePopUpPartActiveNon(m_HitUI);

                                }
                            }
                        }
                    }

                    // 道具が作物に当たった時
                    if (hit.transform.gameObject == m_HitObj)
                    {
                        // Any hit that is the original target in this fallback branch records a
                        // facility touch for the caller.
                        m_FacilityTouchFlag = true;
                        m_FacilityTouchObj = m_HitObj;
                    }
                }
                // The tool checks below run for every tagged hit, whichever component branch
                // matched above.
                if (m_HitUI.transform.name == "PICKAX"
                    && m_HitObj == hit.transform.gameObject)
                {
                    // The rock component is taken from the hit and passed on as is.
                    RockManager rock = hit.transform.GetComponent<RockManager>();
                    CrushRock(rock);
                    // CrushRock clears m_HitUI on a cat shortage, so the method stops before the
                    // next check reads it.
                    if (m_HitUI == null)
                    {
                        return;
                    }
                }
                // Both icon names cut trees; m_CutTreeFlag is set true at the start of
                // CutDownTree, so later hits in the same sweep are not cut again.
                if (m_HitUI.transform.name == "AX" || m_HitUI.transform.name == "SignAxe")
                {
                    if (m_HitObj == hit.transform.gameObject && m_CutTreeFlag == false)
                    {
                        // As with rocks, a missing component is passed on unchanged.
                        ObstacleTreeManager obstacleTree = hit.transform.GetComponent<ObstacleTreeManager>();
                        CutDownTree(obstacleTree);
                        // m_HitUI is null after a cat shortage inside CutDownTree, so the method
                        // stops here.
                        if (m_HitUI == null)
                        {
                            return;
                        }
                    }
                }
                // 看板が選択された状態で再生成木がタップされた時
                if (m_HitUI.transform.name == "SignIcon" && m_HitObj == hit.transform.gameObject
                    && m_CutTreeFlag == false)
                {
                    // Only runs while no cut has been made this sweep, so cutting and sign setting
                    // do not both happen.
                    ObstacleTreeManager tree = hit.transform.GetComponent<ObstacleTreeManager>();
                    SetTreeSignBoard(tree);
                }
                // Example of the test below: 0 free cats with a tree whose grow item a cat already
                // works on still proceeds; 0 free cats with no tree goes to the dialog.
                if (m_HitUI.transform.name == "WateringCan" && m_HitObj == hit.transform.gameObject)
                {
                    // The tree may be null here; the checks below guard it before use.
                    TreeManager tree = hit.transform.GetComponent<TreeManager>();
                    if (PlayerController.GetFreeCatCount() > 0 ||
                        (tree != null && CatController.IsAlreadyWorking((ItemList)tree.m_GrowItem)))
                    {
                        if (tree != null && hit.transform.gameObject == m_HitObj)
                        {
                            // Growth starts only from WAIT or NONE; a tree in any other state is
                            // left alone and the icon stays in the drag.
                            if (tree.m_State == TreeManager.TreeState.WAIT
                                || tree.m_State == TreeManager.TreeState.NONE)
                            {
                                // On success the flags and m_HitUI are left as they are, so later
                                // hits in the sweep can still react to the can.
                                tree.SetGrowStart();

                                // UI画像をInventoryに戻す.
                                m_HitUI.GetComponent<Animation>().Play("ReleaseObjectAnimation");
                                m_HitUI.transform.localPosition = m_MoveUIBeganPos;
                                // Closes the tree popup only after growth started.
                                UIController.TreePopUpClose();
                            }

                        }
                    }
                    else
                    {
                        // Also reached when the hit has no TreeManager and no cat is free.
                        UIController.OpenCatEmptyDialog();

                        // UI画像をInventoryに戻す.
                        m_HitUI.transform.localPosition = m_MoveUIBeganPos;
                        m_HitUI.GetComponent<Animation>().Play("ReleaseObjectAnimation");
                        m_UITouchFlag = false;
                        m_TouchableFlag = false;
                        m_MoveUIFlag = false;
                        UIController.TreePopUpClose();

                        // D&D解除する.
                        if (m_HitUI != null)
                        {
                            m_HitUI = null;
                        }

                        if (!Property.release)
                        {
                            Debug.Log("Free cat is not enough!!");
                        }

                        // Returns so later hits do not use the cleared m_HitUI.
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Acts only on a rock in the NONE state; for any other state nothing changes and m_HitUI stays
    /// set.
    /// </summary>
    private void CrushRock(RockManager rock)
    {
        if (rock.GetState() == RockManager.RockState.NONE)
        {
            // Example: a rock needing 3 pickaxes with 5 in stock and 1 free cat passes, and 3 are
            // spent, leaving 2.
            if (rock.m_NecessaryPickAxCount <= PlayerController.GetItemCount(ItemList.PICKAX) && 0 < PlayerController.GetFreeCatCount())
            {
                // インベントリーから減らす
                PlayerController.AddItemCount(ItemList.PICKAX, -1 * rock.m_NecessaryPickAxCount);

                // The rock's destruction and the cat dispatch both happen before the effect is
                // spawned with the spent count.
                rock.SetDestroy();

                GoCat(rock.name);

                // Passes the number spent so the effect reflects the full cost.
                CreateUseItems(m_HitObj.transform, ItemList.PICKAX, new Vector3(0.0f, 3.5f, -2.0f), rock.m_NecessaryPickAxCount);

                // UI画像をInventoryに戻す.
                m_HitUI.GetComponent<Animation>().Play("ReleaseObjectAnimation");
                m_HitUI.transform.localPosition = m_MoveUIBeganPos;
                UIController.PickaxPopUpClose();

            }
            else if (PlayerController.GetItemCount(ItemList.PICKAX) < rock.m_NecessaryPickAxCount)
            {
                // ItemCount is the shortfall: needing 3 with 1 in stock gives 2. The free-cat
                // check is reached only when pickaxes suffice.
                var dict = new Dictionary<string, int>
                {
                    { "ItemId", (int)ItemList.PICKAX},
                    { "ItemCount", rock.m_NecessaryPickAxCount - PlayerController.GetItemCount(ItemList.PICKAX)},
                };
                UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_TOOL, dict);

                // In this branch m_HitUI is kept, so the caller carries on to its later checks.
                m_UITouchFlag = false;
                m_TouchableFlag = false;
                m_MoveUIFlag = false;

                // UI画像をInventoryに戻す.
                m_HitUI.GetComponent<Animation>().Play("ReleaseObjectAnimation");
                m_HitUI.transform.localPosition = m_MoveUIBeganPos;
                UIController.PickaxPopUpClose();
            }
            else if (PlayerController.GetFreeCatCount() < 1)
            {
                // Cat shortage: here m_HitUI is cleared, which makes the caller return right after
                // this call.
                UIController.OpenCatEmptyDialog();

                m_HitUI.transform.localPosition = m_MoveUIBeganPos;
                m_HitUI.GetComponent<Animation>().Play("ReleaseObjectAnimation");
                m_UITouchFlag = false;
                m_TouchableFlag = false;
                m_MoveUIFlag = false;
                UIController.PickaxPopUpClose();

                // D&D解除する.
                if (m_HitUI != null)
                {
                    m_HitUI = null;
                }

                if (!Property.release)
                {
                    Debug.Log("Free cat is not enough!!");
                }
            }
        }
    }

    /// <summary>
    /// m_CutTreeFlag is set before any check, so even a failed or shortage attempt blocks further
    /// cutting for the rest of the sweep.
    /// </summary>
    private void CutDownTree(ObstacleTreeManager obstacleTree)
    {
        m_CutTreeFlag = true;
        // Example: a tree needing 5 axes with 5 in stock and at least one free cat passes; with 4
        // in stock it goes to the shortage dialog.
        if (obstacleTree.m_NecessaryAxCount <= PlayerController.GetItemCount(ItemList.AX) && 0 < PlayerController.GetFreeCatCount())
        {
            // 再生成中かスタンバイ状態かつアスファルトでなければ始める
            if (obstacleTree.m_TreeManager == null ||
                obstacleTree.m_TreeManager.m_State == TreeManager.TreeState.DIE ||
                obstacleTree.m_TreeManager.m_State == TreeManager.TreeState.ASPHYXIA ||
                obstacleTree.m_TreeManager.m_State == TreeManager.TreeState.SIGN_REGROW)
            {
                // A regrowing tree is put back to NONE before the cut is carried out.
                if (obstacleTree.m_TreeManager != null)
                {
                    obstacleTree.m_TreeManager.m_State = TreeManager.TreeState.NONE;
                }

                MeshCollider collision = obstacleTree.GetComponent<MeshCollider>();
                // The cut proceeds only while the collider is enabled, so a tree already being cut
                // spends nothing more.
                if (collision != null && collision.enabled == true)
                {
                    collision.enabled = false;

                    exCollisionHelper collisionHelper = obstacleTree.GetComponent<exCollisionHelper>();
                    if (collisionHelper != null)
                    {
                        // Turns off automatic collision resizing on the helper component, if
                        // present.
                        collisionHelper.autoResizeCollision = false;
                    }

                    // A cost of exactly 5 sends the big tree destroy action; any other cost sends
                    // the normal one.
                    if (obstacleTree.m_NecessaryAxCount == 5)
                    {
                        GoCat("TREEBIGDESTROY");
                    }
                    else
                    {
                        GoCat("TREEDESTROY");
                    }

                    // The effect shows the full count, and the axes are deducted right after.
                    CreateUseItems(m_HitObj.transform, ItemList.AX, new Vector3(0.0f, 3.5f, -2.0f), obstacleTree.m_NecessaryAxCount);

                    // インベントリーから減らす
                    PlayerController.AddItemCount(ItemList.AX, -1 * obstacleTree.m_NecessaryAxCount);

                    // UI画像をInventoryに戻す.
                    m_HitUI.GetComponent<Animation>().Play("ReleaseObjectAnimation");
                    m_HitUI.transform.localPosition = m_MoveUIBeganPos;
                    UIController.AXPopUpClose();
                    // Both the axe and sign popups close, since either icon can lead here.
                    UIController.SignPopUpClose();

                }
            }
        }
        else if (PlayerController.GetItemCount(ItemList.AX) < obstacleTree.m_NecessaryAxCount)
        {
            // ItemCount is the shortfall, e.g. 5 needed minus 2 owned gives 3.
            var dict = new Dictionary<string, int>
            {
                { "ItemId", (int)ItemList.AX},
                { "ItemCount", obstacleTree.m_NecessaryAxCount - PlayerController.GetItemCount(ItemList.AX)},
            };
            UIController.OpenCautionDialog(CautionDialog.CautionType.SHORTAGE_TOOL, dict);

            // m_HitUI is kept in this branch, so the caller does not return early.
            m_UITouchFlag = false;
            m_TouchableFlag = false;
            m_MoveUIFlag = false;
            // UI画像をInventoryに戻す.
            m_HitUI.GetComponent<Animation>().Play("ReleaseObjectAnimation");
            m_HitUI.transform.localPosition = m_MoveUIBeganPos;
            UIController.AXPopUpClose();
            UIController.SignPopUpClose();
        }
        else if (PlayerController.GetFreeCatCount() < 1)
        {
            // Cat shortage: m_HitUI is cleared and the caller returns right after this call.
            UIController.OpenCatEmptyDialog();

            m_HitUI.transform.localPosition = m_MoveUIBeganPos;
            m_HitUI.GetComponent<Animation>().Play("ReleaseObjectAnimation");
            m_UITouchFlag = false;
            m_TouchableFlag = false;
            m_MoveUIFlag = false;
            UIController.AXPopUpClose();
            UIController.SignPopUpClose();

            // D&D解除する.
            if (m_HitUI != null)
            {
                m_HitUI = null;
            }

            if (!Property.release)
            {
                Debug.Log("Free cat is not enough!!");
            }
        }
    }

    /// <summary>
    /// A missing tree or a tree without a TreeManager leaves everything unchanged, including the
    /// sign popup.
    /// </summary>
    void SetTreeSignBoard(ObstacleTreeManager _tree)
    {
        if(_tree == null || _tree.m_TreeManager == null)
        {
            return;
        }

        // The request is sent with empty success and failure callbacks, and the sign is set
        // locally at once without waiting for a response.
        WebRequest.sInstance.ReqTravelerSetSign(Drarivan.Models.UserTravelerActionTypeModel.SET_SIGN,
                                                new APISuccess<Drarivan.Models.Null>( r => { }),
                                                () => { });    
        // サインボードオン
        _tree.m_TreeManager.SetSign();

        // サインポップをオフ
        UIController.SignPopUpClose();
    }

    /// <summary>
    /// Clears the same three flags the shortage branches clear; m_HitUI and the icon position are
    /// left unchanged.
    /// </summary>
    public void ResetUITouchFlags()
    {
        m_UITouchFlag = false;
        m_TouchableFlag = false;
        m_MoveUIFlag = false;
    }

    /// <summary>
    /// Does nothing for objects without a ButtonManager or for touch type strings other than the
    /// four handled below.
    /// </summary>
    public void ButtonCheck(GameObject hitObj, string touchType)
    {
        ButtonManager buttonManager = hitObj.GetComponent<ButtonManager>();
        if (buttonManager != null)
        {
            switch (touchType)
            {
                // The began callback is guarded by MethodToInvoke, while moved and ended use their
                // own fields.
                case "Began":
                    if (buttonManager.MethodToInvoke != null)
                    {
                        buttonManager.OnTouchBeganCallBack();
                    }
                    // The Press animation plays whether or not a callback was set.
                    buttonManager.StartAnimation("Press");
                    break;
                // Moving off a pressed button plays Release after the optional move callback.
                case "Moved":
                    if (buttonManager.MethodToMoved != null)
                    {
                        buttonManager.OnTouchMoveCallBack();
                    }
                    buttonManager.StartAnimation("Release");
                    break;
                // A normal end runs the end callback and then releases the button visually.
                case "Ended":
                    if (buttonManager.MethodToEnded != null)
                    {
                        buttonManager.OnTouchEndCallBack();
                    }
                    buttonManager.StartAnimation("Release");
                    break;
                // Same end callback as Ended but without any animation.
                case "EndedObj":
                    if (buttonManager.MethodToEnded != null)
                    {
                        buttonManager.OnTouchEndCallBack();
                    }
                    break;
            }
        }
    }
}
