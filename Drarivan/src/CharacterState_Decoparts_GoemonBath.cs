/*
 * Runs one character through the decoration's bath routine. The lid, the steam and the ripple
 * effects are shared with the GoemonBath decoration. The positions come from offsets to the
 * decoration's local position and are stored in fields, because the jump helpers _JumpTo and
 * _JumpFrom read entryPosition. When the character is alone or the only cat, it first waits for
 * the lid animation, opens the lid and starts the steam. In the alone-with-bath case the character
 * jumps into playPosition, bounces for random counts with ripples, and jumps out. Otherwise it
 * jumps to jumpPosition, sits at sitPosition for a random time, rises and jumps out. Both paths
 * end with a random extra motion, then CatRelease and Finish with useMask, then the walk to
 * exitPosition.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// キャラクター行動制御：デコパーツゴエモンの風呂用ルーチン
/// </summary>
public class CharacterState_Decoparts_GoemonBath : CharacterState_DecopartsBase
{
	//==============================================================================
	// 変数
	//==============================================================================

	//--------------------------------
	// ゴエモンの風呂
	GoemonBath goemon = null;

	//--------------------------------
	// ルーチン用パラメータ
	GoemonBath.RoutineParam routineParam = null;

	// エントリー
	Vector3 entryPosition = Vector3.zero;
	// ジャンプ位置
	Vector3 jumpPosition = Vector3.zero;
	// 座る位置
	Vector3 sitPosition = Vector3.zero;
	// PLAY 位置
	Vector3 playPosition = Vector3.zero;
	// 退場位置
	Vector3 exitPosition = Vector3.zero;

	// 煙エフェクト位置
	Vector3 particlePosition = Vector3.zero;

	// 登場前位置
	Vector3 defaultPosition = Vector3.zero;


	//==============================================================================
	// 関数群
	//==============================================================================
	//----------------------------------------------------------------
	// インスタンス生成のみ行い初期化は行ってないため
	// 呼び出し側で引数をセットし、Initialize()を呼び出してインスタンスを初期化する必要がある
	//----------------------------------------------------------------
	public CharacterState_Decoparts_GoemonBath( Character chara, CharacterAnimeManager anime, object param, bool resume )
	: base( chara, anime, CharacterState.Decoparts_GoemonBath )
	{
	}

	//----------------------------------------------------------------
	// ステートを終了する
	// 非同期制御しているため、終了時にはシャドウの復帰を行う
	//----------------------------------------------------------------
	public override void OnFinished()
	{
		// キャラクターを元のいた位置に戻して頃合いよく切り上げる
		GotoWalkLiner( defaultPosition );
		
		// The jump steps turn the shadow off, so the state end turns it back on and restores it
		// before the base class's finish.
		animeManager.SetActiveShadow( true );
		RestoreShadow();
		
		//--------
		// 基底クラスのステート終了
		base.OnFinished();
	}

	//----------------------------------------------------------------
	// デコパーツから範囲外に移動した（デコパーツから移動してる関数）
	//----------------------------------------------------------------
	protected override IEnumerator OnDecopartsMoving()
	{
		// This method has no yield, so all of its steps run as soon as it is called. The base
		// leaving routine is run through RunAsyncAndBlockedResume, the shadow is restored, the lid
		// is stopped, closed and reset, and Finish is called. Then a fresh base enumerator is
		// returned to the caller.
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());

		playing = false;

		animeManager.SetActiveShadow( true );
		RestoreShadow();
		
		if ( goemon != null )
		{
			goemon.StopLidAnimation();
			goemon.PlayLidCloseAnimation();
			goemon.ResetParam();
		}
		// 終了処理
		if ( ( decoparts != null ) && ( routineParam != null ) )
		{
			goemon.Finish( routineParam.useMask );
		}

		// This returns another call of the base method, separate from the one passed to
		// RunAsyncAndBlockedResume above.
		return base.OnDecopartsMoving();
	}

	//----------------------------------------------------------------
	// ルーチン
	// param = 決められた順番の配列を渡すこと
	//----------------------------------------------------------------
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		// The parameters and the decoration are stored in fields, so the jump helpers and the
		// leaving handler can use them.
		routineParam = ( GoemonBath.RoutineParam )param_;
		goemon = ( GoemonBath )decoparts;
		
		defaultPosition = GetPosition();

		Vector3 basePosition = decoparts.transform.localPosition;
		entryPosition = basePosition + routineParam.entryPoint;
		jumpPosition = basePosition + routineParam.jumpPoint;
		sitPosition = basePosition + routineParam.sitPoint;
		playPosition = basePosition + routineParam.playPoint;
		exitPosition = basePosition + routineParam.exitPoint;
		particlePosition = basePosition + routineParam.particlePoint;

		// Lifts the starting point of the exit jump by one unit above jumpPosition in the non-bath
		// path.
		Vector3 offsetPosition = new Vector3( 0, 1, 0 ); ;

		//------------
		// 設定されていた値を使いやすい名前に

		float sitMinTime = routineParam.actionMinTime;
		float sitMaxTime = routineParam.actionMaxTime;

		int jumpCountMax = routineParam.jumpCountMax;	// キャラクタージャンプ回数（最大
		int jumpCountMin = routineParam.jumpCountMin;	// キャラクタージャンプ回数（最小
		int termCountMax = routineParam.termCountMax;	// ジャンプ、待機モーション繰り返し回数（最大
		int termCountMin = routineParam.termCountMin;	// ジャンプ、待機モーション繰り返し回数（最小
		//------------

		//------------
		// PLAY
		playing = true;
		// Only a lone character or the only cat handles the lid. With several cats this whole
		// block is skipped.
		if( routineParam.lonely || routineParam.catCount == 1)
		{
			// 風呂場の蓋が開く瞬間はキャラクタが入る
			// 座るモーションのDIRECTIONには反映させない
			character.Direction =
				( Character.DIRECTION ) ( ( entryPosition.x > sitPosition.x ) ?
				Character.DIRECTION.Left : Character.DIRECTION.Right ) |
				Character.DIRECTION.Back;

			// Waits for any lid animation already running to end, and re-requests Wait each frame.
			// Then it opens the lid and waits again for the opening to finish.
			while( goemon.IsLidAnimation() )
			{
				PlayAnimeAsync( CharaAnime.Wait );
				yield return null;
			}

			// 蓋を開ける
			goemon.PlayLidOpenAnimation();
			
			// 湯気再生
			if ( routineParam.smog != null )
			{
				// The steam starts only if a smog emitter was provided.
				routineParam.smog.emit = true;
			}
			
			while ( goemon.IsLidAnimation() )
			{
				PlayAnimeAsync( CharaAnime.Wait );
				yield return null;
			}
		}

		// The in-water bouncing path needs both flags. A lone character without the bath flag
		// takes the sit path below.
		if( routineParam.lonely && routineParam.bath )
		{
			
			// The shadow is hidden before entering the water. OnFinished and OnDecopartsMoving
			// turn it back on.
			animeManager.SetActiveShadow(false);
			RunAsyncAndBlockedResume(_JumpTo(playPosition));
			yield return null;

			// ジャンプ目的地姿勢に
			SetDirection( false );
			character.SetFront();
			SetPosition( playPosition );
			animeManager.Play( CharaAnime.Jump3 );

			// 着地アニメーションを待つ
			while( animeManager.IsPlaying() ) { yield return null; }
			int term_count = 0;
			// The integer Random.Range excludes its maximum. For example, termCountMin 2 and
			// termCountMax 4 give 2 or 3 rounds. If both are equal, the result is that value.
			int term_playCount = Random.Range( termCountMin, termCountMax );
			while( term_count < term_playCount && RequestingAbort() == false )
			{
				int count = 0;
				int lastRippleCount = -1;
				// The bounce count per round is drawn the same way, so jumpCountMax itself never
				// comes up unless it equals jumpCountMin.
				int playCount = Random.Range( jumpCountMin, jumpCountMax );
				while( count < playCount && RequestingAbort() == false )
				{
					SetDirection( false );
					character.SetFront();
					animeManager.Play( CharaAnime.GladMute );
					
					// 波紋
					exSpriteAnimation anime = animeManager.exSpriteAnime;
					
					// While each GladMute plays, a ripple is created when its frame index reaches
					// 6. lastRippleCount holds the bounce number, so one bounce creates at most
					// one ripple even if frame 6 lasts several game frames.
					while ( animeManager.IsPlaying() )
					{
						// 波紋
						if ( ( anime.GetCurFrameIndex() == 6 ) && ( lastRippleCount != count ) )
						{
							goemon.CreateParticle( routineParam.ripple, character.transform.localPosition );
							lastRippleCount = count;
						}
						yield return null;
					}

					count++;
					yield return null;
				}

				// 落ち着かせる
				animeManager.Play( CharaAnime.Wait );
				while( animeManager.IsPlaying() ) { yield return null; }

				term_count++;
				yield return null;
			}
			RunAsyncAndBlockedResume(_JumpFrom(playPosition));
			yield return null;
			
		}
		else
		{
			// 独りぼっち（ではない場合のよく知ってるパターン）

			animeManager.SetActiveShadow( false );
			RunAsyncAndBlockedResume( _JumpTo( jumpPosition ) );
			yield return null;

			// 適切な方向を向き、座るアニメーションを再生する
			Character.DIRECTION sitDirection
				= ( Character.DIRECTION )( ( entryPosition.x > sitPosition.x ? Character.DIRECTION.Left : Character.DIRECTION.Right ) |
				Character.DIRECTION.Front );
			character.Direction = sitDirection;
			// The character sits, facing toward the side of the sit point and Front.
			PlayAnimeAndMoveAsync( CharaAnime.Sit, sitPosition );
			yield return null;

			// 座っているモーション開始からランダムで待機
			float sitTime = Random.Range( sitMinTime, sitMaxTime );
			// The sit time is a random float between actionMinTime and actionMaxTime, and an abort
			// request can end it early.
			WaitForSecondWithRequestingAbort( sitTime );
			yield return null;

			// ぴょーんと上がる
			animeManager.Play( CharaAnime.Situp );

			// ぴょーんと上がる
			float timer = 0;
			// A fixed 0.2 s rise from the sit point back to the jump point. Lerp clamps t, and the
			// next SetPosition fixes the end point.
			float timerMax = 0.2f;
			while ( timer < timerMax )
			{
				timer += Time.deltaTime;
				SetPosition( Vector3.Lerp( sitPosition, jumpPosition, timer / timerMax ) );
				yield return null;
			}
			SetPosition( jumpPosition );

			// The jump out starts one unit above jumpPosition and lands on entryPosition.
			RunAsyncAndBlockedResume( _JumpFrom( jumpPosition + offsetPosition ) );
			yield return null;
		}

		yield return null;
		//--------------------------
		// 終了

		// もうちょっと留まる
		if( Random.Range( 0, 100 ) < 60 )
		{
			// Values 0 to 59 out of 0 to 99 give the extra GladMute: a 60% chance. Otherwise the
			// character plays FarmCare.
			PlayAnimeAsync( CharaAnime.GladMute, 3 );
			yield return null;
		}
		else
		{
			PlayAnimeAsync( CharaAnime.FarmCare );
			yield return null;
		}

		playing = false;
		
		// The cat is released before Finish, and only then does the character walk to the exit.
		goemon.CatRelease();

		// 終了処理
		if( decoparts != null )
		{
			goemon.Finish( routineParam.useMask );
		}

		// 退場
		GotoWalkLinerNoNormalize( exitPosition );
		yield return null;
	}


	//----------------------------------------------------------------
	// エントリー位置から指定位置へジャンプする
	//----------------------------------------------------------------
	IEnumerator _JumpTo( Vector3 toPosition )
	{
		// ジャンプ移動
		Bezier2 bezier = new Bezier2( entryPosition, ( entryPosition + toPosition ) * 0.5f + Character.JumpVector * 2, toPosition );

		// ジャンプの準備モーション
		if ( goemon.IsTurned() )
		{
			// The arc is a Bezier2 from entryPosition to toPosition, with its middle control point
			// at their midpoint plus twice JumpVector. The turned and unturned branches give the
			// same side except when both x values are equal: Right when turned, Left otherwise.
			character.Direction = ( entryPosition.x > toPosition.x ? Character.DIRECTION.Left : Character.DIRECTION.Right ) | Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = ( entryPosition.x < toPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left ) | Character.DIRECTION.Back;
		}
		PlayAnimeAsync( CharaAnime.Jump1 );
		yield return null;

		// ジャンプの準備モーション
		if ( goemon.IsTurned() )
		{
			character.Direction = ( entryPosition.x > toPosition.x ? Character.DIRECTION.Left : Character.DIRECTION.Right ) | Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = ( entryPosition.x < toPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left ) | Character.DIRECTION.Back;
		}

		// ぴょーん
		animeManager.Play( CharaAnime.Jump2 );
		// The flight lasts exactly as long as the Jump2 animation. t is computed before time_now
		// grows, so the first frame sits at the start of the curve.
		float time_limit = animeManager.GetAnimeLength( CharaAnime.Jump2 );
		float time_now = 0;
		while ( time_now < time_limit )
		{
			SetPosition( bezier.GetPointAtTime( time_now / time_limit ) );
			time_now += Time.deltaTime;
			yield return null;
		}
		// Places the character on the exact end of the curve, because the loop stops before t
		// reaches 1.
		SetPosition( bezier.GetPointAtTime( 1 ) );
		yield return null;

		// ジャンプ完了（中間待機状態）

		// 波紋　
		if ( routineParam.ripple != null )
		{
			// The landing ripple is created only if a ripple was provided.
			goemon.CreateParticle( routineParam.ripple, character.transform.position );
		}

		animeManager.PlayLoop( CharaAnime.HalfSitting );

		yield return null;

		// Holds the half-sitting pose for 0.2 s before the helper returns.
		WaitForSecond( 0.2f );
		yield return null;
	}

	//----------------------------------------------------------------
	// 指定位置からエントリー位置へジャンプする
	//----------------------------------------------------------------
	IEnumerator _JumpFrom( Vector3 fromPosition )
	{
		// ジャンプ移動
		Bezier2 bezier = new Bezier2( fromPosition, ( fromPosition + entryPosition ) * 0.5f + Character.JumpVector * 2, entryPosition );

		// ジャンプの準備モーション
		if ( goemon.IsTurned() )
		{
			// The reverse jump faces Front. Its side is the mirror of _JumpTo's, because the entry
			// point is now the target.
			character.Direction = ( entryPosition.x > fromPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left ) | Character.DIRECTION.Front;
		}
		else
		{
			character.Direction = ( entryPosition.x < fromPosition.x ? Character.DIRECTION.Left : Character.DIRECTION.Right ) | Character.DIRECTION.Front;
		}
		
		PlayAnimeAsync( CharaAnime.Jump1 );
		yield return null;

		// 波紋
		if ( routineParam.ripple != null )
		{
			// Here the ripple is created at take-off from the water, not at landing.
			goemon.CreateParticle( routineParam.ripple, character.transform.position );
		}

		// ジャンプの準備モーション
		if ( goemon.IsTurned() )
		{
			character.Direction = ( entryPosition.x > fromPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left ) | Character.DIRECTION.Front;
		}
		else
		{
			character.Direction = ( entryPosition.x < fromPosition.x ? Character.DIRECTION.Left : Character.DIRECTION.Right ) | Character.DIRECTION.Front;
		}
		
		// ぴょーん
		animeManager.Play( CharaAnime.Jump2 );
		float time_limit = animeManager.GetAnimeLength( CharaAnime.Jump2 );
		float time_now = 0;
		while ( time_now < time_limit )
		{
			SetPosition( bezier.GetPointAtTime( time_now / time_limit ) );
			time_now += Time.deltaTime;
			yield return null;
		}

		// Places the character directly on entryPosition, the curve's end point, before the
		// landing animation Jump3 plays.
		SetPosition( entryPosition );

		PlayAnimeAsync( CharaAnime.Jump3 );
		yield return null;
	}
}
