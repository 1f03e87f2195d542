/*
 * Runs a stage decoration where nearby cats gather as visitors and, up to the chosen performance's
 * startPoint count, as performers. A coroutine started in Start loops without end. Each round
 * waits until the object manager is fixed and someone has arrived, then summons cats until every
 * performer waits. It then starts the performance, watches it, may run an encore, plays cheers,
 * and draws the next performance from a shuffled bag. Visitors are pooled LinkedList nodes that
 * move between a free list and a busy list, each indexing a wait point of the current layout.
 * Character states call back through the Assign and Release methods.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Halloween15Stage : DecopartsManager // *Custom: Halloween15Stage
{
	/// <summary>
	/// One visitor layout; _ResizeVisitor moves to the next entry by index once the crowd reaches
	/// the current entry's wait point count.
	/// </summary>
	[System.Serializable]
	public class VisitorDefine
	{

		public Vector3[] waitPoints;

		/// <summary>
		/// World-space copy of waitPoints with depth adjustment, rebuilt by _ResetPoints and never
		/// saved by Unity.
		/// </summary>
		[System.NonSerialized]
		[HideInInspector]
		public Vector3[] waitPointsOnGame;
	}

	[SerializeField]
	private Vector3 lookPoint;

	[SerializeField]
	private Vector3 visitorsCenter;

	[SerializeField]
	public Vector3[] entryPoints;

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

	[SerializeField]
	public float minVisitorActionInterval = 3.0f;

	[SerializeField]
	public float maxVisitorActionInterval = 5.0f;
	[SerializeField]
	private int maxVisitor = 28;

	[SerializeField]
	private float summonPerfoermerInterval = 1.0f;
	[SerializeField]
	public GameObject[] micstands;

	[SerializeField]
	public Vector3 micstandOffset;

	/// <summary>
	/// Refreshed by _ResetPoints on Awake and on every position or turn change.
	/// </summary>
	private Vector3 lookPointOnGame;
	public Vector3 GetLookPoint()
	{
		return lookPointOnGame;
	}

	private Vector3 visitorCenterOnGame;
	public Vector3 GetVisitorCenter()
	{
		return visitorCenterOnGame;
	}

	/// <summary>
	/// Entry points are mirrored by RevisionTurn to match the stage's current turn.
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

	/// <summary>
	/// Animation is allowed only while no performer is assigned.
	/// </summary>
	public override bool IsAnimationEnable()
	{
		return 0 >= performers.Count;
	}

	[SerializeField]
	public bool isLightingEnable;

	[SerializeField]
	public List<GameObject> lightObjects;

	[SerializeField]
	public List<Color> lightColors;

	/// <summary>
	/// With lighting on, the performance name picks fixed list entries (Theater1 uses 0 and 1,
	/// Theater2 uses 2, Theater3 uses 3 and 4), so Theater3 needs five light objects; other names
	/// light nothing. Off switches every light off.
	/// </summary>
	public void SetLight(bool lighting, Performance performance = null)
	{
		if (lighting) {
			switch (performance.name) {
				case "Theater1":
					lightObjects[0].SetActive(true);
					lightObjects[1].SetActive(true);
					break;
				case "Theater2":
					lightObjects[2].SetActive(true);
					break;
				case "Theater3":
					lightObjects[3].SetActive(true);
					lightObjects[4].SetActive(true);
					break;
			}
		} else {
			lightObjects.ForEach(o => {
				o.SetActive(false);
			});
		}
	}

	// カーテン　
	[SerializeField]
	public List<GameObject> curtainOpenObjects;
	[SerializeField]
	public List<GameObject> curtainCloseObjects;
	[SerializeField]
	public List<exSpriteAnimation> curtainAnimations;

	/// <summary>
	/// Swaps to the open sprites and plays each one's clip, named by prefix plus object name; it
	/// yields one frame without waiting for the clips to end.
	/// </summary>
	public IEnumerator OpenCurtain()
	{
		curtainCloseObjects.ForEach(o => {
			o.SetActive(false);
		});
		curtainOpenObjects.ForEach(o => {
			o.SetActive(true);
			o.transform.GetComponent<exSpriteAnimation>().Play("Halloween15Stage_Curtain_Open_" +  o.name);
		});
		yield return null;
	}

	/// <summary>
	/// Plays the close clips on the open sprites and waits frame by frame until
	/// IsCurtainAnimating(false) reports done, then shows the closed sprites in their place.
	/// </summary>
	public IEnumerator CloseCurtain()
	{
		curtainOpenObjects.ForEach(o => {
			o.SetActive(true);
			o.transform.GetComponent<exSpriteAnimation>().Play("Halloween15Stage_Curtain_Close_" + o.name);
		});
		while(IsCurtainAnimating(false)) {
			yield return null;
		}
		curtainCloseObjects.ForEach(o => {
			o.SetActive(true);
		});
		curtainOpenObjects.ForEach(o => {
			o.SetActive(false);
		});
	}

	/// <summary>
	/// The loop returns on its first pass, so the result comes from the first entry of
	/// curtainAnimations; an empty list gives false.
	/// </summary>
	public bool IsCurtainAnimating(bool open)
	{
		foreach(var animation in curtainAnimations)
		{
			if (open)
				return animation.IsPlaying("Halloween15Stage_Curtain_Open_" + animation.transform.name);
			else
				return animation.IsPlaying("Halloween15Stage_Curtain_Close_" + animation.transform.name);
		}
		return false;
	}

	void Start ()
	{
		StartCoroutine(_Routine());
	}

	/// <summary>
	/// Returns null when there is no current performance or the performer's index falls outside
	/// micstands or micstandEnable. Visibility is read from the x scale, which Awake sets to zero.
	/// If the wanted state already matches, the stand is returned as is. Otherwise, when enabled,
	/// it is placed at the performer's start point plus micstandOffset, mirrored by turn, and
	/// MicstandShow plays.
	/// </summary>
	public GameObject SetActiveMicstand(Performer performer)
	{
		int idx = performer.index;
		if (null == nowPerformance || micstands.Length <= idx || nowPerformance.micstandEnable.Length <= idx) {
			return null;
		}
		var micstand = micstands[idx];
		bool enable = null != nowPerformance && nowPerformance.micstandEnable[idx];
		bool shown = micstand.transform.localScale.x > 0.01f;
		if (shown == enable) {
			return micstand;
		}
		if (enable) {
			micstand.transform.localPosition = RevisionTurn(nowPerformance.startPoint[idx] + micstandOffset);
			micstand.GetComponent<Animation>().Play("MicstandShow");
		}
		return micstand;
	}

	/// <summary>
	/// A stand still playing MicstandShow counts as shown even at small scale, so a hide request
	/// mid-show still plays MicstandHide; null is ignored.
	/// </summary>
	public void SetInactiveMicstand(GameObject micstand)
	{
		if(micstand == null)
			return;
		Animation anim = micstand.GetComponent<Animation> ();
		bool isPlayingShowAnim = anim.IsPlaying("MicstandShow");
		bool shown = micstand.transform.localScale.x > 0.01f || isPlayingShowAnim;
		if (shown) {
			anim.Play("MicstandHide");
		}
	}

	/// <summary>
	/// goto RESTART jumps to the end of the loop body, so a new performance is drawn whenever the
	/// stage empties during gathering.
	/// </summary>
	private IEnumerator _Routine()
	{
		Performance performance = _SetNextPerformance();
		for (;;) {
			while (objManager == null || !objManager.IsFixed()) {
				yield return null;
			}
			// Idles until at least one visitor or performer has arrived.
			while (visitorList.Count == 0 && performers.Count == 0) {
				yield return null;
			}
			// Gathering lasts until performers fill every startPoint slot and all of them are in
			// Wait.
			while (performers.Count < performance.startPoint.Length || !_IsAllWait()) {
				if (visitorList.Count == 0 && performers.Count == 0) {
					performance = _SetNextPerformance();
					goto RESTART;
				}

				float summonInterval = 0f;
				// Three performer summons two seconds apart come before a single visitor call.
				for (int i = 0; i < 3; i++) {
					_SummonPerformer();
					yield return new WaitForSeconds(2f);
				}
				_SummonVisitor();
				while (performers.Count < performance.startPoint.Length || !_IsAllWait()) {
					if (visitorList.Count == 0 && performers.Count == 0) {
						performance = _SetNextPerformance();
						goto RESTART;
					}
					// Frame time builds up in summonInterval; once it exceeds
					// summonPerfoermerInterval a summon fires and the interval is subtracted,
					// keeping the remainder (interval 1.0, total 1.02 leaves 0.02).
					if (summonInterval > summonPerfoermerInterval) {
						_SummonPerformer();
						summonInterval -= summonPerfoermerInterval;
					}
					summonInterval += Time.deltaTime;
					yield return null;
				}

				// Waits up to 8 seconds while GetGotoDecopartsChara returns above zero.
				float wait = 8f;
				while (0 < GetGotoDecopartsChara() && 0f < wait) {
					wait -= Time.deltaTime;
					yield return null;
				}
			}
			// Clearing nextPerformance makes IsMaxPerformer true and stops new performer summons
			// while the show runs.
			nextPerformance = null;
			nowPerformance = performance;

			_StartPerformance(performance);
			_SummonVisitor();

			// The show runs while every performer's state shares a flag with Wait, NowPerformance
			// or StandBy.
			var performanceState = CharacterState_Decoparts_Halloween15StagePerformer.an.Wait
									| CharacterState_Decoparts_Halloween15StagePerformer.an.NowPerformance
									| CharacterState_Decoparts_Halloween15StagePerformer.an.StandBy;
			// States are captured now so the later quit check still covers performers that release
			// themselves meanwhile.
			var performerStates = performers.Select(performer => performer.state).ToList();

			// The show aborts only if it started with visitors and all of them have since left.
			bool existVisitor = 0 < visitorList.Count;
			while (_IsAll(performanceState)) {
				if (existVisitor && visitorList.Count == 0) {
					_AbortPerformance();
					break;
				}
				yield return null;
			}

			// Random.Range(0, 100) gives integers 0 to 99, so 70 of 100 values trigger an encore.
			bool encore = Random.Range(0, 100) < 70;
			if (encore) {
				_EncorePerformer();
			}

			// For 6 to 8 seconds, unless aborted or the object manager is unfixed, each frame
			// tries a cheer voice and sends Glad with a 0.5 period.
			if (!IsPerformerAbort() && objManager.IsFixed()) {
				for (float gladTime = Random.Range(6f, 8f), t = 0f; t < gladTime && objManager.IsFixed(); t += Time.deltaTime) {
					PlayCheerSE();
					ActionVisitor(VisitorAction.Glad, 0.5f);
					yield return null;
				}
			}
			// Without an encore, visitors are sent away and the loop waits for each captured
			// performer state to reach QuitState; with one, visitors stay for the next draw.
			if (!encore) {
				_ExitVisitor();
				while (!performerStates.All(state => state.QuitState)) {
					yield return null;
				}
			}
			nowPerformance = null;
			performance = _SetNextPerformance();

			RESTART:;
		}
	}

	/// <summary>
	/// Stores the draw as nextPerformance, which gates performer summoning and assignment.
	/// </summary>
	private Performance _SetNextPerformance()
	{
		return nextPerformance = _GetRandomPerformance();
	}

	public void PlayStageBGM()
	{
		if (null == nowPerformance || !nowPerformance.enabledBgm) {
			return;
		}
		bgm = nowPerformance.playBGM;
		PlayBGM(true);
	}

	public void StopStageBGM()
	{
		if (null == nowPerformance || !nowPerformance.enabledBgm) {
			return;
		}
		StopBGM();
	}

	/// <summary>
	/// Skipped when the objects are unfixed or no visitor is present. One of five voices is picked
	/// at random and played only if it is not already playing, so per-frame calls don't stack the
	/// same voice.
	/// </summary>
	public void PlayCheerSE()
	{
		if (!objManager.IsFixed() || 0 >= visitorList.Count) {
			return;
		}
		SoundManager.SE[] seList = {
			SoundManager.SE.CatVoice1,
			SoundManager.SE.CatVoice2,
			SoundManager.SE.CatVoice3,
			SoundManager.SE.CatVoice4,
			SoundManager.SE.CatVoice5
		};
		SoundManager.SE se = seList[Random.Range(0, seList.Length)];
		SoundManager mgr = EL_Singleton<SoundManager>.GetInstance();
		if (!mgr.IsPlayingSE(se)) {
			mgr.Play(se, -1);
		}
	}

	[SerializeField]
	public Performance[] performances;
	private List<Performance> shufflePerfomances;
	/// <summary>
	/// Position in the shuffle bag; Awake sets it to Count so the first draw shuffles.
	/// </summary>
	private int selectedPerformance;

	private Performance nextPerformance;
	private Performance nowPerformance;

	/// <summary>
	/// Shuffle-bag draw: each performance comes once per round. With three entries, draws return
	/// slots 0, 1 and 2, and the fourth draw reshuffles.
	/// </summary>
	private Performance _GetRandomPerformance()
	{
		if (shufflePerfomances.Count <= selectedPerformance) {
			shufflePerfomances.Shuffle();
			selectedPerformance = 0;
		}
		return shufflePerfomances [selectedPerformance++];
	}

	public bool NowPerformance
	{
		get
		{
			return null != nowPerformance;
		}
	}

	public bool EntryPerformer;

	/// <summary>
	/// The micstands array length sets how many children named micstand0, micstand1 and so on are
	/// looked up. Each replaces its array entry and starts at zero scale, and every performance's
	/// BGM is preloaded.
	/// </summary>
	protected override void Awake()
	{
		base.Awake ();
		_ResetPoints();
		shufflePerfomances = new List<Performance> (performances);
		selectedPerformance = shufflePerfomances.Count;

		for (int idx = 0; idx < micstands.Length; ++idx) {
			Transform micstandTransform = transform.FindChild ("micstand" + idx);
			micstands [idx] = micstandTransform.gameObject;
			micstandTransform.localScale = Vector3.zero;
		}

		for (int idx = 0; idx < performances.Length; ++idx) {
			SoundDelayLoad (performances [idx].playBGM);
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

	/// <summary>
	/// Arrays are reused when already long enough, so only the first pp.Length entries are
	/// rewritten.
	/// </summary>
	private void _ResetPoints()
	{
		for (var i=0; i<visitorDefines.Length; ++i) {
			var defs = visitorDefines[i];

			var pp = defs.waitPoints;
			if (defs.waitPointsOnGame == null || defs.waitPointsOnGame.Length < pp.Length) {
				defs.waitPointsOnGame = new Vector3[pp.Length];
			}
			Vector3[] tmp = defs.waitPointsOnGame;
			for (int j=0; j<pp.Length; ++j) {
				Vector3 p = pp[j];
				// For a point with y 2, z rises by 0.6.
				p.z = p.z + p.y*0.3f;	// z値の調整（手前のキャラは上に表示されるように）
				tmp[j] = TransformPoint(p);
			}
		}

		lookPointOnGame = TransformPoint(lookPoint);
		visitorCenterOnGame = TransformPoint(visitorsCenter);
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
		return 0 < visitorList.Count;
	}

	public enum VisitorAction
	{
		None = 0,
		Glad = 1,
		AngryOrHeartBroken = 2,
	}

	/// <summary>
	/// Each visitor with a state gets the action along with GameController.GetAfterTime(period);
	/// slots whose state is null are skipped.
	/// </summary>
	private void ActionVisitor(VisitorAction action, float period)
	{
		long gametime = GameController.GetAfterTime(period);
		foreach (var visitor in visitorList) {
			if (visitor.state == null) {
				continue;
			}
			visitor.state.Action(action, gametime);
		}
	}

	/// <summary>
	/// Orders visitors by ascending index.
	/// </summary>
	private class VisitorCompare : Comparer<Visitor>
	{
		public override int Compare(Visitor x, Visitor y)
		{
			return x.index - y.index;
		}
	}


	/// <summary>
	/// A pooled visitor slot; holding its own node lets it move between the free and busy lists
	/// without a search.
	/// </summary>
	public class Visitor
	{
		public LinkedListNode<Visitor> node;
		public int index;
		public Character chara;
		public CharacterState_Decoparts_Halloween15Stage state;
	}

	private LinkedList<Visitor> freeVisitorList = new LinkedList<Visitor>();
	private LinkedList<Visitor> visitorList = new LinkedList<Visitor>();

	private int visitorDefineIndex;

	private LinkedListNode<Visitor> _CreateVisitor(int index)
	{
		var visitor = new Visitor();
		visitor.index = index;
		visitor.node = new LinkedListNode<Visitor>(visitor);
		return visitor.node;
	}

	/// <summary>
	/// Makes busy plus free slots equal the current layout's capacity. When growing, free slots
	/// with the next indices are added. When shrinking, busy visitors are renumbered from 0 in
	/// their old index order and the free list is rebuilt above them: capacity 6 with visitors at
	/// 1, 4 and 7 gives 0, 1 and 2, with free slots 3 to 5.
	/// </summary>
	private void _ResetVisitorIndex()
	{
		int capacity = visitorDefines[visitorDefineIndex].waitPoints.Length;
		int count = visitorList.Count + freeVisitorList.Count;
		if (count == capacity) {
			return;
		}
		if (count < capacity) {
			for (int i=count;i<capacity;++i) {
				freeVisitorList.AddLast (_CreateVisitor (i));
			}
		} else {
			var visitors = new Visitor[visitorList.Count];
			int j = 0;
			foreach (var visitor in visitorList) {
				visitors [j++] = visitor;
			}
			System.Array.Sort (visitors, new VisitorCompare ());
			for (int i=0;i<visitors.Length;++i) {
				visitors [i].index = i;
			}
			freeVisitorList.Clear ();
			for (int i=visitors.Length;i<capacity;++i) {
				freeVisitorList.AddLast (_CreateVisitor (i));
			}
		}
	}
	

	/// <summary>
	/// Returns null at maxVisitor. The first visitor resets to layout 0; later ones resize using
	/// the count before adding, so a free slot is ready before the first free node is taken.
	/// </summary>
	public Visitor AssignVisitor(Character chara, CharacterState_Decoparts_Halloween15Stage state)
	{
		int count = visitorList.Count;
		if (count >= maxVisitor) {
			return null;
		}

		if(count == 0) {
			visitorDefineIndex = 0;
			_ResetVisitorIndex();
		} else {
			_ResizeVisitor();
		}

		var node = freeVisitorList.First;
		freeVisitorList.RemoveFirst();
		visitorList.AddLast(node);
		node.Value.chara = chara;
		node.Value.state = state;
		return node.Value;
	}

	/// <summary>
	/// The slot is cleared and returned to the end of the free list, and the layout may shrink.
	/// </summary>
	public void ReleaseVisitor(Visitor visitor)
	{
		if(visitor != null) {
			var node = visitor.node;
			visitor.state = null;
			visitor.chara = null;
			visitorList.Remove(node);
			freeVisitorList.AddLast(node);
			_ResizeVisitor();
		}
	}

	/// <summary>
	/// Layouts shrink only when no performance runs, stepping down while the crowd fits the
	/// previous one. They grow while the current capacity is at or below the count and the count is
	/// under maxVisitor. With capacities 4 and 8 and four visitors on layout 0, the index moves to
	/// 1. Any change reindexes the pool.
	/// </summary>
	private void _ResizeVisitor()
	{
		int count = visitorList.Count;
		int oldIndex = visitorDefineIndex;
		if (nowPerformance == null) {
			while(visitorDefineIndex > 0 && count <= visitorDefines[visitorDefineIndex-1].waitPoints.Length) {
				visitorDefineIndex--;
			}
		}
		while(visitorDefines[visitorDefineIndex].waitPoints.Length <= count && count < maxVisitor) {
			visitorDefineIndex++;
		}
		if(oldIndex != visitorDefineIndex) {
			_ResetVisitorIndex();
		}
	}

	public void _ExitVisitor()
	{
		foreach (var visitor in visitorList) {
			visitor.state.Quit();
		}
	}

	public Vector3 GetVisitorPosition(Visitor visitor)
	{
		return visitorDefines[visitorDefineIndex].waitPointsOnGame[visitor.index];
	}

	/// <summary>
	/// Passes 15 to CatController.GetNearFreeWalkCat, excluding current visitors and performers,
	/// and sends the cats found here with no target point.
	/// </summary>
	private void _SummonVisitor()
	{
		if(visitorList.Count >= maxVisitor) {
			return;
		}

		var chara = CatController.GetNearFreeWalkCat(transform.localPosition, 15,
			visitorList.Select(visitor => visitor.chara).Union(performers.Select(performer => performer.chara)).ToArray());
		foreach(var cat in chara) {
			cat.ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(objManager));
		}
	}

	/// <summary>
	/// Asks for 2 or 3 nearby cats, since the integer Random.Range excludes its maximum; if none
	/// are found, existing visitors fill the open performer slots. The first canDecoparts cats go
	/// to the waiting points after those already taken, and the rest come as visitors if there is
	/// room. With 3 start points, 1 performer and 3 cats, two go to points 1 and 2 and one becomes
	/// a visitor.
	/// </summary>
	private void _SummonPerformer()
	{
		if (IsMaxPerformer() || objManager == null || !objManager.IsFixed()) {
			return;
		}

		var chara = CatController.GetNearFreeWalkCat(transform.localPosition, Random.Range(2, 4),
			visitorList.Select(visitor => visitor.chara).Union(performers.Select(performer => performer.chara)).ToArray());
		if (chara.Length <= 0) {
			if (performers.Count >= nextPerformance.startPoint.Length) {
				return;
			}
			chara = visitorList.Select(visitor => visitor.chara).Take(nextPerformance.startPoint.Length - performers.Count).ToArray();
			if (chara.Length <= 0) {
				return;
			}
		}
		int beforePerformers = performers.Count;
		int canDecoparts = Mathf.Max (0, Mathf.Min(chara.Length, nextPerformance.startPoint.Length - beforePerformers));
		for (int i = 0; i < canDecoparts; i++) {
			Vector3 point = RevisionTurn(performerWaitingPoint[i + beforePerformers]);
			chara[i].ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(objManager, point));
		}
		if (visitorList.Count < maxVisitor) {
			for (int i = canDecoparts; i < chara.Length; i++) {
				chara[i].ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(objManager));
			}
		}
	}

	private bool IsMaxPerformer()
	{
		if(nextPerformance == null) {
			return true;
		}
		return performers.Count >= nextPerformance.startPoint.Length;
	}

	[System.Serializable]
	public class RoutineParam
	{
		public Visitor visitor;
	}

	/// <summary>
	/// Only a character with no state, or one going to decoparts, qualifies. Its position relative
	/// to the stage, mirrored by turn, is checked against performer waiting points first, then
	/// entry points. The first point within ENTRY_DISTANCE_LIMIT_SQR selects the performer or
	/// visitor state.
	/// </summary>
	protected override Param IsUsable(Character chara)
	{
		if (IsAllBusy()) {
			return null;
		}
		if (null != chara.CurrentState &&
			chara.CurrentState.State != CharacterState.GotoDecoparts) {
				return null;
		}
		Vector3 localPoint = RevisionTurn(chara.transform.localPosition - transform.localPosition);
		Vector3[][] points = new Vector3[][] {performerWaitingPoint, entryPoints};
		CharacterState[] nextStates = new CharacterState[] {
			CharacterState.Decoparts_Halloween15StagePerformer,
			CharacterState.Decoparts_Halloween15Stage,
		};
		for (int i=0; i<points.Length; ++i) {
			if (null == points[i]) {
				continue;
			}
			foreach (var point in points[i]) {
				if ((point - localPoint).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
					continue;
				}
				var param = new RoutineParam();
				return CreateParam(nextStates[i], param);
			}
		}
		return null;
	}

	public class Performer
	{
		public CharacterState_Decoparts_Halloween15StagePerformer state;
		public Character chara;
		public int index;
	}

	public class PerformerParam
	{
		public Vector3 point;
	}

	/// <summary>
	/// A performer's index equals its list position; ReleasePerformer keeps this true.
	/// </summary>
	private List<Performer> performers = new List<Performer>();

	private void _EncorePerformer()
	{
		foreach (var performer in performers) {
			performer.state.Encore();
		}
	}

	/// <summary>
	/// Refused during a performance, with no next performance, or when all start slots are taken;
	/// the index records arrival order.
	/// </summary>
	public Performer AssignPerformer(Character chara, CharacterState_Decoparts_Halloween15StagePerformer state)
	{
		if (null != nowPerformance) {
			return null;
		}
		if (null == nextPerformance || nextPerformance.startPoint.Length <= performers.Count) {
			return null;
		}
		var performer = new Performer();
		performer.state = state;
		performer.chara = chara;
		performer.index = performers.Count;
		performers.Add(performer);

		return performer;
	}

	/// <summary>
	/// Tells every other performer that this state is leaving.
	/// </summary>
	public void NotifyLeave(CharacterState_Decoparts_Halloween15StagePerformer state)
	{
		foreach (var performer in performers) {
			if (performer.state != state) {
				performer.state.NotifyLeave(state);
			}
		}
	}

	/// <summary>
	/// Renumbers so indices stay dense: removing index 1 of three moves the old index 2 to 1.
	/// </summary>
	public void ReleasePerformer(Performer performer)
	{
		performers.Remove(performer);
		for (int i = 0; i < performers.Count; i++) {
			performers[i].index = i;
		}
	}

	private void _StartPerformance(Performance performance)
	{
		foreach (var performer in performers) {
			performer.state.StartPerformance(performance);
		}
		EntryPerformer = true;
	}

	private void _AbortPerformance()
	{
		foreach (var performer in performers) {
			performer.state.AbortPerformance = true;
		}
	}

	public bool IsPerformerAbort()
	{
		if (null == nowPerformance) {
			return false;
		}
		return performers.Any(perfoermer => perfoermer.state.AbortPerformance);
	}

	public bool IsAllStandby()
	{
		return _IsAll(CharacterState_Decoparts_Halloween15StagePerformer.an.Wait
						| CharacterState_Decoparts_Halloween15StagePerformer.an.StandBy);
	}

	private bool _IsAllWait()
	{
		return _IsAll(CharacterState_Decoparts_Halloween15StagePerformer.an.Wait);
	}

	/// <summary>
	/// Unlike _IsAll, this compares states for exact equality rather than by flag mask.
	/// </summary>
	private bool _Any(CharacterState_Decoparts_Halloween15StagePerformer.an state)
	{
		if (0 == performers.Count) {
			return false;
		}
		return performers.Any(performer => performer.state.PerformerState == state);
	}

	/// <summary>
	/// An empty performer list gives false, so an empty stage never counts as all waiting.
	/// </summary>
	private bool _IsAll(CharacterState_Decoparts_Halloween15StagePerformer.an state)
	{
		if (0 == performers.Count) {
			return false;
		}
		return performers.All(performer => (performer.state.PerformerState & state) != 0);
	}

	public Vector3 GetPerformerWaitPoint(Performer performer)
	{
		return TransformPoint(performerWaitingPoint[performer.index]);
	}

	/// <summary>
	/// True when the performer's index lies beyond the next performance's start slots.
	/// </summary>
	public bool FullPerformer(Performer performer)
	{
		if (null == nextPerformance) {
			return false;
		}
		return nextPerformance.startPoint.Length <= performer.index;
	}

	/// <summary>
	/// False when there is no performance or singer data, or the index is out of range.
	/// </summary>
	public bool IsSinger(Performer performer)
	{
		if (null == nowPerformance || null == nowPerformance.singer || nowPerformance.singer.Length <= performer.index) {
			return false;
		}
		return nowPerformance.singer[performer.index];
	}

	[System.Serializable]
	public class Performance
	{
		public string name;
		/// <summary>
		/// Its length sets how many performers a performance takes, and each entry anchors that
		/// performer's micstand.
		/// </summary>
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
		public bool[] singer;	// 歌うインデックス
		public bool[] micstandEnable;	// マイクアニメ
	}

	[System.Serializable]
	public class PerformerAction : System.ICloneable
	{
		public CharaAnime anime;
		public bool left;
		public int loopCount = 1;

		/// <summary>
		/// MemberwiseClone gives a shallow copy of the action fields.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
