/*
 * Moves a character to a campfire decoration by way of a middle point, performs one action chosen
 * by the routine parameter, and walks back the same way. The entry, middle and action points are
 * used as given, not offset by the decoparts position. Sitting and waiting choose randomly between
 * crouching, standing with at most one surprise, sleeping, or singing. Cooking loops the grill
 * animation a random whole number of times. The timed loops stop early when an abort is requested.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_SnoopyCampfire : CharacterState_DecopartsBase
{
	private SnoopyCampfire SnoopyCampfire = null;
	private SnoopyCampfire.RoutineParam routineParam = null;

	public CharacterState_Decoparts_SnoopyCampfire(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_SnoopyCampfire)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();

		// Releases the campfire slot only after a routine has stored its parameter.
		if (decoparts != null && routineParam != null)
		{
			SnoopyCampfire sf = (SnoopyCampfire)decoparts;
			sf.Finish(routineParam.useFlag);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// Resets scale and rotation, and releases the slot if a routine ran, before the base move.
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
			if (routineParam != null)
			{
				((SnoopyCampfire)decoparts).Finish(routineParam.useFlag);
			}
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (SnoopyCampfire.RoutineParam)param_;
		SnoopyCampfire = decoparts.GetComponent<SnoopyCampfire>();

		Vector3 fromPosition = routineParam.entryPoint;
		Vector3 toPosition = routineParam.actionPoint;
		Vector3 middlePosition = routineParam.middlePoint;

		KeepGotoNoNormalize(middlePosition);
		yield return null;
		KeepGotoNoNormalize(toPosition);
		yield return null;
		playing = true;

		// Faces right when the entry point lies to the right of where the character now stands.
		if (fromPosition.x > character.transform.position.x)
		{
			character.SetRight();
		}
		else
		{
			character.SetLeft();
		}

		switch (routineParam.actionType)
		{
			case global::SnoopyCampfire.ActionType.Sitting:
				// Random.Range(0, 99) gives 0 to 98, so 50 of 99 draws lead to crouching.
				if (UnityEngine.Random.Range(0, 99) < ((50)))
				{
					animeManager.PlayLoop(CharaAnime.Crouch);
					// The time limit is drawn again on every frame, between minSitTime and
					// maxSitTime.
					for (float t = 0.0f; t < UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime) && !RequestingAbort(); t += Time.deltaTime)
					{
						yield return null;
					}
				}
				else
				{
					animeManager.PlayLoop(CharaAnime.Wait);
					bool surprised = false;
					for (float t = 0.0f; t < UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime) && !RequestingAbort(); t += Time.deltaTime)
					{
						// At most one surprise per sit. It needs a SURPRISE_PERCENT draw and an
						// elapsed time past a random fraction of a random sit time.
						if (UnityEngine.Random.Range(0, 99) < this.SnoopyCampfire.SURPRISE_PERCENT && UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime) * UnityEngine.Random.Range(0f, 1f) < t && !surprised)
						{
							PlayAnimeAsync(CharaAnime.SurpriseMute);
							surprised = true;
							yield return null;
							animeManager.PlayLoop(CharaAnime.Wait);
						}
						yield return null;
					}
				}
				break;
			case global::SnoopyCampfire.ActionType.Cooking:
				animeManager.PlayLoop(CharaAnime.Facility_BBQGRILL);
				// The integer draw gives 1 to 4; for example, a 2 s clip loops for 2, 4, 6 or 8 s.
				float maxPlayTime = animeManager.GetAnimeLength(CharaAnime.Facility_BBQGRILL) * UnityEngine.Random.Range(1, 5);
				for (float t = 0.0f; t < maxPlayTime && !RequestingAbort(); t += Time.deltaTime)
				{
					yield return null;
				}
				break;
			case global::SnoopyCampfire.ActionType.Waiting:
				// A WAIT_PERCENT draw chooses resting, as a crouch or sleep with even odds, over
				// singing six times.
				if (UnityEngine.Random.Range(0, 99) < this.SnoopyCampfire.WAIT_PERCENT)
				{
					if (UnityEngine.Random.Range(0, 99) < (50))
					{
						animeManager.PlayLoop(CharaAnime.Crouch);
						for (float t = 0.0f; t < UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime) && !RequestingAbort(); t += Time.deltaTime)
							yield return null;
					}
					else
					{
						PlayAnimeAsync(CharaAnime.SleepBegin);
						yield return null;
						animeManager.PlayLoop(CharaAnime.Sleeping);
						for (float t = 0.0f; t < UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime) && !RequestingAbort(); t += Time.deltaTime)
						{
							yield return null;
						}
						PlayAnimeAsync(CharaAnime.SleepEnd);
						yield return null;
					}
				}
				else
				{
					for (int i = 0; i < 6; i++)
					{
						PlayAnimeAsync(CharaAnime.Sing);
						yield return null;
					}
				}
				break;
		}
		// Clears the playing flag before walking back through the middle point to the entry point.
		playing = false;
		KeepGotoNoNormalize(middlePosition);
		yield return null;
		KeepGotoNoNormalize(fromPosition);
		yield return null;
	}
}
