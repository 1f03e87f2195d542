/*
 * Makes a character check a mailbox. It runs to the first move point and faces the box, mirrored
 * when the decoration is turned, then opens it and reacts by letter type. It closes the box and
 * returns to the entry point. OnFinished passes the parameter's index to Finish.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_PostMailbox : CharacterState_DecopartsBase
{
	private PostMailbox m_deco;

	private CommonDeco.RoutineParam m_param;

	private Vector3 m_entryPos;

	public CharacterState_Decoparts_PostMailbox(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_PostMailbox)
	{
	}

	/// <summary>
	/// Resets the decoration's scale and rotation to identity before the base moving routine runs.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	/// <summary>
	/// m_param stays null until DecopartsRoutine runs, so Finish is skipped if the routine never
	/// started.
	/// </summary>
	public override void OnFinished()
	{
		RestoreShadow();
		if (decoparts != null && m_param != null)
		{
			m_deco.Finish(m_param.index);
		}
		base.OnFinished();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_deco = decoparts.GetComponent<PostMailbox>();
		m_param = (CommonDeco.RoutineParam)param_;
		GotoRunningLinerNoNormalize(m_param.movePoints[0]);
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
		PlayAnimeAsync(CharaAnime.PaintNonBlush);
		yield return null;
		PlayLoop(CharaAnime.Wait);
		m_deco.OpenMailBox();
		WaitForSecondWithRequestingAbort();
		yield return null;
		// The character turns to the front before reacting; a letter type other than 0, 1 or 2
		// matches no case and goes straight on to closing the box.
		character.SetFront();
		switch (m_deco.GetLetterType())
		{
		// Type 0 turns back to the box and waits 3 seconds; type 1 plays GladMute2; type 2 plays
		// FastTurn before GladMute2. Both then hold for half a second.
		case 0:
			character.SetBack();
			PlayLoop(CharaAnime.Wait);
			WaitForSecondWithRequestingAbort(3f);
			break;
		case 1:
			PlayAnimeAsync(CharaAnime.GladMute2, 2);
			yield return null;
			PlayLoop(CharaAnime.Wait);
			WaitForSecondWithRequestingAbort(0.5f);
			break;
		case 2:
			PlayAnimeAsync(CharaAnime.FastTurn, 3);
			yield return null;
			PlayAnimeAsync(CharaAnime.GladMute2, 2);
			yield return null;
			PlayLoop(CharaAnime.Wait);
			WaitForSecondWithRequestingAbort(0.5f);
			break;
		}
		yield return null;
		m_deco.CloseMailBox();
		PlayAnimeAsync(CharaAnime.PaintNonBlush);
		yield return null;
		PlayLoop(CharaAnime.Wait);
		WaitForSecondWithRequestingAbort();
		yield return null;
		GotoRunningLinerNoNormalize(m_param.entryPoint);
		yield return null;
	}
}
