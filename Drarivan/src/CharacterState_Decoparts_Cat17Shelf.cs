/*
 * Drives a character through one use of a Cat17Shelf decoration as a coroutine state.
 * DecopartsRoutine stores the routine and route parameters, runs the character to the entry point,
 * and then hands off to the box, book or cushion routine chosen by actionType. Each motion call is
 * followed by a yield return null before the next step. Route points are kept in the shelf's local
 * space and converted with TransformPoint at each use. OnFinished and OnDecopartsMoving both undo
 * what the routines may leave changed: a hidden shadow and a hidden head accessory.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Cat17Shelf : CharacterState_DecopartsBase
{
	/// <summary>
	/// The same object as decoparts, fetched as its Cat17Shelf component in DecopartsRoutine; it is
	/// null until then.
	/// </summary>
	private Cat17Shelf nyankoStatue;

	/// <summary>
	/// Null until DecopartsRoutine runs, so OnFinished checks it before calling Finish.
	/// </summary>
	private Cat17Shelf.RoutineParam routineParam;

	/// <summary>
	/// Local-space points read by index: BoxRoutine reads path[0] to path[9], while the book and
	/// cushion routines read only path[0] and path[1].
	/// </summary>
	private Cat17Shelf.RouteParam routeParam;

	public CharacterState_Decoparts_Cat17Shelf(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Cat17Shelf)
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();
		// Finish is skipped when the routine never started, since routineParam would then still be
		// null.
		if (decoparts && routineParam != null)
		{
			((Cat17Shelf)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
		}
		if (character && character.m_AccessoryManager)
		{
			// BoxRoutine hides the head accessory while the character crawls, so it is shown again
			// here in case the state ends mid-crawl.
			character.m_AccessoryManager.SetActiveParts(true, AccessoryPart.HEAD);
		}
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (decoparts)
		{
			// Resets the decoration's scale and rotation before the base moving logic runs; the
			// shadow and head accessory are restored as in OnFinished.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		if (character && character.m_AccessoryManager)
		{
			character.m_AccessoryManager.SetActiveParts(true, AccessoryPart.HEAD);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (Cat17Shelf.RoutineParam)param_;
		nyankoStatue = decoparts.GetComponent<Cat17Shelf>();
		routeParam = routineParam.routeParam;
		// The entry point is used as given, without TransformPoint, unlike the route points below.
		GotoRunningLinerNoNormalize(routineParam.entryPoint);
		yield return null;
		// An actionType outside these three cases ends the routine once the entry point is
		// reached.
		switch (routineParam.actionType)
		{
		case Cat17Shelf.ActionType.BOX:
			RunAsyncAndBlockedResume(BoxRoutine(routineParam, resumed));
			yield return null;
			break;
		case Cat17Shelf.ActionType.BOOK:
			RunAsyncAndBlockedResume(BookRoutine(routineParam, resumed));
			yield return null;
			break;
		case Cat17Shelf.ActionType.CUSHION:
			RunAsyncAndBlockedResume(CushionRoutine(routineParam, resumed));
			yield return null;
			break;
		}
	}

	/// <summary>
	/// 本のベッドを使う
	/// </summary>
	private IEnumerator BookRoutine(Cat17Shelf.RoutineParam param, bool resumed)
	{
		// path[0] is the floor spot and path[1] the bed: the character walks to the first, jumps
		// to the second, and at the end jumps back to the first.
		GotoWalkLinerNoNormalize(TransformPoint(routeParam.path[0]));
		yield return null;
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return null;
		PlayJumpMotionAsync(TransformPoint(routeParam.path[1]));
		yield return null;
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		HideShadow();
		// The sit target is 0.4 units below path[1] in local space, so the character sinks into
		// the bed; Situp later moves it back up to path[1].
		PlayAnimeAndMoveAsync(CharaAnime.Sit, TransformPoint(routeParam.path[1] - Vector3.up * 0.4f));
		yield return null;
		animeManager.PlayLoop(CharaAnime.Sit);
		// Sits for 10 to 15 seconds in all and plays SitShake every 1 to 2 seconds. For example,
		// with time 12 and timeWait 1.5, the first shake comes about 1.5 seconds in and timeWait
		// is drawn again.
		float timeWait = Random.Range(1f, 2f);
		float time = Random.Range(10f, 15f);
		while (time > 0f)
		{
			time -= Time.deltaTime;
			timeWait -= Time.deltaTime;
			if (timeWait <= 0f)
			{
				timeWait = Random.Range(1f, 2f);
				PlayAnimeAsync(CharaAnime.SitShake, 3);
				yield return null;
				animeManager.PlayLoop(CharaAnime.Sit);
			}
			yield return null;
		}
		PlayAnimeAndMoveAsync(CharaAnime.Situp, TransformPoint(routeParam.path[1]));
		yield return null;
		RestoreShadow();
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		PlayJumpMotionAsync(TransformPoint(routeParam.path[0]));
		yield return null;
	}

	/// <summary>
	/// Same steps and timing as BookRoutine; only the facing after the jump up differs, Right when
	/// the shelf is not turned and Left when it is.
	/// </summary>
	private IEnumerator CushionRoutine(Cat17Shelf.RoutineParam param, bool resumed)
	{
		GotoWalkLinerNoNormalize(TransformPoint(routeParam.path[0]));
		yield return null;
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return null;
		PlayJumpMotionAsync(TransformPoint(routeParam.path[1]));
		yield return null;
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		HideShadow();
		PlayAnimeAndMoveAsync(CharaAnime.Sit, TransformPoint(routeParam.path[1] - Vector3.up * 0.4f));
		yield return null;
		animeManager.PlayLoop(CharaAnime.Sit);
		float timeWait = Random.Range(1f, 2f);
		float time = Random.Range(10f, 15f);
		while (time > 0f)
		{
			time -= Time.deltaTime;
			timeWait -= Time.deltaTime;
			if (timeWait <= 0f)
			{
				timeWait = Random.Range(1f, 2f);
				PlayAnimeAsync(CharaAnime.SitShake, 3);
				yield return null;
				animeManager.PlayLoop(CharaAnime.Sit);
			}
			yield return null;
		}
		PlayAnimeAndMoveAsync(CharaAnime.Situp, TransformPoint(routeParam.path[1]));
		yield return null;
		RestoreShadow();
		if (!nyankoStatue.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		PlayJumpMotionAsync(TransformPoint(routeParam.path[0]));
		yield return null;
	}

	/// <summary>
	/// 箱のベッドを使う
	/// </summary>
	private IEnumerator BoxRoutine(Cat17Shelf.RoutineParam param, bool resumed)
	{
		// Walks three route points in turn before crawling; path must hold at least ten points for
		// this routine.
		GotoWalkLinerNoNormalize(TransformPoint(routeParam.path[0]));
		yield return null;
		GotoWalkLinerNoNormalize(TransformPoint(routeParam.path[1]));
		yield return null;
		GotoWalkLinerNoNormalize(TransformPoint(routeParam.path[2]));
		yield return null;
		if (character && character.m_AccessoryManager)
		{
			// The head accessory stays hidden while inside the box and is shown again before the
			// walk to path[9].
			character.m_AccessoryManager.SetActiveParts(false, AccessoryPart.HEAD);
		}
		PlayLoop(CharaAnime.CrawlFront);
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.CrawlFront, TransformPoint(routeParam.path[3]));
		yield return null;
		// max is the length in seconds of each slide between path[6] and path[5].
		float time = 0f;
		float max = 2f;
		Vector3 pos = Vector3.zero;
		bool bCrawl = false;
		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		PlayAnimeAndMoveAsync(CharaAnime.CrawlFront, TransformPoint(routeParam.path[4]));
		yield return null;
		PlayLoop(CharaAnime.CrawlFront);
		yield return null;
		while (true)
		{
			time += Time.deltaTime;
			// Clamping time to max makes the last frame land exactly on path[5]; at 1 second, time
			// / max is 0.5 and the character sits at the midpoint.
			if (time >= max)
			{
				time = max;
			}
			if (!bCrawl && time >= max * 0.4f)
			{
				bCrawl = true;
			}
			pos = Vector3.Lerp(routeParam.path[6], routeParam.path[5], time / max);
			SetPosition(TransformPoint(pos));
			if (time >= max)
			{
				break;
			}
			yield return null;
		}
		// Marks the shelf as waiting, registers this character, and then holds until the shelf
		// reports the wait is over. After a further 3 seconds the character is removed from the
		// list and slides back.
		nyankoStatue.SetShelfWait();
		nyankoStatue.AddCharaList(character);
		while (!nyankoStatue.CheckShelfWait())
		{
			yield return null;
		}
		time = 3f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		nyankoStatue.RemoveCharaList(character);
		time = 0f;
		while (true)
		{
			time += Time.deltaTime;
			if (time >= max)
			{
				time = max;
			}
			if (bCrawl && time >= max * 0.8f)
			{
				bCrawl = false;
			}
			// The reverse slide, from path[5] back to path[6], timed the same way as the slide in.
			pos = Vector3.Lerp(routeParam.path[5], routeParam.path[6], time / max);
			SetPosition(TransformPoint(pos));
			if (time >= max)
			{
				break;
			}
			yield return null;
		}
		PlayAnimeAndMoveAsync(CharaAnime.CrawlFront, TransformPoint(routeParam.path[7]), 0.01f);
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.CrawlFront, TransformPoint(routeParam.path[8]), 0.01f);
		yield return null;
		if (character && character.m_AccessoryManager)
		{
			character.m_AccessoryManager.SetActiveParts(true, AccessoryPart.HEAD);
		}
		GotoWalkLinerNoNormalize(TransformPoint(routeParam.path[9]));
		yield return null;
	}
}
