/*
 * Drives a character through one slot of a StarFes17Bamboo deco part; the slot index from the
 * routine parameter selects the entry, before and action points in the part's lists.
 * DecopartsRoutine stores the part, the parameter and the index in fields that OnDecopartsMoving
 * and OnFinished later read to put the character back at its slot's entry point. Slots 0 and 1
 * jump onto the part, then either sit or wave while starting the part's option animations, and
 * jump back off. Every other slot just runs to its action point, and both paths end with a cheer
 * and a reset to the entry point.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// デコパーツを使う用の ステートマスィーン
/// </summary>
public class CharacterState_Decoparts_StarFes17Bamboo : CharacterState_DecopartsBase
{
    StarFes17Bamboo m_Decoparts;

    /// <summary>
    /// Null until DecopartsRoutine runs; while this field or the part field is null, OnFinished
    /// skips both Finish and the reset.
    /// </summary>
    StarFes17Bamboo.RoutineParam m_Param;

    int m_Index;


    /// <summary>
    /// 初回起動
    /// </summary>
    /// <param name="chara"></param>
    /// <param name="anime"></param>
    /// <param name="param"></param>
    /// <param name="resume"></param>
    public CharacterState_Decoparts_StarFes17Bamboo(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_StarFes17Bamboo)
    {
        return;
    }


    /// <summary>
    /// 移動中
    /// </summary>
    /// <returns></returns>
    protected override IEnumerator OnDecopartsMoving()
    {
        //影の設定リストア
        RestoreShadow();

        if (m_Decoparts != null)
        {
            //ステートによってデコパーツが移動されないよう、移動してすぐステートを入れ替わるため
            //ここで移動、回転移動用の補正値を初期化しておく。
            m_Decoparts.transform.localScale = Vector3.one;
            m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
            // The part field is set only once the routine has started, so a move before that does
            // not reposition the character.
            SetPosition(m_Decoparts.EntryPointList[m_Index]);
        }

        RunAsyncAndBlockedResume(base.OnDecopartsMoving());

        yield return null;
    }


    /// <summary>
    /// 終了時に呼び出される
    /// </summary>
    public override void OnFinished()
    {
        //影の設定リストア
        RestoreShadow();

        base.OnFinished();

        if (m_Decoparts != null && m_Param != null)
        {
            m_Decoparts.Finish(m_Param.useMask);

            // This runs after base.OnFinished, so this placement is applied last.
            SetPosition(m_Decoparts.EntryPointList[m_Index]);
        }

        return;
    }


    protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
    {
        m_Param = (StarFes17Bamboo.RoutineParam)_param;
        m_Decoparts = (StarFes17Bamboo)decoparts;
        m_Index = m_Param.index;

        // When the entry point differs, the character first runs to the part's origin
        // (TransformPoint of zero) and then out to its slot's entry point.
        if (m_Param.isEntryPointSame == false)
        {
            GotoRunningLinerNoNormalize(m_Decoparts.TransformPoint(Vector3.zero), false, 1.0f, false);
            yield return null;

            GotoRunningLinerNoNormalize(m_Decoparts.EntryPointList[m_Index], false, 1.0f, false);

            yield return null;
        }


        SetLookDirection(m_Decoparts.ActionPointList[m_Index]);


        WaitAsync(0.5F);

        yield return null;




        if ((m_Index == 0) || (m_Index == 1))
        {
            m_Decoparts.StartOption(m_Index, StarFes17Bamboo.OptionAnimeType.LANDING);

            yield return null;


            // ヒビキトリ岩に着地
            GotoJumpLinerNoNormalize(m_Decoparts.BeforePointList[m_Index], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);

            yield return null;

            character.SetFront();


            WaitAsync(0.25F);

            yield return null;


            // ランダムで出来事を起こす
            if (0.5f < UnityEngine.Random.value)
            {
                //座る
                PlayAnimeAndMoveAsync(CharaAnime.Sitdown, m_Decoparts.ActionPointList[m_Index], animeManager.GetAnimeLength(CharaAnime.Sitdown));
                // Random.value lies between 0 and 1, so the sit branch is taken about half the
                // time. Sitdown moves the character from the before point to the action point over
                // exactly the clip length, and Situp later moves it back the same way.
                yield return null;

                //座る
                animeManager.PlayLoop(CharaAnime.Sit, false);

                WaitForSecondWithRequestingAbort(m_Decoparts.GetSitTimeRandom());

                yield return null;

                // 立ち上がり
                PlayAnimeAndMoveAsync(CharaAnime.Situp, m_Decoparts.BeforePointList[m_Index], animeManager.GetAnimeLength(CharaAnime.Situp));

                yield return null;

            }
            else
            {
                // タイミングを合わせる
                WaitAsync(1.0f);

                yield return null;


                // The bound is drawn again at every check. Passes 0 to 4 always run, and each
                // later pass runs only while i is below a fresh 5..9 draw, so there are 5 to 9
                // passes in all.
                for (int i = 0; i < UnityEngine.Random.Range(5, 10); i++)
                {
                    // ウェーブ関数
                    if (0.5f < UnityEngine.Random.value)
                    {
                        WaitAsync(1.0F);

                        yield return null;

                    }
                    else
                    {
                        // The bound is redrawn here too: the first wave always plays and there are
                        // at most four, each pairing a Glad animation with the part's WAVE option.
                        for (int waveIndex = 0; waveIndex < UnityEngine.Random.Range(1, 5); waveIndex++)
                        {
                            PlayAnimeAsync(CharaAnime.Glad);

                            m_Decoparts.StartOption(m_Index, StarFes17Bamboo.OptionAnimeType.WAVE);


                            yield return null;
                        }

                    }
                }
            }


            SetLookDirection(m_Decoparts.EntryPointList[m_Index]);

            // The JUMP option starts at the moment the jump off the part is requested.
            m_Decoparts.StartOption(m_Index, StarFes17Bamboo.OptionAnimeType.JUMP);

            // 岩から退場
            GotoJumpLinerNoNormalize(m_Decoparts.EntryPointList[m_Index], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);

            yield return null;
        }
        else
        {
            GotoRunningLinerNoNormalize(m_Decoparts.ActionPointList[m_Index], false, 1.0f, false);

            yield return null;
        }

        // The integer Random.Range(1, 4) excludes 4, so the cheer plays 1 to 3 times.
        PlayAnimeAsync(CharaAnime.Glad, UnityEngine.Random.Range(1, 4));

        yield return null;


        // キャラをデフォルト位置に移動させておく（元に戻った時のため）
        SetPosition(m_Decoparts.EntryPointList[m_Index]);


        yield return null;
    }
}
