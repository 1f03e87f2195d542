/*
 * Plays one randomly chosen special motion from the character's worn accessories, tinting the tool
 * first for yukata and raincoat motions. If the character then can't move, it walks back onto the
 * nearest map grid point. A tap switches to Focus unless a next state is already pending. The
 * IsNotMovableLight interrupt diverts to the space routine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_AccessoryPose : CharacterStateBase
{
	public CharacterState_AccessoryPose(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.AccessoryPose, CharacterStateType.Play)
	{
		RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
		DefaultTapReaction = TapReactionContext.CreateImmediate(delegate
		{
			if (!chara.IsNextStateWorking())
			{
				ChangeState(CharacterState.Focus);
			}
		});
		RegisterInterrupt(IsNotMovableLight, JumpToSpaceRoutine);
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		List<WearAccessoryInfo> specialMotions = character.m_AccessoryManager.GetSpecialMotions();
		// specialMotions must hold at least one entry. Random.Range with ints excludes the upper
		// bound, so any index from 0 to Count-1 can be picked.
		WearAccessoryInfo wearAccessoryInfo = specialMotions[Random.Range(0, specialMotions.Count)];
		if (wearAccessoryInfo.SpecialMotion == CharaAnime.CatPlay)
		{
			// Random.Range(2, 3) with int arguments always yields 2.
			PlaySleep(wearAccessoryInfo.SpecialMotion, Random.Range(2, 3));
			yield return null;
		}
		else if (wearAccessoryInfo.SpecialMotion == CharaAnime.YukataGoldFish || wearAccessoryInfo.SpecialMotion == CharaAnime.YukataFireWork)
		{
			animeManager.SetToolColor(wearAccessoryInfo.SpecialMotion, "YUKATA_FAN_COLOR", wearAccessoryInfo.SpecialMotionColor);
			PlayAnimeAsync(wearAccessoryInfo.SpecialMotion, 2, false);
			yield return null;
			PlayAnimeAsync(CharaAnime.Wait, false);
			yield return null;
		}
		else
		{
			if (wearAccessoryInfo.SpecialMotion == CharaAnime.RainCoat)
			{
				animeManager.SetToolColor(CharaAnime.RainCoat, "RAINCOAT0", wearAccessoryInfo.SpecialMotionColor);
			}
			PlayAnimeAsync(wearAccessoryInfo.SpecialMotion, Random.Range(2, 3), false);
			yield return null;
		}
		if (IsNotMovable())
		{
			Vector3 currentPosition = GetPosition();
			Vector2Int currentCoord = MapController.sInstance.Position2NearCoord(currentPosition);
			Vector3 currentGridPosition = GetPositionByCoord(currentCoord);
			// A sqrMagnitude of 0.01 means an offset over 0.1 units; smaller gaps are left alone.
			if ((currentGridPosition - currentPosition).sqrMagnitude > 0.01f)
			{
				GotoWalkLiner(currentGridPosition);
				yield return null;
			}
		}
	}
}
