/*
 * A free state for a cat that watches a fishing point. It registers as a watcher, runs to the
 * nearest grid coord, then goes via the route point onto its exact spot and idles facing the
 * point's watch point. About once a second it may nap, less often while the point is fighting.
 * Outside callers drive a glad interrupt with StartGlad and EndGlad, and end the idle loop with
 * Abort. It then returns via the route to the start coord, running if an abort is requested and
 * walking otherwise, and unregisters in OnFinished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 釣りをしてる猫、なんか離れたとこで待機モーション取ってる。
// のんびりするしナデ可, たまにソワソワしたり寝たりして
public class CharacterState_WatchFishing : CharacterStateBase
{
	Character.DIRECTION defaultDirection;

	/// <summary>
	/// Param for Routine: position is the watching spot, route a point passed through on the way in
	/// and out, direction the facing restored after cheering.
	/// </summary>
	public class aj{
		public Vector3 position;
		public Vector3 route;
		public FishingPoint fishingPoint;
		public Character.DIRECTION direction;
	}

	FishingPoint fishingPoint;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_WatchFishing( Character chara, CharacterAnimeManager anime, object param, bool resume )
	: base( chara, anime, CharacterState.WatchFishing, CharacterStateType.Free ) {
		// An abort before arrival quits the state at once; after arrival it only ends the idle
		// loop.
		RegisterInterruptImmediateAction(_IsAbort, QuitCurrentState);
		RegisterInterrupt(_IsGlad, _Glad);
	}

	bool arrival = false;
	float sleepTimeCount = 0.0f;

	/// <summary>
	/// StartGlad sets these; _Glad reads and clears them as it begins.
	/// </summary>
	bool kickGlad = false; 	// 喜ばす
	bool superGlad = false;	// でんぐり返しなどするかどうか

	/// <summary>
	/// Set when a cheer has finished; a nap in progress checks it to stop early and skip SleepEnd.
	/// </summary>
	bool kickedGlad = false;	// 喜び状態キック
	bool endGlad = false;

	public override IEnumerator Routine(object param_, bool resumed)
	{
		aj param = (aj)param_;
		fishingPoint = param.fishingPoint;
		defaultDirection = param.direction;
		fishingPoint.RegisterWatcher(this);
		Vector2Int coord = MapController.sInstance.GetNearCoord(param.position);
		GotoRunning(coord);
		yield return null;

		// Skips the whole approach if an abort was requested during the first run.
		if (!RequestingAbort())
		{
			arrival = true;
			GotoRunningLiner(param.route, false, true);
			yield return null;
			
			GotoRunningLiner(param.position, false, true);
			yield return null;

			character.SetLeftOrRight(true);

			// 待機動作
			animeManager.PlayLoop(CharaAnime.Wait);

			sleepTimeCount = 0.0f;
			while(!abort && !RequestingAbort())
			{
				sleepTimeCount += Time.deltaTime;
				bool kickSleep = false;
				// Rolls once per elapsed second: a 2 in 10 chance to nap normally, 2 in 100 while
				// the point is fighting.
				if (sleepTimeCount > 1.0f)
				{
					if(fishingPoint != null)
						kickSleep = Random.Range(0, (fishingPoint.IsFighting() ? 100 : 10)) < 2;
					sleepTimeCount = 0.0f;
				}
				if (animeManager.CurrentAnime == CharaAnime.Wait && kickSleep)
				{
					character.SetLeftOrRight(kickSleep);
					yield return new WaitForSeconds(0.5f);
					PlayAnimeAsync(CharaAnime.SleepBegin);
					yield return null;

					if (!kickedGlad)
					{
						animeManager.PlayLoop(CharaAnime.Sleeping);

						float sleepTime = Random.Range(3.0f, 8.0f);
						while (sleepTime > 0.0f && !kickedGlad)
						{
							sleepTime -= Time.deltaTime;
							yield return null;
						}
					}

					if (!kickedGlad)
					{
						PlayAnimeAsync(CharaAnime.SleepEnd);
						yield return null;
					}
					// Cleared here so a cheer that ended during this nap does not cut short the
					// next one.
					kickedGlad = false;
					animeManager.PlayLoop(CharaAnime.Wait);
				}
				// 待機に移ったら向きを直す
				else
				{
					if(fishingPoint != null)
					{
						// Keeps the cat facing the watch point between naps and after a cheer.
						SetLookDirection(fishingPoint.GetWatchPoint());
					}
				}
				yield return null;
			}

			if (RequestingAbort())
			{
				GotoRunningLiner(param.route, false, true);
			}
			else
			{
				GotoWalkLiner(param.route);
			}
			yield return null;
		}

		// Returns to the grid coord it first ran to, completing the trip out.
		Vector3 p = GetPositionByCoord(coord);
		if (RequestingAbort())
		{
			GotoRunningLiner(p, false, true);
		}
		else
		{
			GotoWalkLiner(p);
		}
		yield return null;
	}

	bool _IsGlad() { return kickGlad; }

	/// <summary>
	/// Plain cheer loops GladMute until EndGlad; super cheer cycles drum left, drum right, turn and
	/// glad, checking endGlad after each step.
	/// </summary>
	IEnumerator _Glad()
	{
		// ことわりを入れておく
		bool super = superGlad;
		kickGlad = false;
		superGlad = false;
		endGlad = false;

		if (!super)
		{
			animeManager.PlayLoop(CharaAnime.GladMute);
			while (!endGlad)
				yield return null;
		}
		else
		{
			character.SetFront();
			while (!endGlad)
			{
				bool turn = Random.Range(0, 2) == 0;
				character.SetLeftOrRight(turn);
				PlayAnimeAsync(CharaAnime.DrumNoTool, 3);
				yield return null;
				if (endGlad)
					break;

				character.SetLeftOrRight(!turn);
				PlayAnimeAsync(CharaAnime.DrumNoTool, 3);
				yield return null;
				if (endGlad)
					break;

				PlayAnimeAsync(CharaAnime.Turn);
				yield return null;
				if (endGlad)
					break;

				PlayAnimeAsync(CharaAnime.GladMute);
				yield return null;
			}
		}
		animeManager.PlayLoop(CharaAnime.Wait);
		character.Direction = this.defaultDirection;
		// Restores the default facing and tells any nap in progress that a cheer has ended.
		kickedGlad = true;
	}

	public void EndGlad()
	{
		endGlad = true;
	}

	public void StartGlad(bool super)
	{
		kickGlad = true;
		superGlad = super;
	}

	public override void OnFinished()
	{
		if(fishingPoint != null)
		{
			fishingPoint.UnregisterWatcher(this);
		}
	}

	bool abort = false;
	public void Abort()
	{
		abort = true;
	}

	/// <summary>
	/// True only for an abort requested before the cat reached its spot.
	/// </summary>
	bool _IsAbort()
	{
		// 到着してないうちに中止命令？抜けさせてやれんで！
		return abort && !this.arrival;
	}
}
