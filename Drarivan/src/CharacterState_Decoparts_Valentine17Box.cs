/*
 * Plays a character's visit to a Valentine17Box. The character runs to the entry point, faces the
 * box, waits 1.5 to 2 seconds and opens the lid, then jumps to the first path point and sits there
 * with its shadow hidden. After 10 to 15 seconds it stands, cheers, jumps back to the entry point,
 * closes the lid and pauses for half a second. OnFinished and OnDecopartsMoving both restore the
 * shadow, so it is not left hidden when the visit ends or the box is moved.
 */
using UnityEngine;
using System;
using System.Collections;

public class CharacterState_Decoparts_Valentine17Box : CharacterState_DecopartsBase
{
	Valentine17Box nyankoStatue;
	Valentine17Box.RoutineParam routineParam = null;
	Valentine17Box.RouteParam routeParam = null;
	Valentine17Box.ActionType actionType = Valentine17Box.ActionType.NUM;

    public CharacterState_Decoparts_Valentine17Box(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Valentine17Box)
    {
    }

    public override void OnFinished()
    {
		// The shadow is restored before Finish receives useFlag, the character and the slot index,
		// and before the base cleanup runs.
		RestoreShadow();
        if(decoparts != null && routineParam != null)
        {
			((Valentine17Box)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
        }
		base.OnFinished();
    }

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		// Resets the box's scale and rotation when it is moved during use, then starts the base
		// moving handling.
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
		routineParam = (Valentine17Box.RoutineParam)param_;
		nyankoStatue = decoparts.GetComponent<Valentine17Box>();

		Valentine17Box.ActionType type = routineParam.actionType;
		switch (type)
		{
			// Only the enum's default (zero) value runs InRoutine; any other action type ends the
			// routine without moving.
			case default(Valentine17Box.ActionType):
				RunAsyncAndBlockedResume(InRoutine(routineParam, resumed));
				yield return null;
				break;
		}
    }

    private IEnumerator InRoutine(Valentine17Box.RoutineParam param, bool resumed)
	{
		GotoRunningLiner(param.entryPoint, true, true);
		yield return null;
		// Faces BackRight toward an unturned box and Back toward a turned one.
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}

		animeManager.PlayLoop(CharaAnime.Wait);
		yield return null;


		// UnityEngine.Random is written out because System is also imported, which makes a plain
		// Random ambiguous.
		float time = UnityEngine.Random.Range(1.5f, 2f);
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		nyankoStatue.SetLidAnim(true);
		yield return null;


		time = 0.2f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		PlayAnimeAsync(CharaAnime.GladMute2, 2);
		yield return null;

		// path[0] is passed through TransformPoint, while entryPoint is used as it stands.
		PlayJumpMotionAsync(TransformPoint(param.param.path[0]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;


		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		HideShadow();

		// Sits 0.4 below path[0], with the offset applied before TransformPoint; Situp later
		// returns the character to path[0] itself.
		PlayAnimeAndMoveAsync(CharaAnime.Sit, TransformPoint(param.param.path[0] - Vector3.up * 0.4f), -1f);
		yield return null;

        animeManager.PlayLoop(CharaAnime.Sit);
        // Sits for 10 to 15 seconds. A separate 1 to 2 second countdown triggers a SitShake, then
        // restarts the Sit loop with a fresh countdown.
        float timeWait = UnityEngine.Random.Range(1f,2f);
        time = UnityEngine.Random.Range(10f,15f);
		while (time > 0f)
		{
			time -= Time.deltaTime;

            timeWait -= Time.deltaTime;
            if(timeWait <= 0f)
            {
                timeWait = UnityEngine.Random.Range(1f,2f);
                PlayAnimeAsync(CharaAnime.SitShake,3);
			    yield return null;

                animeManager.PlayLoop(CharaAnime.Sit);
            }

			yield return null;
		}

		PlayAnimeAndMoveAsync(CharaAnime.Situp, TransformPoint(param.param.path[0]), -1f);
		yield return null;

        RestoreShadow();

		PlayAnimeAsync(CharaAnime.Glad,3);
		yield return null;

		PlayJumpMotionAsync(param.entryPoint, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		animeManager.PlayLoop(CharaAnime.Wait);
		// The lid is closed only after the character has jumped back to the entry point.
		nyankoStatue.SetLidAnim(false);
		yield return null;

		time = 0.5f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
	}
}
