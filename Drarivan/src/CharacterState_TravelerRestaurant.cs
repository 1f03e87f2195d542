/*
 * Runs a traveler through a cheering visit to a processing facility. It reads the facility's wait
 * list and runs to a grid cell, then moves onto an offset spot. If the first waiting item's time
 * coefficient is below 2, it raises the coefficient to 2, refreshes the facility's wait times and
 * shows a flash particle. It then plays a cheer loop and reports the action by web request before
 * running back. Each call that starts a move or an action is followed by a yield before the next
 * step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_TravelerRestaurant : CharacterStateBase
{
	public class Parameter
	{
		public ObjectManager shovelFactory;
	}

	private readonly Vector3 POS_OFFSET = new Vector3(0f, 0f, 30f);

	private ProcessingFacilityManager m_factory;

	public CharacterState_TravelerRestaurant(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.TravelerRestaurant, CharacterStateType.Work)
	{
		RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
		DefaultTapReaction = TapReactionContext.CreateImmediate(delegate
		{
		});
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		Parameter p = (Parameter)param;
		// SubParam may hold no traveler model; the web request further down is skipped in that
		// case.
		TravelerCharaModel sub = (TravelerCharaModel)character.SubParam.GetParam();
		m_factory = p.shovelFactory.GetComponent<ProcessingFacilityManager>();
		List<FacilityWaitItem> createList = m_factory.GetWaitItemList();
		Vector3 vector = MapController.I.GetPositionByCoord(10, 29);
		if (createList != null && createList.Count > 0)
		{
			GotoRunning(new Vector2Int(9, 29));
			yield return null;
			// Continues only when the first item is empty or its coefficient is below 2, since
			// `!(x >= 2f)` is true for any smaller value. For example, 1.5 passes, while 2 skips
			// the whole block, including the run back at the end.
			if (createList != null && createList.Count > 0 && (createList[0].item == ItemList.NONE || !(createList[0].timeCoefficient >= 2f)))
			{
				GotoRunningLiner(MapController.I.GetPositionByCoord(9, 29) + POS_OFFSET);
				yield return null;
				// An empty first item skips the cheer but still reaches the run back below.
				if (createList != null && createList.Count > 0 && createList[0].item != ItemList.NONE)
				{
					if (createList[0].timeCoefficient < 2f)
					{
						// Raising the coefficient to exactly 2 means a later visit for the same
						// item fails the check above and does nothing.
						createList[0].timeCoefficient = 2f;
						m_factory.UpdateWaitTimeList();
						GameObject flash = m_factory.CreateParticle("FlashParticle");
						flash.transform.localPosition = new Vector3(-1.1f, 2.69f, -5f);
						character.SetRight();
						character.SetFront();
						RunAsyncAndBlockedResume(CheerAction());
						yield return null;
						if (sub != null)
						{
							WebRequest.sInstance.ReqTravelerCare(sub.id, Drarivan.Models.UserTravelerActionTypeModel.CHEER_SHOVEL, delegate
							{
							}, delegate
							{
							});
						}
						// Particles are released only after the cheer and the request have been
						// started.
						m_factory.ReleaseAllParticle();
					}
				}
				GotoRunning(new Vector2Int(9, 29));
				yield return null;
			}
		}
	}

	/// <summary>
	/// Makes up to 20 passes, each playing one of four animations chosen by Random.Range(0, 4),
	/// which returns 0 to 3. The wait list is fetched again on every pass, so the loop stops early
	/// once the facility has nothing waiting.
	/// </summary>
	private IEnumerator CheerAction()
	{
		// A single WaitForSeconds instance is shared by every pass that holds the pose.
		WaitForSeconds sigWait = new WaitForSeconds(1f);
		int i = 0;
		while (i < 20)
		{
			List<FacilityWaitItem> waitList = m_factory.GetWaitItemList();
			if (waitList != null && waitList.Count > 0)
			{
				int act = Random.Range(0, 4);
				switch (act)
				{
				case 0:
					PlayAnimeAsync(CharaAnime.Glad, 2);
					break;
				case 1:
					PlayAnimeAsync(CharaAnime.Sing, 2);
					break;
				// Plays the reserve pose, holds the looping pose for one second, then plays the
				// reserve pose again.
				case 2:
					PlayAnimeAsync(CharaAnime.SigPoseReserve, false);
					yield return null;
					PlayLoop(CharaAnime.SigPose);
					yield return sigWait;
					PlayAnimeAsync(CharaAnime.SigPoseReserve, false);
					break;
				case 3:
					PlayAnimeAsync(CharaAnime.GachaMukHandclap, 2);
					break;
				}
				yield return null;
				i++;
				continue;
			}
			break;
		}
	}
}
