/*
 * Walks a character from an ExtendedPicnicseat's entry point, via its middle point, to a sleep
 * point, then sleeps for a random time and walks back the same way. sleepIndex keeps the routine's
 * index so OnFinished can pass it to the seat's Finish.
 */
using System.Collections;
using UnityEngine;
using System;

public class CharacterState_Decoparts_ExtendedPicnicseat : CharacterState_DecopartsBase {
	/// <summary>
	/// Stays -1 until the routine reads routineParam.index.
	/// </summary>
	private int sleepIndex = -1;
	
	//constructor
	public CharacterState_Decoparts_ExtendedPicnicseat (Character chara, CharacterAnimeManager anime, object param, bool resume) : base (chara, anime, CharacterState.Decoparts_ExtendedPicnicseat)
	{
	}
	
	//終了時にコールされる
	public override void OnFinished(){
		base.OnFinished();
		
		if(decoparts != null){
			((ExtendedPicnicseat)decoparts).Finish(sleepIndex);
		}
	}

	//根本コルーチン
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed){
		ExtendedPicnicseat.RoutineParam routineParam = (ExtendedPicnicseat.RoutineParam)param_;
		Vector3 basePosition = decoparts.transform.localPosition;
		sleepIndex = routineParam.index;

		// The same -0.5 z offset is applied to the current position and to the sleep point, so the
		// character stays shifted along z while it uses the seat.
		Vector3 revision = new Vector3(0, 0, -0.5f);
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 middlePosition = basePosition + routineParam.middlePoint;
		Vector3 toPosition   = basePosition + routineParam.sleepPoint + revision;
		
		SetPosition( NormalizePosition( GetPosition() ) + revision );
		
		KeepGotoNoNormalize (middlePosition);
		yield return null;
		KeepGotoNoNormalize (toPosition);
		yield return null;
		
		// Each facing is chosen about half the time.
		SetDirection ((UnityEngine.Random.value < 0.5f));
		playing = true;
		PlayAnimeAsync(CharaAnime.SleepBegin);
		yield return null;

		PlaySleepingAnimeWithRequestingAbort (UnityEngine.Random.Range(routineParam.minSleepTime, routineParam.maxSleepTime));
		yield return null;
		
		PlayAnimeAsync(CharaAnime.SleepEnd);
		yield return null;
		playing = false;
		
		GotoWalkLinerNoNormalize (middlePosition, null);
		yield return null;
		
		GotoWalkLinerNoNormalize (fromPosition, null);
		yield return null;
                                  

	}
}
