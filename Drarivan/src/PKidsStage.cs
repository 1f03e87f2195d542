/*
 * Runs a stage decoration that gathers characters into performers and an audience, holds a show,
 * then sends the audience away before picking the next show. A coroutine started in Start drives
 * each cycle. It summons characters and waits until the drawn Performance has its full cast, all
 * in a waiting state. It then starts the show and watches until the show ends or the audience
 * leaves, cheers, and sometimes calls an encore. Characters join through AssignPerformer and
 * AssignVisitor and leave through ReleasePerformer and ReleaseVisitor, which keep performer
 * indices contiguous and map each visitor to a slot in the current seating layout. nextPerformance
 * caps how many performers may join, while nowPerformance is non-null only during a show and
 * governs micstands, singers, BGM and whether seating may shrink.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class PKidsStage : DecopartsManager
{
    [SerializeField]
    private Vector3 lookPoint;
    [SerializeField]
    private Vector3 visitorsCenter;

    [SerializeField]
    public Vector3[] entryPoints;
    /// <summary>
    /// Seating layouts: _ResizeVisitor steps forward through this array while the current entry has
    /// no spare wait point, and steps back between shows while the previous entry still fits
    /// everyone.
    /// </summary>
    [SerializeField]
    public VisitorDefine[] visitorDefines;
    [SerializeField]
    public Vector3[] performerWaitingPoint;
    [SerializeField]
    public Vector3[] perfomerInRoute;
    [SerializeField]
    public Vector3[] perfomerOutRoute;
    [SerializeField]
    public Vector3[] perfomerLastPoint;
    [SerializeField]
    public Vector3[] perfomerRepeatRoute;

    /// <summary>
    /// Awake replaces each entry with the child named "micstand" plus its array position, so only
    /// the length set here is used.
    /// </summary>
    [SerializeField]
    public GameObject[] micstands; // 並ぶ順

    [SerializeField]
    public Vector3 micstandOffset;

    [SerializeField]
    public GameObject[] lightObjects; // ライトオブジェクト
    [SerializeField]
    public float lightUpFrequency;

    [System.Serializable]
    public class VisitorDefine
    {
        public Vector3[] waitPoints;
        /// <summary>
        /// Filled by _ResetPoints from waitPoints in game space; not serialized, so it is rebuilt
        /// at runtime.
        /// </summary>
        [System.NonSerialized]
        [HideInInspector]
        public Vector3[] waitPointsOnGame;
    }

    [SerializeField]
    public float minVisitorActionInterval = 3f;
    [SerializeField]
    public float maxVisitorActionInterval = 5f;
    /// <summary>
    /// Upper bound on registered visitors, checked by AssignVisitor, the summons and the layout
    /// growth loop.
    /// </summary>
    [SerializeField]
    private int maxVisitor = 28;
    /// <summary>
    /// Seconds between extra performer summons while the routine waits for the cast to fill.
    /// </summary>
    [SerializeField]
    private float summonPerfoermerInterval = 1f;

    public class Performer
    {
        public CharacterState_Decoparts_PKidsStagePerfomer state;
        public Character chara;
        /// <summary>
        /// Position in the performers list; ReleasePerformer renumbers so it stays 0 to Count-1,
        /// and it selects the entry in startPoint, performerWaitingPoint, micstands and singer.
        /// </summary>
        public int index;
    }
    /// <summary>
    /// Registered performers in join order.
    /// </summary>
    private List<Performer> performers = new List<Performer>();

    public class PerformerParam
    {
        public Vector3 point;
    }

    /// <summary>
    /// Unoccupied seat slots. Together with visitorList it holds one node per wait point of the
    /// current layout, and a node is removed from one list before being added to the other because
    /// a LinkedListNode can belong to only one list.
    /// </summary>
    private LinkedList<Visitor> freeVisitorList = new LinkedList<Visitor>();
    private LinkedList<Visitor> visitorList = new LinkedList<Visitor>();

    public class Visitor
    {
        /// <summary>
        /// Kept so ReleaseVisitor can move this visitor between lists without searching.
        /// </summary>
        public LinkedListNode<Visitor> node;
        /// <summary>
        /// Slot number into the current layout's waitPointsOnGame, read by GetVisitorPosition.
        /// </summary>
        public int index;
        public Character chara;

        public CharacterState_Decoparts_PKidsStage state;
    }

    private class VisitorCompare : Comparer<Visitor>
    {
        public override int Compare(Visitor x, Visitor y)
        {
            // Orders ascending by slot number; slot numbers are small non-negative counts.
            return x.index - y.index;
        }
    }

    [System.Serializable]
    public class RoutineParam
    {
        public Visitor visitor;
    }

    public enum VisitorAction
    {
        None,
        Glad,
        AngryOrHeartBroken,
    }

    public override Vector3[] GetEntryPoints() { return RevisionTurn(entryPoints); }
    public override bool IsBusy() { return false; }
    public override bool IsAllBusy() { return false; }
    public override bool IsPlayingAnimation() { return false; }

    public override bool IsBusyByEntryPoint(int entryPointIndex)
    {
        return false;
    }

    public override bool IsAnimationEnable()
    {
        // Animations are allowed only while no performer is registered.
        return this.performers.Count <= 0;
    }

    [System.Serializable]
    public class Performance
    {
        public string name;
        public Vector3[] startPoint;
        public int loopCount;

        public List<PerformerAction> firstActions;
        public List<PerformerAction> loopActions;
        public List<PerformerAction> lastActions;
        public List<PerformerAction> singerFirstActions;
        public List<PerformerAction> singerLoopActions;
        public List<PerformerAction> singerLastActions;

        public bool enabledBgm;
        public SoundManager.SE playBGM;


        // 歌う事ができる
        public bool[] singer;
        /// <summary>
        /// Both this and singer are indexed by performer index and bounds-checked before use by
        /// SetActiveMicstand and IsSinger.
        /// </summary>
        public bool[] micstandEnable;
    }

    [System.Serializable]
    public class PerformerAction : System.ICloneable
    {
        public CharaAnime anime;
        public bool left;
        public int loopCount = 1;

        public object Clone()
        {
            // MemberwiseClone copies fields one by one, so reference-typed fields are shared with
            // the original.
            return this.MemberwiseClone();
        }
    }

    [SerializeField]
    public Performance[] performances;

    /// <summary>
    /// Shuffle bag: selectedPerformance is the position of the next entry to hand out.
    /// </summary>
    private List<Performance> shufflePerfomances;
    private int selectedPerformance;

    /// <summary>
    /// The show the cast is being gathered for; its startPoint length limits AssignPerformer and
    /// the summons.
    /// </summary>
    private Performance nextPerformance;

    /// <summary>
    /// The running show, null between shows.
    /// </summary>
    private Performance nowPerformance;
    public bool EntryPerformer;

    protected override void Awake()
    {
        base.Awake();

        // Caches game-space points before anything asks for positions.
        this._ResetPoints();

        this.shufflePerfomances = new List<Performance>(this.performances);
        // Placing the cursor past the end makes the first _GetRandomPerformance call shuffle.
        this.selectedPerformance = this.shufflePerfomances.Count;



        for(int i = 0; i < this.micstands.Length; ++i)
        {
            Transform tr = this.transform.FindChild("micstand" + i);
            this.micstands[i] = tr.gameObject;
            // Zero scale marks a stand as hidden; the micstand methods read visibility from
            // localScale.x.
            tr.localScale = Vector3.zero;
        }

        for(int i = 0; i < this.performances.Length; ++i)
        {
            // Preloads each performance's BGM sound.
            this.SoundDelayLoad(this.performances[i].playBGM);
        }
    }

    protected override void OnChangePosition()
    {
        this._ResetPoints();
    }

    protected override void OnChangeTurn()
    {
        this._ResetPoints();
    }

    private void _ResetPoints()
    {
        foreach(VisitorDefine define in this.visitorDefines)
        {
            Vector3[] sourcePoints = define.waitPoints;

            // The cached array is reused and only reallocated when missing or shorter than the
            // source, so it may be longer than waitPoints.
            if(define.waitPointsOnGame == null || define.waitPointsOnGame.Length < sourcePoints.Length)
                define.waitPointsOnGame = new Vector3[sourcePoints.Length];
            Vector3[] distPoints = define.waitPointsOnGame;

            for(int i = 0; i < sourcePoints.Length; ++i)
            {
                Vector3 point = sourcePoints[i];
                // z is raised by 0.3 times y before transforming, so a point with y 2 and z 1 gets
                // z 1.6.
                point.z += point.y * 0.3f;

                distPoints[i] = this.TransformPoint(point);
            }
        }

        // Look point and audience centre are cached in the same pass, so they also follow position
        // and turn changes.
        this.lookPointOnGame = this.TransformPoint(this.lookPoint);
        this.visitorCenterOnGame = this.TransformPoint(this.visitorsCenter);
    }

    private Vector3 lookPointOnGame;
    private Vector3 visitorCenterOnGame;

    public Vector3 GetLookPoint()
    {
        return this.lookPointOnGame;
    }

    public int GetVisitors()
    {
        return this.visitorList.Count;
    }

    public List<Performer> GetPerformers()
    {
        return this.performers;
    }

    public bool ExistVisitor()
    {
        return this.visitorList.Count > 0;
    }

    private int visitorDefineIndex;

    public Vector3 GetVisitorCenter()
    {
        return this.visitorCenterOnGame;
    }

    [SerializeField]
    protected List<SoundManager.SE> m_TapSE;
    public override void TapAction()
    {
        // Integer Random.Range excludes the upper bound, so any entry of m_TapSE can be picked.
        int rand = Random.Range(0, this.m_TapSE.Count);
        SoundManager.GetInstance().Play(this.m_TapSE[rand]);
    }

    [SerializeField]
    protected List<SoundManager.SE> m_ActionSE;
    public void PlayActionSE()
    {
        int rand = Random.Range(0, this.m_ActionSE.Count);
        // The action sound plays only while the renderer is visible to a camera.
        if(this.m_Renderer != null && this.m_Renderer.isVisible)
        {
            SoundManager.GetInstance().Play(this.m_ActionSE[rand]);
        }
    }

    [SerializeField]
    private Renderer m_Renderer;

    void Start()
    {
        this.StartCoroutine(_Routine());
    }

    public GameObject SetActiveMicstand(Performer performer)
    {
        int performerIndex = performer.index;
        // Returns null when the performer's index has no micstand or, during a show, no
        // micstandEnable entry.
        if (this.micstands.Length <= performerIndex || (this.nowPerformance != null && this.nowPerformance.micstandEnable.Length <= performerIndex))
            return null;
        GameObject micstand = this.micstands[performerIndex];

        // 表示状態の変更
        bool enabled = (this.nowPerformance != null && this.nowPerformance.micstandEnable[performerIndex]);
        // A scale above 0.01 counts as shown, matching the zero scale Awake gives hidden stands;
        // outside a show the stand counts as disabled.
        bool isVisible = (micstand.transform.localScale.x > 0.01f);
        if (isVisible == enabled)
            return micstand;

        // A hidden stand that should show is moved to the performer's start point plus
        // micstandOffset, corrected for turn, and animated in; a visible but disabled stand is
        // returned unchanged.
        if (enabled)
        {
            micstand.transform.localPosition = this.RevisionTurn(this.nowPerformance.startPoint[performerIndex] + this.micstandOffset);
            micstand.GetComponent<Animation>().Play("MicstandShow");
        }
        return micstand;
    }

    public void SetInactiveMicstand(GameObject micstand)
    {
        if (micstand == null)
            return;
        // 表示状態の変更
        Animation animation = micstand.GetComponent<Animation>();
        bool isPlaying = animation.IsPlaying("MicstandShow");
        // A stand whose show animation is still running counts as visible even while its scale is
        // near zero, so the hide animation still plays over it.
        bool isVisible = (micstand.transform.localScale.x > 0.01f) || isPlaying;
        if (isVisible)
        {
            animation.Play("MicstandHide");
        }
    }

    public void SetActiveLightObject()
    {
        foreach(var l in this.lightObjects)
        {
            l.SetActive(true);
        }
    }

    public void SetInactiveLightObject()
    {
        foreach (var l in this.lightObjects)
        {
            l.SetActive(false);
        }
    }

    /// <summary>
    /// Each pass of the outer loop is one show; goto L_PERFORM_CHECK restarts the pass from the top
    /// with a freshly drawn performance whenever the stage empties.
    /// </summary>
    private IEnumerator _Routine()
    {
        // Drawn first so nextPerformance is set before any AssignPerformer call can succeed.
        Performance performance = this._SetNextPerformance();

    L_PERFORM_CHECK:
        while (true)
        {
            // Nothing proceeds until objManager exists and reports IsFixed.
            while (this.objManager == null || !this.objManager.IsFixed())
            {
                yield return null;
            }

            // Idles until at least one visitor or performer is registered.
            while (this.visitorList.Count == 0 && this.performers.Count == 0)
            {
                yield return null;
            }

            // Gathering phase: repeats until the performer count reaches the show's startPoint
            // length and every performer is in the Wait state.
            while (
                this.performers.Count < performance.startPoint.Length
                || !this._IsAllWait())
            {
                // If everyone has left while gathering, a new show is drawn and the cycle
                // restarts.
                if (this.visitorList.Count == 0 && this.performers.Count == 0)
                {
                    performance = this._SetNextPerformance();
                    goto L_PERFORM_CHECK;
                }

                // 3人呼ぶ
                float summonInterval = 0f;
                // Three summons two seconds apart; each summon returns early once the cast is
                // full.
                for (int i = 0; i < 3; ++i)
                {
                    _SummonPerformer();

                    yield return new WaitForSeconds(2f);
                }

                // キャットを呼び始める
                this._SummonVisitor();

                // キャラを集めながらトラブル対応
                while (
                    this.performers.Count < performance.startPoint.Length
                    || !this._IsAllWait()
                    )
                {
                    if (this.visitorList.Count == 0 && this.performers.Count == 0)
                    {
                        performance = this._SetNextPerformance();
                        goto L_PERFORM_CHECK;
                    }

                    // Frame time accumulates and a summon fires each time it passes the interval.
                    // The interval is subtracted rather than reset, so with an interval of 1 and
                    // 1.02 accumulated, a summon fires and 0.02 carries over.
                    if (summonInterval > this.summonPerfoermerInterval)
                    {
                        _SummonPerformer();
                        summonInterval -= this.summonPerfoermerInterval;
                    }
                    summonInterval += Time.deltaTime;
                    yield return null;
                }

                // 会場にいるお客さんが完了するのをまつ
                float wait = 8f;
                // Waits while GetGotoDecopartsChara reports characters still on their way, giving
                // up after 8 seconds.
                while (this.GetGotoDecopartsChara() > 0 && wait > 0)
                {
                    wait -= Time.deltaTime;
                    yield return null;
                }
            }

            // 次の開催分
            this.nextPerformance = null;
            // From here AssignPerformer refuses new performers and _ResizeVisitor stops shrinking
            // the seating.
            this.nowPerformance = performance;


            // 開催開始
            this._StartPerformance(performance);

            // 観客を呼びなおし＆Animation開始
            this._SummonVisitor();


            CharacterState_Decoparts_PKidsStagePerfomer.ap performanceState = CharacterState_Decoparts_PKidsStagePerfomer.ap.NowPerformance;
            // A snapshot of the states, so the exit wait below still covers every performer of
            // this show even if some are released from performers meanwhile.
            List<CharacterState_Decoparts_PKidsStagePerfomer> performerStates = this.performers.Select(
                performer => performer.state)
                .ToList();

            // Recorded at the start so a show begun with no audience is not aborted for having
            // none; only an audience that was present and then all left aborts it.
            bool existVisitor = this.visitorList.Count > 0;

            // _IsAll tests with a bitwise AND, so the loop lasts while every performer's state
            // shares a bit with NowPerformance, and ends at once if the performer list is empty.
            while (this._IsAll(performanceState))
            {
                if(existVisitor && visitorList.Count == 0)
                {
                    // 客が全員いなくなったら終了
                    this._AbortPerformance();
                    break;
                }
                yield return null;
            }

            // 拍手すると以下の画面に切り替わる
            bool encore = Random.Range(0, 100) < 70;
            // Random.Range(0, 100) yields 0 to 99, so 70 of the 100 values give an encore.
            if (encore)
            {
                _EncorePerformer();
            }
            //拍手するから待つ必要ないよね
            if (!this.IsPerformerAbort() && this.objManager.IsFixed())
            {
                // Cheering lasts 6 to 8 seconds and stops early if objManager stops being fixed;
                // each frame tries a cheer voice and tells visitors to act Glad with a 0.5 period.
                float gladTime = Random.Range(6f, 8f);
                for (float t = 0; t < gladTime && this.objManager.IsFixed(); t += Time.deltaTime)
                {
                    this.PlayCheerSE();
                    this.ActionVisitor(VisitorAction.Glad, 0.5f);
                    yield return null;
                }
            }

            // Without an encore every visitor is told to quit and the routine waits until every
            // performer of this show reports QuitState; with an encore the visitors are not sent
            // away here.
            if (!encore)
            {
                this._ExitVisitor();

                // Stateが変わるのを待つ
                while (!performerStates.All(state => state.QuitState))
                {
                    yield return null;
                }
            }

            // Clearing nowPerformance before drawing the next show reopens AssignPerformer for the
            // new cast.
            this.nowPerformance = null;
            performance = this._SetNextPerformance();
        }
    }

    private Performance _SetNextPerformance()
    {
        // Stores the draw as nextPerformance and returns the same value.
        return this.nextPerformance = this._GetRandomPerformance();
    }

    public void PlayStageBGM()
    {
        // Lights and BGM change only when the running show enables BGM.
        if(this.nowPerformance == null || !this.nowPerformance.enabledBgm)
        {
            return;
        }

        this.SetActiveLightObject();
        // Assigns the inherited bgm field that PlayBGM then uses.
        this.bgm = this.nowPerformance.playBGM;
        this.PlayBGM(true);
    }

    public void StopStageBGM()
    {
        if (this.nowPerformance == null || !this.nowPerformance.enabledBgm)
        {
            return;
        }

        this.SetInactiveLightObject();
        this.StopBGM();
    }

    public void PlayCheerSE()
    {
        // No cheer while the object is not fixed or the audience is empty.
        if (!this.objManager.IsFixed() || this.visitorList.Count == 0)
            return;
        SoundManager.SE[] seList = {
                SoundManager.SE.CatVoice1,
                SoundManager.SE.CatVoice2,
                SoundManager.SE.CatVoice3,
                SoundManager.SE.CatVoice4,
                SoundManager.SE.CatVoice5
            };
        SoundManager.SE se = seList[Random.Range(0, seList.Length)];
        SoundManager instance = SoundManager.GetInstance();
        // Called every frame while cheering, so a voice that is already playing is not restarted.
        if(!instance.IsPlayingSE(se))
            instance.Play(se);
    }

    /// <summary>
    /// パフォーマンスリストを返却
    /// リストがなくなれば、入れ替え
    /// </summary>
    private Performance _GetRandomPerformance()
    {
        // Each performance is handed out once per pass through the list; when the cursor runs off
        // the end the list is reshuffled and restarts at 0.
        if(this.shufflePerfomances.Count <= this.selectedPerformance)
        {
            ArrayUtility_.Shuffle(this.shufflePerfomances);

            this.selectedPerformance = 0;
        }
        return this.shufflePerfomances[this.selectedPerformance++];
    }

    public bool NowPerformance
    {
        get { return this.nowPerformance != null; }
    }

    private void _EncorePerformer()
    {
        foreach(var performer in this.performers)
        {
            performer.state.Encore();
        }
    }

    public Performer AssignPerformer(Character chara, CharacterState_Decoparts_PKidsStagePerfomer state)
    {
        // No joining during a running show, and none when no show is drawn or the drawn show's
        // start points are all taken.
        if (this.nowPerformance != null)
            return null;

        // マイクスタンドが人数を満たしていない
        if (this.nextPerformance == null || this.nextPerformance.startPoint.Length <= this.performers.Count)
            return null;

        Performer result = new Performer();
        result.state = state;
        result.chara = chara;
        // The new performer takes the next index, equal to the count before adding.
        result.index = this.performers.Count;

        this.performers.Add(result);
        return result;
    }

    public void NotifyLeave(CharacterState_Decoparts_PKidsStagePerfomer state)
    {
        // Tells every other performer that this state is leaving; the leaving one is skipped.
        foreach (var performer in this.performers)
        {
            if(performer.state != state)
            {
                performer.state.NotifyLeave(state);
            }
        }
    }

    public void ReleasePerformer(Performer performer)
    {
        // Indices are renumbered after removal: with performers at 0, 1 and 2, releasing 1 moves
        // the last one to index 1, and from then on it uses the index-1 entries.
        this.performers.Remove(performer);
        for(int i = 0; i < this.performers.Count; ++i)
        {
            // インデックスを再設定
            this.performers[i].index = i;
        }
    }

    private void _StartPerformance(Performance performance)
    {
        foreach (var performer in this.performers)
        {
            performer.state.StartPerformance(performance);
        }

        this.EntryPerformer = true;
    }

    private void _AbortPerformance()
    {
        foreach (var performer in this.performers)
        {
            // IsPerformerAbort reports this flag while a show is running.
            performer.state.AbortPerformance = true;
        }
    }

    public bool IsPerformerAbort()
    {
        return this.nowPerformance != null && this.performers.Any(
            perfoermer => perfoermer.state.AbortPerformance);
    }

    public bool IsAllStandby()
    {
        return this._IsAll(CharacterState_Decoparts_PKidsStagePerfomer.ap.StandBy);
    }

    private bool _IsAllWait()
    {
        return this._IsAll(CharacterState_Decoparts_PKidsStagePerfomer.ap.Wait);
    }

    private bool _Any(CharacterState_Decoparts_PKidsStagePerfomer.ap state)
    {
        // An empty performer list gives false.
        if(this.performers.Count == 0)
            return false;
        return this.performers.Any(
            performer => performer.state.PerformerState == state);
    }

    private bool _IsAll(CharacterState_Decoparts_PKidsStagePerfomer.ap state)
    {
        // An empty list gives false, so the routine's waits treat an empty stage as not ready.
        if (this.performers.Count == 0)
            return false;
        return this.performers.All(
            performer => (performer.state.PerformerState & state) != 0);
    }

    public Vector3 GetPerformerWaitPoint(Performer performer)
    {
        // Converts the waiting point to game space with TransformPoint.
        return this.TransformPoint(this.performerWaitingPoint[performer.index]);
    }

    public bool FullPerformer(Performer performer)
    {
        if(this.nextPerformance == null)
            return false;

        // True when the performer's index is past the drawn show's seat count, for example index 3
        // with three start points.
        return this.nextPerformance.startPoint.Length <= performer.index;
    }

    public bool IsSinger(Performer performer)
    {
        if(this.nowPerformance == null || this.nowPerformance.singer == null || this.nowPerformance.singer.Length <= performer.index)
            return false;

        return this.nowPerformance.singer[performer.index];
    }

    private void ActionVisitor(VisitorAction action, float period)
    {
        // One start time derived from period is shared by all visitors; visitors without a state
        // are skipped.
        long startTime = GameController.GetAfterTime(period);
        foreach(var visitor in this.visitorList)
        {
            if(visitor.state != null)
            {
                visitor.state.Action(action, startTime);
            }
        }
    }

    #region Visitor
    private LinkedListNode<Visitor> _CreateVisitor(int index)
    {
        Visitor result = new Visitor();
        result.index = index;
        // New slots start unoccupied, wrapped in their own node so they can move between lists.
        result.node = new LinkedListNode<Visitor>(result);
        return result.node;
    }

    /// <summary>
    /// visitorのインデックスを再設定
    /// </summary>
    private void _ResetVisitorIndex()
    {
        // Rebuilds the slots so the total number of nodes equals the current layout's wait point
        // count.
        int maxIndex = this.visitorDefines[this.visitorDefineIndex].waitPoints.Length;
        int now = this.visitorList.Count + this.freeVisitorList.Count;
        if (now == maxIndex)
            return;
        // With too few slots, new free slots are numbered upward from the current total and
        // existing slots keep their numbers; 2 visitors and 2 free slots against a 6-point layout
        // gain slots 4 and 5.
        if(now < maxIndex)
        {
            // 足りない
            for (int i = now; i < maxIndex; ++i)
            {
                this.freeVisitorList.AddLast(this._CreateVisitor(i));
            }
        }
        else
        {
            // 多すぎる
            Visitor[] visitors = new Visitor[this.visitorList.Count];
            int j = 0;
            foreach (Visitor visitor in this.visitorList)
                visitors[j++] = visitor;

            // インデックスを解析してソート
            System.Array.Sort(visitors, new VisitorCompare());

            // インデックスを付け替え
            for (int i = 0; i < visitors.Length; ++i)
            {
                visitors[i].index = i;
            }

            // 空白をすべて外す
            this.freeVisitorList.Clear();

            for (int i = visitors.Length; i < maxIndex; ++i)
            {
                this.freeVisitorList.AddLast(this._CreateVisitor(i));
            }
        }
    }

    public Visitor AssignVisitor(Character chara, CharacterState_Decoparts_PKidsStage state)
    {
        // Returns null once maxVisitor visitors are registered.
        int listCount = this.visitorList.Count;

        // 数が多すぎます
        if (this.maxVisitor <= listCount)
            return null;

        // The first visitor resets seating to the first layout and rebuilds the slots.
        if (listCount == 0)
        {
            this.visitorDefineIndex = 0;
            this._ResetVisitorIndex();
        }
        else
        {
            // Otherwise the layout may grow before a slot is taken.
            this._ResizeVisitor();
        }

        // Takes the first free slot and moves its node to visitorList.
        LinkedListNode<Visitor> node = this.freeVisitorList.First;
        this.freeVisitorList.RemoveFirst();
        this.visitorList.AddLast(node);
        node.Value.chara = chara;
        node.Value.state = state;
        return node.Value;
    }

    public void ReleaseVisitor(Visitor visitor)
    {
        if (visitor == null)
            return ;

        // Clears chara and state, then puts the slot at the end of the free list, after any other
        // free slots.
        LinkedListNode<Visitor> node = visitor.node;
        visitor.state = null;
        visitor.chara = null;
        this.visitorList.Remove(node);
        this.freeVisitorList.AddLast(node);
        this._ResizeVisitor();
    }

    private void _ResizeVisitor()
    {
        // Counts visitors at call time; in AssignVisitor this is before the new visitor is added.
        int listCount = this.visitorList.Count;
        int nowDefineIndex = this.visitorDefineIndex;

        // Shrinks only between shows, stepping back while the previous layout still has at least
        // as many points as visitors.
        if (this.nowPerformance == null)
        {
            while (this.visitorDefineIndex > 0 &&
                listCount <= this.visitorDefines[this.visitorDefineIndex - 1].waitPoints.Length)
            {
                // 待合室の数を減らす
                --this.visitorDefineIndex;
            }
        }

        // Steps forward while the current layout has no spare point, stopping at maxVisitor. With
        // layouts of 4 and 8 points and 4 visitors seated, it moves to the 8-point layout before a
        // fifth visitor takes a slot.
        while (
               this.visitorDefines[this.visitorDefineIndex].waitPoints.Length <= listCount
            && listCount < this.maxVisitor)
        {
            // 待合室を増やす
            ++this.visitorDefineIndex;
        }

        // Rebuilding after a layout change may renumber visitors, which moves their positions.
        if(nowDefineIndex != this.visitorDefineIndex)
        {
            // 待合室が変化したので、をすべてずらす
            this._ResetVisitorIndex();
        }
    }

    public void _ExitVisitor()
    {
        // Tells each registered visitor's state to quit.
        foreach (var visitor in this.visitorList)
        {
            visitor.state.Quit();
        }
    }

    public Vector3 GetVisitorPosition(Visitor visitor)
    {
        // Reads from the current layout, so the same index yields a different point after the
        // layout changes.
        return this.visitorDefines[this.visitorDefineIndex].waitPointsOnGame[visitor.index];
    }

    /// <summary>
    /// キャット取得
    /// </summary>
    private void _SummonVisitor()
    {
        // 客が満員なら呼ばない
        if (this.visitorList.Count >= this.maxVisitor)
            return;

        // Returns early when full. Otherwise passes 64 and the union of visitor and performer
        // characters to GetNearFreeWalkCat, and sends each character it returns toward the stage
        // with no goal point.
        Character[] charaList = CatController.GetNearFreeWalkCat(this.transform.localPosition, 64,
            this.visitorList.Select(visitor => visitor.chara)
            .Union(
                this.performers.Select(
                    performer => performer.chara))
            .ToArray(),
            true);


        foreach (var chara in charaList)
        {
            chara.ChangeState(CharacterState.GotoDecoparts, 
                new CharacterState_GotoDecoparts.Param(this.objManager));
        }
    }

    private void _SummonPerformer()
    {
        // Skips when the cast is full or objManager is missing or not fixed.
        if (this.IsMaxPerformer() || this.objManager == null || !this.objManager.IsFixed())
            return;

        // Integer Random.Range(2, 4) gives 2 or 3.
        Character[] charaList = CatController.GetNearFreeWalkCat(this.transform.localPosition,
            Random.Range(2, 4), 
            this.visitorList.Select(visitor => visitor.chara)
            .Union(
                this.performers.Select(
                    performer => performer.chara))
            .ToArray(),
            true);

        // If none are found and seats remain, the current visitors' characters become the
        // candidates.
        if(charaList.Length <= 0)
        {
            if (performers.Count >= this.nextPerformance.startPoint.Length)
                return;

            charaList = this.visitorList.Select(visitor => visitor.chara).ToArray();
            if (charaList.Length <= 0)
                return;
        }

        int count = performers.Count;
        // Fills only open seats: with 3 start points, 1 performer and 4 candidates, two go to
        // waiting points 1 and 2.
        int performerCount = Mathf.Max(0, Mathf.Min(charaList.Length, this.nextPerformance.startPoint.Length - count));
        // パフォーマーを呼ぶ
        for (int i = 0; i < performerCount; ++i)
        {
            Vector3 goalPoint = this.RevisionTurn(this.performerWaitingPoint[i + count]);
            charaList[i].ChangeState(CharacterState.GotoDecoparts,
                new CharacterState_GotoDecoparts.Param(this.objManager, goalPoint));
        }

        // Leftover candidates are sent as audience while seats remain below maxVisitor.
        if(visitorList.Count < maxVisitor)
        {
            for(int i = performerCount; i < charaList.Length; ++i)
            {
                charaList[i].ChangeState(CharacterState.GotoDecoparts,
                    new CharacterState_GotoDecoparts.Param(this.objManager));
            }
        }
    }

    private bool IsMaxPerformer()
    {
        // With no drawn show the cast counts as full.
        if(this.nextPerformance == null)
            return true;

        return this.performers.Count >= this.nextPerformance.startPoint.Length;
    }

    protected override Param IsUsable(Character chara)
    {
        if (this.IsAllBusy())
            return null;
        // Only characters with no state or already heading to a decoration qualify.
        if (chara.CurrentState != null && chara.CurrentState.State != CharacterState.GotoDecoparts)
            return null;
        // The character's offset from the stage, corrected for turn, is compared with points in
        // stage-local coordinates.
        Vector3 keyPoint = this.RevisionTurn(chara.transform.localPosition - this.transform.localPosition);

        // Performer waiting points are checked before entry points, so a character near both
        // becomes a performer.
        Vector3[][] keyPointList = new Vector3[][] {this.performerWaitingPoint, this.entryPoints };
        CharacterState[] stateList = { CharacterState.Decoparts_PKidsStagePerfomer, CharacterState.Decoparts_PKidsStage };

        for(int i = 0; i < keyPointList.Length; ++i)
        {
            if (keyPointList[i] == null)
                continue;

            foreach (Vector3 p in keyPointList[i])
            {
                // Compares squared distances, so no square root is needed.
                if ((p - keyPoint).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
                    continue;

                // PKidsStage用のパラメータで固定
                var param = new RoutineParam();
                // The RoutineParam is created with its visitor left unset.
                return this.CreateParam(stateList[i], param);
            }
        }

        return null;
    }
    #endregion
}
