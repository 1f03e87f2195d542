/*
 * Takes one extendable building through paid construction. StartExtend charges the price, logs the
 * coin use, records the start time and spawns worker characters; Update finishes the build once
 * the time elapsed since that start exceeds the build time. The state is shared by every path: a
 * start time (0 means none), an extending flag and an extended flag. SetSaveData restores these
 * from save data, and SetSaveData or OnEnable respawn the workers for a build in progress.
 * FinishExtend clears the timer, marks the building extended, plays a particle burst chosen by
 * extend type and object name, unlocks a feature in the non-tram cases, and then runs the
 * completion callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExtendBuildingObject : MonoBehaviour
{
    [SerializeField]
    GameObject m_GateNyan_Prefab = null;                //ゲートニャンのプレハブ
    [SerializeField]
    Vector3 m_GateNyanCreatePoint = new Vector3(-67f, -3f, -3f);  //ゲートニャン達の初期位置
    [SerializeField]
    Vector3 m_GateNyanDestroyPoint = new Vector3(5f, -40f, -40f); //ゲートニャン達の消失位置
    /// <summary>
    /// Number of workers spawned for each start or resume.
    /// </summary>
    [SerializeField]
    int m_GateNyanCount = 4;                            //ゲートニャンの生成数
    [SerializeField]
    GameObject m_ExtendParticle_Prefab = null;          //拡張エフェクトプレハブ
    [SerializeField]
    Vector3[] m_ToCheckPoints = null;                   //移動ポイント配列
    [SerializeField]
    Vector3[] m_WorkPoints = null;                      //修理個所配列
    [SerializeField]
    Vector3[] m_BackCheckPoints = null;                 //帰還時の移動ポイント配列
    /// <summary>
    /// Copied into every worker's param as isNormalize.
    /// </summary>
    [SerializeField]
    bool m_isNormalize = true;
    Color[] m_CatColor = {
        new Color(1f, 0.91f, 0f, 1f),
        new Color(1f, 0.54f, 0.99f, 1f),
        new Color(0f, 0.78f, 1f, 1f),
        new Color(0.62f, 0.53f, 0.3f, 1f),
        new Color(0.9f, 0.82f, 0.24f, 1f),
        new Color(0.96f, 0.83f, 0.47f, 1f),
        new Color(1f, 0.51f, 0.73f, 1f),
        new Color(1f, 0.68f, 0.09f, 1f),
        new Color(0.84f, 1f, 0f, 1f),
        new Color(0.73f, 0.91f, 1f, 1f),
        new Color(0.69f, 0.63f, 0.95f, 1f),
        new Color(1f, 0.68f, 0.8f, 1f),
        new Color(0.95f, 1f, 0.09f, 1f),
        new Color(0.99f, 0.76f, 0.87f, 1f),
        new Color(0.71f, 0.93f, 1f, 1f),
        new Color(0.66f, 0.46f, 0.94f, 1f),
        new Color(1f, 0.92f, 0f, 1f) };

    //拡張施設タイプ
    [SerializeField]
    ExtendBuildingType m_BuildingType = ExtendBuildingType.NORMAL;

    public ExtendBuildingType BuildingType { get { return m_BuildingType; } }

    //拡張ボタン文言のKey
    [SerializeField]
    string m_UseRubyTextKey;

    public string UseRubyTextKey { get { return m_UseRubyTextKey; } }    

    //拡張に必要な金額
    [SerializeField]
    int m_Price = 0;

    public int Price { get { return m_Price; } }

    //拡張にかかる時間秒
    [SerializeField]
    int m_BuildTime = 0;

    public int BuildTime { get { return m_BuildTime; } }

    //拡張を開始した時間
    long m_ExtendStartTime = 0;

    //拡張中フラグ
    bool m_IsExtending = false;

    //拡張完了フラグ
    bool m_HasExtended = false;

    //拡張完了時のコールバック
    System.Action m_onComplete = null;
    /// <summary>
    /// 拡張完了時のコールバック設定
    /// </summary>
    public void SetExtendComplete(System.Action _onComplete)
    {
        // Holds a single callback; each call replaces the previous one.
        m_onComplete = _onComplete;
    }

    //拡張の種類
    [SerializeField]
    ExtendType m_extendType = ExtendType.DEFAULT;

    public GameObject GetExtendPrefab()
    {
        return m_ExtendParticle_Prefab;
    }

    void Start()
    {
        // A nonzero start time set before Start, for example by SetSaveData, marks the build as in
        // progress; no workers are spawned here.
        if (m_ExtendStartTime != 0)
        {
            m_IsExtending = true;
        }
    }

    void Update()
    {
        // While FriendIslandController.In() is true the timer is not checked, so a due build
        // completes only on a later frame when it returns false.
        if (FriendIslandController.In())
        {
            return;
        }

        // Finishes only when the elapsed time strictly exceeds the build time. With a BuildTime of
        // 60, an elapsed value of exactly 60 waits and any value above it finishes.
        if (m_IsExtending && GameController.GetDiffTime(m_ExtendStartTime) > GetExtendTime())
        {
            FinishExtend();
        }
    }

    void OnEnable()
    {
        // 拡張中ならアイコンオブジェクトを呼び出す
        if (m_IsExtending && gameObject.activeSelf)
        {
            // Resume mode spawns all workers at once, without the per-worker wait, and puts them
            // into Resume instead of a fresh start state.
            CreateCatRoutine(true);
        }
    }

    /// <summary>
    /// ダイアログから呼び出す拡張開始処理
    /// </summary>
    public bool StartExtend()
    {
        // Money is taken from both the real and the dummy totals with no balance check here, so
        // callers must check funds first; the dialog does.
        PlayerController.AddMoney(-m_Price, false, "ExtendBuilding");
        PlayerController.AddDummyMoney(-m_Price, true);
        // 費用を使うので、コイン記録
        SendLog(m_Price);
        // The start time is set to now and the extended flag is reset, so the building reads as in
        // progress. The method returns true on every call.
        m_ExtendStartTime = GameController.GetNowTime();
        m_IsExtending = true;
        m_HasExtended = false;
        CreateCatRoutine(false);

        return true;
    }

    /// <summary>
    /// 拡張施設のセーブデータから呼び出す処理
    /// isSummonはSetter属性で呼ぶ時だけ例外でfalseが来るので、そのためだけに存在する特殊フラグです。
    /// </summary>
    public void SetSaveData(long startTime, bool hasExtended, bool isSummon = true)
    {
        // A start time of 0 means not extending; any other value means in progress. Workers are
        // respawned in resume mode only when the object is active and isSummon is true.
        m_ExtendStartTime = startTime;
        m_HasExtended = hasExtended;

        if (startTime == 0)
        {
            m_IsExtending = false;
        }
        else
        {
            m_IsExtending = true;
        }

        // 拡張中ならアイコンオブジェクトを呼び出す
        if (m_IsExtending && gameObject.activeSelf)
        {
            if (isSummon)
            {
                CreateCatRoutine(true);
            }
        }
    }

    /// <summary>
    /// コインを使うので記録する
    /// </summary>
    /// <param name="price"></param>
    void SendLog(long price)
    {
        // The price is cast to int for the action log; a page view is also tracked.
        WebRequest.sInstance.sendUseMoneyActionLog((int)price, "ExtendField");

        Native.TrackPageView("/USECOIN/ExtendField");
    }

    /// <summary>
    /// 開始処理
    /// </summary>
    /// <param name="resume">再開かどうか</param>
    void CreateCatRoutine(bool resume)
    {
        int catCount = m_GateNyanCount;
        // Unity cannot start a coroutine on an inactive GameObject, so nothing spawns while
        // inactive; OnEnable covers spawning once the object is enabled again.
        if (gameObject.activeSelf)
        {
            StartCoroutine(_CreateCatRoutine(catCount, m_ToCheckPoints, m_WorkPoints, m_BackCheckPoints, resume));
        }
    }

    /// <summary>
    /// ゲートニャン生成
    /// </summary>
    /// <param name="catCount"></param>
    IEnumerator _CreateCatRoutine(int catCount, Vector3[] toCheckPoints, Vector3[] workPoints, Vector3[] backCheckPoints, bool resume)
    {
        // Each worker gets its loop index as its character id. A fresh start waits 1 second before
        // each worker, including the first, so 4 workers take about 4 seconds to appear.
        for (int charaId = 0; charaId < catCount; charaId++)
        {
            if (resume == false)
            {
                yield return new WaitForSeconds(1.0f);
            }
            CharacterState_GateNyan.Param param = new CharacterState_GateNyan.Param();

            param.extendCharacterId = charaId;
            param.extendBuildingObject = this;
            param.toCheckPoints = toCheckPoints;
            param.workPoints = workPoints;
            // Facing alternates by id: even ids look left and odd ids look right, so ids 0 and 2
            // face left and ids 1 and 3 face right.
            param.lookDirection = (charaId % 2 == 0) ? Character.DIRECTION.Left : Character.DIRECTION.Right;
            param.backCheckPoints = backCheckPoints;
            param.charaAnime = CharaAnime.Hammer;
            param.isNormalize = m_isNormalize;

            GameObject gateNyan = Instantiate(m_GateNyan_Prefab);
            Character character = gateNyan.GetComponent<Character>();

            // Setup happens only when the spawned prefab has a Character component.
            if (character != null)
            {
                // Parented under the game root and placed at the create point in local space, with
                // the shared GateNyan color.
                character.transform.parent = GameController.sInstance.m_Game.transform;
                character.RandomMoveSpped = false;

                character.transform.localPosition = m_GateNyanCreatePoint;

                character.charaColor = ExtendFieldManager.GatenyanColor;


                if (resume == false)
                {
                    character.SetStartState(CharacterState.GateNyan, param);
                }
                else
                {
                    character.Resume(CharacterState.GateNyan, param);
                }
            }
        }
    }

    /// <summary>
    /// 拡張中チェック
    /// </summary>
    /// <returns></returns>
    public bool IsExtending()
    {
        return m_IsExtending;
    }

    /// <summary>
    /// 拡張済みチェック
    /// </summary>
    /// <returns></returns>
    public bool HasExtended()
    {
        return m_HasExtended;
    }

    /// <summary>
    /// 拡張するのにかかる時間
    /// </summary>
    /// <returns></returns>
    public int GetExtendTime()
    {
        return m_BuildTime;
    }

    /// <summary>
    /// オブジェクトごとの拡張開始時間を返す
    /// </summary>
    /// <returns></returns>
    public long GetExtendStartTime()
    {
        return m_ExtendStartTime;
    }

    /// <summary>
    /// 拡張残り時間
    /// </summary>
    /// <returns></returns>
    public int GetExtendLimit()
    {
        // 未来ならしょうがないので、今にする。
        if (GameController.GetDiffTime(m_ExtendStartTime) < 0)
        {
            // A start time ahead of the clock is clamped to now. For example, a build time of 60
            // with 45 elapsed returns 15, and the result goes negative once the build is overdue.
            m_ExtendStartTime = GameController.GetNowTime();
        }

        return (int)(GetExtendTime() - GameController.GetDiffTime(m_ExtendStartTime));
    }

    public int GetDiffTime()
    {
        // Remaining seconds while extending, otherwise -1. Unlike GetExtendLimit, this does not
        // clamp a future start time.
        if (m_IsExtending)
        {
            return (int)(GetExtendTime() - GameController.GetDiffTime(m_ExtendStartTime));
        }

        return -1;
    }

    /// <summary>
    /// 時間スキップ
    /// </summary>
    public void SkipTime()
    {
        // Completes at once through the same path the timer uses.
        FinishExtend();
    }

    /// <summary>
    /// 拡張完了処理
    /// </summary>
    void FinishExtend()
    {
        // 情報のリセット
        m_ExtendStartTime = 0;
        // The flags are reset before the effects so that anything reacting to the unlock or the
        // callback sees the finished state.
        m_IsExtending = false;
        m_HasExtended = true;

        // ExtendType.NONE matches no case, so only the flags and the callback apply. For DEFAULT,
        // the GameObject name picks the effect: BrokenCave is the cave, BrokenFisheryHarbor is the
        // harbor and any other name is fishing.
        switch (m_extendType)
        {
            //建物系
            case ExtendType.DEFAULT:
                //エフェクト
                switch (transform.name)
                {
                    //探検場拡張
                    case "BrokenCave":
                        FinishExtendExplorerCave();
                        break;

                    //港拡張
                    case "BrokenFisheryHarbor":
                        FinishExtendFisheryHarbor();
                        break;

                    //釣り場拡張
                    default:
                        FinishExtendFishing();
                        break;
                }
                break;

            //トラム
            case ExtendType.TRAM:
                FinishExtendTram();
                break;
        }

        // The callback runs after the effects and the unlock.
        if (m_onComplete != null)
        {
            m_onComplete();
        }
    }

    /// <summary>
    /// 釣り場
    /// </summary>
    public void FinishExtendFishing()
    {
        // A 3 by 2 block of map cells; a particle is placed at each cell plus the offset and is
        // set to a 1.8 second one-shot. The harbor uses the same cells with a different offset.
        Vector2Int[] coords = new Vector2Int[]
        {
            new Vector2Int(0, 9),
            new Vector2Int(1, 9),
            new Vector2Int(2, 9),
            new Vector2Int(0, 10),
            new Vector2Int(1, 10),
            new Vector2Int(2, 10)
        };

        Vector3 offset = new Vector3(-7.0f, 5.0f, 6.0f);

        for (int i = 0; i < coords.Length; i++)
        {
            GameObject particle = Instantiate(m_ExtendParticle_Prefab);

            particle.transform.position = MapController.sInstance.GetPositionByCoord(coords[i]) + offset;

            OneShot oneshot = particle.GetComponent<OneShot>();
            if (oneshot != null)
            {
                oneshot.SetOneShot(1.8f);
            }
        }
        // Fishing is unlocked after all six particles are spawned.
        FishingController.sInstance.UnlockFishing();
    }

    /// <summary>
    /// 探検場
    /// </summary>
    public void FinishExtendExplorerCave()
    {
        // Same pattern with the cave's 3 by 2 block and no offset.
        Vector2Int[] coords = new Vector2Int[]
        {
            new Vector2Int(10, 29),
            new Vector2Int(11, 29),
            new Vector2Int(12, 29),
            new Vector2Int(10, 30),
            new Vector2Int(11, 30),
            new Vector2Int(12, 30)
        };

        Vector3 offset = new Vector3(0.0f, 0.0f, 0.0f);

        for (int i = 0; i < coords.Length; i++)
        {
            GameObject particle = Instantiate(m_ExtendParticle_Prefab);

            particle.transform.position = MapController.sInstance.GetPositionByCoord(coords[i]) + offset;

            OneShot oneshot = particle.GetComponent<OneShot>();
            if (oneshot != null)
            {
                oneshot.SetOneShot(1.8f);
            }
        }
        ExplorerController.sInstance.UnlockExploring();
    }

    /// <summary>
    /// 漁港
    /// </summary>
    public void FinishExtendFisheryHarbor()
    {
        Vector2Int[] coords = new Vector2Int[]
        {
            new Vector2Int(0, 9),
            new Vector2Int(1, 9),
            new Vector2Int(2, 9),
            new Vector2Int(0, 10),
            new Vector2Int(1, 10),
            new Vector2Int(2, 10),
        };

        Vector3 offset = new Vector3(-12.0f, 8.5f, 6.0f);

        for (int i = 0; i < coords.Length; i++)
        {
            GameObject particle = Instantiate(m_ExtendParticle_Prefab);

            particle.transform.position = MapController.sInstance.GetPositionByCoord(coords[i]) + offset;

            OneShot oneshot = particle.GetComponent<OneShot>();
            if (oneshot != null)
            {
                oneshot.SetOneShot(1.8f);
            }
        }
        // The fishery controller is unlocked with true after its particles are spawned.
        FisheryController.sInstance.UnlockFishing(true);
    }

    public void FinishExtendTram()
    {
        // Offsets are relative to this building's own position, not to map cells, and no feature
        // is unlocked.
        List<Vector3> offset = new List<Vector3> {
            new Vector3(-1.0f, 0, -5.0f),
            new Vector3(0.0f, 1.0f, -5.0f),
            new Vector3(0.0f, 1.0f, -5.0f),
            new Vector3(0.0f, -1.0f, -5.0f)
        };
        for (int i = 0; i < offset.Count; i++)
        {
            GameObject particle = Instantiate(m_ExtendParticle_Prefab);

            particle.transform.position = transform.position + offset[i];

            OneShot oneshot = particle.GetComponent<OneShot>();
            if (oneshot != null)
            {
                oneshot.SetOneShot(1.8f);
            }
        }
    }

    /// <summary>
    /// 拡張施設のタイプ
    /// </summary>
    public enum ExtendBuildingType
    {
        NORMAL,
        FISHERY,
        TRAM,
        TRAVELER
    };

    /// <summary>
    /// エフェクト番号を管理している奴。
    /// </summary>
    public enum ExtendType
    {
        /// <summary>
        /// Selects the FinishExtend branch; NONE has no branch.
        /// </summary>
        DEFAULT,
        TRAM,

        NONE
    }
}
