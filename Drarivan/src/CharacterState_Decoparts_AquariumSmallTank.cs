/*
 * Runs the same visit pattern as the big tank, for a small aquarium tank: the character follows
 * the tank's route, faces a side chosen by action type and turn state, waits briefly and plays a
 * glad animation. The routine parameters stored by DecopartsRoutine are what OnFinished later
 * hands to the tank's Finish, together with the character.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_AquariumSmallTank : CharacterState_DecopartsBase
{
	private AquariumSmallTank nyankoStatue;

	private AquariumSmallTank.RoutineParam routineParam;

	private AquariumSmallTank.RouteParam routeParam;

	private AquariumSmallTank.ActionType actionType = AquariumSmallTank.ActionType.NUM;

	public CharacterState_Decoparts_AquariumSmallTank(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_AquariumSmallTank)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();
		// Finish is called only after DecopartsRoutine has stored routineParam. The shadow is
		// restored either way.
		if (decoparts != null && routineParam != null)
		{
			((AquariumSmallTank)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
		}
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// Resets the tank's scale and rotation before the base moving routine runs.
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
		routineParam = (AquariumSmallTank.RoutineParam)param_;
		nyankoStatue = decoparts.GetComponent<AquariumSmallTank>();
		// Only the four BACK/FRONT LEFT/RIGHT types start InRoutine. Any other value leaves the
		// routine with nothing to do.
		switch (routineParam.actionType)
		{
		case AquariumSmallTank.ActionType.BACK_LEFT:
			RunAsyncAndBlockedResume(InRoutine(routineParam, true, false));
			yield return null;
			break;
		case AquariumSmallTank.ActionType.BACK_RIGHT:
			RunAsyncAndBlockedResume(InRoutine(routineParam, false, false));
			yield return null;
			break;
		case AquariumSmallTank.ActionType.FRONT_LEFT:
			RunAsyncAndBlockedResume(InRoutine(routineParam, true, true));
			yield return null;
			break;
		case AquariumSmallTank.ActionType.FRONT_RIGHT:
			RunAsyncAndBlockedResume(InRoutine(routineParam, false, true));
			yield return null;
			break;
		}
	}

	/// <summary>
	/// resumed here carries the left/right choice, true for LEFT, while front selects between the
	/// front and back facings.
	/// </summary>
	private IEnumerator InRoutine(AquariumSmallTank.RoutineParam param, bool resumed, bool front)
	{
		GotoRunningLiner(param.entryPoint, true, true);
		yield return null;
		for (int j = 0; j < param.param.path.Length; j++)
		{
			GotoRunningLiner(TransformPoint(param.param.path[j]), true, true);
			yield return null;
		}
		// With IsTurned false, back-left faces BackRight, back-right faces Back, front-left faces
		// Right and front-right faces Left. IsTurned true swaps each pair.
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
		// The idle wait is 1.5 to 2 seconds, shorter than the big tank's 4 to 8, followed by a
		// further 0.2 seconds.
		float time = UnityEngine.Random.Range(1.5f, 2f);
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
