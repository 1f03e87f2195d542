/*
 * Crawls a character through a toy tunnel. It visits each crawl path point and then the end point,
 * with the front or back crawl animation set by the parameter. Each leg's duration is its distance
 * divided by the character's crawl speed. The character's ForceTryUseDcopartsFrame is set to 3
 * when the crawl ends.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_ToyAirTunnel : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_ToyAirTunnel(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_ToyAirTunnel)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if(decoparts != null)
		{
			((ToyAirTunnel)decoparts).Finish();
		}
		RestoreShadow();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		ToyAirTunnel.RoutineParam routineParam = (ToyAirTunnel.RoutineParam)param_;

		Vector3[] path = routineParam.crawlPath;
		SetLookDirection(routineParam.endPoint);

		// An empty crawlPath skips straight to the final leg. For example, a 3 unit leg at
		// CrawlSpeed 1.5 is given 2 seconds.
		for(int crawlPointIndex = 0; crawlPointIndex < path.Length; ++crawlPointIndex)
		{
			Debug.Log("@@@Crawl Now");
			float length = (GetPosition() - path[crawlPointIndex]).magnitude;
			PlayLoopAnimeAndTransformAsync(routineParam.front == true ? CharaAnime.CrawlFront : CharaAnime.CrawlBack, path[crawlPointIndex], length / character.CrawlSpeed);
			yield return null;
		}

		Debug.Log("@@@Finish Now");
		// The final leg measures only x and y, through the Vector2 cast, while earlier legs use
		// full 3D distance.
		PlayLoopAnimeAndTransformAsync(routineParam.front == true ? CharaAnime.CrawlFront : CharaAnime.CrawlBack, routineParam.endPoint, ((Vector2)(routineParam.endPoint - GetPosition())).magnitude / character.CrawlSpeed);
		yield return null;
		character.ForceTryUseDcopartsFrame = 3;
	}
}
