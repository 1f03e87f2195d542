/*
 * Runs a character through one slot of a CryObjet decoration, chosen by the param's index. It
 * walks to the slot's jump point, jumps to the sit start point, half-sits and looks up. Then it
 * sits down, waits a random time, sits up and jumps back to the slot's entry point. All points and
 * times come from the decoration. OnFinished and OnDecopartsMoving both call Finish with the index
 * and restore the shadow before the base class runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

// 子供が泣いて寝るやつ用
public class CharacterState_Decoparts_CryObjet : CharacterState_DecopartsBase
{
    private CryObjet    m_Decoparts = null;
    private CryObjet.RoutineParam m_Param = null;

    // コンストラクタ
    public CharacterState_Decoparts_CryObjet(Character chara, CharacterAnimeManager anime, object param, bool resume)
    : base(chara, anime, CharacterState.Decoparts_CryObjet)
    {    }

    public override void OnFinished()
    {
        // 装飾のFinish処理を念のためここで再度呼びだす
        if(m_Decoparts != null && m_Param != null)
        {
            // Finish and RestoreShadow run before base.OnFinished here.
            m_Decoparts.Finish(m_Param.index);
        }

        RestoreShadow();
        base.OnFinished();
    }

    protected override IEnumerator OnDecopartsMoving()
    {
        // クリティカル演出などが始まったときの割り込み
        if(m_Decoparts != null && m_Param != null)
        {
            m_Decoparts.Finish(m_Param.index);
        }
        RestoreShadow();

        // The base enumerator is returned directly, so the cleanup above runs as soon as this
        // method is called.
        return base.OnDecopartsMoving();
    }

    // BGオブジェクトごとのアクション
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Param = (CryObjet.RoutineParam)param_;
        m_Decoparts = (CryObjet)decoparts;

        int index = m_Param.index;

        KeepGotoNoNormalize(m_Decoparts.GetJumpPoint(index));
        yield return null;

        // ジャンプ
        SetLookDirection(m_Decoparts.GetJumpLookPoint());
        PlayJumpMotionAsync(m_Decoparts.GetSitStartPoint(index), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;

        animeManager.PlayLoop(CharaAnime.HalfSitting, false);
        yield return null;

        // 上を見上げる前に何秒か見上げない
        WaitForSecond(m_Decoparts.halfSittingTime);
        // halfSittingTime is waited twice, once before and once after looking up, so the half-sit
        // lasts twice that value.
        yield return null;

        // 上を見上げる
        SetLookDirection(m_Decoparts.GetSitLookPoint());

        // 上を見上げた状態でも何秒か待つ
        WaitForSecond(m_Decoparts.halfSittingTime);
        yield return null;

        // 座る
        PlayAnimeAndMoveAsync(CharaAnime.Sitdown, m_Decoparts.GetSitEndPoint(index), animeManager.GetAnimeLength(CharaAnime.Sitdown));
        // The move is timed to the Sitdown animation's own length.
        yield return null;
        animeManager.PlayLoop(CharaAnime.Sit, false);

        // 何秒か待ってから起き上がる
        WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(m_Decoparts.minSitTime, m_Decoparts.maxSitTime));
        // Only this wait can be cut short by an abort request.
        yield return null;

        // 起きる
        PlayAnimeAndMoveAsync(CharaAnime.Situp, m_Decoparts.GetSitStartPoint(index), animeManager.GetAnimeLength(CharaAnime.Situp));
        yield return null;

        // ジャンプ
        SetLookDirection(m_Decoparts.GetEntryPoint(index));
        PlayJumpMotionAsync(m_Decoparts.GetEntryPoint(index), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
        yield return null;
    }
}
