/*
 * Queues a traveler at the base point and shuffles it forward as its queue index changes. When its
 * number reaches the front, it jumps into the cannon and flies off. The character then either
 * switches to the absence state, if it is the player's own traveler, or is handed to the
 * controller for removal. The base point's queue is the shared state: every waiting traveler polls
 * it each frame, and DequeueLine after the flight lets the next one advance.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_TravelerReturnIsland : CharacterStateBase
{
	public class Parameter
	{
		public int no;

		public Vector2Int nearGrid;

		public Vector3 returnPos;
	}

	private Parameter m_param;

	public CharacterState_TravelerReturnIsland(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.TravelerReturnIsland, CharacterStateType.Work)
	{
		RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
		DefaultTapReaction = TapReactionContext.CreateImmediate(delegate
		{
		});
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		m_param = (Parameter)param;
		TravelerBasePoint basePoint = TravelerController.GetInstance().GetBasePoint();
		// Travelers that are not the player's first run to nearGrid; the player's own traveler
		// heads straight for its queue spot.
		if (!character.IsMyTraveler())
		{
			GotoRunning(m_param.nearGrid);
			yield return null;
		}
		Vector3 offset = Vector3.zero;
		int queueIndex = basePoint.GetQueueIndex(m_param.no);
		// Index 0 stands exactly at returnPos. For index 2 the offset is (0.5·2+2, −0.5·2, −0.2·2)
		// = (3, −1, −0.4).
		if (queueIndex > 0)
		{
			offset += new Vector3(0.5f * queueIndex + 2f, -0.5f * queueIndex, -0.2f * queueIndex);
		}
		GotoRunningLiner(m_param.returnPos + offset);
		yield return null;
		character.SetBack();
		character.SetLeft();
		PlayLoop(CharaAnime.Wait);
		yield return null;
		int lastQueueIndex = basePoint.GetQueueIndex(m_param.no);
		// Polls once per frame. It moves only when this traveler's index changes, recomputing the
		// offset with the same formula as above.
		while (m_param.no != basePoint.GetCurQueueLine())
		{
			if (lastQueueIndex != basePoint.GetQueueIndex(m_param.no))
			{
				lastQueueIndex = basePoint.GetQueueIndex(m_param.no);
				float no = lastQueueIndex;
				offset = new Vector3(0.5f * no + 2f, -0.5f * no, -0.2f * no);
				GotoRunningLiner(m_param.returnPos + offset);
				yield return null;
				PlayLoop(CharaAnime.Wait);
			}
			yield return null;
		}
		GotoRunningLiner(m_param.returnPos);
		yield return null;
		PlayLoop(CharaAnime.Wait);
		yield return null;
		// Jumps to a point beside returnPos, waits, then snaps a little further to sit in the
		// cannon at frame 0 of CrawlBack.
		Vector3 start = m_param.returnPos + new Vector3(-1.63f, 0.7f, 0f);
		PlayJumpMotionAsync(start, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		WaitAsync(1f);
		yield return null;
		start += new Vector3(-0.69f, 0.54f, 0f);
		SetPosition(start);
		basePoint.SetCannonState(true);
		animeManager.SetFrame(CharaAnime.CrawlBack, 0);
		yield return null;
		WaitAsync(1f, false);
		yield return null;
		basePoint.ShootCannon();
		Vector3 s = start;
		Vector3 e = start + new Vector3(-30f, 25f, 0f);
		float time = 2f;
		// The flight lasts 2 seconds of frame time, with rate falling from 1 to 0. Lerp(e, s,
		// rate) gives x equal to s.x at the start and e.x at the end, while y comes from the eased
		// Lerp. z stays at the start z until the last 0.1 seconds, then becomes 0.
		while (time > 0f)
		{
			float rate = time / 2f;
			Vector3 b = Vector3.Lerp(s, e, Util.EasingCubicIn(rate, 1f, 0f));
			float y = b.y;
			float x = Vector3.Lerp(e, s, rate).x;
			SetPosition(new Vector3(x, y, (!(time >= 0.1f)) ? 0f : s.z));
			time -= Time.deltaTime;
			yield return null;
		}
		// The queue is advanced only after the flight, so the next traveler's wait loop ends at
		// this point.
		basePoint.DequeueLine();
		basePoint.SetCannonState(false);
		if (character.IsMyTraveler())
		{
			CharacterState_MyTravelerAbsence.Parameter tempParam = new CharacterState_MyTravelerAbsence.Parameter();
			// The absence state receives a wait position offset far from where the flight ended.
			tempParam.waitPos = GetPosition() + new Vector3(-500f, 500f, 0f);
			ChangeState(CharacterState.MyTravelerAbsence, tempParam);
		}
		else
		{
			if (TravelerController.GetInstance() != null)
			{
				TravelerController.GetInstance().RequestRemove(character);
			}
			yield return null;
		}
	}
}
