/*
 * Sends the character to a cherry tree's action point and repeats an effect-and-wait action a
 * random number of times. It then recovers the tree if it is withered, plays a glad animation and
 * returns to the entry point. m_Decoparts is set only when the routine starts, so the Finish calls
 * in OnFinished and OnDecopartsMoving are skipped before that.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_HanasakaCherryTree : CharacterState_DecopartsBase
{
	private HanasakaCherryTree m_Decoparts = null;
	private HanasakaCherryTree.RoutineParam m_Param = null;

	public CharacterState_Decoparts_HanasakaCherryTree(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_HanasakaCherryTree)
	{
	}

	public override void OnFinished()
	{
		if (m_Decoparts != null)
		{
			m_Decoparts.Finish();
		}

		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if (m_Decoparts != null)
		{
			m_Decoparts.Finish();
		}

		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Param		= (HanasakaCherryTree.RoutineParam)param_;
		m_Decoparts = (HanasakaCherryTree)decoparts;
		m_Decoparts.m_DeltaTime = 0.0f;
        
        GotoRunningLinerNoNormalize(m_Param.actionPoint);
        yield return null;

		SetLookDirection (m_Param.actionPoint);

        // Integer Random.Range excludes its maximum, so a minimum of 2 and a maximum of 5 give 2
        // to 4 actions.
        int actionCount = Random.Range(m_Decoparts.minActionCount, m_Decoparts.maxActionCount);
		int actionPlayCount = 0;
        // An abort is checked only between actions, so a running action finishes its wait first.
        for (; actionPlayCount < actionCount && !RequestingAbort();)
		{
			SetLookDirection (decoparts.GetCenter ());

			m_Decoparts.RequestEffect();

			// ナデリコの膝アニメ
            PlayAnimeAsync(CharaAnime.Tamaire);
            yield return null;

			// ナデリコの待機アニメ
            animeManager.PlayLoop(CharaAnime.Wait);
            yield return null;

			// 待機継続
			{
				float waitTime = 0.0f;
				while (waitTime < m_Decoparts.m_ActionWaitTime)
				{
					waitTime += Time.deltaTime;
					yield return null;
				}
			}

            actionPlayCount++;
        }

        if (m_Decoparts.m_IsWither)
        {
            m_Decoparts.RecoverTree();
        }

        //庭に芽がないときの回復待ち.
        yield return new WaitForSeconds(m_Decoparts.m_RecoverWaitTime);

        // ナデリコの喜びアニメ
		PlayAnimeAsync(CharaAnime.Glad, 3);
		yield return null;

        GotoRunningOrWalkNoNormalizeIfAbort(m_Param.entryPoint);
		yield return null;
		m_Decoparts.Finish();
       
	} 
}
