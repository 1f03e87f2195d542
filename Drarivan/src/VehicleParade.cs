/*
 * Drives a parade vehicle where each entry point leads a character onto a prepared path. Start
 * sets grid size, animation time and character state, then clears every seat. IsUsable claims a
 * free entry point in the shared used bitmask and packs a RouteParam from the matching PathParam.
 * GetCarsPosition mirrors car offsets when horizontal flipping is enabled.
 */
using UnityEngine;

public class VehicleParade : ParadeBase
{
	// ルート情報
	public enum ACTION_TYPE
	{
		FIRST_RIDE, SECOND_RIDE, MARCH, NUM
	};
	[SerializeField]
	int m_GridSze = 2;
	[SerializeField]
	private float m_jumpHeight = 1.2f;

	[System.Serializable]
	public class PathParam
	{
		public ACTION_TYPE type;
		public Vector3[] path;
		public int index;	// インデックス
	};
	public class RouteParam
	{
		public ACTION_TYPE type;
		public Vector3[] path;
		public Vector3 entryPoint;	// 乗車後のアンコ配置
		public GameObject catObj;	// 乗車ネコ
		public int index;	// インデックス
		public int useFlag;	// 使用フラグ
		public float jumpHeight;
	};
	public PathParam[] pathParam;

	void Start()
	{
		// グリッドのサイズを設定
		SetGridSize( m_GridSze );
		SetAnimeTime( 3.0f );
		// 状態を設定
		SetCharacterState( CharacterState.Decoparts_VehicleParade );

		// Seat numbers run on across cars, so a first car with two seats gets 0 and 1 and a second
		// car with three gets 2, 3 and 4.
		int index = 0;
		for( int i = 0; i < paradeCars.Length; i++ )
		{
			for( int j = 0; j < paradeCars[i].nyankoPos.Length; j++ )
			{
				paradeCars[ i ].SetRideCharaList( null, index, j );
				index++;
			}
		}
	}
	[SerializeField]
	bool m_hFlip;
	Vector3[] m_MarchInitialPos;
	public Vector3 GetPosition()
	{
		return transform.localPosition + this.paradeCars[ 0 ].transform.localPosition;
	}
	public PathParam GetPathParam( int index )
	{
		// Matches on the PathParam's own index field, not its array position, so inspector order
		// does not matter; returns null when no entry carries that index.
		for( int i = 0; i < pathParam.Length; i++ )
		{
			if( pathParam[i].index == index )
			{
				return pathParam[ i ];
			}
		}
		return null;
	}
	protected override DecopartsManager.Param IsUsable( Character chara )
	{
		if( lockFlag )
		{
			return null;
		}
		// 状態がREADY以外は再生できないようにする
		if( state != State.READY )
		{
			return null;
		}
		Vector3 pos = chara.transform.localPosition - this.transform.localPosition;
		for ( int i = 0; i < entryPoints.Length; i ++ )
		{
			Vector3 entryPos = RevisionTurn( entryPoints[ i ] );
			int flag = 1 << i;
			if( ( flag & used ) != 0 )
			{
				continue;
			}
			// 距離比較
			float disLen = ( ( Vector2 )( entryPos - pos ) ).sqrMagnitude;
			if( disLen > 0.05f )
			{
				break;
			}
			// 使用中に変更する
			used |= flag;

			// パラメータを作る
			PathParam param = GetPathParam( i );
			RouteParam route = new RouteParam();
			route.type = param.type;
			// Path and entry point are converted with TransformPoint, while the distance test
			// above uses the RevisionTurn form of the entry point.
			route.path = TransformPoint( param.path );
			route.catObj = chara.gameObject;
			route.index = i;
			route.useFlag = flag;
			route.entryPoint = TransformPoint( entryPoints[ i ] );
			route.jumpHeight = m_jumpHeight;
			return CreateParam( characterState, route );
		}
		return null;
	}
	ParadeCarBase.RideCharacter GetRideChara( int targetIndex )
	{
		// Asks each car in order and returns the first rider found for the seat number.
		for( int i = 0; i < this.paradeCars.Length; i++ )
		{
			ParadeCarBase.RideCharacter rideChara = paradeCars[ i ].CheckRideChara( targetIndex );
			if( rideChara != null )
			{
				return rideChara;
			}
		}
		return null;
	}
	Vector3 GetNyankoPos( int targetIndex )
	{
		ParadeCarBase.RideCharacter rideChara = GetRideChara( targetIndex );
		if( rideChara != null )
		{
			return rideChara.GetNyankoPos();
		}

		// Vector3.zero is what callers get when no car has a rider in that seat.
		return Vector3.zero;
	}
	protected override Vector3 GetCarsPosition( ParadeCarBase parade, Vector3 pos )
	{
		// Mirrors x only when the inspector flag m_hFlip is set and the car also reports a
		// horizontal turn; otherwise the offset passes through unchanged.
		if( m_hFlip && parade.IsHTurn() )
		{
			pos.x = -pos.x;
		}

		return pos;
	}
}
