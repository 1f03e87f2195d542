/*
 * Plays a two-character rally at a Battledore decoration as a small state machine, where
 * DecopartsRoutine runs one sub-routine per state until the state becomes ABORT. _Wait walks to
 * the throw spot, registers with the decoration and waits for an opponent, then sets PLAYING or
 * ABORT. _Playing runs the rally and sets FINISH, and _Finish celebrates, leaves and sets ABORT.
 * The two partners take turns through each other's playAnime flag, which a throw's animation
 * callback sets on the opponent. Each side signals the end of its rally through its end flag.
 */
using System.Collections;

public class CharacterState_Decoparts_Battledore : CharacterState_DecopartsBase
{
	private Battledore m_Deco			= null;
	private Battledore.RoutineParam m_Param		= null;
	/// <summary>
	/// The current step of the state machine; the states used here are set by the sub-routines
	/// themselves before they return.
	/// </summary>
	private Battledore.BattledoreState m_CurrentState;
	private Character.DIRECTION beforeDirection;
	/// <summary>
	/// Result of the current throw, read by the animation callback and again after the pause to
	/// pick a reaction.
	/// </summary>
	private bool success;
	/// <summary>
	/// Set when this side's rally loop stops; the opponent's loops read it so they stop too.
	/// </summary>
	private bool end;
	/// <summary>
	/// Turn flag set by the opponent's throw callback, which lets this side swing next.
	/// </summary>
	private bool playAnime;

	// コンストラクタ.
	public CharacterState_Decoparts_Battledore(
		Character			chara,
		CharacterAnimeManager		anime,
		object				param,
		bool				resume )
		: base(
		  chara,
		  anime,
		  CharacterState.Decoparts_Battledore 
		)
	{

	}

	//! ルーチン終了.
	public override void OnFinished()
	{
		base.OnFinished();

		RestoreShadow();

		// Both fields are set when the routine starts; before that there is nothing to release.
		if( this.m_Deco != null && this.m_Param != null )
		{
			this.m_Deco.Release( this, this.m_Param );
			this.m_Deco.Finish( this.m_Param );
		}
	}

	//! 移動中別パートへ移行.
	protected override IEnumerator OnDecopartsMoving()
	{
		// This method contains no yield, so the shadow restore and release run as soon as it is
		// called, before the returned base enumerator runs.
		RestoreShadow();

		if( this.m_Deco != null && this.m_Param != null )
		{
			this.m_Deco.Release( this, this.m_Param );
		}

		return base.OnDecopartsMoving();
	}

	/**
	@brief パートナーの取得
	*/
	private CharacterState_Decoparts_Battledore _GetEnemy()
	{
		return this.m_Deco.GetEnemy( this.m_Param );
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		this.m_Deco		= ( Battledore )this.decoparts;
		this.m_Param	= ( Battledore.RoutineParam )param_;

		this.m_CurrentState = Battledore.BattledoreState.WAIT;
		this.playing = true;

		// Each handled state's sub-routine sets m_CurrentState itself, so the loop keeps
		// dispatching until a step sets ABORT.
		while(true)
		{
			switch(this.m_CurrentState)
			{
				case Battledore.BattledoreState.WAIT:
					RunAsyncAndBlockedResume( _Wait() );
					yield return null;
					break;
				case Battledore.BattledoreState.NOT_EXIST_ENEMY:
					RunAsyncAndBlockedResume( _NotExistEnemy() );
					yield return null;
					break;
				case Battledore.BattledoreState.PLAYING:
					RunAsyncAndBlockedResume( _Playing() );
					yield return null;
					break;
				case Battledore.BattledoreState.FINISH:
					RunAsyncAndBlockedResume( _Finish() );
					yield return null;
					break;
				// Any state without a case here ends the loop through ABORT.
				default:
					UnityEngine.Debug.Log("BattledoreState is null");
					this.m_CurrentState = Battledore.BattledoreState.ABORT;
					yield return null;
					break;
			}

			// 終了.
			if( this.m_CurrentState == Battledore.BattledoreState.ABORT )
			{
				this.playing = false;
				break;
			}
		}
		yield return null;
	}

	private IEnumerator _Wait()
	{
		GotoRunningLiner( this.m_Deco.GetThrowPosition(m_Param), disableTapReaction:false, normalizePosition:true );
		yield return null;

		// 待機ループ.
		animeManager.PlayLoop( CharaAnime.Wait );

		var actionTimer	= 0.0f;
		var limit = this.m_Deco.waitTimeLimit;

		this.m_Deco.Assign( this, this.m_Param );

		while( 	!RequestingAbort() && 
				_GetEnemy() == null && 
				limit > 0.0f )
		{
			var dt	= UnityEngine.Time.deltaTime;
			actionTimer	-= dt;
			limit -= dt;
			// actionTimer starts at zero, so the first frame acts at once. A lost draw shrinks
			// limit by the full overshoot, so actionTimer at -0.02 takes 0.02 seconds off.
			if( actionTimer < 0.0f )
			{
				// ネコ発生.
				if(this.decoparts.GetGotoDecopartsChara() == 0)
				{
				    CatController.GotoFreeCatToDecoparts( this.objManager, false , 1);
				}
				else
				{
					// 抽選に外れたら待ち時間を減らす.
					limit += actionTimer * 1.0f;
				}

				this.beforeDirection	= this.character.Direction;
				this.character.SetLeftOrRight( UnityEngine.Random.Range( 0, 2 ) == 0 );
				this.character.SetFrontOrBack( UnityEngine.Random.Range( 0, 2 ) == 0 );
				actionTimer	= this.m_Deco.waitActionInterval;

				if( character.Direction != this.beforeDirection )
				{
					animeManager.UpdateImage();
				}
			}
			yield return null;
		}

		// With no opponent the character shows anger or heartbreak and ends; otherwise the rally
		// begins.
		if( _GetEnemy() == null )
		{
			PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;

			this.m_CurrentState = Battledore.BattledoreState.ABORT;
			yield return null;
		}
		else
		{
			this.m_CurrentState = Battledore.BattledoreState.PLAYING;
			yield return null;
		}
	}

	private IEnumerator _NotExistEnemy()
	{
		yield return null;
	}

	private void _KickPartnerAnime()
	{
		var enemy = _GetEnemy();
		if( enemy == null )
		{
			return;
		}

		enemy.playAnime = true;
	}
	
	private IEnumerator _Playing()
	{
		float t = 0f;
		float time = this.m_Deco.playingTime;

		// The first player may throw at once. The other stands idle until the opponent's throw
		// sets playAnime, the opponent leaves or an abort comes.
		if( !this.m_Param.isFirst )
		{
			animeManager.PlayLoop( CharaAnime.Wait );
			while( !this.playAnime && _GetEnemy() != null && !RequestingAbort())
			{
				yield return null;
			}
		}
		else
		{
			this.playAnime = true;
		}

		// The rally stops once the partner is no longer assigned or has ended.
		while( !RequestingAbort() && t < time && _GetEnemy() != null && !_GetEnemy().end )
		{
			t += UnityEngine.Time.deltaTime * m_Deco.timeScale;
			// Random.value below succeedThrowRate makes a good throw; with a rate of 0.8, about
			// four throws in five fly to the opponent.
			this.success = UnityEngine.Random.value < m_Deco.succeedThrowRate;

			//アニメのタイミングでボール生成
			var callbacks = new CharacterAnimeManager.CALLBACK_INFO[]
			{
				new CharacterAnimeManager.CALLBACK_INFO( 0, ()=>
				{
					// The callback spawns the ball at the animation point given to CALLBACK_INFO,
					// then hands the turn to the opponent.
					if( success && _GetEnemy() != null )
					{
						var ball = this.m_Deco.GenerateSuccessBall();
						if(ball != null)
						{
							// The ball starts at the character's position relative to the
							// decoration, raised by handOffset.y and shifted by handOffset.x
							// toward the side the character faces.
							ball.transform.localPosition = character.transform.localPosition - decoparts.transform.localPosition;

							ball.transform.localPosition += this.m_Deco.handOffset.y * UnityEngine.Vector3.up;
							if( Character.IsLeft( this.character.Direction ) )
							{
								ball.transform.localPosition -= this.m_Deco.handOffset.x * UnityEngine.Vector3.right;
							}
							else
							{
								ball.transform.localPosition += this.m_Deco.handOffset.x * UnityEngine.Vector3.right;
							}

							UnityEngine.Vector3 startPos = ball.transform.localPosition;
							// A good throw ends at the opponent's position, taken relative to the
							// decoration, plus ballOffset.
							UnityEngine.Vector3 endPos = _GetEnemy().GetPosition() - this.decoparts.transform.position + this.m_Deco.ballOffset;
							// The control point sits above the midpoint by twice maxBallHeight.
							// For example, start (0,0,0), end (4,0,0) and maxBallHeight (0,1,0)
							// give (2,2,0).
							UnityEngine.Vector3 middlePos = ((startPos + endPos) / 2) + this.m_Deco.maxBallHeight * 2.0f;
							ball.GetComponent<SnowBall>().SetBezier( new Bezier2( startPos, middlePos, endPos ) );
							// iTween drives a value from 0 to 1 over ballSpeed seconds, calling
							// OnUpdatePosition on the ball on each update and
							// OnCompleteUpdatePosition at the end.
							iTween.ValueTo( ball, iTween.Hash( 
								"from", 0, "to", 1,
								"time", this.m_Deco.ballSpeed,
								"onupdate", "OnUpdatePosition",
								"oncomplete", "OnCompleteUpdatePosition"
								) );
						}
					}
					else
					{
						var ball = this.m_Deco.GenerateFailedBall();
						if(ball != null)
						{
							ball.transform.localPosition = character.transform.localPosition - decoparts.transform.localPosition;

							ball.transform.localPosition += this.m_Deco.handOffset.y * UnityEngine.Vector3.up;
							if( Character.IsLeft( this.character.Direction ) )
							{
								ball.transform.localPosition -= this.m_Deco.handOffset.x * UnityEngine.Vector3.right;
							}
							else
							{
								ball.transform.localPosition += this.m_Deco.handOffset.x * UnityEngine.Vector3.right;
							}

							UnityEngine.Vector3 startPos = ball.transform.localPosition;
							// A missed throw ends at this side's target point from the decoration
							// instead of at the opponent.
							UnityEngine.Vector3 endPos = this.m_Deco.GetTargetPosition( this.m_Param );
							UnityEngine.Vector3 middlePos = ((startPos + endPos) / 2) + this.m_Deco.maxBallHeight * 2.0f;
							ball.GetComponent<SnowBall>().SetBezier( new Bezier2( startPos, middlePos, endPos ) );
							iTween.ValueTo( ball, iTween.Hash( 
								"from", 0, "to", 1,
								"time", this.m_Deco.ballSpeed,
								"onupdate", "OnUpdatePosition",
								"oncomplete", "OnCompleteUpdatePosition"
								) );
						}
					}

					// Runs after either branch, so the opponent gets its turn whether or not a
					// ball object was made.
					_KickPartnerAnime();					
				} )
			};

			// The front side waits for its turn and then swings. The back side plays its own
			// animation without waiting, and its callback passes the turn back.
			if( m_Param.isFront )
			{
				animeManager.PlayLoop( CharaAnime.Wait );
				while( !this.playAnime && !RequestingAbort() && _GetEnemy() != null && !_GetEnemy().end )
				{
					yield return null;
				}
				// Cleared before swinging so that the next swing waits for a new throw from the
				// opponent.
				this.playAnime = false;
				character.SetFront();
				SetLookDirection( decoparts.transform.localPosition );
				PlayAnimeAsync( CharaAnime.Battledore, callbacks, false );
				yield return null;
			}
			else
			{
				// 後ろ向きにしてもらう.
				character.SetBack();
				SetLookDirection( decoparts.transform.localPosition );
				PlayAnimeAsync( CharaAnime.Kone, callbacks, false );
				yield return null;
			}

			PlayLoop( CharaAnime.Wait );

			//ボールが見えなくなるまで待機
			float now = 0f;
			// A random pause of 0 to 1 second before the reaction and the return to the throw
			// spot.
			float limit = UnityEngine.Random.Range( 0f, 1.0f );
			while( now < limit )
			{
				now += UnityEngine.Time.deltaTime;
				yield return null;
			}

			if( success )
			{
				if( UnityEngine.Random.value < m_Deco.succeedGladRate )
				{
				}
			}
			else
			{
				// After a miss, an angry animation plays with probability failedAngryRate.
				if( UnityEngine.Random.value < m_Deco.failedAngryRate )
				{
				    //怒るアニメ
				    PlayAnimeAsync(CharaAnime.ShortAngry, false);
				    yield return null;
				}
			}

			GotoRunningLiner( m_Deco.GetThrowPosition( m_Param ), disableTapReaction:false, normalizePosition:true );
			yield return null;
			PlayLoop( CharaAnime.Wait );

			SetLookDirection( decoparts.transform.localPosition );
			
			character.SetFront();
			yield return null;
		}

		// Marks this side as done so the opponent's wait and rally loops stop.
		this.end = true;

		this.m_CurrentState = Battledore.BattledoreState.FINISH;
		yield return null;
	}

	private IEnumerator _Finish()
	{
		PlayAnimeAsync( CharaAnime.GladMute, 4, false );
		yield return null;

		SetLookDirection( m_Param.exitPoint );
		GotoRunningLinerNoNormalize( m_Param.exitPoint );
		yield return null;
		
		this.m_CurrentState = Battledore.BattledoreState.ABORT;
		yield return null;
	}
}
