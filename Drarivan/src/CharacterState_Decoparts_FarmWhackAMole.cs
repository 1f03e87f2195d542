/*
 * Runs one character through a farm whack-a-mole game. It starts the game, then repeatedly picks a
 * mole, walks an A* path over `param.pathNodes` to a node near that mole, stomps it and jumps
 * back. When the game ends it walks back to node 0, completes the game, waits for the score,
 * reacts to it and runs to the entry point. `startIdx` carries the character's current node from
 * one target to the next, and `basePos` turns node-local positions into positions relative to the
 * decoration's parent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_FarmWhackAMole : CharacterState_DecopartsBase
{
	private FarmWhackAMole m_deco;

	/// <summary>
	/// Decoration local position plus `param.entryPoint`. It is set at the start of the routine and
	/// is the final run target after the score reaction.
	/// </summary>
	private Vector3 m_entryPos;

	public CharacterState_Decoparts_FarmWhackAMole(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_FarmWhackAMole)
	{
	}

	/// <summary>
	/// Runs the base moving routine, then clears `playing` and turns the character's shadow back
	/// on.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		playing = false;
		animeManager.SetActiveShadow(true);
		yield return null;
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null)
		{
			((FarmWhackAMole)decoparts).Finish();
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_deco = decoparts.GetComponent<FarmWhackAMole>();
		FarmWhackAMole.RoutineParam param = (FarmWhackAMole.RoutineParam)param_;
		Vector3 basePos = m_deco.transform.localPosition;
		m_entryPos = basePos + param.entryPoint;
		character.SetFront();
		character.SetLeftOrRight(m_deco.IsTurned());
		PlayLoop(CharaAnime.Wait);
		yield return null;
		m_deco.RequestStartGame();
		while (!m_deco.IsGamePlaying())
		{
			yield return null;
		}
		// Index of the path node the character stands on. Every A* search starts here, and the
		// closing search returns from here to node 0.
		int startIdx = 0;
		while (m_deco.IsGamePlaying())
		{
			List<FarmMoleBase> targets = m_deco.GetMoles();
			List<FarmBigMole> bigMoles = m_deco.GetBigMoles();
			// Waits a frame when there is no normal mole and no big mole in its wait state.
			if ((targets == null || targets.Count <= 0) && (bigMoles == null || bigMoles.Count <= 0 || !bigMoles[0].IsWait()))
			{
				yield return null;
				continue;
			}
			int idx = 0;
			// Nearest-mole choice runs only when there are two or more moles and no waiting big
			// mole; otherwise `idx` stays 0. The `i == 0` case seeds `distance` with the first
			// mole. For distances 3, 1, 2 the result is `idx` 1.
			if (targets != null && targets.Count >= 2 && (bigMoles == null || bigMoles.Count <= 0 || !bigMoles[0].IsWait()))
			{
				float distance = 0f;
				for (int i = 0; i < targets.Count; i++)
				{
					float moleDistance = Vector3.Distance(targets[i].transform.position, GetGlobalPos());
					if ((idx == 0 && i == 0) || moleDistance < distance)
					{
						idx = i;
						distance = moleDistance;
					}
				}
			}
			FarmMoleBase targetMole;
			// A waiting big mole always takes priority over normal moles.
			if (bigMoles != null && bigMoles.Count >= 1 && bigMoles[0].IsWait())
			{
				targetMole = bigMoles[0];
			}
			else
			{
				targetMole = targets[idx];
			}
			List<int> targetNodes = targetMole.GetNearNodeIndex();
			// With no reachable node the loop waits one frame and then retries.
			if (targetNodes == null || targetNodes.Count <= 0)
			{
				Debug.LogError(string.Empty);
				yield return null;
				continue;
			}
			// Searches to each near node and keeps the cheapest; on equal cost the earlier node
			// wins. The path for the chosen node is then searched once more.
			SearchPathUtil.Result firstResult = SearchPathUtil.SearchPath_AStar(param.pathNodes, startIdx, targetNodes[0]);
			float cost = firstResult.cost;
			int endIdx = targetNodes[0];
			for (int nodeIndex = 1; nodeIndex < targetNodes.Count; nodeIndex++)
			{
				SearchPathUtil.Result candidate = SearchPathUtil.SearchPath_AStar(param.pathNodes, startIdx, targetNodes[nodeIndex]);
				if (candidate.cost < cost)
				{
					cost = candidate.cost;
					endIdx = targetNodes[nodeIndex];
				}
			}
			SearchPathUtil.Result bestResult = SearchPathUtil.SearchPath_AStar(param.pathNodes, startIdx, endIdx);
			foreach (TransNode p in bestResult.path)
			{
				// Run speed is 0.55 times the decoration's move speed. At each node there is a
				// `GetTumbleProb()` percent chance of a tumble, so a value of 5 gives 5 in 100.
				GotoRunningLinerNoNormalize(p.transform.localPosition + basePos, false, 0.55f * m_deco.GetMoveSpeed());
				yield return null;
				if (Random.Range(0, 100) < m_deco.GetTumbleProb())
				{
					PlayAnimeAsync(CharaAnime.Tumble);
					yield return null;
				}
			}
			// Updated even if the mole has gone, so the next search starts from where the
			// character now stands.
			startIdx = endIdx;
			// A mole that is no longer out is skipped without a stomp, and a new target is chosen.
			if (!targetMole.IsAppear())
			{
				continue;
			}
			targetMole.PreDamage();
			Vector3 returnPos = GetPosition();
			// Normal moles are stomped once at this offset, mirrored by `RevisionTurn`. Big moles
			// take five stomps at their tread position with no offset.
			Vector3 treadOffset = m_deco.RevisionTurn(new Vector3(-0.3f, 1.2f, -0.1f));
			SetLookDirection(targetMole.transform.localPosition + basePos);
			int loopCnt = 1;
			if (targetMole is FarmBigMole)
			{
				loopCnt = 5;
				treadOffset = Vector3.zero;
			}
			Vector3 jumpPos = targetMole.GetTreadPos() + basePos + treadOffset;
			for (int stomp = 0; stomp < loopCnt; stomp++)
			{
				if (stomp > 0)
				{
					character.SetFront();
				}
				else
				{
					// Only the first jump sets facing from the target's position; the later
					// big-mole jumps just face front.
					character.SetFrontOrBack(GetPosition().y >= jumpPos.y - 0.5f);
					character.SetLeftOrRight(GetPosition().x >= jumpPos.x);
				}
				// The landing callback plays the tread sound and damages the mole, once per jump.
				PlayJumpMotionAsync(jumpPos, 10.8f, 1.7f, delegate
				{
					EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.TREAD);
					targetMole.Damage();
				});
				yield return null;
			}
			// After one stomp the character flips both axes to face back the way it came. After a
			// big-mole series it is already facing front, so only left and right are flipped.
			if (loopCnt <= 1)
			{
				character.FlipFB();
			}
			character.FlipLR();
			PlayJumpMotionAsync(returnPos, 10.8f, 1.7f);
			yield return null;
			PlayLoop(CharaAnime.Wait);
			// Pauses a random 0.01 to 0.3 seconds before choosing the next target.
			yield return new WaitForSeconds(Random.Range(0.01f, 0.3f));
		}
		SearchPathUtil.Result ret = SearchPathUtil.SearchPath_AStar(param.pathNodes, startIdx, 0);
		foreach (TransNode node in ret.path)
		{
			GotoRunningLinerNoNormalize(node.transform.localPosition + basePos, false, 0.8f);
			yield return null;
		}
		m_deco.CompleteGame();
		character.SetFront();
		character.SetLeftOrRight(m_deco.IsTurned());
		PlayLoop(CharaAnime.Wait);
		yield return null;
		// Blocks until the decoration has a score to report.
		while (m_deco.IsWaitScore())
		{
			yield return null;
		}
		int score = m_deco.GetScore();
		// A score under 10 gives Angry and 10 to 19 gives three Glad plays. At 20 or more it drums
		// to both sides, turns and celebrates; a score of 15, for example, gives Glad three times.
		if (score < 10)
		{
			PlayAnimeAsync(CharaAnime.Angry);
			yield return null;
		}
		else if (score < 20)
		{
			for (int gladPlay = 0; gladPlay < 3; gladPlay++)
			{
				PlayAnimeAsync(CharaAnime.Glad);
				yield return null;
			}
		}
		else
		{
			bool turn = Random.Range(0, 2) == 0;
			character.SetLeftOrRight(turn);
			PlayAnimeAsync(CharaAnime.FastDrumNoTool, 1);
			yield return null;
			character.SetLeftOrRight(!turn);
			PlayAnimeAsync(CharaAnime.FastDrumNoTool, 1);
			yield return null;
			PlayAnimeAsync(CharaAnime.FastTurn, 3);
			yield return null;
			PlayAnimeAsync(CharaAnime.GladMute);
			yield return null;
		}
		GotoRunningLinerNoNormalize(m_entryPos, false, 0.55f);
		yield return null;
	}
}
