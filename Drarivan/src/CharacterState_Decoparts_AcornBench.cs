/*
 * Plays a character's visit to an AcornBench part. The character runs to the stand point, waits
 * while the bench prepares and rejoices. It then sits while the bench runs, and walks to the entry
 * point once released. After each of PrepareDeco, StartDeco and ReleaseDeco it loops a pose every
 * frame until the bench's IsStateEnd turns true. Only CUSTOMER_00 is handled. Both the moving
 * interrupt and OnFinished restore the shadow and call Finish with the action type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class CharacterState_Decoparts_AcornBench : CharacterState_DecopartsBase
{
    private AcornBench m_deco;
    private AcornBench.RoutineParam m_param;
    /// <summary>
    /// One timer reused for each countdown in DefaultAction.
    /// </summary>
    private float m_timer = 1;

    private Vector3 m_standPoint;
    private Vector3 m_sitPoint;
    Vector3 m_endPos;

    public CharacterState_Decoparts_AcornBench(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_AcornBench)
    {
    }

    /// <summary>
    /// Entering faces back, leaving faces front; the side flips with HasTurned (entering: right if
    /// turned, left if not; leaving the reverse).
    /// </summary>
    private void UpdateCharacterDivision(bool IsEnteringRoom)
    {
        if (IsEnteringRoom)
        {
            character.SetBack();
            if (objManager.HasTurned)
            {
                character.SetRight();
            }
            else
            {
                character.SetLeft();
            }
        }
        else
        {
            character.SetFront();
            if (objManager.HasTurned)
            {
                character.SetLeft();
            }
            else
            {
                character.SetRight();
            }
        }
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        // The base handling runs to completion first; then playing is cleared and the bench is
        // finished.
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());
        
        playing = false;
        RestoreShadow();
        animeManager.SetActiveShadow(true);
        if (decoparts != null)
        {
            (decoparts as AcornBench).Finish(m_param.type);
        }

        yield return null;
    }

    public override void OnFinished()
    {
        base.OnFinished();
        RestoreShadow();
        animeManager.SetActiveShadow(true);
        if (decoparts != null)
        {
            (decoparts as AcornBench).Finish(m_param.type);
        }
    }

    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_deco = decoparts.GetComponent<AcornBench>();
        m_param = (AcornBench.RoutineParam)param_;
        // All points are offsets from the bench's local position.
        Vector3 basePos = m_deco.transform.transform.localPosition;
        m_standPoint = basePos + m_param.standPoint;
        m_sitPoint = basePos + m_param.sitPoint;
        m_endPos = basePos + m_param.entryPoint;

        AcornBench.ActionType a_type = m_param.type;
        switch (a_type)
        {
            case AcornBench.ActionType.CUSTOMER_00:
                RunAsyncAndBlockedResume(DefaultAction());
                break;
            default:
                // Any type other than CUSTOMER_00 throws.
                throw new System.Exception("unknown customer type");
        }
        yield return null;
    }

    private IEnumerator DefaultAction()
    {
        // 待機
        UpdateCharacterDivision(true);
        character.SetFront();
        GotoRunningLinerNoNormalize(m_standPoint, false, 1, false);

        yield return null;

        // 装飾準備
        m_deco.PrepareDeco();

        PlayLoop(CharaAnime.Wait);

        yield return null;

        // Waits for the first 0.15 seconds of preparation, then loops Glad until the bench's state
        // ends; if it ends sooner, Glad does not play in this loop.
        m_timer = 0.15f;
        while (!m_deco.IsStateEnd())
        {
            if (m_timer >= 0)
            {
                m_timer -= Time.deltaTime;
                PlayLoop(CharaAnime.Wait);
            }
            else {
                PlayLoop(CharaAnime.Glad);
            }

            yield return null;
        }

        // 喜びアニメ
        m_timer = 1;
        while (m_timer >= 0)
        {
            m_timer -= Time.deltaTime;
            PlayLoop(CharaAnime.Glad);
            yield return null;
        }

        // Crouch shows for a single frame before the bench starts and the character jumps to the
        // sit point.
        PlayLoop(CharaAnime.Crouch);
        yield return null;
        // 移動
        m_deco.StartDeco();
        SetPosition(m_sitPoint);
        UpdateCharacterDivision(true);

        while (!m_deco.IsStateEnd())
        {
            PlayLoop(CharaAnime.Sit);
            yield return null;
        }

        // 椅子から離れるアニメ
        m_deco.ReleaseDeco();
        // Keeps the sit pose through the release state too, so the character stands only when it
        // ends.
        while (!m_deco.IsStateEnd())
        {
            PlayLoop(CharaAnime.Sit);
            yield return null;
        }

        GotoWalkLinerNoNormalize(m_endPos);
        yield return null;
    }
}
