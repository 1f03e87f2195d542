/*
 * Runs a character through the autumn bonfire decoration. DecopartsRoutine keeps the parameter
 * and, for a BONFIRE-type decoration given a bonfire parameter, runs _RouteBonFire: the character
 * runs to the entry and middle points, settles at the stay point, then idles, tends the fire or
 * crouches depending on the action type. The decoration's Playing flag links characters, since the
 * ACTION character sets it while tending and clears it when done, and the other types wait on it.
 * OnFinished and OnDecopartsMoving release or reset the bonfire.
 */
using System.Collections;

using UnityEngine;

//=----------------------------------------------------------------------------
/// <summary>
/// 秋装飾：焚火
/// </summary>
public class CharacterState_Decoparts_AutamnBonFire : CharacterState_DecopartsBase
{
	/// <summary>
	/// Kept as object so OnFinished can check that a bonfire parameter was received before
	/// releasing the decoration.
	/// </summary>
	object		m_Param;

	//-------------------------------------------------
	//
	//=-------------------------------------------------
	public CharacterState_Decoparts_AutamnBonFire( Character chara, CharacterAnimeManager anime, object param, bool resume )
		: base(chara,anime,CharacterState.Decoparts_AutamnBonFire)
	{
	}

	//-------------------------------------------------
	//
	//=-------------------------------------------------
	public override void OnFinished()
	{
		RestoreShadow();
		base.OnFinished();
		if( decoparts != null && m_Param is AutamnBonfire.RoutineParam )
		{
			var param = m_Param as AutamnBonfire.RoutineParam;
			if( param != null )
			{
				( decoparts as AutamnBonfire ).Finish( param.useFlag );
				// Only the character at index 0 resets the bonfire on finish.
				if (param.index == 0) (decoparts as AutamnBonfire).ResetBonfire();
			}
		}
	}

	//-------------------------------------------------
	//
	//=-------------------------------------------------
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if( decoparts != null )
		{
			// Moving the decoration resets its scale, rotation and bonfire state, then this
			// coroutine waits for the base moving routine.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero );
			if( decoparts is AutamnBonfire )
			{
				( decoparts as AutamnBonfire ).ResetBonfire();
			}
		}
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		yield return null;
	}

	//-------------------------------------------------
	//
	//=-------------------------------------------------
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		m_Param = param_;

        if( this.m_Param is AutamnBonfire.RoutineParam )
        {
            AutamnBonfire.RoutineParam m_Param = param_ as AutamnBonfire.RoutineParam;
            AutamnBonfire m_Decoparts = decoparts as AutamnBonfire;
            // Only the BONFIRE decoration type has a routine; other types end after one frame.
            switch (m_Decoparts.m_DecoType)
            {
	            case AutamnBonfire.DECO_TYPE.BONFIRE:
	            {
		            RunAsyncAndBlockedResume(_RouteBonFire(m_Decoparts, m_Param));
		            break;
	            }
            }
        }

        yield return null;
    }

	//-------------------------------------------------
	//
	//=-------------------------------------------------
	protected IEnumerator _RouteBonFire( AutamnBonfire decoparts, AutamnBonfire.RoutineParam param_ )
	{
		var m_Param = param_ as AutamnBonfire.RoutineParam;
		var m_Decoparts = decoparts as AutamnBonfire;
		// Points are offsets from the decoration; the stay lasts a random time between m_MinTime
		// and m_MaxTime.
		var entryPoint = decoparts.transform.localPosition + m_Param.entryPoint;
		var middlePoint = decoparts.transform.localPosition + m_Param.middlePoint;
		var actionPoint = decoparts.transform.localPosition + m_Param.stayPoint;
		var totalTime = Random.Range( m_Decoparts.m_MinTime, m_Decoparts.m_MaxTime );
		// An ACTION character marks the fire in use before arriving, so other characters reaching
		// the stay point wait until it finishes.
		if( m_Param.type == AutamnBonfire.ActionType.ACTION )
		{
			m_Decoparts.Playing = true;
		}
		

		SetLookDirection( entryPoint );
		GotoRunningLiner( entryPoint, false, true );
		animeManager.PlayLoop(CharaAnime.Wait, false);
		yield return new WaitForSeconds(m_Decoparts.waitTimeOnTop * 2);

		SetLookDirection( middlePoint );
		GotoRunningLiner( middlePoint, false, true );
		yield return null;

		KeepGotoNoNormalize( actionPoint );
		yield return null;
		playing = true;
		// 待機開始
		if(m_Param.type == AutamnBonfire.ActionType.RANDOM)
	    {
			animeManager.PlayLoop(CharaAnime.Wait, false);
			bool surprised = false;
			// Idles for up to totalTime, with at most one SurpriseMute per stay, only while the
			// fire is in use and a roll below m_BonfirePercent succeeds.
			for ( float t = 0; t < totalTime && !RequestingAbort( ); t += Time.deltaTime ) 
			{
				if(Random.Range( 0, 99 ) < AutamnBonfire.m_BonfirePercent && Random.Range( m_Decoparts.m_MinTime / 2.0f, m_Decoparts.m_MinTime * 2.0f) * Random.Range( 0, 1 ) < t && surprised == false && m_Decoparts.Playing)
				{
					PlayAnimeAsync( CharaAnime.SurpriseMute, false );
					surprised = true;
					yield return null;
					animeManager.PlayLoop(CharaAnime.Wait, false);
				}

				while(m_Decoparts.Playing) yield return null;
				yield return null;
			}
		}
		else if(m_Param.type == AutamnBonfire.ActionType.ACTION)
		{
			// Tending hides the potato, raises the fire event, plays BBQPotate for totalTime and
			// then clears Playing, releasing the waiting characters.
			m_Decoparts.HidePotate();
			m_Decoparts.FireHandleEvent(true);

			animeManager.PlayLoop( CharaAnime.BBQPotate, false );
			for ( float t = 0; t < totalTime && !RequestingAbort( ); t += Time.deltaTime ) 
			{
				yield return null;
			}
			m_Decoparts.Playing = false;
			yield return null;
		}
		else
		{
			animeManager.PlayLoop(CharaAnime.Crouch, false);
			while(m_Decoparts.Playing) yield return null;
		}
		playing = false;

		PlayAnimeAsync( CharaAnime.Glad, 2, false ); // きっかけエモ

		yield return null;

		// The potato fades in over 2 seconds, then the fire fades out over 2 more before it is
		// disabled and its sound stopped.
		if( m_Param.type == AutamnBonfire.ActionType.ACTION )
		{
			exSprite fire = m_Decoparts.m_Fire.GetComponent<exSprite>();
			exSprite potate = m_Decoparts.m_Potato.GetComponent<exSprite>();
			float fadeTime = 2.0f;
			for (float t = 0; t < fadeTime; t += Time.deltaTime)
			{
				potate.color = Color.Lerp(m_Decoparts.transparent, Color.white, t / fadeTime);
				potate.enabled = true;
				yield return null;
			}
			for (float t = 0; t < fadeTime; t += Time.deltaTime)
			{
				fire.color = Color.Lerp(Color.white, m_Decoparts.transparent, t / fadeTime);
				yield return null;
			}
			fire.enabled = false;
			m_Decoparts.StopSE();
			yield return null;
		}

		yield return null;

		// Leaves the way it came, via the middle point to the entry point, facing the entry point.
		SetLookDirection( entryPoint );
		GotoRunningLiner( middlePoint, false, true );
		yield return null;

		SetLookDirection( entryPoint );
		GotoRunningLiner( entryPoint, false, true );
		yield return null;
	}

	//-------------------------------------------------
	//
	//=-------------------------------------------------
	IEnumerator _RandomAnimation()
	{
		switch( Random.Range(0,4) )
		{
			case 0 : PlayAnimeAsync( CharaAnime.Glad, false); yield return null; break;
			case 1 : PlayAnimeAsync( CharaAnime.FarmCare, false); yield return null; break;
			case 2 : PlayAnimeAsync( CharaAnime.Tumble, false); yield return null; break;
			case 3 : PlayAnimeAsync( CharaAnime.Surprise, false); yield return null; break;
		}
		yield return null;
	}
}
