/*
 * Seats a character on a Halloween chair decoration and moves chair and character together while
 * seated. The character walks to the entry point, then to the middle point, and is lerped onto the
 * action point over actionTime. The decoration's MoveDeco and MoveCharacter are switched to false
 * while seated and back to true on the way out. After a random seated time the character slides
 * back to the middle point and walks to the entry. Reset applies the same restore, and
 * OnDecopartsMoving calls it, so moving the decoration mid-visit does not leave the chair
 * animating.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_HalloweenChairs : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_HalloweenChairs(Character chara, CharacterAnimeManager anime, object param, bool resume) 
		: base(chara, anime, CharacterState.Decoparts_HalloweenChairs)
	{

	}

	public override void OnFinished()
	{
		RestoreShadow();
		base.OnFinished();
		if(decoparts != null && m_Param != null)
		{
			((HalloweenChairs)decoparts).Finish(m_Param.useFlag);
		}
	}
	
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if(decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		Reset();
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	/// <summary>
	/// Restores the chair and character and kills the decoration's tweens, once the routine has
	/// filled both fields.
	/// </summary>
	private void Reset()
	{
		if(m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.MoveDeco(true);
			m_Decoparts.MoveCharacter(character, true);
            m_Decoparts.TweenKill();
		}
	}

	protected override IEnumerator DecopartsRoutine (object param_, bool resumed)
	{
		m_Param = (HalloweenChairs.RoutineParam)param_;
		m_Decoparts = decoparts.GetComponent<HalloweenChairs>();

		Vector3 fromPosition = m_Param.entryPoint;
		Vector3 toPosition = m_Param.actionPoint;
		Vector3 middlePosition = m_Param.middlePoint;

		KeepGotoNoNormalize(fromPosition);
		yield return null;

		float t = 0.0f;
		float time = m_Param.actionTime;
		float timer = UnityEngine.Random.Range(m_Param.minActionTime, m_Param.maxActionTime);
		playing = true;

		KeepGotoNoNormalize(middlePosition);
		yield return null;

		// Chooses the seated facing from where the character comes from. point is 0 when the entry
		// is left of the seat, and height is 2 when the entry is not below seat height plus 0.30.
		// For an entry at (1, 2) and a seat at (3, 1), 2 < 1.3 fails, so the facing is value 0 + 2
		// = 2.
		int point;
		if (fromPosition.x < toPosition.x)
		{
			point = 0;
		}
		else
		{
			point = 1;
		}
		int height;
		if (fromPosition.y < toPosition.y + 0.30f)
		{
			height = 0;
		}
		else
		{
			height = 2;
		}

		Character.DIRECTION sitDirection = (Character.DIRECTION)(point + height);
		character.Direction = sitDirection;

		animeManager.Play(CharaAnime.Sitdown2);

		// Slides from the middle point to the seat over actionTime. SetPosition after the loop
		// snaps the character exactly onto the seat, since the last frame may stop short of it.
		while(t < time)
		{
			t += Time.deltaTime;
			SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
			yield return null;
		}
		animeManager.PlayLoop(CharaAnime.Sit2);
		yield return null;

		SetPosition(toPosition);
		m_Decoparts.MoveDeco(false);
		m_Decoparts.MoveCharacter(character, false);
		yield return null;

		// The seated time was drawn between minActionTime and maxActionTime, and an abort request
		// can shorten it.
		WaitForSecondWithRequestingAbort(timer);
		yield return null;

		SetLookDirection(fromPosition);
		animeManager.Play(CharaAnime.Situp2);
		yield return null;
		SetLookDirection(fromPosition);

		t = 0.0f;
		while(t < time)
		{
			t += Time.deltaTime;
			SetPosition(Vector3.Lerp(toPosition, middlePosition, t / time));
			yield return null;
		}
		SetPosition(middlePosition);
		m_Decoparts.MoveDeco(true);
		m_Decoparts.MoveCharacter(character, true);
        m_Decoparts.TweenKill();
		yield return null;

		playing = false;
		GotoWalkLinerNoNormalize(fromPosition);
		yield return null;
	}
	
	HalloweenChairs.RoutineParam m_Param;
	HalloweenChairs m_Decoparts;
}
