/*
 * Drives a character through a cafe visit in one of two modes set by the routine param. Eat mode
 * sits down, plays an eating sequence with matching food animations, and walks off straight from
 * the seat. Sleep mode sits, dozes while the ice melts in stages, gets up angry and leaves.
 * DecopartsRoutine resolves every param point against the cafe's local position once, and the
 * helper coroutines read those cached fields. OnDecopartsMoving and OnFinished both turn the
 * shadow back on and hide the food at m_Index, so an interrupted visit leaves no food showing.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_JapaneseCafe : CharacterState_DecopartsBase
{
	private JapaneseCafe								m_cafe;
	private JapaneseCafe.RoutineParam					m_Param;
	/// <summary>
	/// Cafe local position taken when the routine starts; the param's entry, seat, food and sit-up
	/// points are offsets added to it.
	/// </summary>
	private Vector3										m_BasePos;
	private Vector3										m_EntryPos;
	private Vector3										m_ActionPos;
	/// <summary>
	/// Point on the line from entry to seat where the sit-down slide begins; it is derived by the
	/// Lerp in DecopartsRoutine.
	/// </summary>
	private Vector3										m_ActionStartPos;
	private int											m_Index;
	private bool										isEatMode;
	private Vector3										m_foodPosition;
	private Vector3										m_sitUpPos;
	private float										time;
	private	float										timer = 1f;

	public CharacterState_Decoparts_JapaneseCafe(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_JapaneseCafe)
	{
	}

	/// <summary>
	/// When the cafe is moved, the base handling runs first, then the visit's visual state is
	/// cleared: playing off, shadow on, and this seat's food hidden.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);

		playing = false;
		animeManager.SetActiveShadow(true);

		if (m_cafe != null)
			m_cafe.HideFood(m_Index);

		yield return null;
	}

	public override void OnFinished()
	{
		base.OnFinished();
		animeManager.SetActiveShadow(true);
		// Finish needs the param's use mask, so it is skipped if the routine never started, but
		// the food at m_Index is still hidden whenever the cafe is known.
		if (m_cafe != null)
		{
			if (m_Param != null)
				m_cafe.Finish(m_Param.useMask);

			m_cafe.HideFood(m_Index);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_cafe = (JapaneseCafe)decoparts;
		m_Param = (JapaneseCafe.RoutineParam)param_;
		m_BasePos = m_cafe.CacheTrans.localPosition;
		m_EntryPos = m_BasePos + m_Param.entryPoint;
		m_ActionPos = m_BasePos + m_Param.sitPoint;
		// Example: with sitStartTiming 0.25 the character walks a quarter of the way from entry to
		// seat, then slides the rest during the sit-down animation.
		m_ActionStartPos = Vector3.Lerp(m_EntryPos, m_ActionPos, m_Param.sitStartTiming);
		m_Index = m_Param.index;
		isEatMode = m_Param.isEatMode;
		m_foodPosition = m_BasePos + m_Param.foodPosition;
		m_sitUpPos = m_BasePos + m_Param.actionPoint;

		KeepGotoNoNormalize(m_ActionStartPos);
		yield return null;

		SetDirection(false);
		// The shadow stays off from the sit-down until the character leaves the seat.
		animeManager.SetActiveShadow(false);

		playing = true;

		// Sit down
		RunAsyncAndBlockedResume(_SitDownToPos(), null);
		yield return null;

		RunAsyncAndBlockedResume(_MainAction(), null);
		yield return null;
		// Eat mode skips the sit-up and walks to the entry straight from the seat; sleep mode has
		// already moved to the sit-up point inside _OverSleep.
		if (!isEatMode)
		{
			// Sit up
			RunAsyncAndBlockedResume(_SitUpToPos(), null);
			yield return null;
		}
		playing = false;
		animeManager.SetActiveShadow(true);

		GotoWalkLinerNoNormalize(m_EntryPos);
		yield return null;
	}

	/// <summary>
	/// Slides from m_ActionStartPos to the seat over m_Param.sitTime seconds while Sitdown plays.
	/// Vector3.Lerp clamps its factor, so an overshooting last frame still lands on the seat. The
	/// final SetPosition also covers a sitTime of zero, where the loop never runs. With sitTime 0.5
	/// and frames of about 1/60 s, the slide takes about 30 frames.
	/// </summary>
	private IEnumerator _SitDownToPos()
	{
		animeManager.Play(CharaAnime.Sitdown);
		float total = 0f;
		float limit = m_Param.sitTime;
		while (total < limit)
		{
			total += Time.deltaTime;
			SetPosition(Vector3.Lerp(m_ActionStartPos, m_ActionPos, total / limit));
			yield return null;
		}
		SetPosition(m_ActionPos);
		yield return null;
	}

	private IEnumerator _MainAction()
	{
		if (isEatMode)
		{
			RunAsyncAndBlockedResume(_EatIce(), null);
			yield return null;
		}
		else
		{
			RunAsyncAndBlockedResume(_OverSleep(), null);
			yield return null;
		}
	}

	/// <summary>
	/// Plays one eating sequence. Each bite starts the food object's animation at the given stage
	/// alongside the character's own. Then come EatEnd, a one-second sit and at least
	/// minSittingTime of sitting, and finally all food vanishes. The loop is entered only if no
	/// abort is pending, and it always breaks after one pass.
	/// </summary>
	private IEnumerator _EatIce()
	{
		while (!RequestingAbort())
		{
			WaitForSecond(2f);
			yield return null;

			// eat 1
			m_cafe.PlayFoodAnime(m_Index, 0, CharaAnime.EatBegin);
			PlayAnimeAsync(CharaAnime.EatBegin);
			yield return null;
			m_cafe.PlayFoodAnime(m_Index, 0, CharaAnime.EatWait);
			PlayLoop(CharaAnime.EatWait);
			yield return null;

			WaitForSecond(Random.Range(1f, 3f));
			yield return null;

			// eat 2
			m_cafe.PlayFoodAnime(m_Index, 1, CharaAnime.EatMiddle);
			PlayAnimeAsync(CharaAnime.EatMiddle);
			yield return null;
			PlayLoop(CharaAnime.EatWait);
			yield return null;

			WaitForSecond(Random.Range(1f, 3f));
			yield return null;

			// eat 3
			m_cafe.PlayFoodAnime(m_Index, 1, CharaAnime.EatMiddle);
			PlayAnimeAsync(CharaAnime.EatMiddle);
			yield return null;
			PlayLoop(CharaAnime.EatWait);
			yield return null;

			WaitForSecond(Random.Range(1f, 3f));
			yield return null;

			// eat 4
			m_cafe.PlayFoodAnime(m_Index, 2, CharaAnime.EatMiddle);
			PlayAnimeAsync(CharaAnime.EatMiddle);
			yield return null;
			m_cafe.PlayFoodAnime(m_Index, 2, CharaAnime.Wait);
			PlayLoop(CharaAnime.EatWait);
			yield return null;

			WaitForSecond(Random.Range(1f, 3f));
			yield return null;

			// eat 5
			PlayAnimeAsync(CharaAnime.EatEnd);
			yield return null;

			// eating end
			m_cafe.EatEnd(m_Index);

			// sit anime
			PlayLoop(CharaAnime.Sit);
			yield return null;

			WaitForSecond(1f);
			yield return null;

			// min sitting time
			WaitForSecondWithRequestingAbort(m_Param.minSittingTime);
			yield return null;

			// eat end
			m_cafe.VanishFoodAll(m_Index);
			break;
		}
		yield return null;
	}

	/// <summary>
	/// The character is lifted 0.4 up and shifted 0.2 sideways, with the side mirrored by IsTurned.
	/// The reverse offsets after SleepEnd put it back, so the net move is zero. Sleeping starts,
	/// and each of the three ice-melting stages follows a 5-second wait. Then the character sits
	/// up, looks at the food if there is any, turns front, gets angry, and the ice plate vanishes.
	/// </summary>
	private IEnumerator _OverSleep()
	{
		PlayAnimeAsync(CharaAnime.SleepBegin);
		SetLookDirection(m_EntryPos);

		if (m_cafe.IsTurned())
			character.Direction = Character.DIRECTION.Left;
		else
			character.Direction = Character.DIRECTION.Right;

		Vector3 now = GetPosition();
		now.y += 0.4f;

		if (!m_cafe.IsTurned())
			now.x += 0.2f;
		else
			now.x -= 0.2f;

		SetPosition(now);
		yield return null; // pc sleeping

		animeManager.PlayLoop(CharaAnime.Sleeping, false);
		WaitForSecond(5f);
		yield return null;

		m_cafe.MeltingIceAnimation(m_Index, 1);
		WaitForSecond(5f);
		yield return null;

		m_cafe.MeltingIceAnimation(m_Index, 2);
		WaitForSecond(5f);
		yield return null;

		m_cafe.MeltingIceAnimation(m_Index, 3);
		WaitForSecond(5f);
		yield return null;

		PlayAnimeAsync(CharaAnime.SleepEnd);
		WaitForSecond(animeManager.GetAnimeLength(CharaAnime.SleepEnd));
		yield return null;

		now = GetPosition();
		now.y -= 0.4f;

		if (!m_cafe.IsTurned())
			now.x -= 0.2f;
		else
			now.x += 0.2f;

		SetPosition(now);
		animeManager.PlayLoop(CharaAnime.Sit2, false);
		WaitForSecond(2f);
		yield return null; // show ice

		animeManager.Play(CharaAnime.Situp);
		// Moves from the seat to the sit-up point over sitTime seconds while Situp plays; the wait
		// uses the animation's own length.
		RunAsyncAndBlockedResume(_GoToPos(m_sitUpPos), null);
		WaitForSecond(animeManager.GetAnimeLength(CharaAnime.Situp));
		yield return null; // sit up

		animeManager.PlayLoop(CharaAnime.Wait, false);
		WaitForSecond(Random.Range(1f, 4f));
		yield return null; // wait

		// look at food
		JapaneseCafe.FoodObject food = m_cafe.GetFoodObject(m_Index);
		if (food != null)
		{
			SetLookDirection(m_foodPosition);
		}

		// foods wait
		PlayLoop(CharaAnime.Wait);
		WaitForSecond(Random.Range(2f, 5f));
		yield return null;

		character.SetFront();
		WaitForSecond(0.5f);
		yield return null;
		PlayAnimeAsync(CharaAnime.Angry);
		yield return null; // angry

		// wait
		PlayLoop(CharaAnime.Wait);
		WaitForSecond(0.5f);
		yield return null;

		// icePlate vanish
		m_cafe.VanishFoodAll(m_Index);
		yield return null;
	}

	private IEnumerator _SitUpToPos()
	{
		animeManager.Play(CharaAnime.Situp);
		_GoToPos(m_ActionStartPos);
		yield return null;
	}

	/// <summary>
	/// Interpolates from the seat position, not from the current one, to point over m_Param.sitTime
	/// seconds, then snaps exactly onto point.
	/// </summary>
	private IEnumerator _GoToPos(Vector3 point)
	{
		float total = 0f;
		float limit = m_Param.sitTime;
		while (total < limit)
		{
			total += Time.deltaTime;
			SetPosition(Vector3.Lerp(m_ActionPos, point, total / limit));
			yield return null;
		}
		SetPosition(point);
		yield return null;
	}
}
