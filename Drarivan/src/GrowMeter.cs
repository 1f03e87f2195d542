/*
 * Drives a floating progress meter for one timed target held in one of the manager fields, from
 * Farm through m_FacilityDecoMain. ResetManager clears every target field, and an Apply overload
 * sizes the panel and starts the item image load. While CountFlag is true, Update polls the first
 * non-null target each frame and hides the meter once it reports completion; otherwise it calls
 * SetTimer to refresh the bar and remaining-time text. ButtonPressed reuses the remaining time
 * last computed to price a time-skip dialog, and the sub-decoration buttons move the camera to
 * decorations collected by ApplyFacilityDeco.
 */
using DynamicAtlas;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GrowMeter : MonoBehaviour
{
    /// <summary>
    /// One sub-decoration slot: objectManager points at the placed object when it is on the current
    /// map and stays null when the item was only counted on the other map.
    /// </summary>
    public class TargetFacilityDeco
    {
        public ObjectManager objectManager;

        public ItemList item = ItemList.NONE;

        public MAP_TYPE mapType = MAP_TYPE.MAX;
    }
    /// <summary>
    /// Set in Awake to the most recently woken instance; the hide calls below go through it.
    /// </summary>
    public static GrowMeter sInstance;

    /// <summary>
    /// Enables per-frame polling in Update; it is cleared at the same time as the meter is hidden
    /// when the target finishes.
    /// </summary>
    public bool CountFlag;
    public exSpriteBorder m_Bg;

    public exSpriteBorder m_Meter;

    public TextMeshHelper m_Timer;

    public exSprite m_CropImages;

    public ItemList m_TargetItem;

    /// <summary>
    /// Remaining seconds last computed by SetTimer; ButtonPressed turns it into the ruby cost.
    /// </summary>
    private int m_TimeLimit;
    /// <summary>
    /// Three slots allocated by ResetManager, filled by ApplyFacilityDeco and read by the
    /// SubDeco1–3 buttons.
    /// </summary>
    private TargetFacilityDeco[] m_FacilitySubDeco;
    public FieldManager Farm;

    public FlowerBedManager m_FlowerBed;

    public ExplorerManager m_Explorer;

    public FisheryManager m_Fishery;

    public AnimalManager Animal;

    public TreeManager Tree;

    public ProcessingFacilityManager Facility;

    public AmuseBuildingManager m_Amuse;

    public ExtendFieldManager Extend;

    public ExtendBuildingObject ExtendBuilding;

    public EventBreedManager m_EventBreedManager;

    public UpgradeEventManager m_UpgradeManager;

    public FacilityDecoMain m_FacilityDecoMain;

    public GrowMeterObjBase m_growObject;

    public GameObject m_FacilityDecoRoot;

    public exSprite[] m_FacilityDecoIcon;

    public TextMeshHelper m_FacilityDecoTimeText;

    public TextMeshHelper m_FacilityDecoStockText;

    public exSprite m_StockSprite;

    public GameObject m_ShortageButton;

    private void Awake()
    {
        sInstance = this;
    }

    public void ButtonPressed(ButtonManager iButton)
    {
        // The cost stays 0 when no positive remaining time has been computed.
        int num = 0;
        if (m_TimeLimit > 0)
        {
            num = GameController.getShortageRubyCount(m_TimeLimit);
        }

        // Checks the targets in a fixed order and opens the skip-time dialog for the first
        // non-null one, then hides the meter.
        if (iButton.name == "ShortageButton")
        {
            if (Farm != null)
            {
                UIController.OpenUseRubyDialog(num, Farm.gameObject, CautionDetailType.SKIPTIME);
                sInstance.gameObject.SetActive(false);
                return;
            }

            if (m_FlowerBed != null)
            {
                UIController.OpenUseRubyDialog(num, m_FlowerBed.gameObject, CautionDetailType.SKIPTIME);
                sInstance.gameObject.SetActive(false);
                return;
            }

            if (m_Explorer != null)
            {
                UIController.OpenUseRubyDialog(num, m_Explorer.gameObject, CautionDetailType.SKIPTIME);
                sInstance.gameObject.SetActive(false);
                return;
            }

            if (m_Fishery != null)
            {
                UIController.OpenUseRubyDialog(num, m_Fishery.gameObject, CautionDetailType.SKIPTIME);
                sInstance.gameObject.SetActive(false);
                return;
            }

            if (Animal != null)
            {
                UIController.OpenUseRubyDialog(num, Animal.gameObject, CautionDetailType.SKIPTIME);
                sInstance.gameObject.SetActive(false);
                return;
            }

            if (Tree != null)
            {
                UIController.OpenUseRubyDialog(num, Tree.gameObject, CautionDetailType.SKIPTIME);
                sInstance.gameObject.SetActive(false);
                return;
            }

            if (Facility != null)
            {
                UIController.OpenUseRubyDialog(num, Facility.gameObject, CautionDetailType.SKIPTIME);
                sInstance.gameObject.SetActive(false);
                return;
            }

            if (m_Amuse != null)
            {
                UIController.OpenUseRubyDialog(num, m_Amuse.gameObject, CautionDetailType.SKIPTIME);
                sInstance.gameObject.SetActive(false);
                return;
            }

            if (Extend != null)
            {
                UIController.OpenUseRubyDialog(num, Extend.gameObject, CautionDetailType.SKIPTIME);
                sInstance.gameObject.SetActive(false);
                return;
            }

            if (ExtendBuilding != null)
            {
                UIController.OpenUseRubyDialog(num, ExtendBuilding.gameObject, CautionDetailType.SKIPTIME);
                sInstance.gameObject.SetActive(false);
                return;
            }

            if (m_growObject != null)
            {
                UIController.OpenUseRubyDialog(num, m_growObject.gameObject, CautionDetailType.SKIPTIME);
                sInstance.gameObject.SetActive(false);
                return;
            }

            if (m_EventBreedManager != null)
            {
                UIController.OpenUseRubyDialog(num, m_EventBreedManager.gameObject, CautionDetailType.SKIPTIME);
                sInstance.gameObject.SetActive(false);
                return;
            }

            if (m_UpgradeManager != null)
            {
                UIController.OpenUseRubyDialog(num, m_UpgradeManager.gameObject, CautionDetailType.SKIPTIME);
                sInstance.gameObject.SetActive(false);
                return;
            }

            if (m_FacilityDecoMain != null)
            {
                UIController.OpenUseRubyDialog(num, m_FacilityDecoMain.gameObject, CautionDetailType.SKIPTIME);
                sInstance.gameObject.SetActive(false);
                return;
            }
        }
        else if (iButton.name == "ShortageButtonDisp")
        {
            if (m_growObject != null)
            {
                UIController.OpenUseRubyDialog(num, m_growObject.gameObject, CautionDetailType.SKIPTIME);
            }
        }
        else if (iButton.name.StartsWith("SubDeco"))
        {
            TargetFacilityDeco targetFacilityDeco = null;
            // Requires all three slots; SubDeco1, SubDeco2 and SubDeco3 map to indices 0, 1 and 2,
            // and an empty slot does nothing.
            if ((m_FacilitySubDeco != null) && (m_FacilitySubDeco.Length >= 3))
            {
                if (iButton.name == "SubDeco1")
                {
                    targetFacilityDeco = m_FacilitySubDeco[0];
                }
                if (iButton.name == "SubDeco2")
                {
                    targetFacilityDeco = m_FacilitySubDeco[1];
                }
                if (iButton.name == "SubDeco3")
                {
                    targetFacilityDeco = m_FacilitySubDeco[2];
                }
            }
            if (targetFacilityDeco != null)
            {
                if (targetFacilityDeco.objectManager != null)
                {
                    Transform p = targetFacilityDeco.objectManager.transform;
                    // Moves the camera to a point 3 units above the decoration.
                    GameCamera.MoveHighSpeed(p.position + (Vector3.up * 3f), -1f, null);
                }
                else
                {
                    // A slot without an object came from the other map's count, so a message is
                    // shown instead of a camera move.
                    base.StartCoroutine(UIController.OpenOkDialog(string.Empty, GameString.GetString("FACILITY_SUB_ANOTHER_ISLAND"), null, null, false, false));
                }
            }
        }
    }

    private void Update()
    {
        // Apply disables the crop image renderer, and it is shown again once its dynamic sprite
        // load finishes. The stock sprite is shown only when NotifyBlitComplete also returns true.
        if ((m_CropImages != null) && m_CropImages.IsLoadComplete())
        {
            DynamicSpriteManager.NotifyBlitComplete(m_CropImages);
            m_CropImages.GetComponent<Renderer>().enabled = true;
        }
        if ((m_StockSprite != null) && (m_StockSprite.IsLoadComplete()) && (DynamicSpriteManager.NotifyBlitComplete(m_StockSprite)))
        {
            m_StockSprite.GetComponent<Renderer>().enabled = true;
        }

        // Uses the same target order as SetTimer: the first non-null field decides. A finished
        // target clears CountFlag and hides the meter, and a running one refreshes the timer.
        if (CountFlag)
        {
            if (Farm != null)
            {
                if (Farm.m_State == FieldManager.FieldState.FINISH)
                {
                    CountFlag = false;
                    sInstance.gameObject.SetActive(false);
                    return;
                }

                SetTimer();
                return;
            }

            if (m_FlowerBed != null)
            {
                if (m_FlowerBed.m_GrowState == FlowerBedManager.GrowState.FINISH)
                {
                    CountFlag = false;
                    sInstance.gameObject.SetActive(false);
                    return;
                }

                SetTimer();
                return;
            }

            if (m_Explorer != null)
            {
                if (m_Explorer.m_ExplorerState == ExplorerManager.ExplorerState.FINISH)
                {
                    CountFlag = false;
                    sInstance.gameObject.SetActive(false);
                    return;
                }

                SetTimer();
                return;
            }

            if (m_Fishery != null)
            {
                // During boat repair the repair timer is tracked, and a repair start time of zero
                // or less counts as finished; otherwise FINISH or LANDING ends the meter.
                if (!FisheryManager.IsUsingBoatRepairing())
                {
                    if ((m_Fishery.m_FisheryState == FisheryManager.FisheryState.FINISH) || m_Fishery.m_FisheryState == FisheryManager.FisheryState.LANDING)
                    {
                        CountFlag = false;
                        sInstance.gameObject.SetActive(false);
                        return;
                    }
                    SetTimer();
                    return;

                }
                else
                {
                    if (FisheryManager.sInstance.m_RepairStartTime <= 0L)
                    {
                        CountFlag = false;
                        sInstance.gameObject.SetActive(false);
                        return;
                    }
                    SetTimer();
                    return;
                }
            }

            if (Animal != null)
            {
                if (Animal.m_State == AnimalManager.AnimalState.FINISH)
                {
                    CountFlag = false;
                    sInstance.gameObject.SetActive(false);
                    return;
                }
                // Only the EATED state updates the timer, and in any other unfinished state the
                // frame does nothing. Tree and the later fields are not checked while Animal is
                // set.
                if (Animal.m_State == AnimalManager.AnimalState.EATED)
                {
                    SetTimer();
                    return;
                }
            }
            else
            {
                if (Tree != null)
                {
                    if (Tree.m_State == TreeManager.TreeState.FINISH)
                    {
                        CountFlag = false;
                        sInstance.gameObject.SetActive(false);
                        return;
                    }
                    // A tree in the NONE state neither hides the meter nor updates it.
                    if ((Tree.m_State != TreeManager.TreeState.NONE) && (Tree.m_State != TreeManager.TreeState.FINISH))
                    {
                        SetTimer();
                        return;
                    }
                }
                else
                {
                    if (Facility != null)
                    {
                        // This target and the ones after it end as soon as their building,
                        // extending, growing, breeding or upgrading check turns false.
                        if (!Facility.IsBuilding)
                        {
                            CountFlag = false;
                            sInstance.gameObject.SetActive(false);
                            return;
                        }
                        SetTimer();
                        return;
                    }

                    if (m_Amuse != null)
                    {
                        if (m_Amuse.IsBuilding)
                        {
                            SetTimer();
                        }
                        else
                        {
                            CountFlag = false;
                            sInstance.gameObject.SetActive(false);
                        }
                        return;
                    }

                    if (Extend != null)
                    {
                        if (!Extend.m_IsExtending)
                        {
                            CountFlag = false;
                            sInstance.gameObject.SetActive(false);
                            return;
                        }
                        SetTimer();
                        return;
                    }

                    if (ExtendBuilding != null)
                    {
                        if (!ExtendBuilding.IsExtending())
                        {
                            CountFlag = false;
                            sInstance.gameObject.SetActive(false);
                            return;
                        }
                        SetTimer();
                        return;
                    }

                    if (m_growObject != null)
                    {
                        if (m_growObject.IsFinished())
                        {
                            CountFlag = false;
                            sInstance.gameObject.SetActive(false);
                            return;
                        }
                        SetTimer();
                        return;
                    }

                    if (m_EventBreedManager != null)
                    {
                        if (m_EventBreedManager.IsBreeding())
                        {
                            SetTimer();
                            return;
                        }
                        CountFlag = false;
                        sInstance.gameObject.SetActive(false);
                        return;

                    }

                    if (m_UpgradeManager != null)
                    {
                        if (m_UpgradeManager.model.IsUpgrading())
                        {
                            SetTimer();
                        }
                        else
                        {
                            CountFlag = false;
                            sInstance.gameObject.SetActive(false);
                        }
                        return;
                    }
                    // Decoration targets have no finish check, so the meter refreshes every frame
                    // while CountFlag stays true.
                    if (m_FacilityDecoMain != null)
                    {
                        SetTimer();
                        return;
                    }
                }
            }
        }
    }

    private void SetTimer()
    {
        // float.MaxValue marks that no target is set; in that case the bar, text and colour are
        // left untouched.
        float progress = float.MaxValue;
        Color textBlack = ColorTable.TEXT_BLACK;
        if (Farm != null)
        {
            // Example: m_GrowTime 600 and m_FixedTime 150 give 450 seconds left and progress 0.25.
            m_TimeLimit = (int)(Farm.m_GrowTime - Farm.m_FixedTime);
            progress = Farm.m_FixedTime / Farm.m_GrowTime;
        }
        else if (m_FlowerBed != null)
        {
            m_TimeLimit = (int)(m_FlowerBed.m_GrowTime - m_FlowerBed.m_ElapsedTime);
            progress = m_FlowerBed.m_ElapsedTime / m_FlowerBed.m_GrowTime;
        }
        else if (m_Explorer != null)
        {
            m_TimeLimit = (int)(m_Explorer.m_ExplorerTime - m_Explorer.m_ElapsedTime);
            progress = m_Explorer.m_ElapsedTime / m_Explorer.m_ExplorerTime;
        }
        else if (m_Fishery != null)
        {
            if (!FisheryManager.IsUsingBoatRepairing())
            {
                m_TimeLimit = (int)(m_Fishery.m_FisheryTime - m_Fishery.m_ElapsedTime);
                progress = m_Fishery.m_ElapsedTime / m_Fishery.m_FisheryTime;
            }
            else
            {
                m_TimeLimit = (int)(m_Fishery.m_RepairTime - m_Fishery.m_ElapsedRepairTime);
                progress = m_Fishery.m_ElapsedRepairTime / m_Fishery.m_RepairTime;
            }
        }
        else if (Animal != null)
        {
            m_TimeLimit = (int)(Animal.GrowTime - Animal.m_FixedTime);
            progress = Animal.m_FixedTime / Animal.GrowTime;
        }
        else if (Tree != null)
        {
            m_TimeLimit = (int)(Tree.GetGrowTime() - Tree.m_FixedTime);
            progress = Tree.m_FixedTime / Tree.GetGrowTime();
        }
        else if (Facility != null)
        {
            m_TimeLimit = Facility.GetBuildingRemainingTime();
            progress = Facility.GetBuildingMeterScale();
            if (Facility.IsBuildingShortageEnable())
            {
                // Only this branch changes the text colour, to red when IsBuildingShortageEnable
                // is true; every other branch writes black.
                textBlack = ColorTable.TEXT_RED;
            }
        }
        else if (m_Amuse != null)
        {
            m_TimeLimit = (int)(m_Amuse.m_BuildingTime - m_Amuse.m_BuildingFixedTime);
            progress = m_Amuse.m_BuildingFixedTime / m_Amuse.m_BuildingTime;
        }
        else if (Extend != null)
        {
            m_TimeLimit = Extend.GetExtendLimit();
            // Progress is the elapsed share: an extend time of 3600 with 900 left gives (3600 -
            // 900) / 3600 = 0.75.
            progress = (float)(Extend.GetExtendTime() - m_TimeLimit) / (float)Extend.GetExtendTime();
        }
        else if (ExtendBuilding != null)
        {
            m_TimeLimit = ExtendBuilding.GetExtendLimit();
            progress = (float)(ExtendBuilding.GetExtendTime() - m_TimeLimit) / (float)ExtendBuilding.GetExtendTime();
        }
        else if (m_growObject != null)
        {
            m_TimeLimit = (int)m_growObject.GetRestTime();
            progress = (float)(m_growObject.GetGrowTime() - m_TimeLimit) / (float)m_growObject.GetGrowTime();
        }
        else if (m_EventBreedManager != null)
        {
            m_TimeLimit = (int)(m_EventBreedManager.GetGrowTime() - m_EventBreedManager.GetBreedFixedTime());
            float x = m_EventBreedManager.GetBreedFixedTime() / m_EventBreedManager.GetGrowTime();
            progress = Mathf.Min(1f, x);
        }
        else if (m_UpgradeManager != null)
        {
            // The remaining time arrives in ticks: 1,200,000,000 ticks is 120 seconds.
            m_TimeLimit = (int)TimeSpan.FromTicks(m_UpgradeManager.GetUpgradeRemainigTime()).TotalSeconds;
            float x = (float)m_UpgradeManager.GetUpgradeElapsedTime() / (float)m_UpgradeManager.GetUpgradeTotalTime();
            progress = Mathf.Min(1f, x);
        }
        else if (m_FacilityDecoMain != null)
        {
            m_TimeLimit = (int)(m_FacilityDecoMain.GetWaitTime() - m_FacilityDecoMain.GetDeltaTime());
            float x = (float)m_FacilityDecoMain.GetDeltaTime() / (float)m_FacilityDecoMain.GetWaitTime();
            progress = Mathf.Min(1f, x);
        }
        if (progress != float.MaxValue)
        {
            // Stretches the meter horizontally by the progress, clamped to 0–1, and keeps its
            // height scale at 1.
            m_Meter.scale = new Vector2(Mathf.Clamp01(progress), 1f);
            m_Timer.SetText(GameController.sInstance.ConvertTimer(m_TimeLimit));
            m_Timer.SetColor(textBlack);
        }
    }

    /// <summary>
    /// Clears every target so that the first-non-null checks in Update, SetTimer and ButtonPressed
    /// see only the next target assigned. It also allocates a fresh three-slot sub-decoration array
    /// and hides the decoration section.
    /// </summary>
    public void ResetManager()
    {
        Farm = null;
        m_FlowerBed = null;
        m_Explorer = null;
        m_Fishery = null;
        Animal = null;
        Tree = null;
        Facility = null;
        m_Amuse = null;
        Extend = null;
        ExtendBuilding = null;
        m_growObject = null;
        m_EventBreedManager = null;
        m_UpgradeManager = null;
        m_FacilityDecoMain = null;
        if (m_FacilityDecoRoot != null)
        {
            m_FacilityDecoRoot.SetActive(false);
        }
        m_FacilitySubDeco = new TargetFacilityDeco[3];
        if (m_ShortageButton != null)
        {
            m_ShortageButton.SetActive(true);
        }
    }

    public void Apply(ItemList item, float scale)
    {
        // Standard 300 x 100 panel; the image renderer stays off until Update sees the load
        // complete.
        m_Bg.width = 300f;
        m_Bg.height = 100f;
        UIController.SetItemSpriteAutoScale(m_CropImages, item, scale);
        m_CropImages.GetComponent<Renderer>().enabled = false;
        if (m_ShortageButton != null)
        {
            m_ShortageButton.SetActive(true);
        }
    }

    public void Apply(string item, float scale)
    {
        m_Bg.width = 300f;
        m_Bg.height = 100f;
        // Same as the ItemList overload, but the sprite is looked up by name.
        UIController.SetItemSpriteAutoScaleFromName(m_CropImages, item, scale);
        m_CropImages.GetComponent<Renderer>().enabled = false;
        if (m_ShortageButton != null)
        {
            m_ShortageButton.SetActive(true);
        }
    }

    public void ApplyFacilityDeco(ItemList item, float scale, string time, int stock, ItemList[] subDeco)
    {
        // The taller 170 panel makes room for the decoration section with time, stock and up to
        // three sub-decoration icons. ResetManager must run first so that the three slots exist.
        m_Bg.width = 300f;
        m_Bg.height = 170f;
        UIController.SetItemSpriteAutoScale(m_CropImages, item, scale);
        m_CropImages.GetComponent<Renderer>().enabled = false;
        if (m_ShortageButton != null)
        {
            m_ShortageButton.SetActive(true);
        }

        if (m_FacilityDecoRoot != null)
        {
            m_FacilityDecoRoot.SetActive(true);
        }
        if (m_FacilityDecoTimeText != null)
        {
            m_FacilityDecoTimeText.text = time;
        }

        if (m_FacilityDecoStockText != null)
        {
            // Concatenation turns the stock count into text.
            m_FacilityDecoStockText.text = string.Empty + stock;
        }
        if (m_FacilitySubDeco != null)
        {
            // Clearing every slot stops entries from a previous decoration from carrying over into
            // this one.
            for (int i = 0; i < m_FacilitySubDeco.Length; i++)
            {
                m_FacilitySubDeco[i] = null;
            }
        }

        if (m_StockSprite != null)
        {
            // Any pending load is cancelled before the sprite is pointed at the new item and
            // reloaded; Update then shows it again.
            m_StockSprite.CancelLoad();
            SpriteUtility.SetItemSprite3(m_StockSprite, item, ItemMaterialType.Default);
            m_StockSprite.LoadDynamicSprite(ResourceLoader.PRIORITY.MIDDLE);
            m_StockSprite.GetComponent<Renderer>().enabled = false;
        }

        // All icons start hidden. Each filled slot below shows the icon with the same index again,
        // so m_FacilityDecoIcon needs at least three entries.
        for (int i = 0; i < m_FacilityDecoIcon.Length; i++)
        {
            if (m_FacilityDecoIcon[i] != null)
            {
                m_FacilityDecoIcon[i].gameObject.SetActive(false);
            }
        }

        List<Transform> floorDecoTransforms = GameController.GetFacilityDecoTransforms2();
        int subDecoCount = 0;
        // First pass: each placed decoration on the current map whose item appears in subDeco
        // fills the next slot, one slot per object, stopping at three.
        for (int i = 0; i < floorDecoTransforms.Count; i++)
        {
            ObjectManager component = floorDecoTransforms[i].GetComponent<ObjectManager>();
            if (component != null)
            {
                for (int si = 0; si < subDeco.Length; si++)
                {
                    if (component.m_Item == subDeco[si])
                    {
                        m_FacilitySubDeco[subDecoCount] = new TargetFacilityDeco();
                        if (PlayerController.sInstance != null)
                        {
                            m_FacilitySubDeco[subDecoCount].mapType = PlayerController.sInstance.GetMapType();
                        }
                        m_FacilitySubDeco[subDecoCount].item = component.m_Item;
                        m_FacilitySubDeco[subDecoCount].objectManager = component;
                        m_FacilityDecoIcon[subDecoCount].gameObject.SetActive(true);
                        subDecoCount++;
                        break;
                    }
                }
            }
            if (subDecoCount >= 3)
            {
                break;
            }
        }

        // Second pass: for each non-NONE sub-decoration, copies placed on the other map raise the
        // count, and the new slots get a null objectManager. Example: one slot filled above and
        // two copies on the other map give count 3, filling slots 1 and 2.
        for(int i = 0; i < subDeco.Length; ++i)
        {
            if(subDeco[i] != ItemList.NONE)
            {
                int count = GetAnotherIslandDecoCount(subDeco[i], subDecoCount, 3);
                for (int j = subDecoCount; j < count && j < 3; j++)
                {
                    m_FacilitySubDeco[j] = new TargetFacilityDeco();
                    if (PlayerController.sInstance != null)
                    {
                        if (PlayerController.sInstance.IsFirstMap())
                        {
                            m_FacilitySubDeco[j].mapType = MAP_TYPE.FIRST_MAP;
                        }
                        if (PlayerController.sInstance.IsSecondMap())
                        {
                            m_FacilitySubDeco[j].mapType = MAP_TYPE.SECOND_MAP;
                        }
                    }
                    m_FacilitySubDeco[j].item = subDeco[i];
                    m_FacilitySubDeco[j].objectManager = null;
                    m_FacilityDecoIcon[j].gameObject.SetActive(true);
                }
                // The running count carries into the next sub-decoration, so later items only add
                // slots after the earlier ones.
                subDecoCount = count;
            }
        }
    }

    /// <summary>
    /// Adds one to count for each entry in the other map's object list whose stored item id equals
    /// item, never going past max. Returns count unchanged when it already reaches max, when no
    /// player exists, when the current map is neither the first nor the second, or when no list is
    /// found. Example: count 1, max 3 and three matches return 3.
    /// </summary>
    private int GetAnotherIslandDecoCount(ItemList item, int count, int max)
    {
        Dictionary<Vector2Int, int> objectList = null;
        if (count >= max)
        {
            return count; 
        }

        if (PlayerController.sInstance != null)
        {
            if (PlayerController.sInstance.IsFirstMap())
            {
                objectList = SaveDataManager.GetObjectList(MAP_TYPE.SECOND_MAP);
            }
            // isSecondMap
            else if(PlayerController.sInstance.IsSecondMap())
            {
                objectList = SaveDataManager.GetObjectList(MAP_TYPE.FIRST_MAP);
            }
        }

        if(objectList == null)
        {
            return count;
        }

        // ContainsValue skips the loop when the item is absent.
        if (objectList.ContainsValue((int)item))
        {
            foreach (KeyValuePair<Vector2Int, int> pair in objectList)
            {
                if (pair.Value == (int)item)
                {
                    count++;
                    if (count >= max)
                    {
                        break;
                    }
                }
            }
        }
        return count;
    }
}
