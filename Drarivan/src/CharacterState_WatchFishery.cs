/*
 * A free state that lines cats up to watch the fishery, using an ai object passed as param. The
 * cat is placed at a cell beside the fishery entry, then runs through the entry, middle and action
 * points, which are offsets from a base point. It waits while the fishery is riding, cheers if
 * fishing then follows, and then runs back through the same points in reverse to the entry coord.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_WatchFishery : CharacterStateBase
{
	Character.DIRECTION defaultDirection;
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_WatchFishery( Character chara, CharacterAnimeManager anime, object param, bool resume )
	: base( chara, anime, CharacterState.WatchFishery, CharacterStateType.Free ) { }

	// 魚区が始まるまで猫どもが横に移動して並ぶ
	// 魚区が終わったら魚区エリアの入り口まで移動し、解散する

	CharacterState_WatchFishery.ai fishery;

	override public IEnumerator Routine(object param_, bool resumed)
	{
		fishery = (ai)param_;
		// Each cat's base is pushed 0.012 further in z per catIndex, e.g. cat 2 by 0.024, so cats
		// in the same row do not share a depth.
		Vector3 basePosition = FisheryManager.sInstance.transform.parent.position + fishery.offset + new Vector3(0.0f, 0.0f, 0.012f) * fishery.catIndex;
		Vector3 entryPosition = basePosition + fishery.entryPoint;
		List<Vector3> middlePosition = new List<Vector3>();
		foreach(var t in fishery.middlePoint)
		{
			middlePosition.Add(basePosition + t);
		}
		Vector3 actionPosition = basePosition + fishery.actionPoint;

		// ゴリ押しで猫の位置をつくよ！
		SetPosition(MapController.sInstance.GetPositionByCoord(FisheryManager.sInstance.m_EntryCoord + new Vector2Int(6, 0)));
		yield return null;

		GotoRunningLiner(entryPosition, true, false);
		yield return null;

		foreach(var t in middlePosition)
		{
			GotoRunningLiner(t, true, false);
			yield return null;
		}

		GotoRunningLiner(actionPosition, true, false);
		yield return null;

		animeManager.PlayLoop(CharaAnime.Wait);

		while (FisheryManager.sInstance.m_FisheryState == FisheryManager.FisheryState.RIDING)
		{
			yield return null;
		}

		// The cheer is played only if riding ended in the fishing state; any other state goes
		// straight to the return trip.
		if (FisheryManager.sInstance.m_FisheryState == FisheryManager.FisheryState.FISHING)
		{
			animeManager.PlayLoop(CharaAnime.GladMute2);
			WaitForSecond(5.2f);
			yield return null;

			animeManager.PlayLoop(CharaAnime.Wait);
			// Staggers departure by index: cat 0 waits 2.7 s and cat 3 waits 2.7 + 1.95 = 4.65 s.
			WaitForSecond(2.7f + 0.65f * fishery.catIndex);
			yield return null;
		}

		// Walks the middle points back in reverse order, retracing the way in.
		for (int i = middlePosition.Count - 1; i >= 0; --i)
		{
			GotoRunningLiner(middlePosition[i], true, false);
			yield return null;
		}

		GotoRunningLiner(entryPosition, true, false);
		yield return null;

		GotoRunning(FisheryManager.sInstance.m_EntryCoord);
		yield return null;
	}

	/// <summary>
	/// Route data for one cat; middlePoint is iterated directly, so it needs a list, which may be
	/// empty.
	/// </summary>
	public class ai
	{
		public Vector3 offset;
		public Vector3 entryPoint;
		public List<Vector3> middlePoint;
		public Vector3 actionPoint;
		public int catIndex;
	}
}
