/*
 * Manages a kotatsu decoration whose sitting slots characters can claim. IsUsable matches a nearby
 * character to an entry point, reserves that route's sit point in busyBit, and builds a
 * RoutineParam with transformed positions and a randomly chosen action. Finish releases the slot.
 * Once no entry's sit point is reserved, Finish resets the inner light objects, which
 * IsIntoKotatsu switches per side. Awake sets allBusy from sitPoints, so IsAllBusy depends on it
 * having run.
 */
using UnityEngine;

public class HeartKotatsu : DecopartsManager {

	// 入り口のポジション
	[SerializeField] public Vector3[]			entryPoints;		// 姿勢の位置
	// 姿勢へのルート
	[System.Serializable] public class Route {
		public Vector3	sitStartPoint;
		public int		sitPointIndex;
	}
	/// <summary>
	/// Parallel to entryPoints: routes[i] gives the approach spot and sit point index for entry i,
	/// so entries naming the same sit point share one busy bit.
	/// </summary>
	[SerializeField] public Route[]				routes;
	// 姿勢決定用
	[SerializeField] public Vector3[			]	sitPoints;			// 座る位置
	[SerializeField] public Vector3[			]	sitEndPoints;
	[SerializeField] public Vector3[			]	sitLookPoints;
	[SerializeField] public Vector3[			]	sleepPoints;
	[SerializeField] public Vector3[			]	layPoints;
	[SerializeField]public float				sittingTime		=0.6f;
	[SerializeField]public float				minSitTime		=20f;
	[SerializeField]public float				maxSitTime		=40f;
	[SerializeField]public float				layParsent		=0.2f;
	[SerializeField]public float				sleepParsent	=0.2f;
	[SerializeField]public GameObject			onObjectR		=null;
	[SerializeField]public GameObject			onObjectL		=null;
	[SerializeField]public GameObject			offObjectR		=null;
	[SerializeField]public GameObject			offObjectL		=null;
	[SerializeField] private Animation          m_HeartAnimation;
	[SerializeField] private bool               m_IsRascal;
	public enum ActionType {
		Sit = 0,
		Lay,
		Sleep,
	};
	// 計算用のルーチンパラメータ
	[System.Serializable] public class RoutineParam {
		public	Vector3		entryPoint;			// 入り口ポイント -> 監視用
		public	Vector3		sitStartPoint;		// 目の前の座る位置
		public	Vector3		sitPoint;			// 座る位置
		public	Vector3		sitEndPoint;		// 姿勢終了位置
		public	Vector3		lookPoint;
		public	Vector3		layPoint;
		public	Vector3		sleepPoint;
		public	int			index;				// 何番目の座る位置
		public	ActionType	actionType;
	};
	// 入り口の数とインデックス
	private int		busyBit;		// 使われている入り口のビット
	/// <summary>
	/// busyBit holds one bit per sit point index, not per entry; allBusy has every sit point's bit
	/// set.
	/// </summary>
	private int		allBusy;		// 全てビジー状態

	public override Vector3[]	GetEntryPoints() {
		return RevisionTurn( entryPoints );
	}

	public override bool IsBusy() {
		return busyBit != 0;
	}

	public override bool IsAllBusy() {
		return busyBit == allBusy;
	}

	public override bool IsPlayingAnimation() {
		return false;
	}

	public override bool IsBusyByEntryPoint( int entryPointIndex ) {
		// Looks up the entry's route and tests the bit of its sit point.
		return (((1<<routes[entryPointIndex].sitPointIndex) & busyBit) != 0);
	}

	public override bool IsAnimationEnable() {
		return !IsBusy();
	}
	
	public bool IsRascal {
		get {
			return m_IsRascal;
		}
	}
	/// <summary>
	/// Set to true when a rascal variant gets the Lay action; nothing here sets it back to false.
	/// </summary>
	public bool HasHeadSpriteDisableFlag { get; set; }
	
	// こたつ内部の光
	/// <param name="isOn">On or Off</param>
	/// <param name="isRight">右側か左側か</param>
	public void IsIntoKotatsu( bool isOn, bool isRight )
	{
		// Each side has an on object and an off object kept in opposite states; an unassigned
		// object is skipped.
		if ( isOn )
		{
			if ( isRight )
			{
				if ( onObjectR != null )	{ onObjectR.SetActive( true ); }
				if ( offObjectR != null )	{ offObjectR.SetActive( false ); }
			}
			else
			{
				if ( onObjectL != null )	{ onObjectL.SetActive( true ); }
				if ( offObjectL != null )	{ offObjectL.SetActive( false ); }
			}
		}
		else
		{
			if ( isRight )
			{
				if ( onObjectR != null )	{ onObjectR.SetActive( false ); }
				if ( offObjectR != null )	{ offObjectR.SetActive( true ); }
			}
			else
			{
				if ( onObjectL != null )	{ onObjectL.SetActive( false ); }
				if ( offObjectL != null )	{ offObjectL.SetActive( true ); }
			}
		}
		return;
	}
	public void AllResetKotatsu()
	{
		// こたつ内部の光
		if ( onObjectR != null )	{ onObjectR.SetActive( false ); }
		if ( onObjectL != null )	{ onObjectL.SetActive( false ); }
		if ( offObjectR != null )	{ offObjectR.SetActive( true ); }
		if ( offObjectL != null )	{ offObjectL.SetActive( true ); }
	}
	protected override void Awake() {
		base.Awake();
		// Example: four sit points give (1<<4)-1 = 15, so IsAllBusy is true only when bits 0 to 3
		// are all set.
		allBusy = (1 << sitPoints.Length) - 1;
	}
	// 終了
	public void Finish( RoutineParam param ) {
		// Clears this slot's bit, with the index masked to 0 to 31 so the shift stays within an
		// int.
		busyBit &= ~(1 << (param.index&31));	// 足りない場合に備えてマスク
		// 全ての終了確認
		int finishCount = 0;
		// The lights are reset only when every entry's sit point is free, so one character leaving
		// does not switch off the light for another still seated.
		for(int i = 0; i < entryPoints.Length; ++i) {
			if(IsBusyByEntryPoint(i) == false) {
				finishCount++;
			}
		}
		if(finishCount == entryPoints.Length) {
			AllResetKotatsu();
		}
	}
	// 現在のハートの合計数
	public int GetTotalCount() {
		int count = 0;
		// Counts only sit points 0 and 1, whatever the length of sitPoints.
		for ( int i = 0 ; i < 2 ; i++ ) {
			int k = 1<<i;
			if ( ( busyBit & k ) != 0 ) {
				count++;
			}
		}
		return count;
	}
	// 使えるかどうかを調査(こたつパターン)
	protected override DecopartsManager.Param IsUsable(Character chara) {
		// The character's offset from the kotatsu is passed through RevisionTurn and then compared
		// directly with the raw entryPoints values.
		Vector3		chrPos = RevisionTurn( chara.transform.localPosition - transform.localPosition );
		//
		for ( int i = 0 ; i < entryPoints.Length ; i++ ) {
			Vector3 entryPoint = entryPoints[i];
			if ( ( entryPoint - chrPos ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) {
				continue;
			}
			Route	route		= routes[i];
			int bit		= (1 << route.sitPointIndex);	// 格納位置
			// An entry is skipped when its sit point is already reserved, even if another entry
			// reserved it.
			if ( ( busyBit & bit ) != 0 ) {
				continue;
			}
			// The bit is reserved before the param is built, and it stays set until this param
			// reaches Finish.
			busyBit |= bit;
			RoutineParam param = new RoutineParam();
			param.entryPoint		= TransformPoint( entryPoint );						// 入り口ポイント -> 監視用
			param.sitStartPoint		= TransformPoint( route.sitStartPoint );			// 目の前の座る位置
			param.sitPoint			= TransformPoint( sitPoints[ route.sitPointIndex ] );	// 座る位置
			param.lookPoint			= TransformPoint( sitLookPoints[ route.sitPointIndex ] );	// 顔の向き位置
			param.sitEndPoint		= TransformPoint( sitEndPoints[ route.sitPointIndex ] );	// 姿勢終了位置
			param.layPoint			= TransformPoint( layPoints[ route.sitPointIndex ] );		// 寝る位置
			param.sleepPoint		= TransformPoint( sleepPoints[ route.sitPointIndex ] );	// 寝る位置
			param.index				= route.sitPointIndex;								// 何番目の座る位置
			// One roll picks the action: below layParsent gives Lay, below layParsent+sleepParsent
			// gives Sleep, and anything else gives Sit. Only sit points 0 and 3 can Lay or Sleep.
			// With the defaults 0.2 and 0.2 at index 3, a roll of 0.1 gives Lay, 0.3 gives Sleep
			// and 0.5 gives Sit.
			float rnd				= Random.value;
			if ( rnd < layParsent ) {
				if ( param.index == 0 || param.index == 3 ) {
					param.actionType	= ActionType.Lay;								// 行動
					if (m_IsRascal) {
						HasHeadSpriteDisableFlag = true;
					}
				}else {
					param.actionType	= ActionType.Sit;								// 行動
				}
			} else if ( rnd < ( layParsent + sleepParsent ) ) {
				if ( param.index == 0 || param.index == 3 ) {
					param.actionType	= ActionType.Sleep;								// 行動
				}else {
					param.actionType	= ActionType.Sit;								// 行動
				}
			} else {
				param.actionType	= ActionType.Sit;								// 行動
			}
			return CreateParam( CharacterState.Decoparts_HeartKotatsu, param );
		}
		// Null means no free entry was within range.
		return null;
	}
	
	public void PlayAnim() {
		if (m_HeartAnimation != null) {
			m_HeartAnimation.gameObject.SetActive(true);
			m_HeartAnimation.Play();
		}
	}
}
