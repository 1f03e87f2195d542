/*
 * Runs a character's visit to a post office decoration. Parameter index 3 takes the counter
 * routine: the character faces the building, shows a letter and reacts. Every other index walks in
 * along move points 0 to 3, opening the door on the way in. Inside it turns the light on and
 * closes the door, waits waitTime, then walks back out the same points to the entry point. Finish
 * and Reset receive the parameter's index.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_PostOffice : CharacterState_DecopartsBase
{
	private PostOffice m_deco;

	private CommonDeco.RoutineParam m_param;

	private Vector3 m_entryPos;

	public CharacterState_Decoparts_PostOffice(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_PostOffice)
	{
	}

	/// <summary>
	/// Besides resetting scale and rotation, Reset with the index undoes the door and light state
	/// this visit may have left.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (m_deco != null)
		{
			m_deco.transform.localScale = Vector3.one;
			m_deco.transform.localRotation = Quaternion.Euler(Vector3.zero);
			if (m_param != null)
			{
				m_deco.Reset(m_param.index);
			}
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	public override void OnFinished()
	{
		RestoreShadow();
		if (m_deco != null && m_param != null)
		{
			m_deco.Finish(m_param.index);
		}
		base.OnFinished();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_deco = decoparts.GetComponent<PostOffice>();
		m_param = (CommonDeco.RoutineParam)param_;
		// Index 3 hands the whole visit to OnPostAction and ends this routine without entering the
		// building.
		if (m_param.index == 3)
		{
			RunAsyncAndBlockedResume(OnPostAction());
			yield break;
		}
		GotoRunningLinerNoNormalize(m_param.movePoints[0], disableTapReaction: false, 0.8f);
		yield return null;
		if (m_deco.IsTurned())
		{
			character.SetLeft();
		}
		else
		{
			character.SetRight();
		}
		PlayLoop(CharaAnime.Wait);
		WaitForSecondWithRequestingAbort();
		yield return null;
		m_deco.OpenDoor();
		WaitForSecondWithRequestingAbort(0.5f);
		yield return null;
		// The indoor path needs at least four move points, movePoints[0] to movePoints[3].
		GotoRunningLinerNoNormalize(m_param.movePoints[1], disableTapReaction: false, 0.8f);
		yield return null;
		GotoRunningLinerNoNormalize(m_param.movePoints[2], disableTapReaction: false, 0.8f);
		yield return null;
		GotoRunningLinerNoNormalize(m_param.movePoints[3], disableTapReaction: false, 0.8f);
		yield return null;
		m_deco.SetLight(isEnable: true);
		m_deco.CloseDoor();
		PlayLoop(CharaAnime.Wait);
		WaitForSecondWithRequestingAbort(m_param.waitTime);
		yield return null;
		// Stepping back to point 2 before switching the light off and reopening the door keeps the
		// door closed while the character is inside.
		GotoRunningLinerNoNormalize(m_param.movePoints[2], disableTapReaction: false, 0.8f);
		yield return null;
		m_deco.SetLight(isEnable: false);
		m_deco.OpenDoor();
		GotoRunningLinerNoNormalize(m_param.movePoints[1], disableTapReaction: false, 0.8f);
		yield return null;
		GotoRunningLinerNoNormalize(m_param.movePoints[0], disableTapReaction: false, 0.8f);
		yield return null;
		GotoRunningLinerNoNormalize(m_param.entryPoint, disableTapReaction: false, 0.8f);
		yield return null;
		// The door closes only after the character is back at the entry point.
		m_deco.CloseDoor();
	}

	private IEnumerator OnPostAction()
	{
		GotoRunningLinerNoNormalize(m_param.movePoints[0], disableTapReaction: false, 0.8f);
		yield return null;
		character.SetBack();
		if (m_deco.IsTurned())
		{
			character.SetLeft();
		}
		else
		{
			character.SetRight();
		}
		PlayLoop(CharaAnime.Wait);
		WaitForSecondWithRequestingAbort();
		yield return null;
		// Random.Range with int bounds 0 and 2 returns 0 or 1, so pink and the other letter are
		// equally likely, and the choice also picks the glad animation.
		bool isPink = Random.Range(0, 2) == 0;
		RunAsyncAndBlockedResume(OnShowLetter(0.2f, 160f / 240f, isPink));
		yield return null;
		WaitForSecondWithRequestingAbort(0.2f);
		yield return null;
		PlayLoop(CharaAnime.Wait);
		WaitForSecondWithRequestingAbort(0.5f);
		yield return null;
		character.SetFront();
		PlayAnimeAsync(isPink ? CharaAnime.GladMess : CharaAnime.GladMess4, 3);
		yield return null;
		PlayLoop(CharaAnime.Wait);
		WaitForSecondWithRequestingAbort();
		yield return null;
		GotoRunningLinerNoNormalize(m_param.entryPoint, disableTapReaction: false, 0.8f);
		yield return null;
	}

	/// <summary>
	/// After one frame, plays PutTop once, waits waitTime, then shows the chosen letter for
	/// showTime seconds (160/240, about 0.67 s here) and hides it again.
	/// </summary>
	private IEnumerator OnShowLetter(float waitTime, float showTime, bool isPink)
	{
		yield return null;
		character.animeManager.Play(CharaAnime.PutTop, null);
		WaitForSecondWithRequestingAbort(waitTime);
		yield return null;
		m_deco.ShowLetter(isPink, isEnable: true);
		WaitForSecondWithRequestingAbort(showTime);
		yield return null;
		m_deco.ShowLetter(isPink, isEnable: false);
	}
}
