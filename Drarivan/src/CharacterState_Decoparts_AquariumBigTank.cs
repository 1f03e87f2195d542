/*
 * Runs a character's visit to a big aquarium tank: it runs along the tank's route, turns to face
 * one of four sides, waits 4 to 8 seconds and plays a glad animation. DecopartsRoutine stores the
 * routine parameters so that OnFinished can pass useFlag and index back to the tank's Finish. When
 * the tank is moved, OnDecopartsMoving resets the tank's transform and the character's shadow.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_AquariumBigTank : CharacterState_DecopartsBase
{
	private AquariumBigTank nyankoStatue;

	private AquariumBigTank.RoutineParam routineParam;

	private AquariumBigTank.RouteParam routeParam;

	private AquariumBigTank.ActionType actionType = AquariumBigTank.ActionType.NUM;

	public CharacterState_Decoparts_AquariumBigTank(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_AquariumBigTank)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();
		// routineParam is set only once DecopartsRoutine has run, so Finish is skipped for a state
		// that ended before its routine began. base.OnFinished runs last.
		if (decoparts != null && routineParam != null)
		{
			AquariumBigTank bigTank = (AquariumBigTank)decoparts;
			int useFlag = routineParam.useFlag;
			int index = routineParam.index;
			Character character = base.character;
			bigTank.Finish(useFlag, character, index);
		}
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (AquariumBigTank.RoutineParam)param_;
		nyankoStatue = decoparts.GetComponent<AquariumBigTank>();
		// ActionType values without a case, such as NUM, start no routine.
		switch (routineParam.actionType)
		{
		case AquariumBigTank.ActionType.BACK_LEFT:
			RunAsyncAndBlockedResume(InRoutine(routineParam, true, false));
			yield return null;
			break;
		case AquariumBigTank.ActionType.BACK_RIGHT:
			RunAsyncAndBlockedResume(InRoutine(routineParam, false, false));
			yield return null;
			break;
		case AquariumBigTank.ActionType.FRONT_LEFT:
			RunAsyncAndBlockedResume(InRoutine(routineParam, true, true));
			yield return null;
			break;
		case AquariumBigTank.ActionType.FRONT_RIGHT:
			RunAsyncAndBlockedResume(InRoutine(routineParam, false, true));
			yield return null;
			break;
		}
	}

	/// <summary>
	/// The second argument receives true for the LEFT action types and false for the RIGHT ones, so
	/// here it picks the facing.
	/// </summary>
	private IEnumerator InRoutine(AquariumBigTank.RoutineParam param, bool resumed, bool front)
	{
		// The entry point is used as given, while each path point is converted with
		// TransformPoint, so the path is stored relative to the tank.
		GotoRunningLiner(param.entryPoint, true, true);
		yield return null;
		for (int j = 0; j < param.param.path.Length; j++)
		{
			GotoRunningLiner(TransformPoint(param.param.path[j]), true, true);
			yield return null;
		}
		// Facing table, with IsTurned swapping each pair: back-left gives BackRight (Back when
		// turned), back-right gives Back (BackRight), front-left gives Right (Left) and
		// front-right gives Left (Right).
		if (!front)
		{
			if (resumed)
			{
				if (!nyankoStatue.IsTurned())
				{
					character.Direction = Character.DIRECTION.BackRight;
				}
				else
				{
					character.Direction = Character.DIRECTION.Back;
				}
			}
			else if (!nyankoStatue.IsTurned())
			{
				character.Direction = Character.DIRECTION.Back;
			}
			else
			{
				character.Direction = Character.DIRECTION.BackRight;
			}
		}
		else if (resumed)
		{
			if (!nyankoStatue.IsTurned())
			{
				character.Direction = Character.DIRECTION.Right;
			}
			else
			{
				character.Direction = Character.DIRECTION.Left;
			}
		}
		else if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		PlayLoop(CharaAnime.Wait);
		yield return null;
		float time = UnityEngine.Random.Range(4f, 8f);
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		time = 0.2f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		// Front-facing visits play Glad, and back-facing ones play GladMute2.
		if (front)
		{
			PlayAnimeAsync(CharaAnime.Glad, 2, false);
			yield return null;
		}
		else
		{
			PlayAnimeAsync(CharaAnime.GladMute2, 2, false);
			yield return null;
		}
	}
}
