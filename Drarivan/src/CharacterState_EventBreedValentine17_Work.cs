/*
 * Runs the character's working visit to the Valentine event decoration and its bear. The
 * constructor looks up the breed manager, object manager and reward on the GameObject passed in.
 * At reward states LEVEL1 to LEVEL3 it also registers two interrupts: one that ends the visit once
 * the state is no longer LEVEL2 or LEVEL3, and one that reacts when the decoration is moved.
 * Routine brings the bear into work, walks the character over, runs one wait and then loops sit,
 * dance and sing routines, each picked from the previous action. A move at LEVEL1 quits the state;
 * at other levels the character goes back through Init.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CharacterState_EventBreedValentine17_Work : CharacterStateBase
{
    Valentine17EventReward m_Decoparts;
    EventBreedManager m_EventBreed;
    ObjectManager m_ObjManager;

    /// <summary>
    /// No wait runs between actions after the first pass, so m_NowActionType keeps the last action
    /// and GetNextAction is told what came just before, such as SIT after a sit.
    /// </summary>
    Valentine17EventReward.ACTION_TYPE m_PreActionType = Valentine17EventReward.ACTION_TYPE.NONE;
    Valentine17EventReward.ACTION_TYPE m_NowActionType = Valentine17EventReward.ACTION_TYPE.NONE;

    bool m_IsFirstAction = true;

    public CharacterState_EventBreedValentine17_Work(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.EventBreedValentine17_Work, CharacterStateType.Work)
    {
        m_EventBreed = ((GameObject)param).GetComponent<EventBreedManager>();
        m_IsFirstAction = true;
        m_PreActionType = Valentine17EventReward.ACTION_TYPE.NONE;
        m_NowActionType = Valentine17EventReward.ACTION_TYPE.NONE;

        m_ObjManager = m_EventBreed.GetComponent<ObjectManager>();
        m_Decoparts = m_EventBreed.GetComponent<Valentine17EventReward>();

        // Only LEVEL1, LEVEL2 and LEVEL3 register the interrupts; at any other state the endless
        // action loop runs without either check.
        Valentine17EventUtil.STATE state = Valentine17EventUtil.GetRewardState();
        if (state == Valentine17EventUtil.STATE.LEVEL1
            || state == Valentine17EventUtil.STATE.LEVEL2
            || state == Valentine17EventUtil.STATE.LEVEL3
            )
        {
            RegisterInterrupt(IsRoutineCompleted, OnRoutineCompleted);
            RegisterInterrupt(IsDecopartsMoving, OnDecopartsMoving);
        }
    }

    public override void OnFinished()
    {
        base.OnFinished();
        RestoreShadow();
        if (m_Decoparts != null)
        {
            m_Decoparts.Finish();
        }
    }

    /// <summary>
    /// Every state except LEVEL2 and LEVEL3 counts as done, LEVEL1 included.
    /// </summary>
    private bool IsRoutineCompleted()
    {
        Valentine17EventUtil.STATE state = Valentine17EventUtil.GetRewardState();
        if (state == Valentine17EventUtil.STATE.LEVEL2
            || state == Valentine17EventUtil.STATE.LEVEL3
            )
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// The character jumps to the entry point rather than walking, and the bear's exit is started
    /// on the decoration without waiting before the send-off runs.
    /// </summary>
    private IEnumerator OnRoutineCompleted()
    {
        RestoreShadow();
        // ぬいぐるみ初期位置へ
        m_Decoparts.ObjectReset();

        SetPosition(m_Decoparts.GetEntryPoint());
        m_Decoparts.StartCoroutine(_Valentine17ToNoneWork());
        RunAsyncAndBlockedResume(GladAndQuitRoutine());
        yield return null;
    }

    /// <summary>
    /// Without an ObjectManager the decoration never counts as moving; otherwise it does whenever
    /// the manager reports not fixed.
    /// </summary>
    private bool IsDecopartsMoving()
    {
        if (m_ObjManager == null)
        {
            return false;
        }
        return !m_ObjManager.IsFixed();
    }
    private IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();
        Valentine17EventUtil.STATE state = Valentine17EventUtil.GetRewardState();
        // At LEVEL1 the visit simply ends: the position is normalized, the last use time is
        // stamped and the state quits, with no decoration reset or bear exit.
        if (state == Valentine17EventUtil.STATE.LEVEL1)
        {
            SetPosition(NormalizePosition(GetPosition()));
            character.LastUseDecopartsTime = GameController.GetNowTime();
            QuitCurrentState();
            yield return null;
            yield break;
        }

        // ぬいぐるみ初期位置へ
        m_Decoparts.ObjectReset();

        SetPosition(m_Decoparts.GetEntryPoint());
        SetLookDirection(m_Decoparts.LEFT_DOWN);
        animeManager.PlayLoop(CharaAnime.Wait, false);
        yield return null;

        // Init takes this GameObject, sets the character at the entry point facing LEFT_DOWN and
        // changes back to Work with the same object.
        ChangeState(CharacterState.EventBreedValentine17_Init, m_EventBreed.gameObject);
        yield return null;

    }

    /// <summary>
    /// Run by the decoration's StartCoroutine and never awaited: after the move clip and animeDelay
    /// seconds, the bear is set to wait on its first wait point, mirrored if the decoration is
    /// turned.
    /// </summary>
    private IEnumerator _Valentine17ToWork(bool isResumed)
    {
        m_Decoparts.m_Bear.anime.Play("VALENTINE17EVENTREWARD_Move");
        yield return new WaitForSeconds(m_Decoparts.m_Bear.animeDelay);
        m_Decoparts.m_Bear.character.StopAnimation();
        m_Decoparts.m_Bear.character.SetAnimeType(CollaborationCharacter.AnimeType.WAIT);
        m_Decoparts.m_Bear.transform.localPosition = TurnPosition(m_Decoparts.m_BearPos.m_WaitPointList[0]);
    }
    private IEnumerator _Valentine17ToNoneWork()
    {
        m_Decoparts.m_Bear.anime.Play("VALENTINE17EVENTREWARD_Move");
        yield return new WaitForSeconds(m_Decoparts.m_Bear.animeDelay);
        m_Decoparts.m_Bear.character.StopAnimation();
        m_Decoparts.m_Bear.character.SetDefaultDirection();
        m_Decoparts.m_Bear.character.SetAnimeType(CollaborationCharacter.AnimeType.NONEWORKING);
        m_Decoparts.m_Bear.transform.localPosition = TurnPosition(m_Decoparts.m_BearPos.m_NoneWorkingPointList[0]);
    }

    public override IEnumerator Routine(object param, bool resumed)
    {
        // The bear's move into work starts before the character walks over, so the two play at
        // once.
        if (m_Decoparts.m_Bear.character.IsNoneWorking())
        {
            // ワーク開始へ移行
            m_Decoparts.StartCoroutine(_Valentine17ToWork(resumed));
        }

        // ワーク開始地点に移動
        GotoRunning(m_Decoparts.GetObjectManager());
        yield return null;

        // If the bear still reports none-working after the walk, the character idles for
        // animeDelay seconds, the same delay _Valentine17ToWork waits before switching the bear's
        // animation.
        if (m_Decoparts.m_Bear.character.IsNoneWorking())
        {
            PlayLoop(CharaAnime.Wait);
            yield return new WaitForSeconds(m_Decoparts.m_Bear.animeDelay);
        }

        // Nothing inside exits this loop; leaving it depends on the state being changed, for
        // instance by the registered interrupts.
        while (true)
        {
            // The first pass runs only the wait and skips selection with continue; since both
            // fields are then WAIT, the first GetNextAction call follows a wait.
            if (m_IsFirstAction)
            {
                // 待機
                m_PreActionType = Valentine17EventReward.ACTION_TYPE.WAIT;
                m_NowActionType = Valentine17EventReward.ACTION_TYPE.WAIT;
                RunAsyncAndBlockedResume(_WaitAction());
                yield return null;
                m_IsFirstAction = false;
                continue;
            }
            m_PreActionType = m_NowActionType;
            m_NowActionType = m_Decoparts.GetNextAction(m_PreActionType);
            // A result other than SIT, DANCE or SING runs nothing, and the next pass hands that
            // result back to GetNextAction as the previous action.
            switch (m_NowActionType)
            {
                case Valentine17EventReward.ACTION_TYPE.SIT:
                    RunAsyncAndBlockedResume(_GuestSitAction());
                    break;
                case Valentine17EventReward.ACTION_TYPE.DANCE:
                    RunAsyncAndBlockedResume(_GuestDanceAction());
                    break;
                case Valentine17EventReward.ACTION_TYPE.SING:
                    RunAsyncAndBlockedResume(_GuestSingAction());
                    break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Puts the bear on its wait point; the character reaches WaitPointList[1] by way of
    /// WaitPointList[0] unless it is already there, then idles facing LEFT_DOWN.
    /// </summary>
    private IEnumerator _WaitAction()
    {
        m_Decoparts.m_Bear.transform.localPosition = TurnPosition(m_Decoparts.m_BearPos.m_WaitPointList[0]);
        m_Decoparts.m_Bear.character.SetAnimeType(CollaborationCharacter.AnimeType.WAIT);

        if (GetPosition() == m_Decoparts.m_CatPos.WaitPointList[1])
        {
            yield return null;
        }
        else
        {
            GotoRunningLinerNoNormalize(m_Decoparts.m_CatPos.WaitPointList[0]);
            yield return null;
            GotoRunningLinerNoNormalize(m_Decoparts.m_CatPos.WaitPointList[1]);
            yield return null;
        }
        m_Decoparts.m_Bear.character.SetDefaultDirection();

        SetLookDirection(m_Decoparts.LEFT_DOWN);
        animeManager.PlayLoop(CharaAnime.Wait);
        yield return null;

        // Float Random.Range includes both ends, giving a 1.0 to 2.0 second pause that is cut
        // short on abort.
        WaitForSecondWithRequestingAbort(Random.Range(1.0f, 2.0f));
        yield return null;
    }

    /// <summary>
    /// Puts the bear at its sit spot. The character walks to landingPoint through startPoint unless
    /// it is already there, sits down onto sitPoint, loops sit or leg-swing steps, then stands back
    /// up onto landingPoint.
    /// </summary>
    private IEnumerator _GuestSitAction()
    {
        m_Decoparts.m_Bear.transform.localPosition = TurnPosition(m_Decoparts.m_BearPos.m_SitPointList[0]);
        m_Decoparts.m_Bear.character.SetAnimeType(CollaborationCharacter.AnimeType.SIT);
        Valentine17EventReward.ActionParam param = m_Decoparts.GetActionParam(Valentine17EventReward.ACTION_TYPE.SIT);

        Vector3 startPoint = m_Decoparts.m_CatPos.SitPointList[0];
        Vector3 landingPoint = m_Decoparts.m_CatPos.SitPointList[1];
        Vector3 sitPoint = m_Decoparts.m_CatPos.SitPointList[2];
        if (GetPosition() == landingPoint)
        {
            yield return null;
        }
        else
        {
            GotoRunningLinerNoNormalize(startPoint);
            yield return null;
            GotoRunningLinerNoNormalize(landingPoint);
            yield return null;
        }
        m_Decoparts.m_Bear.character.SetTurnedDirection();

        // 座る
        PlayAnimeAndMoveAsync(CharaAnime.Sitdown, sitPoint, animeManager.GetAnimeLength(CharaAnime.Sitdown));
        yield return null;
        SetPosition(sitPoint);
        SetLookDirection(m_Decoparts.LEFT_DOWN);

        animeManager.PlayLoop(CharaAnime.Sit);
        WaitForSecondWithRequestingAbort(1.0f);
        yield return null;

        // The bound is drawn anew at every check, so the step count is not set by a single draw.
        for (int i = 0; i < UnityEngine.Random.Range(param.minActionTime, param.maxActionTime); ++i)
        {

            // Even odds each step; the sitting branch resets the position because an earlier leg
            // swing leaves the character shifted by m_LegSwingOffset.
            if (Random.value < 0.5f)
            {
                SetPosition(sitPoint);
                SetLookDirection(m_Decoparts.LEFT_DOWN);
                animeManager.PlayLoop(CharaAnime.Sit);
                WaitForSecondWithRequestingAbort(1.0f);
                yield return null;
            }
            else
            {
                SetPosition(sitPoint + m_Decoparts.m_LegSwingOffset);
                SetLookDirection(m_Decoparts.RIGHT_DOWN);
                PlayAnimeAsync(CharaAnime.LegSwing);
                yield return null;
            }
        }

        SetPosition(sitPoint);
        SetLookDirection(m_Decoparts.LEFT_DOWN);
        animeManager.PlayLoop(CharaAnime.Sit);
        WaitForSecondWithRequestingAbort(1.0f);
        yield return null;

        // 立つモーション
        PlayAnimeAndMoveAsync(CharaAnime.Situp, landingPoint, animeManager.GetAnimeLength(CharaAnime.Situp));
        yield return null;
    }

    /// <summary>
    /// The character stands a second on dancePoint before the bear switches to DANCE; afterwards
    /// the bear returns to WAIT ahead of the closing FarmCare clip.
    /// </summary>
    private IEnumerator _GuestDanceAction()
    {
        m_Decoparts.m_Bear.transform.localPosition = TurnPosition(m_Decoparts.m_BearPos.m_DancePointList[0]);
        Valentine17EventReward.ActionParam param = m_Decoparts.GetActionParam(Valentine17EventReward.ACTION_TYPE.DANCE);

        Vector3 startPoint = m_Decoparts.m_CatPos.DancePointList[0];
        Vector3 dancePoint = m_Decoparts.m_CatPos.DancePointList[1];


        if (GetPosition() == dancePoint)
        {
            yield return null;
        }
        else
        {
            GotoRunningLinerNoNormalize(startPoint);
            yield return null;
            GotoRunningLinerNoNormalize(dancePoint);
            yield return null;
        }
        SetLookDirection(m_Decoparts.LEFT_DOWN);
        PlayLoop(CharaAnime.Wait);
        WaitAsync(1.0f);
        yield return null;

        m_Decoparts.m_Bear.character.SetAnimeType(CollaborationCharacter.AnimeType.DANCE);

        List<KeyValuePair<CharaAnime, int>> action = new List<KeyValuePair<CharaAnime, int>>();
        // The int is passed as PlayAnimeAsync's second argument: 2 with DrumNoTool, 1 with
        // HipDance.
        action.Add(new KeyValuePair<CharaAnime, int>(CharaAnime.DrumNoTool, 2));
        action.Add(new KeyValuePair<CharaAnime, int>(CharaAnime.HipDance, 1));
        for (int i = 0; i < UnityEngine.Random.Range(param.minActionTime, param.maxActionTime); ++i)
        {
            // Odd steps face RIGHT_UP and even ones LEFT_DOWN: i = 0 faces left-down, 1 right-up,
            // 2 left-down.
            SetLookDirection(i % 2 != 0 ? m_Decoparts.RIGHT_UP : m_Decoparts.LEFT_DOWN);
            int actionIndex = Random.Range(0, action.Count);
            PlayAnimeAsync(action[actionIndex].Key, action[actionIndex].Value);
            yield return null;
        }

        m_Decoparts.m_Bear.character.SetAnimeType(CollaborationCharacter.AnimeType.WAIT);

        // 立つモーション
        SetLookDirection(m_Decoparts.LEFT_DOWN);
        PlayAnimeAsync(CharaAnime.FarmCare, 2);
        yield return null;
    }

    /// <summary>
    /// Puts the bear in its HOUSE animation at the sing spot; each step has even odds of a bear
    /// bounce with the Sing clip or a one-second stand.
    /// </summary>
    private IEnumerator _GuestSingAction()
    {
        m_Decoparts.m_Bear.transform.localPosition = TurnPosition(m_Decoparts.m_BearPos.m_SingPointList[0]);
        m_Decoparts.m_Bear.character.SetAnimeType(CollaborationCharacter.AnimeType.HOUSE);
        Valentine17EventReward.ActionParam param = m_Decoparts.GetActionParam(Valentine17EventReward.ACTION_TYPE.SING);

        Vector3 startPoint = m_Decoparts.m_CatPos.SingPointList[0];
        Vector3 landingPoint = m_Decoparts.m_CatPos.SingPointList[1];

        if (GetPosition() == landingPoint)
        {
            yield return null;
        }
        else
        {
            GotoRunningLinerNoNormalize(startPoint);
            yield return null;
            GotoRunningLinerNoNormalize(landingPoint);
            yield return null;
        }
        m_Decoparts.m_Bear.character.SetTurnedDirection();

        SetLookDirection(m_Decoparts.LEFT_DOWN);

        for (int i = 0; i < UnityEngine.Random.Range(param.minActionTime, param.maxActionTime); ++i)
        {
            // 歌ったり、休んだり
            if (Random.value < 0.5f)
            {
                // 歌う
                m_Decoparts.BearBound();
                PlayAnimeAsync(CharaAnime.Sing, 2);
                yield return null;
            }
            else
            {
                // 立ち止まる
                SetLookDirection(m_Decoparts.LEFT_DOWN);
                PlayLoop(CharaAnime.Wait);
                WaitAsync(1.0f);
                yield return null;
            }
        }
        // 立つモーション
        SetLookDirection(m_Decoparts.LEFT_DOWN);
        PlayAnimeAsync(CharaAnime.FarmCare, 2);
    }



    /// <summary>
    /// Mirrors a bear point across x when the decoration is turned: (3, 1, 0) becomes (-3, 1, 0).
    /// </summary>
    private Vector3 TurnPosition(Vector3 p)
    {
        return m_Decoparts.IsTurned() ? new Vector3(p.x * -1.0f, p.y, p.z) : p;
    }
    private Vector3 TransformPoint(Vector3 p)
    {
        return m_Decoparts.TransformPoint(p);
    }


    void WaitForSecondWithRequestingAbort(float s)
    {
        RunAsyncAndBlockedResume(_WaitForSecondWithRequestingAbort(s));
    }
    /// <summary>
    /// Counts s down by Time.deltaTime each frame, checking abort after each subtraction and before
    /// yielding. With s = 1.0 at 0.02 s per frame it runs about 50 frames; s of 0 or less returns
    /// at once.
    /// </summary>
    IEnumerator _WaitForSecondWithRequestingAbort(float s)
    {
        while (s > 0.0f)
        {
            s -= Time.deltaTime;
            if (RequestingAbort())
            {
                yield break;
            }
            yield return null;
        }
    }
}
