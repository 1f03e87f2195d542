/*
 * Makes a character post a letter at a posting decoration. It runs to the first move point and
 * faces the box, mirrored when turned. It shows a randomly pink or plain letter and reacts with
 * the matching glad animation, then leaves for the parameter's endPoint rather than returning to
 * its entry. OnFinished passes the parameter's index to Finish.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_PostPosting : CharacterState_DecopartsBase
{
	private PostPosting m_deco;

	private CommonDeco.RoutineParam m_param;

	private Vector3 m_entryPos;

	public CharacterState_Decoparts_PostPosting(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_PostPosting)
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
	/// m_param is null if the routine never ran, so Finish is called only once the parameter was
	/// read.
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
		m_deco = decoparts.GetComponent<PostPosting>();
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
		PlayLoop(CharaAnime.Wait);
		WaitForSecondWithRequestingAbort();
		yield return null;
		// Random.Range with int bounds 0 and 2 yields 0 or 1, giving an even split; the same flag
		// selects GladMess or GladMess4 later.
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
		GotoRunningLinerNoNormalize(m_param.endPoint);
		yield return null;
	}

	/// <summary>
	/// Plays PutTop once, waits waitTime, then shows the letter for showTime seconds, about 0.67 s
	/// as called, before hiding it.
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
