/*
 * Drives a character through a museum statue decoration. DecopartsRoutine casts its parameter to a
 * RoutineParam, looks up the MuseumStatue component and starts a sit or a glad sequence according
 * to the action type. Both sequences run to the entry point, jump onto the first path point,
 * perform, and then jump back to the entry point. The direction the character faces at each step
 * depends on whether the statue is turned. OnFinished reports back to the statue through Finish
 * with the stored routineParam, and OnDecopartsMoving resets the decoration's transform before the
 * base moving routine runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterState_Decoparts_MuseumStatue : CharacterState_DecopartsBase
{
	private MuseumStatue nyankoDeco;
	private MuseumStatue.RoutineParam	routineParam = null;
	private MuseumStatue.RouteParam		routeParam = null;

	private MuseumStatue.ActionType actionType = MuseumStatue.ActionType.NUM;

	public		CharacterState_Decoparts_MuseumStatue( Character chara, CharacterAnimeManager anime, System.Object param, bool resume ) : base( chara, anime, CharacterState.Decoparts_MuseumStatue )
	{
	}

	public	override	void	OnFinished()
	{
		RestoreShadow();
		// routineParam is only assigned once DecopartsRoutine starts, so a state that finishes
		// before then skips Finish on the statue.
		if( decoparts != null && routineParam != null )
		{
			((MuseumStatue)decoparts).Finish( routineParam.useFlag, character, routineParam.index );
		}
		base.OnFinished();
	}
	
	protected	override	System.Collections.IEnumerator	OnDecopartsMoving()
	{
		RestoreShadow();
		if( decoparts != null )
		{
			decoparts.transform.localScale		= Vector3.one;
			// Puts the decoration back to unit scale and zero rotation before the base class moves
			// it.
			decoparts.transform.localRotation	= Quaternion.Euler( Vector3.zero );
		}
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		yield return null;
	}
	
	protected	override	System.Collections.IEnumerator	DecopartsRoutine( System.Object param_, bool resumed )
	{
		routineParam = ((MuseumStatue.RoutineParam)param_);

		nyankoDeco = decoparts.GetComponent<MuseumStatue>();

		// Action types other than SIT and GLAD match no case, so the routine ends without moving
		// the character.
		switch( routineParam.actionType )
		{
			case MuseumStatue.ActionType.SIT:
				RunAsyncAndBlockedResume( SitRoutine( routineParam, resumed ) );
			yield return null;
			break;
			
			case MuseumStatue.ActionType.GLAD:
				RunAsyncAndBlockedResume( GladRoutine( routineParam, resumed ) );
			yield return null;
			break;
		}
	}

	private System.Collections.IEnumerator	SitRoutine( MuseumStatue.RoutineParam param, bool side )
	{
		GotoRunningNoShortCut( objManager.m_Coord, objManager.m_SideDiamond, param.entryPoint );
		yield return null;

		// While approaching, the character faces Back, or BackRight if the statue is turned; once
		// it is on the statue it faces Right, or Left if turned.
		if( nyankoDeco.IsTurned() == false )
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}

		PlayJumpMotionAsync( TransformPoint(param.param.path[0]),DEFAULT_JUMP_SPEED,DEFAULT_JUMP_HEIGHT );

		yield return null;

		if( nyankoDeco.IsTurned() == false )
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}

		HideShadow();

		// The character sits 0.4 units below the first path point, and Situp later moves it back
		// up to that exact point.
		PlayAnimeAndMoveAsync( CharaAnime.Sitdown, TransformPoint(param.param.path[0] - Vector3.up * 0.4f), -1 );

		yield return null;

		PlayLoop( CharaAnime.Sit );

		// The sitting time is a random 15 to 20 seconds, counted down by frame time. No abort
		// request is checked inside this loop.
		float time = UnityEngine.Random.Range( 15f, 20f );
		while( time > 0 )
		{
			time -= Time.deltaTime;
			yield return null;
		}

		PlayAnimeAndMoveAsync( CharaAnime.Situp, TransformPoint(param.param.path[0]), -1 );

		yield return null;

		RestoreShadow();

		PlayLoop( CharaAnime.Wait );

		PlayJumpMotionAsync( param.entryPoint,DEFAULT_JUMP_SPEED,DEFAULT_JUMP_HEIGHT );

		yield return null;
	}
	
	private	System.Collections.IEnumerator	GladRoutine( MuseumStatue.RoutineParam param, bool side )
	{
		GotoRunningNoShortCut( objManager.m_Coord, objManager.m_SideDiamond, param.entryPoint );
		yield return null;

		if( nyankoDeco.IsTurned() == false )
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}

		PlayJumpMotionAsync( TransformPoint(param.param.path[0]),DEFAULT_JUMP_SPEED,DEFAULT_JUMP_HEIGHT );

		yield return null;

		if( nyankoDeco.IsTurned() == false )
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}

		PlayLoop( CharaAnime.Wait );
		// The character holds the Wait loop for one second before PauseSuccess, followed by Glad
		// with an argument of 3.
		yield return new WaitForSeconds( 1 );

		PlayAnimeAsync( CharaAnime.PauseSuccess );
		yield return null;
		PlayAnimeAsync( CharaAnime.Glad, 3 );
		yield return null;

		PlayLoop( CharaAnime.Wait );

		PlayJumpMotionAsync( param.entryPoint,DEFAULT_JUMP_SPEED,DEFAULT_JUMP_HEIGHT );

		yield return null;
	}
}
