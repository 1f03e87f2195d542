/*
 * Runs a spiral slide decoration that up to three characters can use at once. IsUsable checks that
 * a character is near the single entry point and deep-clones the serialized RoutineParam template.
 * It then shifts the points per character and per current user, converts them with TransformPoint
 * and hands them over through CreateParam while raising m_UseCount; Finish lowers it again. A
 * separate isUsingIndex list gives out character slot indices through getCatIndex and
 * SetNotUsingIndex. CreateParticle spawns ripple effects with a sound while the slide is on
 * screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SpiralSlide : DecopartsManager
{

	public enum MoveState
	{
		GO_LANDING_POINT,
		WAIT_LANDING_POINT,
		GO_TOP_POINT_3,
		WAIT_TOP_POINT_3,
		GO_TOP_POINT_2,
		WAIT_TOP_POINT_2,
		GO_TOP_POINT_1,
		WAIT_TOP_POINT_1,
		SLIDING,
		FINISH,
		ABORT,
	};

	// パスの定義
	[Serializable]
	public class Route : System.ICloneable
	{
		public Vector3 p;            // 居場所
		public bool isFront;         // 人の表示
		public bool isRight;         // 人の表示
		public float slideSpeed;     // 普段のスライド速度
		public bool end;             // Slideをとめる
		public bool reversePoint;    // 折り返し地点
		public bool reverseSuccess;  // 折り返しのやり方
		public bool reverseLR;       // 右だったら左に
		public float charaRotate = 0; // キャラの回転
		public float runningSpeed = 1; // キャラのLeg動いてるよ


		#region implemented abstract members of Route
		/// <summary>
		/// Every field of Route is a value type, so MemberwiseClone yields a fully independent
		/// copy.
		/// </summary>
		public object Clone ()
		{
			return MemberwiseClone ();
		}
		#endregion
	}

	// ルーチンパラメータの定義
	[Serializable]
	public class RoutineParam : System.ICloneable
	{
		public List<Vector3> goLandingPoints;	// 落下地点までのルート
		public Vector3 landingPoint;			// 落下地点

		public List<Vector3> goTop3Points;		// まずは3回以下まで行くときのルート
		public Vector3 top3Point;				// 3回以下の待機地点
		public List<Vector3> goTop2Points;		// 3回以下の待機地点から2回以下までのルート
		public Vector3 top2Point;				// 2回以下の待機地点
		public List<Vector3> goTop1Points;		// 2回以下の待機地点から1回以下までのルート
		public Vector3 top1Point;				// 1回以下の待機地点

		public List<Route> slidingPoints;		// 滑り降りる時のルート
		public Vector3 exitPoint;				// エリア外

		public int index;

		#region implemented abstract members of RoutineParam
		public object Clone ()
		{
			// Copies every list and every Route so IsUsable can rewrite positions on the copy
			// without touching the serialized template; Vector3 fields are structs and already
			// copied.
			RoutineParam param = (RoutineParam)MemberwiseClone ();
			param.goLandingPoints = new List<Vector3>( goLandingPoints );
			param.landingPoint = PosClone( landingPoint );
			param.goTop3Points = new List<Vector3>( goTop3Points );
			param.top3Point = PosClone( top3Point );
			param.goTop2Points = new List<Vector3>( goTop2Points );
			param.top2Point = PosClone( top2Point );
			param.goTop1Points = new List<Vector3>( goTop1Points );
			param.top1Point = PosClone( top1Point );
			// Route is a class, so the list is rebuilt from cloned elements rather than shared
			// references.
			param.slidingPoints = new List<Route>( RoutesClone( slidingPoints.ToArray() ) );
			return	param;
		}

		private static Route[] RoutesClone( Route[] routes )
		{
			Route[]	_array	= new Route[routes.Length];
			for( int i = 0; i < _array.Length; i ++ ) {
				_array[i]	= (Route)routes[i].Clone();
			}
			return	_array;
		}

		private static Vector3 PosClone( Vector3 pos )
		{
			return	new Vector3( pos.x, pos.y, pos.z );
		}
		#endregion
	}

	public float jumpSpeed = 7.2f; // ジャンプの速度
	public float slideSpeed = 4.2f; // 滑る速度
	public float endParsent = 30f; // 滑った後の着地地点
	public float waitTimeOnTop = 0.5f; // 登った後、山の上で止まっている時間

	public float	m_Speed	= 0.12f;		// 移動速度
	/// <summary>
	/// Limit on simultaneous users; IsBusy and the other busy queries all derive from it.
	/// </summary>
	private const int MAX_USE_COUNT = 3;

	private bool	m_IsBusy;
	/// <summary>
	/// Raised by each successful IsUsable and lowered by Finish. Its value also multiplies
	/// baseOffset, so each concurrent user's route sits further along.
	/// </summary>
	private int		m_UseCount;
	public Vector3 m_EntryPoint;
	public Vector3 m_ExitPoint;
	public Vector3 sitdownOffset;
	public float sitdownTime;
	public Vector3 tumbleOffset;
	public float tumbleTime;
	public float reverseParsent = 100f; // 山の途中の映す地点まで行ったら折り返す
	public float slideParsent = 85f; // 初めて滑っている時の山の頂上からの距離
	public float jumpPath1Parsent = 2.5f; // 飛び跳ねて映す地点までの通過点
	public float jumpPath2Parsent = 2.5f; // 飛び跳ねて折り返し地点に着くまでの通過点

	/// <summary>
	/// Cycles through 0 to offsetOfEachChara.Length - 1 across IsUsable calls to pick the
	/// per-character z offset.
	/// </summary>
	private int index;

	[SerializeField]
	public RoutineParam param;

	[SerializeField]
	public GameObject ripple;

	[SerializeField]
	public GameObject bigRipple;

	[SerializeField]
	public Renderer renderer;
	/// <summary>
	/// Slot flags given out by getCatIndex; true means the slot is taken.
	/// </summary>
	List<bool> isUsingIndex = new List<bool>();

	/// <summary>
	/// Added once for each current user. For example, the third concurrent user (m_UseCount 2) gets
	/// z +0.024 on top of its per-character offset.
	/// </summary>
	public Vector3 baseOffset = new Vector3( 0, 0, 0.012f ); // 人々のオフセット
	[SerializeField]
	private float[] offsetOfEachChara = new float[ 3 ]; // 人々ごとのオフセット
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_SpiralSlide; // 人々が変わる時のstate

	public override Vector3[] GetEntryPoints() {
		return new Vector3[1]{ RevisionTurn( m_EntryPoint ) };
	}

	public override bool IsBusy() {
		return MAX_USE_COUNT <= m_UseCount;
	}
	public override bool IsAllBusy() {
		return IsBusy();
	}
	public override bool	IsPlayingAnimation () {
		return IsBusy();
	}
	public override bool IsBusyByEntryPoint( int entryPointIndex ) {
		return IsBusy();
	}


	public void Finish() {
		// Frees one of the places taken in IsUsable.
		--m_UseCount;
		m_IsBusy = false;
	}

	// *********************************************************
	// Interface : DecopartsManager
	// *********************************************************
	protected override	Param		IsUsable ( Character chara ) {
		// Full as soon as m_UseCount reaches 3.
		if( IsBusy() ) {
			return null;
		}

		Vector3		charaPos	= chara.transform.localPosition - transform.localPosition;
		Vector3		pos			= RevisionTurn( m_EntryPoint );
		// Compares the squared distance in all three axes against ENTRY_DISTANCE_LIMIT_SQR.
		if( ENTRY_DISTANCE_LIMIT_SQR < (pos - charaPos).sqrMagnitude ) {
			return null;
		}

		// Works on a deep copy so the template in param keeps its authored local coordinates for
		// the next user.
		var tmpParam = (RoutineParam)param.Clone();

		// First pass adds offsetOfEachChara[index] to z; with index 1, every point gets z +=
		// offsetOfEachChara[1].
		tmpParam.goLandingPoints = AdjustPosList( tmpParam.goLandingPoints, index );
		tmpParam.landingPoint = AdjustPos( tmpParam.landingPoint, index );

		tmpParam.goTop3Points = AdjustPosList( tmpParam.goTop3Points, index );
		tmpParam.top3Point = AdjustPos( tmpParam.top3Point, index );

		tmpParam.top2Point = AdjustPos( tmpParam.top2Point, index );

		tmpParam.goTop1Points = AdjustPosList( tmpParam.goTop1Points, index );
		tmpParam.top1Point = AdjustPos( tmpParam.top1Point, index );

		// Second pass adds baseOffset * m_UseCount and converts with TransformPoint; the list
		// overload writes back into the list.
		_NormalizePositions( tmpParam.goLandingPoints );
		// Vector3 is passed by value, so the single points are transformed and assigned back here.
		tmpParam.landingPoint = TransformPoint( tmpParam.landingPoint + baseOffset * m_UseCount );
		_NormalizePositions( tmpParam.goTop3Points );
		tmpParam.top3Point = TransformPoint( tmpParam.top3Point + baseOffset * m_UseCount );
		_NormalizePositions( tmpParam.goTop2Points );
		tmpParam.top2Point = TransformPoint( tmpParam.top2Point + baseOffset * m_UseCount );
		_NormalizePositions( tmpParam.goTop1Points );
		tmpParam.top1Point = TransformPoint( tmpParam.top1Point + baseOffset * m_UseCount );

		// ToArray copies Route references, so _NormalizeRoutes updates the cloned Routes held in
		// slidingPoints.
		_NormalizeRoutes( tmpParam.slidingPoints.ToArray() );
		// The exit point gets no per-user or per-character offset.
		tmpParam.exitPoint = TransformPoint( m_ExitPoint );
		// Raised only after all offsets are applied, so the first user is shifted by zero.
		++m_UseCount;

		// キャラ更新
		tmpParam.index = 0;
		// With the default three offsets, index runs 0, 1, 2, 0 and so on.
		index ++;
		if( index >= offsetOfEachChara.Length ) {
			index = 0;
		}

		return CreateParam( changeState, tmpParam );
	}
	// ---------------------------------------------
	// ルートデータを正規化
	// ---------------------------------------------
	private void _NormalizeRoutes( Route[] routes )
	{
		for( int i = 0; i < routes.Length; i ++ ) {
			routes[i].p = TransformPoint( routes[i].p + baseOffset * m_UseCount );
		}
	}

	// -----------------------------------------
	// ポジションデータを正規化
	// -----------------------------------------
	private void	_NormalizePositions( Vector3 pos )
	{
		pos = TransformPoint( pos + baseOffset * m_UseCount );
	}
	private void	_NormalizePositions( List<Vector3> poses )
	{
		for( int i = 0, num = poses.Count; i < num; i ++ ) {
			poses[i] = TransformPoint( poses[i] + baseOffset * m_UseCount );
		}
	}
	// -----------------------------------------
	// 色々な処理で使うポジションを調整する
	// -----------------------------------------
	private Vector3 AdjustPos( Vector3 pos, int index )
	{
		float offset = 0f;

		// An index past the end of the array leaves z unchanged.
		if( index < offsetOfEachChara.Length ) {
			offset = offsetOfEachChara.ElementAtOrDefault( index );
		}

		// キャラごとに調整

		pos.z += offset;

		return pos;
	}

	private List<Vector3> AdjustPosList( List<Vector3> posList, int index )
	{
		// Builds a new list and leaves the input unchanged.
		var _list = new List<Vector3>();

		foreach( var pos in posList ) {
			_list.Add(AdjustPos( pos, index ));
		}

		return _list;
	}

	// キャラ(種類)のインデックスを取得する
	public int getCatIndex() {
		// Reuses the lowest free slot, or else appends one. With flags [true, false] it returns 1;
		// with [true, true] it appends and returns 2.
		int index = -1;

		int usingIndexLength = isUsingIndex.Count;

		// 未使用のインデックスがないか探す
		for( int i = 0; i < usingIndexLength; i ++ ) {

			if( !isUsingIndex[ i ] ) {
				isUsingIndex[ i ] = true;
				index = i;
				break;
			}
		}

		// 見つからなければ一つ増やす
		if( index < 0 ) {
			isUsingIndex.Add( true );
			index = isUsingIndex.Count - 1;
		}

		return index;
	}

	// キャラ(種類)のインデックスをリセットする
	public void SetResetIsUsingIndex() {
		// Drops all slots, so the next getCatIndex starts again from 0.
		isUsingIndex.Clear();
	}

	public void SetNotUsingIndex( int index ) {

		// Indices beyond the list are ignored.
		if ( index < isUsingIndex.Count ) {
			isUsingIndex[ index ] = false;
		}
	}

	// 波紋を作る
	public void CreateParticle( GameObject particle, Vector3 pos ) {
		// 画面外だったら作らない
		if ( !renderer.isVisible ) return;

		// Reached only when the renderer is visible; the clone is parented to the slide and placed
		// at the world position pos.
		GameObject _inst = GameObject.Instantiate( particle );

		_inst.SetParent( this.transform );

		_inst.transform.position = pos;

		Vector3 tmp = _inst.transform.localPosition;

		_inst.transform.localPosition = new Vector3( tmp.x, tmp.y, tmp.z );

		_inst.SetActive( true );
		SoundManager.SE _se = SoundManager.SE.Ripple;
		// The ripple sound plays once for each spawned particle through the shared SoundManager
		// instance.
		EL_Singleton<SoundManager>.GetInstance().Play( _se );
	}
}
