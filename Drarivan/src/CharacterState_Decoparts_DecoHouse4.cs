/*
 * Walks a character into a DecoHouse4 along the path of points in the routine parameter, keeps it
 * inside with the light on for a timed wait, then walks it back out. Only the IN action type has a
 * route; any other type ends the routine at once. The part's ExitNow flag is raised while a
 * character walks out, and a character ready to leave first waits for the flag to clear, so
 * characters leaving the same part do not walk out together. OnFinished releases the part with the
 * parameter's useFlag, character and index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_DecoHouse4 : CharacterState_DecopartsBase
{
	DecoHouse4 nyankoStatue;

	DecoHouse4.ActionType actionType = DecoHouse4.ActionType.NUM;
	DecoHouse4.RoutineParam routineParam;
	DecoHouse4.RouteParam routeParam;

	public CharacterState_Decoparts_DecoHouse4(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_DecoHouse4)
	{
	}

	/// <summary>
	/// The shadow is restored and the part released before base.OnFinished runs; without a
	/// routineParam only the shadow and base steps run.
	/// </summary>
	public override void OnFinished()
	{
		RestoreShadow();

		if ( decoparts != null && routineParam != null )
		{
			((DecoHouse4)decoparts).Finish( routineParam.useFlag , this.character , routineParam.index );
		}

		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		if ( decoparts != null )
		{
			decoparts.transform.localScale = UnityEngine.Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler( UnityEngine.Vector3.zero );
		}

		RunAsyncAndBlockedResume( base.OnDecopartsMoving() , null );
		yield return null;
	}

	protected override IEnumerator	DecopartsRoutine( object param_, bool resumed )
	{

		routineParam = (DecoHouse4.RoutineParam)param_;

		nyankoStatue = decoparts.GetComponent<DecoHouse4>();

		switch ( routineParam.actionType )
		{
			case DecoHouse4.ActionType.IN:
			{
				RunAsyncAndBlockedResume( InRoutine( routineParam , resumed) , null );
				yield return null;

			}
				break;
			default:
				break;

		}


	}

	private IEnumerator InRoutine( DecoHouse4.RoutineParam param , bool resumed )
	{
		GotoRunningLiner( param.entryPoint , true , true );
		yield return null;

		// Path points go through TransformPoint. path[0] must exist, and the character is snapped
		// onto it so the walk through the door starts from an exact point.
		GotoRunningLiner( TransformPoint( param.param.path[ 0 ] ) , true , true );
		yield return null;

		SetPosition( TransformPoint( param.param.path[ 0 ] ) );

		nyankoStatue.DoorObjectActive( true );


		// With a one-point path, this loop and the walk back both do nothing.
		for ( int i = 1 ; i < param.param.path.Length ; ++i )
		{
			GotoRunningLinerNoNormalize( TransformPoint( param.param.path[ i ] ) , true , 1.0f , false );
			yield return null;
		}



		nyankoStatue.PlayHouseAnimation();
		nyankoStatue.LightObjectActive( true );
		nyankoStatue.DoorObjectActive( false );

		if ( !nyankoStatue.IsTurned() )
		{
			character.Direction    = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction    = Character.DIRECTION.Back;
		}
		PlayLoop( CharaAnime.Wait );
		yield return null;

		// Inside, the character waits a random 1.5 to 2 seconds, then the part's waitCharaTime.
		for ( float t = UnityEngine.Random.Range( 1.5f , 2.0f ) ; t > 0.0f ; )
		{
			t -= UnityEngine.Time.deltaTime;
			yield return null;
		}


		for ( float t = nyankoStatue.waitCharaTime ; t > 0.0f ; )
		{
			t -= UnityEngine.Time.deltaTime;
			yield return null;
		}

		if ( !nyankoStatue.IsTurned() )
		{
			character.Direction    = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction    = Character.DIRECTION.Right;
		}
		PlayLoop( CharaAnime.Wait );
		yield return null;

		// Waits at least 0.5 seconds, then for as long as ExitNow is set.
		for ( float t = 0.5f ; t > 0.0f || nyankoStatue.ExitNow ; )
		{
			t -= UnityEngine.Time.deltaTime;
			yield return null;
		}

		nyankoStatue.ExitNow = true;

		nyankoStatue.DoorObjectActive( true );

		// Walks back from the last point down to path[1]; ExitNow is cleared before the final step
		// to path[0].
		for ( int i = param.param.path.Length - 1 ; i >= 1 ; --i )
		{
			GotoWalkLinerNoNormalize( TransformPoint( param.param.path[ i ] ) , null , 1.0f );
			yield return null;
		}


		nyankoStatue.ExitNow = false;

		GotoWalkLinerNoNormalize( TransformPoint( param.param.path[ 0 ] ) , null , 1.0f );
		yield return null;

		nyankoStatue.DoorObjectActive( false );

		nyankoStatue.LightObjectActive( false );



	}
}
