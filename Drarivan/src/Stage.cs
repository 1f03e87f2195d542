/*
 * Runs a repeating show. A coroutine draws the next performance from a shuffled list and gathers
 * nearby cats as performers until every start point is filled and all wait. It then starts the
 * show, draws more cats in as audience, lets them cheer and, unless an encore is drawn, sends
 * everyone off. Performers keep dense indices that pick their start point, waiting point and mic
 * stand. Visitors are pooled nodes whose index picks a wait point in the layout that fits the
 * crowd.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ステージ: 演者を集めて演目を披露させ、近くの猫を観客として並ばせる
/// </summary>
public class Stage : DecopartsManager
{
    /// <summary>
    /// These are stage-relative points; _ResetPoints caches their TransformPoint forms for
    /// GetLookPoint and GetVisitorCenter.
    /// </summary>
    [SerializeField]
    private Vector3 lookPoint;
    [SerializeField]
    private Vector3 visitorsCenter;

    [SerializeField]
    public Vector3[] entryPoints;
    [SerializeField]
    public VisitorDefine[] visitorDefines;
    /// <summary>
    /// Indexed by Performer.index, and _SummonPerformer reads slots up to the next performance's
    /// start point count, so this needs at least that many items.
    /// </summary>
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
    /// Only the length is used from the inspector: Awake replaces each item with the child named
    /// micstand0, micstand1 and so on.
    /// </summary>
    [SerializeField]
    public GameObject[] micstands; // 並ぶ順

    [SerializeField]
    public Vector3 micstandOffset;

    [SerializeField]
    public GameObject[] lightObjects; // ライトオブジェクト

    /// <summary>
    /// One audience layout. _ResizeVisitor moves on to the next layout whenever the current one has
    /// no spare wait point, so later layouts need more points to make room.
    /// </summary>
    [System.Serializable]
    public class VisitorDefine
    {
        public Vector3[] waitPoints;
        /// <summary>
        /// Filled by _ResetPoints from waitPoints and not saved with the asset.
        /// </summary>
        [System.NonSerialized]
        [HideInInspector]
        public Vector3[] waitPointsOnGame;
    }

    [SerializeField]
    public float minVisitorActionInterval = 3f;
    [SerializeField]
    public float maxVisitorActionInterval = 5f;
    [SerializeField]
    private int maxVisitor = 28;
    [SerializeField]
    private float summonPerfoermerInterval = 1f;

    /// <summary>
    /// index is the performer's slot into the performance's startPoint, singer and micstandEnable
    /// arrays and into performerWaitingPoint and micstands. ReleasePerformer keeps these indices at
    /// 0..Count-1.
    /// </summary>
    public class Performer
    {
        public CharacterState_Decoparts_StagePerfomer state;
        public Character chara;
        public int index;
    }
    private List<Performer> performers = new List<Performer>();

    /// <summary>
    /// Visitor slots are pooled: a node moves between these two lists, and after _ResetVisitorIndex
    /// their combined count equals the current layout's wait point count.
    /// </summary>
    private LinkedList<Visitor> freeVisitorList = new LinkedList<Visitor>();
    private LinkedList<Visitor> visitorList = new LinkedList<Visitor>();

    public class Visitor
    {
        /// <summary>
        /// Keeping the node lets a visitor be moved between lists in constant time without a
        /// search.
        /// </summary>
        public LinkedListNode<Visitor> node;
        public int index;
        public Character chara;

        public CharacterState_Decoparts_Stage state;
    }

    private class VisitorCompare : Comparer<Visitor>
    {
        /// <summary>
        /// Orders visitors by ascending index, so renumbering keeps their relative order.
        /// </summary>
        public override int Compare(Visitor x, Visitor y)
        {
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

    /// <summary>
    /// Animations are enabled only while no performer is registered.
    /// </summary>
    public override bool IsAnimationEnable()
    {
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


        public bool[] singer;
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
            return this.MemberwiseClone();
        }
    }

    [SerializeField]
    public Performance[] performances;

    /// <summary>
    /// This is a shuffled list dealt in order, with selectedPerformance as the next position to
    /// draw. Awake sets it to the count, so the first draw shuffles.
    /// </summary>
    private List<Performance> shufflePerfomances;
    private int selectedPerformance;

    /// <summary>
    /// nextPerformance is the show being gathered for, and nowPerformance is the one playing.
    /// _Routine moves a show from the first to the second and clears it afterwards, so
    /// AssignPerformer only accepts cats between shows.
    /// </summary>
    private Performance nextPerformance;

    private Performance nowPerformance;
    public bool EntryPerformer;

    protected override void Awake()
    {
        base.Awake();

        this._ResetPoints();

        this.shufflePerfomances = new List<Performance>(this.performances);
        this.selectedPerformance = this.shufflePerfomances.Count;



        // Each stand starts hidden at scale zero, and later code treats a stand as visible once
        // its x scale exceeds 0.01.
        for(int i = 0; i < this.micstands.Length; ++i)
        {
            Transform tr = this.transform.FindChild("micstand" + i);
            this.micstands[i] = tr.gameObject;
            tr.localScale = Vector3.zero;
        }

        for(int i = 0; i < this.performances.Length; ++i)
        {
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

    /// <summary>
    /// Caches all stage points in TransformPoint form. It runs in Awake and after each position or
    /// turn change, so the getters return ready values. The wait point arrays are reused when long
    /// enough.
    /// </summary>
    private void _ResetPoints()
    {
        foreach(VisitorDefine define in this.visitorDefines)
        {
            Vector3[] sourcePoints = define.waitPoints;

            if(define.waitPointsOnGame == null || define.waitPointsOnGame.Length < sourcePoints.Length)
                define.waitPointsOnGame = new Vector3[sourcePoints.Length];
            Vector3[] distPoints = define.waitPointsOnGame;

            for(int i = 0; i < sourcePoints.Length; ++i)
            {
                Vector3 point = sourcePoints[i];
                // Each wait point's z is raised by 0.3 times its y before conversion; (1, 2, 0),
                // for example, becomes (1, 2, 0.6).
                point.z += point.y * 0.3f;

                distPoints[i] = this.TransformPoint(point);
            }
        }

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

    void Start()
    {
        this.StartCoroutine(_Routine());
    }

    /// <summary>
    /// Shows this performer's stand when the current performance enables it, placing it at the
    /// start point plus micstandOffset through RevisionTurn. It returns null when the index is
    /// outside micstands or micstandEnable. If visibility already matches, or the stand should be
    /// hidden but still shows, the stand is returned unchanged.
    /// </summary>
    public GameObject SetActiveMicstand(Performer performer)
    {
        int performerIndex = performer.index;
        if (this.micstands.Length <= performerIndex || (this.nowPerformance != null && this.nowPerformance.micstandEnable.Length <= performerIndex))
            return null;
        GameObject micstand = this.micstands[performerIndex];

        bool enabled = (this.nowPerformance != null && this.nowPerformance.micstandEnable[performerIndex]);
        bool isVisible = (micstand.transform.localScale.x > 0.01f);
        if (isVisible == enabled)
            return micstand;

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
        Animation animation = micstand.GetComponent<Animation>();
        bool isPlaying = animation.IsPlaying("MicstandShow");
        // A stand counts as visible while its show animation plays, since its scale may still be
        // near zero then.
        bool isVisible = (micstand.transform.localScale.x > 0.01f) || isPlaying;
        if (isVisible)
        {
            animation.Play("MicstandHide");
        }
    }

    public void SetLight(bool enable)
    {
        foreach (var l in this.lightObjects)
        {
            l.SetActive(enable);
        }
    }

    /// <summary>
    /// The stage loop, started once from Start. Each pass waits for the part to be fixed and for
    /// anyone to come, gathers performers, plays one performance and draws the next. A goto to
    /// L_PERFORM_CHECK restarts the pass from the top.
    /// </summary>
    private IEnumerator _Routine()
    {
        Performance performance = this._SetNextPerformance();

    L_PERFORM_CHECK:
        while (true)
        {
            while (this.objManager == null || !this.objManager.IsFixed())
            {
                yield return null;
            }

            // Idle until at least one visitor or performer is registered.
            while (this.visitorList.Count == 0 && this.performers.Count == 0)
            {
                yield return null;
            }

            while (
                this.performers.Count < performance.startPoint.Length
                || !this._IsAllWait())
            {
                // Everyone left while the cast was gathering, so another performance is drawn and
                // the pass starts over.
                if (this.visitorList.Count == 0 && this.performers.Count == 0)
                {
                    performance = this._SetNextPerformance();
                    goto L_PERFORM_CHECK;
                }

                float summonInterval = 0f;
                // Three summons two seconds apart come before the audience is called.
                for (int i = 0; i < 3; ++i)
                {
                    _SummonPerformer();

                    yield return new WaitForSeconds(2f);
                }

                this._SummonVisitor();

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

                    // summonInterval is the time since the last summon. Once it passes
                    // summonPerfoermerInterval, a summon is made and the interval subtracted; with
                    // a 1 s interval and 1.02 s elapsed, 0.02 s carries over.
                    if (summonInterval > this.summonPerfoermerInterval)
                    {
                        _SummonPerformer();
                        summonInterval -= this.summonPerfoermerInterval;
                    }
                    summonInterval += Time.deltaTime;
                    yield return null;
                }

                // Gives cats still heading here, as reported by GetGotoDecopartsChara, up to 8
                // seconds before the outer condition is tested again.
                float wait = 8f;
                while (this.GetGotoDecopartsChara() > 0 && wait > 0)
                {
                    wait -= Time.deltaTime;
                    yield return null;
                }
            }

            // The gathered show becomes the current one. With nextPerformance null,
            // AssignPerformer turns new cats away until the show ends.
            this.nextPerformance = null;
            this.nowPerformance = performance;


            this._StartPerformance(performance);

            this._SummonVisitor();


            // These are the bits that count as still performing; the loop below waits while every
            // performer has at least one of them.
            CharacterState_Decoparts_StagePerfomer.ar performanceState = CharacterState_Decoparts_StagePerfomer.ar.StartPerformance | CharacterState_Decoparts_StagePerfomer.ar.StandBy | CharacterState_Decoparts_StagePerfomer.ar.NowPerformance;
            // The states are snapshotted now, so the quit wait below covers these performers even
            // if some are released meanwhile.
            List<CharacterState_Decoparts_StagePerfomer> performerStates = this.performers.Select(
                performer => performer.state)
                .ToList();

            // An abort happens only if the show started with an audience and then lost all of it.
            bool existVisitor = this.visitorList.Count > 0;

            while (this._IsAll(performanceState))
            {
                if(existVisitor && visitorList.Count == 0)
                {
                    this._AbortPerformance();
                    break;
                }
                yield return null;
            }

            // Random.Range with ints excludes the upper bound, so 70 of the 100 values 0..99 give
            // an encore.
            bool encore = Random.Range(0, 100) < 70;
            if (encore)
            {
                _EncorePerformer();
            }
            // Visitors cheer for 6 to 8 seconds, voicing and receiving Glad every frame, and stop
            // early if the part stops being fixed.
            if (!this.IsPerformerAbort() && this.objManager.IsFixed())
            {
                float gladTime = Random.Range(6f, 8f);
                for (float t = 0; t < gladTime && this.objManager.IsFixed(); t += Time.deltaTime)
                {
                    this.PlayCheerSE();
                    this.ActionVisitor(VisitorAction.Glad, 0.5f);
                    yield return null;
                }
            }

            // Without an encore the audience is told to quit and the loop waits for every
            // snapshotted performer to reach QuitState. With an encore no quit is sent here.
            if (!encore)
            {
                this._ExitVisitor();

                while (!performerStates.All(state => state.QuitState))
                {
                    yield return null;
                }
            }

            this.nowPerformance = null;
            performance = this._SetNextPerformance();
        }
    }

    /// <summary>
    /// Draws the next show and stores it as nextPerformance, which AssignPerformer and
    /// _SummonPerformer size the cast against.
    /// </summary>
    private Performance _SetNextPerformance()
    {
        return this.nextPerformance = this._GetRandomPerformance();
    }

    public void PlayStageBGM()
    {
        // Only performances with enabledBgm touch the lights and music; the others leave both as
        // they are.
        if(this.nowPerformance == null || !this.nowPerformance.enabledBgm)
        {
            return;
        }

        this.SetLight(true);
        this.bgm = this.nowPerformance.playBGM;
        this.PlayBGM(true);
    }

    public void StopStageBGM()
    {
        if (this.nowPerformance == null || !this.nowPerformance.enabledBgm)
        {
            return;
        }

        this.SetLight(false);
        this.StopBGM();
    }

    public void PlayCheerSE()
    {
        if (!this.objManager.IsFixed() || this.visitorList.Count == 0)
            return;
        SoundManager.SE[] seList = {
                SoundManager.SE.CatVoice1,
                SoundManager.SE.CatVoice2,
                SoundManager.SE.CatVoice3,
                SoundManager.SE.CatVoice4,
                SoundManager.SE.CatVoice5
            };
        // Picks one of five cat voices at random, and a voice that is already playing is not
        // restarted.
        SoundManager.SE se = seList[Random.Range(0, seList.Length)];
        SoundManager instance = SoundManager.GetInstance();
        if(!instance.IsPlayingSE(se))
            instance.Play(se);
    }

    private Performance _GetRandomPerformance()
    {
        // Each performance is dealt once per round. After the last one the list is reshuffled with
        // ArrayUtility_.Shuffle and dealing restarts at 0, so with three performances calls four
        // to six draw a fresh order.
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

    public Performer AssignPerformer(Character chara, CharacterState_Decoparts_StagePerfomer state)
    {
        // Registers a cat only between shows and while the next performance has a free start
        // point. Its index is the current count, so the third performer gets 2.
        if (this.nowPerformance != null)
            return null;

        if (this.nextPerformance == null || this.nextPerformance.startPoint.Length <= this.performers.Count)
            return null;

        Performer result = new Performer();
        result.state = state;
        result.chara = chara;
        result.index = this.performers.Count;

        this.performers.Add(result);
        return result;
    }

    public void NotifyLeave(CharacterState_Decoparts_StagePerfomer state)
    {
        foreach (var performer in this.performers)
        {
            // Every performer except the one leaving is told.
            if(performer.state != state)
            {
                performer.state.NotifyLeave(state);
            }
        }
    }

    public void ReleasePerformer(Performer performer)
    {
        // The rest are renumbered so indices stay 0..Count-1. A performer after the removed one
        // moves down a slot, and so to another waiting point and stand.
        this.performers.Remove(performer);
        for(int i = 0; i < this.performers.Count; ++i)
        {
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
            performer.state.AbortPerformance = true;
        }
    }

    public bool IsPerformerAbort()
    {
        // This is true only during a show when some performer's state has AbortPerformance set.
        return this.nowPerformance != null && this.performers.Any(
            perfoermer => perfoermer.state.AbortPerformance);
    }

    public bool IsAllStandby()
    {
        return this._IsAll(CharacterState_Decoparts_StagePerfomer.ar.StandBy | CharacterState_Decoparts_StagePerfomer.ar.NowPerformance);
    }

    private bool _IsAllWait()
    {
        return this._IsAll(CharacterState_Decoparts_StagePerfomer.ar.Wait);
    }

    private bool _IsAll(CharacterState_Decoparts_StagePerfomer.ar state)
    {
        // With no performers this returns false, so the waits in _Routine do not pass on an empty
        // stage. Otherwise each performer's PerformerState must share a bit with state.
        if (this.performers.Count == 0)
            return false;
        return this.performers.All(
            performer => (performer.state.PerformerState & state) != 0);
    }

    public Vector3 GetPerformerWaitPoint(Performer performer)
    {
        return this.TransformPoint(this.performerWaitingPoint[performer.index]);
    }

    public bool FullPerformer(Performer performer)
    {
        if(this.nextPerformance == null)
            return false;

        // This is true when this performer's index lies beyond the next performance's start
        // points, meaning the cast is full without it.
        return this.nextPerformance.startPoint.Length <= performer.index;
    }

    public bool IsSinger(Performer performer)
    {
        // Returns false outside a show, or when singer is missing or too short for this index.
        if(this.nowPerformance == null || this.nowPerformance.singer == null || this.nowPerformance.singer.Length <= performer.index)
            return false;

        return this.nowPerformance.singer[performer.index];
    }

    private void ActionVisitor(VisitorAction action, float period)
    {
        // Every visitor gets the same start time, period seconds ahead by
        // GameController.GetAfterTime; visitors whose state is null are skipped.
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
        result.node = new LinkedListNode<Visitor>(result);
        return result.node;
    }

    /// <summary>
    /// Matches the pool to the current layout's wait point count. When growing, new free visitors
    /// take the next indices. When shrinking, active visitors are renumbered 0..n-1 in their old
    /// order and the free list is rebuilt from n. For example, active indices 2, 5 and 9 moving to
    /// an 8-point layout become 0, 1 and 2, with free slots 3 to 7.
    /// </summary>
    private void _ResetVisitorIndex()
    {
        int maxIndex = this.visitorDefines[this.visitorDefineIndex].waitPoints.Length;
        int now = this.visitorList.Count + this.freeVisitorList.Count;
        if (now == maxIndex)
            return;
        if(now < maxIndex)
        {
            for (int i = now; i < maxIndex; ++i)
            {
                this.freeVisitorList.AddLast(this._CreateVisitor(i));
            }
        }
        else
        {
            Visitor[] visitors = new Visitor[this.visitorList.Count];
            int j = 0;
            foreach (Visitor visitor in this.visitorList)
                visitors[j++] = visitor;

            System.Array.Sort(visitors, new VisitorCompare());

            for (int i = 0; i < visitors.Length; ++i)
            {
                visitors[i].index = i;
            }

            this.freeVisitorList.Clear();

            for (int i = visitors.Length; i < maxIndex; ++i)
            {
                this.freeVisitorList.AddLast(this._CreateVisitor(i));
            }
        }
    }

    public Visitor AssignVisitor(Character chara, CharacterState_Decoparts_Stage state)
    {
        int listCount = this.visitorList.Count;

        if (this.maxVisitor <= listCount)
            return null;

        // The first visitor starts again from the first layout. Later visitors let _ResizeVisitor
        // move to a layout with a spare point before the first free node is taken.
        if (listCount == 0)
        {
            this.visitorDefineIndex = 0;
            this._ResetVisitorIndex();
        }
        else
        {
            this._ResizeVisitor();
        }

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

        LinkedListNode<Visitor> node = visitor.node;
        // References are cleared before the node returns to the free list, so a reused slot starts
        // empty.
        visitor.state = null;
        visitor.chara = null;
        this.visitorList.Remove(node);
        this.freeVisitorList.AddLast(node);
        this._ResizeVisitor();
    }

    /// <summary>
    /// Chooses the layout for the crowd. While no show runs, it steps back through earlier layouts
    /// as long as the previous one still holds everyone, so visitors keep their places during a
    /// show. It then steps forward while the layout has no spare point and maxVisitor is not
    /// reached. With layouts of 4, 8 and 16 points, 4 visitors move from the first to the second,
    /// and 3 fit the first again between shows. Positions are renumbered only if the layout
    /// changed.
    /// </summary>
    private void _ResizeVisitor()
    {
        int listCount = this.visitorList.Count;
        int nowDefineIndex = this.visitorDefineIndex;

        if (this.nowPerformance == null)
        {
            while (this.visitorDefineIndex > 0 &&
                listCount <= this.visitorDefines[this.visitorDefineIndex - 1].waitPoints.Length)
            {
                --this.visitorDefineIndex;
            }
        }

        while (
               this.visitorDefines[this.visitorDefineIndex].waitPoints.Length <= listCount
            && listCount < this.maxVisitor)
        {
            ++this.visitorDefineIndex;
        }

        if(nowDefineIndex != this.visitorDefineIndex)
        {
            this._ResetVisitorIndex();
        }
    }

    public void _ExitVisitor()
    {
        foreach (var visitor in this.visitorList)
        {
            visitor.state.Quit();
        }
    }

    public Vector3 GetVisitorPosition(Visitor visitor)
    {
        // Returns the cached position of the visitor's slot in the current layout, which holds
        // while the index is inside that layout.
        return this.visitorDefines[this.visitorDefineIndex].waitPointsOnGame[visitor.index];
    }

    private void _SummonVisitor()
    {
        if (this.visitorList.Count >= this.maxVisitor)
            return;

        // Registered visitors and performers are excluded, and Union drops duplicates. Every cat
        // returned is sent towards the stage with no set goal.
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

    /// <summary>
    /// Asks for two or three nearby free cats, since the int Random.Range excludes 4, and falls
    /// back to current visitors when none are found. As many as there are open start points are
    /// sent to the waiting points after the registered performers. Any extra cats are sent as plain
    /// visitors if the audience has room. With one performer, four start points and three cats
    /// found, all three go to waiting points 1, 2 and 3.
    /// </summary>
    private void _SummonPerformer()
    {
        if (this.IsMaxPerformer() || this.objManager == null || !this.objManager.IsFixed())
            return;

        Character[] charaList = CatController.GetNearFreeWalkCat(this.transform.localPosition,
            Random.Range(2, 4), 
            this.visitorList.Select(visitor => visitor.chara)
            .Union(
                this.performers.Select(
                    performer => performer.chara))
            .ToArray(),
            true);

        if(charaList.Length <= 0)
        {
            if (performers.Count >= this.nextPerformance.startPoint.Length)
                return;

            charaList = this.visitorList.Select(visitor => visitor.chara).ToArray();
            if (charaList.Length <= 0)
                return;
        }

        int count = performers.Count;
        // Clamped at zero so that a full cast sends no one to a waiting point.
        int performerCount = Mathf.Max(0, Mathf.Min(charaList.Length, this.nextPerformance.startPoint.Length - count));
        for (int i = 0; i < performerCount; ++i)
        {
            Vector3 goalPoint = this.RevisionTurn(this.performerWaitingPoint[i + count]);
            charaList[i].ChangeState(CharacterState.GotoDecoparts,
                new CharacterState_GotoDecoparts.Param(this.objManager, goalPoint));
        }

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
        // The cast counts as full when no performance is being gathered, which stops summoning
        // during a show.
        if(this.nextPerformance == null)
            return true;

        return this.performers.Count >= this.nextPerformance.startPoint.Length;
    }

    protected override Param IsUsable(Character chara)
    {
        if (this.IsAllBusy())
            return null;
        // Only cats that have no state or are heading here are accepted. The cat's offset from the
        // stage goes through RevisionTurn. It is checked against performer waiting points before
        // entry points, so a cat near a waiting point gets the performer state and one near an
        // entry gets the visitor state.
        if (chara.CurrentState != null && chara.CurrentState.State != CharacterState.GotoDecoparts)
            return null;
        Vector3 keyPoint = this.RevisionTurn(chara.transform.localPosition - this.transform.localPosition);

        Vector3[][] keyPointList = new Vector3[][] {this.performerWaitingPoint, this.entryPoints };
        CharacterState[] stateList = { CharacterState.Decoparts_StagePerfomer, CharacterState.Decoparts_Stage };

        for(int i = 0; i < keyPointList.Length; ++i)
        {
            if (keyPointList[i] == null)
                continue;

            foreach (Vector3 p in keyPointList[i])
            {
                if ((p - keyPoint).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
                    continue;

                var param = new RoutineParam();
                return this.CreateParam(stateList[i], param);
            }
        }

        return null;
    }
    #endregion
}
