using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Option = NyankoModel.Option;

public class CatController : MonoBehaviour
{
    public static CatController sInstance;

    private Transform characterBox;
    [SerializeField]
    public GameObject characterPrefab;
    private GameObject shrinkedCharacterPrefab;

    [SerializeField]
    private Transform m_WorkingBox;
    [SerializeField]
    private Transform m_FreeBox;
    [SerializeField]
    private Transform m_WaitBox;
    [SerializeField]
    private Transform m_travelerBox;
    [SerializeField]
    private UnityEngine.Object m_travelerParachutePrefab;

    [SerializeField]
    private GameObject m_speechPrefab;

    private Option[] m_Options;
    private string[] m_Names = new string[] { };

    // 働き中の猫のリスト
    private Dictionary<object, Character> workingCharaList = new Dictionary<object, Character>();

    // 働かせてるものをキーにキャラ
    private Dictionary<Character, object> character2workingParam = new Dictionary<Character, object>();

    // 働いているものをキーにキャラのIDを保持
    private Dictionary<string, int> m_WorkInfoTable = new Dictionary<string, int>();

    // キャラが何のために働いているか
    private Dictionary<Character, string> m_CharaToWorkInfo = new Dictionary<Character, string>();

    public static bool EnabledSE = true;

    // 引越し情報
    static private List<int> m_movingList = new List<int>();
    // 引っ越し済みのネコの数
    static private int m_movedNum = 0;

    static private List<Character> m_workingList = new List<Character>();
    static private List<Character> m_Cats = new List<Character>();

    public static void HideResume(CharacterState state, Character chara, object param)
    {
        sInstance._HideResume(state, chara, param, true);
    }

    public static void Farm(Vector3 startPosition, ItemList type)
    {
        sInstance._Work(CharacterState.Farming, startPosition, type, true);
    }
    public static void FlowerBedGrow(Vector3 startPosition, ItemList type)
    {
        sInstance._Work(CharacterState.FlowerBedGrow, startPosition, type, true);
    }
    public static void TreeGrow(Vector3 startPosition, ItemList type)
    {
        sInstance._Work(CharacterState.TreeGrow, startPosition, type, true);
    }
    public static void RockDestroy(GameObject rock)
    {
        sInstance._Work(CharacterState.RockDestroy, rock.transform.localPosition, rock, false);
    }
    public static void RockBigDestroy(GameObject rock)
    {
        sInstance._Work(CharacterState.RockBigDestroy, rock.transform.localPosition, rock, false);
    }
    public static void TreeDestroy(GameObject tree)
    {
        sInstance._Work(CharacterState.TreeDestroy, tree.transform.localPosition, tree, false);
    }
    public static void TreeBigDestroy(GameObject tree)
    {
        sInstance._Work(CharacterState.TreeBigDestroy, tree.transform.localPosition, tree, false);
    }
    public static void CareAnimal(GameObject coop)
    {
        sInstance._Work(CharacterState.CareAnimal, coop.transform.localPosition, coop, true);
    }
    public static void Facility(GameObject facility)
    {
        sInstance._Work(CharacterState.Facility, facility.transform.position - GameController.sInstance.m_Game.transform.position, facility, true);
    }

    public static void Amuse(GameObject amuse, Character chara)
    {
        sInstance._Work(chara, CharacterState.AccessoryShop, amuse, false, false);
    }

    public static void Build(GameObject facility)
    {
        sInstance._Work(CharacterState.Build, facility.transform.localPosition, facility, false);
    }
    public static Character Fishing(FishingPoint point)
    {
        return sInstance._Work(CharacterState.Fishing2, point.GetPosition(), point, false);
    }
    public static Character RodBox(FishingRodBox rodbox)
    {
        return sInstance._Work(CharacterState.RodBox, rodbox.transform.parent.parent.localPosition, rodbox, true);
    }
    public static Character Explorer(ExplorerManager explorer)
    {
        return sInstance._Work(CharacterState.Explorer, explorer.transform.localPosition, explorer, true);
    }
    public static Character Fishery(FisheryBoat.CompleteRouteParam fishery)
    {
        return sInstance._Work(CharacterState.Fishery, FisheryManager.sInstance.transform.localPosition, fishery, true);
    }
    public static Character BoatRepair(FisheryManager fishery)
    {
        return sInstance._Work(CharacterState.BoatRepair, FisheryManager.sInstance.transform.localPosition, fishery, true);
    }

    public static IEnumerable<CharacterAccessoryManager> GetCharacterAccessory(bool includeInactive)
    {
        foreach (CharacterAccessoryManager chara in sInstance.m_FreeBox.GetComponentsInChildren<CharacterAccessoryManager>(includeInactive))
        {
            yield return chara;
        }
        foreach (CharacterAccessoryManager chara in sInstance.m_WorkingBox.GetComponentsInChildren<CharacterAccessoryManager>(includeInactive))
        {
            yield return chara;
        }
        foreach (CharacterAccessoryManager chara in sInstance.m_WaitBox.GetComponentsInChildren<CharacterAccessoryManager>(includeInactive))
        {
            yield return chara;
        }
    }

    //----------------------------------------------------------------------
    // イベント引っ越し関連
    //----------------------------------------------------------------------
    public static void EventBreedRascal(EventBreedManager eventBreed)
    {
        sInstance._Work(CharacterState.EventBreedRascal_Work, eventBreed.transform.localPosition, eventBreed.gameObject, true);
    }

    public static void EventBreedMarmot(EventBreedManager eventBreed)
    {
        sInstance._Work(CharacterState.EventBreedMarmot_Work, eventBreed.transform.localPosition, eventBreed.gameObject, true);
    }

    public static void UpgradeStart(UpgradeEventManager upgrade)
    {
        sInstance._Work(upgrade.workingState, upgrade.transform.localPosition, upgrade, true);
    }

    public static void EventBreedBirdArea(EventBreedManager eventBreed)
    {
        sInstance._Work(CharacterState.EventBreedBirdArea_Work, eventBreed.transform.localPosition, eventBreed.gameObject, true);
    }

    public static void EventBreedGiraffe(EventBreedManager eventBreed)
    {
        sInstance._Work(CharacterState.EventBreedGiraffe_Work, eventBreed.transform.localPosition, eventBreed.gameObject, true);
    }

    public static void EventBreedRyuguFish(EventBreedManager eventBreed)
    {
        sInstance._Work(CharacterState.EventBreedRyugufish_Work, eventBreed.transform.localPosition, eventBreed.gameObject, true);
    }

    public static void EventBreedMoon16Rabbit(EventBreedManager eventBreed)
    {
        sInstance._Work(CharacterState.EventBreedMoon16Rabbit_Work, eventBreed.transform.localPosition, eventBreed.gameObject, true);
    }

    public static void EventBreedHalloween16Table(EventBreedManager eventBreed)
    {
        sInstance._Work(CharacterState.EventBreedHalloween16Table_Work, eventBreed.transform.localPosition, eventBreed.gameObject, true);
    }


    public static void EventBreedNameko(EventBreedManager eventBreed)
    {
        sInstance._Work(CharacterState.EventBreedNameko_Work, eventBreed.transform.localPosition, eventBreed.gameObject, true);
    }

    public static void EventBreedHotSpring16Event(EventBreedManager eventBreed)
    {
        sInstance._Work(CharacterState.EventBreedHotSpring16Monkey_Work, eventBreed.transform.localPosition, eventBreed.gameObject, true);
    }

    public static void EventBreedPenguin(EventBreedManager eventBreed)
    {
        sInstance._Work(CharacterState.EventBreedPenguin_Work, eventBreed.transform.localPosition, eventBreed.gameObject, true);
    }

    public static void EventBreed(EventBreedManager eventBreed, CharacterState workState)
    {
        sInstance._Work(workState, eventBreed.transform.localPosition, eventBreed.gameObject, true);
    }

    public static void EventFacility_Welsatec(EventFacilityManager manager)
    {
        sInstance._Work(CharacterState.EventFacility_WelsatecShop_Work, manager.transform.localPosition, manager.gameObject, true);
    }

    public static void WatchFishing(Character chara, CharacterState_WatchFishing.aj param)
    {
        chara.ChangeState(CharacterState.WatchFishing, param);
    }

    public static void WatchFishery(Character chara, CharacterState_WatchFishery.ai param)
    {
        chara.ChangeState(CharacterState.WatchFishery, param);
    }

    public SpeechManager SpeechNoLabel(Character _chara, TutorialController.SpeechCallBack _cb, float delay, string text)
    {
        SpeechManager sm = TutorialController.sInstance.SetSpeech(
                                text,
                                m_speechPrefab,
                                delegate (GameObject o)
                                {
                                    if (_cb != null)
                                    {
                                        _cb(o);
                                    }
                                    Destroy(o);
                                },
                                delay
                            );

        return sm;
    }



    public SpeechManager Speech(Character _chara, TutorialController.SpeechCallBack _cb, float delay, string _label, string _sub1 = "", string _sub2 = "", string _sub3 = "")
    {
        string str = string.Format(GameString.GetString(_label), _sub1, _sub2, _sub3);

        SpeechManager sm = TutorialController.sInstance.SetSpeech(
                                str,
                                m_speechPrefab,
                                delegate (GameObject o)
                                {
                                    if (_cb != null)
                                    {
                                        _cb(o);
                                    }
                                    Destroy(o);
                                },
                                delay
                            );

        return sm;
    }

    public int GetNonWorker()
    {
        int nonWorkerCount = 0;
        if (m_FreeBox != null)
        {
            nonWorkerCount += m_FreeBox.transform.childCount;
        }
        if (m_WaitBox != null)
        {
            nonWorkerCount += m_WaitBox.transform.childCount;
        }
        return nonWorkerCount;
    }

    private Character _HideResume(CharacterState state, Character chara, object param, bool isEnableSameParamWork)
    {
        _HideResume(chara, state, param, isEnableSameParamWork);
        return chara;
    }

    public void _HideResume(Character chara, CharacterState state, object param, bool isEnableSameParamWork)
    {
        if (isEnableSameParamWork)
        {
            // 他の猫がすでに働いてないかチェック
            // 働いてる場合は割り込み処理させない
            if (workingCharaList.ContainsKey(param)) { return; }
        }

        bool isWorkingChara = false;
        if (state == CharacterState.AccessoryShop)
        {
            // お客さんはここに追加しない
            isWorkingChara = true;
        }

        if (isWorkingChara)
        {
            // Hashにこの作業で働いている猫を登録
            workingCharaList.Add(chara, chara);
            character2workingParam.Add(chara, chara);
        }
        else
        {
            // Hashにこの作業で働いている猫を登録
            workingCharaList.Add(param, chara);
            character2workingParam.Add(chara, param);
        }
    }

    Character _Work(CharacterState state, Vector3 position, object param, bool isEnableSameParamWork)
    {
        Character freeCat = _GetNearFreeCat(position);
        _Work(freeCat, state, param, isEnableSameParamWork, false);
        return freeCat;
    }

    // charaに対してWorkを開始させる際は必ずCatControllerの_Workメソッドを通さないといけない.
    void _Work(Character chara, CharacterState state, object param, bool isEnableSameParamWork, bool resume)
    {
        if (isEnableSameParamWork)
        {
            // ポインタあえて比較してませんので注意
            if (workingCharaList.ContainsKey(param)) { return; }
        }

        bool isWorkingChara = false;
        if (state == CharacterState.AccessoryShop)
        {
            // お客さんはここに追加しない
            isWorkingChara = true;
        }

        if (isWorkingChara)
        {
            // Hashにこの作業で働いている猫を登録
            workingCharaList.Add(chara, chara);
            character2workingParam.Add(chara, chara);
        }
        else
        {
            // Hashにこの作業で働いている猫を登録
            workingCharaList.Add(param, chara);
            character2workingParam.Add(chara, param);
        }

        if (resume)
        {
            chara.Resume(state, param);
        }
        else
        {
            chara.ChangeState(state, param);
        }
    }

    public static Character ResumeBuild(GameObject facility)
    {
        return sInstance._Resume(CharacterState.Build, facility);
    }
    public static Character ResumeFacility(GameObject facility)
    {
        return sInstance._Resume(CharacterState.Facility, facility);
    }
    public static Character ResumeAnimal(GameObject coop)
    {
        return sInstance._Resume(CharacterState.CareAnimal, coop);
    }
    public static Character ResumeFarmCare(ItemList type)
    {
        return sInstance._Resume(CharacterState.Farming, type, true);
    }
    public static Character ResumeFlowerBedGrow(ItemList type)
    {
        return sInstance._Resume(CharacterState.FlowerBedGrow, type, true);
    }
    public static Character ResumeTreeGrow(ItemList type)
    {
        return sInstance._Resume(CharacterState.TreeGrow, type, true);
    }
    public static Character ResumeRodBox(FishingRodBox rodbox)
    {
        return sInstance._Resume(CharacterState.RodBox, rodbox, true);
    }
    public static Character ResumeExplorer(ExplorerManager explorer)
    {
        return sInstance._Resume(CharacterState.Explorer, explorer, true);
    }

    public static Character ResumeFishery(FisheryBoat.CompleteRouteParam fishery)
    {
        return sInstance._Resume(CharacterState.Fishery, fishery, true);
    }
    public static Character ResumeBoatRepair(FisheryManager fishery)
    {
        return sInstance._Resume(CharacterState.BoatRepair, fishery, true);
    }

    public static Character ResumeEventBreedRascal(EventBreedManager eventBreed)
    {
        return sInstance._Resume(CharacterState.EventBreedRascal_Work, eventBreed.gameObject);
    }
    public static Character ResumeEventBreedMarmot(EventBreedManager eventBreed)
    {
        return sInstance._Resume(CharacterState.EventBreedMarmot_Work, eventBreed.gameObject);
    }

    public static Character ResumeUpgradeEvent(UpgradeEventManager upgradeEvent)
    {
        return sInstance._Resume(upgradeEvent.workingState, upgradeEvent);
    }
        
    public static Character ResumeEventBreedBirdArea(EventBreedManager eventBreed)
    {
        return sInstance._Resume(CharacterState.EventBreedBirdArea_Work, eventBreed.gameObject);
    }
    public static Character ResumeEventBreedGiraffe(EventBreedManager eventBreed)
    {
        return sInstance._Resume(CharacterState.EventBreedGiraffe_Work, eventBreed.gameObject);
    }
    public static Character ResumeEventBreedRyugufish(EventBreedManager eventBreed)
    {
        return sInstance._Resume(CharacterState.EventBreedRyugufish_Work, eventBreed.gameObject);
    }
    public static Character ResumeEventBreedMoon16Rabbit(EventBreedManager eventBreed)
    {
        return sInstance._Resume(CharacterState.EventBreedMoon16Rabbit_Work, eventBreed.gameObject);
    }
    public static Character ResumeEventBreedHalloween16Table(EventBreedManager eventBreed)
    {
        return sInstance._Resume(CharacterState.EventBreedHalloween16Table_Work, eventBreed.gameObject);
    }

    public static Character ResumeEventBreedNameko(EventBreedManager eventBreed)
    {
        return sInstance._Resume(CharacterState.EventBreedNameko_Work, eventBreed.gameObject);
    }
    
    public static Character ResumeEventBreedHotSpring16Monkey(EventBreedManager eventBreed)
    {
        return sInstance._Resume(CharacterState.EventBreedHotSpring16Monkey_Work, eventBreed.gameObject);
    }

    public static Character ResumeEventBreedPenguin(EventBreedManager eventBreed)
    {
        return sInstance._Resume(CharacterState.EventBreedPenguin_Work, eventBreed.gameObject);
    }

    public static Character ResumeEventBreed(EventBreedManager eventBreed, CharacterState workState)
    {
        return sInstance._Resume(workState, eventBreed.gameObject);
    }

    public static Character ResumeEventFacility_Welsatec(EventFacilityManager manager)
    {
        return sInstance._Resume(CharacterState.EventFacility_WelsatecShop_Work, manager.gameObject);
    }

    Character _Resume(CharacterState state, object param, bool checkAlreadyWorking = false)
    {
        Vector3 position = Vector3.zero;
        if (param is GameObject)
        {
            position = (param as GameObject).transform.position;
        }
        else if (param is MonoBehaviour)
        {
            position = (param as MonoBehaviour).transform.position;
        }

        int id = _GetCharaId(state, param);
        if (id < 0)
        {
            // 新規猫
            id = 0;
            while (m_WorkInfoTable.ContainsValue(id) || m_movingList.Contains(id)) id++;
        }

        Character newCat = _CreateCat(position, id);

        newCat.transform.position = position;

        _Work(newCat, state, param, checkAlreadyWorking, true);

        return newCat;
    }

    public static void GotoFreeCatToDecoparts(ObjectManager obj, bool isSetUp = false, int? callCount = null )
    {
        if (obj == null)
        {
            return;
        }
        DecopartsManager decopartsManager = obj.GetComponent<DecopartsManager>();
        if (decopartsManager == null)
        {
            return;
        }
        if (decopartsManager.customerUseFlag == true)
        {
            // 現状同じ、コンポーネントを利用しているのがお客さんなのか、装飾関係しかないのでokと判定する
            // お客さんならその段階でひっかかる
            return;
        }

        if (decopartsManager.IsTapEnable() == true)
        {
            // 招猫の時間だけ猫が集まり始める
            decopartsManager.ResetTapInterval();
        }
        else
        {
            return;
        }

        List<KeyValuePair<float, Character>> freeCatDistanceList = new List<KeyValuePair<float, Character>>();
        Vector3 centerPoint = obj.GetCenter();
        foreach (Character chara in sInstance.m_FreeBox.gameObject.GetComponentsInChildren<Character>())
        {
            if (chara.IsPlaying() || chara.State == CharacterState.GotoDecoparts)
            {
                // アニメーションが再生中 or もうすでに飾り付けに向かっている猫
                continue;
            }
            if (decopartsManager.IsWearingEnable() == false &&
                chara.m_AccessoryManager != null &&
                chara.m_AccessoryManager.CanUnset() == true)
            {
                // たまに服を着てる猫がいることがある。そのため、そのチェックを行う。
                continue;
            }
            float distance = (chara.transform.localPosition - centerPoint).sqrMagnitude;
            freeCatDistanceList.Add(new KeyValuePair<float, Character>(distance, chara));
        }

        GetFreeTraveler(ref freeCatDistanceList, decopartsManager, centerPoint);

        freeCatDistanceList.Sort(new DistanceCompare());

        int startCnt = isSetUp ? decopartsManager.attracts : decopartsManager.attractsWhenCall;
        if (callCount.HasValue) startCnt = callCount.Value;
        startCnt = Mathf.Min(startCnt, freeCatDistanceList.Count);
        for (int i = 0; i < startCnt; i++)
        {
            Character chara = freeCatDistanceList[i].Value;
            chara.ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(obj));
        }
    }
    private static void GetFreeTraveler(ref List<KeyValuePair<float, Character>> _list, DecopartsManager _deco, Vector3 _basePos)
    {
        // 島のお客さんを取る(これから帰宅する奴は除く)
        foreach (Character chara in sInstance.m_travelerBox.gameObject.GetComponentsInChildren<Character>())
        {
            if (chara.IsPlaying() || chara.State == CharacterState.GotoDecoparts)
            {
                // アニメーションが再生中 or もうすでに飾り付けに向かっている猫
                continue;
            }
            if (chara.State == CharacterState.TravelerGotoIsland ||
                chara.State == CharacterState.TravelerReturnIsland)
            {
                // 到着中、帰宅中は呼ばない
                continue;
            }
            if (_deco.IsWearingEnable() == false &&
                chara.m_AccessoryManager != null &&
                chara.m_AccessoryManager.CanUnset() == true)
            {
                // たまに服を着てる猫がいることがある。そのため、そのチェックを行う。
                continue;
            }

            float distance = (chara.transform.localPosition - _basePos).sqrMagnitude;
            _list.Add(new KeyValuePair<float, Character>(distance, chara));
        }
    }
    private class DistanceCompare : Comparer<KeyValuePair<float, Character>>
    {
        public override int Compare(KeyValuePair<float, Character> x, KeyValuePair<float, Character> y)
        {
            return x.Key.CompareTo(y.Key);
        }
    }
    public int GetMovingCatCount()
    {
        return m_movingList.Count;
    }

    public static void ResetStaticValues()
    {
        m_movingList.Clear();
        m_movedNum = 0;
    }

    private void Awake()
    {
        characterBox = this.transform;
        sInstance = this;
        this.shrinkedCharacterPrefab = CharacterAnimeManager.CreateShrinkPrefab(this.characterPrefab);
    }


    private void Update()
    {
        Character.UpdateInactiveChara();
        _PlayRunningSE();
    }

    void _PlayRunningSE()
    {
        if (CharacterAnimeManager.PlayRunningSE && CharacterAnimeManager.IsEnabledPlaySE())
        {
            SoundManager soundMgr = EL_Singleton<SoundManager>.GetInstance();
            if (!soundMgr.IsPlayingSE(SoundManager.SE.Running) && EnabledSE)
            {
                soundMgr.PlayLoop(SoundManager.SE.Running);
            }
            CharacterAnimeManager.PlayRunningSE = false;
        }
        else
        {
            EL_Singleton<SoundManager>.GetInstance().StopSE(SoundManager.SE.Running);
        }
    }

    private static int _CreateNewCharacterID()
    {
        int workingCount = sInstance.m_WorkingBox.transform.childCount;
        int freeCount = sInstance.m_FreeBox.transform.childCount;
        int waitCount = sInstance.m_WaitBox.transform.childCount;

        return workingCount + freeCount + waitCount - 1;
    }

    private static bool _IsAlreadyWorking(object item, out Character outChara)
    {
        return sInstance.workingCharaList.TryGetValue(item, out outChara);
    }

    private static bool _IsAlreadyWorking(object item)
    {
        Character temp;
        return _IsAlreadyWorking(item, out temp);
    }

    public static bool IsAlreadyWorking(GameObject item, out Character outChara)
    {
        return _IsAlreadyWorking(item, out outChara);
    }

    public static bool IsAlreadyWorking(GameObject item)
    {
        return _IsAlreadyWorking(item);
    }

    public static bool IsAlreadyWorking(ItemList item, out Character outChara)
    {
        return _IsAlreadyWorking(item, out outChara);
    }

    public static bool IsAlreadyWorking(ItemList item)
    {
        return _IsAlreadyWorking(item);
    }

    private static Character _GetNearFreeCat(Vector3 position)
    {
        Character nearCat = null;

        float nearDistance = float.MaxValue;
        foreach (Character chara in sInstance.m_FreeBox.gameObject.GetComponentsInChildren<Character>())
        {
            float distance = (chara.transform.localPosition - position).sqrMagnitude;
            if (distance > nearDistance)
            {
                continue;
            }

            nearDistance = distance;
            nearCat = chara;
        }

        return nearCat;
    }

    public static float _GetFreeCatDistance(Character chara, Vector3 position)
    {
        float distance = (chara.transform.localPosition - position).sqrMagnitude;
        if (chara.IsPlaying()) { distance += 10000000; }
        if (chara.State == CharacterState.GotoDecoparts) { distance += 100000000; }
        return distance;
    }
    /// <summary>
    /// 指定した場所に近い順に猫を指定したフリーキャラ最大値分提供する
    /// </summary>
    /// <param name="position">検索する場所</param>
    /// <param name="maxCount">フリーキャラ最大値</param>
    /// <param name="excludeCat">検索対象から除外するキャラクター</param>
    /// <param name="excludeGotoState">状態がCharacterState.GotoDecopartsのままのキャラクターを検索対象から除外するか</param>
    /// <returns>近いフリーキャラ</returns>
    public static Character[] GetNearFreeCat(Vector3 position, int maxCount, Character[] excludeCat = null, bool excludeGotoState = false)
    {
        Character[] allFree = sInstance.m_FreeBox.gameObject.GetComponentsInChildren<Character>();
        if (excludeCat != null && excludeCat.Length > 0)
        {
            allFree = allFree.Except(excludeCat).ToArray();
        }
        if(excludeGotoState)
        {
            allFree = allFree.Where(chara => chara.State != CharacterState.GotoDecoparts).ToArray();
        }
        Array.Sort(Array.ConvertAll<Character, float>(allFree, chara => _GetFreeCatDistance(chara, position)), allFree);
        int length = maxCount >= allFree.Length ? allFree.Length : maxCount;
        Character[] result = new Character[length];
        Array.Copy(allFree, result, length);
        allFree = result;
        return allFree;
    }

    public static Character[] GetNearFreeWalkCat(Vector3 position, int maxCount, Character[] excludeCat = null, bool excludeGotoState = false)
    {
        Character[] allFree = sInstance.m_FreeBox.gameObject.GetComponentsInChildren<Character>();
        if (excludeCat != null && excludeCat.Length > 0)
        {
            allFree = allFree.Except(excludeCat).ToArray();
        }
        if (excludeGotoState)
        {
            allFree = allFree.Where(chara => chara.State != CharacterState.GotoDecoparts).ToArray();
        }
        allFree = allFree.Where(chara => chara.State == CharacterState.Walk).ToArray();
        if (allFree.Length > maxCount)
        {
            Array.Sort(Array.ConvertAll<Character, float>(allFree, chara => _GetFreeCatDistance(chara, position)), allFree);
            Character[] result = new Character[maxCount];
            Array.Copy(allFree, result, maxCount);
            allFree = result;
        }
        return allFree;
    }

    public static Character[] GetFreeWalkCat(int max = -1)
    {
        List<Character> walkCats = new List<Character>();
        Character[] allFree = sInstance.m_FreeBox.gameObject.GetComponentsInChildren<Character>();
        for (int i = 0; i < allFree.Length; ++i)
        {
            if (allFree[i].State == CharacterState.Walk ||
                allFree[i].State == CharacterState.WelCome_GotoBridge ||
                allFree[i].State == CharacterState.WelCome_Wait ||
                allFree[i].State == CharacterState.WelCome_End
                )
            {
                walkCats.Add(allFree[i]);
                if( max != -1 && walkCats.Count >= max )
                {
                    break;
                }
            }
        }
        return walkCats.ToArray();
    }

    public static List<Character> GetAllCat()
    {
        List<Character> chars = new List<Character>();
        foreach (Character chara in sInstance.m_FreeBox.gameObject.GetComponentsInChildren<Character>())
        {
            chars.Add(chara);
        }
        foreach (Character chara in sInstance.m_WorkingBox.gameObject.GetComponentsInChildren<Character>())
        {
            chars.Add(chara);
        }
        foreach (Character chara in sInstance.m_WaitBox.gameObject.GetComponentsInChildren<Character>())
        {
            chars.Add(chara);
        }
        return chars;
    }

    //--------------------------------------------------------------//
    //----猫を働かせるときはBeginWork:猫を働きやすくしてあげて--------//
    // 　　　　　　　　　　　　　　EndWork  :働き終わって終了--------//


    public static void BeginWork(Character chara, CharacterState state, object param, bool resumed)
    {
        if (!chara.IsNormal())
        {
            return;
        }


        chara.transform.parent = sInstance.m_WorkingBox.transform;
        sInstance.AddToWorkInfo(chara, state, param, resumed);

        if (chara.State != CharacterState.Purchase)
        {
            if (!m_workingList.Contains(chara))
            {
                PlayerController.AddWorkingCatCount(1);
                m_workingList.Add(chara);
            }
            else
            {
                Debug.LogWarning("Nyanko OverWork... [" + chara.m_NId + " - " + chara.m_NName + "]");
            }
        }
        UIController.SetCatCount();
    }

    public static void EndWork(Character chara, CharacterState state)
    {
        if (!chara.IsNormal())
        {
            return;
        }

        chara.transform.parent = sInstance.m_FreeBox.transform;
        sInstance.RemoveFromWorkInfo(chara);

        if (sInstance.character2workingParam.ContainsKey(chara))
        {
            object param = sInstance.character2workingParam[chara];

            if (state != CharacterState.Hide)
            {
                sInstance.character2workingParam.Remove(chara);
                sInstance.workingCharaList.Remove(param);
            }
        }

        if (m_workingList.Contains(chara) || (chara.State == CharacterState.Purchase))
        {
            PlayerController.AddWorkingCatCount(-1);
            m_workingList.Remove(chara);
        }
        else
        {
            Debug.LogError("Lazy Nyanko... [" + chara.m_NId + " - " + chara.m_NName + "]");
        }
        UIController.SetCatCount();
    }

    public static void JumpFreeCat(int n, Vector3 p)
    {
        if (n == 0) { return; }

        p = CharacterStateBase.NormalizePosition(p);
        foreach (Character chara in sInstance.m_FreeBox.gameObject.GetComponentsInChildren<Character>())
        {
            if (chara.RequestingAbort())
            {
                continue;
            }

            chara.ForceChangeState(CharacterState.DebugJump, p);
            if ((n -= 1) == 0)
            {
                break;
            }
        }
    }

    //--------------------------------------------------------------//
    //----新しい猫を召喚する場合--------------------------------------//
    public static void CreateFreeCats(int nyankoCount)
    {
        List<Vector2Int> points = new List<Vector2Int>();
        HashSet<Vector2Int> visited = new HashSet<Vector2Int>();
        Queue<Vector2Int> queue = new Queue<Vector2Int>();

        if (PlayerController.sInstance.GetMapType() == MAP_TYPE.FIRST_MAP)
        {
            // peach village
            queue.Enqueue(new Vector2Int(14, 6));

            /* 壊れている船着場を先に壊しておく島を対象に計算する様に修正
             * その為、ContinueTutorial02の段階では、島に出る事が無くなった
             * そのため猫の召喚を抑制する為に壊れているフラグを確認するロジックを追加した
             */
            ExtendFieldManager brokenStaircase
                = MapController.I.GetFirstMapManager().GetBrokenStaircase();
            if (brokenStaircase.HasOpenedStaircase())
            {
                // peach island
                queue.Enqueue(new Vector2Int(15, 33));
            }
        }
        else if (PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP)
        {
            // orange village
            queue.Enqueue(new Vector2Int(10, 13));
        }

        while (queue.Count > 0)
        {
            Vector2Int enqueued = queue.Dequeue();

            if (visited.Contains(enqueued)) { continue; }

            visited.Add(enqueued);
            points.Add(enqueued);

            foreach (Vector2Int offset in MapController.gridAdjustOffset)
            {
                Vector2Int ppoint = enqueued + offset;

                if (!MapController.sInstance.Inside(ppoint) || visited.Contains(ppoint)) { continue; }

                bool isDoor; bool isClosed;
                if (!MapController.sInstance.IsMovable(enqueued, ppoint, out isDoor, out isClosed))
                {
                    continue;
                }

                queue.Enqueue(ppoint);
            }
        }

        int[] nyankoIdList = new int[nyankoCount];

        /*--以下ニャンコID(フォルダ名付与)のバグ対応--
         * 通常は単純に順番になっているが何らかの理由でそうなっていない場合がある。
         * 単純に割り当ててしまうとIDがかぶってしまう。
         * そこで使っているIDを事前に確認しておいて、使われていないIDを割り当てる。
         */
        // 使われているIDリストを作成
        HashSet<int> useNyankoIdList = new HashSet<int>();

        foreach (Character chara in sInstance.characterBox.GetComponentsInChildren<Character>())
        {
            useNyankoIdList.Add(chara.m_NId);
        }

        int nextFreeId = 0;

        for (int k = 0; k < nyankoIdList.Length; ++k)
        {
            while (useNyankoIdList.Contains(nextFreeId))
            {
                nextFreeId++;
            }

            nyankoIdList[k] = nextFreeId;
            nextFreeId++;
        }

        for (int k = 0; k < nyankoCount; ++k)
        {
            if (k >= nyankoCount - m_movedNum)
            {
                // 最後の猫たちは気球で来るよ
                int no = nyankoCount - k;
                Character cat =
                    _CreateCat(Vector3.zero, nyankoIdList[k]);
                cat.transform.parent = sInstance.m_FreeBox;
                cat.SetLoadStateAction(() =>
                    {
                        CharacterState_Balloon.Parameter param =
                            new CharacterState_Balloon.Parameter();
                        if (PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP)
                        {
                            param.outPosList.Add(new UnityEngine.Vector3(
                                -39.47f + 2.0f * no,
                                13.85f + 1.0f * no,
                                30.0f));
                            param.outPosList.Add(
                                new UnityEngine.Vector3(-39.47f, 13.85f, 30.0f));
                            param.lastPoint =
                                new Vector2Int(0, 11);
                        }
                        else
                        {
                            param.outPosList.Add(new UnityEngine.Vector3(
                                36.0f + 5.0f * no,
                                -36.0f,
                                -55.01f));
                            param.outPosList.Add(
                                new UnityEngine.Vector3(36.0f, -36.0f, -55.01f));
                            param.outPosList.Add(new UnityEngine.Vector3(19.88f, -28.19f, -41.01f));
                            param.outPosList.Add(new UnityEngine.Vector3(11.28f, -23.64f, -41.01f));
                            param.lastPoint = new Vector2Int(29, 6);
                        }
                        cat.ChangeState(CharacterState.Balloon, param);
                    });
            }
            else
            {
                //-----通常登場の猫-----
                Vector2Int vp = points[UnityEngine.Random.Range(0, points.Count)];
                Character newCharacter =
                    _CreateCat(MapController.sInstance.GetCharaWalkPositionByCoord(vp), nyankoIdList[k]);
                newCharacter.transform.parent = sInstance.m_FreeBox;
            }
        }
        m_movedNum = 0;
    }

    public static Vector3 GetShopPosition()
    {
        // お店に向かうので、今の島位置と同じにしてあげんとねー
        if (PlayerController.I.GetMapType() == MAP_TYPE.SECOND_MAP)
        {
            return MapController.sInstance.GetCharaWalkPositionByCoord(13, 12);
        }

        return MapController.sInstance.GetCharaWalkPositionByCoord(14, 5);
    }


    public static Character PurchaseNewCat()
    {
        PlayerController.AddAllCatCount(1);
        PlayerController.AddWorkingCatCount(1); //納品分

        Vector3 pos = GetShopPosition();
        Character newCat = _CreateCat(pos);
        newCat.SetStartState(CharacterState.Purchase, null);
        newCat.transform.parent = sInstance.m_WorkingBox;
        TutorialController.OnPurchaseNewCat(newCat);
        return newCat;

    }

    public static Character CreateTraveler(Vector3 pos, TravelerCharaModel _param, bool _isMine, int cnt)
    {
        Character traveler = _CreateCat(pos, /*id*/ 1000, sInstance.m_travelerBox, Character.CatType.TRAVELER);
        traveler.charaType = (_isMine) ? Character.CatType.MY_TRAVELER : Character.CatType.TRAVELER;

        // パラシュート基
        GameObject prefab = (GameObject)(UnityEngine.Object.Instantiate(sInstance.m_travelerParachutePrefab));
        prefab.transform.parent = traveler.transform;
        prefab.transform.localPosition = Vector3.zero;
        prefab.SetActive(false);

        // パラメータ情報
        traveler.SubParam = new TravelerParam();
        traveler.SubParam.Initialize(traveler, _param);
        (traveler.SubParam as TravelerParam).Parachute = prefab;

        if (!_isMine)
        {
            // 島に帰ってくるのは自分以外の人
            CharacterState_TravelerGotoIsland.Parameter workParam = new CharacterState_TravelerGotoIsland.Parameter();
            if (PlayerController.I.GetMapType() == MAP_TYPE.FIRST_MAP)
            {
                workParam.landPos = new Vector3(-31.0f, 19.86f, 0f);
                workParam.startPos = workParam.landPos + new Vector3(-24.0f, 32.0f, 0.0f);
                workParam.nearGrid = new Vector2Int(0, 18);
            }
            else
            {
                workParam.landPos = new Vector3(-63.55f, 1.89f, -35f);
                workParam.startPos = workParam.landPos + new Vector3(-24.0f, 32.0f, 0.0f);
                workParam.nearGrid = new Vector2Int(0, 9);
            }

            workParam.waitTime = (cnt + 1) * 5.0f;
            traveler.SetStartState(CharacterState.TravelerGotoIsland, workParam);
        }

        traveler.charaColor = _param.bodyColor;
        traveler.UpdateColor(false);

        CharacterAccessoryManager accManager = traveler.GetComponent<CharacterAccessoryManager>();

        if (accManager != null)
        {
            if (_param.bodyID >= 0)
            {
                accManager.SetWearAccessory(ItemNameCache.ToStringCache((ItemList)(_param.bodyID)));
            }
            if (_param.headID >= 0)
            {
                accManager.SetWearAccessory(ItemNameCache.ToStringCache((ItemList)(_param.headID)));
            }
        }
        return traveler;
    }

    static private Character _CreateCat(Vector3 pos, int id = -1, Transform _parent = null, Character.CatType _type = Character.CatType.NORMAL)
    {
        CatController cc = sInstance;
        GameObject newChara = GameObject.Instantiate<GameObject>(cc.shrinkedCharacterPrefab);
        newChara.SetActive(true);
        newChara.transform.parent = (_parent != null) ? _parent : cc.m_WaitBox;
        Character newCharacter = newChara.GetComponent<Character>();
        newCharacter.transform.localPosition = pos;
        newCharacter.m_NId = (id != -1) ? id : _CreateNewCharacterID();
        newCharacter.m_NName = String.Empty;
        if (newCharacter.m_NId < cc.m_Names.Length && cc.m_Names[newCharacter.m_NId] != null) newCharacter.m_NName = cc.m_Names[newCharacter.m_NId];
        newCharacter.charaType = _type;
        if ((_type == Character.CatType.NORMAL) &&
            (cc.m_Options.Length <= newCharacter.m_NId))
        {
            Option[] newOptions = new Option[newCharacter.m_NId + 1];
            for (int i = 0; i < newOptions.Length; ++i)
            {
                if (i < cc.m_Options.Length)
                {
                    newOptions[i] = cc.m_Options[i];
                }
                else
                {
                    newOptions[i] = new Option();
                }
            }

            cc.m_Options = newOptions;
        }
        sInstance._LoadAccessory(newCharacter, newChara.GetComponent<CharacterAccessoryManager>());

        return newCharacter;
    }

    public static void DebugRemoveNeetCat()
    {
        foreach (Character chara in sInstance.m_FreeBox.gameObject.GetComponentsInChildren<Character>())
        {
            GameObject.Destroy(chara.gameObject);
            PlayerController.AddAllCatCount(-1);
        }
    }

    public static void MovingCat(Character chara, MAP_TYPE toMap)
    {
        if (!m_movingList.Contains(chara.m_NId))
        {
            m_movingList.Add(chara.m_NId);
            if (sInstance.m_Options != null && sInstance.m_Options.Length > chara.m_NId)
            {
                SaveDataModel_2.IslandDataBase islandSave;
                if (toMap == MAP_TYPE.SECOND_MAP)
                {
                    islandSave = SaveDataManager.GetSaveData().m_secondIslandData;
                }
                else
                {
                    islandSave = SaveDataManager.GetSaveData().m_firstIslandData;
                }
                Option[] newOptions = new Option[islandSave.nyanko.options.Length + 1];
                islandSave.nyanko.options.CopyTo(newOptions, 0);
                newOptions[newOptions.Length - 1] =
                    new Option(
                        chara.GetComponent<CharacterAccessoryManager>().GetWearAccessoryInfoIds());
                islandSave.nyanko.options = newOptions;
                islandSave.nyanko.movedNum += 1;
                islandSave.nyanko.total += 1;
            }
        }
    }
    //--------------------------------------------------------------//
    //---- セーブ処理
    static public NyankoModel CreateSaveData()
    {
        NyankoModel model = new NyankoModel();
        model.options = _CreateOptionList();
        model.nameList = _CreateNameList();
        model.workInfoTable = sInstance.m_WorkInfoTable;
        model.total = PlayerController.GetAllCatCount() - m_movingList.Count();
        model.movingList = m_movingList;
        model.movedNum = m_movedNum;
        return model;
    }

    public static void ReductionCharaId()
    {
        // 働いているリストを取得
        var workingCharaIds = new HashSet<int>();
        foreach (var item in sInstance.m_WorkingBox.GetComponentsInChildren<Character>())
        {
            workingCharaIds.Add(item.m_NId);
        }

        // 削除対象を定義する
        var removeKeys = new HashSet<string>();
        foreach (var item in sInstance.m_WorkInfoTable)
        {
            // 働いてたら無視
            if (workingCharaIds.Contains(item.Value)) continue;
            removeKeys.Add(item.Key);
        }

        // 削除する
        foreach (var key in removeKeys)
        {
            sInstance.m_WorkInfoTable.Remove(key);
        }
    }

    /*
     * 求めてるのはニャンコのIDでこれをForeachした順にリストアップした結果を
     * 置いてあるのだが、IDだからforで置いとかないと同じものが残る確率がある。
     */
    static private Option[] _CreateOptionList()
    {
        try
        {
            //---------------------------------------------------
            // 隙間を埋める
            //---------------------------------------------------
            // CharaIDを登録する容量を確認しておく
            List<Character> allChara = new List<Character>();
            allChara.AddRange(sInstance.m_FreeBox.GetComponentsInChildren<Character>(true));
            allChara.AddRange(sInstance.m_WorkingBox.GetComponentsInChildren<Character>(true));
            allChara.AddRange(sInstance.m_WaitBox.GetComponentsInChildren<Character>(true));
            Option[] outList = new Option[allChara.Count];
            List<Character> reCharaList = new List<Character>();

            // 正しく保存できていたものを記録する
            for (int i = 0; i < allChara.Count; i++)
            {
                Character chara = allChara[i];
                int id = chara.m_NId;
                // 読み込み済みで容量に収まっている
                if (id < outList.Length && outList[id] == null)
                {
                    outList[id] = new Option(chara.GetComponent<CharacterAccessoryManager>().GetWearAccessoryInfoIds());
                }
                // 容量オーバーまたはIDが重複している
                else
                {
                    reCharaList.Add(chara);
                }
            }
            // ID再定義したキャラがいたらリストに登録し直す
            if (reCharaList.Count > 0)
            {
                var infos = sInstance.m_WorkInfoTable;
                var errorLog = false;
                for (int i = 0; i < reCharaList.Count; i++)
                {
                    Character chara = reCharaList[i];
                    int id = chara.m_NId;
                    int replaceId = -1;
                    for (int j = 0; j < outList.Length; j++)
                    {
                        if (outList[j] == null)
                        {
                            replaceId = j;
                            break;
                        }
                    }

                    #region キャラのIDが重複中
                    // まだ場所がある競合
                    if (replaceId >= 0)
                    {
                        chara.m_NId = replaceId;
                        outList[replaceId] = new Option(chara.GetComponent<CharacterAccessoryManager>().GetWearAccessoryInfoIds());
                        // この人を何処に配置したかって情報がリストで表示されるのね。
                        var info = "unknown";
                        foreach (var pair in infos)
                        {
                            if (pair.Value == id)
                            {
                                infos[pair.Key] = replaceId;
                                info = pair.Key;
                                break;
                            }
                        }
                        // キャラのIDが重複したっていうエラーメッセージ
                        Native.TrackPageView("/Error/Undressing2-" + info);
                    }
                    // 場所がない競合
                    else if (!errorLog)
                    {
                        errorLog = true;
                        // OutOfRangeException to Data Over
                        Native.TrackPageView("/Error/Undressing3");
                    }
                    #endregion キャラのIDが重複中
                }
            }
            return outList;
        }
        catch (IndexOutOfRangeException e)
        {
            Debug.LogError(e);
            List<Option> options = new List<Option>();
            // 各オブジェクトでオプションを取得
            foreach (Character freeCat in sInstance.m_FreeBox.GetComponentsInChildren<Character>(true))
            {
                if (freeCat != null)
                {
                    options.Add(new Option(freeCat.GetComponent<CharacterAccessoryManager>().GetWearAccessoryInfoIds()));
                }
            }
            foreach (Character workingCat in sInstance.m_WorkingBox.GetComponentsInChildren<Character>(true))
            {
                if (workingCat != null)
                {
                    options.Add(new Option(workingCat.GetComponent<CharacterAccessoryManager>().GetWearAccessoryInfoIds()));
                }
            }
            foreach (Character waitingCat in sInstance.m_WaitBox.GetComponentsInChildren<Character>(true))
            {
                if (waitingCat != null)
                {
                    options.Add(new Option(waitingCat.GetComponent<CharacterAccessoryManager>().GetWearAccessoryInfoIds()));
                }
            }
            return options.ToArray();
        }
    }
    static private NyankoNameModel _CreateNameList()
    {
        NyankoNameModel nameModel = new NyankoNameModel();
        nameModel.names = new string[
            sInstance.m_FreeBox.childCount +
            sInstance.m_WorkingBox.childCount +
            sInstance.m_WaitBox.childCount];
        foreach (Character chara in sInstance.m_FreeBox.GetComponentsInChildren<Character>(true))
        {
            nameModel.names[chara.m_NId] = chara.m_NName;
        }
        foreach (Character chara in sInstance.m_WorkingBox.GetComponentsInChildren<Character>(true))
        {
            nameModel.names[chara.m_NId] = chara.m_NName;
        }
        foreach (Character chara in sInstance.m_WaitBox.GetComponentsInChildren<Character>(true))
        {
            nameModel.names[chara.m_NId] = chara.m_NName;
        }
        return nameModel;
    }

    private string _CreateWorkInfo(CharacterState state, object param)
    {
        // ここでＯＫとするものは島に収まっているもの
        string workInfo = string.Empty;
        switch (state)
        {
            case CharacterState.Build:
            case CharacterState.Facility:
                // この場合は送りもとがゲームオブジェクトかゲームオブジェクトのデコレータでこう返って来る
                GameObject go = param as GameObject;
                workInfo = go.name;
                break;
            case CharacterState.Fishery:
                FisheryBoat.CompleteRouteParam fisheryParam = (FisheryBoat.CompleteRouteParam)param;
                workInfo = "Boat" + fisheryParam.number.ToString();
                break;
            case CharacterState.BoatRepair:
                workInfo = "BoatR";
                break;
            case CharacterState.Explorer:
                workInfo = "Explorer";
                break;
            case CharacterState.Farming:
            case CharacterState.TreeGrow:
            case CharacterState.FlowerBedGrow:
                ItemList itemList = (ItemList)(int)param;
                workInfo = itemList.ToString();
                break;
            case CharacterState.CareAnimal:
                GameObject coop = param as GameObject;
                DomesticAnimalManager damManager = coop.GetComponent<DomesticAnimalManager>();
                workInfo = damManager.m_AnimalType.ToString() + damManager.m_DomesticAnimalProperId;
                break;
            case CharacterState.RodBox:
                FishingRodBox rodBox = param as FishingRodBox;
                workInfo = rodBox.name;
                break;
            case CharacterState.EventBreedRascal_Work:
            case CharacterState.EventBreedRascal_Init:
                workInfo = "EventBreedRascal";
                break;
            case CharacterState.UpgradeEvent_Work:
            // FALLTHRU
            case CharacterState.UpgradeEvent_Work2:
                workInfo = "UpgradeEvent";
                break;
            case CharacterState.EventBreedMarmot_Work:
            case CharacterState.EventBreedMarmot_Init:
                workInfo = "EventBreedMarmot";
                break;
            case CharacterState.EventBreedBirdArea_Work:
            case CharacterState.EventBreedBirdArea_Init:
                workInfo = "EventBreedBirdArea";
                break;
            case CharacterState.EventBreedGiraffe_Work:
            case CharacterState.EventBreedGiraffe_Init:
                workInfo = "EventBreedGiraffe";
                break;
            case CharacterState.EventBreedRyugufish_Work:
            case CharacterState.EventBreedRyugufish_Init:
                workInfo = "EventBreedRyugufish";
                break;
            case CharacterState.EventBreedMoon16Rabbit_Work:
            case CharacterState.EventBreedMoon16Rabbit_Init:
                workInfo = "EventBreedMoon16Rabbit";
                break;
            case CharacterState.EventBreedHalloween16Table_Work:
            case CharacterState.EventBreedHalloween16Table_Init:
                workInfo = "EventBreedHalloween16Table";
                break;
            case CharacterState.EventBreedNameko_Work:
            case CharacterState.EventBreedNameko_Init:
                workInfo = "EventBreedNameko";
                break;
            case CharacterState.EventBreedHotSpring16Monkey_Work:
            case CharacterState.EventBreedHotSpring16Monkey_Init:
                workInfo = "EventBreedHotSpring16Monkey";
                break;
            case CharacterState.EventBreedPenguin_Work:
            case CharacterState.EventBreedPenguin_Init:
                workInfo = "EventBreedPenguin";
                break;
            case CharacterState.EventFacility_WelsatecShop_Work:
            case CharacterState.EventFacility_WelsatecShop_Init:
                workInfo = "EventFacility";
                break;
            default:
                // 種火超キャンペーン特殊処理
                if (CharacterState.FerInsectV2Start_Work <= state &&
                    state < CharacterState.Fer_BEGIN_ID)
                {
                    String ret = state.ToString();
                    if (ret.Contains("_Free"))
                    {
                        return null;
                    }
                    return state.ToString().
                        Replace("_Work",   String.Empty).
                        Replace("_Init",   String.Empty);
                }
                else
                {
                    return null;
                }
        }
        return workInfo;
    }

    private void AddToWorkInfo(Character chara, CharacterState state, object param, bool resumed)
    {
        var workingState = _CreateWorkInfo(state, param);
        if (workingState == null) return;
        var charaId = chara.m_NId;

        // キャラIDが別の作業で既に登録されていないかチェック
        foreach (var item in m_WorkInfoTable)
        {
            if (item.Value == charaId && item.Key != workingState && chara.State != CharacterState.Hide)
            {
                var errorCode = $"{chara.State}-{item.Key}-{workingState}";
                Native.TrackPageView("/Error/AlreadyWorked/" + errorCode);
            }
        }

        if (m_WorkInfoTable.ContainsKey(workingState))
        {
            // お客さん系の猫は登録済みのことがある
        }
        else
        {
            m_WorkInfoTable.Add(workingState, charaId);
        }

        if (m_CharaToWorkInfo.ContainsKey(chara)) { m_CharaToWorkInfo.Remove(chara); }
        m_CharaToWorkInfo.Add(chara, workingState);
    }

    private void RemoveFromWorkInfo(Character chara)
    {
        if (m_CharaToWorkInfo.ContainsKey(chara))
        {
            string workingState = m_CharaToWorkInfo[chara];
#if UNITY_EDITOR
            if (!m_WorkInfoTable.ContainsKey(workingState))
            {
                Debug.LogWarning("invalid working state..." + workingState);
            }
#endif
            m_WorkInfoTable.Remove(workingState);
            m_CharaToWorkInfo.Remove(chara);
            if (chara.State != CharacterState.Hide)
            {
                AutoSave.SaveWhenNextFrame(true);
            }
        }
    }

    private static void FixOverlapNID(Dictionary<string, int> workInfo, int total)
    {
        var items = new int[total];
        foreach (var id in workInfo.Values)
        {
            if (id < total) items[id]++;
        }

        bool isZeroRemain = false;
        bool notAssigned = false;
        var unpackets = new List<KeyValuePair<string, int>>();
        foreach (var item in workInfo)
        {
            var id = item.Value;
            if (id >= total || items[id] <= 1) continue;

            int notAssignedId = -1;
            for (int i = 0; i < total; i++)
            {
                if (items[i] <= 0)
                {
                    notAssignedId = i;
                    break;
                }
            }

            if (notAssignedId >= 0)
            {
                // 列挙中に辞書を書き換えないよう、リストに溜めて後で反映する
                unpackets.Add(new KeyValuePair<string, int>(item.Key, notAssignedId));
                items[id]--;
                items[notAssignedId]++;
                if (!isZeroRemain)
                {
                    isZeroRemain = true;
                    Native.TrackPageView("/Error/Undressing0");
                }
            }
            else if (!notAssigned)
            {
                notAssigned = true;
                Native.TrackPageView("/Error/Undressing1");
            }
        }

        foreach (var unpacket in unpackets)
        {
            workInfo[unpacket.Key] = unpacket.Value;
        }

        var checkValues = workInfo.Values.ToArray();
        for (int i = 0; i < checkValues.Length - 1; i++)
        {
            for (int j = i + 1; j < checkValues.Length; j++)
            {
                if (checkValues[i] == checkValues[j])
                {
                    Native.TrackPageView($"/Error/UndressingT-{checkValues[i]}-{total}");
                    i = checkValues.Length;
                    break;
                }
            }
        }
    }

    /*
     * オブジェクト化する内容
     * ニャンコが引数でうまく使えるのか。猫の引っ越しの中身もニャンコの読み込み直後に保存で使われるので
     * おかしな状態にならないか。
     */
    static public void Load(NyankoModel model)
    {
        // 働いているものとキャラIDの対応表
        sInstance.m_WorkInfoTable = new Dictionary<string, int>(model.workInfoTable);

        // 猫のオプション情報
        sInstance.m_Options = model.options;
        // 猫の名前
        sInstance.m_Names = model.nameList.names;
        // 引っ越し済み猫の数
        m_movedNum = model.movedNum;
        // 引っ越し中
        List<int> tempMovingList = model.movingList;
        if (tempMovingList.Count > 0)
        {
            List<Option> newList = new List<Option>();
            List<string> newNames = new List<string>();
            int reIndex = 0;
            for (int i = 0; i < model.options.Length; i++)
            {
                bool isMoving = tempMovingList.Contains(i);
                if (isMoving)
                {
                    List<string> upStrs = new List<string>();
                    foreach (string key in sInstance.m_WorkInfoTable.Keys)
                    {
                        if (sInstance.m_WorkInfoTable[key] > reIndex)
                        {
                            upStrs.Add(key);
                        }
                    }
                    for (int j = 0; j < upStrs.Count; j++)
                    {
                        sInstance.m_WorkInfoTable[upStrs[j]] -= 1;
                    }
                }
                else
                {
                    newList.Add(model.options[i]);
                    newNames.Add(i < sInstance.m_Names.Length ? sInstance.m_Names[i] : null);
                    reIndex++;
                }
            }
            sInstance.m_Options = newList.ToArray();
            sInstance.m_Names = newNames.ToArray();
        }
        // 猫のIDの重複を消滅し、詰めます
        FixOverlapNID(sInstance.m_WorkInfoTable, model.total);
    }

    int _GetCharaId(CharacterState state, object param)
    {
        var workingState = _CreateWorkInfo(state, param);
        if (workingState == null)
        {
            Debug.LogError("Invalid NyankoModel.WorkInfo : " + state.ToString());
            return -1;
        }

        if (m_WorkInfoTable.ContainsKey(workingState))
        {
            return m_WorkInfoTable[workingState];
        }
        Debug.LogError("Not found info in WorkInfoTable : " + state.ToString());
        return -1;
    }

    public void _LoadAccessory(Character chara, CharacterAccessoryManager accessoryManager)
    {
        int id = chara.m_NId;
        if (id < 0) { Debug.LogError("@@@ Invalid nyanko id " + id); }
        if (m_Options == null || m_Options.Length <= id || m_Options[id] == null)
        {
            Debug.Log("@@@ No option");
            return;
        }
        if (m_Options[id].ac == null)
        {
            Debug.LogError("@@@ Invalid save data. Nyanko id is " + id);
            return;
        }

        for (int i = 0; i < m_Options[id].ac.Count(); ++i)
        {
            ItemList itemId = (ItemList)(m_Options[id].ac[i] + AccessoryUtil.BEGIN_ITEM_ID);
            accessoryManager.SetWearAccessory(itemId.ToString());
        }
    }

    public static bool IsFree(Character chara)
    {
        return sInstance._IsFree(chara);
    }

    bool _IsFree(Character chara)
    {
        return chara.transform.parent == m_FreeBox;
    }

    public List<Character> GetFreeCat()
    {
        if (m_FreeBox == null)
        {
            return null;
        }

        List<Character> freeCats = new List<Character>();
        foreach (Character chara in m_FreeBox.gameObject.GetComponentsInChildren<Character>())
        {
            freeCats.Add(chara);
        }
        return freeCats;

    }

    static public void Register(Character character)
    {
        m_Cats.Add(character);
    }

    static public void Unregister(Character character)
    {
        m_Cats.Remove(character);
    }

    static public void GetFreeCat(List<Character> freeCats)
    {
        freeCats.Clear();
        var parent = sInstance.m_FreeBox;
        var cats = m_Cats;
        for (int i = 0, n = cats.Count; i < n; ++i)
        {
            Character cat = cats[i];
            if (cat != null && cat.transform.parent == parent)
            {
                freeCats.Add(cat);
            }
        }
    }

    static public Transform GetFreeBox()
    {
        return sInstance.m_FreeBox;
    }
}
