/*
 * Runs a character through a visit to the AbolishedSchool part. The character enters through the
 * door along inPoints and waits at a window. The part plays its window and ghost animations for
 * routineParam.pointIndex. The character then leaves along outPoints to the exit point and calls
 * Escape from the part's center. Every route point in RoutineParam is an offset added to the
 * part's local position. If the part moves mid-visit, OnDecopartsMoving puts the character on the
 * entry point and resets the part before the base handling quits the state. OnFinished frees the
 * point index and restores the shadow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class CharacterState_Decoparts_AbolishedSchool : CharacterState_DecopartsBase
{
    /// <summary>
    /// Stays null until DecopartsRoutine runs; both cleanup paths check it before reading
    /// pointIndex or entryPoint.
    /// </summary>
    private AbolishedSchool.RoutineParam routineParam = null;

    private Vector3 defaultPosition = Vector3.zero;

    public CharacterState_Decoparts_AbolishedSchool(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_AbolishedSchool)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();
        if (decoparts != null && routineParam != null)
        {
            (decoparts as AbolishedSchool).Finish(this.routineParam.pointIndex);
        }
        this.RestoreShadow();
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        if (decoparts != null && routineParam != null)
        {
            // entryPoint is relative to the part: a part at (2,0,0) with entryPoint (0,-1,0)
            // places the character at (2,-1,0).
            SetPosition(decoparts.transform.localPosition + routineParam.entryPoint);
        }
        if (decoparts != null)
        {
            // Puts the part back to unit scale and no rotation before the no-argument Finish.
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
            (decoparts as AbolishedSchool).Finish();
        }
        RestoreShadow();

        // Base handling runs last, after the part is reset, so its position fix and quit start
        // from the entry point.
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        // A direct cast, so a param of any other type throws here.
        routineParam = (AbolishedSchool.RoutineParam)param_;
        var abolishedSchool = (AbolishedSchool)decoparts;

        //init
        defaultPosition = GetPosition();

        List<Vector3> inPositions = new List<Vector3>();
        foreach (Vector3 pos in routineParam.inPoints)
        {
            inPositions.Add(decoparts.transform.localPosition + pos);
        }
        List<Vector3> outPositions = new List<Vector3>();
        foreach (Vector3 pos in routineParam.outPoints)
        {
            outPositions.Add(decoparts.transform.localPosition + pos);
        }

        Vector3 actionWaitPosition = decoparts.transform.localPosition + routineParam.actionWaitPoint;
        Vector3 actionPosition = decoparts.transform.localPosition + routineParam.actionPoint;
        Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;

        //入室

        abolishedSchool.OpenDoor();
        // Each leg is walked in full before the next; the door is open for the whole entry and
        // closes after the last leg.
        foreach (var position in inPositions)
        {
            GotoRunningLinerNoNormalize(position, false, 1.0f, false);

            yield return null;
        }
        abolishedSchool.CloseDoor();
        yield return null;

        PlayLoop(CharaAnime.Wait);
        float t_time = 0.0f;
        // Waits about one second of frame time before snapping to the window wait point.
        while (t_time < 1.0f)
        {
            t_time += Time.deltaTime;
            yield return null;
        }

        SetPosition(actionWaitPosition);
        SetLookDirection(actionPosition);

        t_time = 0.0f;
        while (t_time < 0.5f)
        {
            t_time += Time.deltaTime;
            yield return null;
        }

        // The window opens only once the character reaches the action point.
        GotoRunningLinerNoNormalize(actionPosition, false, 1.0f, false);

        abolishedSchool.OpenWindow();
        yield return null;
        // The window animation starts one frame after the window opens, and the ghost animation
        // one second later.
        abolishedSchool.PlayWindowAnimation(routineParam.pointIndex);
        PlayLoop(routineParam.anime);
        yield return new WaitForSeconds(1.0f);
        abolishedSchool.PlayGhostAnimation(routineParam.pointIndex);
        // Faces right if the part has turned and left if not.
        SetDirection(false);
        character.SetFront();

        //ほほえむ or キャー！
        if (routineParam.anime.Equals(CharaAnime.Turn))
        {
            // Turn case: wait 3 seconds, play Turn 4 to 7 times (the int upper bound of
            // Random.Range is exclusive), then wait 3 more seconds.
            float actionTime = 3.0f;
            PlayLoop(CharaAnime.Wait);
            float t_wait = 0.0f;
            while (actionTime > t_wait)
            {
                t_wait += Time.deltaTime;
                yield return null;
            }

            int loop = UnityEngine.Random.Range(4, 8);
            PlayAnimeAsync(routineParam.anime, loop);
            yield return null;

            //ほほえむ or キャー！の後
            actionTime = 3.0f;
            PlayLoop(CharaAnime.Wait);
            t_wait = 0.0f;
            while (actionTime > t_wait)
            {
                t_wait += Time.deltaTime;
                yield return null;
            }

            yield return null;
        }
        else {
            // Any other anime loops while the character looks around for a random time between
            // minActionTime and maxActionTime.
            float actionTime = UnityEngine.Random.Range(routineParam.minActionTime, routineParam.maxActionTime);
            PlayLoop(routineParam.anime);
            yield return null;
            LookAround(actionTime);
            yield return null;
        }

        SetLookDirection(actionWaitPosition);
        GotoRunningLinerNoNormalize(actionWaitPosition, false, 1.0f, false);
        yield return null;
        abolishedSchool.CloseWindow();
        yield return null;

        //退室

        abolishedSchool.OpenDoor();
        yield return null;
        PlayLoop(CharaAnime.Wait);
        // The first out point is placed directly while the door is open; the walk starts at index
        // 1, so outPoints needs at least one entry.
        SetPosition(outPositions[0]);

        t_time = 0.0f;
        while (t_time < 1.0f)
        {
            t_time += Time.deltaTime;
            yield return null;
        }

        for (int i = 1; i < outPositions.Count; i++)
        {
            SetLookDirection(outPositions[i]);
            GotoRunningLinerNoNormalize(outPositions[i], false, 1.0f, false);

            yield return null;
        }
        abolishedSchool.CloseDoor();

        yield return null;

        SetLookDirection(exitPosition);
        GotoRunningLinerNoNormalize(exitPosition, false, 1.0f, false);
        yield return null;

        // Range(0, 4) gives 0 to 3: 0 or 1 (half the time) plays FarmCare, 2 plays Tumble then
        // Surprise, and 3 adds nothing.
        switch (UnityEngine.Random.Range(0, 4))
        {
            case 0:
            case 1:
                PlayAnimeAsync(CharaAnime.FarmCare);
                yield return null;
                break;
            case 2:
                PlayAnimeAsync(CharaAnime.Tumble);
                yield return null;
                PlayAnimeAsync(CharaAnime.Surprise);
                yield return null;
                break;
        }

        Escape(decoparts.GetCenter(), 3);

        yield return null;
    }
}
