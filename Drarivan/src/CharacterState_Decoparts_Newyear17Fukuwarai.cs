/*
 * Runs a face-assembling game on the Newyear17Fukuwarai decoration, with two roles chosen by
 * action type. In IN, the player carries each part away, spins, and puts the parts back at
 * randomly offset positions. In GUEST, the character watches and reacts. The player hides each
 * part with SetActivePartsObject(false) at its pickup spot. After ten FastTurn plays, it places
 * the parts back in the order 1, 3, 2, 0, scores the attempt, and reports the outcome through
 * SetSucccess and SetFinish. Guests poll CheckFinish, CheckResult and CheckSucccess on the same
 * object every pass, so their exit depends on the player's routine.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterState_Decoparts_Newyear17Fukuwarai : CharacterState_DecopartsBase
{
	private Newyear17Fukuwarai			nyankoStatue;
	private Newyear17Fukuwarai.RoutineParam	routineParam = null;
	private Newyear17Fukuwarai.RouteParam routeParam = null;

	private Newyear17Fukuwarai.ActionType actionType = Newyear17Fukuwarai.ActionType.NUM;

	public		CharacterState_Decoparts_Newyear17Fukuwarai( Character chara, CharacterAnimeManager anime, System.Object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_Newyear17Fukuwarai )
	{
	}

	public	override	void	OnFinished()
	{
		RestoreShadow();
		if( decoparts != null && routineParam != null )
		{
			((Newyear17Fukuwarai)decoparts).Finish( routineParam.useFlag, character, routineParam.index );
		}
		base.OnFinished();
	}

	protected	override	System.Collections.IEnumerator	OnDecopartsMoving()
	{
		RestoreShadow();
		if( decoparts != null )
		{
			decoparts.transform.localScale		= Vector3.one;
			decoparts.transform.localRotation	= Quaternion.Euler( Vector3.zero );
		}
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		yield return null;
	}
	
	protected	override	System.Collections.IEnumerator	DecopartsRoutine( System.Object param_, bool resumed )
	{
		routineParam = ((Newyear17Fukuwarai.RoutineParam)param_);

		nyankoStatue = decoparts.GetComponent<Newyear17Fukuwarai>();

		switch( routineParam.actionType )
		{
			case Newyear17Fukuwarai.ActionType.IN:
			RunAsyncAndBlockedResume( InRoutine( routineParam, resumed ) );
			yield return null;
			break;
			
			case Newyear17Fukuwarai.ActionType.GUEST:
			RunAsyncAndBlockedResume( GuestRoutine( routineParam, resumed ) );
			yield return null;
			break;
		}
	}

	private System.Collections.IEnumerator	InRoutine( Newyear17Fukuwarai.RoutineParam param, bool resumed )
	{
		// pos is the offset used at every pickup and drop spot. Its z value is also written into
		// rollingPosition and used for the shift before placing the parts.
		Vector3 pos = new Vector3( -(0.3f),-(0.3f),-(0.3f) );
		GotoRunningLiner( param.entryPoint );
		yield return null;
		for( int i = 0; i < nyankoStatue.partsObject.Length; i++ )
		{
			// The parts are visited in array order. The character stands at each part's position
			// plus the transformed pos before picking it up.
			GotoRunningLinerNoNormalize( nyankoStatue.partsObject[i].transform.localPosition + TransformPoint(pos) );
			yield return null;
			if( nyankoStatue.IsTurned() == false )
			{
				character.Direction = Character.DIRECTION.Back;
			}
			else
			{
				character.Direction = Character.DIRECTION.BackRight;
			}
			PlayAnimeAsync( CharaAnime.HalfSittingStrokeBack );
			yield return null;

			// The part is switched inactive at the spot where it was picked up.
			nyankoStatue.SetActivePartsObject( i,false,nyankoStatue.partsObject[i].transform.localPosition + TransformPoint(pos) );
		}
		// This writes into the shared object's rollingPosition, so the change persists on the
		// decoration after this routine.
		nyankoStatue.rollingPosition.z = -(0.3f);
		GotoRunningLinerNoNormalize( TransformPoint(nyankoStatue.rollingPosition) );
		yield return null;

		if( nyankoStatue.IsTurned() == false )
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}

		animeManager.PlayLoop( CharaAnime.Wait );
		yield return null;

		float time = 0.5f;
		while( time > 0 )
		{
			time -= Time.deltaTime;
			yield return null;
		}
		int count = 10;
		// There are ten FastTurn plays, with a yield after each, framed by two 0.5-second pauses.
		while( count > 0 )
		{
			count--;
			PlayAnimeAsync( CharaAnime.FastTurn );
			yield return null;
		}
		time = 0.5f;
		while( time > 0 )
		{
			time -= Time.deltaTime;
			yield return null;
		}

		float score = 0.0f;
		// dis is a single random value from 0 to 1 shared by every part, so each offset axis gets
		// the same magnitude, dis × 0.4. The score is simply that value. For example, dis = 0.25
		// gives offsets of ±0.1 and a score of 0.25.
		float dis = Random.Range(0,1.0f);
		score += Mathf.Abs(dis);
		Vector3 tempPos = GetPosition();
		// The character is moved by pos.z, which is -0.3, before the parts are placed.
		tempPos.z = tempPos.z + pos.z;
		SetPosition(tempPos);
		// side maps each loop step to a part index and holds four entries, so partsObject must not
		// have more than four elements.
		int[] side = { 1,3,2,0 };
		for( int i = 0; i < nyankoStatue.partsObject.Length; i++ )
		{
			int index = side[i];
			Vector3 offset = Vector3.zero;
			float length = 0.4f;
			// Random.Range(0,100) yields 0 to 99, so 0 to 50 counts as a hit: 51 of the 100
			// outcomes choose the positive sign.
			if( Random.Range(0,100) <= 50 )
			{
				offset.x = dis * length;
			}
			else
			{
				offset.x = -dis * length;
			}
			if( Random.Range(0,100) <= 50 )
			{
				offset.y = dis * length;
			}
			else
			{
				offset.y = -dis * length;
			}
			GotoWalkLinerNoNormalize( TransformPoint(nyankoStatue.partsSuccessPosition[index] + pos + offset) );
			yield return null;

			if( nyankoStatue.IsTurned() == false )
			{
				character.Direction = Character.DIRECTION.Back;
			}
			else
			{
				character.Direction = Character.DIRECTION.BackRight;
			}
			PlayAnimeAsync( CharaAnime.HalfSittingStrokeBack );
			yield return null;

			// The placed position is passed through RevisionTurn and leaves out pos, whereas the
			// walk target above includes it.
			nyankoStatue.SetActivePartsObject( index,true,nyankoStatue.RevisionTurn(nyankoStatue.partsSuccessPosition[index] + offset) );
		}
		GotoRunningLinerNoNormalize( TransformPoint(nyankoStatue.rollingPosition) );
		yield return null;

		if( nyankoStatue.IsTurned() == false )
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}

		animeManager.PlayLoop( CharaAnime.Wait );
		yield return null;

		time = 0.5f;
		while( time > 0 )
		{
			time -= Time.deltaTime;
			yield return null;
		}

		// The score bands are as follows. Up to 0.1 is a success with GladMute2 at 2. Up to 0.3 is
		// a success with GladMute2 at 1. Anything higher is a failure, and the character turns
		// sideways and plays Angry. A score of 0.25 falls in the middle band.
		if( score <= 0.1f )
		{
			nyankoStatue.SetSucccess( true,true );
			PlayAnimeAsync( CharaAnime.GladMute2,2 );
			yield return null;
		}
		else if( score <= 0.3f )
		{
			nyankoStatue.SetSucccess( true,true );
			PlayAnimeAsync( CharaAnime.GladMute2,1 );
			yield return null;
		}
		else
		{
			nyankoStatue.SetSucccess( false,true );
			if( nyankoStatue.IsTurned() == false )
			{
				character.Direction = Character.DIRECTION.Left;
			}
			else
			{
				character.Direction = Character.DIRECTION.Right;
			}
			PlayAnimeAsync( CharaAnime.Angry );
			yield return null;
		}
		
		// SetFinish is what ends every guest's waiting loop.
		nyankoStatue.SetFinish( true );
	}

	private System.Collections.IEnumerator	GuestRoutine( Newyear17Fukuwarai.RoutineParam param, bool resumed )
	{
		GotoRunningLiner( param.entryPoint );
		yield return null;
		// Guests stand at their own path point, facing the board sideways.
		GotoRunningLinerNoNormalize( TransformPoint(param.param.path) );
		yield return null;

		if( nyankoStatue.IsTurned() == false )
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		
		animeManager.PlayLoop( CharaAnime.Wait );
		yield return null;

		// Each pass reacts to a result if one has been posted. Otherwise the guest may glance the
		// other way for up to 0.5 seconds, and the glance ends early once a result appears.
		while( nyankoStatue.CheckFinish() == false )
		{
			if( nyankoStatue.CheckResult() == true )
			{
				if( nyankoStatue.IsTurned() == false )
				{
					character.Direction = Character.DIRECTION.Right;
				}
				else
				{
					character.Direction = Character.DIRECTION.Left;
				}
				if( nyankoStatue.CheckSucccess() == true )
				{
					PlayAnimeAsync( CharaAnime.Glad );
				}
				else
				{
					// On failure the guest plays Heartbroken with an argument of 3 instead of
					// Glad.
					PlayAnimeAsync( CharaAnime.Heartbroken,3 );
				}
				yield return null;
			}
			else
			{
				if( nyankoStatue.IsTurned() == false )
				{
					// A roll of 0 to 10 covers 11 of the 100 outcomes, so the guest turns away on
					// about one pass in nine.
					if( Random.Range(0,100) <= 10 )
					{
						character.Direction = Character.DIRECTION.Left;
					}
				}
				else
				{
					if( Random.Range(0,100) <= 10 )
					{
						character.Direction = Character.DIRECTION.Right;
					}
				}
				float time = 0.5f;
				while( time > 0 )
				{
					if( nyankoStatue.CheckResult() == true )
					{
						break;
					}
					time -= Time.deltaTime;
					yield return null;
				}
				// The guest always turns back toward the board after the pause, whether or not it
				// glanced away.
				if( nyankoStatue.IsTurned() == false )
				{
					character.Direction = Character.DIRECTION.Right;
				}
				else
				{
					character.Direction = Character.DIRECTION.Left;
				}
			}
			yield return null;
		}
		animeManager.PlayLoop( CharaAnime.Wait );
		yield return null;
	}
}
