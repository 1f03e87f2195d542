/*
 * Runs a two-cell parade vehicle with move and jump positions per entry point, and also keeps a
 * dictionary of character states keyed by index. IsUsable claims a free, near entry point and
 * builds a MyRoutineParam. RegisterTarget and UnRegisterTarget maintain the dictionary that
 * GetTargetCharacters returns.
 */
using System.Collections.Generic;
using UnityEngine;

public class VehicleWedding2Car : ParadeBase
{
	// location情報
	public class MyRoutineParam : RoutineParam
	{
		public Vector3 movePoint;	// 移動位置
		public Vector3 jumpStartPos;	// ジャンプ前位置
		public Vector3 jumpEndPos;		// ジャンプ後位置
		public float jumpHeight;
	};

	[SerializeField]
	public List<Vector3> m_JumpStartPos;
	[SerializeField]
	public List<Vector3> m_JumpEndPos;
	[SerializeField]
	public List<Vector3> m_MovePos;
	[SerializeField]
	float m_JumpHeight = 1.2f;
	/// <summary>
	/// Keyed by index, so it holds at most one state per key.
	/// </summary>
	Dictionary<int, CharacterState_Decoparts_VehicleWedding2Car> m_Target = new Dictionary<int, CharacterState_Decoparts_VehicleWedding2Car>();

	void Start()
	{
		// グリッドのサイズを設定
		SetGridSize( 2 );
		SetAnimeTime( 1.0f );
		// 状態を設定
		SetCharacterState( CharacterState.Decoparts_VehicleWedding2Car );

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
			if( disLen > 0.05f )
			{
				continue;
			}
			// 使用中に変更する
			used |= flag;

			// パラメータを作る
			MyRoutineParam param = new MyRoutineParam();
			param.catObj = chara.gameObject;
			param.index = i;
			param.useFlag = flag;
			param.entryPoint = TransformPoint( entryPoints[ i ] );
			param.actionPoint = TransformPoint( actionPoints[ i ] );
			// Unlike in the tuk-tuk, these positions also go through TransformPoint; m_MovePos,
			// m_JumpStartPos and m_JumpEndPos need an element for each entry index.
			param.movePoint = TransformPoint( m_MovePos [ i ] );
			param.jumpStartPos = TransformPoint( m_JumpStartPos[ i ] );
			param.jumpEndPos = TransformPoint( m_JumpEndPos[ i ] );
			param.jumpHeight = m_JumpHeight;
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

	/// <summary>
	/// ターゲットを登録します.
	/// </summary>
	public void RegisterTarget( int index, CharacterState_Decoparts_VehicleWedding2Car target )
	{
		// A second registration under an existing key is ignored and the first target stays.
		if( !m_Target.ContainsKey( index ) )
		{
			m_Target.Add( index, target );
		}
	}
	/// <summary>
	/// ターゲットを登録解除します.
	/// </summary>
	public void UnRegisterTarget( int index, CharacterState_Decoparts_VehicleWedding2Car target )
	{
		// Removal is by key only; the target argument is not compared, so a call with the index
		// removes whichever state is stored there.
		if( m_Target.ContainsKey( index ) )
		{
			m_Target.Remove( index );
		}
	}
	/// <summary>
	/// ターゲットのキャラクター情報を取得します.
	/// </summary>
	public Dictionary<int, CharacterState_Decoparts_VehicleWedding2Car> GetTargetCharacters()
	{
		// Returns the field itself, not a copy, so later registrations show up in what callers
		// already hold.
		return m_Target;
	}
}
