/*
 * Bounces a character on a CloudHouse cushion. DecopartsRoutine plays the deco's tap animation,
 * hides the character's shadow, jumps along a Bezier arc from the entry point onto the action
 * point and sits. It then runs three to five _Jump bounces before jumping back along the mirrored
 * arc and walking to the entry point. The bounces share positionY and velocity as fields, reset
 * once before the first bounce, so each bounce continues from where the previous one stopped. The
 * deco's Param1 to Param6 set gravity, spring strengths and squash, and OnFinished also calls
 * FinishRiding after restoring the shadow.
 */
using UnityEngine;

public class CharacterState_Decoparts_RideCloudHouse : CharacterState_DecopartsBase
{
	private const string SHADOW_NAME = "Shadow";

	private CloudHouse m_Deco;

	private CloudHouse.RoutineParam m_Param;

	private Vector3 m_BasePos = Vector3.zero;

	private Vector3 m_EntryPos;

	private Vector3 m_ActionPos;

	private Vector3 m_SitPos;

	private Vector3 basePositon = Vector3.zero;

	private Vector3 shadowLocalPosition;

	private Transform shadow;

	private float velocity;

	private float positionY;

	public CharacterState_Decoparts_RideCloudHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_RideCloudHouse)
	{
	}

	protected override System.Collections.IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		playing = false;
		yield return null;
	}

	public override void OnFinished()
	{
		base.OnFinished();
		animeManager.SetActiveShadow(true);
		RestoreShadow();
		if (m_Deco != null)
		{
			m_Deco.FinishRiding();
		}
	}

	protected override System.Collections.IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Deco = (CloudHouse)decoparts;
		m_Param = (CloudHouse.RoutineParam)param_;
		m_BasePos = decoparts.transform.localPosition;
		// The entry, action and sit points are offsets from the decoration's local position.
		m_EntryPos = m_BasePos + m_Param.entryPoint;
		m_ActionPos = m_BasePos + m_Param.stepPoint;
		m_SitPos = m_BasePos + m_Param.sitPoint;
		// The character needs a child named Shadow; if Find returns null, the next line throws.
		shadow = character.transform.Find("Shadow");
		shadowLocalPosition = shadow.localPosition;
		SetDirection(false);
		RunAsyncAndBlockedResume(_FirstStayAnimation(m_Param.stayAnimTime), null);
		animeManager.PlayLoop(CharaAnime.Wait);
		yield return null;
		WaitForSecond(0.5f);
		yield return null;
		animeManager.SetActiveShadow(false);
		playing = true;
		RunAsyncAndBlockedResume(_JumpTo(), null);
		yield return null;
		basePositon = GetPosition();
		positionY = 0f;
		velocity = 0f;
		// Integer Random.Range excludes 6, giving 3, 4 or 5 bounces.
		int jumpCount = Random.Range(3, 6);
		while (jumpCount > 0 && !RequestingAbort())
		{
			RunAsyncAndBlockedResume(_Jump(), null);
			yield return null;
			jumpCount--;
		}
		RunAsyncAndBlockedResume(_JumpFrom(), null);
		yield return null;
		playing = false;
		animeManager.SetActiveShadow(true);
		GotoWalkLinerNoNormalize(m_EntryPos);
		yield return null;
	}

	private System.Collections.IEnumerator _JumpTo()
	{
		// The control point sits at the midpoint raised by twice JumpVector, which gives an arc
		// between the two points.
		Bezier2 bezier = new Bezier2(m_EntryPos, (m_EntryPos + m_ActionPos) * 0.5f + Character.JumpVector * 2f, m_ActionPos);
		if (m_Deco.IsTurned())
		{
			Character chara = character;
			int leftRightBit;
			if (!(m_EntryPos.x > m_ActionPos.x))
			{
				leftRightBit = 1;
			}
			else
			{
				leftRightBit = 0;
			}
			// Bit 0 and bit 1 of DIRECTION come from the x comparison. For example, when turned,
			// entry x 1 and action x 3 give bit 0 = 1 and bit 1 = 0, so the value is 1; when not
			// turned, the same points give 3.
			chara.Direction = (Character.DIRECTION)(leftRightBit | (((m_EntryPos.x > m_ActionPos.x) ? 1 : 0) << 1));
		}
		else
		{
			character.Direction = (Character.DIRECTION)(((m_EntryPos.x < m_ActionPos.x) ? 1 : 0) | (((m_EntryPos.x < m_ActionPos.x) ? 1 : 0) << 1));
		}
		PlayAnimeAsync(CharaAnime.Jump1);
		yield return null;
		if (m_Deco.IsTurned())
		{
			Character chara = character;
			int leftRightBit;
			if (!(m_EntryPos.x > m_ActionPos.x))
			{
				leftRightBit = 1;
			}
			else
			{
				leftRightBit = 0;
			}
			chara.Direction = (Character.DIRECTION)(leftRightBit | (((m_EntryPos.x > m_ActionPos.x) ? 1 : 0) << 1));
		}
		else
		{
			character.Direction = (Character.DIRECTION)(((m_EntryPos.x < m_ActionPos.x) ? 1 : 0) | (((m_EntryPos.x < m_ActionPos.x) ? 1 : 0) << 1));
		}
		animeManager.Play(CharaAnime.Jump2, null);
		float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
		float now = 0f;
		// Sampling stops before t reaches 1, so the line after the loop places the character
		// exactly at the end point.
		while (now < limit)
		{
			SetPosition(bezier.GetPointAtTime(now / limit));
			now += Time.deltaTime;
			yield return null;
		}
		PlayAnimeAsync(CharaAnime.Wait);
		SetPosition(bezier.GetPointAtTime(1f));
		yield return null;
		SetDirection(true);
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, m_SitPos, -1f);
		WaitForSecond(0.3f);
		yield return null;
	}

	private System.Collections.IEnumerator _JumpFrom()
	{
		// The character is snapped back to the action point, because the last bounce leaves it
		// offset by positionY.
		SetPosition(m_ActionPos);
		Bezier2 bezier = new Bezier2(m_ActionPos, (m_ActionPos + m_EntryPos) * 0.5f + Character.JumpVector * 2f, m_EntryPos);
		if (m_Deco.IsTurned())
		{
			character.Direction = (Character.DIRECTION)(((m_EntryPos.x > m_ActionPos.x) ? 1 : 0) | (((!(m_EntryPos.x > m_ActionPos.x)) ? 1 : 0) << 1));
		}
		else
		{
			Character chara = character;
			int leftRightBit;
			if (!(m_EntryPos.x < m_ActionPos.x))
			{
				leftRightBit = 1;
			}
			else
			{
				leftRightBit = 0;
			}
			chara.Direction = (Character.DIRECTION)(leftRightBit | (((!(m_EntryPos.x < m_ActionPos.x)) ? 1 : 0) << 1));
		}
		animeManager.Play(CharaAnime.Jump1, null);
		yield return null;
		float limit = animeManager.GetAnimeLength(CharaAnime.Jump1);
		WaitForSecond(limit);
		yield return null;
		if (m_Deco.IsTurned())
		{
			character.Direction = (Character.DIRECTION)(((m_EntryPos.x > m_ActionPos.x) ? 1 : 0) | (((!(m_EntryPos.x > m_ActionPos.x)) ? 1 : 0) << 1));
		}
		else
		{
			Character chara = character;
			int leftRightBit;
			if (!(m_EntryPos.x < m_ActionPos.x))
			{
				leftRightBit = 1;
			}
			else
			{
				leftRightBit = 0;
			}
			chara.Direction = (Character.DIRECTION)(leftRightBit | (((!(m_EntryPos.x < m_ActionPos.x)) ? 1 : 0) << 1));
		}
		animeManager.Play(CharaAnime.Jump2, null);
		limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
		float now = 0f;
		while (now < limit)
		{
			SetPosition(bezier.GetPointAtTime(now / limit));
			now += Time.deltaTime;
			yield return null;
		}
		SetPosition(m_EntryPos);
		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;
	}

	protected System.Collections.IEnumerator _Jump()
	{
		RunAsyncAndBlockedResume(_Jump(m_Deco.Param2, m_Deco.Param3), null);
		yield return null;
	}

	protected System.Collections.IEnumerator _Jump(float upParam, float downParam)
	{
		bool quit1 = false;
		bool quit2 = false;
		float gravity = m_Deco.Param1;
		float squashDivisor = m_Deco.Param4;
		float squashLimit = m_Deco.Param5;
		float squashWidthRatio = m_Deco.Param6;
		// Each bounce scales the strengths by a random 0.5 to 0.7, so Param2 10 gives an
		// upStrength between 5 and 7.
		float upStrength = upParam * Random.Range(0.5f, 0.7f);
		float downStrength = downParam * Random.Range(0.5f, 0.7f);
		// Frame time is read once, so every frame of this bounce uses the same step, and each
		// frame is split into 16 sub-steps.
		float halfPartitionDeltaTime = Time.deltaTime;
		while (true)
		{
			int partition = 16;
			float dt = halfPartitionDeltaTime / partition;
			for (int i = 0; i < partition; i++)
			{
				// The character is airborne when positionY > 0. quit1 marks that the bounce has
				// gone airborne; once quit2 is also set, the next airborne sub-step ends the
				// bounce before this frame's position is applied.
				if (positionY > 0f)
				{
					velocity += gravity * dt;
					quit1 = true;
					if (quit2)
					{
						yield break;
					}
				}
				else if (velocity <= 0f)
				{
					// At or below zero with non-positive velocity, positionY times upStrength is
					// added to gravity. The upward branch below sets quit2 once the bounce has
					// already been airborne.
					velocity += (gravity + positionY * upStrength) * dt;
				}
				else
				{
					velocity += downStrength * dt;
					if (quit1)
					{
						quit2 = true;
					}
				}
				positionY += velocity * dt;
			}
			Vector3 jump = Character.JumpVector;
			if (positionY > 0f)
			{
				decoparts.transform.localScale = Vector3.one;
			}
			else
			{
				// Below zero the cushion squashes: squash = min(positionY/Param4, Param5). With squash
				// 0.2 and Param6 0.5, the scale is (0.9, 0.8, 1). z is dropped so depth is
				// unchanged.
				float squash = Mathf.Min(positionY / squashDivisor, squashLimit);
				decoparts.transform.localScale = new Vector3(1f - squash * squashWidthRatio, 1f - squash, 1f);
				jump.z = 0f;
			}
			Vector3 pos = jump * positionY;
			SetPosition(pos + basePositon);
			// Subtracting the offset keeps the shadow at its rest spot while the character moves
			// by pos.
			shadow.localPosition = shadowLocalPosition - pos;
			yield return null;
		}
	}

	protected System.Collections.IEnumerator _FirstStayAnimation(float animTime)
	{
		CloudHouse decoRide = (CloudHouse)decoparts;
		float now = 0f;
		// Waits animTime seconds after the tap animation starts.
		float limit = animTime;
		decoRide.PlayTapAnimation();
		while (now < limit)
		{
			now += Time.deltaTime;
			yield return null;
		}
	}
}
