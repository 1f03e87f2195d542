/*
 * Runs a character along an easel's move points, has it wait in front of the easel for a random
 * time, then runs it back the same way to the entry point. DecopartsRoutine registers an interrupt
 * that quits the state once objManager is null. Every path that ends the visit unregisters it and
 * nulls the handle, so it is unregistered at most once. Both OnDecopartsMoving and OnFinished call
 * Finish on the easel with the routine's index.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Easel : CharacterState_DecopartsBase
{
    private Easel m_deco;
    private Easel.RoutineParam m_param;
    private Vector3 m_entryPos;
    private object m_interrupt; // interrupt result from RegisterInterrupt

    public CharacterState_Decoparts_Easel(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_Easel)
    {
    }

    bool IsDecoMissing() { return objManager == null; }
    IEnumerator OnObjectMissing()
    {
        QuitCurrentState();
        if (m_interrupt != null)
        {
            UnregisterInterrupt(m_interrupt);
            m_interrupt = null;
        }
        yield break;
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        playing = false;
        if (m_interrupt != null)
        {
            UnregisterInterrupt(m_interrupt);
            m_interrupt = null;
        }

        animeManager.SetActiveShadow(true);

        if (m_deco != null)
        {
            m_deco.Finish(m_param.index);
        }
        yield return null;
    }

    public override void OnFinished()
    {
        base.OnFinished();

        if (m_interrupt != null)
        {
            UnregisterInterrupt(m_interrupt);
            m_interrupt = null;
        }

        if (m_deco != null)
        {
            m_deco.Finish(m_param.index);
        }
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        //動作用のデコ取得
        m_deco = decoparts.GetComponent<Easel>();
        m_param = (Easel.RoutineParam) param_;
        m_interrupt = RegisterInterrupt(IsDecoMissing, OnObjectMissing);
        var basePos = m_deco.transform.localPosition;

        //エントリー地点から行動地点まで普通に移動
        m_entryPos = basePos + m_param.entryPoint;
        foreach (var p in m_param.movePoints)
        {
            GotoRunningLinerNoNormalize(p + basePos);
            yield return null;
        }

        // Faces a point one unit up and offset by -1 along x, or by +1 when the easel is turned.
        SetLookDirection(GetPosition() + new Vector3(!m_deco.IsTurned() ? -1f : 1f, 1f, 0));

        //イーゼル前で待機する。
        PlayLoop(CharaAnime.Wait);
        yield return null;
        WaitForSecondWithRequestingAbort(Random.Range(m_param.minSitTime, m_param.maxSitTime));
        yield return null;

        // Starts at Length - 2 because the character already stands on the last move point; after
        // the first point comes the entry position.
        for (var i = m_param.movePoints.Length - 2; i >= 0; i--)
        {
            GotoRunningLinerNoNormalize(m_param.movePoints[i] + basePos); 
            yield return null;
        }

        GotoRunningLinerNoNormalize(m_entryPos, false);
        yield return null;

        if (m_interrupt != null)
        {
            UnregisterInterrupt(m_interrupt);
            m_interrupt = null;
        }
    }
}
