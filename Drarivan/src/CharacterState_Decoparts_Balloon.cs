/*
 * Drives a character that rides a balloon decoration with a partner. It walks to the jump point,
 * registers with the balloon and waits for a partner. It then jumps onto the ride point, follows
 * the balloon upward while the balloon animation plays, jumps down and walks back to the entry
 * point. The balloon and its routine parameter are stored when DecopartsRoutine starts, and the
 * wait loop and both cleanup paths read them. If the balloon is already animating when the
 * character arrives, it plays the heartbroken animation and leaves instead.
 */
using System.Collections;

public class CharacterState_Decoparts_Balloon : CharacterState_DecopartsBase
{
	private Balloon bal;
	private Balloon.RoutineParam param;
	private UnityEngine.Vector3 defaultPosition = UnityEngine.Vector3.zero;

	// コンストラクタ.
	public CharacterState_Decoparts_Balloon(
		Character chara,
		CharacterAnimeManager anime,
		object param,
		bool resume )
		: base(
		  chara,
		  anime,
		  CharacterState.Decoparts_Balloon
		 )
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		// Both fields are set only when DecopartsRoutine starts, so a state that finishes before
		// its routine ran does not touch the balloon.
		if( this.bal != null && this.param != null )
		{
			this.bal.Release( this, this.param );
			this.bal.Finish( this.param );
		}
	}

	/**
	@brief バルーンから降りているパートナー
	*/
	private CharacterState_Decoparts_Balloon _GetPartner()
	{
		return this.bal.GetPartner( this.param );
	}

	/// <summary>
	/// Idles until the balloon reports a partner, an abort is requested or maxWaitTime runs out,
	/// turning at random every waitActionInterval seconds. If it ends with no partner, the
	/// heartbroken animation is started.
	/// </summary>
	private IEnumerator _Wait()
	{
		animeManager.PlayLoop( CharaAnime.Wait );
		// Starting at zero makes the action branch run on the very first frame.
		var actionTimer	= 0.0f;
		var limit = this.bal.maxWaitTime;
		while( ( _GetPartner() == null ) &&
				( !RequestingAbort() ) &&
				( limit > 0.0f ) )
		{
			var dt	= UnityEngine.Time.deltaTime;
			actionTimer	-= dt;
			limit -= dt;
			// actionTimer has just dropped below zero here, so a lost draw shrinks limit by half
			// the overshoot. For example, with actionTimer at -0.02, limit drops by 0.01 seconds.
			if( actionTimer < 0.0f )
			{
				if( actionTimer < 0.0f )
				{
				    // ネコ発生.
				    if(this.decoparts.GetGotoDecopartsChara() == 0)
				    {
					    character.GotoFreeCatToDecoparts( this.objManager, false, 1 );
				    }
					else
					{
						// 抽選に外れたら待ち時間を減らす.
						limit += actionTimer * 0.5f;
					}

		    		var beforeDirection	= character.Direction;
			     	// Two coin flips pick the new left/right and front/back facing; the sprite
			     	// image is refreshed only when the combined direction actually changed.
			     	character.SetLeftOrRight( UnityEngine.Random.Range( 0, 2 ) == 0 );
			    	character.SetFrontOrBack( UnityEngine.Random.Range( 0, 2 ) == 0 );
			    	actionTimer	= this.bal.waitActionInterval;

       				if( character.Direction != beforeDirection )
       				{
       					animeManager.UpdateImage();
       				}
				}
			}
			yield return null;
		}

		if( _GetPartner() == null )
		{
			PlayAnimeAsync( CharaAnime.Heartbroken, 3, false );
			yield return null;
		}
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		this.param	= ( Balloon.RoutineParam )param_;
		this.bal	= ( Balloon )this.decoparts;

		this.playing = true;
		this.defaultPosition = GetPosition();

		var balloonAnimation	= this.param.balloonAnimation;
		var balloonObjects		= this.param.balloonObjects;

		// The ride only starts if the balloon is not already animating, so a character arriving
		// mid-flight takes the heartbroken exit in the else branch.
		if( ( !balloonAnimation.IsPlaying( "BalloonAnimation" ) ) &&
			( !RequestingAbort() ) )
		{
			KeepGotoNoNormalize( this.param.jumpPoint );
			yield return null;

			this.bal.Assign( this, this.param );
			RunAsyncAndBlockedResume
			(
				this._Wait()
			);
			yield return null;

			// An abort during the wait skips the ride and goes straight to resetting the lid and
			// walking out.
			if( !RequestingAbort() )
			{
				character.SetFront();

				// バルーンの方を向く.
				SetLookDirection( decoparts.GetCenter() );

				PlayJumpMotionAsync
				(
					this.param.ridePoint,
					DEFAULT_JUMP_SPEED,
					DEFAULT_JUMP_HEIGHT,
					null
				);
				
				yield return null;
				SetPosition( this.param.ridePoint );

				// 膨らむまで回転.
				PlayLoop( CharaAnime.Wait );

				// バルーンを膨らませ、回転させる.
				balloonAnimation.Play( "BalloonAnimation" );

				var charadefaultPosition	= GetPosition();
				var actionTimer				= 0.0f;
				var gladTimer				= 10.0f;
				// Random.Range(0, 100) gives 0..99, and only 71..99 pass, a 29 percent chance of
				// one glad animation once ten seconds have passed aloft.
				var gladFlag				= ( UnityEngine.Random.Range( 0, 100 ) > 70 );
				var balSprite				= this.bal.GetComponent<exSprite>();

				while( balloonAnimation.IsPlaying( "BalloonAnimation" ) )
				{
					// Height follows the balloon plus charaOffset, clamped between the ride height
					// and 3 above the balloon. With ride y 1, balloon y 0.5 and offset 1, the
					// result is 1.5. With balloon y -1 the raw value is 0, which is clamped up to
					// 1.
					var newPosition = new UnityEngine.Vector3( charadefaultPosition.x,
						UnityEngine.Mathf.Clamp( balloonObjects.position.y + this.param.charaOffset, charadefaultPosition.y, balloonObjects.position.y + 3.0f ), charadefaultPosition.z );
					if( balSprite != null )
					{
						balSprite.offset = new UnityEngine.Vector2( 0.0f, balloonObjects.localPosition.y + 1.0f );
					}
					SetPosition( newPosition );

					var dt	= UnityEngine.Time.deltaTime;
					actionTimer	-= dt;
					gladTimer	-= dt;

					if( actionTimer < 0.0f )
					{
			    		var beforeDirection	= character.Direction;
				     	character.SetLeftOrRight( UnityEngine.Random.Range( 0, 2 ) == 0 );
				    	character.SetFrontOrBack( UnityEngine.Random.Range( 0, 2 ) == 0 );
				    	// While aloft, random turns come one second further apart than during the
				    	// wait.
				    	actionTimer	= this.bal.waitActionInterval + 1.0f;

       					if( character.Direction != beforeDirection )
       					{
       						animeManager.UpdateImage();
       					}
					}

					if( gladFlag && gladTimer < 0.0f )
					{
						PlayAnimeAsync( CharaAnime.GladMute, 5, false );
						// Cleared so the glad animation plays at most once per ride.
						gladFlag = false;
						yield return null;
						PlayLoop( CharaAnime.Wait );
					}
					
					yield return null;
				}

				SetLookDirection( this.param.jumpPoint );

				// 後向きにしてもらう.
				character.SetBack();

				PlayJumpMotionAsync
				(
					this.param.jumpPoint,
					DEFAULT_JUMP_SPEED,
					DEFAULT_JUMP_HEIGHT,
					null
				);
				
				yield return null;
			}

			// Reached after a ride or after an abort during the wait; the lid is reset before the
			// walk back to the entry point.
			this.playing = false;
			if( this.bal != null )
			{
				this.bal.LidSetDefault();
			}

			GotoWalkLinerNoNormalize( this.param.entryPoint );
			yield return null;
		}
		else
		{
			this.playing = false;
			PlayAnimeAsync( CharaAnime.Heartbroken, 3, false );
			yield return null;

			GotoWalkLinerNoNormalize( this.param.entryPoint );
			yield return null;
		}
	}

	//! 移動中別パートへ移行.
	protected override IEnumerator OnDecopartsMoving()
	{
		// This is an iterator, so its body runs only when enumerated: the base moving routine runs
		// first, then the balloon is released, finished and its lid reset.
		RunAsyncAndBlockedResume
		(
			base.OnDecopartsMoving()
		);
		this.playing = false;

		if( this.bal != null )
		{
			this.bal.Release( this, this.param );
			this.bal.Finish( this.param );
			this.bal.LidSetDefault();
		}

		yield return null;
	}

}
