/*
 * Drives a character through one use of the spring part: jump to the middle point, sit down at the
 * action point, play the part's music and sprite animation for a random time, stand up and jump
 * out to the exit point. OnFinished and OnDecopartsMoving both stop the part's animation and music
 * and call its Finish when routine parameters were set, so an interrupted use leaves the part
 * stopped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_DeptSpring : CharacterState_DecopartsBase
{
	DeptSpring spring;
    DeptSpring.RoutineParam routineParam;
	
	public CharacterState_Decoparts_DeptSpring(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_DeptSpring)
    {
    }
	
	/// <summary>
	/// routineParam is only set once the routine has started, so Finish is not called for a state
	/// that never began.
	/// </summary>
	public override void OnFinished()
	{
        animeManager.SetActiveShadow(true);

        RestoreShadow();
		
		if (decoparts != null)
		{
			((DeptSpring)decoparts).StopSpriteAnimation();
			((DeptSpring)decoparts).RequestStopBGM();
			if(routineParam != null)
				((DeptSpring)decoparts).Finish(routineParam.useMask);
		}
		
		base.OnFinished();
	}
	
	/// <summary>
	/// Shadow is turned back on because the routine hides it while the character is on the part.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		
		playing = false;

        animeManager.SetActiveShadow(true);

        RestoreShadow();
        if ( decoparts != null )
		{
			((DeptSpring)decoparts).StopSpriteAnimation();
			((DeptSpring)decoparts).RequestStopBGM();
			if(routineParam != null)
				((DeptSpring)decoparts).Finish(routineParam.useMask);
		}

		return base.OnDecopartsMoving();
	}
	
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		routineParam = (DeptSpring.RoutineParam)param_;
		spring = (DeptSpring)decoparts;
        Vector3 basePosition = decoparts.transform.localPosition;
		Vector3 entryPosition = basePosition + routineParam.entryPoint;
		Vector3 middlePosition = basePosition + routineParam.middlePoint;
		Vector3 actionPosition = basePosition + routineParam.actionPoint;
		Vector3 exitPosition = basePosition + routineParam.exitPoint;

		playing = true;
        animeManager.SetActiveShadow(false);
        // Facing is right when the entry lies left of the middle point, always combined with Back;
        // example: entry x 0, middle x 2 gives Right | Back.
        character.Direction = ((entryPosition.x < middlePosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION.Back;

		//所定の場所まで移動
        PlayJumpMotionAsync(middlePosition);
        yield return null;
		
        character.Direction = ((entryPosition.x < actionPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION.Back;
		
		//動作
        PlayAnimeAndMoveAsync(CharaAnime.Sitdown, actionPosition);
		yield return null;
		
		//BGM再生
		spring.RequestPlayBGM();
        yield return null;
		spring.PlaySpriteAnimation();

		//座る
        animeManager.PlayLoop(CharaAnime.Sit);
		
		//座った後のアニメーションの待ち時間
        WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minActionTime, routineParam.maxActionTime));
		yield return null;

		//立ち上がる
        PlayAnimeAndMoveAsync(CharaAnime.Situp, middlePosition);
		yield return null;
		spring.StopSpriteAnimation();
		spring.RequestStopBGM();

		//退場
        character.Direction = ((entryPosition.x < actionPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) | Character.DIRECTION.Front;
        PlayJumpMotionAsync(exitPosition);
		yield return null;

		playing = false;
		yield return null;
	}
}
