/*
 * Sends a character from the seat's entry point straight to its sleep point and has it lie down
 * facing a random side. It sleeps for a random time between minSleepTime and maxSleepTime, gets up
 * and walks back to the entry point. sleepIndex keeps the spot the param named, so OnFinished can
 * pass it back to the decoration.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ピクニックシート: 入口からシートの停留ポイントまで歩き、しばらく寝そべってから入口へ戻る
/// </summary>
public class CharacterState_Decoparts_Picnicseat : CharacterState_DecopartsBase {
	/// <summary>
	/// Stays -1 until the routine reads the seat index; Finish ignores -1.
	/// </summary>
	private int sleepIndex = -1;

	public CharacterState_Decoparts_Picnicseat (Character chara, CharacterAnimeManager anime, object param, bool resume) : base (chara, anime, CharacterState.Decoparts_Picnicseat)
	{
	}

	//終了時にコールされる
	public override void OnFinished(){
		base.OnFinished();

		if(decoparts != null){
			((Picnicseat)decoparts).Finish(sleepIndex);
		}
	}

	//根本コルーチン
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed){
		Picnicseat.RoutineParam routineParam = (Picnicseat.RoutineParam)param_;
		Vector3 basePosition = decoparts.transform.localPosition;
		sleepIndex = routineParam.index;

		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 toPosition   = basePosition + routineParam.sleepPoint;

		KeepGotoNoNormalize (toPosition);
		yield return null;

		// A coin flip picks which way the sleeping character faces.
		SetDirection ((Random.value < 0.5f));
		playing = true;
		PlayAnimeAsync(CharaAnime.SleepBegin);
		yield return null;

		// The sleep can end early on an abort request, after which the get-up animation and the
		// walk back still run.
		PlaySleepingAnimeWithRequestingAbort (Random.Range(routineParam.minSleepTime, routineParam.maxSleepTime));
		yield return null;

		PlayAnimeAsync(CharaAnime.SleepEnd);
		yield return null;
		playing = false;

		GotoWalkLinerNoNormalize (fromPosition, null);
		yield return null;
	}
}
