/*
 * Drives one of several cats taking part in a shared New Year object. Each cat runs to the entry
 * point and its path spot, faces according to its slot index and the object's turned flag, jumps
 * onto its spot, and then follows the object's shared STATE. A wait count on the object is raised
 * when the cat arrives and lowered after END_WAIT. Each cat waits until the count is zero before
 * jumping off, so all participants leave together. In between, the cat reacts to COUNT_DOWN,
 * START, and the per-cat CAT_STATE values selected through GetCatIndex.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterState_Decoparts_NewYear17NyankoObject : CharacterState_DecopartsBase
{
	private NewYear17NyankoObject			nyankoStatue;
	private NewYear17NyankoObject.RoutineParam	routineParam = null;
	private NewYear17NyankoObject.RouteParam routeParam = null;

	private NewYear17NyankoObject.ActionType actionType = NewYear17NyankoObject.ActionType.NUM;

	public		CharacterState_Decoparts_NewYear17NyankoObject( Character chara, CharacterAnimeManager anime, System.Object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_NewYear17NyankoObject )
	{
	}

	public	override	void	OnFinished()
	{
		RestoreShadow();
		if( decoparts != null && routineParam != null )
		{
			((NewYear17NyankoObject)decoparts).Finish( routineParam.useFlag, character, routineParam.index );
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
		routineParam = ((NewYear17NyankoObject.RoutineParam)param_);

		nyankoStatue = decoparts.GetComponent<NewYear17NyankoObject>();

		// Only the IN action has a case; any other action type ends the routine at once.
		switch( routineParam.actionType )
		{
			case NewYear17NyankoObject.ActionType.IN:
			RunAsyncAndBlockedResume( InRoutine( routineParam, resumed ) );
			yield return null;
			break;
		}
	}

	private System.Collections.IEnumerator	InRoutine( NewYear17NyankoObject.RoutineParam param, bool resumed )
	{
		GotoRunningLiner( param.entryPoint );
		yield return null;
		GotoRunningLiner( TransformPoint(param.path) );
		yield return null;

		// The slot index picks the facing. Slots 0 to 2 face BackRight (Back when turned), slots 3
		// and 4 face Back (BackRight when turned), and slot 5 faces Right (Left when turned). Any
		// other index keeps its current direction.
		if( param.index == 0 || param.index == 1 || param.index == 2 )
		{
			if( nyankoStatue.IsTurned() == false )
			{
				character.Direction = Character.DIRECTION.BackRight;
			}
			else
			{
				character.Direction = Character.DIRECTION.Back;
			}
		}
		if( param.index == 3 || param.index == 4 )
		{
			if( nyankoStatue.IsTurned() == false )
			{
				character.Direction = Character.DIRECTION.Back;
			}
			else
			{
				character.Direction = Character.DIRECTION.BackRight;
			}
		}
		if( param.index == 5 )
		{
			if( nyankoStatue.IsTurned() == false )
			{
				character.Direction = Character.DIRECTION.Right;
			}
			else
			{
				character.Direction = Character.DIRECTION.Left;
			}
		}
		PlayJumpMotionAsync( TransformPoint(param.param.path[0]),DEFAULT_JUMP_SPEED,DEFAULT_JUMP_HEIGHT );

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

		// The count is raised before waiting, and the DecWaitCount below is what lets the other
		// cats leave.
		nyankoStatue.AddWaitCount();
		while( nyankoStatue.IsState( NewYear17NyankoObject.STATE.CAT_WAIT ) || nyankoStatue.IsState( NewYear17NyankoObject.STATE.COUNT_DOWN ) )
		{
			// During COUNT_DOWN, a cat plays Glad only when CheckCatJumpArray is true for its own
			// index, then goes back to the Wait loop.
			if( nyankoStatue.IsState( NewYear17NyankoObject.STATE.COUNT_DOWN ) == true && nyankoStatue.CheckCatJumpArray( param.index ) == true )
			{
				PlayAnimeAsync( CharaAnime.Glad );
				yield return null;
				animeManager.PlayLoop( CharaAnime.Wait );
			}
			yield return null;
		}
				
		// FastTurn is replayed on every pass for as long as the object stays in START.
		while( nyankoStatue.IsState( NewYear17NyankoObject.STATE.START ) )
		{
			PlayAnimeAsync( CharaAnime.FastTurn );
			yield return null;
		}
		animeManager.PlayLoop( CharaAnime.Wait );
		while( true )
		{
			// Only the cat whose index equals GetCatIndex reacts, with Glad or HipDance according
			// to the cat state. The loop ends only once END_WAIT is seen after a frame.
			if( nyankoStatue.GetCatIndex() == param.index )
			{
				if( nyankoStatue.IsCatState( NewYear17NyankoObject.CAT_STATE.GLAD ) || nyankoStatue.IsCatState( NewYear17NyankoObject.CAT_STATE.GLAD_WAIT ) )
				{
					PlayAnimeAsync( CharaAnime.Glad );
				}
				yield return null;
				if( nyankoStatue.IsCatState( NewYear17NyankoObject.CAT_STATE.HIPDANCE ) || nyankoStatue.IsCatState( NewYear17NyankoObject.CAT_STATE.HIPDANCE_WAIT ) )
				{
					PlayAnimeAsync( CharaAnime.HipDance );
				}
				yield return null;
				animeManager.PlayLoop( CharaAnime.Wait );
			}
			yield return null;
			if( nyankoStatue.IsState( NewYear17NyankoObject.STATE.END_WAIT ) )
			{
				break;
			}
		}
		nyankoStatue.DecWaitCount();
		// Every cat waits here until every cat has decremented, so none jumps off while another is
		// still in the show.
		while( nyankoStatue.GetWaitCount() > 0 )
		{
			yield return null;
		}
		// The exit jump goes to the last element of param.path.
		PlayJumpMotionAsync( TransformPoint(param.path[param.path.Length-1]),DEFAULT_JUMP_SPEED,DEFAULT_JUMP_HEIGHT );

		yield return null;
	}
}
