/*
 * Runs a free visit to the sea otter reward through the CharacterState_DecopartsBase hooks.
 * DecopartsRoutine jumps to the wait point and starts the otter, then watches it for a random 20
 * to 30 seconds or until an abort request. After that it sends the otter back, plays glad-and-quit
 * unless aborted, and jumps to the exit. OnFinished and OnDecopartsMoving both restore the shadow
 * and finish the reward; the latter does so before handing over to the base handler.
 */
using UnityEngine;
using System.Collections;


public class CharacterState_EventBreedSeaOtter_Free : CharacterState_DecopartsBase
{
    SeaOtterEventReward m_deco;
    bool m_IsFirstAction = true;


    public CharacterState_EventBreedSeaOtter_Free( Character chara, CharacterAnimeManager anime, object param, bool resume )
    : base( chara, anime, CharacterState.EventBreedSeaOtter_Free )
	{
	}


    public override void OnFinished()
    {
        base.OnFinished();

        this.RestoreShadow();
        if (m_deco != null) {
            m_deco.Finish();
        }
    }


    protected override IEnumerator OnDecopartsMoving()
    {
        this.RestoreShadow();
        if (m_deco != null) {
            m_deco.Finish();
        }
        return base.OnDecopartsMoving();
    }


    protected override IEnumerator DecopartsRoutine( object param, bool resumed )
    {
        m_IsFirstAction = true;
        // m_deco is set only here, so the null checks in OnFinished and OnDecopartsMoving cover a
        // state that ends before this runs.
        m_deco = decoparts.GetComponent<SeaOtterEventReward>();

        // ゲストキャラクター待ち位置まで移動
        this.SetLookDirection(m_deco.GetViewPoint());
        GotoJumpLinerNoNormalize(m_deco.GetWaitPoint());
        yield return null;

        // 所定の方向へ顔を向けて、所定の場所でWaitモーションを実行
        this.SetLookDirection(m_deco.GetViewPoint());
        this.PlayLoop(CharaAnime.Wait);
        yield return null;

        m_deco.otter.PlayMove();

        // ゲストキャラクターがDecopartsから帰るまでのループ
        float time = Random.Range(20.0f, 30.0f);
        // Each shellfish sighting and each swim takes an extra second off the budget, and frames
        // spent in the post-swim pause are subtracted as well.
        while (time > 0.0f && !RequestingAbort()) {
        
            // 目標時間減少
            time -= Time.deltaTime;

            // 貝を確認したら
            if (m_deco.CheckShellFish()) {
                time -= 1.0f;

                this.PlayAnimeAsync(CharaAnime.GachaMukHandclap);
                yield return null;
            }

            if (m_deco.CheckSwim()) {
                time -= 1.0f;
                this.PlayAnimeAsync(CharaAnime.Glad, 2);
                yield return null;
                this.PlayLoop(CharaAnime.Wait);
                float wait_time = Random.Range(0.5f, 1.0f);
                while (!m_deco.CheckShellFish()  &&  wait_time > 0.0f) {
                    wait_time -= Time.deltaTime;
                    time -= Time.deltaTime;
                    yield return null;
                }
            }
            this.PlayLoop(CharaAnime.Wait);
            yield return null;

        }

        m_deco.otter.BackMove();

        // 画面を閉じている間は早期リターンしないが、閉じている間に時間が経過しきった場合はフルフリしてから退場したい
        if (!RequestingAbort())
        {
            this.RunAsyncAndBlockedResume(GladAndQuitRoutine());
            yield return null;
        }

        // キャラクター出口まで移動
        this.SetLookDirection(m_deco.GetEntryPoint());
        GotoJumpLinerNoNormalize(m_deco.GetEntryPoint());
        yield return null;
    }

}
