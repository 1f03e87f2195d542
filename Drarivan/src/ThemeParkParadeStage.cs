/*
 * Runs a parade stage decoration as one endless coroutine. Each round it draws a performance from
 * a shuffled deck and summons nearby free-walking cats. Those cats arrive as performers, matched
 * to waiting points by index, or as visitors, placed on a wait-point layout picked by crowd size.
 * The show starts once every performer reports Wait, and the round winds down when they leave the
 * performance state. Character states join and leave through AssignPerformer/ReleasePerformer and
 * AssignVisitor/ReleaseVisitor, and the coroutine only reads those lists. nextPerformance opens
 * performer entry while recruiting, and nowPerformance marks the live show; Update animates
 * lights, star sprites and a wall clock.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ThemeParkParadeStage : DecopartsManager {
	[SerializeField]
	public float				minVisitorActionInterval	= 3f;
	[SerializeField]
	public float				maxVisitorActionInterval	= 5f;
	[SerializeField]
	Vector3						lookPoint;		//見る向き座標
	[SerializeField]
	Vector3						visitorsCenter;	//一般客が集中する所
	
	[SerializeField]
	int							maxVisitor					= 28;

	[SerializeField]
	public Vector3[]			entryPoints;
	[SerializeField]
	public VisitorDefine[]		visitorDefines;
	[SerializeField]
	public Vector3[]			performerWaitingPoint;
	[SerializeField]
	public Vector3[]			perfomerInRoute;
	[SerializeField]
	public Vector3[]			perfomerOutRoute;
	[SerializeField]
	public Vector3[]			perfomerLastPoint;
	[SerializeField]
	public Vector3[]			perfomerRepeatRoute;
	[SerializeField]
	float						summonPerfoermerInterval	= 1f;

	[SerializeField]
	public Performance[]		performances;

	[System.Serializable]
	public class VisitorDefine {
		public Vector3[]			waitPoints;
		[System.NonSerializedAttribute, HideInInspector]
		public Vector3[]			waitPointsOnGame;
	}

	[System.Serializable]
	public class RoutineParam {
		public Visitor	visitor;
	}

	[System.Serializable]
	public class Performance {
		public string					name;
		/// <summary>店員準備位置</summary>
		public Vector3[]				startPoint;
		/// <summary>繰り返し回数、0なら繰り返し無しでfirstで終わり</summary>
		public int						loopCount;
		/// <summary>最初のパフォーマンス</summary>
		public List<PerformerAction>	firstActions;
		/// <summary>繰り返し可能(繰り返し中はエンコアを飛ばす事が出来ない)</summary>
		public List<PerformerAction>	loopActions;
		/// <summary>歌う子に対する最初のパフォーマンス</summary>
		public List<PerformerAction>	singerFirstActions;
		/// <summary>歌う子に対する繰り返し可能</summary>
		public List<PerformerAction>	singerLoopActions;
		/// <summary>歌う子に対する最後のパフォーマンス</summary>
		public List<PerformerAction>	singerLastActions;
		/// <summary>最後のパフォーマンス、最後が歌わない子なら歌わないアニメ、歌う子なら歌うアニメが再生される</summary>
		public List<PerformerAction>	lastActions;
		public bool						enabledBgm;
		public SoundManager.SE			playBGM;
		/// <summary>して良い歌う子の位置、nullだと全て歌う</summary>
		public bool[]					singer			= null;
		/// <summary>して良いマイクスタンドの抱え位置(同時に持って良いマイクの数)、nullだと全て無制限</summary>
		public bool[]					micstandEnable	= null;
	}
	[System.Serializable]
	public class PerformerAction : System.ICloneable {
		public CharaAnime	anime;
		public bool			left;
		public int			loopCount	= 1;

		public object Clone() {
			return this.MemberwiseClone();
		}
	}


	/// <summary>
	/// node is the visitor's own list node, moved between freeVisitorList and visitorList without
	/// reallocation; index selects the wait point in the current layout.
	/// </summary>
	public class Visitor {
		public LinkedListNode<Visitor> node;
		public int					index;
		public Character			chara;
		public CharacterState_Decoparts_ThemeParkParadeStage	state;
	}
	public enum VisitorAction {
		None,
		Glad,
		AngryOrHeartBroken,
	}

	/// <summary>
	/// Orders visitors by ascending index; _ResetVisitorIndex uses it to keep relative order when
	/// compacting.
	/// </summary>
	class VisitorCompare : Comparer<Visitor> {
		public override int Compare( Visitor x, Visitor y ) {
			return x.index - y.index;
		}
	}

	public class Performer {
		public CharacterState_Decoparts_ThemeParkParadeStagePerfomer state;
		public Character			chara;
		public int					index;
	}

	public class PerformerParam {
		public Vector3				point;
	}

	/// <summary>
	/// List position matches Performer.index; ReleasePerformer renumbers after a removal.
	/// </summary>
	List< Performer >				performers = new List< Performer >();
	/// <summary>
	/// A deck of performances; selectedPerformance is the draw cursor into it.
	/// </summary>
	private List<Performance>		shufflePerfomances;
	private int						selectedPerformance;
	/// <summary>
	/// nextPerformance is set while recruiting and nulled when the show starts; nowPerformance is
	/// non-null only from show start until visitors have exited.
	/// </summary>
	Performance						nextPerformance;
	Performance						nowPerformance;
	
	/// <summary>
	/// freeVisitorList holds unused slots; together with visitorList it holds one slot per wait
	/// point of the current layout after _ResetVisitorIndex.
	/// </summary>
	LinkedList< Visitor >			freeVisitorList	= new LinkedList< Visitor >();
	LinkedList< Visitor >			visitorList		= new LinkedList<Visitor>();

	Vector3							lookPointOnGame;
	Vector3							visitorCenterOnGame;

	public bool						EntryPerformer = false;


	//--------------------------------------------------------------
	// DecopartsManager Interface
	//--------------------------------------------------------------
	public override Vector3[] GetEntryPoints() {
		// Entry points pass through RevisionTurn, the same adjustment IsUsable applies to
		// character offsets, so the two are compared in one space.
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy() {
		// 常に空いてます
		return false;
	}
	
	/// <summary>
	/// Always false, so the IsAllBusy check at the top of IsUsable never rejects a character.
	/// </summary>
	public override bool IsAllBusy() {
		return false;
	}
	
	public override bool IsPlayingAnimation(){
		return false;
	}
	
	public override bool IsBusyByEntryPoint( int entryPointIndex ) {
		return false;
	}
	
	/// <summary>
	/// Stage animation is allowed only while no performer is registered.
	/// </summary>
	public override bool IsAnimationEnable() {
		return performers.Count <= 0;
	}

	protected override void   Awake() {
		base.Awake();

		// The star transforms are cached before Clear runs, because Clear restores them from these
		// arrays after Animation playback has moved them.
		spriteStarPos		= new Vector3[spriteStarAnim.Length];
		spriteStarScale		= new Vector3[spriteStarAnim.Length];
		spriteStarRotation	= new Quaternion[spriteStarAnim.Length];
		spriteStarSprite	= new exSprite[spriteStarAnim.Length];
		for ( var starIndex=0; starIndex<spriteStarAnim.Length; ++starIndex ) {
			var starTransform = spriteStarAnim[starIndex].transform;
			spriteStarPos[starIndex]		= starTransform.localPosition;
			spriteStarScale[starIndex]		= starTransform.localScale;
			spriteStarRotation[starIndex]	= starTransform.localRotation;
			spriteStarSprite[starIndex]		= spriteStarAnim[starIndex].GetComponent<exSprite>();
		}

		_ResetPoints();
		Clear();

		shufflePerfomances	= new List<Performance>(performances);
		// Setting the cursor to Count makes the first _GetRandomPerformance call shuffle the deck.
		selectedPerformance = this.shufflePerfomances.Count;

		for (var performancesIndex = 0; performancesIndex < performances.Length; performancesIndex++) {
			SoundDelayLoad(performances[performancesIndex].playBGM);
		}
	}
	/// <summary>
	/// A new position or facing invalidates the transformed points, so they are rebuilt and the
	/// lighting reset.
	/// </summary>
	protected override void   OnChangePosition() {
		_ResetPoints();
		Clear();
	}
	protected override void   OnChangeTurn() {
		_ResetPoints();
		Clear();
	}
	/// <summary>
	/// Returns all show effects to idle; spotLightRnd -1 makes SetSpotLight apply to every spot,
	/// and ratio 0 turns them all off.
	/// </summary>
	void Clear() {
		performanceFlag	= false;
		lightOtherFlag	= false;
		lightOtherTime	= 0f;
		spotLightFlag	= false;
		spotLightTime	= 0f;
		spotLightRnd	= -1;
		SetLightWindow(false);
		SetLightOther(0f);
		SetSpotLight(0f, -1);
		StopStarAnim();
		spriteStarTime	= 0f;
		for ( var starIndex=0; starIndex<spriteStarAnim.Length; ++starIndex ) {
			var starTransform = spriteStarAnim[starIndex].transform;
			starTransform.localPosition	= spriteStarPos[starIndex];
			starTransform.localScale	= spriteStarScale[starIndex];
			starTransform.localRotation	= spriteStarRotation[starIndex];
		}
		SetSpriteStar(0f);
		if ( starRoot != null ) {
			var scale = starRoot.transform.localScale;
			// The star root's x scale sign follows IsTurned so the confetti mirrors with the
			// stage.
			if ( IsTurned() ) {
				scale.x = -Mathf.Abs(scale.x);
			} else {
				scale.x = Mathf.Abs(scale.x);
			}
			starRoot.transform.localScale = scale;
		}
	}

	void _ResetPoints() {
		// VisitorDefines.waitPointsOnGame をセット
		foreach ( var visitorDefine in visitorDefines ) {
			var waitPoints = visitorDefine.waitPoints;	// 配置座標
			// The transformed array is reused when it is already long enough.
			if ( visitorDefine.waitPointsOnGame == null || visitorDefine.waitPointsOnGame.Length < waitPoints.Length ) {
				visitorDefine.waitPointsOnGame = new Vector3[waitPoints.Length];
			}
			var waitPointsOnGame = visitorDefine.waitPointsOnGame;
			for ( var index=0; index<waitPoints.Length; ++index ) {
				var waitPoint = waitPoints[index];
				// Depth is pushed back by 0.3 times height before transforming, e.g. local (1, 2,
				// 0) becomes (1, 2, 0.6).
				waitPoint.z += waitPoint.y * 0.3f;
				waitPointsOnGame[index] = TransformPoint( waitPoint );
			}
		}
		
		// lookPoint をセット
		lookPointOnGame = TransformPoint( lookPoint );
		
		// visitorCenter をセット
		visitorCenterOnGame = TransformPoint( visitorsCenter );
	}

	public Vector3 GetLookPoint() {
		return lookPointOnGame;
	}

	public int GetVisitors() {
		return visitorList.Count;
	}

	public List<Performer> GetPerformers() {
		return performers;
	}

	public bool ExistVisitor() {
		return visitorList.Count > 0;
	}

	public Vector3 GetVisitorCenter() {
		return visitorCenterOnGame;
	}

	Quaternion eyeRotateLeft;
	Quaternion eyeRotateRight;

	void Start() {
		// Both hand tilts apply the ±45° turn about Y first, then 30° about X;
		// _CalculateHandRotate picks one.
		Quaternion	slopeTurnLeft	= Quaternion.Euler(30f,0,0)*Quaternion.Euler(0f,-45f,0f);
		Quaternion	slopeTurnRight	= Quaternion.Euler(30f,0,0)*Quaternion.Euler(0f, 45f,0f);
		eyeRotateLeft	= slopeTurnLeft;
		eyeRotateRight	= slopeTurnRight;

		StartCoroutine(_Routine());
	}

	IEnumerator _Routine() {
		// Drawing first sets nextPerformance, which AssignPerformer requires before it accepts
		// anyone.
		Performance performance = _SetNextPerformance();

		while(true) {
			// オブジェクト作成待ち
			while(objManager == null || objManager.IsFixed() == false) {
				yield return null;
			}
			// パフォーマー募集中
			// 参加者アサイン待ち
			// お客様アサイン待ち
			while(visitorList.Count == 0 && performers.Count == 0) {
				yield return null;
			}
			
			var abort = false;
			// 店員が揃うまで
			while ( performers.Count < performance.startPoint.Length || _IsAllWait()==false) {
				// If everyone has left, a fresh performance is drawn and the round restarts from
				// the top.
				if (visitorList.Count == 0 && performers.Count == 0)
				{
					performance = _SetNextPerformance();
					abort = true;
					break;
				}

				float	summonInterval = 0f;

				// 優先して集める
				for ( var i=0; i<3; ++i ) {
					_SummonPerformer();
					yield return new WaitForSeconds(2f);
				}

				_SummonVisitor();

				// 店員が揃うまで
				while ( performers.Count < performance.startPoint.Length || _IsAllWait()==false) {
					if (visitorList.Count == 0 && performers.Count == 0) {
						performance = _SetNextPerformance();
						abort = true;
						break;
					}

					// Time accumulates and the interval is subtracted, keeping the remainder: with
					// interval 1 and 1.02 accumulated, one summon fires and 0.02 carries over.
					if ( summonInterval > summonPerfoermerInterval ) {
						_SummonPerformer();
						summonInterval -= summonPerfoermerInterval;
					}
					summonInterval += Time.deltaTime;


					yield return null;
				}
				if ( abort ) {
					break;
				}
				
				// Waits up to 8 seconds while GetGotoDecopartsChara reports characters still
				// heading here, then re-checks the outer condition.
				var wait = 8f;

				// 募集停止中の店員を待つ
				while( GetGotoDecopartsChara() > 0 && wait > 0) {
					wait -= Time.deltaTime;
					yield return null;
				}
			}
			if ( abort ) {
				continue;
			}

			performanceFlag = true;
			PlayStarAnim();
			SetLightWindow(true);


			// Nulling nextPerformance closes performer entry and makes IsMaxPerformer true, so no
			// more performers are summoned during the show.
			nextPerformance = null;
			nowPerformance = performance;

			// パフォーマー開始
			_StartPerformance(performance);

			// お客様を集める
			_SummonVisitor();

			var performanceState = CharacterState_Decoparts_ThemeParkParadeStagePerfomer.at.NowPerformance;
			// Snapshot of states taken at show start, so the quit wait below covers performers
			// even after they are released from performers.
			var performerStates		= performers.Select( performer => performer.state ).ToList();
			// ライブ終了までループ
			var existVisitor = visitorList.Count > 0;
			// Ends when any performer leaves the NowPerformance flag set or performers becomes
			// empty, since _IsAll is false for an empty list.
			while( _IsAll( performanceState ) ) {
				if (existVisitor && visitorList.Count == 0) {
					_AbortPerformance();
					break;
				}
				yield return null;
			}
			var encore = false;
			if ( encore ) {
				_EncorePerformer();
			}
			// おめでとうアニメでお客様を楽しませる
			if( IsPerformerAbort() == false && objManager.IsFixed() ) {
				var gladTime = Random.Range( 6f, 8f );
				for ( var t=0f; t<gladTime && objManager.IsFixed(); t += Time.deltaTime ) {
					PlayCheerSE();
					ActionVisitor( VisitorAction.Glad, 0.5f );
					yield return null;
				}
			}

			// お客様退場
			if ( encore == false ) {
				_ExitVisitor();
			
				// お客様退場待ち
				while (performerStates.All( state => state.QuitState ) == false) {
					yield return null;
				}
			}
			

			
			// Clearing nowPerformance reopens AssignPerformer and lets _ResizeVisitor shrink
			// layouts again.
			nowPerformance = null;

			// 次のパフォーマンスを決定
			performance = _SetNextPerformance();
		}
	}

	private Performance _SetNextPerformance() {
		var nextPerformance_s = _GetRandomPerformance();
		nextPerformance = nextPerformance_s;
		return nextPerformance_s;
	}

	public void PlayStageBGM() {
		// Only a live show whose performance has enabledBgm sets up lights and plays its BGM.
		if (nowPerformance == null || nowPerformance.enabledBgm == false) {
			return;
		}
		SetActiveLightObject();
		bgm = this.nowPerformance.playBGM;
		PlayBGM(true);
	}
	
	public void StopStageBGM() {
		// Clear runs on every call, even when no BGM is stopped.
		Clear();
		if (nowPerformance == null || nowPerformance.enabledBgm == false) {
			return;
		}
		SetInactiveLightObject();
		StopBGM();
	}

	public void PlayCheerSE() {
		if (objManager.IsFixed() == false || visitorList.Count == 0) {
			return;
		}
		SoundManager.SE[] cheerSE = { SoundManager.SE.CatVoice1,SoundManager.SE.CatVoice2, SoundManager.SE.CatVoice3, SoundManager.SE.CatVoice4, SoundManager.SE.CatVoice5};
		// One of five cat voices at random; it is skipped if that voice is already playing, so
		// per-frame calls do not stack.
		SoundManager.SE	  targetCheerSE = cheerSE[Random.Range(0,cheerSE.Length)];
		var SoundManagerInstance = EL_Singleton<SoundManager>.GetInstance();
		if (SoundManagerInstance.IsPlayingSE(targetCheerSE) == false) {
			SoundManagerInstance.Play(targetCheerSE);
		}
	}

	/// <summary>
	/// ランダムでパフォーマンスを選択
	/// </summary>
	private Performance _GetRandomPerformance()
	{
		// Each performance is drawn once per shuffle: with three, draws return positions 0, 1, 2
		// and the fourth draw reshuffles.
		if (shufflePerfomances.Count <= selectedPerformance) {
			ArrayUtility_.Shuffle(shufflePerfomances);
			this.selectedPerformance = 0;
		}
		return shufflePerfomances[this.selectedPerformance++];
	}
	
	public bool NowPerformance {
		get { return this.nowPerformance != null; }
	}

	void _EncorePerformer() {
		foreach (var performer in this.performers) {
			performer.state.Encore();
		}
	}
	/// <summary>
	/// Returns null during a show or once the drawn performance's start points are all taken;
	/// otherwise index is the current count, which selects the waiting point and start point.
	/// </summary>
	public Performer AssignPerformer(Character chara, CharacterState_Decoparts_ThemeParkParadeStagePerfomer state) {
		// パフォーマー募集中じゃ無いなら入場不可
		if (this.nowPerformance != null) {
			return null;
		}
		// 参加者数が限界か、パフォーマーの準備座標数が上回っているなら入場不可
		if (this.nextPerformance == null || this.nextPerformance.startPoint.Length <= this.performers.Count) {
			return null;
		}

		var performer = new Performer();
		performer.state		= state;
		performer.chara		= chara;
		performer.index		= this.performers.Count;
		
		this.performers.Add( performer );
		return performer;
	}
	
	public void NotifyLeave(CharacterState_Decoparts_ThemeParkParadeStagePerfomer state) {
		// Every other performer is told that this state left.
		foreach (var performer in performers) {
			if ( performer.state != state ) {
				performer.state.NotifyLeave( state );
			}
		}
	}

	/// <summary>
	/// Renumbers after removal, e.g. indices 0, 1, 2 with 1 released become 0, 1, so waiting points
	/// stay packed.
	/// </summary>
	public void ReleasePerformer( Performer performer ) {
		this.performers.Remove( performer );
		// インデックスはPerformer準備座標に当てはめて使うので、抜いたらインデックスを更新
		for ( var index=0; index<this.performers.Count; ++index ) {
			this.performers[index].index = index;
		}
	}

	/// <summary>
	/// パフォーマンスが始まる
	/// </summary>
	void _StartPerformance( Performance performance ) {
		foreach( var performer in performers ) {
			performer.state.StartPerformance( performance );
		}
		EntryPerformer = true;
	}

	/// <summary>
	/// パフォーマンス打切り
	/// </summary>
	void _AbortPerformance() {
		foreach( var performer in performers ) {
			performer.state.AbortPerformance = true;
		}
	}

	/// <summary>
	/// 打ち切りがあるか
	/// </summary>
	public bool IsPerformerAbort() {
		if ( nowPerformance == null ) {
			return false;
		}
		return this.performers.Any( perfoermer => perfoermer.state.AbortPerformance);
	}

	/// <summary>
	/// 全員待機か
	/// </summary>
	public bool IsAllStandby() {
		return _IsAll( CharacterState_Decoparts_ThemeParkParadeStagePerfomer.at.StandBy );
	}
	private bool _IsAllWait() {
		return _IsAll( CharacterState_Decoparts_ThemeParkParadeStagePerfomer.at.Wait );
	}
	
	/// <summary>
	/// Tests exact equality, unlike _IsAll which tests flag bits.
	/// </summary>
	bool _Any( CharacterState_Decoparts_ThemeParkParadeStagePerfomer.at state ) {
		if ( performers.Count == 0 ) {
			return false;
		}
		return performers.Any( performer => performer.state.PerformerState == state );
	}

	/// <summary>
	/// False on an empty list, so the recruiting and show loops never treat zero performers as
	/// ready or still performing.
	/// </summary>
	bool _IsAll( CharacterState_Decoparts_ThemeParkParadeStagePerfomer.at state ) {
		if ( performers.Count == 0 ) {
			return false;
		}
		return performers.All( performer => (performer.state.PerformerState & state ) != 0 );
	}

	/// <summary>
	/// プレイヤーの待機座標
	/// </summary>
	public Vector3 GetPerformerWaitPoint( Performer performer ) {
		// Uses TransformPoint, whereas _SummonPerformer passes RevisionTurn of the same array
		// entry as its target.
		return TransformPoint( performerWaitingPoint[performer.index] );
	}

	/// <summary>
	/// 必要な参加者数が集まっているか
	/// </summary>
	public bool FullPerformer( Performer performer ){
		if ( nextPerformance == null ) {
			return false;
		}

		// True once the index reaches the start point count, e.g. with 3 start points index 3 is
		// full and indices 0 to 2 are not.
		return nextPerformance.startPoint.Length <= performer.index;
	}

	/// <summary>
	/// 歌う奴か
	/// </summary>
	public bool IsSinger( Performer performer ) {
		// With no show, no singer array, or an index past its end the code returns false;
		// otherwise the flag at the performer's index decides.
		if ( nowPerformance == null || nowPerformance.singer == null || nowPerformance.singer.Length <= performer.index ) {
			return false;
		}
		return nowPerformance.singer[ performer.index ];
	}

	/// <summary>
	/// お客様に特別なアクションを起こす
	/// </summary>
	void ActionVisitor ( VisitorAction action, float period ) {
		// All visitors share one action time taken from GameController.GetAfterTime; visitors
		// without a state are skipped.
		var time = GameController.GetAfterTime( period );

		foreach ( var visitor in visitorList ) {
			if ( visitor.state != null ) {
				visitor.state.Action( action, time );
			}
		}
	}

	LinkedListNode<Visitor> _CreateVisitor( int index ) {
		var visitor			= new Visitor();
		visitor.index		= index;
		visitor.node		= new LinkedListNode<Visitor>( visitor );
		return visitor.node;
	}
	/// <summary>
	/// Makes the total slot count equal the current layout's wait point count. Growing appends
	/// slots with new indices and keeps existing ones. Shrinking renumbers active visitors
	/// compactly in their old order and rebuilds the free list: indices 2, 5, 7 become 0, 1, 2,
	/// with free slots 3 and up.
	/// </summary>
	void _ResetVisitorIndex() {
		var maxVisitorsCount = visitorDefines[ visitorDefineIndex ].waitPoints.Length;
		var nowVisitorsCount = visitorList.Count + freeVisitorList.Count;
		if ( nowVisitorsCount == maxVisitorsCount ) {
			return;
		} else if ( nowVisitorsCount < maxVisitorsCount ) {
			// 増えるのは手軽にノードを作って後ろに追加
			// 足りない分だけ作る
			for( var index = nowVisitorsCount; index < maxVisitorsCount; ++index ) {
				freeVisitorList.AddLast( _CreateVisitor( index ) );
			}
		} else {
			// 参加中のお客様を配列に集める
			var visitorArray = new Visitor[ visitorList.Count ];
			int index = 0;
			foreach ( var visitor in visitorList ) {
				visitorArray[index++] = visitor;
			}

			// インデックス順に配列を並び替え
			System.Array.Sort( visitorArray, new VisitorCompare() );

			// 再配置
			for( var arrayIndex=0; arrayIndex<visitorArray.Length; ++arrayIndex ) {
				visitorArray[arrayIndex].index = arrayIndex;
			}

			// Old free nodes are discarded; new ones continue numbering after the active visitors.
			freeVisitorList.Clear();
			// 足りない分だけ作る
			for ( var visitorIndex = visitorArray.Length; visitorIndex < maxVisitorsCount; ++visitorIndex )
			{
				freeVisitorList.AddLast(_CreateVisitor(visitorIndex));
			}
		}
	}
	/// <summary>
	/// 参加者割り当て
	/// </summary>
	/// <returns>見学者用の立ち位置を返し、同時に参加者リストに登録。ポイントは地面上</returns>
	public Visitor AssignVisitor( Character chara, CharacterState_Decoparts_ThemeParkParadeStage state ) {
		// Returns null at maxVisitor; otherwise takes the front free slot, and its index gives the
		// position through GetVisitorPosition.
		var visitorCount = visitorList.Count;
		if ( maxVisitor <= visitorCount ) {
			// 一般の方が予約数と同じならもう入場できない
			return null;
		}
		// The first visitor always restarts at layout 0 with freshly built slots.
		if ( visitorCount == 0 ) {
			// 一番最初に必ずリセット
			visitorDefineIndex = 0;
			_ResetVisitorIndex();
		}
		else {
			// ０人以上ならResize
			_ResizeVisitor();
		}

		var node = freeVisitorList.First;
		freeVisitorList.RemoveFirst();
		visitorList.AddLast( node );
		node.Value.chara = chara;
		node.Value.state = state;

		return node.Value;
	}

	/// <summary>
	/// 訪問者を解放
	/// </summary>
	public void ReleaseVisitor( Visitor visitor ) {
		if ( visitor != null ) {
			var node = visitor.node;
			visitor.state = null;
			visitor.chara = null;
			visitorList.Remove( node );
			// The slot goes to the back, so older free slots are reused first.
			freeVisitorList.AddLast( node );
			// 外す度にリサイズしてcompactにする
			_ResizeVisitor();
		}
	}

	int visitorDefineIndex;
	/// <summary>
	/// Moves to smaller layouts only while no show is live, then to larger ones while the current
	/// layout is full and maxVisitor is not reached. With layouts of 8, 16 and 28 points and 15
	/// visitors at index 2, it steps down to 16, and 15 is not at most 8. Slots are rebuilt only if
	/// the index changed.
	/// </summary>
	void _ResizeVisitor() {
		var visitorCount = visitorList.Count;
		var origVisitorDefineIndex = visitorDefineIndex;
		// 縮む方向へ移行可能かチェック
		if ( nowPerformance == null ) {
			while ( visitorDefineIndex > 0 && visitorCount <= visitorDefines[ visitorDefineIndex - 1 ].waitPoints.Length ) {
				--visitorDefineIndex;
			}
		}
		// 広がる方向へ移行可能かチェック
		while (
			visitorDefines[ visitorDefineIndex ].waitPoints.Length <= visitorCount &&
			visitorCount < maxVisitor ) {
			++visitorDefineIndex;
		}

		if ( origVisitorDefineIndex != visitorDefineIndex ) {
			_ResetVisitorIndex();
		}
	}

	public void _ExitVisitor() {
		// 通常客に退場を伝える
		foreach ( var visitor in visitorList ) {
			visitor.state.Quit();
		}
	}

	/// <summary>
	/// 観客座標
	/// </summary>
	public Vector3 GetVisitorPosition( Visitor visitor ) {
		// Depends on the current layout, so a visitor's spot moves when _ResizeVisitor switches
		// layouts.
		return visitorDefines[ visitorDefineIndex ].waitPointsOnGame[ visitor.index ];
	}

	/// <summary>
	/// Asks CatController for nearby free-walking cats, passing the characters already here, and
	/// sends them with a null target point; IsUsable assigns their role on arrival.
	/// </summary>
	void _SummonVisitor() {
		if ( visitorList.Count >= maxVisitor ) {
			return;
		}

		// おいで
		var neko = CatController.GetNearFreeWalkCat(transform.localPosition, 64, visitorList.Select( visitor=>visitor.chara ).Union( performers.Select( performer=>performer.chara ) ).ToArray(), true );

		foreach ( var c in neko ) {
			c.ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(objManager, null), false);
		}
	}
	void _SummonPerformer() {
		if ( IsMaxPerformer() || objManager == null || objManager.IsFixed() == false )  {
			return;
		}

		// おいで
		var neko = CatController.GetNearFreeWalkCat(transform.localPosition, Random.Range(2,4), visitorList.Select( visitor=>visitor.chara ).Union( performers.Select( performer=>performer.chara ) ).ToArray(), true );
		// When no free cat is found and start points remain, current visitors become the
		// candidates.
		if ( neko.Length <= 0 ) {
			if (performers.Count >= this.nextPerformance.startPoint.Length) {
				return;
			}
			neko = visitorList.Select(visitor => visitor.chara).ToArray();
			if (neko.Length <= 0) {
				return;
			}
		}

		var startIndex = performers.Count;
		// Fills the remaining start points in order: with 4 start points, 1 performer and 3 cats,
		// count is 3 and they go to waiting points 1, 2 and 3.
		var count = Mathf.Max(0, Mathf.Min(neko.Length, nextPerformance.startPoint.Length - startIndex));
		for( var nekoIndex=0; nekoIndex<count; ++nekoIndex ) {
			var point = RevisionTurn(performerWaitingPoint[nekoIndex+startIndex]);
			neko[nekoIndex].ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(objManager, point), false);
		}
		// Any extra cats are sent as visitors if there is room.
		if ( visitorList.Count < maxVisitor ) {
			for ( var nekoIndex=count; nekoIndex<neko.Length; ++nekoIndex ) {
				neko[nekoIndex].ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(objManager, null), false);
			}
		}
	}

	private bool IsMaxPerformer() {
		// A null nextPerformance counts as full, which blocks summoning during a show.
		if (nextPerformance == null) {
			return true;
		}
		return performers.Count >= nextPerformance.startPoint.Length;
	}

	protected override DecopartsManager.Param IsUsable(Character chara) {
		if ( IsAllBusy() ) {
			return null;
		}
		// Only characters that are heading to a deco part are accepted.
		if(chara.CurrentState!=null && chara.CurrentState.State!=CharacterState.GotoDecoparts)
		{
			// ミニゲームから帰ってきた子を捕まえる可能性 + 他のデコパーツと配置が意外と近い事への対策
			return null;
		}
		var localPoint = RevisionTurn(chara.transform.localPosition - transform.localPosition );

		// 店員集め参加か、お客として参加か
		var waitPointss = new[] { performerWaitingPoint, entryPoints };
		var states = new [] { CharacterState.Decoparts_ThemeParkParadeStagePerfomer, CharacterState.Decoparts_ThemeParkParadeStage };
		for ( var type=0; type<waitPointss.Length; ++type ) {
			var waitPoints = waitPointss[ type ];
			if ( waitPoints == null ) {
				continue;
			}

			foreach ( var waitPoint in waitPoints ) {
				// 座標計算が同じなのでここで実行
				if ( ( waitPoint - localPoint ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) {
					continue;
				}
				var param = new RoutineParam();
				return CreateParam( states[type], param );

			}
		}
		return null;
	}

	protected override void Update() {
		base.Update();

		_UpdateClock();

		// The light and star effects run only between show start and the next Clear.
		if ( performanceFlag ) {
			UpdateLightOther();
			UpdateSpotLight();
			UpdateSpriteStar();
		}
	}

	[SerializeField] public	GameObject						starRoot;

	[SerializeField] public	exSprite[]						spriteLightWindow;

	[SerializeField] public	exSprite[]						spriteLightOther;
	private bool					lightOtherFlag = false;
	private float					lightOtherTime = 0;

	[SerializeField] public	exSprite[]						spriteSpotLight;
	private bool					spotLightFlag  = false;
	private float					spotLightTime  = 0;
	private int						spotLightRnd   = 0;

	[SerializeField] public	Animation[]						spriteStarAnim;
	private Vector3[]				spriteStarPos;
	private Vector3[]				spriteStarScale;
	private Quaternion[]			spriteStarRotation;
	private exSprite[]				spriteStarSprite;
	private float					spriteStarTime = 0;

	[SerializeField] public	GameObject[]						lightObjects;
	private bool					performanceFlag  = false;
	[SerializeField] public float									lightUpFrequency;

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

	void SetLightWindow(bool act) {
		GameObject lightObject = null;
		for(int i = 0; i < spriteLightWindow.Length; i++) {
			if(spriteLightWindow[i] != null) {
				lightObject = spriteLightWindow[i].gameObject;
				if(lightObject.activeInHierarchy != act) {
					lightObject.SetActive(act);
				}
			}
		}
	}

	/// <summary>
	/// Time ramps 0 to 1.3 s and back; the chosen spot is on while the ratio is at least 0.65, i.e.
	/// above 0.845 s. A new spot is picked at each return to zero. Until then, rnd -1 from Clear
	/// makes all spots blink together.
	/// </summary>
	void UpdateSpotLight() {
		// 処理的にアルファ値を変更するのが良いのですが、メンテ効率や
		// パフォーマンスを考慮しアクティブを切替える事にします。
		
		if(!spotLightFlag) {
			// アルファを加算して点灯
			spotLightTime += Time.deltaTime;
			if(spotLightTime >= 1.3f) {
				spotLightTime = 1.3f;
				spotLightFlag = true;
			}
		} else {
			// アルファを減算して消灯
			spotLightTime -= Time.deltaTime;
			if(spotLightTime <= 0) {
				// スポットライトを選択しなおして再び加算
				spotLightRnd = Random.Range(0, spriteSpotLight.Length);
				spotLightTime = 0.0f;
				spotLightFlag = false;
			}
		}
		// アルファを設定
		SetSpotLight(spotLightTime / 1.3f, spotLightRnd);
	}

	void SetSpotLight(float per, int rnd) {
		GameObject lightObject = null;
		for(int i = 0; i < spriteSpotLight.Length; i++) {
			// rnd -1 applies the state to every spot; otherwise only the chosen index changes.
			if(i != rnd && rnd != -1) {
				continue;
			}
			if(spriteSpotLight[i] != null) {
				lightObject = spriteSpotLight[i].gameObject;
				if(per >= 0.65f) {
					if(!lightObject.activeInHierarchy) {
						lightObject.SetActive(true);
					}
				} else {
					if(lightObject.activeInHierarchy) {
						lightObject.SetActive(false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Same triangle as the spot light with a 0.5 s half period; SetLightOther lights everything
	/// while the ratio is at least 0.5, i.e. above 0.25 s.
	/// </summary>
	void UpdateLightOther() {
		// 計算式は上記と同じです。
		if(!lightOtherFlag) {
			// アルファを加算して点灯
			lightOtherTime += Time.deltaTime;
			if(lightOtherTime >= 0.5f) {
				lightOtherTime = 0.5f;
				lightOtherFlag = true;
			}
		} else {
			// アルファを減算して消灯
			lightOtherTime -= Time.deltaTime;
			if(lightOtherTime <= 0) {
				lightOtherTime = 0.0f;
				lightOtherFlag = false;
			}
		}
		// アルファを設定
		SetLightOther(lightOtherTime / 0.5f);
	}

	void SetLightOther(float per) {
		GameObject lightObject = null;
		for(int i = 0; i < spriteLightOther.Length; i++) {
			if(spriteLightOther[i] != null) {
				lightObject = spriteLightOther[i].gameObject;
				if(per >= 0.5f) {
					if(!lightObject.activeInHierarchy) {
						lightObject.SetActive(true);
					}
				} else {
					if(lightObject.activeInHierarchy) {
						lightObject.SetActive(false);
					}
				}
			}
		}
	}

	void PlayStarAnim() {
		if(spriteStarAnim != null) {
			for(int i = 0; i < spriteStarAnim.Length; i++) {
				spriteStarAnim[i].Play();
			}
		}
	}
	
	void StopStarAnim() {
		if(spriteStarAnim != null) {
			for(int i = 0; i < spriteStarAnim.Length; i++) {
				spriteStarAnim[i].Stop();
			}
		}
	}
	
	void UpdateSpriteStar() {
		// ジオラマの裏側に紙吹雪が舞う演出があるので再現しておきます。
		spriteStarTime += Time.deltaTime;
		// Fades the stars in over one second and then holds; Clear resets the time to 0.
		if(spriteStarTime >= 1.0f) {
			spriteStarTime = 1.0f;
		}
		SetSpriteStar(spriteStarTime / 1.0f);
	}
	
	void SetSpriteStar(float per) {
		Color baseColor = Color.white;
		baseColor.a = 0;
		
		for(int i = 0; i < spriteStarSprite.Length; i++) {
			// Alpha goes from 0 to 1 on white as per goes from 0 to 1.
			spriteStarSprite[i].color = Color.Lerp(baseColor, Color.white, per);
		}
	}

	[SerializeField]
	private UnityEngine.Renderer objectRenderer;

	[SerializeField]
	public exSprite	minuteHand;
	[SerializeField]
	public exSprite	hourHand;

	void _UpdateClock( float hAngle, float mAngle ) {
		// The left tilt is chosen when the hands' parent sits left of its own parent's origin;
		// angles are negated so positive values turn clockwise.
		var reverse = hourHand.transform.parent.localPosition.x < 0f;
		hourHand.transform.localRotation = _CalculateHandRotate(-hAngle, reverse);
		minuteHand.transform.localRotation = _CalculateHandRotate( -mAngle, reverse );
	}

	void _UpdateClock() {
		var date = System.DateTime.Now;
		var hour = date.Hour;
		var minute = date.Minute;
		var second = date.Second;
		// Hour angle uses integer division, giving whole degrees: 3:30 and 3:31 both give 105.
		// Minutes move 0.1 degree per second: 30 min 20 s gives 182.
		var hAngle = (hour*60+minute)/2;
		var mAngle = minute*6+second/10.0f;
		_UpdateClock( hAngle, mAngle);
	}

	private Quaternion _CalculateHandRotate( float angle, bool left ) {
		// Turns the hand about Z, then applies the stage tilt.
		return (left ? eyeRotateLeft : eyeRotateRight) * Quaternion.AngleAxis(angle, new Vector3(0,0,1f));
	}
}
