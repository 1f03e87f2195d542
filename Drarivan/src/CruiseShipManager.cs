/*
 * Manages the single cruise ship on the second island, whose level is read from save data.
 * CreateCruiseShip loads the prefab for the current level from Resources. It places the ship
 * either at that level's position in CruisePosTable or at an off-screen standby point.
 * FirstCruiseShipMove then tweens the ship to the level's end position. When the tween ends,
 * OnCompleteAutoScroll runs the stored callback. The door, tap, wave and new-customer-effect
 * helpers all forward to the current CruiseShip and do nothing when no ship exists. The port
 * getters return scene anchor positions with a fixed z depth.
 */
using UnityEngine;
using System;

public class CruiseShipManager : MonoBehaviour {

    /// <summary>
    /// Set in Awake, so it refers to whichever manager woke last.
    /// </summary>
    public static CruiseShipManager sInstance = null;
	
    /// <summary>
    /// Resources paths indexed by the integer value of the cruise ship level.
    /// </summary>
    public string[] cruiseShipPrefab = null;
    public GameObject CruiseEndPosition = null;
    public bool CruiseShipMove = false;

    /// <summary>
    /// Z depth written into positions returned by GetPortInBack and GetPortOutBack.
    /// </summary>
    public static readonly float PORT_IN = 20.0f;
    /// <summary>
    /// Z depth written into positions returned by GetPortOutGo and GetPortInGo.
    /// </summary>
    public static readonly float PORT_OUT = 40.0f;
    public static readonly float EVENT = -300.0f;
    public static readonly float LINE = 0.0f;
    public GameObject NewCustomerEffectPrefab1;
    public GameObject NewCustomerEffectPrefab2;

    CruiseShipInfo.KIND m_cruiseShipKind = CruiseShipInfo.KIND.NONE;
    CruiseShip m_cruiseShip = null;
    /// <summary>
    /// Callback stored by FirstCruiseShipMove and invoked once the move tween finishes.
    /// </summary>
    System.Action m_cruiseShipAction = null;
    GameObject m_NewCustomerEffect = null;

    public Transform PortOutGo;
    public Transform PortOutBack;
    public Transform PortInGo;
    public Transform PortInBack;
    public Transform PortLine1;
    public Transform PortLine2;

    /// <summary>
    /// Local position used while the ship waits before its first move.
    /// </summary>
    private Vector3 StartCruiseShipPosition = new Vector3(-24.0f, 14.0f, 98.5f);
    /// <summary>
    /// Local ship position per level, indexed by (int)cruiseShipLevel, so a level's integer value
    /// must be below 5.
    /// </summary>
    private Vector3[] CruisePosTable = { new Vector3(2.38f, 2.26f, 98.5f),   // Lv1
                                         new Vector3(2.38f, 2.26f, 98.5f),   // Lv2
                                         new Vector3(2.94f, 3.96f, 98.5f),   // Lv3
                                         new Vector3(2.89f, 4.65f, 98.5f),   // Lv4
                                         new Vector3(2.89f, 4.65f, 98.5f),   // Lv5
    };

    public CruiseShip CurrentCruiseShip()
    {
        return m_cruiseShip;
    }

    /// <summary>
    /// 出航地点取得
    /// </summary>
    /// <returns></returns>
    public Vector3 GetPortOutGo()
    {
        // Keeps x and y of the anchor and replaces z, e.g. an anchor at (5, 1, 3) becomes (5, 1,
        // 40).
        Vector3 Ts = PortOutGo.position;
        Ts.z = CruiseShipManager.PORT_OUT;
        return Ts;
    }

    /// <summary>
    /// 出航大歓迎地点取得
    /// </summary>
    /// <returns></returns>
    public Vector3 GetPortInGo()
    {
        Vector3 Ts = PortInGo.position;
        // Uses the PORT_OUT depth, not PORT_IN, despite the getter's name.
        Ts.z = CruiseShipManager.PORT_OUT;
        return Ts;
    }

    /// <summary>
    /// 大歓迎地点取得
    /// </summary>
    /// <returns></returns>
    public Vector3 GetPortInBack()
    {
        Vector3 Ts = PortInBack.position;
        Ts.z = CruiseShipManager.PORT_IN;
        return Ts;
    }

    /// <summary>
    /// できなかったよ取得
    /// </summary>
    /// <returns></returns>
    public Vector3 GetPortOutBack()
    {
        Vector3 Ts = PortOutBack.position;
        Ts.z = CruiseShipManager.PORT_IN;
        return Ts;
    }

    /// <summary>
    /// 取得地点取得1
    /// </summary>
    /// <returns></returns>
    public Vector3 GetPortLine1()
    {
        Vector3 Ts = PortLine1.position;
        Ts.z = CruiseShipManager.LINE;
        return Ts;
    }

    /// <summary>
    /// 取得地点取得2
    /// </summary>
    /// <returns></returns>
    public Vector3 GetPortLine2()
    {
        Vector3 Ts = PortLine2.position;
        Ts.z = CruiseShipManager.LINE;
        return Ts;
    }

    /// <summary>
    /// クルーズ船の終点取得
    /// </summary>
    /// <returns></returns>
    public Vector3 GetCruiseEndPosition()
    {
        // Besides returning the end point, this moves the end marker's local position to the
        // current level's table entry, which FirstCruiseShipMove relies on.
        if (CruiseEndPosition == null) return Vector3.zero;
        var cInfo = GetCruiseShipInfo();
        if (cInfo == null)
            return CruiseEndPosition.transform.position;
        CruiseEndPosition.transform.localPosition = CruisePosTable[(int)cInfo.cruiseShipLevel];
        return CruiseEndPosition.transform.position;
    }

    void Awake()
    {
        sInstance = this;
    }


    public CruiseShipInfo GetCruiseShipInfo()
    {
        // Walks the save data chain and yields null as soon as any link is missing.
        var saveData = SaveDataManager.GetSaveData();
        if (saveData == null) { return null; }
        if (saveData.m_secondIslandData == null) { return null; }
        if (saveData.m_secondIslandData.cruiseShipInfo == null) { return null; }

        var CurrentCruiseShipInfo = saveData.m_secondIslandData.cruiseShipInfo;
        if (CurrentCruiseShipInfo == null) { return null; }

        return CurrentCruiseShipInfo;
    }

    public void AddCruiseLevel()
    {
        CruiseShipInfo cInfo = GetCruiseShipInfo();

        if (cInfo == null) { return; }

        // Advances to the next level, and whenever the result reaches the integer value LEVEL_05
        // minus 2 it is set to LEVEL_03; customer unlocks are then refreshed for the new level.
        cInfo.cruiseShipLevel++;
        if (((int)cInfo.cruiseShipLevel) >=
            ((int)CruiseShipInfo.KIND.LEVEL_05 - 2))
        {
            cInfo.cruiseShipLevel = CruiseShipInfo.KIND.LEVEL_03;
        }

        if (CustomerLotController.sInstance != null)
        {
            CustomerLotController.sInstance.UpdateUnlockNewCustomer();
        }
    }

    public void CreateCruiseShip()
    {
        CruiseShipInfo cInfo = GetCruiseShipInfo();
        if (cInfo == null) { return; }

        // Only one ship exists at a time, so any previous instance is destroyed before the new
        // level's prefab is loaded.
        if (m_cruiseShip != null)
        {
            Destroy(m_cruiseShip.gameObject);
            m_cruiseShip = null;
        }

        if (cruiseShipPrefab != null)
        {
            var ObjLoad = Instantiate(Resources.Load<GameObject>(cruiseShipPrefab[(int)cInfo.cruiseShipLevel]));
            if (ObjLoad != null)
            {
                m_cruiseShip = ObjLoad.GetComponent<CruiseShip>();
                ObjLoad.transform.parent = this.transform;
                ObjLoad.transform.localPosition = CruisePosTable[(int)cInfo.cruiseShipLevel];
                // A fresh end marker is created at the level's table position, so
                // GetCruiseEndPosition can later reuse it.
                CruiseEndPosition = new GameObject();
                CruiseEndPosition.transform.parent = this.transform;
                CruiseEndPosition.transform.localPosition = CruisePosTable[(int)cInfo.cruiseShipLevel];
                // Until cruise ships are unlocked for customers, the ship waits at the standby
                // position for FirstCruiseShipMove.
                if (!CustomerManager.sInstance.IsCruiseShipUnlocked)
                    SetStandbyPosition();
            }
            // Recorded even if the instantiated object came back null.
            m_cruiseShipKind = cInfo.cruiseShipLevel;
        }
    }

    public void FirstCruiseShipMove(System.Action complete, float time = 5.0f)
    {
        if (m_cruiseShip == null) { return; }

        m_cruiseShipAction = complete;

        CruiseShipMove = true;

        // Called for its side effect of placing the end marker at the current level's position.
        GetCruiseEndPosition();

        m_cruiseShip.SetParticleObj(true);
        // The tween uses local coordinates under this manager. iTween finds the completion handler
        // by the method name string, so renaming OnCompleteAutoScroll breaks the callback.
        iTween.MoveTo(m_cruiseShip.gameObject, iTween.Hash("position", CruiseEndPosition.transform.localPosition, "time", time, "easetype", iTween.EaseType.linear, "oncomplete", "OnCompleteAutoScroll", "oncompletetarget", this.gameObject, "islocal", true));
    }

    public void OnCompleteAutoScroll()
    {
        // Clears the moving flag before the callback runs, so the callback sees the ship as
        // stopped.
        CruiseShipMove = false;
        if (m_cruiseShipAction != null)
        {
            m_cruiseShipAction();
        }
    }

    #region DoorControl

    public Vector3 GetDoorPosition()
    {
        if (m_cruiseShip == null) { return Vector3.zero; }
        // Vector3.zero above stands for no ship and cannot be told apart from a door at the
        // origin.
        return m_cruiseShip.DoorPoint.position;
    }

    public bool OpenDoor()
    {
        if (m_cruiseShip == null) { return false; }
        m_cruiseShip.OpenDoor(false);
        return true;
    }

    public bool CloseDoor()
    {
        if (m_cruiseShip == null) { return false; }
        m_cruiseShip.CloseDoor(false);
        return true;
    }

    public bool OnTap()
    {
        if (m_cruiseShip == null) { return false; }
        m_cruiseShip.TapAction();
        return true;
    }
    public void SetWaveAct(bool act)
    {
        if (m_cruiseShip == null) { return; }
        m_cruiseShip.SetWaveAct(act);
    }

    #endregion

    public void SetStandbyPosition()
    {
        if (m_cruiseShip == null) return;
        // Local position relative to this manager, matching the frame of CruisePosTable.
        m_cruiseShip.transform.localPosition = StartCruiseShipPosition;
    }

    public void SetNormalPosition()
    {
        if (m_cruiseShip == null) return;
        var cInfo = GetCruiseShipInfo();
        // Returns the ship from standby to its level's table position.
        m_cruiseShip.transform.localPosition = CruisePosTable[(int)cInfo.cruiseShipLevel];
    }

    public bool CreateNewCustomerEffect()
    {
        GameObject effectPrefab = null;

        CruiseShipInfo Info = GetCruiseShipInfo();
        if (Info == null) { return false; }

        // Levels 01 and 02 use the first effect prefab, and every other level uses the second.
        if (Info.cruiseShipLevel == CruiseShipInfo.KIND.LEVEL_01 ||
            Info.cruiseShipLevel == CruiseShipInfo.KIND.LEVEL_02)
        {
            effectPrefab = NewCustomerEffectPrefab1;
        }
        else
        {
            effectPrefab = NewCustomerEffectPrefab2;
        }

        if (effectPrefab == null){ return false;}

        // Only one effect may exist at a time, so a second call fails until
        // ReleaseNewCustomerEffect runs.
        if (m_NewCustomerEffect != null) { return false; }

        if (m_cruiseShip == null) return false;

        m_NewCustomerEffect = Instantiate(effectPrefab);
        if (m_NewCustomerEffect == null) { return false; }

        // Parented to the ship at its origin, so the effect follows the ship while it moves.
        m_NewCustomerEffect.transform.parent = m_cruiseShip.transform;

        m_NewCustomerEffect.transform.localPosition = Vector3.zero;

        m_cruiseShip.SetEffect(m_NewCustomerEffect);

        return true;
    }


    public bool ReleaseNewCustomerEffect()
    {
        if (m_NewCustomerEffect == null) return false;

        if (m_cruiseShip != null)
        {
            // Detaches the effect from the ship before destroying it, so the ship keeps no
            // reference to a destroyed object.
            m_cruiseShip.SetEffect(null);
        }

        Destroy(m_NewCustomerEffect);

        m_NewCustomerEffect = null;

        return true;
    }
}
