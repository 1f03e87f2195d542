/*
 * Runs a stage decoration where nearby characters gather as an audience (visitors) and as
 * performers, then stage a show. A coroutine started in Start picks the next performance and
 * summons characters. It waits until every performer slot that performance needs is filled and
 * each performer is waiting, then starts the show, handles the encore and cheering, and sends
 * visitors away. Visitors occupy numbered slots drawn from one of several wait-point layouts,
 * selected by audience size; slots move between a free list and a used list. nextPerformance and
 * nowPerformance are shared gates: the first decides who may join, the second marks a running
 * show.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class IceStage : DecopartsManager
{
	[System.Serializable]
	public class Route
	{
		public IceStage.RoutePoint[] routes;
	}

	[System.Serializable]
	public class RoutePoint
	{
		public Vector3 routePosition;
		public bool isjumpMove;
	}
	
	[System.Serializable]
	public class VisitorDefine
	{
		/// <summary>
		/// Wait points of this layout in stage-local space; the layout's size is their count.
		/// </summary>
		public Vector3[] waitPoints;
		
		/// <summary>
		/// World-space copies rebuilt by _ResetPoints whenever position or turn changes; kept out
		/// of serialization.
		/// </summary>
		[System.NonSerialized] [HideInInspector]
		public Vector3[] waitPointsOnGame;
	}

	[System.Serializable]
	public class RoutineParam
	{
		public Visitor visitor;
	}

	[System.Serializable]
	public class Performance
	{
		public string name;
		/// <summary>
		/// Its length is the number of performers the performance needs; each entry is indexed by
		/// performer index and is also used to place that performer's microphone stand.
		/// </summary>
		public Vector3[] startPoint;
		public int loopCount;

		public List<PerformerAction> firstActions;
		public List<PerformerAction> loopActions;
		public List<PerformerAction> lastActions;

		public List<PerformerAction> singerFirstActions;
		public List<PerformerAction> singerLoopActions;
		public List<PerformerAction> singerLastActions;

		public List<PerformerAction> wipeoutFirstActions;
		public List<PerformerAction> wipeoutLoopActions;
		public List<PerformerAction> wipeoutLastActions;

		public bool enabledBgm;    // BGM有効、無効
		public SoundManager.SE playBGM;
		public bool isSnowing;
		/// <summary>
		/// Indexed by performer index; a missing entry reads as not singing in IsSinger.
		/// </summary>
		public bool[] singer;
		/// <summary>
		/// Indexed by performer index; a shorter array makes SetActiveMicstand return null for
		/// higher indices.
		/// </summary>
		public bool[] micstandEnable;
	}

	public class Performer
	{
		public CharacterState_Decoparts_IceStagePerfomer state;
		public Character chara;
		public int index;
	}
	
	[System.Serializable]
	public class PerformerAction : System.ICloneable
	{
		public int loopCount = 1;
		public CharaAnime anime;
		public bool left;
		public bool withJump;

		public float a;
		public float q;
		
		public bool withMove;
		public Vector3 moveTo;
		
		/// <summary>
		/// Shallow copy: each field value is copied as it stands.
		/// </summary>
		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}
	
	public class Visitor
	{
		/// <summary>
		/// The visitor's own list node, moved between freeVisitorList and visitorList so a slot
		/// keeps one node for its lifetime.
		/// </summary>
		public LinkedListNode<Visitor> node;
		/// <summary>
		/// Slot number, used as the index into the current layout's world wait points.
		/// </summary>
		public int index;
		public Character chara;
		public CharacterState_Decoparts_IceStage state;
	}

	private class VisitorCompare : Comparer<Visitor>
	{
		public override int Compare(Visitor x, Visitor y)
		{
			// Orders visitors by ascending slot index.
			return x.index - y.index;
		}
	}

	/// <summary>
	/// ビジターの見た目を決める状態
	/// </summary>
	public enum VisitorAction
	{
		None,
		Glad,
		AngryOrHeartBroken,
	}

	public class PerformerParam
	{
		/// <summary>
		/// ワールド座標
		/// </summary>
		public Vector3 point;
	}

	[SerializeField]
	public GameObject[] particles;
	
	[SerializeField] public float minVisitorActionInterval = 3f;
	[SerializeField] public float maxVisitorActionInterval = 5f;
	[SerializeField] public int tumbleProb = 40;
	[SerializeField] public int wipeoutProb = 50;
	[SerializeField] Vector3 lookPoint;
	[SerializeField] Vector3 visitorsCenter;
	/// <summary>
	/// Cap on visitors, also the bound that stops the layout index from advancing in
	/// _ResizeVisitor.
	/// </summary>
	[SerializeField] private int maxVisitor = 28;
	/// <summary>
	/// Seconds between extra performer summons while the routine waits for performers to gather.
	/// </summary>
	[SerializeField] private float summonPerfoermerInterval = 1f;
	
	[SerializeField] public Vector3[] entryPoints;
	[SerializeField] public VisitorDefine[] visitorDefines;

	[SerializeField] public Vector3[] performerWaitingPoint;
	[SerializeField] public Route[] perfomerInRoute;
	[SerializeField] public Route[] perfomerOutRoute;
	[SerializeField] public Vector3[] perfomerLastPoint;
	[SerializeField] public Vector3[] perfomerRepeatRoute;

	[SerializeField] public GameObject[] micstands;
	[SerializeField] public Vector3 micstandOffset;

	private Vector3 lookPointOnGame;
	private Vector3 visitorCenterOnGame;
	/// <summary>
	/// Set by endEffectInterval to stop the EnableEffectInterval loop after its current wait.
	/// </summary>
	private bool effectEnd;

	private List<Performer> performers = new List<Performer>();
	/// <summary>
	/// Unoccupied visitor slots; together with visitorList it normally holds one node per wait
	/// point of the current layout.
	/// </summary>
	private LinkedList<Visitor> freeVisitorList = new LinkedList<Visitor>();
	private LinkedList<Visitor> visitorList = new LinkedList<Visitor>();

	[SerializeField] public Performance[] performances;
	/// <summary>
	/// Copy of performances, shuffled in place; selectedPerformance is the cursor into it.
	/// </summary>
	private List<Performance> shufflePerfomances;
	private int selectedPerformance;
	/// <summary>
	/// The performance being gathered for; null while a show runs, which blocks AssignPerformer.
	/// </summary>
	private Performance nextPerformance;
	private Performance nowPerformance;

	public bool EntryPerformer;
	private int visitorDefineIndex;

	/// <summary>
	/// Entry points corrected for the stage's current turn.
	/// </summary>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return false;
	}

	public override bool IsAllBusy()
	{
		return false;
	}

	public override bool IsPlayingAnimation()
	{
		return false;
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return false;
	}

	public override bool IsAnimationEnable()
	{
		// Animation is allowed only while no performer is assigned.
		return performers.Count <= 0;
	}

	protected override void Awake()
	{
		base.Awake();

		_ResetPoints();

		this.shufflePerfomances = new List<Performance>(performances);
		// Starting the cursor at Count forces a shuffle on the first pick.
		this.selectedPerformance = this.shufflePerfomances.Count;
		
		for (int i = 0; i < micstands.Length; ++i)
		{
			// Stands are located by child name ("micstand0", "micstand1", ...) and hidden by zero
			// scale; later code treats an x scale above 0.01 as shown.
			Transform child = transform.FindChild("micstand" + i);
			this.micstands[i] = child.gameObject;
			child.localScale = Vector3.zero;
		}

		for (int performanceIndex = 0; performanceIndex < performances.Length; performanceIndex++)
		{
			// Preloads every performance's BGM so playback does not wait on loading.
			SoundDelayLoad(performances[performanceIndex].playBGM);
		}
	}

	protected override void OnChangePosition()
	{
		_ResetPoints();
	}

	protected override void OnChangeTurn()
	{
		_ResetPoints();
	}

	private void _ResetPoints()
	{
		foreach (VisitorDefine visitorDefine in visitorDefines)
		{
			Vector3[] wPoints = visitorDefine.waitPoints;
			// The array is reused unless it is too small, so a larger earlier array is kept.
			if (visitorDefine.waitPointsOnGame == null || visitorDefine.waitPointsOnGame.Length < wPoints.Length)
			{
				visitorDefine.waitPointsOnGame = new Vector3[wPoints.Length];
			}
			Vector3[] wPointsOnGame = visitorDefine.waitPointsOnGame;
			for (int i = 0; i < wPoints.Length; ++i)
			{
				Vector3 p = wPoints[i];
				// Depth is pushed back by 0.3 of the height before transforming, e.g. (1, 2, 0)
				// becomes (1, 2, 0.6).
				p.z += p.y * 0.3f;        // １００％前後なので
				wPointsOnGame[i] = this.TransformPoint(p);
			}
		}
		lookPointOnGame = TransformPoint(lookPoint);
		visitorCenterOnGame = TransformPoint(visitorsCenter);
	}

	public Vector3 GetLookPoint()
	{
		return lookPointOnGame;
	}

	public int GetVisitors()
	{
		return this.visitorList.Count;
	}

	public List<Performer> GetPerformers()
	{
		return performers;
	}

	public bool ExistVisitor()
	{
		return this.visitorList.Count > 0;
	}

	public Vector3 GetVisitorCenter()
	{
		return visitorCenterOnGame;
	}

	private void Start()
	{
		this.StartCoroutine(_Routine());
	}

	/// <summary>
	/// 対象のマイクスタンドを出現させる
	/// </summary>
	public GameObject SetActiveMicstand(Performer performer)
	{
		int index = performer.index;
		// Out-of-range indices return null. With no running show, isEnable is false, so only a
		// shown stand is returned.
		if (this.micstands.Length <= index || (this.nowPerformance != null && this.nowPerformance.micstandEnable.Length <= index))
		{
			return null;
		}
		else
		{
			GameObject micstand = this.micstands[index];
			bool isEnable = this.nowPerformance != null && this.nowPerformance.micstandEnable[index];
			bool isShow = micstand.transform.localScale.x > 0.01f;
			if (isShow == isEnable)
			{
				//状態変わらない場合はおかえし
				return micstand;
			}
			
			// Only showing is handled here: the stand is placed at the performer's start point
			// plus the offset, corrected for turn. A stand that should hide is returned as is, for
			// the caller to pass to SetInactiveMicstand.
			if (isEnable)
			{
				micstand.transform.localPosition = RevisionTurn(this.nowPerformance.startPoint[index] + this.micstandOffset);
				micstand.GetComponent<Animation>().Play("MicstandShow");
			}
			return micstand;
		}
	}

	/// <summary>
	/// 対象のマスクスタンドを表示しているなら非表示にする
	/// </summary>
	public void SetInactiveMicstand(GameObject micstand)
	{
		if (micstand == null)
		{
			return;
		}

		Animation anim = micstand.GetComponent<Animation>();

		bool playAnim = anim.IsPlaying("MicstandShow");
		// A stand still playing its show animation counts as shown even while its scale is below
		// the threshold.
		bool isShow = micstand.transform.localScale.x > 0.01f ? true : playAnim;

		if (isShow)
		{
			anim.Play("MicstandHide");
		}
	}

	private IEnumerator _Routine()
	{
		// Chosen before the loop so AssignPerformer has a nextPerformance to accept performers
		// for.
		Performance performance = _SetNextPerformance();
		while (true)
		{
			while (objManager == null || !objManager.IsFixed())
			{
				yield return null;
			}

			while (this.visitorList.Count == 0 && this.performers.Count == 0)
			{
				yield return null;
			}

			bool restart = false;

			//出演者の集合、かつ素人が一人以上いるときまで素人を採点
			while (this.performers.Count < performance.startPoint.Length || !_IsAllWait())
			{
				//誰も居なけりゃおかえし
				if (this.visitorList.Count == 0 && this.performers.Count == 0)
				{
					// Everyone left, so a new performance is drawn and the outer loop starts over.
					performance = _SetNextPerformance();
					restart = true;
					break;
				}

				float summonInterval = 0;
				//出演者を入れる
				for (int i = 0; i < 3; ++i)
				{
					_SummonPerformer();
					yield return new WaitForSeconds(2f);
				}

				//素人入れる
				_SummonVisitor();

				//採点
				while (this.performers.Count < performance.startPoint.Length ||
				       !_IsAllWait())
				{
					//誰も居なけりゃおかえし
					if (this.visitorList.Count == 0 && this.performers.Count == 0)
					{
						performance = _SetNextPerformance();
						restart = true;
						break;
					}

					// Time accumulates per frame and the remainder is kept. With interval 1 and
					// 0.4 s frames, the value goes 0, 0.4, 0.8, 1.2, triggering a summon, then
					// drops to 0.2.
					if (summonInterval > this.summonPerfoermerInterval)
					{
						this._SummonPerformer();
						summonInterval -= this.summonPerfoermerInterval;
					}
					summonInterval += Time.deltaTime;
					yield return null;
				}

				if (restart)
				{
					break;
				}

				//おかえし用評価より入ってくる素人待ち
				float wait = 8f;	// デコパーツ目当てに入ってくるキャラ
				// Gives characters already heading to the stage up to eight seconds to arrive
				// before checking again.
				while (this.GetGotoDecopartsChara() > 0 && wait > 0f)
				{
					wait -= Time.deltaTime;
					yield return null;
				}
			}

			if (restart)
			{
				continue;
			}

			// Clearing nextPerformance makes AssignPerformer, FullPerformer and IsMaxPerformer
			// refuse new performers. Setting nowPerformance enables singers, stands and BGM.
			nextPerformance = null;
			nowPerformance = performance;

			//開始
			_StartPerformance(performance);

			//おかえし用評価
			this._SummonVisitor();

			//全ての出演者がお帰し評価終わるまで待機
			CharacterState_Decoparts_IceStagePerfomer.State performanceState = CharacterState_Decoparts_IceStagePerfomer.State.Last;
			// Snapshot of the states, so the exit wait still sees performers after
			// ReleasePerformer removes them from the list.
			List<CharacterState_Decoparts_IceStagePerfomer> performerStates = this.performers.Select(performer => performer.state).ToList();
			// Abort happens only if there was an audience at the start and it has all gone.
			bool existVisitor = this.visitorList.Count > 0;
			// Loops for as long as every performer's state carries the Last flag.
			while (this._IsAll(performanceState))
			{
				//出演中に素人が全員帰ったら通常退場へ
				if (existVisitor && this.visitorList.Count == 0)
				{
					this._AbortPerformance();
					break;
				}

				yield return null;
			}

			// Random.Range with ints excludes the top, so 0 to 69 out of 0 to 99 gives a 70%
			// encore chance.
			bool encore = UnityEngine.Random.Range(0, 100) < 70;

			//アンコール
			if (encore)
			{
				this._EncorePerformer();
			}

			//素人がいるなら半分の確率で歓声
			if (!this.IsPerformerAbort() && objManager.IsFixed())
			{
				float gladTime = UnityEngine.Random.Range(6f, 8f);
				// For 6 to 8 seconds, every frame tries a cheer voice and makes visitors glad for
				// half a second. Cheering stops early if the object manager is no longer fixed.
				for (float t = 0; t < gladTime && objManager.IsFixed(); t += Time.deltaTime)
				{
					PlayCheerSE();
					this.ActionVisitor(VisitorAction.Glad, 0.5f);
					yield return null;
				}
			}

			//演奏終了時の辺では退場
			if (!encore)
			{
				this._ExitVisitor();

				//出演者は退場まで待機
				while (!performerStates.All(state => state.QuitState))
				{
					yield return null;
				}
			}

			nowPerformance = null;

			//次への演奏リストづくり
			performance = _SetNextPerformance();
		}
	}

	/// <summary>
	/// 次の演奏リスト取得
	/// </summary>
	private Performance _SetNextPerformance()
	{
		// Also stores the pick in nextPerformance, reopening performer assignment.
		return nextPerformance = _GetRandomPerformance();
	}

	/// <summary>
	/// BGMを再生する
	/// </summary>
	public void PlayIceStageBGM()
	{
		//有効じゃないか演奏中でない場合は抜ける
		if (this.nowPerformance == null || !this.nowPerformance.enabledBgm)
		{
			return;
		}

		// Sets the base class's bgm field before playing it.
		this.bgm = this.nowPerformance.playBGM;
		this.PlayBGM(true);
	}
	
	/// <summary>
	/// BGMを停止する
	/// </summary>
	public void StopIceStageBGM()
	{
		//有効じゃないか演奏中でない場合は抜ける
		if (this.nowPerformance == null || !this.nowPerformance.enabledBgm)
		{
			return;
		}

		this.StopBGM();
	}

	/// <summary>
	/// 歓声
	/// </summary>
	public void PlayCheerSE()
	{
		if (!objManager.IsFixed() || this.visitorList.Count == 0)
		{
			return;
		}

		SoundManager.SE[] voices = new SoundManager.SE[]
		{
			SoundManager.SE.CatVoice1,
			SoundManager.SE.CatVoice2,
			SoundManager.SE.CatVoice3,
			SoundManager.SE.CatVoice4,
			SoundManager.SE.CatVoice5,
		};
		// One of the five voices at random; it is skipped if that voice is already playing.
		SoundManager.SE voice = voices[UnityEngine.Random.Range(0, voices.Length)];
		SoundManager soundManager = EL_Singleton<SoundManager>.GetInstance();
		if (!soundManager.IsPlayingSE(voice))
		{
			soundManager.Play(voice);
		}
	}
	
	//雪を降らせる
	public void startEffectInterval(float t)
	{
		this.StartCoroutine(this.EnableEffectInterval(t));
	}
	//雪を止める
	public void endEffectInterval()
	{
		this.effectEnd = true;
	}
	
	/// <summary>
	/// Starts a burst every t seconds until endEffectInterval is called; each burst is switched off
	/// three seconds later by ParticleWait.
	/// </summary>
	private IEnumerator EnableEffectInterval(float t)
	{
		this.effectEnd = false;
		while (!this.effectEnd)
		{
			this.startEffect();
			yield return new WaitForSeconds(t);
		}
	}

	private void startEffect()
	{
        foreach (GameObject particle in particles)
        {
            ParticleEmitter particleEmitter = particle.GetComponent<ParticleEmitter>();
			if (particleEmitter != null)
            {
                particleEmitter.emit = true;
				StartCoroutine(this.ParticleWait(particleEmitter));

			}
        }
	}

	private IEnumerator ParticleWait(ParticleEmitter particle)
	{
		yield return new WaitForSeconds(3f);
		particle.emit = false;
	}
	
	private Performance _GetRandomPerformance()
	{
		// Reshuffles when the cursor passes the end, so each performance is used once per round.
		// With three entries, cursor 3 triggers a shuffle and returns entry 0, leaving the cursor
		// at 1.
		if (this.shufflePerfomances.Count <= selectedPerformance)
		{
			ArrayUtility_.Shuffle(this.shufflePerfomances);
			selectedPerformance = 0;
		}
		return this.shufflePerfomances[this.selectedPerformance++];
	}

	public bool NowPerformance
	{
		get { return !(nowPerformance == null); }
	}

	private void _EncorePerformer()
	{
		foreach (Performer performer in performers)
		{
			performer.state.Encore();
		}
	}

	public Performer AssignPerformer(Character chara, CharacterState_Decoparts_IceStagePerfomer state)
	{
		// Refused during a show or once the next performance's start points are all taken.
		if (nowPerformance != null)
		{
			return null;
		}

		if ((this.nextPerformance == null) || (this.nextPerformance.startPoint.Length <= this.performers.Count))
		{
			return null;
		}

		Performer performer = new Performer();
		performer.state = state;
		performer.chara = chara;
		// Performers are indexed by arrival, giving indices 0 to n-1.
		performer.index = performers.Count;

		performers.Add(performer);
		return performer;
	}

	/// <summary>
	/// Tells every other performer that this one is leaving.
	/// </summary>
	public void NotifyLeave(CharacterState_Decoparts_IceStagePerfomer state)
	{
		foreach (Performer performer in this.performers)
		{
			if (performer.state != state)
			{
				performer.state.NotifyLeave(state);
			}
		}
	}

	public void ReleasePerformer(Performer performer)
	{
		// Indices are compacted after removal, e.g. removing index 1 from 0, 1, 2 renumbers the
		// rest to 0, 1. Waiting points and stands then follow the new index.
		performers.Remove(performer);
		for (int i = 0; i < performers.Count; ++i)
		{
			performers[i].index = i;
		}
	}

	private void _StartPerformance(Performance performance)
	{
		foreach (Performer performer in performers)
		{
			performer.state.StartPerformance(performance);
			
		}

		//出演できないオブジェクトが反応しないようにするのに利用
		this.EntryPerformer = true;

	}

	private void _AbortPerformance()
	{
		foreach (Performer performer in performers)
		{
			performer.state.AbortPerformance = true;
		}
	}

	public bool IsPerformerAbort()
	{
		if (nowPerformance == null)
		{
			return false;
		}
		return performers.Any((perfoermer) => perfoermer.state.AbortPerformance);
	}

	public bool IsAllStandby()
	{
		// The flags are combined, so a performer in either state counts; with no performers the
		// result is false.
		return _IsAll(CharacterState_Decoparts_IceStagePerfomer.State.EncoreEnd | CharacterState_Decoparts_IceStagePerfomer.State.StandBy);
	}

	private bool _IsAllWait()
	{
		return _IsAll(CharacterState_Decoparts_IceStagePerfomer.State.Wait);
	}

	private bool _Any(CharacterState_Decoparts_IceStagePerfomer.State state)
	{
		if (this.performers.Count == 0)
		{
			return false;
		}
		return performers.Any((performer) => performer.state.PerformerState == state);
	}

	private bool _IsAll(CharacterState_Decoparts_IceStagePerfomer.State state)
	{
		if (this.performers.Count == 0)
		{
			return false;
		}
		// Bitwise test: a performer matches if its state shares any flag with the argument.
		return performers.All((performer) => !((performer.state.PerformerState & state) == 0));
	}

	public Vector3 GetPerformerWaitPoint(Performer performer)
	{
		return this.TransformPoint(this.performerWaitingPoint[performer.index]);
	}

	public bool FullPerformer(Performer performer)
	{
		if (this.nextPerformance == null)
		{
			return false;
		}

		// True when the performer's index lies past the slots the next performance needs.
		return this.nextPerformance.startPoint.Length <= performer.index;
	}

	public bool IsSinger(Performer performer)
	{
		if (nowPerformance == null || nowPerformance.singer == null || nowPerformance.singer.Length <= performer.index)
		{
			return false;
		}

		return nowPerformance.singer[performer.index];
	}

	private void ActionVisitor(VisitorAction action, float period)
	{
		// One shared deadline for all visitors; slots whose state was cleared are skipped.
		long deadline = GameController.GetAfterTime(period);
		foreach (Visitor visitor in visitorList)
		{
			if (visitor.state == null)
			{
				continue;
			}
			visitor.state.Action(action, deadline);
		}
	}
	
	private LinkedListNode<Visitor> _CreateVisitor(int index)
	{
		Visitor visitor = new Visitor();
		visitor.index = index;
		visitor.node = new LinkedListNode<Visitor>(visitor);
		return visitor.node;
	}

	/// <summary>
	/// Makes the total slot count equal the current layout's wait-point count. Growing appends free
	/// slots with the next indices. Shrinking renumbers occupied visitors 0..n-1, keeping their old
	/// order, then rebuilds the free list from n. Example: 8 points and occupied slots 1, 3, 4, 7,
	/// 9 become 0 to 4, with free slots 5 to 7.
	/// </summary>
	private void _ResetVisitorIndex()
	{
		int visitorDefineDataCount = this.visitorDefines[this.visitorDefineIndex].waitPoints.Length;
		int count = visitorList.Count + freeVisitorList.Count;
		if (count == visitorDefineDataCount)
		{
			return;
		}
		else if (count < visitorDefineDataCount)
		{
			for (int i = count; i < visitorDefineDataCount; ++i)
			{
				freeVisitorList.AddLast(_CreateVisitor(i));
			}
		}
		else
		{
			Visitor[] visitors = new Visitor[visitorList.Count];
			int index = 0;
			foreach (Visitor visitor in visitorList)
			{
				visitors[index++] = visitor;
			}
			System.Array.Sort(visitors, new VisitorCompare());
			for (int i = 0; i < visitors.Length; ++i)
			{
				visitors[i].index = i;
			}

			freeVisitorList.Clear();
			for (int i = visitors.Length; i < visitorDefineDataCount; ++i)
			{
				freeVisitorList.AddLast(_CreateVisitor(i));
			}
		}
	}

	public Visitor AssignVisitor(Character chara, CharacterState_Decoparts_IceStage state)
	{
		int count = visitorList.Count;
		if (maxVisitor <= count)
		{
			return null;
		}

		// The first visitor restarts from layout 0; otherwise the layout may grow before a slot is
		// taken.
		if (count == 0)
		{
			visitorDefineIndex = 0;
			_ResetVisitorIndex();
		}
		else
		{
			_ResizeVisitor();
		}

		// Takes the first free slot and moves its node to the used list.
		LinkedListNode<Visitor> node = freeVisitorList.First;
		freeVisitorList.RemoveFirst();
		visitorList.AddLast(node);

		node.Value.chara = chara;
		node.Value.state = state;
		return node.Value;
	}

	public void ReleaseVisitor(Visitor visitor)
	{
		if (visitor != null)
		{
			// The slot is cleared and returned to the free list's tail, then the layout may
			// shrink.
			LinkedListNode<Visitor> node = visitor.node;
			visitor.state = null;
			visitor.chara = null;
			visitorList.Remove(node);
			freeVisitorList.AddLast(node);
			_ResizeVisitor();
		}
	}

	/// <summary>
	/// Without a running show, steps down while the previous layout still fits the audience, then
	/// steps up while the current layout is full, below maxVisitor. With layouts of 4, 8 and 16
	/// points, index 1 and 3 visitors: layout 0 fits 3, so the index becomes 0 and the slots are
	/// rebuilt. During a show the layout only grows.
	/// </summary>
	private void _ResizeVisitor()
	{
		int visitorCount = visitorList.Count;
		int preIndex = visitorDefineIndex;
		if (nowPerformance == null)
		{
			while (visitorDefineIndex > 0 && visitorCount <= visitorDefines[visitorDefineIndex - 1].waitPoints.Length)
			{
				visitorDefineIndex--;
			}
		}
		while (visitorDefines[visitorDefineIndex].waitPoints.Length <= visitorCount && visitorCount < maxVisitor)
		{
			visitorDefineIndex++;
		}
		if (preIndex != visitorDefineIndex)
		{
			_ResetVisitorIndex();
		}
	}


	public void _ExitVisitor()
	{
		foreach (Visitor visitor in visitorList)
		{
			visitor.state.Quit();
		}
	}

	public Vector3 GetVisitorPosition(Visitor visitor)
	{
		// Positions follow the slot index, so renumbering after a layout change moves visitors.
		return this.visitorDefines[this.visitorDefineIndex].waitPointsOnGame[visitor.index];
	}

	private void _SummonVisitor()
	{
		if (visitorList.Count >= maxVisitor)
		{
			return;
		}
		// Asks for nearby free-walking characters, passing maxVisitor, excluding current visitors
		// and performers, and sends them to the stage without a target point.
		Character[] chars = CatController.GetNearFreeWalkCat(transform.localPosition, maxVisitor, visitorList.Select(visitor => visitor.chara).Union(performers.Select(performer => performer.chara)).ToArray(), true);
		foreach (Character chara in chars)
		{
			chara.ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(objManager), false);
		}
	}

	private void _SummonPerformer()
	{
		if (IsMaxPerformer() || objManager == null || !objManager.IsFixed())
		{
			return;
		}
		// Requests 2 or 3 characters, since the int upper bound is excluded.
		Character[] chars = CatController.GetNearFreeWalkCat(transform.localPosition, UnityEngine.Random.Range(2, 4), visitorList.Select(visitor => visitor.chara).Union(performers.Select(performer => performer.chara)).ToArray(), true);
		if (chars.Length <= 0)
		{
			if (this.performers.Count >= this.nextPerformance.startPoint.Length)
			{
				return;
			}
			// With no free characters, current visitors become candidates, but only while
			// performers are still short.
			chars = visitorList.Select(visitor => visitor.chara).ToArray();
			if (chars.Length <= 0)
			{
				//素人も一匹もいないorz
				return;
			}
		}

		int performerCount = performers.Count;
		// Fills the remaining performer slots in order. With 4 start points, 2 performers and 3
		// characters, two go to waiting points 2 and 3, and the third joins as a visitor if there
		// is room.
		int waitingPointCount = Mathf.Max(0, Mathf.Min(chars.Length, nextPerformance.startPoint.Length - performerCount));

		for (int i = 0; i < waitingPointCount; ++i)
		{
			Vector3 waitingPoint = RevisionTurn(performerWaitingPoint[i + performerCount]);
			chars[i].ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(objManager, waitingPoint), false);
		}

		if (visitorList.Count < maxVisitor)
		{
			for (int i = waitingPointCount; i < chars.Length; ++i)
			{
				chars[i].ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(objManager), false);
			}
		}
	}

	private bool IsMaxPerformer()
	{
		if (this.nextPerformance == null)
		{
			return true;
		}
		return this.performers.Count >= this.nextPerformance.startPoint.Length;
	}
	
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if (this.IsAllBusy())
		{
			return null;
		}

		// Only characters with no state or already heading to decorations qualify.
		if (chara.CurrentState != null && chara.CurrentState.State != CharacterState.GotoDecoparts)
		{
			return null;
		}

		// Character position relative to the stage, corrected for turn, to compare with the local
		// point tables.
		Vector3 localCharaPosition = RevisionTurn(chara.transform.localPosition - transform.localPosition);

		Vector3[][] checkPointGroup = new Vector3[][]
		{
			performerWaitingPoint,
			entryPoints,
		};

		CharacterState[] states = new CharacterState[]
		{
			CharacterState.Decoparts_IceStagePerfomer,
			CharacterState.Decoparts_IceStage,
		};

		// Performer waiting points are checked before entry points. The first point within the
		// squared distance limit decides whether the character becomes a performer or a visitor.
		for (int i = 0; i < checkPointGroup.Length; ++i)
		{
			Vector3[] holes = checkPointGroup[i];
			if (holes == null)
			{
				continue;
			}
			foreach (Vector3 point in holes)
			{
				if ((point - localCharaPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
				{
					continue;
				}

				IceStage.RoutineParam param = new IceStage.RoutineParam();
				return CreateParam(states[i], param);
			}
		}

		return null;
	}
}
