/*
 * Runs a character's visit to the Summer17bbq decoration, choosing by action type between grilling
 * at the front or back spit and sitting on the front or back chair. Each routine runs in from
 * entryPoint and follows the parameter's path points through TransformPoint. It then faces a
 * direction that flips when the decoration IsTurned, performs, and walks back out. The grill
 * routines hide the decoration's own spit and attach the spit to the character for two grilling
 * cycles. Then, after stepping away, they call SpitFrontRoutine or SpitBackRoutine. The chair
 * routines hide the shadow while seated and restore it on standing. OnFinished restores the shadow
 * and calls Finish with useFlag and index.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Summer17bbq : CharacterState_DecopartsBase
{
	private Summer17bbq nyankoStatue;

	private Summer17bbq.RoutineParam routineParam;

	private Summer17bbq.RouteParam routeParam;

	private Summer17bbq.ActionType actionType = Summer17bbq.ActionType.NUM;

	public CharacterState_Decoparts_Summer17bbq(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Summer17bbq)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();
		// routineParam is null when DecopartsRoutine never ran, so Finish is not called then.
		if (decoparts != null && routineParam != null)
		{
			((Summer17bbq)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
		}
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (decoparts != null)
		{
			// Resets the decoration to unit scale and zero rotation before the base moving
			// routine.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (Summer17bbq.RoutineParam)param_;
		nyankoStatue = decoparts.GetComponent<Summer17bbq>();
		// Actions outside these four cases end the routine without moving the character.
		switch (routineParam.actionType)
		{
		case Summer17bbq.ActionType.CHAIR_FRONT:
			RunAsyncAndBlockedResume(ChairFrontRoutine(routineParam, resumed));
			yield return null;
			break;
		case Summer17bbq.ActionType.CHAIR_BACK:
			RunAsyncAndBlockedResume(ChairBackRoutine(routineParam, resumed));
			yield return null;
			break;
		case Summer17bbq.ActionType.BBQ_FRONT:
			RunAsyncAndBlockedResume(BBqFrontRoutine(routineParam, resumed));
			yield return null;
			break;
		case Summer17bbq.ActionType.BBQ_BACK:
			RunAsyncAndBlockedResume(BBqBackRoutine(routineParam, resumed));
			yield return null;
			break;
		}
	}

	private IEnumerator BBqFrontRoutine(Summer17bbq.RoutineParam param, bool resumed)
	{
		GotoRunningLiner(param.entryPoint, true);
		yield return null;
		// The whole path is walked in order, and path[0] is revisited on the way out.
		for (int i = 0; i < param.param.path.Length; i++)
		{
			GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]), true);
			yield return null;
		}
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		yield return null;
		// The decoration's front spit is hidden and the character assigned before UpdateSpit. The
		// character's spit is shown one frame later, after the no-spit wait loop starts.
		nyankoStatue.SetActiveSpitFront(false);
		nyankoStatue.SetCharaSpit1(character);
		nyankoStatue.UpdateSpit();
		PlayLoop(CharaAnime.BBQGrill_NoSpitWait);
		yield return null;
		nyankoStatue.SetActiveSpit1(true);
		// The timer counts down by frame time and is re-rolled to 5 to 6 seconds after each grill
		// motion. With count at 2, the two motions fall at roughly 5 to 6 and 10 to 12 seconds,
		// plus animation time.
		int count = 2;
		float time = Random.Range(5f, 6f);
		while (count > 0)
		{
			time -= Time.deltaTime;
			if (time <= 0f)
			{
				PlayAnimeAsync(CharaAnime.BBQGrill_NoSpit);
				yield return null;
				PlayLoop(CharaAnime.BBQGrill_NoSpitWait);
				time = Random.Range(5f, 6f);
				count--;
			}
			yield return null;
		}
		// Undoes the spit hand-over before celebrating and stepping back to path[0].
		nyankoStatue.SetActiveSpit1(false);
		nyankoStatue.SetCharaSpit1(null);
		PlayLoop(CharaAnime.Wait);
		PlayAnimeAsync(CharaAnime.Glad, 3);
		yield return null;
		GotoWalkLinerNoNormalize(TransformPoint(param.param.path[0]));
		yield return null;
		// The decoration's front spit routine starts only after the character has walked away.
		nyankoStatue.SpitFrontRoutine();
	}

	private IEnumerator BBqBackRoutine(Summer17bbq.RoutineParam param, bool resumed)
	{
		GotoRunningLiner(param.entryPoint, true);
		yield return null;
		for (int i = 0; i < param.param.path.Length; i++)
		{
			GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]), true);
			yield return null;
		}
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		yield return null;
		// Mirrors the front grill with spit 2, the back spit calls and the opposite facing.
		nyankoStatue.SetActiveSpitBack(false);
		nyankoStatue.SetCharaSpit2(character);
		nyankoStatue.UpdateSpit();
		PlayLoop(CharaAnime.BBQGrill_NoSpitWait);
		yield return null;
		nyankoStatue.SetActiveSpit2(true);
		int count = 2;
		float time = Random.Range(5f, 6f);
		while (count > 0)
		{
			time -= Time.deltaTime;
			if (time <= 0f)
			{
				PlayAnimeAsync(CharaAnime.BBQGrill_NoSpit);
				yield return null;
				PlayLoop(CharaAnime.BBQGrill_NoSpitWait);
				time = Random.Range(5f, 6f);
				count--;
			}
			yield return null;
		}
		nyankoStatue.SetActiveSpit2(false);
		nyankoStatue.SetCharaSpit2(null);
		PlayLoop(CharaAnime.Wait);
		PlayAnimeAsync(CharaAnime.Glad, 3);
		yield return null;
		GotoWalkLinerNoNormalize(TransformPoint(param.param.path[0]));
		yield return null;
		nyankoStatue.SpitBackRoutine();
	}

	private IEnumerator ChairFrontRoutine(Summer17bbq.RoutineParam param, bool resumed)
	{
		GotoRunningLiner(param.entryPoint, true);
		yield return null;
		GotoRunningLiner(TransformPoint(param.param.path[0]), true);
		yield return null;
		// Runs through path[1] to path[3], then the sit animation moves the character onto the
		// seat at path[4].
		for (int i = 1; i < 4; i++)
		{
			GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]), true);
			yield return null;
		}
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		HideShadow();
		PlayLoop(CharaAnime.Sit);
		PlayAnimeAndMoveAsync(CharaAnime.Sit, TransformPoint(param.param.path[4]), 0.5f);
		yield return null;
		PlayLoop(CharaAnime.Sit);
		// The sit lasts 24 seconds of frame time. Each frame, Random.Range(0, 100) <= 0 is a 1 in
		// 100 chance of a shake, and each shake also takes a further second off the remaining
		// time.
		float time = 24f;
		while (time > 0f)
		{
			if (Random.Range(0, 100) <= 0)
			{
				PlayAnimeAsync(CharaAnime.SitShake);
				yield return null;
				PlayLoop(CharaAnime.Sit);
				time -= 1f;
			}
			time -= Time.deltaTime;
			yield return null;
		}
		PlayLoop(CharaAnime.Sit);
		// Slides off the seat back to path[3], then walks path[2] and path[1]; path[0] is not
		// revisited.
		PlayAnimeAndMoveAsync(CharaAnime.Sit, TransformPoint(param.param.path[3]), 0.5f);
		yield return null;
		RestoreShadow();
		PlayLoop(CharaAnime.Wait);
		for (int i = 2; i >= 1; i--)
		{
			GotoWalkLinerNoNormalize(TransformPoint(param.param.path[i]));
			yield return null;
		}
	}

	private IEnumerator ChairBackRoutine(Summer17bbq.RoutineParam param, bool resumed)
	{
		GotoRunningLiner(param.entryPoint, true);
		yield return null;
		GotoRunningLiner(TransformPoint(param.param.path[0]), true);
		yield return null;
		// The back chair uses path[1] and path[2] to approach, seats at path[3], and leaves
		// through path[2], path[1] and path[0].
		for (int i = 1; i < 3; i++)
		{
			GotoRunningLinerNoNormalize(TransformPoint(param.param.path[i]), true);
			yield return null;
		}
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		HideShadow();
		PlayLoop(CharaAnime.Sit2);
		PlayAnimeAndMoveAsync(CharaAnime.Sit2, TransformPoint(param.param.path[3]), 0.5f);
		yield return null;
		PlayLoop(CharaAnime.Sit2);
		float time = 24f;
		while (time > 0f)
		{
			if (Random.Range(0, 100) <= 0)
			{
				PlayAnimeAsync(CharaAnime.SitShakeBack);
				yield return null;
				PlayLoop(CharaAnime.Sit2);
				time -= 1f;
			}
			time -= Time.deltaTime;
			yield return null;
		}
		PlayLoop(CharaAnime.Situp2);
		// Standing up here uses Situp2 with the looping move, unlike the front chair, which moves
		// with Sit.
		PlayLoopAnimeAndMoveAsync(CharaAnime.Situp2, TransformPoint(param.param.path[2]), 0.5f);
		yield return null;
		RestoreShadow();
		PlayLoop(CharaAnime.Wait);
		for (int i = 1; i >= 0; i--)
		{
			GotoWalkLinerNoNormalize(TransformPoint(param.param.path[i]));
			yield return null;
		}
	}
}
