/*
 * Runs a stage where nearby cats are recruited as performers and as an audience, then play a
 * randomly chosen performance pattern. A coroutine started in Start loops forever. Each round it
 * picks the next Performance, waits until objects are fixed and someone is present, and summons
 * cats until every performer slot of that pattern is filled and waiting. It then starts the show,
 * waits while every performer stays in the NowPerformance state, rolls a 70% encore, cheers, and
 * sends visitors away. Cats register through AssignPerformer/AssignVisitor and leave through
 * ReleasePerformer/ReleaseVisitor, and their indices choose stand points. nextPerformance and
 * nowPerformance are the shared state that decides whether a performer may register.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System;
using System.Collections.Generic;

/// <summary>
/// ふなっしーステージ
/// </summary>
public class FunassyiStage : DecopartsManager
{
	/// <summary>
	/// One audience layout. waitPoints are in local stage coordinates, and waitPointsOnGame holds
	/// their transformed positions, rebuilt by _ResetPoints at runtime rather than serialized.
	/// </summary>
	[Serializable]
	public class VisitorDefine
	{
		public Vector3[] waitPoints;
		[NonSerialized] [HideInInspector]
		public Vector3[] waitPointsOnGame;
	}

	/// <summary>
	/// Local coordinates; _ResetPoints stores the transformed result in lookPointOnGame.
	/// </summary>
	[SerializeField] private Vector3 lookPoint;
	[SerializeField] private Vector3 visitorsCenter;
	[SerializeField] public Vector3[] entryPoints;
	/// <summary>
	/// _ResizeVisitor moves up this array while the current layout's point count is not more than
	/// the visitor count, so layouts are read as growing in capacity along the array.
	/// </summary>
	[SerializeField] public VisitorDefine[] visitorDefines;
	/// <summary>
	/// Indexed by performer order: _SummonPerformer sends the cat filling slot i to entry i, and
	/// IsUsable treats arrival near any entry as joining as a performer.
	/// </summary>
	[SerializeField] public Vector3[] performerWaitingPoint;

	[SerializeField] public Vector3[] perfomerInRoute;
	[SerializeField] public Vector3[] perfomerOutRoute;
	[SerializeField] public Vector3[] perfomerLastPoint;
	[SerializeField] public Vector3[] perfomerRepeatRoute;

    /// <summary>
    /// Awake overwrites each entry with the child named "micstand" plus its index and shrinks it to
    /// zero scale; a scale x above 0.01 is later read as "shown".
    /// </summary>
    [SerializeField] public GameObject[] micstands;
    [SerializeField] public Vector3 micstandOffset;
    [SerializeField] public GameObject[] lightObjects;

	[SerializeField] public float lightUpFrequency;

	/// <summary>
	/// TapAction picks one entry uniformly; the int overload of Random.Range excludes its upper
	/// bound, so the result is always a valid index into a non-empty list.
	/// </summary>
	[SerializeField] protected List<SoundManager.SE> tapSE;
	[SerializeField] protected List<SoundManager.SE> actionSE;
	/// <summary>
	/// Its isVisible flag gates PlaySE, so action sounds only play while this renderer is seen by
	/// some camera.
	/// </summary>
	[SerializeField] private Renderer objectRenderer;

	private Vector3 lookPointOnGame;
	private Vector3 visitorCenterOnGame;

	[SerializeField] public Performance[] performances;

	// 演奏パターンはランダムな順番にしているので、表示履歴や選ばれたパターンを保持しておくリスト
	private List<Performance> shufflePerfomances;
	// 現在選ばれている演奏パターンの番号（次に演奏される）
	private int selectedPerformance;
	// 次の演奏パターンデータ
	private Performance nextPerformance;
	// 現在演奏中の演奏パターン
	private Performance nowPerformance;

	public bool EntryPerformer;
	/// <summary>
	/// Which visitorDefines layout is active. AssignVisitor resets it to 0 for the first visitor,
	/// and _ResizeVisitor moves it as the audience grows or shrinks.
	/// </summary>
	private int visitorDefineIndex;

	[SerializeField] public float minVisitorActionInterval = 3f;
	[SerializeField] public float maxVisitorActionInterval = 5f;
	/// <summary>
	/// Caps visitorList and stops _ResizeVisitor from growing the layout further.
	/// </summary>
	[SerializeField] private int maxVisitor = 28;
	/// <summary>
	/// Seconds between performer summons in the second summoning phase of _Routine.
	/// </summary>
	[SerializeField] private float summonPerfoermerInterval = 1f;

	/// <summary>
	/// List position equals Performer.index, because AssignPerformer appends with index = Count and
	/// ReleasePerformer renumbers after a removal.
	/// </summary>
	private List<Performer> performers = new List<Performer>();
	/// <summary>
	/// Unused seats of the active layout. Each Visitor owns one node, which moves between this list
	/// and visitorList instead of being recreated.
	/// </summary>
	private LinkedList<Visitor> freeVisitorList = new LinkedList<Visitor>();
	private LinkedList<Visitor> visitorList = new LinkedList<Visitor>();

	#region Performers

	/// <summary>
	/// ステージで演技するパフォーマー
	/// </summary>
	public class Performer
	{
		/// <summary>
		/// 演技用のステート
		/// </summary>
		public CharacterState_Decoparts_FunassyiStagePerfomer state;

		/// <summary>
		/// 演技しているねこ
		/// </summary>
		public Character chara;

		/// <summary>
		/// 演技する場所のインデックス
		/// </summary>
		public int index;
	}

	#endregion

	#region DecorationPiece

	[Serializable]
	public class RoutineParam
	{
		/// <summary>
		/// IsUsable creates this object without setting visitor.
		/// </summary>
		public Visitor visitor;
	}

	#endregion

	#region Visitor

	public enum VisitorAction
	{
		None,
		Glad,
		AngryOrHeartBroken,
	}

	/// <summary>
	/// index selects the seat in the active layout's waitPointsOnGame; state is null while the seat
	/// is free.
	/// </summary>
	public class Visitor
	{
		public LinkedListNode<Visitor> node;
		public int index;
		public Character chara;
		public CharacterState_Decoparts_FunassyiStage state;
	}

	private class VisitorCompare : Comparer<Visitor>
	{
		/// <summary>
		/// Ascending by seat index; indices are small non-negative ints, so subtraction gives the
		/// right sign.
		/// </summary>
		public override int Compare(Visitor x, Visitor y)
		{
			return x.index - y.index;
		}
	}

	#endregion

	#region Performance

	[Serializable]
	public class Performance
	{
		public string name;

		[SerializeField]
		public Vector3[] startPoint;

		[SerializeField]
		public int loopCount;

		[SerializeField]
		public List<PerformerAction> firstActions;

		[SerializeField]
		public List<PerformerAction> loopActions;

		[SerializeField]
		public List<PerformerAction> lastActions;

		[SerializeField]
		public List<PerformerAction> singerFirstActions;

		[SerializeField]
		public List<PerformerAction> singerLoopActions;

		[SerializeField]
		public List<PerformerAction> singerLastActions;

		[SerializeField]
		public bool enabledBgm;

		[SerializeField]
		public SoundManager.SE playBGM;

		[SerializeField]
		public bool[] singer;

        [SerializeField]
		public bool[] micstandEnable;
	}

	[Serializable]
	public class PerformerAction : ICloneable
	{
		public CharaAnime anime;
		public bool left;
		public int loopCount = 1;

		/// <summary>
		/// Shallow copy; the anime reference is shared with the source.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}
	}

	public class PerformerParam
	{
		public Vector3 point;
	}

	#endregion

	#region Manager

	public override Vector3[] GetEntryPoints()
	{
		// Entry points are mirrored by RevisionTurn to match the current turn.
		return RevisionTurn(entryPoints);
	}

	/// <summary>
	/// This method and the three busy queries below always report not busy, so IsUsable's IsAllBusy
	/// check never rejects a cat.
	/// </summary>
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
		// Animation is allowed only while no performer is registered.
		return performers.Count <= 0;
	}

	protected override void Awake()
	{
		base.Awake();

		// Computes on-game points before any visitor can ask for a seat position.
		_ResetPoints();

        shufflePerfomances = new List<Performance>(performances);
        // Starting at Count makes the first _GetRandomPerformance call shuffle before it picks
        // anything.
        selectedPerformance = shufflePerfomances.Count;

        for(int i = 0; i < micstands.Length; i++)
        {
            // Expects children named micstand0, micstand1, … for each slot of the array.
            Transform micstand = transform.Find("micstand" + i);
            micstands[i] = micstand.gameObject;
            micstand.localScale = Vector3.zero;
        }

        for (int i = 0; i < performances.Length; ++i)
        {
            // Preloads every pattern's BGM so PlayStageBGM can start it without loading.
            this.SoundDelayLoad(performances[i].playBGM);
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
		for(int i = 0; i < visitorDefines.Length; i++)
		{
			VisitorDefine vd = visitorDefines[i];

			Vector3[] wait = vd.waitPoints;
			// The existing array is reused when it is large enough, so repeated position or turn
			// changes do not allocate.
			if (vd.waitPointsOnGame == null || vd.waitPointsOnGame.Length < wait.Length)
			{
				vd.waitPointsOnGame = new Vector3[wait.Length];
			}
			Vector3[] waitOnGame = vd.waitPointsOnGame;
			for (int j = 0; j < wait.Length; j++)
			{
				Vector3 wp = wait[j];
				// z is raised by 0.3 times the height before transforming; for example, (1, 2, 0)
				// becomes (1, 2, 0.6).
				wp.z += wp.y * 0.3f;
				waitOnGame[j] = TransformPoint(wp);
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
		return visitorList.Count;
	}

	public List<Performer> GetPerformers()
	{
		return performers;
	}

	public bool ExistVisitor()
	{
		return visitorList.Count > 0;
	}

	public Vector3 GetVisitorCenter()
	{
		return visitorCenterOnGame;
	}

	public override void TapAction()
	{
		int rnd = UnityEngine.Random.Range(0, tapSE.Count);
		EL_Singleton<SoundManager>.GetInstance().Play(tapSE[rnd], -1);
	}

	public void PlaySE()
	{
		int rnd = UnityEngine.Random.Range(0, actionSE.Count);
		// The random index is drawn even when the renderer is not visible; only playback is
		// skipped.
		if (objectRenderer.isVisible)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(actionSE[rnd], -1);
		}
	}

	#endregion

	#region Routine

	private void Start()
	{
		// Starts the stage loop, which runs for the lifetime of this component.
		StartCoroutine(_Routine());
	}

	public GameObject SetActiveMicstand(Performer performer)
	{
		int index = performer.index;
		// Returns null when the performer's index has no mic stand or no micstandEnable flag.
		if (micstands.Length <= index || (nowPerformance != null && nowPerformance.micstandEnable.Length <= index)) return null;
		var micstand = micstands[index];

		// Outside a performance, enable is false; this method never hides a stand, because hiding
		// is left to SetInactiveMicstand.
		bool enable = nowPerformance != null && nowPerformance.micstandEnable[index];
		bool a_enabled = micstand.transform.localScale.x > 0.01f;
		if (a_enabled == enable) return micstand;

		if (enable)
		{
			// Example: performer 1 with micstandEnable[1] true and a hidden stand is placed at
			// startPoint[1] plus micstandOffset, mirrored, before the show animation plays.
			micstand.transform.localPosition = RevisionTurn(nowPerformance.startPoint[index] + micstandOffset);
			micstand.GetComponent<Animation>().Play("MicstandShow");
		}
		return micstand;
	}

	public void SetInactiveMicstand(GameObject micstand)
	{
		if (micstand == null) return;
		Animation anime = micstand.GetComponent<Animation>();
		bool isPlaying = anime.IsPlaying("MicstandShow");
		// A stand still running its show animation counts as shown, so a stand caught mid-show is
		// hidden too.
		bool a_enabled = micstand.transform.localScale.x > 0.01f || isPlaying;
		if (a_enabled)
		{
			anime.Play("MicstandHide");
		}
	}

    public void SetActiveLightObject()
    {
        foreach (var lightObject in lightObjects)
        {
            lightObject.SetActive(true);
        }
    }

    public void SetInactiveLightObject()
    {
        foreach (var lightObject in lightObjects)
        {
            lightObject.SetActive(false);
        }
    }

	private IEnumerator _Routine()
	{
		// The first pattern is picked before any waiting, so nextPerformance is set and
		// AssignPerformer can accept cats from the start.
		Performance startPerformance = _SetNextPerformance();

		var start = startPerformance;
		while (true)
		{
			// new step
			Performance performance = start != null ? start : _SetNextPerformance();
			// A pattern chosen on restart is carried in start and used by the next round instead
			// of picking again.
			start = null;
			bool restart = false;

			// 全てのオブジェクトが置かれるまで待つ
			while (objManager == null || !objManager.IsFixed())
			{
				yield return null;
			}
			// 誰もいない時
			while (visitorList.Count == 0 && performers.Count == 0)
			{
				yield return null;
			}

			// 全員集まるまでの時間
			while (performers.Count < performance.startPoint.Length || !_IsAllWait())
			{
				// 誰も見ていない時は最初からスタートする
				if (visitorList.Count == 0 && performers.Count == 0)
				{
					start = _SetNextPerformance();
					restart = true;
					break;
				}

				var summonInterval = 0f;

				// まずは3匹参加させる
				for (int i = 0; i < 3; i++)
				{
					// Each call may do nothing once the slots are full or objects are not fixed;
					// the two-second pause still happens.
					_SummonPerformer();
					yield return new WaitForSeconds(2 /* seconds */);
				}

				// 客召喚
				_SummonVisitor();
				// 残りの演奏者召喚
				while (performers.Count < performance.startPoint.Length || !_IsAllWait())
				{
					// 誰も見ていない時は最初からスタートする
					if (visitorList.Count == 0 && performers.Count == 0)
					{
						start = _SetNextPerformance();
						restart = true;
						break;
					}


					// The check comes before adding time, and the subtraction keeps the remainder;
					// with a 1 s interval, 1.02 s of frames summons once and leaves 0.02 s.
					if (summonInterval > summonPerfoermerInterval)
					{
						_SummonPerformer();
						summonInterval -= summonPerfoermerInterval;
					}
					summonInterval += Time.deltaTime;

					yield return null;
				}
				// Leaves the outer gathering loop; the continue below then starts a new round with
				// the pattern stored in start.
				if (restart) break;

				//----------------------------------
				// 演奏始める直前に時間が余っていたら、客が入ってくるのを待つ
				float wait = 8f;
				// Waits up to 8 seconds while cats are still walking here, so late visitors can
				// arrive before the show starts.
				while (GetGotoDecopartsChara() > 0 && wait > 0f)
				{
					wait -= Time.deltaTime;
					yield return null;
				}
			}
			if (restart) continue;

			// With nextPerformance cleared, IsMaxPerformer reports full, and AssignPerformer
			// rejects cats because nowPerformance is set.
			nextPerformance = null;
			nowPerformance = performance;

			// 時間が来たので演奏開始
			_StartPerformance(performance);

			//-----------------------
			// 演奏終了待ち
			//-----------------------
			// 終了待ちの訪問者は一匹以上は送り込む
			_SummonVisitor();

			var performanceState = CharacterState_Decoparts_FunassyiStagePerfomer.am.NowPerformance;
			// Snapshot taken before performers can leave, so the quit wait below still covers cats
			// that release themselves during the show.
			var performerStates = performers.Select(performer => performer.state).ToList();
			// Only counts as an abort when the audience existed at the start and later emptied; a
			// show that began with no visitors runs to the end.
			bool existVisitor = visitorList.Count > 0;
			// _IsAll is false for an empty performer list, so the loop also ends once every
			// performer has left.
			while (_IsAll(performanceState))
			{
				// 訪問者がいなくなったら演奏強制終了
				if (existVisitor && visitorList.Count == 0)
				{
					_AbortPerformance();
					break;
				}
				yield return null;
			}

			//-----------------
			// アンコール確率算出
			//-----------------
			bool encore = UnityEngine.Random.Range(0, 100) < 70;

			if (encore)
			{
				_EncorePerformer();
			}

			// 強制終了してない&&オブジェクト配置中
			if (!IsPerformerAbort() && objManager.IsFixed())
			{
				float gladTime = UnityEngine.Random.Range(6f, 8f);
				// Runs for 6–8 seconds, or less if objects stop being fixed, cheering and making
				// visitors glad every frame.
				for(float t = 0f; t < gladTime && objManager.IsFixed(); t += Time.deltaTime)
				{
					PlayCheerSE();
				    ActionVisitor(VisitorAction.Glad, 0.5f);
				    yield return null;
				}
			}

			if (!encore)
			{
				// Without an encore the audience is told to quit, and the round does not end until
				// every snapshotted performer reports QuitState.
				_ExitVisitor();

				// 意地でも帰らないねこがいたら一緒に離れるまで残る
				while (!performerStates.All(state => state.QuitState))
				{
					yield return null;
				}
			}

			nowPerformance = null;
		}
	}

	private Performance _SetNextPerformance()
	{
		// Also stores the pick in nextPerformance, which gates AssignPerformer, FullPerformer and
		// _SummonPerformer.
		return nextPerformance = _GetRandomPerformance();
	}

	public void PlayStageBGM()
	{
		// Only patterns with enabledBgm turn on the lights and play their BGM through the base
		// class.
		if (nowPerformance == null || !nowPerformance.enabledBgm) return;
        SetActiveLightObject();
		bgm = nowPerformance.playBGM;
		PlayBGM(true);
	}

	public void StopStageBGM()
	{
		if (nowPerformance == null || !nowPerformance.enabledBgm) return;
		SetInactiveLightObject();
		PlaySE();
		StopBGM();
	}

	public void PlayCheerSE()
	{
		if (!objManager.IsFixed() || visitorList.Count == 0) return;

		SoundManager.SE[] cheerSE = new SoundManager.SE[] {
			SoundManager.SE.CatVoice1,
			SoundManager.SE.CatVoice2,
			SoundManager.SE.CatVoice3,
			SoundManager.SE.CatVoice4,
			SoundManager.SE.CatVoice5,
		};

		var se = cheerSE[UnityEngine.Random.Range(0, cheerSE.Length)];
		var soundManager = EL_Singleton<SoundManager>.GetInstance();
		// Only the same voice is suppressed while it plays, so different voices may overlap.
		if (soundManager.IsPlayingSE(se))
			return;
		soundManager.Play(se, -1);
	}

	#endregion

	#region Performance

	private Performance _GetRandomPerformance()
	{
		// Each pattern plays once per shuffled round; with 3 patterns, indices 0, 1 and 2 are
		// used, and then the list is reshuffled.
		if (shufflePerfomances.Count <= selectedPerformance)
		{
			ArrayUtility_.Shuffle(shufflePerfomances);
			selectedPerformance = 0;
		}
		return shufflePerfomances[selectedPerformance++];
	}

	public bool NowPerformance { get { return nowPerformance != null; } }

	/// <summary>
	/// パフォーマーにアンコールさせる
	/// </summary>
	private void _EncorePerformer()
	{
		foreach (Performer performer in performers)
		{
			performer.state.Encore();
		}
	}

	#endregion

	#region Performer

	/// <summary>
	/// 演奏者が登録した時のパフォーマーの作成
	/// </summary>
	/// <param name="chara">キャラ.</param>
	/// <param name="state">ステートデータ</param>
	/// <returns>パフォーマーのデータ</returns>
	public Performer AssignPerformer(Character chara, CharacterState_Decoparts_FunassyiStagePerfomer state)
	{
		// 演奏中
		if (nowPerformance != null)
		{
			return null;
		}

		// 満席
		if (nextPerformance == null || nextPerformance.startPoint.Length <= performers.Count)
		{
			return null;
		}

		var performer = new Performer();
		performer.state = state;
		performer.chara = chara;
		// Indices follow registration order and pick the waiting point and the pattern's per-slot
		// data.
		performer.index = performers.Count;

		performers.Add(performer);

		return performer;
	}

	public void NotifyLeave(CharacterState_Decoparts_FunassyiStagePerfomer state)
	{
		foreach (var performer in performers)
		{
			// Every performer except the leaving one is notified.
			if (performer.state != state)
			{
				performer.state.NotifyLeave(state);
			}
		}
	}

	/// <summary>
	/// 演奏者リストから削除する
	/// </summary>
	/// <param name="performer">パフォーマー</param>
	public void ReleasePerformer(Performer performer)
	{
		performers.Remove(performer);

		// Closes the gap: removing index 1 from 0, 1, 2 renumbers the rest to 0, 1, so their
		// waiting points and slots shift.
		for(int i = 0; i < performers.Count; i++)
		{
			performers[i].index = i;
		}
	}

	/// <summary>
	/// 演奏開始
	/// </summary>
	/// <param name="performance">使う演奏パターン</param>
	private void _StartPerformance(Performance performance)
	{
		foreach (Performer performer in performers)
		{
			performer.state.StartPerformance(performance);
		}
		// This class sets the flag here and does not clear it.
		EntryPerformer = true;
	}

	/// <summary>
	/// 演奏者に演奏を中断させる
	/// </summary>
	private void _AbortPerformance()
	{
		foreach (Performer performer in performers)
		{
			performer.state.AbortPerformance = true;
		}
	}

	public bool IsPerformerAbort()
	{
		// Always false between performances, even if a flag is still set on a performer.
		if (nowPerformance == null) return false;
		return performers.Any(perfoermer => perfoermer.state.AbortPerformance);
	}

	/// <summary>
	/// 全演奏者がステージの台の前に集まっているか
	/// </summary>
	/// <returns></returns>
	public bool IsAllStandby()
	{
		// The state values are combined as bit flags; _IsAll accepts each performer in either
		// state.
		return _IsAll(
			CharacterState_Decoparts_FunassyiStagePerfomer.am.StandBy | CharacterState_Decoparts_FunassyiStagePerfomer.am.Wait
		);
	}

	private bool _IsAllWait()
	{
		return _IsAll(CharacterState_Decoparts_FunassyiStagePerfomer.am.Wait);
	}

	private bool _Any(CharacterState_Decoparts_FunassyiStagePerfomer.am state)
	{
		if (performers.Count == 0)
		{
			return false;
		}

		// Compares the whole state value, unlike the bitwise test in _IsAll.
		return performers.Any(performer => performer.state.PerformerState == state);
	}

	private bool _IsAll(CharacterState_Decoparts_FunassyiStagePerfomer.am state)
	{
		// False when nobody is registered, which is what ends the show wait in _Routine and keeps
		// the gathering loop running.
		if (performers.Count == 0)
		{
			return false;
		}

		return performers.All(performer => (performer.state.PerformerState & state) != 0);
	}

	/// <summary>
	/// 左右反転と座標変換して実際の座標を返す
	/// </summary>
	/// <param name="performer">パフォーマー</param>
	/// <returns>実際の座標</returns>
	public Vector3 GetPerformerWaitPoint(Performer performer)
	{
		return TransformPoint(performerWaitingPoint[performer.index]);
	}

	public bool FullPerformer(Performer performer)
	{
		if (nextPerformance == null) return false;
		// True when the performer's index lies beyond the next pattern's slot count.
		return nextPerformance.startPoint.Length <= performer.index;
	}

	public bool IsSinger(Performer performer)
	{
		// False outside a show or when the pattern has no singer flag for this slot.
		if (nowPerformance == null || nowPerformance.singer == null ||
			nowPerformance.singer.Length <= performer.index)
		{
			return false;
		}

		return nowPerformance.singer[performer.index];
	}

	#endregion

	#region Visitor

	private void ActionVisitor(VisitorAction action, float period)
	{
		// One absolute time is computed up front, so every visitor shares the same deadline.
		long time = GameController.GetAfterTime(period);
		foreach (Visitor visitor in visitorList)
		{
			// Released seats keep their Visitor object with a null state, so they are skipped.
			if (visitor.state != null)
			{
				visitor.state.Action(action, time);
			}
		}
	}

	/// <summary>
	/// 客を新規に作成してリストにセットする
	/// </summary>
	/// <param name="index">インデックス</param>
	/// <returns>訪問者フリーリストのノード</returns>
	private LinkedListNode<Visitor> _CreateVisitor(int index)
	{
		Visitor visitor = new Visitor();
		visitor.index = index;
		// The node starts unattached; the caller links it into freeVisitorList.
		visitor.node = new LinkedListNode<Visitor>(visitor);
		return visitor.node;
	}

	/// <summary>
	/// 訪問者のインデックスをリセットする
	/// </summary>
	private void _ResetVisitorIndex()
	{
		// 見學ポイント数の取得
		int division = visitorDefines[visitorDefineIndex].waitPoints.Length;
		// 現在の見学者数取得
		int count = visitorList.Count + freeVisitorList.Count;
		// 見学者数と見学ポイント数が一致した場合は処理なし
		if (count == division)
		{
			return;
		}
		// 見学者数の方が見学ポイント数より少ない場合は足りない分を追加する
		else if (count < division)
		{
			// Growing keeps existing indices and adds seats; with 8 points and 5 seats, indices 5,
			// 6 and 7 are appended.
			for (int i = count; i < division; i++)
			{
				freeVisitorList.AddLast(_CreateVisitor(i));
			}
			return;
		}

		Visitor[] visitors = new Visitor[visitorList.Count];
		int n = 0;
		foreach (Visitor visitor in visitorList)
		{
			visitors[n++] = visitor;
		}
		// Shrinking sorts occupied seats by old index and renumbers them 0.., keeping their
		// relative order, and then rebuilds the free seats after them.
		Array.Sort(visitors, new VisitorCompare());

		for (int i = 0; i < visitors.Length; i++)
		{
			visitors[i].index = i;
		}
		freeVisitorList.Clear();
		for (int i = visitors.Length; i < division; i++)
		{
			freeVisitorList.AddLast(_CreateVisitor(i));
		}
	}

	/// <summary>
	/// 訪問者を登録
	/// </summary>
	/// <param name="chara">客</param>
	/// <param name="state">状態マネージャー</param>
	/// <returns>見学者データ</returns>
	public Visitor AssignVisitor(Character chara, CharacterState_Decoparts_FunassyiStage state)
	{
		// 見学者数
		int visitorCount = visitorList.Count;
		// 見学者数が見学出来る最大数を超えている場合は登録不可
		if (maxVisitor <= visitorCount)
		{
			return null;
		}
		// 見学者数が0人の場合はインデックスリセット
		if (visitorCount == 0)
		{
			// The first visitor always starts on the smallest layout with fresh seats.
			visitorDefineIndex = 0;
			_ResetVisitorIndex();
		}
		// 出入りの調整を行う
		else
		{
			// Sized with the count before this visitor is added, so the layout grows as soon as
			// its points would be all used.
			_ResizeVisitor();
		}

		// Takes the first free seat, so the front of the layout fills first.
		var node = freeVisitorList.First;
		freeVisitorList.RemoveFirst();
		visitorList.AddLast(node);
		node.Value.chara = chara;
		node.Value.state = state;

		return node.Value;
	}

	/// <summary>
	/// 訪問者を離す
	/// </summary>
	/// <param name="visitor">訪問者</param>
	public void ReleaseVisitor(Visitor visitor)
	{
		if (visitor != null)
		{
			var node = visitor.node;
			// Clearing state makes ActionVisitor skip the seat; the node returns to the free list
			// for reuse.
			visitor.state = null;
			visitor.chara = null;
			visitorList.Remove(node);
			freeVisitorList.AddLast(node);
			_ResizeVisitor();
		}
	}

	/// <summary>
	/// 訪問者のサイズを見学者数に合わせる
	/// </summary>
	private void _ResizeVisitor()
	{
		int visitorCount = visitorList.Count;
		var oldVisitorDefineIndex = visitorDefineIndex;
		// Shrinking happens only between shows, so seats do not move during a performance.
		if (nowPerformance == null) {
			while(visitorDefineIndex > 0 && visitorCount <= visitorDefines[visitorDefineIndex - 1].waitPoints.Length) visitorDefineIndex--;
		}
		while (visitorDefines[visitorDefineIndex].waitPoints.Length <= visitorCount && visitorCount < maxVisitor) visitorDefineIndex++;
		// Seats are rebuilt only when the layout actually changed.
		if (oldVisitorDefineIndex == visitorDefineIndex) return;
		_ResetVisitorIndex();
	}

	public void _ExitVisitor()
	{
		foreach(Visitor visitor in visitorList)
		{
			// Every registered visitor is asked to quit.
			visitor.state.Quit();
		}
	}

	/// <summary>
	/// 見学者の見学位置の取得
	/// </summary>
	/// <param name="visitor">見学者</param>
	/// <returns>見学者の見学位置</returns>
	public Vector3 GetVisitorPosition(Visitor visitor)
	{
		// Returns the transformed seat of the active layout, so it follows layout changes and
		// position or turn updates.
		return visitorDefines[visitorDefineIndex].waitPointsOnGame[visitor.index];
	}

	#endregion

	#region Summon

	private void _SummonVisitor()
	{
		if (visitorList.Count >= maxVisitor) return;

		// Cats already registered as visitors or performers are excluded; the found cats walk here
		// with no target point and join as visitors on arrival.
		var chara = CatController.GetNearFreeWalkCat(transform.localPosition, 64,
			visitorList.Select(visitor => visitor.chara).Union(performers.Select(performer => performer.chara)).ToArray(),
			true);
		foreach (Character c in chara)
		{
			c.ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(objManager), false);
		}
	}

	/// <summary>
	/// 近くのねこを演奏者として召喚する
	/// </summary>
	private void _SummonPerformer()
	{
		if (IsMaxPerformer()
			|| objManager == null || !objManager.IsFixed())
		{
			return;
		}

		// The int Range(2, 4) asks for 2 or 3 cats, excluding current visitors and performers.
		Character[] chara = CatController.GetNearFreeWalkCat(transform.localPosition, UnityEngine.Random.Range(2, 4),
			visitorList.Select(visitor => visitor.chara).Union(performers.Select(performer => performer.chara)).ToArray(), true);

		if (chara.Length <= 0)
		{
			if (performers.Count >= nextPerformance.startPoint.Length)
			{
				return;
			}

			// 空いているパフォーマー待機場所ある時
			chara = visitorList.Select(visitor => visitor.chara).Take(nextPerformance.startPoint.Length - performers.Count).ToArray();
			if (chara.Length <= 0) return;
		}

		int size = performers.Count;
		// Example: 1 performer, 4 slots and 3 cats found gives 3 cats for points 1–3; with 3
		// performers, 1 cat goes to point 3 and the other 2 join as visitors.
		int perfomerChangeCount = Mathf.Max(0, Mathf.Min(chara.Length, nextPerformance.startPoint.Length - size));
		for (int i = 0; i < perfomerChangeCount; i++)
		{
			Vector3 point = RevisionTurn(performerWaitingPoint[i + size]);
			chara[i].ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(objManager, point), false);
		}
		if (visitorList.Count < maxVisitor)
		{
			for (int i = perfomerChangeCount; i < chara.Length; i++)
			{
				chara[i].ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(objManager), false);
			}
		}
	}

	private bool IsMaxPerformer()
	{
        // With no pattern chosen, the stage counts as full, so nothing is summoned.
        if (nextPerformance == null) return true;
        return performers.Count >= nextPerformance.startPoint.Length;
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if (IsAllBusy()) return null;
		// Only cats with no state or walking here through GotoDecoparts are accepted.
		if (chara.CurrentState != null && chara.CurrentState.State != CharacterState.GotoDecoparts) return null;

		// The position relative to the stage is mirrored like the stored points, so both are
		// compared in the same frame.
		var pos = RevisionTurn(chara.transform.localPosition - transform.localPosition);
		Vector3[][] points = {
			performerWaitingPoint,
			entryPoints,
		};
		var states = new []
		{
			CharacterState.Decoparts_FunassyiStagePerfomer,
			CharacterState.Decoparts_FunassyiStage,
		};
		// Performer waiting points are checked before entry points, so a cat near both joins as a
		// performer.
		for (int j = 0; j < points.Length; j++)
		{
			var w = points[j];
			if (w == null) continue;
			foreach (Vector3 p in w)
			{
				// 入口との距離チェック
				if ((p - pos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
				{
					continue;
				}

				var param = new RoutineParam();
				return CreateParam(states[j], param);
			}
		}
		return null;
	}

	#endregion
}
