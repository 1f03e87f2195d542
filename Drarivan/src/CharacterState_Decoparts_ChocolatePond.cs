/*
 * Drives a character at a chocolate pond in one of three actions chosen by
 * routineParam.actionType: sleeping beside the pond, watching the fish while crouched, or walking
 * a bridge route. The bridge action uses the pond's Bridge1Flag and Bridge2Flag as state shared
 * between characters. Each character marks its bridge while waiting at the second route point, and
 * when both flags are set together they celebrate with a heart effect. OnFinished and the bridge
 * routine both clear the flag for the character's own bridge, so a finished or interrupted
 * character does not leave it marked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_ChocolatePond : CharacterState_DecopartsBase
{
    private ChocolatePond choco;
    private ChocolatePond.RoutineParam routineParam; // 引き継がれたルーチンパラメーターを復元させる

    public CharacterState_Decoparts_ChocolatePond(Character chara, CharacterAnimeManager anime, object param, bool resume)
      : base(chara, anime, CharacterState.Decoparts_ChocolatePond)
    {
    }

    /// <summary>
    /// Clears the flag for this character's bridge before calling Finish, so a character
    /// interrupted while waiting on the bridge does not stay counted as a partner for the other
    /// bridge; index 0 maps to Bridge1Flag and index 1 to Bridge2Flag.
    /// </summary>
    public override void OnFinished()
    {
        this.RestoreShadow();
        base.OnFinished();
        if (!(this.decoparts != null) || this.routineParam == null)
            return;
        if (this.routineParam != null && this.routineParam != null)
        {
            if (this.routineParam.index == 0)
                ((ChocolatePond)this.decoparts).Bridge1Flag = false;
            if (this.routineParam.index == 1)
                ((ChocolatePond)this.decoparts).Bridge2Flag = false;
        }
        ((ChocolatePond)this.decoparts).Finish(this.routineParam.useFlag);
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        this.RestoreShadow();
        if (this.decoparts != null)
        {
            this.decoparts.transform.localScale = Vector3.one;
            this.decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }
        this.RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        this.routineParam = (ChocolatePond.RoutineParam)param_;
        Vector3 fromPosition = this.routineParam.entryPoint;
        int thispondindex = this.routineParam.index;
        this.KeepGotoNoNormalize(fromPosition);
        yield return null;
        this.playing = true;
        // Any action type other than these three does nothing, and the character is marked as not
        // playing right after.
        switch (this.routineParam.actionType)
        {
            case ChocolatePond.ActionType.SleepNearbyPond:
                this.RunAsyncAndBlockedResume(this.SleepNearByPond(this.routineParam, resumed));
                break;
            case ChocolatePond.ActionType.WalkThroughBridge:
                this.RunAsyncAndBlockedResume(this.WalkThroughBridge(this.routineParam, thispondindex, resumed));
                break;
            case ChocolatePond.ActionType.WatchFishes:
                this.RunAsyncAndBlockedResume(this.WatchFishes(this.routineParam, resumed));
                break;
        }
        yield return null;
        this.playing = false;
    }

    private IEnumerator SleepNearByPond(ChocolatePond.RoutineParam param, bool resumed)
    {

        this.choco = this.decoparts.GetComponent<ChocolatePond>();
        this.KeepGotoNoNormalize(param.actionPoint);
        yield return null;
        this.PlayAnimeAsync(CharaAnime.SleepBegin, false);
        yield return null;
        this.animeManager.PlayLoop(CharaAnime.Sleeping, false);
        // Stays in the sleeping loop until the timer passes the limit or an abort is requested,
        // then wakes up and walks back to the entry point.
        for (float time = 0.0f; time < Random.Range(param.minActionTime, param.maxActionTime) && !this.RequestingAbort(); time += Time.deltaTime)
            yield return null;
        this.PlayAnimeAsync(CharaAnime.SleepEnd, false);
        yield return null;
        this.GotoWalkLinerNoNormalize(param.entryPoint, null, 1f);
        yield return null;
    }

    private IEnumerator WalkThroughBridge(ChocolatePond.RoutineParam param, int index, bool resumed)
    {
        this.choco = this.decoparts.GetComponent<ChocolatePond>();
        this.KeepGotoNoNormalize(param.actionPoint);
        yield return null;
        Vector3[] myRoute;
        // Index 0 uses the first bridge route, and any other index uses the second.
        if (param.index == 0)
            myRoute = this.choco.m_BridgeRoute[0].getRoute();
        else
            myRoute = this.choco.m_BridgeRoute[1].getRoute();
        for (int routeIndex = 0; routeIndex < myRoute.Length; ++routeIndex)
        {
            if (this.RequestingAbort())
                break;
            // Route points are local to the decoration and are converted with TransformPoint; an
            // abort request stops the walk before the next point.
            this.GotoWalkLinerNoNormalize(TransformPoint(myRoute[routeIndex]), null, 1f);
            yield return null;
            // On reaching the second route point, the character marks its own bridge and waits
            // there.
            if (routeIndex == 1)
            {
                float waitTime = 0.0f;
                if (param.index == 0)
                    this.choco.Bridge1Flag = true;
                if (param.index == 1)
                    this.choco.Bridge2Flag = true;
                // Loops one frame at a time until both bridges are marked or about 5 s have passed
                // (about 300 frames at 60 fps). Either way, the character unmarks its own bridge
                // and walks on.
                while (true)
                {
                    waitTime += Time.deltaTime;
                    this.PlayLoop(CharaAnime.Wait);
                    yield return null;
                    bool clear = false;
                    if (this.choco.Bridge1Flag && this.choco.Bridge2Flag)
                    {
                        clear = true;
                        // The heart is placed 2 units above the character and offset by -1 in z,
                        // and the Glad animation then plays three times in a row.
                        this.choco.CreateHeartEffect(this.character.transform.localPosition + new Vector3(0.0f, 2f, -1f));
                        this.PlayAnimeAsync(CharaAnime.Glad, false);
                        yield return null;
                        this.PlayAnimeAsync(CharaAnime.Glad, false);
                        yield return null;
                        this.PlayAnimeAsync(CharaAnime.Glad, false);
                        yield return null;
                    }
                    if (clear || waitTime >= 5.0)
                    {
                        if (param.index == 0)
                            this.choco.Bridge1Flag = false;
                        if (param.index == 1)
                            this.choco.Bridge2Flag = false;
                        break;
                    }
                }
            }
        }
    }

    private IEnumerator WatchFishes(ChocolatePond.RoutineParam param, bool resumed)
    {
        this.choco = this.decoparts.GetComponent<ChocolatePond>();
        this.KeepGotoNoNormalize(param.actionPoint);
        yield return null;
        this.choco.CreateHeartEffect(this.character.transform.localPosition + new Vector3(0.0f, 2f, -1f));
        this.animeManager.PlayLoop(CharaAnime.Crouch, false);
        float time = 0.0f;
        // Crouches until an abort is requested or the timer passes the random limit; the heart
        // effect appears only once, on arrival.
        while (!this.RequestingAbort() && time < Random.Range(param.minActionTime, param.maxActionTime))
        {
            time += Time.deltaTime;
            yield return null;
        }
        this.GotoWalkLinerNoNormalize(param.entryPoint, null, 1f);
        yield return null;
    }

    /// <summary>
    /// Places two copies of the effect under the decoration, 0.5 left and right of the given
    /// position, and plays the ripple sound.
    /// </summary>
    private void InstantiateRippleBesideNyanko(GameObject rippleeffect, Vector3 nyankoPosition)
    {
        GameObject instance = Object.Instantiate<GameObject>(rippleeffect);
        GameObject instance2 = Object.Instantiate<GameObject>(rippleeffect);
        instance.SetParent(this.decoparts.transform);
        instance2.SetParent(this.decoparts.transform);
        instance.transform.position = nyankoPosition + new Vector3(-0.5f, 0.0f, 0.0f);
        instance2.transform.position = nyankoPosition + new Vector3(0.5f, 0.0f, 0.0f);
        SoundManager.GetInstance().Play(SoundManager.SE.Ripple, -1);
    }
}
