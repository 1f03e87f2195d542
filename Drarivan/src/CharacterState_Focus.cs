/*
 * Plays a reaction while the character is focused, tied to the visibility of the name plate. If
 * the worn accessories offer special motions, random ones keep playing until the name plate is
 * hidden. Otherwise one weighted random reaction plays, and the character faces front in a wait
 * loop until the plate closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Focus : CharacterStateBase
{
	public CharacterState_Focus(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Focus, CharacterStateType.Work)
	{
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		List<WearAccessoryInfo> specialMotions = character.m_AccessoryManager.GetSpecialMotions();
		// The do-while plays at least one motion even if the name plate is already hidden.
		if (0 < specialMotions.Count)
		{
			do
			{
				WearAccessoryInfo targetMotion = specialMotions[Random.Range(0, specialMotions.Count)];
				if (targetMotion.SpecialMotion == CharaAnime.CatPlay)
				{
					// Random.Range with ints excludes the maximum, so (2, 3) always yields 2.
					PlaySleep(targetMotion.SpecialMotion, Random.Range(2, 3));
					yield return null;
					continue;
				}
				// Yukata motions tint the fan tool first, then alternate the motion with Wait five
				// times.
				if (targetMotion.SpecialMotion == CharaAnime.YukataGoldFish || targetMotion.SpecialMotion == CharaAnime.YukataFireWork)
				{
					animeManager.SetToolColor(targetMotion.SpecialMotion, "YUKATA_FAN_COLOR", targetMotion.SpecialMotionColor);
					for (int j = 0; j < 5; j++)
					{
						PlayAnimeAsync(targetMotion.SpecialMotion, 2);
						yield return null;
						PlayAnimeAsync(CharaAnime.Wait);
						yield return null;
					}
					continue;
				}
				if (targetMotion.SpecialMotion == CharaAnime.RainCoat)
				{
					animeManager.SetToolColor(CharaAnime.RainCoat, "RAINCOAT0", targetMotion.SpecialMotionColor);
				}
				PlayAnimeAsync(targetMotion.SpecialMotion, Random.Range(2, 3));
				yield return null;
			}
			while (UIController.sInstance.NamePlate.gameObject.activeSelf);
			yield break;
		}
		// per (0 to 99) is compared with cumulative thresholds. For example, Glad 30, Tumble 20
		// and Angry 10 map 0–29 to Glad, 30–49 to Tumble, 50–59 to Angry and 60–99 to Surprise.
		int per = Random.Range(0, 100);
		if (per < Param.GladInWalkingTap)
		{
			PlayAnimeAsync(CharaAnime.Glad);
			yield return null;
		}
		else if (per < Param.GladInWalkingTap + Param.TumbleInWalkingTap)
		{
			PlayAnimeAsync(CharaAnime.Tumble);
			yield return null;
		}
		else if (per < Param.GladInWalkingTap + Param.TumbleInWalkingTap + Param.AngryInWalkingTap)
		{
			PlayAnimeAsync(CharaAnime.Angry);
			yield return null;
		}
		else
		{
			PlayAnimeAsync(CharaAnime.Surprise);
			yield return null;
		}
		// The front-facing wait loop is set up only while the plate is visible.
		if (UIController.sInstance.NamePlate.gameObject.activeSelf)
		{
			character.SetFront();
			animeManager.PlayLoop(CharaAnime.Wait);
			yield return null;
		}
		while (UIController.sInstance.NamePlate.gameObject.activeSelf)
		{
			yield return null;
		}
	}
}
