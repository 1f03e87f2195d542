/*
 * The character goes into a church house, stays inside for a random number of animation rounds,
 * then comes back out. DecopartsRoutine saves the start position and the house, which
 * OnDecopartsMoving and OnFinished then use to reset the character and the house. Each door
 * opening and closing happens between RequestLockAnimation(true) and RequestLockAnimation(false),
 * after the house's own animation has stopped.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 教会の家: ドアを開けて中に入り、鐘を鳴らしてしばらく過ごしてから出てくる
/// </summary>
public class CharacterState_Decoparts_ChurchHouse : CharacterState_DecopartsBase
{
    private ChurchHouse m_House;
    /// <summary>
    /// Set only when DecopartsRoutine starts; until then it is Vector3.zero.
    /// </summary>
    private Vector3 defaultPosition = Vector3.zero;

    public CharacterState_Decoparts_ChurchHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_ChurchHouse)
    {
    }

    public override void OnFinished()
    {
        base.OnFinished();
        RestoreShadow();
        // m_House is null until DecopartsRoutine assigns it, so Finish is skipped when the routine
        // never started.
        if (m_House != null)
        {
            m_House.Finish();
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        SetPosition(defaultPosition);
        RestoreShadow();
        if (m_House != null)
        {
            m_House.ResetDoor();
        }
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        ChurchHouse.RoutineParam param = (ChurchHouse.RoutineParam)param_;
        m_House = (ChurchHouse)decoparts;
        defaultPosition = GetPosition();
        // Route points are offsets from the house, e.g. base (2,0,0) plus entryPoint (-1,0,0)
        // gives (1,0,0).
        Vector3 basePosition = decoparts.transform.localPosition;
        Vector3 entryPosition = basePosition + param.entryPoint;
        Vector3 thresholdPosition = basePosition + param.thresholdPoint;
        Vector3 stayPosition = basePosition + param.stayPoint;

        character.SetBack();
        SetDirection();
        PlayLoop(CharaAnime.Wait);
        WaitForSecond(0.5f);
        yield return null;

        // 家のアニメーションが終わるのを待ってからドアを開ける
        m_House.RequestLockAnimation(true);
        while (m_House.IsAnimating())
        {
            yield return null;
        }
        m_House.OpenDoor();
        PlayLoopAnimeAndMoveAsync(CharaAnime.Run, thresholdPosition, param.thresholdPointReachTime);
        yield return null;
        PlayLoopAnimeAndMoveAsync(CharaAnime.Run, stayPosition, param.stayPointReachTime);
        yield return null;
        m_House.CloseDoor();
        m_House.RequestLockAnimation(false);

        // 中にいる間は灯りをつけて鐘を鳴らす
        playing = true;
        HideShadow();
        m_House.SetLight(true);
        m_House.DingDong();
        m_House.PlayTapAnimation();
        WaitForSecondWithRequestingAbort(param.stayAnimTime);
        yield return null;

        // The int Random.Range excludes its upper bound, so min 2 and max 4 gives 2 or 3 rounds;
        // an abort request ends the loop early.
        for (int stayCount = Random.Range(param.minStayCount, param.maxStayCount); stayCount > 0 && !RequestingAbort(); --stayCount)
        {
            m_House.PlayAnimation();
            WaitForSecondWithRequestingAbort(param.stayAnimTime + Random.Range(0.1f, 0.5f));
            yield return null;
        }

        m_House.RequestLockAnimation(true);
        // The character stays hidden until the house has stopped animating and allows leaving.
        while (m_House.IsAnimating() || !m_House.CanExitRoom())
        {
            yield return null;
        }
        playing = false;
        RestoreShadow();

        m_House.OpenDoor();
        character.SetFront();
        // The reach times run in reverse order, so each leg out takes as long as the matching leg
        // in.
        PlayLoopAnimeAndMoveAsync(CharaAnime.Run, thresholdPosition, param.stayPointReachTime);
        yield return null;
        PlayLoopAnimeAndMoveAsync(CharaAnime.Run, entryPosition, param.thresholdPointReachTime);
        yield return null;
        m_House.CloseDoor();
        m_House.RequestLockAnimation(false);

        // Range(0,2) returns 0 or 1, so each gesture has an even chance.
        PlayAnimeAsync(Random.Range(0, 2) == 0 ? CharaAnime.Glad : CharaAnime.FarmCare);
        yield return null;
    }
}
