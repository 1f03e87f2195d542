/*
 * Runs one character through the decoration's ghost well routine. The character walks to the
 * action point, which is an offset from the decoration's local position, and starts the well's own
 * animation. It then idles, turning to a random side every half second, until that animation stops
 * or an abort is requested. Afterwards it shudders and escapes from the well's centre. With a 30%
 * chance it then plays a care motion. The well and parameters are stored in fields so that
 * OnFinished and OnDecopartsMoving can call Finish with useFlag.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// キャラクター行動制御：デコパーツ
/// 幽霊水槽
/// </summary>
public class CharacterState_Decoparts_GhostWell : CharacterState_DecopartsBase
{
	//==============================================================================
	// 変数群
	//==============================================================================
	private GhostWell m_Deco = null;
	/// <summary>
	/// Assigned in DecopartsRoutine. Both OnFinished and OnDecopartsMoving skip Finish while it is
	/// null.
	/// </summary>
	private GhostWell.RoutineParam m_Param = null;

	//==============================================================================
	// 関数群
	//==============================================================================
	//----------------------------------------------------------------
	// インスタンス生成のみ行い初期化は行ってないため
	// 呼び出し側で引数をセットし、Initialize()を呼び出してインスタンスを初期化する必要がある
	//----------------------------------------------------------------
	public CharacterState_Decoparts_GhostWell( Character chara, CharacterAnimeManager anime, object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_GhostWell )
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
		if ( ( decoparts != null ) && ( m_Param != null ) )
		{
			// The well's animation is reset before Finish hands useFlag back.
			m_Deco.ResetDecoAnimation();
			m_Deco.Finish( m_Param.useFlag );
		}
	}

	//----------------------------------------------------------------
	// デコパーツから範囲外に移動した（デコパーツから移動してる関数）
	//----------------------------------------------------------------
	protected override IEnumerator OnDecopartsMoving()
	{
		if( ( m_Deco != null ) && ( m_Param != null ) )
		{
			// 終了処理（表示タイマーはデコが管理しているので、こちらの制御で表示されたままにならないように。
			m_Deco.Finish( m_Param.useFlag );
		}

		// This method contains no yield, so it is not an iterator. Finish runs as soon as the
		// method is called, and the base enumerator is returned unchanged for the caller to run.
		return base.OnDecopartsMoving();
	}

	//----------------------------------------------------------------
	// ルーチン
	// param = 決められた順番の配列を渡すこと
	//----------------------------------------------------------------
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		// キャスト
		m_Deco = ( GhostWell )decoparts;
		m_Param = ( GhostWell.RoutineParam )param_;

		Vector3 basePosition = decoparts.transform.localPosition;
		// Only actionPoint is used, so the character goes straight to one spot with no entry or
		// middle point.
		Vector3 toPosition = basePosition + m_Param.actionPoint;

		KeepGotoNoNormalize( toPosition );
		yield return null;

		// アニメーション再生
		m_Deco.PlayDecoAnimation();

		animeManager.PlayLoop( CharaAnime.Wait );

		// デコのアニメーション再生中は待機
		float time = m_Param.waitTime;
		float action = 0;
		// The loop's length follows the well's animation, not waitTime. It also ends early on an
		// abort request.
		while( ( RequestingAbort() == false ) && ( m_Deco.IsDecoAnimationPlaying() == true ) )
		{
			// The side change is checked before this frame's time is added, and 0.5 is subtracted
			// rather than reset. For example, action = 0.53 turns the character and keeps 0.03, so
			// the half-second rhythm does not drift.
			if( action > 0.5f )
			{
				Character.DIRECTION beforeDirection = character.Direction;
				// Random.Range(0, 2) returns 0 or 1 with equal chance, so both sides are equally
				// likely.
				character.SetLeftOrRight( Random.Range( 0, 2 ) == 0 );  // 0:L 1:R
				action -= 0.5f;
				if( character.Direction != beforeDirection )
				{
					// The image is redrawn only when the random pick actually changed the facing.
					animeManager.UpdateImage();
				}
			}

			float dt = Time.deltaTime;
			time -= dt;
			action += dt;

			yield return null;
		}

		// 揺れる
		Shudder(1.6f, 0.07f, 0.08f);
		// Once the animation ends or an abort is requested, the character shudders and escapes.
		// The same steps follow in both cases.
		yield return null;
		
		// 逃げる
		Escape(decoparts.GetCenter(), 3);
		yield return null;

		// 逃げた後にお世話するモーションを挿入する
		if( Random.Range( 0, 100 ) < 30 )
		{
			// Values 0 to 29 out of 0 to 99 trigger this: a 30% chance.
			PlayAnimeAsync( CharaAnime.FarmCare );
			yield return null;
		}
	}
}
