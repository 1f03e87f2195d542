/*
 * Plays a short reaction in front of a statue decoration. The character runs to the entry point,
 * faces the statue, waits a random 1.5 to 2 seconds plus 0.2, plays two reaction animations, turns
 * sideways and waits half a second. Facing is mirrored by the statue's IsTurned. OnFinished
 * restores the shadow and hands useFlag, the character and index back to the decoration's Finish.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_DecoSample : CharacterState_DecopartsBase
{
	private DecoSample nyankoStatue;
	private DecoSample.RoutineParam routineParam;
	private DecoSample.RouteParam routeParam;
	private DecoSample.ActionType actionType = DecoSample.ActionType.NUM;

	public CharacterState_Decoparts_DecoSample(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_DecoSample)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();

		// Finish is skipped until DecopartsRoutine has stored a parameter.
		if (decoparts != null && routineParam != null)
		{
			(decoparts as DecoSample).Finish(routineParam.useFlag, character, routineParam.index);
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
		routineParam = param_ as DecoSample.RoutineParam;
		nyankoStatue = decoparts.GetComponent<DecoSample>();

		// Only ActionType.NUM starts a routine. Any other value ends the state's routine at once.
		switch (routineParam.actionType)
		{
			case DecoSample.ActionType.NUM:
				{
					RunAsyncAndBlockedResume(InRoutine(routineParam, resumed));
					yield return null;
				}
				break;
		}
	}

	IEnumerator InRoutine(DecoSample.RoutineParam param, bool resumed)
	{
		GotoRunningLiner(param.entryPoint, true, true);

		yield return null;
		// The facing mirrors with the statue: back-right normally, plain back once it has turned.
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}

		PlayLoop(CharaAnime.Wait);

		yield return null;

		float time = UnityEngine.Random.Range(1.5f, 2f);

		// Counts the random 1.5 to 2 second delay down by frame time. The loop exits on the first
		// frame where time reaches 0 or below.
		while (0f < time)
		{
			time -= Time.deltaTime;
			yield return null;
		}

		time = 0.2f;

		while (0f < time)
		{
			time -= Time.deltaTime;
			yield return null;
		}

		PlayAnimeAsync(CharaAnime.GladMute2);
		yield return null;

		PlayAnimeAsync(CharaAnime.Surprise);
		yield return null;

		// After reacting, the character turns sideways, right or left depending on the statue's
		// turn.
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}

		PlayLoop(CharaAnime.Wait);

		yield return null;

		time = 0.5f;

		while (0f < time)
		{
			time -= Time.deltaTime;
			yield return null;
		}
	}
}
