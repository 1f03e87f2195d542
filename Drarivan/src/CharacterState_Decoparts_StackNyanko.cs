/*
 * Controls a character visiting a StackNyanko statue. It runs along the route, jumps on a
 * quadratic Bezier arc onto the statue's stack position and holds there. Once the statue reports
 * it is finished and this character's index has reached the count minus one, it jumps and runs
 * back out. DecopartsRoutine casts the parameter and hands off to InRoutine. OnFinished restores
 * the shadow the jump hides and passes useFlag, the character and index to the statue's Finish.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_StackNyanko : CharacterState_DecopartsBase
{
	private StackNyanko				nyankoStatue;
	private StackNyanko.RoutineParam routineParam	= null;
	private StackNyanko.RouteParam	routeParam		= null;
	StackNyanko.ActionType			actionType		= StackNyanko.ActionType.NUM;

	// コンストラクタ
	public CharacterState_Decoparts_StackNyanko (Character chara, CharacterAnimeManager anime, System.Object param, bool resume)
		:base(chara, anime, CharacterState.Decoparts_StackNyanko)
	{

	}
	
	// 終了時処理
	public override void OnFinished ()
	{
		// The jump hides the shadow, so restoring it here covers a state that ends in the middle
		// of a jump.
		RestoreShadow();
		if( decoparts != null && routineParam != null ){
			((StackNyanko)decoparts).Finish( routineParam.useFlag, character, routineParam.index );
		}

		base.OnFinished ();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if( decoparts != null ){
			decoparts.transform.localScale     = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
	}
	// デコパーツルーチン
	protected override IEnumerator DecopartsRoutine(System.Object param_, bool resumed)
	{
		routineParam  = (StackNyanko.RoutineParam)param_;
		nyankoStatue = decoparts.GetComponent<StackNyanko>();
		
		StackNyanko.ActionType t = routineParam.actionType;
		// Only ActionType.IN is handled; any other action type ends the routine without moving the
		// character.
		switch( t )
		{
		case StackNyanko.ActionType.IN:			RunAsyncAndBlockedResume( InRoutine(routineParam, resumed), null, null ); yield return null; break;
		}
	}

	IEnumerator InRoutine( StackNyanko.RoutineParam param, bool resumed )
	{
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path),true ); yield return null;

		if( !nyankoStatue.IsTurned() ){
			character.Direction = Character.DIRECTION.Left;
		} else {
			character.Direction = Character.DIRECTION.Right;
		}
		PlayLoop( CharaAnime.Wait ); yield return null;
		
		Vector3 pos = nyankoStatue.GetStackPosition();
		// The value drops by 0.01 per stack index; for example, index 5 gives 1.8 - 0.05 = 1.75.
		nyankoStatue.PlayAnime( 1.8f - (param.index*0.01f) );

		float	jumpTimeMax			= 0.0f;
		float	jumpTime			= 0.0f;
		float   jumpHeight    		= DEFAULT_JUMP_HEIGHT;
		Vector3 startPos			= GetPosition();
		Vector3 endPos				= pos;
		// The control point sits 70% of the way from start to end and is then raised to end height
		// plus the jump height, which bends the arc upward before it drops onto the landing point.
		Vector3 middlePos			= Vector3.Lerp(startPos,endPos, 0.7f);
		Vector3 oldPosition			= startPos;

		middlePos.y					= endPos.y + jumpHeight;

		Bezier2 path				= new Bezier2(startPos, middlePos, endPos);

		// Duration is arc length divided by jump speed, so a longer arc takes proportionally
		// longer.
		jumpTimeMax					= path.GetLength()/DEFAULT_JUMP_SPEED;
		HideShadow();

		bool breakFlag				= false;
		while(true){
			breakFlag = false;
			jumpTime += Time.deltaTime;

			// Clamping to jumpTimeMax puts the last frame exactly at t = 1, and breakFlag lets
			// that frame be shown before the loop exits.
			if( jumpTime >= jumpTimeMax ){
				jumpTime	= jumpTimeMax;
				breakFlag	= true;
			}
		
			Vector3 tempPosition = path.GetPointAtTime( jumpTime/jumpTimeMax );
			SetPosition( tempPosition );
			
			// Frames where the character is falling use StackFront, and frames where it is rising
			// use Jump2.
			if( tempPosition.y < oldPosition.y ){
				PlayLoop( CharaAnime.StackFront );
			} else {
				PlayLoop( CharaAnime.Jump2 );
			}
			
			oldPosition = tempPosition;
			yield return null;

			if( breakFlag == true ){ break; }
		}
		RestoreShadow();

		SetPosition( endPos );
		PlayLoop( CharaAnime.StackFront );
		yield return null;
	
		nyankoStatue.SetStackLock(false);

		SetPosition( pos );
		PlayLoop( CharaAnime.StackFront );
		yield return null;
	
		while( nyankoStatue.CheckFinish() == false ){
			yield return null;
		}
		
		// Waits while the statue's count minus one is above this character's index; for example,
		// index 1 keeps waiting while more than two characters are counted.
		while( param.index < nyankoStatue.GetCharaCount()-1 ){
			yield return null;
		}
		PlayLoop( CharaAnime.Wait ); yield return null;
		
		// 向きを調整
		if( !nyankoStatue.IsTurned() ){
			character.Direction = Character.DIRECTION.BackRight;
		} else {
			character.Direction = Character.DIRECTION.Back;
		}
		// Leaves by the last route point and then runs to the second-to-last, so the route needs
		// at least two points.
		PlayJumpMotionAsync(TransformPoint( param.param.path[ param.param.path.Length-1 ] ), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT); yield return null;
		GotoRunningLinerNoNormalize(TransformPoint( param.param.path[ param.param.path.Length-2 ] ),true ); yield return null;
	} // end routine
} // end class
