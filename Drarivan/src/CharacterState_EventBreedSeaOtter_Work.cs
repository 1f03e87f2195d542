/*
 * Keeps a guest character at the sea otter reward. Routine runs to the object and its entry point,
 * jumps to the wait point and starts the otter, then reacts forever to shellfish and swim checks
 * with handclap or glad animations. Only the two interrupts registered for LEVEL1 to LEVEL3 end
 * it: one on completion, one when the object comes loose.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_EventBreedSeaOtter_Work : CharacterStateBase
{
    SeaOtterEventReward m_deco = null;
    ObjectManager       m_objManager = null;

    public CharacterState_EventBreedSeaOtter_Work( Character chara, CharacterAnimeManager anime, object obj, bool resume )
    : base( chara, anime, CharacterState.EventBreedSeaOtter_Work, CharacterStateType.Work )
    {
        this.m_deco = ((UnityEngine.GameObject)obj).GetComponent<SeaOtterEventReward>();
        // param must carry SeaOtterEventReward, since m_deco is used at once here.
        this.m_objManager = m_deco.GetComponent<ObjectManager>();

        var state = SeaOtterEventUtil.GetRewardState();
        if (state == SeaOtterEventUtil.STATE.LEVEL1 ||
            state == SeaOtterEventUtil.STATE.LEVEL2 ||
            state == SeaOtterEventUtil.STATE.LEVEL3) {
            this.RegisterInterrupt(this.IsRoutineCompleted, this.OnRoutineCompleted);
            this.RegisterInterrupt(this.IsDecopartsMoving, this.OnDecopartsMoving);
        }
    }


    public override void OnFinished()
    {
        base.OnFinished();
        this.RestoreShadow();
        if (m_deco != null) {
            m_deco.Finish();
        }
    }


    /// <summary>
    /// False only for LEVEL2 and LEVEL3, so LEVEL1 and any other state count as completed.
    /// </summary>
    private bool IsRoutineCompleted()
    {
        var state = SeaOtterEventUtil.GetRewardState();
        if (state == SeaOtterEventUtil.STATE.LEVEL2 ||
            state == SeaOtterEventUtil.STATE.LEVEL3) {
            return false;
        }
        return true;
    }


    /// <summary>
    /// Sends the otter back before the character returns to the entry point and plays
    /// glad-and-quit.
    /// </summary>
    private IEnumerator OnRoutineCompleted()
    {
        this.RestoreShadow();

        m_deco.otter.BackMove();

        this.SetPosition(m_deco.GetEntryPoint());
        this.RunAsyncAndBlockedResume(this.GladAndQuitRoutine());

        yield return null;
    }


    private bool IsDecopartsMoving()
    {
        if (m_objManager == null)
        {
            return false;
        }
        return !m_objManager.IsFixed();
    }


    /// <summary>
    /// LEVEL1 quits in place with the use time recorded; other states reset the reward and restart
    /// through Init, which re-enters this state.
    /// </summary>
    private IEnumerator OnDecopartsMoving()
    {
        this.RestoreShadow();

        var state = SeaOtterEventUtil.GetRewardState();
        if (state == SeaOtterEventUtil.STATE.LEVEL1)
        {

            // Set current position
            this.SetPosition(NormalizePosition(this.GetPosition()));
            character.LastUseDecopartsTime = GameController.GetNowTime();

            // Quit
            this.QuitCurrentState();
            yield return null;
            yield break;
        }

        m_deco.ResetObject();

        this.SetPosition(m_deco.GetEntryPoint());
        this.SetLookDirection(m_deco.LEFT_DOWN);
        animeManager.PlayLoop(CharaAnime.Wait);
        yield return null;

        // The reward's own GameObject is passed because Init reads SeaOtterEventReward from it.
        this.ChangeState(CharacterState.EventBreedSeaOtter_Init, m_deco.gameObject);
        yield return null;
    }


    public override IEnumerator Routine( object param, bool resumed )
    {
        // オブジェクトの前に移動
        this.GotoRunning(m_deco.GetObjectManager());
        yield return null;

        this.GotoRunningLinerNoNormalize(m_deco.GetEntryPoint(), true);
        yield return null;

        // ゲストキャラクター待ち位置まで移動
        this.SetLookDirection(m_deco.GetViewPoint());
        this.GotoJumpLinerNoNormalize(m_deco.GetWaitPoint());
        yield return null;

        // 所定の方向へ顔を向けて、所定の場所でWaitモーションを実行
        this.SetLookDirection(m_deco.GetViewPoint());
        this.PlayLoop(CharaAnime.Wait);
        yield return null;

        m_deco.otter.PlayMove();

        // There is no timer here. Each pass checks shellfish, then swim, and after a swim waits
        // 0.5 to 1 second, or until a shellfish shows, before returning to the wait loop.
        while (true) {
            // 貝を確認したら
            if (m_deco.CheckShellFish()) {
                this.PlayAnimeAsync(CharaAnime.GachaMukHandclap);
                yield return null;
            }

            if (m_deco.CheckSwim()) {
                this.PlayAnimeAsync(CharaAnime.Glad, 2);
                yield return null;
                this.PlayLoop(CharaAnime.Wait);
                float wait_time = Random.Range(0.5f, 1.0f);
                while (!m_deco.CheckShellFish()  &&  wait_time > 0.0f) {
                    wait_time -= Time.deltaTime;
                    yield return null;
                }
            }
            this.PlayLoop(CharaAnime.Wait);
            yield return null;
        }

    }

}
