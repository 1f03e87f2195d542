/*
 * Runs one side of a two-character watermelon-splitting decoration. Each character registers with
 * the decoration through its routine parameter and walks to its action point. It then waits, up to
 * maxWaitTime, until the decoration reports a partner, and calls free characters over while it is
 * alone. With a partner, the WATER_MELON side looks around, walks to the correct point and swings
 * the stick, while the other side cheers until that side's quit flag is set. Each side then reacts
 * according to the partner's abort flag, and OnFinished releases the slot and, for the WATER_MELON
 * side, restores the stick.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_WaterMelonBust : CharacterState_DecopartsBase
{
    private WaterMelonBust m_Decoparts;

    private WaterMelonBust.RoutineParam m_Params;

    /// <summary>
    /// Set when this side saw an abort request during the main routine; the partner reads it to
    /// choose between a glad reaction and an angry or heartbroken one.
    /// </summary>
    private bool abort;

    /// <summary>
    /// Set by the WATER_MELON side after the melon sequence; the cheering partner's loop ends when
    /// it sees this flag.
    /// </summary>
    private bool quit;

    private bool playAnime;

    public CharacterState_Decoparts_WaterMelonBust(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_WaterMelonBust)
    {
    }
    public override void OnFinished()
    {
        base.OnFinished();
        // m_Params is only assigned once DecopartsRoutine runs, so a state that finishes earlier
        // neither releases nor finishes anything.
        if (this.m_Decoparts && this.m_Params != null)
        {
            // Only the WATER_MELON side hides the stick during its routine, so only that side
            // shows it again and resets the decoration.
            if (this.m_Params.type == WaterMelonBust.ActionType.WATER_MELON)
            {
                this.m_Decoparts.SetStickActive(true);
                this.m_Decoparts.ResetParam();
            }
            // Release is also called at the end of DecopartsRoutine, so the slot is freed here as
            // well when the state ends before the routine gets that far.
            this.m_Decoparts.Release(this, this.m_Params);
            this.m_Decoparts.Finish(this.m_Params);
        }
    }

    private CharacterState_Decoparts_WaterMelonBust _GetPartner()
    {
        return this.m_Decoparts.GetPartner(this.m_Params);
    }

    /// <summary>
    /// The loop stops when a partner appears, when an abort is requested, or when limit runs out.
    /// </summary>
    private IEnumerator _Wait()
    {
        this.animeManager.PlayLoop(CharaAnime.Wait, false);
        float actionTimer = 0f;
        float limit = this.m_Decoparts.maxWaitTime;
        while (this._GetPartner() == null && !this.RequestingAbort() && limit > 0f)
        {
            float dt = UnityEngine.Time.deltaTime;
            // actionTimer starts at 0, so the first pass already goes negative and acts at once;
            // after that it acts every waitActionInterval.
            actionTimer -= dt;
            limit -= dt;
            if (actionTimer < 0f)
            {
                // When GetGotoDecopartsChara returns 0, GotoFreeCatToDecoparts is asked for 1;
                // otherwise limit is cut by half the timer overshoot, e.g. an actionTimer of -0.02
                // takes a further 0.01 off limit.
                if (this.decoparts.GetGotoDecopartsChara() == 0)
                {
                    this.character.GotoFreeCatToDecoparts(this.objManager, false, new int?(1));
                }
                else
                {
                    limit += actionTimer * 0.5f;
                }
                Character.DIRECTION beforeDirection = this.character.Direction;
                this.character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
                this.character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);
                actionTimer = this.m_Decoparts.waitActionInterval;
                // The image is refreshed only when the random left/right and front/back picks
                // actually changed the facing.
                if (this.character.Direction != beforeDirection)
                {
                    this.animeManager.UpdateImage();
                }
            }
            yield return null;
        }
        // The loop ended without a partner, by timeout or abort, so the character shows a
        // heartbroken reaction.
        if (this._GetPartner() == null)
        {
            this.PlayAnimeAsync(CharaAnime.Heartbroken, 3, false);
            yield return null;
        }
    }

    /// <summary>
    /// Keeps the character's z below the decoration's z minus EdgeLength, e.g. deco z 5 and edge 1
    /// give lastZ 4, so a character at z 4.5 is moved to 3.9.
    /// </summary>
    private void _RevisionZ()
    {
        Vector3 pos = base.GetPosition();
        float lastZ = base.decoparts.transform.localPosition.z - this.objManager.EdgeLength();
        if (pos.z > lastZ)
        {
            pos.z = lastZ - 0.1f;
            base.SetPosition(pos);
        }
    }

    protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
    {
        this.m_Params = (_param as WaterMelonBust.RoutineParam);
        this.m_Decoparts = (this.decoparts as WaterMelonBust);
        this.playing = true;
        // Assign registers this state under m_Params, and GetPartner looks the other side up
        // through the same decoration, so this must come before _Wait.
        this.m_Decoparts.Assign(this, this.m_Params);
        this._RevisionZ();
        this.KeepGotoNoNormalize(this.m_Params.actionPoint);
        yield return null;
        this.RunAsyncAndBlockedResume(this._Wait(), null, null);
        yield return null;
        // Without a partner or with an abort pending, the main routine is skipped and the
        // character goes straight to release and leaves.
        if (!this.RequestingAbort() && this._GetPartner() != null)
        {
            this.RunAsyncAndBlockedResume(this._MainRoutine(this.m_Params.type), null, null);
            yield return null;
        }
        this.m_Decoparts.Release(this, this.m_Params);
        this.playing = false;
        this._RevisionZ();
        this.GotoRunningOrWalkNoNormalizeIfAbort(this.m_Params.entryPoint);
        yield return null;
    }

    private void _KickPartnerAnime()
    {
        CharacterState_Decoparts_WaterMelonBust partner = this._GetPartner();
        if (partner == null)
        {
            return;
        }
        partner.playAnime = true;
    }

    private IEnumerator _MainRoutine(WaterMelonBust.ActionType type)
    {
        CharacterState_Decoparts_WaterMelonBust partner = null;
        if (type == WaterMelonBust.ActionType.WATER_MELON)
        {
            partner = this._GetPartner();
            this.m_Decoparts.SetStickActive(false);
            this.animeManager.PlayLoop(CharaAnime.Wait, false);
            // The character first faces incorrectPoint, then walks halfway toward the correct one.
            this.SetLookDirection(this.m_Params.incorrectPoint);
            yield return null;
            // Lerp at 0.5 stops midway, e.g. from (0,0,0) toward correctPoint (4,0,2) it stops at
            // (2,0,1).
            this.KeepGotoNoNormalize(Vector3.Lerp(base.GetPosition(), this.m_Params.correctPoint, 0.5f));
            yield return null;
            if (this.RequestingAbort())
            {
                this.abort = true;
            }
            this.animeManager.PlayLoop(CharaAnime.Wait, false);
            float t = 0f;
            float time = this.m_Decoparts.lookAroundTime;
            // Each pass randomly faces left or right; the loop ends after lookAroundTime, counted
            // with deltaTime, or on an abort request.
            while (t < time && !this.RequestingAbort())
            {
                Character.DIRECTION beforeDirection = this.character.Direction;
                this.character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
                if (this.character.Direction != beforeDirection)
                {
                    this.animeManager.UpdateImage();
                }
                base.WaitForSecondWithRequestingAbort(0.32f);
                yield return null;
                t += Time.deltaTime;
            }
            yield return null;
            if (this.RequestingAbort())
            {
                this.abort = true;
            }
            this.KeepGotoNoNormalize(this.m_Params.correctPoint);
            yield return null;
            // The stick is shown only while DestroyNoTool plays, and is hidden again before
            // SetWaterMelon(true) runs.
            this.m_Decoparts.SetStickActive(true);
            this.m_Decoparts.PlayStickAnimation();
            this.PlayAnimeAsync(CharaAnime.DestroyNoTool, false);
            yield return null;
            this.m_Decoparts.SetStickActive(false);
            this.RunAsyncAndBlockedResume(this.m_Decoparts.SetWaterMelon(true), null, null);
            yield return null;
            // quit ends the cheering partner's loop.
            this.quit = true;
        }
        else
        {
            float actionTimer = 0f;
            this.SetLookDirection(this.m_Decoparts.GetCenter());
            // The partner is re-read every pass, so when it disappears the loop ends with partner
            // null, which leads to the angry or heartbroken branch below.
            while ((partner = this._GetPartner()) != null && !partner.quit)
            {
                if (this.RequestingAbort())
                {
                    this.abort = true;
                    break;
                }
                float dt = Time.deltaTime;
                actionTimer -= dt;
                if (actionTimer < 0f)
                {
                    // actionTimer starts at 0, so GladMute2 plays on the first pass and then once
                    // every waitActionInterval.
                    this.animeManager.Play(CharaAnime.GladMute2, 3, null, false);
                    yield return null;
                    actionTimer = this.m_Decoparts.waitActionInterval;
                }
                yield return null;
            }
        }
        // A glad ending needs three things: no abort request on this side, a partner still known,
        // and that partner not having aborted.
        if (!this.RequestingAbort() && partner != null && !partner.abort)
        {
            // Values 0–59 (60%) play GladMute and 60–99 (40%) play FarmCare.
            int randomValue = UnityEngine.Random.Range(0, 100);
            if (randomValue < 60)
            {
                this.PlayAnimeAsync(CharaAnime.GladMute, 3, false);
                yield return null;
            }
            else
            {
                this.PlayAnimeAsync(CharaAnime.FarmCare, false);
                yield return null;
            }
            this.animeManager.PlayLoop(CharaAnime.Wait, false);
        }
        else
        {
            this.PlayAngryOrHeartBrokenAnimeAsync();
            yield return null;
        }
        // Both sides call SetWaterMelon(false) at the end, whichever ending was played.
        this.RunAsyncAndBlockedResume(this.m_Decoparts.SetWaterMelon(false), null, null);
        yield return null;
    }
}
