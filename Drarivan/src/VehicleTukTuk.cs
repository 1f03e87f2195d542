/*
 * Runs a two-cell parade vehicle whose riders walk in, move and jump. Start sets grid, animation
 * time and character state, then clears every seat. IsUsable gives the first character on a free,
 * near entry point a TukTukParam built from that index's move and jump positions.
 */
using System.Collections.Generic;
using UnityEngine;

public class VehicleTukTuk : ParadeBase
{
	// location情報
	public class TukTukParam : RoutineParam
	{
		public Vector3 movePoint;	// 移動位置
		public Vector3 jumpStartPos;	// ジャンプ前位置
		public Vector3 jumpEndPos;		// ジャンプ後位置
		public float jumpHeight;
	};

	[SerializeField]
	List<Vector3> m_jumpStartPos;
	[SerializeField]
	List<Vector3> m_jumpEndPos;
	[SerializeField]
	List<Vector3> m_movePos;
	[SerializeField]
	float m_jumpHeight = 1.2f;

	void Start()
	{
		// グリッドのサイズを設定
		SetGridSize( 2 );
		SetAnimeTime( 1.0f );
		// 状態を設定
		SetCharacterState( CharacterState.Decoparts_VehicleTukTuk );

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
			// An entry point is taken only if its x/y distance squared is at most 0.05, about 0.22
			// units; taken or far points are skipped and the search goes on.
			if( disLen > 0.05f )
			{
				continue;
			}
			// 使用中に変更する
			used |= flag;

			// パラメータを作る
			TukTukParam param = new TukTukParam();
			param.catObj = chara.gameObject;
			param.index = i;
			param.useFlag = flag;
			param.entryPoint = TransformPoint( entryPoints[ i ] );
			// Entry and action points go through TransformPoint, while the move and jump positions
			// below only get RevisionTurn; m_movePos, m_jumpStartPos and m_jumpEndPos each need an
			// element for every entry index.
			param.actionPoint = TransformPoint( actionPoints[ i ] );
			param.movePoint = RevisionTurn( m_movePos [ i ] );
			param.jumpStartPos = RevisionTurn( m_jumpStartPos[ i ] );
			param.jumpEndPos = RevisionTurn( m_jumpEndPos[ i ] );
			param.jumpHeight = m_jumpHeight;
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
