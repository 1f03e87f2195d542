/*
 * Moves a character through a swimming decoration. RoutineParam offsets become positions around
 * the decoration, and the character walks to the middle point. It then slides to the crawl point
 * over crawlTime under a crawl loop and walks to the exit. The stored decoration and param let
 * OnFinished call Finish with useMask.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 泳ぐ装飾用
public class CharacterState_Decoparts_Crawl : CharacterState_DecopartsBase
{
    /// <summary>
    /// Set by DecopartsRoutine; OnFinished skips Finish while either field is still null.
    /// </summary>
    private Crawl m_Decoparts = null;
    private Crawl.RoutineParam m_Param = null;

    // コンストラクタ
    public CharacterState_Decoparts_Crawl(Character chara, CharacterAnimeManager anime, object param, bool resume)
    : base(chara, anime, CharacterState.Decoparts_Crawl)
    {    }

    public override void OnFinished()
    {
        base.OnFinished();

        // 装飾のFinish処理を念のためここで再度呼びだす
        if(m_Decoparts != null && m_Param != null)
        {
            m_Decoparts.Finish(m_Param.useMask);
        }
    }    

    protected override IEnumerator OnDecopartsMoving()
    {
        if(m_Decoparts != null)
        {
            m_Decoparts.transform.localScale = Vector3.one;
            m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }

        RunAsyncAndBlockedResume(base.OnDecopartsMoving());

        yield return null;
    }

    // BGオブジェクトごとのアクション
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_Decoparts = (Crawl)decoparts;
        m_Param = (Crawl.RoutineParam)param_;

        Vector3 basePosition = decoparts.transform.localPosition;
        // Offsets are relative to the decoration, e.g. base (5,0,0) plus entryPoint (-1,0,0) gives
        // (4,0,0). The entry point is never walked to; it only picks the facing (entry x below
        // middle x gives BackLeft, otherwise FrontRight) and the animation.
        Vector3 fromPosition = basePosition + m_Param.entryPoint;
        Vector3 middlePosition = basePosition + m_Param.middlePoint;
        Vector3 toPosition = basePosition + m_Param.crawlPoint;
        Vector3 exitPosition = basePosition + m_Param.exitPoint;

        // 前後を決定
        character.Direction = fromPosition.x < middlePosition.x? 
                                Character.DIRECTION.BackLeft : Character.DIRECTION.FrontRight;

        // 入口に向かう
        GotoWalkLinerNoNormalize(middlePosition);
        yield return null;

        // アニメ開始
        if (fromPosition.y < middlePosition.y)
        {
            // Entry below the middle point plays CrawlBack, otherwise CrawlFront; both branches
            // then move the same way.
            animeManager.PlayLoop(CharaAnime.CrawlBack, false);

            // 泳ぐ
            float t = 0.0f;
            float time = m_Param.crawlTime;
            while(t < time)
            {
                t += Time.deltaTime;
                // t/time can pass 1 on the last frame, but Vector3.Lerp clamps it, so the slide
                // ends exactly on the crawl point; a crawlTime of 0 or less skips the slide.
                SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
                yield return null;
            }
        }
        else
        {
            animeManager.PlayLoop(CharaAnime.CrawlFront, false);

            // 泳ぐ
            float t = 0.0f;
            float time = m_Param.crawlTime;
            while(t < time)
            {
                t += Time.deltaTime;
                SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));

                yield return null;
            }
        }

        GotoWalkLinerNoNormalize(exitPosition);
        yield return null;
    }
}
