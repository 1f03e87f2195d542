/*
 * Keeps the player's mission list, title level, title name and next count in one lazily created
 * shared instance, and persists them as JSON in PlayerPrefs under a single key. Most readers first
 * call ValidateData and fall back to Load, so in-memory state comes from storage until
 * SetServerParam merges a server board into it. Progress arrives through the AddCount overloads
 * and through polling in Update and UpdateStaticMissionState, and these paths clamp counts to
 * targetCount through SetCount. AddCount only schedules a save, which Update or OnAppPause later
 * writes, and UpdateSaveData sends missions flagged updated to the server. Most mutating entry
 * points do nothing while FriendIslandController.In() is true or the mission function is locked.
 */
using Drarivan;
using Drarivan.Models;
using Drarivan.Models.Apis.Responses;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Reached only through I, because the private constructor leaves GetInstance as the one place an
/// instance is created.
/// </summary>
public class MissionController
{
  /// <summary>
  /// Save, Load, ClearData and Delete all use this key, so the whole mission state is one JSON
  /// string.
  /// </summary>
  private const string MISSION_DATA_KEY = "MissionData";
  /// <summary>
  /// Each AddCount restarts this countdown, so a burst of counts ends in a single save half a
  /// second after the last one.
  /// </summary>
  private readonly float SAVE_DELAY_TIME = 0.5f;
  private static MissionController m_Instance;
  /// <summary>
  /// ValidateData treats an empty title or a titleLevel of 0 or less as no data, so these defaults
  /// force a Load on first use.
  /// </summary>
  private string title = string.Empty;
  private int titleLevel;
  private List<MissionModel> m_missionList;
  /// <summary>
  /// Readers return this only after ValidateData or Load succeeds, and both paths that set it also
  /// set title and level, so this starting value is replaced before any caller sees it.
  /// </summary>
  private long nextCount = 99L;
  /// <summary>
  /// Caches for the island that is not currently loaded; -1 marks a count that has not been
  /// computed yet.
  /// </summary>
  private SaveDataModel_2.SecondIslandData cSecondData;
  private int cFirstExtendedCount = -1;
  private int cSecondExtendedCount = -1;
  /// <summary>
  /// Time.time when the last valid server board was accepted; GetMissionList subtracts the elapsed
  /// time from each mission's remaining seconds.
  /// </summary>
  private float paramReceiveTime;
  /// <summary>
  /// A positive value means a delayed save is pending.
  /// </summary>
  private float m_saveTime;
  private readonly float TOTAL_UPDATE_TIME = 1f;
  private float m_totalUpdateTime;

  private MissionController()
  {
  }

  public static MissionController I
  {
    get
    {
      return GetInstance();
    }
  }

  private static MissionController GetInstance()
  {
    if (m_Instance == null)
      m_Instance = new MissionController();
    return m_Instance;
  }

  /// <summary>
  /// Uses displayCount rather than count, so the result follows what the board displays.
  /// </summary>
  public bool HasCleard()
  {
    if (!ValidateData())
      Load();
    if (m_missionList != null)
    {
      foreach (MissionModel mission in m_missionList)
      {
        if (mission.displayCount >= mission.targetCount)
          return true;
      }
    }
    return false;
  }

  public bool HasNew()
  {
    if (!ValidateData())
      Load();
    if (m_missionList != null)
    {
      foreach (MissionModel mission in m_missionList)
      {
        if (mission.isNew)
          return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Runs every frame and writes a pending save once its countdown crosses zero. Once per
  /// TOTAL_UPDATE_TIME it then raises single-target TOTAL_ITEM missions to the number of that item
  /// held. Counts only rise here, so spending items never lowers progress.
  /// </summary>
  public void Update()
  {
    if (FriendIslandController.In() || !FunctionController.I.IsFunctionUnlocked(FunctionType.MISSION))
      return;
    if (m_saveTime > 0.0)
    {
      m_saveTime -= Time.deltaTime;
      if (m_saveTime <= 0.0)
        SaveImmediate();
    }
    m_totalUpdateTime -= Time.deltaTime;
    if (m_totalUpdateTime > 0.0 || m_missionList == null)
      return;
    foreach (MissionModel mission in m_missionList)
    {
      if (mission.missionType == MissionType.TOTAL_ITEM && mission.targetList != null && mission.targetList.Count == 1)
      {
        int itemId = GameController.GetEnumCountByObjectId(mission.targetList[0]);
        int itemCount = PlayerController.GetItemCount((ItemList) itemId);
        // Example: count 3, holding 7 items, target 5 gives 7, clamped to 5; on the next poll
        // count equals target and the mission is skipped.
        if ((long) mission.count < (long) itemCount && mission.count < mission.targetCount)
        {
          SetCount(mission, itemCount);
          mission.updated = true;
          if (mission.count > mission.targetCount)
            SetCount(mission, mission.targetCount);
        }
      }
    }
    // Reset only after a full pass, so with a null list the timer stays non-positive and the next
    // frame checks again.
    m_totalUpdateTime = TOTAL_UPDATE_TIME;
  }

  /// <summary>
  /// Writes a pending delayed save at once, because Update may not run again before the process
  /// stops.
  /// </summary>
  public void OnAppPause()
  {
    if (FriendIslandController.In() || !FunctionController.I.IsFunctionUnlocked(FunctionType.MISSION) || m_saveTime <= 0.0)
      return;
    m_saveTime = 0.0f;
    SaveImmediate();
  }

  /// <summary>
  /// Adds to every unfinished mission of the type whose target list is null, empty or contains
  /// objectId. The default -1 matches only missions without a target filter, unless a list holds
  /// -1.
  /// </summary>
  public void AddCount(MissionType type, int count, int objectId = -1)
  {
    if (FriendIslandController.In() || !FunctionController.I.IsFunctionUnlocked(FunctionType.MISSION))
      return;
    // When the current map has no child under MissionBoardBox, counting goes on only if the other
    // map's saved objects include object id 2747.
    if (GameController.sInstance.MissionBoardBox.transform.childCount <= 0)
    {
      Dictionary<Vector2Int, int> objectList = null;
      bool otherMapHasBoard = false;
      if (PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP)
      {
        objectList = SaveDataManager.GetObjectList(MAP_TYPE.FIRST_MAP);
      }
      else
      {
        objectList = SaveDataManager.GetObjectList(MAP_TYPE.SECOND_MAP);
      }
      if (objectList != null && objectList.ContainsValue(2747))
        otherMapHasBoard = true;
      if (!otherMapHasBoard)
        return;
    }
    if (!ValidateData() && !Load())
      return;
    foreach (MissionModel mission in m_missionList)
    {
      if (mission.missionType == type && (mission.targetList == null || mission.targetList.Contains(objectId) || mission.targetList.Count == 0) && !mission.isEnd)
      {
        // Example: count 4 plus 3 against target 5 gives 7, which is clamped back to 5.
        mission.count += count;
        mission.updated = true;
        if (mission.count > mission.targetCount)
          SetCount(mission, mission.targetCount);
      }
    }
    m_saveTime = SAVE_DELAY_TIME;
  }

  /// <summary>
  /// A failed name lookup drops the count. A successful lookup with a null param falls back to the
  /// untargeted overload.
  /// </summary>
  public void AddCount(MissionType type, int count, string objectName)
  {
    ItemListParam.InnerClass param = null;
    if (!GameController.TryGetItemByName(objectName, out param))
      return;
    if (param != null)
      AddCount(type, count, param.ObjectId);
    else
      AddCount(type, count);
  }

  public void AddCount(MissionType type, int count, ItemList item)
  {
    ItemListParam.InnerClass itemParam = GameController.GetItemParam(item);
    if (itemParam == null)
      return;
    AddCount(type, count, itemParam.ObjectId);
  }

  private void SetCount(MissionModel mission, int cnt)
  {
    SetCount(mission, (long) cnt);
  }

  /// <summary>
  /// Every clamp and poll passes through here, so an ended mission keeps its count.
  /// </summary>
  private void SetCount(MissionModel mission, long cnt)
  {
    if (mission.isEnd)
      return;
    mission.count = cnt;
  }

  /// <summary>
  /// Reads only the in-memory list and never loads it. The break forwards the count once, however
  /// many missions share the type.
  /// </summary>
  public void AddCountFilter(MissionType type, ItemList item, int count)
  {
    if (m_missionList == null)
      return;
    foreach (MissionModel mission in m_missionList)
    {
      if (mission != null && mission.missionType == type)
      {
        AddCount(type, count, item);
        break;
      }
    }
  }

  /// <summary>
  /// Rebuilds the list from the server board, so local missions missing from it are dropped and
  /// missions of type NONE are discarded. Each kept mission keeps the local isNew flag, and any
  /// mission is marked new when no local data exists or its key is unknown.
  /// </summary>
  public void SetServerParam(ChallengeBoardModel param)
  {
    if (!FunctionController.I.IsFunctionUnlocked(FunctionType.MISSION))
      return;
    bool hasLocalData = ValidateData();
    if (!hasLocalData)
      hasLocalData = Load();
    titleLevel = param.title.id;
    title = param.title.name;
    nextCount = param.nextCount;
    List<MissionModel> missionModelList = new List<MissionModel>();
    foreach (Drarivan.Models.MissionModel mission in param.missions)
    {
      MissionModel missionModel = new MissionModel(mission);
      if (hasLocalData)
      {
        bool isNew = true;
        foreach (MissionModel mission2 in m_missionList)
        {
          if (missionModel.key == mission2.key)
          {
            // Example: server 2 and local 5 keep 5 with the local updated flag, while server 6 and
            // local 5 keep 6. When force is set, the server value wins even if lower.
            if (missionModel.count <= mission2.count && !missionModel.force)
            {
              missionModel.count = mission2.count;
              missionModel.updated = mission2.updated;
            }
            isNew = mission2.isNew;
            break;
          }
        }
        missionModel.isNew = isNew;
      }
      else
        missionModel.isNew = true;
      if (missionModel.missionType != MissionType.NONE)
        missionModelList.Add(missionModel);
    }
    m_missionList = missionModelList;
    // Derives the state-based missions straight after the merge; this also saves through
    // SaveImmediate.
    UpdateStaticMissionState();
    // A board with level 0 or an empty title fails this check, so nothing is saved and the receive
    // time is left unchanged.
    if (!ValidateData())
      return;
    paramReceiveTime = Time.time;
    Save();
  }

  public void RemoveNew()
  {
    if (m_missionList == null)
      return;
    foreach (MissionModel mission in m_missionList)
      mission.isNew = false;
    if (!ValidateData())
      return;
    Save();
  }

  /// <summary>
  /// m_missionList must be non-null here; the removal is written only if the state still validates.
  /// </summary>
  public void Remove(MissionModel model)
  {
    m_missionList.Remove(model);
    Save();
  }

  public float GetDiffTimeFromReceived()
  {
    return Time.time - paramReceiveTime;
  }

  /// <summary>
  /// Returns null when no state can be loaded, so callers must tell that apart from an empty list.
  /// </summary>
  public List<MissionModel> GetMissionList(MissionModel.Category type)
  {
    if (!ValidateData() && !Load())
      return (List<MissionModel>) null;
    if (m_missionList == null)
      return new List<MissionModel>();
    List<MissionModel> missionModelList = new List<MissionModel>();
    foreach (MissionModel mission in m_missionList)
    {
      if (mission.category != type)
        continue;
      // Event-category missions are always listed. Others are hidden when they expire: completed
      // event or social missions use displayRemaining, the rest use remaining. Example: remaining
      // 300 and 120 seconds since receipt leaves 180, so the mission is listed; after 300 seconds
      // it is hidden.
      if (type != MissionModel.Category.EVENT)
      {
        // The && pairs bind before ||, so each completion test goes with its own flag.
        if (mission.isEvent && mission.count >= mission.targetCount || mission.isSocial && mission.displayCount >= mission.targetCount)
        {
          if (mission.displayRemaining - GetDiffTimeFromReceived() <= 0.0)
            continue;
        }
        else if (mission.remaining - GetDiffTimeFromReceived() <= 0.0)
          continue;
      }
      missionModelList.Add(mission);
    }
    return missionModelList;
  }

  public int GetLevel()
  {
    if (!ValidateData() && !Load())
      return 1;
    return titleLevel;
  }

  public string GetTitle()
  {
    if (!ValidateData() && !Load())
      return string.Empty;
    return title;
  }

  public long GetNextCount()
  {
    if (!ValidateData() && !Load())
      return 0L;
    return nextCount;
  }

  /// <summary>
  /// Writes the whole snapshot or nothing, returning false without writing when any check fails.
  /// </summary>
  private bool Save()
  {
    if (FriendIslandController.In() || !FunctionController.I.IsFunctionUnlocked(FunctionType.MISSION) || !ValidateData())
      return false;
    MissionSaveModel missionSaveModel = new MissionSaveModel();
    missionSaveModel.level = titleLevel;
    missionSaveModel.title = title;
    missionSaveModel.nextCount = nextCount;
    missionSaveModel.missionList = m_missionList;
    // An invalid snapshot never overwrites what is already stored.
    if (!missionSaveModel.Validate())
      return false;
    string json = JSONSerializer.Serialize(missionSaveModel);
    if (string.IsNullOrEmpty(json))
      return false;
    PlayerPrefs.SetString(MISSION_DATA_KEY, json);
    return true;
  }

  /// <summary>
  /// Static, so stored data can be removed without touching the instance; Delete does the same
  /// through the instance, and neither clears memory.
  /// </summary>
  public static void ClearData()
  {
    PlayerPrefs.DeleteKey(MISSION_DATA_KEY);
  }

  /// <summary>
  /// Overwrites all four fields together only when stored JSON deserializes and validates, and
  /// otherwise leaves memory unchanged.
  /// </summary>
  private bool Load()
  {
    if (PlayerPrefs.HasKey(MISSION_DATA_KEY))
    {
      string serialized = PlayerPrefs.GetString(MISSION_DATA_KEY);
      MissionSaveModel missionSaveModel = JSONSerializer.Deserialize<MissionSaveModel>(serialized);
      if (missionSaveModel != null && missionSaveModel.Validate())
      {
        titleLevel = missionSaveModel.level;
        title = missionSaveModel.title;
        nextCount = missionSaveModel.nextCount;
        m_missionList = missionSaveModel.missionList;
        return true;
      }
    }
    return false;
  }

  private bool ValidateData()
  {
    if (titleLevel <= 0 || string.IsNullOrEmpty(title) || m_missionList == null)
      return false;
    return true;
  }

  public void Delete()
  {
    PlayerPrefs.DeleteKey(MISSION_DATA_KEY);
  }

  /// <summary>
  /// Sets counts from current game state for mission types whose progress is a condition rather
  /// than an event, then saves and refreshes the boards.
  /// </summary>
  public void UpdateStaticMissionState()
  {
    if (FriendIslandController.In() || !FunctionController.I.IsFunctionUnlocked(FunctionType.MISSION) || !ValidateData() && !Load())
      return;
    foreach (MissionModel mission in m_missionList)
    {
      if (mission.missionType == MissionType.SET_ANIMAL)
      {
        // The live map is tried first. Every target needs an animal under its box; otherwise all
        // targets must appear in the other island's saved objects.
        bool isPlaced = true;
        for (int index = 0; index < mission.targetList.Count; ++index)
        {
          // objectsItemList converts a mission's object id into the ItemList value used by boxes
          // and saved maps.
          ItemList objectsItem = GameController.sInstance.objectsItemList[mission.targetList[index]];
          if (GameController.sInstance.GetAnimalBoxTransform(objectsItem).childCount <= 0)
          {
            isPlaced = false;
            break;
          }
        }
        if (!isPlaced)
        {
          // IsFirstMap selects SECOND_MAP and vice versa, so this reads the island that is not
          // loaded.
          Dictionary<Vector2Int, int> objectList = SaveDataManager.GetObjectList(!PlayerController.I.IsFirstMap() ? MAP_TYPE.FIRST_MAP : MAP_TYPE.SECOND_MAP);
          if (objectList != null)
          {
            isPlaced = true;
            int index = 0;
            while (index < mission.targetList.Count)
            {
              ItemList objectsItem = GameController.sInstance.objectsItemList[mission.targetList[index]];
              if (!objectList.ContainsValue((int) objectsItem))
              {
                isPlaced = false;
                break;
              }
              else
                ++index;
            }
          }
        }
        if (isPlaced)
        {
          mission.updated = true;
          SetCount(mission, mission.targetCount);
        }
      }
      IEnumerable<ProcessingFacilityManager> processingFacilityManagers = null;
      if (mission.missionType == MissionType.SET_FACILITY)
      {
        if (processingFacilityManagers == null)
          processingFacilityManagers = GameController.GetFacilityTransforms();
        if (processingFacilityManagers != null)
        {
          // Any one target found among the live facilities completes the mission, but the
          // saved-map fallback requires every target.
          bool isPlaced = false;
          for (int index = 0; index < mission.targetList.Count; ++index)
          {
            ItemList objectsItem = GameController.sInstance.objectsItemList[mission.targetList[index]];
            foreach (ProcessingFacilityManager facilityManager in processingFacilityManagers)
            {
              if (facilityManager.m_ProcessingFacilityItemList == objectsItem)
              {
                isPlaced = true;
                break;
              }
            }
          }
          if (!isPlaced)
          {
            Dictionary<Vector2Int, int> objectList = SaveDataManager.GetObjectList(!PlayerController.I.IsFirstMap() ? MAP_TYPE.FIRST_MAP : MAP_TYPE.SECOND_MAP);
            if (objectList != null)
            {
              isPlaced = true;
              for (int index = 0; index < mission.targetList.Count; ++index)
              {
                ItemList objectsItem = GameController.sInstance.objectsItemList[mission.targetList[index]];
                if (!objectList.ContainsValue((int) objectsItem))
                {
                  isPlaced = false;
                  break;
                }
              }
            }
          }
          if (isPlaced)
          {
            mission.updated = true;
            SetCount(mission, mission.targetCount);
          }
        }
      }
      // Total cat count raises the mission's count and is then clamped to its target.
      if (mission.missionType == MissionType.NYANKO && (long) mission.count < (long) PlayerController.GetTotalCatCount())
      {
        SetCount(mission, PlayerController.GetTotalCatCount());
        mission.updated = true;
        if (mission.count > mission.targetCount)
          SetCount(mission, mission.targetCount);
      }
      if (mission.missionType == MissionType.EXTEND)
      {
        // The sum of extended areas on both islands, so progress counts whichever island is
        // loaded.
        int extendedCount = GetExtendedCount();
        if ((long) mission.count < (long) extendedCount)
        {
          SetCount(mission, extendedCount);
          mission.updated = true;
          if (mission.count > mission.targetCount)
            SetCount(mission, mission.targetCount);
        }
      }
      // The remaining types need the first map manager, so without one the loop skips the rest of
      // this mission.
      FirstMapManager firstMapManager = MapController.sInstance.GetFirstMapManager();
      if (!(firstMapManager != null))
        continue;
      if (mission.missionType == MissionType.EXTENDBRIDGE && MapController.sInstance != null)
      {
        if (MapController.sInstance.GetFirstMapManager().GetBrokenStaircase().HasOpenedBridge())
        {
          // These binary missions count 1 when open and 0 otherwise. Only a change to 1 sets
          // updated, so a drop to 0 is not sent unless the mission was already flagged.
          if (mission.count != 1L)
            mission.updated = true;
          SetCount(mission, 1);
        }
        else
          SetCount(mission, 0);
        if (mission.count > mission.targetCount)
          SetCount(mission, mission.targetCount);
      }
      if (mission.missionType == MissionType.EXTENDSLOPE && MapController.sInstance != null)
      {
        if (MapController.sInstance.GetFirstMapManager().GetBrokenStaircase().HasOpenedStaircase())
        {
          if (mission.count != 1L)
            mission.updated = true;
          SetCount(mission, 1);
        }
        else
          SetCount(mission, 0);
      }
      if (mission.missionType == MissionType.EXTENDBEACH && MapController.sInstance != null)
      {
        if (MapController.sInstance.GetFirstMapManager().GetBrokenSandyBeach().HasOpenedBeach())
        {
          if (mission.count != 1L)
            mission.updated = true;
          SetCount(mission, 1);
        }
        else
          SetCount(mission, 0);
      }
      if (mission.missionType == MissionType.EXTENDTRAM && MapController.sInstance != null)
      {
        TramController tramObject = MapController.sInstance.m_tramObject;
        // Without a tram object the count is left as it was.
        if (tramObject != null)
        {
          if (tramObject.HasExtended())
          {
            if (mission.count != 1L)
              mission.updated = true;
            SetCount(mission, 1);
          }
          else
            SetCount(mission, 0);
        }
        if (mission.count > mission.targetCount)
          SetCount(mission, mission.targetCount);
      }
      if (mission.missionType == MissionType.EXTEND_TRAVELER && MapController.sInstance != null)
      {
        if (EL_Singleton<TravelerController>.GetInstance() != null)
        {
          if (EL_Singleton<TravelerController>.GetInstance().IsRepair())
          {
            if (mission.count != 1L)
              mission.updated = true;
            SetCount(mission, 1);
          }
          else
            SetCount(mission, 0);
        }
        if (mission.count > mission.targetCount)
          SetCount(mission, mission.targetCount);
      }
    }
    SaveImmediate();
  }

  public void UpdateSaveData()
  {
    // The error callback is null, so after a failed request the updated flags stay set and the
    // missions are sent again on the next call.
    if (!ValidateData() && !Load())
      return;
    // The updated missions are copied into a list, so only the missions sent are cleared in the
    // success callback.
    IEnumerable<MissionModel> updates = m_missionList.Where(x => x.updated).ToList();
    // Sends no request when nothing changed.
    if (updates.Count() <= 0)
      return;
    Bits missionFlags = FacilityUtil.CountFacilityBits();
    WebRequest.sInstance.ReqUpdateMissions(updates, missionFlags, (APISuccess<ChallengeBoardModel>) (data =>
    {
      foreach (MissionModel missionModel in updates)
        missionModel.updated = false;
      Save();
    }), (Action<Error>) null);
  }

  private void SaveImmediate()
  {
    if (FriendIslandController.In() || !FunctionController.I.IsFunctionUnlocked(FunctionType.MISSION) || !ValidateData())
      return;
    Save();
    // Boards are refreshed even when Save declines to write.
    MissionBoard.CheckAllBoard();
  }

  /// <summary>
  /// SetCount skips ended missions, and no updated flag is set, so UpdateSaveData does not send
  /// this change.
  /// </summary>
  public void AllCrear()
  {
    if (!ValidateData() && !Load())
      return;
    foreach (MissionModel mission in m_missionList)
      SetCount(mission, mission.targetCount);
    Save();
  }

  private int GetExtendedCount()
  {
    return GetFirstIslandExtendedCount() + GetSecondIslandExtendedCount();
  }

  /// <summary>
  /// The loaded first map reads the live count and clears the cache. Elsewhere the count comes from
  /// save data once and is reused until the first map is loaded again.
  /// </summary>
  private int GetFirstIslandExtendedCount()
  {
    int extendedCount = 0;
    if (PlayerController.I.GetMapType() == MAP_TYPE.FIRST_MAP)
    {
      extendedCount = ExtendFieldManager.m_ExtendedFieldIds.Count;
      cFirstExtendedCount = -1;
    }
    else
    {
      if (cFirstExtendedCount < 0)
      {
        SaveDataModel_2.FirstIslandData firstIslandData = SaveDataManager.GetSaveData().m_firstIslandData;
        cFirstExtendedCount = firstIslandData.map.extend_area.Count;
      }
      extendedCount = cFirstExtendedCount;
    }
    return extendedCount;
  }

  /// <summary>
  /// Counts extend_time entries that parse to -100, and each entry must parse as a long. The count
  /// is reset after every read and rebuilt from the cached cSecondData, so only the save-data
  /// lookup is reused.
  /// </summary>
  private int GetSecondIslandExtendedCount()
  {
    int extendedCount = 0;
    if (PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP)
    {
      extendedCount = EL_Singleton<ExtendAreaManager>.GetInstance().ExtendedCount();
      cSecondExtendedCount = -1;
      cSecondData = null;
    }
    else
    {
      if (cSecondExtendedCount < 0)
      {
        if (cSecondData == null)
        {
          cSecondData = SaveDataManager.GetSaveData().m_secondIslandData;
          if (cSecondData == null)
            return 0;
        }
        cSecondExtendedCount = 0;
        foreach (string str in cSecondData.map.extend_time)
        {
          if (long.Parse(str) == -100L)
            ++cSecondExtendedCount;
        }
      }
      extendedCount = cSecondExtendedCount;
      cSecondExtendedCount = -1;
    }
    return extendedCount;
  }
}
