/*
 * Seats a character at a drum set, plays a random number of rounds of the set's drum action list,
 * then stands it up and walks it to an exit point. The routine fills four positions from the set's
 * local position plus offsets. The entry position doubles as a marker that the routine has
 * started: the abort interrupt registered in the constructor walks back to it and quits the state
 * only when it is set. OnDecopartsMoving snaps the character to the entry point and stops the
 * sound, and OnFinished calls Finish and also stops the sound.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Drum : CharacterState_DecopartsBase
{
    private DrumSet.RoutineParam m_Param;
    private DrumSet m_Decoparts;

    private Vector3? m_EntoryPos;
    private Vector3 m_WayPos = Vector3.zero;
    private Vector3 m_SitPos = Vector3.zero;
    private Vector3 m_ExitPos = Vector3.zero;

    public CharacterState_Decoparts_Drum(Character chara, CharacterAnimeManager anime, object param, bool resume) :
        base(chara, anime, CharacterState.Decoparts_Drum)
    {
        RegisterInterrupt(RequestingAbort, _Abort);
    }

    private IEnumerator _Abort()
    {
        if (!m_EntoryPos.HasValue)
            yield break;

        GotoWalkLinerNoNormalize(m_EntoryPos.Value);

        yield return null;

        QuitCurrentState();

        yield return null;
    }

    public override void OnFinished()
    {
        base.OnFinished();

        if (m_Decoparts != null)
        {
            if (m_Param != null)
            {
                m_Decoparts.Finish(m_Param.useMask);
            }

            //押された太鼓の音を停止する
            m_Decoparts.StopSound();
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        if (m_Param != null && decoparts != null)
        {
            // The character is only moved when the parameters are known, which happens once the
            // routine has started.
            var basePosition = decoparts.transform.localPosition;
            SetPosition(basePosition + m_Param.entryPoint);
        }

        //キャラクターが離れたタイミングで太鼓の音を止める
        if (decoparts != null)
        {
            ((DrumSet) decoparts).StopSound();
        }

        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Param = (DrumSet.RoutineParam) param_;
        m_Decoparts = (DrumSet) decoparts;
        var basePosition = decoparts.transform.localPosition;
        m_EntoryPos = basePosition + m_Param.entryPoint;
        m_WayPos = basePosition + m_Param.wayPoint;
        m_SitPos = basePosition + m_Param.sitPoint;
        m_ExitPos = basePosition + m_Param.exitPoint;

        character.SetFront();
        character.SetLeftOrRight(!decoparts.IsTurned());

        KeepGotoNoNormalize(m_WayPos);
        yield return null;

        animeManager.Play(CharaAnime.Sitdown);

        {
            var now = 0f;
            var time = m_Param.sitDownTime;

            while (now < time)
            {
                now += Time.deltaTime;

                // Vector3.Lerp clamps its factor to 0..1, so the final frame's overshoot lands
                // exactly on the seat. With sitDownTime 0.5 the character is halfway at 0.25
                // seconds, and a time of 0 skips the loop and leaves it at the way point.
                SetPosition(Vector3.Lerp(m_WayPos, m_SitPos, now / time));
                yield return null;
            }
        }

        character.SetFront();
        // The seated character faces the opposite side from the approach, and the exit below flips
        // it back again.
        character.SetLeftOrRight(decoparts.IsTurned());

        animeManager.PlayLoop(CharaAnime.DrumSet_Pause);

        {
            var now = 0f;
            var time = m_Param.waitStartTime;

            while (now < time)
            {
                now += Time.deltaTime;

                yield return null;
            }
        }

        var actions = m_Param.m_DrumAction;
        // Random.Range with ints excludes its upper bound, hence the + 1: counts of 2 and 4 give
        // 2, 3 or 4 rounds.
        var roopCount = Random.Range(m_Param.minActionCount, m_Param.maxActionCount + 1);

        // The sound is started once with the whole round count, before any animation plays.
        m_Decoparts.PlaySound(roopCount);
        for (var rc = 0; rc < roopCount; rc++)
        {
            // Each round runs every action in list order. An action plays its looping animation
            // for its own time and then waits one extra frame.
            for (var ac = 0; ac < actions.Count; ac++)
            {
                var anime = CharaAnime.None;

                // A state not matched below keeps CharaAnime.None.
                switch (actions[ac].state)
                {
                    //太鼓を叩く動きをリストアップ。
                    case DrumSet.DrumState.CloseHighHat: //ハイハットだけ叩く
                        anime = CharaAnime.DrumSet_HH;
                        m_Decoparts.BlowBass();
                        break;

                    case DrumSet.DrumState.HighHatSnare: //ハイハットからスネア
                        anime = CharaAnime.DrumSet_HHSN;
                        break;

                    case DrumSet.DrumState.Move: //スネアからタンタン、ハイハットへ
                        anime = CharaAnime.DrumSet_Move;
                        break;

                    case DrumSet.DrumState.Fill: //スネアからフィルインを１回挟んで、またスネアへ
                        anime = CharaAnime.DrumSet_Fill;
                        break;

                    case DrumSet.DrumState.Flam: //スネアからフラムで、バスドラムで終了
                        anime = CharaAnime.DrumSet_Flam;
                        m_Decoparts.BlowBass();
                        break;

                    // Uses the same animation as the closed hi-hat and adds an open shot to the
                    // bass hit.
                    case DrumSet.DrumState.OpenHighHat: //オープンハイハット(通常はこれで)
                        anime = CharaAnime.DrumSet_HH;
                        m_Decoparts.BlowBass();
                        m_Decoparts.OpenShot();
                        break;

                }

                Debug.Log("[" + ac + "] " + anime);
                animeManager.PlayLoop(anime, false);

                var now = 0f;
                var limit = actions[ac].time;

                while (now < limit)
                {
                    now += Time.deltaTime;
                    yield return null;
                }

                yield return null;
            }
        }

        animeManager.PlayLoop(CharaAnime.DrumSet_Pause, false);

        yield return null;

        {
            var now = 0f;
            var time = m_Param.waitEndTime;

            while (now < time)
            {
                now += Time.deltaTime;

                yield return null;
            }
        }

        character.SetFront();
        character.SetLeftOrRight(!decoparts.IsTurned());
        animeManager.Play(CharaAnime.Situp);

        {
            var now = 0f;
            var time = m_Param.sitUpTime;

            while (now < time)
            {
                now += Time.deltaTime;

                // Reverses the sit-down, moving from the seat back to the way point with the same
                // clamped interpolation.
                SetPosition(Vector3.Lerp(m_SitPos, m_WayPos, now / time));
                yield return null;
            }
        }

        PlayAnimeAsync(CharaAnime.FarmCare, false);
        yield return null;

        GotoWalkLinerNoNormalize(m_ExitPos);
        yield return null;
    }
}
