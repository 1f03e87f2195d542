/*
 * Walks the character from the fishery entry through the configured route and jumps onto the boat
 * in use. While that boat is being repaired, the character wanders between repair points and
 * hammers at them. Afterwards it celebrates, retraces the boat points, jumps ashore, walks the
 * route in reverse and clears the fishery's working-cat flag. Route points are offsets from the
 * fishery's parent position, and boat points are offsets from the boat's transform. On resume the
 * walk-in is skipped and the loop starts at the landing point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_BoatRepair : CharacterStateBase
{
	private FisheryManager fishery;

	public CharacterState_BoatRepair(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.BoatRepair, CharacterStateType.Work)
	{
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		fishery = param as FisheryManager;
		FisheryBoat.RepairRouteParam boatParam = FisheryController.GetUsingBoatComponent().RepairRoute;
		Vector3 basePosition = fishery.transform.parent.position + fishery.m_BoatRouteParam.offset;
		Vector3 entryPosition = basePosition + fishery.m_BoatRouteParam.entryPoint;
		List<Vector3> middlePosition = new List<Vector3>();
		foreach (Vector3 position in fishery.m_BoatRouteParam.middlePoint)
		{
			middlePosition.Add(basePosition + position);
		}
		Vector3 lastPosition = basePosition + fishery.m_BoatRouteParam.lastPoint;
		Vector3 boatBasePosition = FisheryController.GetUsingBoatTransform().position + boatParam.boatOffset;
		Vector3 boatLandingPosition = boatBasePosition + boatParam.landingPoint;
		List<FisheryBoat.RepairPointData> boatActionPosition = new List<FisheryBoat.RepairPointData>();
		foreach (FisheryBoat.RepairPointData actionPoint in boatParam.actionPoint)
		{
			// New RepairPointData objects are built so the loop can rewrite Point as the boat
			// moves without touching boatParam.actionPoint.
			boatActionPosition.Add(new FisheryBoat.RepairPointData(boatBasePosition + actionPoint.Point, actionPoint.type, actionPoint.isStep));
		}
		float jumpMoveSpeed = boatParam.jumpMoveSpeed;
		if (!resumed)
		{
			SetPosition(MapController.sInstance.GetPositionByCoord(FisheryManager.sInstance.m_EntryCoord));
			yield return null;
			GotoRunningLiner(entryPosition, true);
			yield return null;
			foreach (Vector3 middle in middlePosition)
			{
				GotoRunningLiner(middle, true);
				yield return null;
			}
			GotoRunningLiner(lastPosition, true);
			yield return null;
			SetNormalizePosition(lastPosition);
			animeManager.SetActiveShadow(false);
			SetLookDirection(boatLandingPosition);
			PlayJumpMotionAsync(boatLandingPosition, jumpMoveSpeed, CharacterStateBase.DEFAULT_JUMP_HEIGHT);
			yield return null;
		}
		SetNormalizePosition(boatLandingPosition);
		// currentIndex -1 means no repair point has been reached yet, so the first step goes to
		// index 0. Both timer pairs start at zero, so the first pass picks a target at once.
		int currentIndex = -1;
		int nextIndex = 0;
		float diffTime = 0f;
		float actionTime = 0f;
		float diffCareTime = 0f;
		float careActionTime = 0f;
		while (FisheryManager.IsUsingBoatRepairing())
		{
			FisheryBoat bort = FisheryController.GetUsingBoatComponent();
			// While the boat is hidden the character is stopped and no timer advances.
			if (bort != null && !bort.visiable)
			{
				character.animeManager.Stop();
				yield return null;
				continue;
			}
			if (diffTime >= actionTime)
			{
				// A pick that lands on an ACTION point is replaced by the nearest non-ACTION
				// point, scanning forward when at or past currentIndex and backward otherwise. If
				// none exists that way, the ACTION point is kept.
				int actionIndex = Random.Range(0, boatActionPosition.Count);
				if (boatActionPosition[actionIndex].type == FisheryBoat.RepairPointData.TYPE.ACTION)
				{
					if (actionIndex >= currentIndex)
					{
						for (int i = actionIndex; i < boatActionPosition.Count; i++)
						{
							if (boatActionPosition[i].type != FisheryBoat.RepairPointData.TYPE.ACTION)
							{
								actionIndex = i;
								break;
							}
						}
					}
					else
					{
						for (int j = actionIndex; j >= 0; j--)
						{
							if (boatActionPosition[j].type != FisheryBoat.RepairPointData.TYPE.ACTION)
							{
								actionIndex = j;
								break;
							}
						}
					}
				}
				nextIndex = actionIndex;
				// The character stays at the new target for 10 to 30 seconds before choosing
				// again.
				actionTime = Random.Range(10f, 30f);
				diffTime = 0f;
				yield return null;
			}
			else if (currentIndex == nextIndex)
			{
				if (animeManager.CurrentAnime != CharaAnime.Hammer && animeManager.CurrentAnime != CharaAnime.FarmCare)
				{
					character.SetLeftOrRight();
					animeManager.PlayLoop(CharaAnime.Hammer);
				}
				// The target is recomputed from the boat's current transform every frame, so the
				// character stays on it if the boat moves.
				Vector3 _boatBasePosition = FisheryController.GetUsingBoatTransform().position + boatParam.boatOffset;
				boatActionPosition[currentIndex].Point = _boatBasePosition + boatParam.actionPoint[currentIndex].Point;
				SetPosition(boatActionPosition[currentIndex].Point);
				diffTime += Time.deltaTime;
			}
			else
			{
				// Moves one index per pass toward nextIndex. Stepping from an ACTION point onto a
				// neighbouring ACTION point marked isStep uses the no-direction run.
				if (currentIndex > nextIndex)
				{
					if (currentIndex < boatActionPosition.Count && currentIndex - 1 >= 0 && boatActionPosition[currentIndex].type == FisheryBoat.RepairPointData.TYPE.ACTION && boatActionPosition[currentIndex - 1].type == FisheryBoat.RepairPointData.TYPE.ACTION && boatActionPosition[currentIndex - 1].isStep)
					{
						currentIndex--;
						GotoRunningLinerNoDirection(boatActionPosition[currentIndex].Point, true, false, true);
					}
					else
					{
						currentIndex--;
						GotoRunningLiner(boatActionPosition[currentIndex].Point, true);
					}
				}
				else if (currentIndex >= 0 && currentIndex + 1 < boatActionPosition.Count && boatActionPosition[currentIndex].type == FisheryBoat.RepairPointData.TYPE.ACTION && boatActionPosition[currentIndex + 1].type == FisheryBoat.RepairPointData.TYPE.ACTION && boatActionPosition[currentIndex + 1].isStep)
				{
					currentIndex++;
					GotoRunningLinerNoDirection(boatActionPosition[currentIndex].Point, true, false, true);
				}
				else
				{
					currentIndex++;
					GotoRunningLiner(boatActionPosition[currentIndex].Point, true);
				}
				yield return null;
			}
			// Care cycle, taking careActionTime 7 as an example: FarmCare starts at 0 s, Hammer
			// resumes once diffCareTime passes 1 s at the target, and FarmCare comes again at 7 s.
			// FarmCare is not started when under a second of action time is left.
			if (diffCareTime >= careActionTime && animeManager.CurrentAnime == CharaAnime.Hammer)
			{
				if (currentIndex == nextIndex && actionTime - diffTime >= 1f)
				{
					diffCareTime = 0f;
					careActionTime = Random.Range(5f, 10f);
					animeManager.PlayLoop(CharaAnime.FarmCare);
					yield return null;
				}
			}
			else
			{
				if (currentIndex == nextIndex && animeManager.CurrentAnime != CharaAnime.Hammer && diffCareTime >= 1f)
				{
					animeManager.PlayLoop(CharaAnime.Hammer);
				}
				if (diffCareTime < careActionTime)
				{
					diffCareTime += Time.deltaTime;
				}
			}
			yield return null;
		}
		character.SetRight();
		character.SetFront();
		animeManager.PlayLoop(CharaAnime.Wait);
		WaitForSecond(0.1f);
		yield return null;
		animeManager.PlayLoop(CharaAnime.GladMute2);
		WaitForSecond(1f);
		yield return null;
		// Retraces from the current point down to index 0; if currentIndex is still -1, nothing is
		// walked.
		for (int pointIndex = currentIndex; pointIndex >= 0; pointIndex--)
		{
			GotoRunningLiner(boatActionPosition[pointIndex].Point, false, true);
			yield return null;
		}
		GotoRunningLiner(boatLandingPosition, true);
		yield return null;
		SetLookDirection(lastPosition);
		PlayJumpMotionAsync(lastPosition, jumpMoveSpeed, CharacterStateBase.DEFAULT_JUMP_HEIGHT);
		yield return null;
		// The shadow, hidden for the jump onto the boat, is shown again once back on land.
		animeManager.SetActiveShadow(true);
		GotoRunningLiner(lastPosition, false, true);
		yield return null;
		for (int k = middlePosition.Count - 1; k >= 0; k--)
		{
			GotoRunningLiner(middlePosition[k], false, true);
			yield return null;
		}
		GotoRunningLiner(entryPosition, false, true);
		yield return null;
		GotoRunning(FisheryManager.sInstance.m_EntryCoord, false);
		yield return null;
		// Cleared last, after the character has reached the entry coordinate.
		FisheryManager.sInstance.IsWorkingCat = false;
	}
}
