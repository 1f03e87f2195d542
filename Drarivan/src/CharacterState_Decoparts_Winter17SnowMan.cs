/*
 * Drives a character through one visit to a Winter17SnowMan decoration. DecopartsRoutine stores
 * the RoutineParam and, only for APPROACH, runs InRoutine, which moves the character to the entry
 * point, faces it toward the piece, idles, cheers and idles again. OnFinished hands that stored
 * routineParam back to the decoration's Finish, so the call is skipped if DecopartsRoutine never
 * ran. OnDecopartsMoving resets the piece's scale and rotation before the base moving logic runs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_Winter17SnowMan : CharacterState_DecopartsBase
{ 
    private Winter17SnowMan nyankoStatue = null;
    private Winter17SnowMan.RoutineParam routineParam = null;
    private Winter17SnowMan.RouteParam routeParam = null;

    private Winter17SnowMan.ActionType actionType = Winter17SnowMan.ActionType.NUM;

    public CharacterState_Decoparts_Winter17SnowMan(Character chara, CharacterAnimeManager anime, System.Object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_Winter17SnowMan) { }

    public override void OnFinished() {
        RestoreShadow();
	    if (this.decoparts != null && this.routineParam != null) {
			((Winter17SnowMan)this.decoparts).Finish(this.routineParam.useFlag, this.character, this.routineParam.index);
	    }
        base.OnFinished();
    }

    protected override IEnumerator OnDecopartsMoving() {
        RestoreShadow();
	    if (this.decoparts != null) {
			this.decoparts.transform.localScale = Vector3.one;
			this.decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
	    }
		this.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(System.Object param_, bool resumed) {
        this.routineParam = (Winter17SnowMan.RoutineParam)param_;
        // nyankoStatue must be set before InRoutine starts, since InRoutine reads IsTurned from
        // it.
        this.nyankoStatue = this.decoparts.GetComponent<Winter17SnowMan>();
        // Any action type other than APPROACH falls through the empty branch and ends the routine
        // at once.
        Winter17SnowMan.ActionType a = this.routineParam.actionType;
        if (a != Winter17SnowMan.ActionType.APPROACH) {
        }
        else {
			this.RunAsyncAndBlockedResume(this.InRoutine(this.routineParam, resumed), null, null);
            yield return null;
        }
    }

    IEnumerator InRoutine(Winter17SnowMan.RoutineParam param, bool resumed)
    {
		this.GotoRunningLiner(param.entryPoint, true, true);
        yield return null;

		// A turned statue gets Back and an unturned one BackRight.
		if (!nyankoStatue.IsTurned())
			this.character.Direction = Character.DIRECTION.BackRight;
		else
			this.character.Direction = Character.DIRECTION.Back;
		animeManager.PlayLoop(CharaAnime.Wait, false);
        yield return null;

        // Counts down by frame time, so the character idles for about one second before cheering.
        float time = 1;
        while (time > 0)
        {
            time -= Time.deltaTime;
            yield return null;
        }

		// The int overload of Random.Range excludes its upper bound, so the argument here is 1 or
		// 2.
		PlayAnimeAsync(CharaAnime.GladMute2, UnityEngine.Random.Range(1, 3));
        yield return null;

		animeManager.PlayLoop(CharaAnime.Wait, false);
        yield return null;

        // A shorter half-second idle closes the visit.
        time = 0.5f;
        while (time > 0)
        {
            time -= Time.deltaTime;
            yield return null;
        }
    }
}
