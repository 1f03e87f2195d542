/*
 * Takes a character through a pool decoration. It runs in, hops over the edge, walks to the rim,
 * waits, then jumps into the water and idles there with random glad animations. It then jumps back
 * out, walks to the hop point, hops back and walks to the entry point. Before each jump the facing
 * is set from the vector to the next point. Slot index 0 also triggers the decoration's bear
 * animation when it splashes in.
 */
using System.Collections;
using UnityEngine;
using System;

public class CharacterState_Decoparts_BearPool : CharacterState_DecopartsBase
{
	private IcePolar.RoutineParam m_param = null;
	private IcePolar m_deco = null;

	// コンストラクタ.
	public CharacterState_Decoparts_BearPool(
		Character chara,
		CharacterAnimeManager anime,
		object param,
		bool resume )
		: base(
      chara,
      anime,
      CharacterState.Decoparts_BearPool
     )
	{
	}

    /// <summary>
    /// Resets rotation to zero, and calls the decoration's Finish for this slot once the routine
    /// has stored both fields.
    /// </summary>
    public override void OnFinished()
	{
		RestoreShadow();

		base.OnFinished();

		SetRotate(0f);

		if( this.m_deco != null && this.m_param != null )
		{
			this.m_deco.Finish(m_param.index);
		}
	}

	//! 移動中別パートへ移行.
	protected override IEnumerator OnDecopartsMoving()
	{
		// This method contains no yield, so the cleanup runs as soon as it is called, before the
		// returned base enumerator starts.
		RestoreShadow();

		SetRotate(0f);
		this.animeManager.SetActiveShadow( true );

		if( this.m_deco != null && this.m_param != null )
		{
			this.m_deco.Finish(m_param.index);
		}

		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		this.m_deco = ( IcePolar )this.decoparts;
		this.m_param = ( IcePolar.RoutineParam )param_;

		//入口 UI above
		GotoRunningLinerNoNormalize( m_param.movePoint );
		yield return null;
		
		//バルーン・してばー前
		character.SetDirectionByVector(m_param.jumpPoint - m_param.movePoint);
		PlayJumpMotionAsync
		(
			m_param.jumpPoint,
			DEFAULT_JUMP_SPEED,
			DEFAULT_JUMP_HEIGHT,
			null
		);
		yield return null;
		
		//ぷーるのふち
		GotoWalkLinerNoNormalize( m_param.readyPoint );
		yield return null;

		this.character.SetDirectionByVector( m_param.splashPoint - m_param.readyPoint );

		PlayLoop(CharaAnime.Wait);
		WaitForSecondWithRequestingAbort( 2f );
		yield return null;
		
		PlayAnimeAsync(CharaAnime.Surprise, false);
		yield return null;

		Action callback = () =>
		{
			// Only slot 0 starts the bear animation when the splash jump's callback fires.
			if(m_param.index == 0)
			{
				this.m_deco.PlayKumaAnime();
			}
		};
		
		//水に飛び込む
		PlayJumpMotionAsync
		(
			m_param.splashPoint,
			DEFAULT_JUMP_SPEED,
			DEFAULT_JUMP_HEIGHT,
			callback
		);
		yield return null;

		//水に飛び込み終わった方向に変更
		if(this.m_param.index == 0)
		{
			character.SetBack();
		}

		PlayLoop(CharaAnime.Wait);
		RunAsyncAndBlockedResume
		(
			OnAction()
		);
		yield return null;

		//ぷーるのふち
		this.character.SetDirectionByVector( m_param.readyPoint - m_param.splashPoint );

		PlayJumpMotionAsync
		(
			m_param.readyPoint,
			DEFAULT_JUMP_SPEED,
			DEFAULT_JUMP_HEIGHT,
			null
		);

		yield return null;

		//プールから出たところの方向に変更
		character.SetFront();

		PlayAnimeAsync(CharaAnime.Surprise, 2, false);
		yield return null;
		
		//バルーン・してばー前
		GotoWalkLinerNoNormalize( m_param.jumpPoint );
		yield return null;
		character.SetDirectionByVector(m_param.movePoint - m_param.jumpPoint);
		PlayJumpMotionAsync
		(
			m_param.movePoint,
			DEFAULT_JUMP_SPEED,
			DEFAULT_JUMP_HEIGHT,
			null
		);
		yield return null;

		//入口の外 UI away
		GotoWalkLinerNoNormalize( m_param.entryPoint );
		yield return null;
	}

	private IEnumerator OnAction()
	{
		// The random budget of 10 to 20 loses 3.33 per pass, giving 4 to 7 passes. For example, 10
		// runs at 10, 6.67, 3.34 and 0.01, which is four passes.
		float timer = UnityEngine.Random.Range(10f, 20f);
		while( timer > 0f )
		{
			var roll = UnityEngine.Random.Range( 0, 100 );
			// Random.Range(0, 100) below 30 covers 0..29, a 30 percent chance; the bear roll below
			// is drawn separately.
			if(roll < 30)
			{
				PlayAnimeAsync( CharaAnime.GladMute2, 2, false );
			}
			else
			{
				PlayLoop( CharaAnime.Wait );
				WaitForSecondWithRequestingAbort(3.33f);
			}

			if(UnityEngine.Random.Range( 0, 100 ) < 30)
			{
				this.m_deco.PlayKumaAnime();
			}

			yield return null;
			timer -= 3.33f;
		}

	}
}
