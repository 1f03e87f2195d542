/*
 * Runs a single-cell parade vehicle. Start sets its grid, animation time and character state, then
 * clears every seat. IsUsable gives the first character standing on a free entry point an
 * AnimalParam that pairs that entry point with a seat position on the first car.
 */
using UnityEngine;

public class VehicleShishimai : ParadeBase
{
	// location情報
	public class AnimalParam : RoutineParam
	{
		public Vector3 point;	// 特定のnyanko表示場所
	};
	public Vector3[] pathArray;	// ゴールの経路地点

	void Start()
	{
		// グリッドのサイズを設定
		SetGridSize( 1 );
		SetAnimeTime( 3.0f );
		// 状態を設定
		SetCharacterState( CharacterState.Decoparts_VehicleShishimai );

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
	public Vector3 GetPosition()
	{
		return transform.localPosition + this.paradeCars[ 0 ].transform.localPosition;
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
		// A taken entry point and one farther than 0.05 squared in x/y both skip to the next
		// index, so every entry point is tried before null is returned.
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
				continue;
			}
			// 使用中に変更する
			used |= flag;

			// パラメータを作る
			AnimalParam param = new AnimalParam();
			param.catObj = chara.gameObject;
			param.index = i;
			param.useFlag = flag;
			param.entryPoint = TransformPoint( entryPoints[ i ] );
			// Entry index i doubles as a seat index on the first car, so paradeCars[0].nyankoPos
			// needs at least as many entries as entryPoints.
			param.point = RevisionTurn( paradeCars[ 0 ].nyankoPos[ i ] );
			return CreateParam( characterState, param );
		}
		return null;
	}
	protected override Vector3 GetCarsPosition( ParadeCarBase parade, Vector3 pos )
	{
		// 反転されていた場合
		if( parade.IsHTurn() )
		{
			pos.x = -pos.x;
		}

		return pos;
	}
}
