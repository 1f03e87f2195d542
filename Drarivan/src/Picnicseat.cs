/*
 * Manages a seat with up to three places, each with its own rest point and its own group of entry
 * points. Awake flattens the three entry groups, in order, into allEntries for route finding.
 * IsBusyByEntryPoint maps an index in that flat list back to its group. IsUsable marks the first
 * free place that has an entry point near the character and passes on that place's index, which
 * Finish takes to free the place again; sleeps holds the occupancy shared by all of these.
 */
using UnityEngine;

public class Picnicseat : DecopartsManager
{
	private Vector3[]	allEntries;//全部のエントリーポイント一時保管用
	/// <summary>
	/// One flag per rest point, true while a character holds that place; it is created in Awake
	/// with one slot per sleepPoints entry.
	/// </summary>
	private bool[]		sleeps;

	[SerializeField]
	private Vector3[]	sleepPoints;//枚数分の停留ポイント
	[SerializeField]
	private Vector3[]	entryPoints1;//入場ポイント(停留ポイント 0 の場合)
	[SerializeField]
	private Vector3[]	entryPoints2;//入場ポイント(停留ポイント 1 の場合)
	[SerializeField]
	private Vector3[]	entryPoints3;//入場ポイント(停留ポイント 2 の場合)
	[SerializeField]
	private float		minSleepTime	= 10;//最小停留時間
	[SerializeField]
	private float		maxSleepTime	= 20;//最大停留時間
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_Picnicseat;

	public class RoutineParam
	{
		public Vector3 entryPoint;	//入場ポイント
		public Vector3 sleepPoint;	//停留ポイント
		public int index;			//どっち側のシートに座ったか分かるインデックス
		public float minSleepTime;	//最小停留時間
		public float maxSleepTime;	//最大停留時間
	}

	//歩きルート取得用
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( allEntries );
	}
	
	public override bool IsBusy()
	{
		//どっちか利用中かチェック
		for( int i = 0; i < sleepPoints.Length; i++ )
		{
			if( sleeps[i] )	return	( true );
		}
		
		return ( false );
	}
	
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	public override bool IsAllBusy()
	{
		//全部利用中かチェック
		for( int i = 0; i < sleepPoints.Length; i++ )
		{
			if( sleeps[i] == false )	return	( false );
		}
		
		//全部利用中だよ_(^ω^」 ∠)＿ｳｪｴ
		return ( true );
	}

	//入口のインデックスからそこを含んでいる方向が利用されているかどうか判定
	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		//入口はこれぐらいあるよ(方向毎)
		int[] counts = new int[] {
			entryPoints1.Length,
			entryPoints2.Length,
			entryPoints3.Length 
		};
		
		// Walks the groups, subtracting each size in turn. With group sizes 2, 3 and 2, index 3
		// fails the first test, becomes 1 and falls in group 1, so sleeps[1] answers. Indices past
		// the total return false.
		for( int i = 0; i < counts.Length; i++ )
		{
			//その入口が含まれているのは使用されているかどうか
			if( entryPointIndex < counts[i] )
			{
				return	( sleeps[i] );
			}

			//インデックス補正
			entryPointIndex	-= counts[i];
		}
		
		//見つからなかった( ´・ω・)
		return	( false );
	}

	protected override void Awake()
	{
		base.Awake();
		
		//停留数分、停留管理配列を確保
		sleeps	= new bool[ sleepPoints.Length ];

		//入口保管先
		int index		= 0;
		//全入口配列確保
		allEntries		= new Vector3[ entryPoints1.Length + entryPoints2.Length + entryPoints3.Length ];

		//一時的な参照
		Vector3[] points;
		//タートルしないように設置以外は全部まわっておくよ
		points			= entryPoints1;

		//端から順に格納していくんやで
		foreach( Vector3 point in points )
		{
			//とりあえず全方向にタートルしておくといいにゃ☆
			allEntries[ index++ ]	= RevisionTurn( point );
		}

		points			= entryPoints2;
		foreach( Vector3 point in points )
		{
			allEntries[ index++ ]	= RevisionTurn( point );
		}
		
		points			= entryPoints3;
		foreach( Vector3 point in points )
		{
			allEntries[ index++ ]	= RevisionTurn( point );
		}
	}
	
	public void Finish( int n )
	{
		// Ignores calls made before Awake has created sleeps, and any index outside the places.
		if( sleeps == null )		return;
		if( n < 0 )					return;
		if( sleeps.Length <= n )	return;

		sleeps[n]	= false;
	}

	private Vector3[] _GetOffsets( int index )
	{
		// Place index i uses entry group i, so only indices 0 to 2 are valid here.
		return	(	new Vector3[][]
					{
						entryPoints1,
						entryPoints2,
						entryPoints3,

					} [index] );
	}
	
	protected override Param IsUsable( Character chara )
	{
		Vector3 d	= chara.transform.localPosition - this.transform.localPosition;

		//退場口は利用対象になっていないので無視
		for( int i = 0; i < sleepPoints.Length; i++ )
		{
			//利用者がいるのならばスキップ
			if( sleeps[i] )	continue;

			Vector3[] entryPoints	= _GetOffsets( i );
			foreach( Vector3 entryPoint in entryPoints )
			{
				Vector3 point		= RevisionTurn( entryPoint );
				// Entry points too far from the character's offset are skipped. The first close
				// entry point on a free place wins, so earlier places take priority.
				if( ( point - d ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )	continue;

				//停泊してるぜ
				sleeps[i]	= true;

				return	( CreateParam( changeState, new RoutineParam()
					{
						sleepPoint	= RevisionTurn( sleepPoints[i] ),
						entryPoint	= point,
						index		= i,

						minSleepTime		= minSleepTime,
						maxSleepTime		= maxSleepTime,

					} ) );
			}
		}

		//離れてたのか(衝撃)
		return	(	null );
	}
}
