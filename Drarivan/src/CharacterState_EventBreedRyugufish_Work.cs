/*
 * Drives a guest character through the Ryugufish reward. The constructor pulls the
 * EventBreedManager, ObjectManager and reward components off the param GameObject. Routine then
 * starts the scenery effects, runs to the object and loops forever, alternating a one-second wait
 * at the entry point with a sit, sing or dance that the reward picks. Only two interrupts can end
 * the loop, and they are registered only for reward states LEVEL1 to LEVEL3: one fires when the
 * state is neither LEVEL2 nor LEVEL3, the other when the object is no longer fixed.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_EventBreedRyugufish_Work : CharacterStateBase
{
    RyugufishEventReward    m_Decoparts = null;
    EventBreedManager       m_EventBreed = null;
    ObjectManager           m_ObjManager = null;

    /// <summary>
    /// Previous and current action types, rewritten before each step of the loop.
    /// </summary>
    RyugufishEventReward.ACTION_TYPE m_PreActionType = RyugufishEventReward.ACTION_TYPE.NONE;
    RyugufishEventReward.ACTION_TYPE m_NowActionType = RyugufishEventReward.ACTION_TYPE.NONE;
    /// <summary>
    /// Makes the first pass of Routine's loop run only the wait, with no guest action before it.
    /// </summary>
    bool m_IsFirstAction = true;


    public CharacterState_EventBreedRyugufish_Work( Character chara, CharacterAnimeManager anime, object param, bool resume )
    : base( chara, anime, CharacterState.EventBreedRyugufish_Work, CharacterStateType.Work )
	{
        // param must be a GameObject; when it has no EventBreedManager, m_ObjManager and
        // m_Decoparts stay null.
        this.m_EventBreed = ((UnityEngine.GameObject)param).GetComponent<EventBreedManager>();

        m_IsFirstAction = true;
        m_PreActionType = RyugufishEventReward.ACTION_TYPE.NONE;
        m_NowActionType = RyugufishEventReward.ACTION_TYPE.NONE;

        if (this.m_EventBreed != null) {
            this.m_ObjManager = this.m_EventBreed.GetComponent<ObjectManager>();
            this.m_Decoparts = this.m_EventBreed.GetComponent<RyugufishEventReward>();
        }

        // For any other reward state no interrupts are registered, so nothing in this class ends
        // Routine's endless loop.
        var state = RyugufishEventUtil.GetRewardState();
        if (state == RyugufishEventUtil.STATE.LEVEL1 ||
            state == RyugufishEventUtil.STATE.LEVEL2 ||
            state == RyugufishEventUtil.STATE.LEVEL3) {

            this.RegisterInterrupt(this.IsRoutineCompleted, this.OnRoutineCompleted);
            this.RegisterInterrupt(this.IsDecopartsMoving, this.OnDecopartsMoving);
        }
    }


    public override void OnFinished()
    {
        base.OnFinished();
        this.RestoreShadow();
        if (this.m_Decoparts != null) {
            this.m_Decoparts.Finish();
        }
    }


    /// <summary>
    /// Returns false only for LEVEL2 and LEVEL3, so LEVEL1 or any other state reads as completed.
    /// </summary>
    private bool IsRoutineCompleted()
    {
        var state = RyugufishEventUtil.GetRewardState();
        if (state == RyugufishEventUtil.STATE.LEVEL2 ||
            state == RyugufishEventUtil.STATE.LEVEL3) {
            return false;
        }
        return true;
    }


    /// <summary>
    /// Resets the reward objects and snaps the character back to the entry point, then runs the
    /// shared glad-and-quit routine through RunAsyncAndBlockedResume.
    /// </summary>
    private IEnumerator OnRoutineCompleted()
    {
        this.RestoreShadow();

        m_Decoparts.ObjectReset();

        this.SetPosition(m_Decoparts.GetEntryPoint());
        this.RunAsyncAndBlockedResume(this.GladAndQuitRoutine());

        yield return null;
    }


    /// <summary>
    /// With no ObjectManager this never reports movement; otherwise the object counts as moving
    /// whenever IsFixed is false.
    /// </summary>
    private bool IsDecopartsMoving()
    {
        if (m_ObjManager == null)
        {
            return false;
        }
        return !m_ObjManager.IsFixed();
    }


    /// <summary>
    /// In LEVEL1 the character keeps its normalized current position, records the decoration-use
    /// time and quits. In other states the reward is reset, the character waits at the entry point,
    /// and Init is entered again, which restarts this state.
    /// </summary>
    private IEnumerator OnDecopartsMoving()
    {
        this.RestoreShadow();

        var state = RyugufishEventUtil.GetRewardState();
        if (state == RyugufishEventUtil.STATE.LEVEL1)
        {

            // Set current position
            this.SetPosition(NormalizePosition(this.GetPosition()));
            character.LastUseDecopartsTime = GameController.GetNowTime();

            // Quit
            this.QuitCurrentState();
            yield return null;
            yield break;
        }

        m_Decoparts.ObjectReset();

        this.SetPosition(m_Decoparts.GetEntryPoint());
        animeManager.PlayLoop(CharaAnime.Wait);
        yield return null;

        // Init casts this to GameObject and reads EventBreedManager from it, so the manager's
        // object is passed.
        this.ChangeState(CharacterState.EventBreedRyugufish_Init, m_EventBreed.gameObject);
        yield return null;
    }


    /// <summary>
    /// Starts the four scenery effects once per entry, then runs to the object before the action
    /// loop.
    /// </summary>
    public override IEnumerator Routine( object param, bool resumed )
    {
        // init
        m_Decoparts.SmallFishPlay();
        m_Decoparts.LargeFishPlay();
        m_Decoparts.BubblePlay();
        m_Decoparts.AnemonPlay();

        // goto wait point
        GotoRunning(m_Decoparts.GetObjectManager());
        yield return null;

        while (true)
        {
            if (m_IsFirstAction) {
                m_PreActionType = RyugufishEventReward.ACTION_TYPE.WAIT;
                m_NowActionType = RyugufishEventReward.ACTION_TYPE.WAIT;
                RunAsyncAndBlockedResume(this._WaitAction());
                yield return null;
                m_IsFirstAction = false;

            } else {
                m_PreActionType = m_NowActionType;
                // Only WAIT reaches here, because WAIT is written to both fields before every
                // wait, so GetNextAction never sees the last guest action.
                m_NowActionType = m_Decoparts.GetNextAction(m_PreActionType);
                
                // Any value other than SIT, SING or DANCE starts nothing, and the loop goes
                // straight to the wait.
                switch (m_NowActionType) {
                case RyugufishEventReward.ACTION_TYPE.SIT:
                    RunAsyncAndBlockedResume(this._GuestSitAction());
                    break;
                case RyugufishEventReward.ACTION_TYPE.SING:
                    RunAsyncAndBlockedResume(this._GuestSingAction());
                    break;
                case RyugufishEventReward.ACTION_TYPE.DANCE:
                    RunAsyncAndBlockedResume(this._GuestDanceAction());
                    break;
                }
                yield return null;
                
                m_PreActionType = RyugufishEventReward.ACTION_TYPE.WAIT;
                m_NowActionType = RyugufishEventReward.ACTION_TYPE.WAIT;
                RunAsyncAndBlockedResume(this._WaitAction());
                yield return null;
            }
        } // end while
    }


    /// <summary>
    /// Needs three action points in the reward's local space, which _TP turns into world points.
    /// The character runs from start to the landing spot, sits down while moving onto the seat,
    /// then stands back to the landing spot and returns through start.
    /// </summary>
    private IEnumerator _GuestSitAction()
    {
        RyugufishEventReward.ActionParam param = m_Decoparts.GetActionParam(RyugufishEventReward.ACTION_TYPE.SIT);
        Vector3 base_point      = this._TP(Vector3.zero);
        Vector3 start_point     = this._TP(param.actionPointList[0]);
        Vector3 landing_point   = this._TP(param.actionPointList[1]);
        Vector3 sit_point       = this._TP(param.actionPointList[2]);

        GotoRunningLinerNoNormalize(start_point);
        yield return null;
        GotoRunningLinerNoNormalize(landing_point);
        yield return null;

        this.SetLookDirection(m_Decoparts.LEFT_DOWN);
        this.PlayAnimeAndMoveAsync(CharaAnime.Sitdown, sit_point, this.animeManager.GetAnimeLength(CharaAnime.Sitdown));
        yield return null;
        this.animeManager.PlayLoop(CharaAnime.Sit);
        // The hold is a random float between minActionTime and maxActionTime, and it ends early on
        // an abort request.
        this.WaitForSecondWithRequestingAbort(Random.Range(param.minActionTime, param.maxActionTime));
        yield return null;
        this.PlayAnimeAndMoveAsync(CharaAnime.Situp, landing_point, animeManager.GetAnimeLength(CharaAnime.Situp));
        yield return null;

        GotoRunningLinerNoNormalize(start_point);
        yield return null;
        GotoRunningLinerNoNormalize(m_Decoparts.GetEntryPoint());
        yield return null;
    }


    /// <summary>
    /// Runs to the single sing point, faces right-down and repeats the song with a cat voice until
    /// the summed animation lengths reach a random target.
    /// </summary>
    private IEnumerator _GuestSingAction()
    {
        RyugufishEventReward.ActionParam param = m_Decoparts.GetActionParam(RyugufishEventReward.ACTION_TYPE.SING);
        Vector3 sing_point = this._TP(param.actionPointList[0]);

        GotoRunningLinerNoNormalize(sing_point);
        yield return null;

        this.SetLookDirection(m_Decoparts.RIGHT_DOWN);

        float nowTime = 0.0f;
        float endTime = Random.Range(param.minActionTime, param.maxActionTime);

        // Whole animations are counted, so the time can overshoot: with a target of 5 and a Sing
        // length of 2, nowTime goes 2, 4, 6 and the song plays three times.
        while (nowTime < endTime) {
            nowTime += this.animeManager.GetAnimeLength(CharaAnime.Sing);
            this.CatVoice();
            this.PlayAnimeAsync(CharaAnime.Sing, false);
            yield return null;
        }

        GotoRunningLinerNoNormalize(m_Decoparts.GetEntryPoint());
        yield return null;
    }


    /// <summary>
    /// Needs two action points. The character waits one second, hip-dances six times (left-down on
    /// even passes, right-up on odd ones), plays FarmCare, then returns through start.
    /// </summary>
    private IEnumerator _GuestDanceAction()
    {
        RyugufishEventReward.ActionParam param = m_Decoparts.GetActionParam(RyugufishEventReward.ACTION_TYPE.DANCE);
        Vector3 base_point      = this._TP(Vector3.zero);
        Vector3 start_point     = this._TP(param.actionPointList[0]);
        Vector3 landing_point   = this._TP(param.actionPointList[1]);

        GotoRunningLinerNoNormalize(start_point);
        yield return null;
        GotoRunningLinerNoNormalize(landing_point);
        yield return null;

        this.SetLookDirection(m_Decoparts.LEFT_DOWN);
        this.PlayLoop(CharaAnime.Wait);
        this.WaitAsync(1.0f, true);
        yield return null;

        for (int i = 0; i < 6; ++i) {
            this.SetLookDirection((i%2) == 0 ? m_Decoparts.LEFT_DOWN : m_Decoparts.RIGHT_UP);
            this.PlayAnimeAsync(CharaAnime.HipDance, 2, false);
            yield return null;
        }

        this.SetLookDirection(m_Decoparts.LEFT_DOWN);
        this.PlayAnimeAsync(CharaAnime.FarmCare, 2, false);
        yield return null;

        GotoRunningLinerNoNormalize(start_point);
        yield return null;
        GotoRunningLinerNoNormalize(m_Decoparts.GetEntryPoint());
        yield return null;
    }


    /// <summary>
    /// Runs back to the entry point and settles into the wait loop, then waits one second unless an
    /// abort request cuts it short.
    /// </summary>
    private IEnumerator _WaitAction()
    {
        GotoRunningLiner(m_Decoparts.GetEntryPoint(), false, true);
        yield return null;

        animeManager.PlayLoop(CharaAnime.Wait);
        yield return null;

        this.WaitForSecondWithRequestingAbort(1.0f);

        yield return null;
    }


    // ポジション移動
    private Vector3 _TP(Vector3 p)
    {
        return m_Decoparts.TransformPoint(p);
    }

    // 中断リクエストを受けたときに止まるWait
    private void WaitForSecondWithRequestingAbort(float s)
    {
        this.RunAsyncAndBlockedResume(_WaitForSecondWithRequestingAbort(s));
    }

    private IEnumerator _WaitForSecondWithRequestingAbort(float s)
    {
        // Counts down by each frame's Time.deltaTime and stops early once RequestingAbort is true;
        // at about 0.016 s per frame, 1.0 s lasts roughly 63 frames.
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

    private void CatVoice()
    {
        // Integer Random.Range excludes the maximum, so rand is 0 to 79: 0-20 picks voice 1 (21
        // values), 21-40 voice 2, 41-60 voice 3 and 61-79 voice 4 (19 values).
        var rand = Random.Range(0, 80);
        if (rand <= 20) {
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice1, -1);
        } else if (rand <= 40) {
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice2, -1);
        } else if (rand <= 60) {
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice3, -1);
        } else {
            EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice4, -1);
        }
    }
}
