/*
 * Runs one character through the decoration's ghost pond routine. The points come from
 * GhostPond.RoutineParam offsets added to the decoration's local position. The character moves to
 * the midpoint between the entry and action points, hops down to the action point and sits for
 * waitTime. Then GetGhostState decides the ending. In the FIGHTING state the character shudders
 * and escapes from the pond. Otherwise it hops back up and walks out. The pond and its parameters
 * are kept in fields so that OnFinished can call Finish with useFlag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// キャラクター行動制御：デコパーツ
/// 幽霊池
/// </summary>
public class CharacterState_Decoparts_GhostPond : CharacterState_DecopartsBase
{
	//==============================================================================
	// 変数群
	//==============================================================================
	private GhostPond m_Deco;
	/// <summary>
	/// Assigned in DecopartsRoutine. While it is null, OnFinished skips m_Deco.Finish.
	/// </summary>
	private GhostPond.RoutineParam m_Param;

	//==============================================================================
	// 関数群
	//==============================================================================
	//----------------------------------------------------------------
	// インスタンス生成のみ行い初期化は行ってないため
	// 呼び出し側で引数をセットし、Initialize()を呼び出してインスタンスを初期化する必要がある
	//----------------------------------------------------------------
	public CharacterState_Decoparts_GhostPond( Character chara, CharacterAnimeManager anime, object param, bool resume )
	: base( chara, anime, CharacterState.Decoparts_GhostPond )
	{
	}

	//----------------------------------------------------------------
	// ステートを終了する
	//----------------------------------------------------------------
	public override void OnFinished()
	{
		// ディレイを抜けても大丈夫なように基底クラスの終了処理を先にしとく
		base.OnFinished();

		// 終了処理
		if ( decoparts != null && (m_Param != null) )
		{
			// Runs only after the base class's finish, as the existing note requires.
			m_Deco.Finish(m_Param.useFlag);
		}
	}
 
	//----------------------------------------------------------------
	// ルーチン
	// param = 決められた順番の配列を渡すこと
	//----------------------------------------------------------------
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		// キャスト
		m_Deco = ( GhostPond )decoparts;
		m_Param = ( GhostPond.RoutineParam )param_;

		Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 fromPosition = basePosition + m_Param.entryPoint;
		Vector3 toPosition = basePosition + m_Param.actionPoint;
		// Worked example: a base of (2,0,0), an entry of (-1,0,0) and an action of (1,0,0) give
		// from (1,0,0), to (3,0,0) and a middle point of (2,0,0).
		Vector3 middlePosition = Vector3.Lerp( fromPosition, toPosition, 0.5f );

		KeepGotoNoNormalize( middlePosition );
		yield return null;

		// 適切な方向を向き、アニメーションを再生する
		Character.DIRECTION sitDirection
			= (Character.DIRECTION)( ( fromPosition.x < toPosition.x ? Character.DIRECTION.Left : Character.DIRECTION.Right ) | 
			Character.DIRECTION.Front );
		// Left when the entry point is left of the action point, otherwise Right. Front is always
		// added, unlike the fountain routine, which also checks y.
		character.Direction = sitDirection;
		animeManager.Play( CharaAnime.Sitdown );

		// ぴょーんと降りる
		float timer = 0;
		// The descent has a fixed length of 0.65 s, and the later rise takes 0.4 s. Lerp clamps t,
		// so any overshoot on the final frame is harmless.
		float timerMax = 0.65f;
		while ( timer < timerMax )
		{
			timer += Time.deltaTime;
			SetPosition( Vector3.Lerp( middlePosition, toPosition, timer / timerMax ) );
			yield return null;
		}
		animeManager.PlayLoop( CharaAnime.Sit );  // エフェクト再生時にループアニメーションを設定するためこの位置にしておく
		SetPosition( toPosition );

		// 座る
		WaitForSecondWithRequestingAbort( m_Param.waitTime );
		yield return null;

		// The pond is asked for its state only after the sit ends, so it decides which ending
		// runs.
		if ( m_Deco.GetGhostState() == GhostPond.GhostState.FIGHTING )
		{
			Shudder(1.6f, 0.07f, 0.08f);
			yield return null;

			// 逃げる
			Escape( decoparts.GetCenter(), 3 );
			// The character escapes from the pond's centre. The argument 3 is passed through
			// unchanged.
			yield return null;

			// 逃げた後にお世話するモーションを挿入する
			if( Random.Range(0, 100) < 30)
			{
				// Random.Range(0, 100) returns 0 to 99, so values 0 to 29 trigger this extra
				// motion: a 30% chance.
				PlayAnimeAsync(CharaAnime.FarmCare);
				yield return null;
			}
		}
		else
		{
			// 意味なく向く（左右どっちを向いても仕様上問題なし、戻るアニメーションを再生するため固定にしない）
			SetLookDirectionLR(fromPosition);
			
			// ぴょーんと上がる
			animeManager.Play( CharaAnime.Situp );
			timer = 0;
			// A fixed 0.4 s rise from the sit point back to the middle point before the walk out.
			timerMax = 0.4f;

			while ( timer < timerMax )
			{
				timer += Time.deltaTime;
				SetPosition( Vector3.Lerp( toPosition, middlePosition, timer / timerMax ) );
				yield return null;
			}

			SetPosition( middlePosition );

			// 退場
			GotoWalkLinerNoNormalize( fromPosition );
			// Only this branch walks back to the entry point. The FIGHTING branch ends after
			// Escape and the optional care motion.
			yield return null;
		}
	}
}
