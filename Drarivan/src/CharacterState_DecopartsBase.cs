/*
 * Base state for a character using a placed decoration part. Routine reads the DecopartsManager
 * from its param and looks up the part's ObjectManager. It then runs the subclass's
 * DecopartsRoutine to completion with taps sent to TapReaction, and quits the state. The three
 * interrupts send control to OnDecopartsMoving when the object is quick-put-away, is not fixed, or
 * is reloading. OnFinished records the next allowed use time, pushed later by the part's extra
 * interval.
 */
using System.Collections;

public class CharacterState_DecopartsBase : CharacterStateBase
{
    protected ObjectManager objManager;
    protected DecopartsManager decoparts;

    protected bool playing;

    public CharacterState_DecopartsBase(Character chara, CharacterAnimeManager anime, CharacterState state)
        : base(chara, anime, state, CharacterStateType.Play)
    {
        RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;

        // Each interrupt check returns false while objManager is null, so none can fire before
        // Routine has looked up the ObjectManager.
        RegisterInterrupt(_DecopartsIsQuickPutAway, OnDecopartsMoving);
        RegisterInterrupt(_DecopartsIsMoving, OnDecopartsMoving);
        RegisterInterrupt(_DecopartsIsReLoading, OnDecopartsMoving);
    }
    private bool _DecopartsIsQuickPutAway() {
        if (objManager == null) {
            return false;
        }
        return objManager.IsQuickPutAway;
    }
    private bool _DecopartsIsMoving() {
        if (objManager == null) {
            return false;
        }
        // Any state other than fixed counts as moving.
        return !objManager.IsFixed();
    }
    private bool _DecopartsIsReLoading() {
        if (objManager == null) {
            return false;
        }
        return objManager.IsReLoading();
    }

    public override void OnFinished()
    {
        // With no part set, used stays 0 and the last-use time gets no extra interval.
        int used = 0;
        if (decoparts != null) {
            used = GetExtraUseInterval();
            decoparts.OnFinish();
        }
        // 装飾を使用した
        character.LastUseDecopartsTime = GameController.GetAfterTime(used);
    }

    public virtual int GetExtraUseInterval() {
        return decoparts.extraUseInterval;
    }

    protected void SetDirection(bool reverse = false)
    {
        if (objManager == null) {
            return;
        }
        
        // XOR lets callers mirror the facing: HasTurned true with reverse false faces right, and
        // passing reverse true turns that to left.
        if (objManager.HasTurned ^ reverse) {
            character.SetRight();
        }
        else {
            character.SetLeft();
        }
    }

    protected virtual IEnumerator OnDecopartsMoving()
    {
        // 置かれると座標がずれることがあるので補正
        SetPosition(NormalizePosition(GetPosition()));

        // Only when a subclass has set playing does the character play the angry or heartbroken
        // reaction before leaving.
        if (playing) {
            PlayAngryOrHeartBrokenAnimeAsync();
            yield return null;
        }
        // Stamps the current time with no extra interval, unlike OnFinished.
        character.LastUseDecopartsTime = GameController.GetNowTime();
        QuitCurrentState();
        yield return null;
    }

    protected virtual IEnumerator DecopartsRoutine(object param, bool resumed)
    {
        yield break;
    }
    
    public override IEnumerator Routine(object param_, bool resumed)
    {
        // param_ must be a DecopartsManager.Param with a manager set, because its fields are read
        // right away.
        DecopartsManager.Param param = param_ as DecopartsManager.Param;
        decoparts = param.manager;
        objManager = decoparts.gameObject.GetComponent<ObjectManager>();

        // Blocks this coroutine until the subclass routine ends; taps during it go to TapReaction.
        RunAsyncAndBlockedResume(DecopartsRoutine(param.param, resumed),
            TapReactionContext.CreateImmediate(this.TapReaction));

        yield return null;

        QuitCurrentState();
        yield return null;
    }

    protected virtual void TapReaction(){}

    protected UnityEngine.Vector3 TransformPoint(UnityEngine.Vector3 p)
    {
        return decoparts.TransformPoint(p);
    }

    protected UnityEngine.Vector3[] TransformPoint(UnityEngine.Vector3[] p)
    {
        return decoparts.TransformPoint(p);
    }

    protected UnityEngine.Vector3[] TransformPoint(System.Collections.Generic.List<UnityEngine.Vector3> p)
    {
        // The list is copied to an array and goes through the array overload.
        return decoparts.TransformPoint(p.ToArray());
    }

    // 親の Transform オブジェクトのローカル 3D ベクトルポイント
    public UnityEngine.Vector3 InverseTransformPoint(UnityEngine.Vector3 p)
    {
        return decoparts.InverseTransformPoint(p);
    }

    protected void WaitForSecondWithRequestingAbort(float s = 1f)
    {
        RunAsyncAndBlockedResume(_WaitForSecondWithRequestingAbort(s));
    }

    /// <summary>
    /// Counts s down by frame time and stops early on an abort request; with s = 1 at 60 fps it
    /// runs about 60 frames.
    /// </summary>
    private IEnumerator _WaitForSecondWithRequestingAbort(float s)
    {
        while (s > 0)
        {
            s -= UnityEngine.Time.deltaTime;

            if (RequestingAbort())
            {
                yield break;
            }
            yield return null;
        }
    }
}
