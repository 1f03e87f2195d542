/*
 * Makes a character run to the cream parfait's move point and jump onto its seat. It sinks into a
 * sitting pose, sits for a random time with occasional shakes, then climbs off and walks back to
 * the entry point. The seat index and the decoparts' turned state choose the facing directions.
 * OnFinished releases the seat through Finish once the routine parameters are known.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 商品用クリームパフェ
/// </summary>
public class CharacterState_Decoparts_ProductCreamPafe : CharacterState_DecopartsBase
{
	//----- params -----

	//----- field -----
    private ProductCreamPafe m_deco;
    private ProductCreamPafe.RoutineParam m_param;

	//----- property -----

	//----- method -----
	// ステートコンストラクタ
	public CharacterState_Decoparts_ProductCreamPafe(Character chara,CharacterAnimeManager anime,object param,bool resume)
		: base(chara,anime,CharacterState.Decoparts_ProductCreamPafe)
	{
	}

	// 終了
	public override void OnFinished()
	{
        RestoreShadow();

        // The check uses m_deco, but the cast uses decoparts, which GetComponent was called on.
        if (m_deco != null && m_param != null)
        {
            ((ProductCreamPafe)decoparts).Finish(m_param.useFlag, character, m_param.index);
        }

		base.OnFinished();
	}

    // 近づいてくる時点でこの関数が呼ばれる
    protected override IEnumerator OnDecopartsMoving()
    {
        // 初期化
        RestoreShadow();
        if (decoparts != null)
        {
            decoparts.transform.localScale = Vector3.one;
            decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }

        // 親クラスの動き
        RunAsyncAndBlockedResume(base.OnDecopartsMoving());

        yield return null;
    }

    // デコパーツのルーチン
    protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
    {
        m_param = (ProductCreamPafe.RoutineParam)param_;
        m_deco = decoparts.GetComponent<ProductCreamPafe>();

        RunAsyncAndBlockedResume(SitRoutine(m_param));
        yield return null;
    }

    // 座るルーチン
    private IEnumerator SitRoutine(ProductCreamPafe.RoutineParam param)
    {
        Vector3 sitPos = param.actionPoint;
        GotoRunningLiner(param.movePoint, true);
        yield return null;

        // Odd and even seat indexes face opposite ways, and turning the decoparts swaps them. For
        // example, index 3 on an unturned parfait faces Back.
        if (!m_deco.IsTurned())
        {
            character.Direction = (m_param.index % 2 != 0) ? Character.DIRECTION.Back : Character.DIRECTION.BackRight;
        }
        else
        {
            character.Direction = (m_param.index % 2 != 0) ? Character.DIRECTION.BackRight : Character.DIRECTION.Back;
        }

        PlayJumpMotionAsync(sitPos);
        yield return null;
        
        HideShadow();
        // Sinks 0.2 units below the seat point while playing Sitdown, and the shadow stays hidden
        // while seated.
        PlayAnimeAndMoveAsync(CharaAnime.Sitdown, sitPos - Vector3.up * 0.2f);
        yield return null;

        if (!m_deco.IsTurned())
        {
            character.Direction = (m_param.index % 2 == 0) ? Character.DIRECTION.Left : Character.DIRECTION.Right;
        }
        else
        {
            character.Direction = (m_param.index % 2 != 0) ? Character.DIRECTION.Left : Character.DIRECTION.Right;
        }

        HideShadow();
        animeManager.PlayLoop(CharaAnime.Sit, false);
        yield return null;

        // The sitting time is drawn from timeMin to timeMax.
        float time = UnityEngine.Random.Range(m_param.timeMin, m_param.timeMax);
        while (time > 0f)
        {
            time -= Time.deltaTime;
            // The integer Range returns 0 to 99, so 11 of 100 values shake on a given frame, and
            // each shake takes an extra 0.5 seconds off the remaining time.
            if (UnityEngine.Random.Range(0, 100) <= 10)
            {
                time -= 0.5f;
                HideShadow();
                PlayAnimeAsync(CharaAnime.SitShake, 3, false);
                yield return null;
            }

            HideShadow();
            animeManager.PlayLoop(CharaAnime.Sit, false);
            yield return null;
        }

        // Rises back to sitPos before the shadow returns and the jump down to movePoint.
        PlayAnimeAndMoveAsync(CharaAnime.Situp, sitPos);
        yield return null;
        RestoreShadow();

        PlayJumpMotionAsync(param.movePoint);
        yield return null;

        GotoWalkLinerNoNormalize(param.entryPoint);
        yield return null;
    }
}
