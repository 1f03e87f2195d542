/*
 * Plays one visit to the ice pond. actionTime is chosen between minActionTime and maxActionTime.
 * It is either the length of a single sitting slide from sitFromPoint to sitToPoint, or the time
 * budget for skating back and forth between skateFromPoint and skateToPoint. Each skate leg ends
 * in a tumble, an overshoot followed by Surprise, or GladMute, and then the two ends swap. Both
 * modes finish with a walk to exitPoint, and OnFinished releases the item with useFlag.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 氷の池: 入口 0 はお尻で滑り、それ以外はスケートで往復する。転んだり滑りすぎたりもする
/// </summary>
public class CharacterState_Decoparts_IcePond : CharacterState_DecopartsBase
{
	private IcePond.RoutineParam m_Param;

	public CharacterState_Decoparts_IcePond(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_IcePond)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null && m_Param != null)
		{
			((IcePond)decoparts).Finish(m_Param.useFlag);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Param = (IcePond.RoutineParam)param_;
		Vector3 basePosition = decoparts.transform.localPosition;
		float actionTime = Random.Range(m_Param.minActionTime, m_Param.maxActionTime);
		playing = true;

		if (!m_Param.isSkateMode)
		{
			// お尻で滑る
			Vector3 fromPosition = basePosition + m_Param.sitFromPoint;
			Vector3 toPosition = basePosition + m_Param.sitToPoint;
			KeepGotoNoNormalize(fromPosition);
			yield return null;

			SetLookDirectionLR(toPosition);
			character.SetFront();
			PlayAnimeAsync(CharaAnime.Sitdown);
			yield return null;
			PlayLoopAnimeAndMoveAsync(CharaAnime.Sit, toPosition, actionTime);
			yield return null;
			PlayAnimeAsync(CharaAnime.Situp);
			yield return null;
		}
		else
		{
			// スケート: 始点と終点を往復する
			Vector3 fromPosition = basePosition + m_Param.skateFromPoint;
			Vector3 toPosition = basePosition + m_Param.skateToPoint;
			KeepGotoNoNormalize(fromPosition);
			yield return null;

			// The deadline is checked only between legs, so the last leg and its reaction can run
			// past endTime.
			float endTime = Time.time + actionTime;
			while (Time.time < endTime && !RequestingAbort())
			{
				GotoLinerAssignedCharaAnime(toPosition, (toPosition.x < fromPosition.x) ? CharaAnime.SkiLeft : CharaAnime.SkiRight, false);
				yield return null;

				// Range(0,4) gives 0 to 3. A 0 tumbles, a 1 overshoots, and 2 or 3 play GladMute,
				// so half of all legs end in GladMute.
				switch (Random.Range(0, 4))
				{
				case 0:	// 転倒
					GotoTumbleLiner(toPosition + m_Param.tumbleModeOffset, false);
					yield return null;
					break;
				case 1:	// 滑りすぎる
					PlayAnimeAndMoveAsync(CharaAnime.Tumble1, toPosition + m_Param.slipModeOffset);
					yield return null;
					PlayAnimeAsync(CharaAnime.Surprise);
					yield return null;
					break;
				default:
					PlayAnimeAsync(CharaAnime.GladMute);
					yield return null;
					break;
				}
				// After the swap the next leg runs back the other way, and the ski animation picks
				// its side from the new x order.
				Vector3 swap = fromPosition;
				fromPosition = toPosition;
				toPosition = swap;
			}
		}
		playing = false;

		GotoWalkLinerNoNormalize(basePosition + m_Param.exitPoint);
		yield return null;
	}
}
