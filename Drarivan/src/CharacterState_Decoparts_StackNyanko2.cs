/*
 * Takes a character through a queued visit to a StackNyanko2 statue. It waits at the first route
 * point until the statue is unlocked and CheckFirstWait accepts this character, takes the lock,
 * jumps along a Bezier arc to the second route point, then releases the lock. After the wait list
 * empties, it sets the statue's input lock, stays ten seconds, waits until the lock is free and
 * CheckFirstOut accepts it, and jumps back to the first point while holding SetLock2. OnFinished
 * restores the hidden shadow and passes useFlag, the character and index to the statue's Finish.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_StackNyanko2 : CharacterState_DecopartsBase
{
	private StackNyanko2			nyankoStatue;
	private StackNyanko2.RoutineParam routineParam	= null;
	private StackNyanko2.RouteParam	routeParam		= null;
	StackNyanko2.ActionType			actionType		= StackNyanko2.ActionType.NUM;

	// コンストラクタ
	public CharacterState_Decoparts_StackNyanko2 (Character chara, CharacterAnimeManager anime, System.Object param, bool resume)
		:base(chara, anime, CharacterState.Decoparts_StackNyanko2)
	{

	}
	
	// 終了時処理
	public override void OnFinished ()
	{
		// The jump hides the shadow, so restoring it here covers a state that ends in the middle
		// of a jump.
		RestoreShadow();
		if( decoparts != null && routineParam != null ){
			((StackNyanko2)decoparts).Finish( routineParam.useFlag, character, routineParam.index );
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
		routineParam = (StackNyanko2.RoutineParam)param_;
		nyankoStatue = decoparts.GetComponent<StackNyanko2>();
		
		StackNyanko2.ActionType t = routineParam.actionType;
		switch( t )
		{
		case StackNyanko2.ActionType.IN:			RunAsyncAndBlockedResume( InRoutine(routineParam, resumed), null, null ); yield return null; break;
		}
	}

	IEnumerator InRoutine( StackNyanko2.RoutineParam param, bool resumed )
	{
		Vector3 queuePoint = param.param.path[0];
		GotoRunningLinerNoNormalize(TransformPoint(queuePoint), true ); yield return null;

		// うろうろ待機
		PlayLoop( CharaAnime.Wait ); yield return null;

		// Both checks must pass in the same frame, so a lock held by another character keeps this
		// one queued even when CheckFirstWait accepts it.
		while( nyankoStatue.CheckLock() == true || nyankoStatue.CheckFirstWait( character ) == false ){
			yield return null;
		}
		// The lock stays held from leaving the queue until after landing and starting the tail
		// animation, so only one character moves from queue to statue at a time.
		nyankoStatue.SetLock(true, character);

		Vector3 jumpBase = nyankoStatue.jumpBasePosition;
		// Only x and y come from the statue's jump base; z is taken from the queue point.
		jumpBase.z = queuePoint.z;
		GotoRunningLinerNoNormalize(TransformPoint(jumpBase), true ); yield return null;

		if( !nyankoStatue.IsTurned() ){
			character.Direction = Character.DIRECTION.Left;
		} else {
			character.Direction = Character.DIRECTION.Right;
		}

		// Pauses half a second facing the statue before jumping.
		PlayLoop( CharaAnime.Wait ); yield return new WaitForSeconds(0.5f);

		float	jumpTimeMax			= 0.0f;
		float	jumpTime			= 0.0f;
		float   jumpHeight    		= DEFAULT_JUMP_HEIGHT;
		Vector3 startPos			= GetPosition();
		Vector3 endPos				= TransformPoint(param.param.path[1]);
		// Same arc as the entry jump: the control point is 70% along and raised to end height plus
		// jump height, and the duration is arc length over jump speed.
		Vector3 middlePos			= Vector3.Lerp(startPos,endPos, 0.7f);
		Vector3 oldPosition			= startPos;

		middlePos.y					= endPos.y + jumpHeight;

		Bezier2 path				= new Bezier2(startPos, middlePos, endPos);

		jumpTimeMax					= path.GetLength()/DEFAULT_JUMP_SPEED;
		HideShadow();

		bool breakFlag				= false;
		while(true){
			breakFlag = false;
			jumpTime += Time.deltaTime;

			// Clamping sends the final frame to t = 1, and breakFlag exits only after that frame
			// has been shown.
			if( jumpTime >= jumpTimeMax ){
				jumpTime	= jumpTimeMax;
				breakFlag	= true;
			}
		
			Vector3 tempPosition = path.GetPointAtTime( jumpTime/jumpTimeMax );
			SetPosition( tempPosition );
			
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

		// キャラの移動終了
		SetPosition( endPos );
		PlayLoop( CharaAnime.StackFront );
		yield return null;

		// 尻尾の操作を開始
		nyankoStatue.PlayTailAnimation();
		
		// キャラが正面向くよ	
		if( !nyankoStatue.IsTurned() ){
			character.Direction = Character.DIRECTION.Left;
		} else {
			character.Direction = Character.DIRECTION.Right;
		}
		// The lock is released right after this, before the wait-list loop, so the next queued
		// character can take it while this one sits on the statue.
		PlayLoop( CharaAnime.StackFront ); yield return null;

		// ロック解除
		nyankoStatue.SetLock(false, null);

		// 出待準備ができるまで待機
		while( nyankoStatue.GetWaitListCount() > 0 ){
			yield return null;
		}
		nyankoStatue.SetInputLock(true);
		
		// A ten-second countdown using frame time; at 60 frames per second it lasts about 600
		// frames.
		float time = 10.0f;
		while( time > 0.0f ){
			time -= Time.deltaTime;
			yield return null;
		}
		
		// 経路が確保できるまで待機
		while( nyankoStatue.CheckLock() == true || nyankoStatue.CheckFirstOut( character ) == false ){
			yield return null;
		}
		nyankoStatue.SetLock2(true, character);

		// The turn below faces the opposite way from the entry direction, toward the way out.
		PlayLoop( CharaAnime.Wait ); yield return null;	

		// 方向転換
		if( !nyankoStatue.IsTurned() ){
		 	character.Direction = Character.DIRECTION.Right;
		} else {
		 	character.Direction = Character.DIRECTION.Left;
		}
		yield return null;

		nyankoStatue.PlayTailAnimation();

		// 出る
		PlayJumpMotionAsync(TransformPoint( param.param.path[0] ), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT); yield return null;
		nyankoStatue.SetLock2(false, null);
	} // end routine
} // end class
