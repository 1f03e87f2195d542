/*
 * Walks the character to the flower's watering point, waters two or three times, and walks back to
 * the entry point; an abort request also sends it back to the entry point before quitting the
 * state.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Flower : CharacterState_DecopartsBase
{
	Flower.RoutineParam routineParam;

	/// <summary>
	/// Stays null until DecopartsRoutine computes it, so an abort before then ends _Abort at once
	/// without moving.
	/// </summary>
	Vector3? fromPosition;

	public CharacterState_Decoparts_Flower(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_Flower)
	{
		RegisterInterrupt(RequestingAbort, _Abort);
	}

	IEnumerator _Abort()
    {
		if (!fromPosition.HasValue)
			yield break;

		GotoWalkLinerNoNormalize(fromPosition.Value);
		yield return null;

		QuitCurrentState();
		yield return null;
    }

	public override void OnFinished()
	{
		base.OnFinished();
		if (this.decoparts != null)
		{
			((Flower)this.decoparts).Finish();
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.routineParam = (Flower.RoutineParam)param_;
		Vector3 basePosition = this.decoparts.transform.localPosition;
		Vector3 wateringPoint = basePosition + this.routineParam.wateringPoint;
		
		fromPosition = basePosition + this.routineParam.entryPoint;

		this.KeepGotoNoNormalize(wateringPoint);
		yield return null;

		// Integer Random.Range excludes the upper bound, so loop is 2 or 3.
		for (int i = 0, loop = Random.Range(2, 4); i < loop; ++i)
		{
			this.RunAsyncAndBlockedResume(this.Watering(this.objManager), null, null);
			yield return null;
		}
		
		this.GotoWalkLinerNoNormalize(fromPosition.Value);
		yield return null;
		yield break;
	}
}
