/*
 * Takes one character onto a parade decoration and keeps it seated there until the parade
 * finishes. DecopartsRoutine runs the character to the entry point and then through each optional
 * move point in order. It jumps to the action point and registers the character in the parade seat
 * given by index. It then waits for the BGMPLAYING or FINISH state. During the show it cycles
 * through dance animations and copies its position, and while riding its facing, from the parade
 * every frame. An abort request makes the routine ask the parade to finish. OnFinished passes
 * useFlag back through ParadeBase.Finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// キャラクター行動制御：デコパーツ
/// 幽霊船
/// </summary>
public class CharacterState_Decoparts_GhostShip : CharacterState_DecopartsBase
{
	//==============================================================================
	// 型定義
	//==============================================================================
	public class RoutineParam
	{
		/// <summary>
		/// Where the character first runs to before any move points.
		/// </summary>
		public Vector3 entryPoint;
		/// <summary>
		/// Optional waypoints visited in array order. A null array skips them.
		/// </summary>
		public Vector3[] movePoints;
		/// <summary>
		/// The landing spot of the jump onto the parade.
		/// </summary>
		public Vector3 actionPoint;
		/// <summary>
		/// Seat index passed to UpdatePosition, SetSitDown and GetRideCar. It links this character
		/// to one slot on the parade.
		/// </summary>
		public int index;
		/// <summary>
		/// Returned to the parade through Finish when the state ends.
		/// </summary>
		public int useFlag;
	}

	//==============================================================================
	// 変数郡
	//==============================================================================
	private ParadeBase m_deco;
	/// <summary>
	/// Set by DecopartsRoutine. While it is null, OnFinished skips m_deco.Finish.
	/// </summary>
	private RoutineParam m_param;
	private Vector3 m_entryPos;

	//==============================================================================
	// 関数群
	//==============================================================================
	//----------------------------------------------------------------
	// インスタンス生成のみ行い初期化は行ってないため
	// 呼び出し側で引数をセットし、Initialize()を呼び出してインスタンスを初期化する必要がある
	//----------------------------------------------------------------
	public CharacterState_Decoparts_GhostShip( Character chara, CharacterAnimeManager anime, object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_GhostShip )
	{
	}

	//----------------------------------------------------------------
	// デコパーツとの距離が閾値を下回った
	//----------------------------------------------------------------
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero );
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	public override void OnFinished()
	{
		RestoreShadow();
		if( decoparts != null && m_param != null )
		{
			// Unlike the pond and well states, this one calls Finish before base.OnFinished.
			m_deco.Finish( m_param.useFlag );
		}
		base.OnFinished();
	}

	//----------------------------------------------------------------
	// ルーチン
	// param = CharacterState_Decoparts_GhostShip.RoutineParam型を渡すこと
	//----------------------------------------------------------------
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		// The parade component is fetched from the decoration's GameObject, so any ParadeBase
		// subclass works here.
		m_deco = decoparts.GetComponent<ParadeBase>();
		m_param = ( CharacterState_Decoparts_GhostShip.RoutineParam )param_;

		Vector3 fromPosition = m_param.entryPoint;
		Vector3 toPosition = m_param.actionPoint;

		// 動き回るポイント
		GotoRunningLinerNoNormalize( fromPosition, false);
		yield return null;

		// Each waypoint is reached in turn, with a yield after each run.
		if( m_param.movePoints != null )
		{
			foreach( Vector3 p in m_param.movePoints )
			{
				GotoRunningLinerNoNormalize( p, false );
				yield return null;
			}
		}
		//--------------------------
		// 移動パレードクラスへ移動

		// ジャンプの準備モーション
		if( m_deco.IsTurned() )
		{
			// The facing before the jump depends only on whether the parade is turned: Back when
			// turned, BackRight otherwise.
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}

		// ジャンプ
		PlayJumpMotionAsync( toPosition , DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		// 一旦向きを強制する
		if (m_deco.IsTurned())
		{
			// Left or Right is forced right after landing, based on the same IsTurned check.
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}

		// キャラクターの位置を決定
		var pos = m_deco.UpdatePosition( character.gameObject, m_param.index );

		// アニメーション
		PlayAnimeAsync( CharaAnime.Wait );
		yield return null;

		// 座る
		m_deco.SetSitDown(m_param.index, true, character);
		// Sitting down in the seat at index is registered with the parade, passing this character,
		// and a looping Wait is set.
		PlayLoop( CharaAnime.Wait );
		yield return null;
		
		//-------

		// ライブ開始を待つ
		while( true )
		{
			// Waits frame by frame until the music starts. It also stops waiting if the parade has
			// already finished, so that the next loop can exit at once.
			if( m_deco.IsState( ParadeBase.State.BGMPLAYING ) ||
				m_deco.IsState( ParadeBase.State.FINISH ) )
			{
				break;
			}

			yield return null;
		}

		// アニメーション管理/車に乗っている場合は揺れに合わせて向きを変えるように
		CharaAnime[] animeTable = new CharaAnime[] { CharaAnime.Dance, CharaAnime.HipDance, CharaAnime.Glad };

		// アイドル
		int animeNo = 0;
		// The first switch happens after 5 s and moves to index 1. From Wait, the order is
		// HipDance at 5 s, Glad at 10 s, and Dance at 15 s, then it repeats.
		float timer = 5;

		while( m_deco.IsState( ParadeBase.State.FINISH ) == false )
		{
			// 入力を受けて中断された場合はパレードの終了を要求する
			if( RequestingAbort() == true )
			{
				// An abort does not just stop this character. It also asks the parade to finish,
				// and then the loop ends.
				m_deco.ReqFinish();
				break;
			}

			// モーション
			timer -= Time.deltaTime;

			// 時間経過で次のへ
			if( timer <= 0 )
			{
				// Every 5 s animeNo moves forward and wraps with the modulo: 0→1→2→0.
				timer = 5;

				// アニメーションテーブルの数だけ後方へ回る
				animeNo = (animeNo+1) % animeTable.Length;

				// ループ再生
				PlayLoop( animeTable[animeNo] );
			}

			// 座っていれば位置を合わせて、車に乗っていれば車に合わせた向きにする
			character.transform.localPosition = m_deco.UpdatePosition( character.gameObject, m_param.index );

			// Before the first 5 s switch, a rider is looped on Dance (index 0), because PlayLoop
			// is called every frame with the current animeNo.
			ParadeCarBase.RideCharacter ride = m_deco.GetRideCar( m_param.index );
			if( ride != null )
			{
				ParadeCarBase car = ride.car;
				if( car != null )
				{
					// キャラクタの向きを立てて合わせる
					character.Direction = car.GetNowDirection();

					// ループ再生
					PlayLoop( animeTable[animeNo] );
				}
			}

			yield return null;
		}
	}
}
