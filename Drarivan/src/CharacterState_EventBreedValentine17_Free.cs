/*
 * Plays the character's free-time visit to the Valentine event decoration and its bear.
 * DecopartsRoutine looks up the decoration's components, walks the character over and runs a wait.
 * It then runs up to ten rounds, each picking a sit, dance or sing routine and following it with
 * another wait. Afterwards the character is sent off unless an abort is requested, and in either
 * case heads back to the entry point while the bear returns to its none-working spot. Each guest
 * routine places the bear on its matching spot, brings the character to its own spot and loops
 * random steps; the bear's moves in and out run as coroutines on the decoration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_EventBreedValentine17_Free : CharacterState_DecopartsBase
{
    /// <summary>
    /// Set only in DecopartsRoutine, so OnFinished and OnDecopartsMoving null-check it in case the
    /// state ends or the decoration moves before that lookup.
    /// </summary>
    Valentine17EventReward m_Decoparts;
    EventBreedManager m_EventBreed;
    ObjectManager m_ObjManager;

    /// <summary>
    /// Both are WAIT whenever a round picks its action, so GetNextAction here is always asked what
    /// follows a wait.
    /// </summary>
    Valentine17EventReward.ACTION_TYPE m_PreActionType = Valentine17EventReward.ACTION_TYPE.NONE;
    Valentine17EventReward.ACTION_TYPE m_NowActionType = Valentine17EventReward.ACTION_TYPE.NONE;

    bool m_IsFirstAction = true;

    public CharacterState_EventBreedValentine17_Free(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.EventBreedValentine17_Free)
    {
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

    protected override IEnumerator OnDecopartsMoving()
    {
        RestoreShadow();
        if (m_Decoparts != null)
        {
            m_Decoparts.Finish();
        }
        return base.OnDecopartsMoving();
    }

    /// <summary>
    /// Started with the decoration's StartCoroutine and never awaited: the bear plays its move
    /// clip, then after animeDelay seconds switches to its wait animation on its first wait point,
    /// mirrored if the decoration is turned.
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

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        // GetComponent on a component searches that component's GameObject, so the breed manager,
        // object manager and reward must all sit on the decoration's object.
        m_EventBreed = decoparts.GetComponent<EventBreedManager>();
        m_ObjManager = m_EventBreed.GetComponent<ObjectManager>();
        m_Decoparts = m_EventBreed.GetComponent<Valentine17EventReward>();

        GotoRunning(m_Decoparts.GetObjectManager());
        yield return null;

        // Checked after the walk, so the bear's move into work starts only once the character has
        // arrived; a bear that is already working is left alone.
        if (m_Decoparts.m_Bear.character.IsNoneWorking())
        {
            // ワーク開始へ移行
            m_Decoparts.StartCoroutine(_Valentine17ToWork(resumed));
        }

        // 待機
        m_PreActionType = Valentine17EventReward.ACTION_TYPE.WAIT;
        m_NowActionType = Valentine17EventReward.ACTION_TYPE.WAIT;
        RunAsyncAndBlockedResume(_WaitAction());
        yield return null;

        int maxLoopIndex = 10;
        int nowLoopindex = 0;

        // Post-increment caps this at ten rounds: the counter is compared at 0 through 9 and the
        // eleventh check sees 10. RequestingAbort is tested first, so an abort ends the loop
        // without bumping the counter.
        while (!RequestingAbort() && nowLoopindex++ < maxLoopIndex)
        {
            m_PreActionType = m_NowActionType;
            m_NowActionType = m_Decoparts.GetNextAction(m_PreActionType);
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

            // 待機
            m_PreActionType = Valentine17EventReward.ACTION_TYPE.WAIT;
            m_NowActionType = Valentine17EventReward.ACTION_TYPE.WAIT;
            RunAsyncAndBlockedResume(_WaitAction());
            yield return null;

        }

        // ぬいぐるみ初期位置へ
        m_Decoparts.ObjectReset();

        // 邪魔しないように退散
        if (!RequestingAbort())
        {
            // Only the send-off is skipped on abort; the return to the entry point and the bear's
            // exit below run either way.
            RunAsyncAndBlockedResume(GladAndQuitRoutine());
            yield return null;
        }

        // くまをワーク無し状態にする
        {
            // ワーク開始地点に移動
            GotoRunningLinerNoNormalize(m_Decoparts.GetEntryPoint());
            // The yield lets one frame pass, not the whole bear move, which keeps running on the
            // decoration.
            m_Decoparts.StartCoroutine(_Valentine17ToNoneWork());
            yield return null;
        }

    }

    /// <summary>
    /// Places the bear on its wait point, brings the character to WaitPointList[1] by way of
    /// WaitPointList[0] unless it already stands there, then idles facing LEFT_DOWN, cut short on
    /// abort.
    /// </summary>
    private IEnumerator _WaitAction()
    {
        m_Decoparts.m_Bear.transform.localPosition = TurnPosition(m_Decoparts.m_BearPos.m_WaitPointList[0]);
        m_Decoparts.m_Bear.character.SetAnimeType(CollaborationCharacter.AnimeType.WAIT);

        // Unity's Vector3 == is an approximate match (difference under about 1e-5), so a character
        // already on the point skips both walking legs.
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

        // Float Random.Range includes both ends, so the pause lasts anywhere from 1.0 to 2.0
        // seconds.
        WaitForSecondWithRequestingAbort(Random.Range(1.0f, 2.0f));
        yield return null;
    }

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

        // The bound is drawn anew at every condition check, so the step count is not fixed by a
        // single draw.
        for (int i = 0; i < UnityEngine.Random.Range(param.minActionTime, param.maxActionTime); ++i)
        {

            // Even odds each step: sit a second facing LEFT_DOWN, or shift by m_LegSwingOffset and
            // swing the legs facing RIGHT_DOWN. The sitting branch resets the position because an
            // earlier swing may have left the offset in place.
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

        // Back on sitPoint for one last second whichever branch ran last, then the stand-up move
        // carries the character to landingPoint.
        SetPosition(sitPoint);
        SetLookDirection(m_Decoparts.LEFT_DOWN);
        animeManager.PlayLoop(CharaAnime.Sit);
        WaitForSecondWithRequestingAbort(1.0f);
        yield return null;

        // 立つモーション
        PlayAnimeAndMoveAsync(CharaAnime.Situp, landingPoint, animeManager.GetAnimeLength(CharaAnime.Situp));
        yield return null;
    }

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

        // The int in each pair is passed as PlayAnimeAsync's second argument: 2 with DrumNoTool, 1
        // with HipDance.
        List<KeyValuePair<CharaAnime, int>> action = new List<KeyValuePair<CharaAnime, int>>();
        action.Add(new KeyValuePair<CharaAnime, int>(CharaAnime.DrumNoTool, 2));
        action.Add(new KeyValuePair<CharaAnime, int>(CharaAnime.HipDance, 1));
        for (int i = 0; i < UnityEngine.Random.Range(param.minActionTime, param.maxActionTime); ++i)
        {
            // Facing alternates by step: i = 0, 2, 4 face LEFT_DOWN, i = 1, 3 face RIGHT_UP.
            SetLookDirection(i % 2 != 0 ? m_Decoparts.RIGHT_UP : m_Decoparts.LEFT_DOWN);
            // Integer Random.Range excludes its upper bound, so this is 0 or 1 with even odds.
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
    /// The bear takes its HOUSE animation at its sing spot; each step either bounces the bear and
    /// plays Sing, or stands for a second, with even odds.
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
    /// Mirrors a bear point across x when the decoration is turned: (3, 1, 0) becomes (-3, 1, 0);
    /// otherwise it is returned as is.
    /// </summary>
    private Vector3 TurnPosition(Vector3 p)
    {
        return m_Decoparts.IsTurned() ? new Vector3(p.x * -1.0f, p.y, p.z) : p;
    }
}
