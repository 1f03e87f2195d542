/*
 * Drives a character singing at a microphone stand decopart. The routine walks to an action point
 * that is offset from the stand, idles, then repeats the Sing animation and the vocal sound effect
 * for a random number of five-second rounds, and finally walks back to the entry point. The
 * routine parameter is kept in a field so that OnFinished and OnDecopartsMoving can both call
 * Finish on the stand with its useFlag. OnDecopartsMoving also stops the vocal. The vocal is muted
 * when the stand's renderer is off screen as it starts.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Sing : CharacterState_DecopartsBase
{
    /// <summary>
    /// Set only when DecopartsRoutine starts. While it is still null, OnFinished and
    /// OnDecopartsMoving skip the stand's Finish call.
    /// </summary>
    private MikeStand.RoutineParam routineParam = null;

    public CharacterState_Decoparts_Sing(Character chara,CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_Sing) {
    }

    public override void OnFinished()
    {
        base.OnFinished();

        // 終了時にマイクを破棄
        if (decoparts != null && routineParam != null)
        {
            ((MikeStand)decoparts).Finish(routineParam.useFlag);
        }
    }

    // Decopartsに触れ合うときに呼ばれる
    protected override IEnumerator OnDecopartsMoving()
    {
        // Clears the playing flag and silences the vocal before the stand is finished and the base
        // moving handling runs.
        playing = false;

        // SE停止
        EL_Singleton<SoundManager>.GetInstance().StopSE(SoundManager.SE.Vocal);

        if (decoparts != null && routineParam != null)
        {
            ((MikeStand)decoparts).Finish(routineParam.useFlag);
        }

        RunAsyncAndBlockedResume(base.OnDecopartsMoving());

        yield return null;
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        routineParam = (MikeStand.RoutineParam)param_;

        // The entry and action points in the parameter are offsets from the stand's local
        // position. For example, a stand at (2,0,3) with entryPoint (0,0,-1) gives fromPosition
        // (2,0,2).
        Vector3 basePosition = decoparts.transform.localPosition;

        MikeStand mikeStand = decoparts.GetComponent<MikeStand>();

        Vector3 fromPosition = basePosition + routineParam.entryPoint;
        Vector3 toPosition = basePosition + routineParam.actionPoint;

        KeepGotoNoNormalize(toPosition);

        yield return null;

        // 待機アニメ
        animeManager.PlayLoop(CharaAnime.Wait);
        WaitForSecond(1f);

        yield return null;

        // 歌う
        int counter = 0;
        // Integer Range excludes its upper bound, so 3 or 4 rounds are sung. With seTime at 5
        // seconds, that is about 15 or 20 seconds of singing.
        int maxSingCount = UnityEngine.Random.Range(3, 5);
        float seTime = 5f;
        float t = 0f;
        bool isEnableSE = true;

        while (counter < maxSingCount && !RequestingAbort())
        {
            if (isEnableSE && !EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Vocal))
            {
                // If Play reports failure, the flag stays false and the routine makes no further
                // attempt to start the vocal.
                isEnableSE = EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Vocal);

                if (isEnableSE)
                {
                    Transform stand = mikeStand.transform.FindChild("stand");

                    if (stand != null)
                    {
                        // Volume follows the stand's visibility only at the moment the vocal
                        // starts, not on later frames.
                        PlaySinging(stand.GetComponent<Renderer>());
                    }
                }
            }

            // Sing restarts whenever the previous clip has ended, so it repeats for the whole
            // loop.
            if (!animeManager.IsPlaying())
            {
                animeManager.Play(CharaAnime.Sing);
            }

            t += Time.deltaTime;

            if (t >= seTime)
            {
                ++counter;

                t = 0f;
            }

            yield return null;
        }

        // After the rounds, waits until both the current vocal and the animation have ended so
        // neither is cut off, unless an abort is requested.
        while ((EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Vocal) || animeManager.IsPlaying()) && !RequestingAbort())
        {
            yield return null;
        }

        // An abort can leave the vocal playing, so it is stopped here before the walk back.
        if (RequestingAbort())
        {
            EL_Singleton<SoundManager>.GetInstance().StopSE(SoundManager.SE.Vocal);
        }

        GotoWalkLinerNoNormalize(fromPosition);
    }

    private void PlaySinging(Renderer renderer)
    {
        if (renderer.isVisible)
        {
            EL_Singleton<SoundManager>.GetInstance().DefaultVolumeSE(SoundManager.SE.Vocal);
        }
        else
        {
            EL_Singleton<SoundManager>.GetInstance().MuteSE(SoundManager.SE.Vocal);
        }
    }
}
