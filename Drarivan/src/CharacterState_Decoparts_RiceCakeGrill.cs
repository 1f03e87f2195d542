/*
 * Drives a character through a RiceCakeGrill decoration. For the IN action it runs to the entry
 * point and along the grill's path, faces the grill and loops a smoked animation while the grill's
 * two mochi advance through three stages over about 15 seconds. It then cheers and runs back to
 * the first path point. OnFinished hands the routine's useFlag and index back to the grill, and
 * OnDecopartsMoving resets the decoration's scale and rotation before the base handling runs.
 */
using UnityEngine;

public class CharacterState_Decoparts_RiceCakeGrill : CharacterState_DecopartsBase
{
	private RiceCakeGrill nyankoStatue;

	private RiceCakeGrill.RoutineParam routineParam;

	private RiceCakeGrill.RouteParam routeParam;

	private RiceCakeGrill.ActionType actionType = RiceCakeGrill.ActionType.NUM;

	public CharacterState_Decoparts_RiceCakeGrill(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_RiceCakeGrill)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();
		// routineParam is set only in DecopartsRoutine, so this guard covers a state that ends
		// before its routine began.
		if (decoparts != null && routineParam != null)
		{
			((RiceCakeGrill)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
		}
		base.OnFinished();
	}

	protected override System.Collections.IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
		yield return null;
	}

	protected override System.Collections.IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (RiceCakeGrill.RoutineParam)param_;
		nyankoStatue = decoparts.GetComponent<RiceCakeGrill>();
		// Only the IN action type runs a routine. Any other type ends the state right away.
		if (routineParam.actionType == RiceCakeGrill.ActionType.IN)
		{
			RunAsyncAndBlockedResume(InRoutine(routineParam, resumed), null);
			yield return null;
		}
	}

	private System.Collections.IEnumerator InRoutine(RiceCakeGrill.RoutineParam param, bool resumed)
	{
		GotoRunningLinerNoNormalize(param.entryPoint);
		yield return null;
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path));
		yield return null;
		// IsTurned mirrors the facing: the character faces BackRight before grilling and Back
		// after, and the two are swapped when the grill is turned.
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}
		animeManager.PlayLoop(CharaAnime.Smoked);
		yield return null;
		nyankoStatue.SetActFire(true);
		float time = 0f;
		// The stage follows elapsed time: up to 5 s is stage 1, up to 10 s is stage 2, and
		// anything later is stage 3, so time 7.2 sets 2. The loop exits on the first frame past 15
		// s.
		while (time <= 15f)
		{
			time += Time.deltaTime;
			if (time <= 5f)
			{
				nyankoStatue.SetMochi1(1);
				nyankoStatue.SetMochi2(1);
			}
			else if (time <= 10f)
			{
				nyankoStatue.SetMochi1(2);
				nyankoStatue.SetMochi2(2);
			}
			else
			{
				nyankoStatue.SetMochi1(3);
				nyankoStatue.SetMochi2(3);
			}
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
		PlayAnimeAsync(CharaAnime.GladMute2, 3);
		yield return null;
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path[0]));
		yield return null;
	}
}
