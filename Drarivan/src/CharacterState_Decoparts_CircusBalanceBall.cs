/*
 * Has a character ride a circus balance deco part whose Target transform is a BALL or a COMA. The
 * character runs to an entry point and jumps onto the action point. While _StayAnimation runs, the
 * part is asked again and again for a move direction, and _DecoMoveBall shifts the Target and the
 * character together by the same offset. Afterwards both are eased back to centre, the part's
 * animation is stopped or reversed, and the character jumps off and may play a random reaction.
 * Positions shared by these coroutines live in fields. OnDecopartsMoving puts the character back
 * at the recorded start and calls KillPlay on the part.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_CircusBalanceBall : CharacterState_DecopartsBase
{
	private CircusBalanceBall.RoutineParam m_Param;
	private CircusBalanceBall m_Decoparts;
	private Transform shadow;
	/// <summary>
	/// Character position when DecopartsRoutine began; OnDecopartsMoving restores it.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;
	/// <summary>
	/// Part's local position plus actionPoint: the rest point the character is eased back to and
	/// the start of each drift.
	/// </summary>
	private Vector3 actionPosition = Vector3.zero;
	private Vector3 basePosition = Vector3.zero;
	private Vector3 baseCharaPosition = Vector3.zero;

	public CharacterState_Decoparts_CircusBalanceBall(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_CircusBalanceBall)
	{
	}

    public override void OnFinished()
    {
        RestoreShadow();
        base.OnFinished();

        if (this.decoparts != null && this.m_Param != null)
        {
			((CircusBalanceBall) this.decoparts).Finish(this.m_Param.useFlag);
        }
    }

    protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		// Puts the character back where it stood before the routine, since the part it was riding
		// is moving away.
		SetPosition(defaultPosition);
		
		if (this.decoparts != null)
		{
            this.decoparts.transform.localScale = Vector3.one;
            this.decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);

			((CircusBalanceBall) this.decoparts).KillPlay();
		}
		
        this.RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Param = (CircusBalanceBall.RoutineParam) param_;
		m_Decoparts = (CircusBalanceBall) this.decoparts;
			
		defaultPosition = GetPosition();

		// Entry and action points are offsets added to the part's local position.
		Vector3 entryPosition = this.decoparts.transform.localPosition + m_Param.entryPoint;	// 入場位置を計算
	
		actionPosition = this.decoparts.transform.localPosition + m_Param.actionPoint;

		basePosition = this.decoparts.transform.localPosition;

		baseCharaPosition = character.transform.localPosition + actionPosition;

		SetLookDirection(entryPosition);
		GotoRunningLiner(entryPosition, false, true);

		yield return null;

		LookAround(Random.Range(0f, 2f), true, 1f);

		if (m_Decoparts.TargetType == CircusBalanceBall.DECOTYPE.COMA)
		{
			m_Decoparts.ComaAnime(true);
		}
		yield return null;

		SetLookDirection(actionPosition);
		PlayJumpMotionAsync(actionPosition);
		yield return null;
		SetLookDirection(entryPosition);

		// Both the state and the part are marked as playing while the ride lasts; only the state's
		// flag is cleared afterwards.
		this.playing = true;
		m_Decoparts.Playing = true;

		if (m_Decoparts.TargetType == CircusBalanceBall.DECOTYPE.BALL)
		{
			m_Decoparts.BallAnime(true);
		}

		this.RunAsyncAndBlockedResume(_StayAnimation());

		yield return null;

		// Each frame lerps from the current position by a fraction t/_t that grows toward 1. The
		// gap therefore closes faster near the end: with _t = 1 s, a frame at t = 0.5 closes half
		// of what remains. No final snap follows the loop.
		float _t = m_Decoparts.ThresholdPointReachTime;
		float t = 0f;
		while (t < _t)
		{
			m_Decoparts.Target.localPosition = Vector3.Lerp(m_Decoparts.Target.localPosition, Vector3.zero, t / _t);
			character.transform.localPosition = Vector3.Lerp(character.transform.localPosition, actionPosition, t / _t);
			
			t += Time.deltaTime;

			yield return null;
		}

        playing = false;
		if (m_Decoparts.TargetType == CircusBalanceBall.DECOTYPE.BALL)
		{
			m_Decoparts.BallAnime(false);
		}
		else
		if (m_Decoparts.TargetType == CircusBalanceBall.DECOTYPE.COMA)
		{
			m_Decoparts.ComaReverseAnime();
		}
		yield return null;

        SetLookDirection(entryPosition);
		PlayJumpMotionAsync(entryPosition);
		PlayLoop(CharaAnime.Wait);
		yield return null;

		// Rolls 0 to 2 play Surprise, FarmCare or Tumble; a roll of 3 plays no extra reaction.
		switch (Random.Range(0, 4))
		{
			case 0 :
                this.PlayAnimeAsync(CharaAnime.Surprise, false);
				yield return null;
				break;

			case 1 :
                this.PlayAnimeAsync(CharaAnime.FarmCare, false);
				yield return null;
				break;

			case 2 :
                this.PlayAnimeAsync(CharaAnime.Tumble, false);
				yield return null;
				break;
		}
		
		// Records when this character last finished using a deco part.
		this.character.LastUseDecopartsTime = GameController.GetNowTime();
		yield return null;
	}

	protected IEnumerator _StayAnimation()
	{
		CircusBalanceBall decoHouse = (CircusBalanceBall) this.decoparts;
		CircusBalanceBall.MOVE_DIRECTION dir = m_Param.dir;

		if (m_Decoparts.TargetType == CircusBalanceBall.DECOTYPE.COMA)
		{
			animeManager.PlayLoop(CharaAnime.Run);
		}
		else
		{
			animeManager.PlayLoop(CharaAnime.Walk);
		}

		float nowTime = 0f;
		// The stay lasts MoveTime, split into four intervals; with MoveTime 8 s a new direction is
		// requested about every 2 s of loop time.
		float limit = m_Decoparts.MoveTime;
		float actionTime = 0f;
		float actionInterval = limit/4f;

		int counter = 0;
		
		// RequestingAbort ends the stay early, so the ball may stop mid-sequence.
		while( nowTime < limit && !RequestingAbort() )
		{
			// An exact zero comparison works here because actionTime starts at 0f and is reset to
			// exactly 0f after each interval.
			if( actionTime == 0f )
			{
				counter++;
				dir = decoHouse.GetMoveDirection();

				this.RunAsyncAndBlockedResume(_DecoMoveBall(dir));

				yield return null;
			}
			
			nowTime += Time.deltaTime;
			actionTime += Time.deltaTime;
			if( actionInterval < actionTime )
			{
				actionTime = 0f;
			}
			yield return null;
		}

		yield return null;
	}

	private IEnumerator _DecoMoveBall(CircusBalanceBall.MOVE_DIRECTION dir)
	{
		CircusBalanceBall decoHouse = (CircusBalanceBall)this.decoparts;

		{	
			// First recentres the Target on zero and the character on actionPosition, using the
			// same growing-fraction lerp as DecopartsRoutine.
			float _t = decoHouse.ThresholdPointReachTime;
			float t = 0f;
			while( t < _t )
			{			
				m_Decoparts.Target.localPosition = Vector3.Lerp(m_Decoparts.Target.localPosition, Vector3.zero, t / _t);
				character.transform.localPosition = Vector3.Lerp(character.transform.localPosition, actionPosition, t / _t);
				
				t += Time.deltaTime;

				yield return null;
			}
		}

        // Drift goals start at the centres; the Target's goal starts at zero and the character's
        // at actionPosition, so both move by the same offset.
        Vector3 d_velocity = Vector3.zero;
        Vector3 c_velocity = actionPosition;
		
		switch( dir )
		{
		case CircusBalanceBall.MOVE_DIRECTION.TOP:
			{
				float _t = decoHouse.ThresholdPointReachTime;
				float t = 0f;
				while( t < _t )
				{			
					// The goal moves Time.deltaTime / 10 per frame, which is 0.1 units per second;
					// a 1.5 s ThresholdPointReachTime drifts 0.15 units up.
					d_velocity.y += Time.deltaTime / 10f;
					c_velocity.y += Time.deltaTime / 10f;

					Vector3 aPos = Vector3.Lerp(m_Decoparts.Target.localPosition, d_velocity, t / _t);
					m_Decoparts.Target.localPosition = aPos;

					Vector3 bPos = Vector3.Lerp(character.transform.localPosition, c_velocity, t / _t);
					character.transform.localPosition = bPos;
					
					t += Time.deltaTime;

					yield return null;
				}
			}

			break;

		case CircusBalanceBall.MOVE_DIRECTION.RIGHT:
			{
				float _t = decoHouse.ThresholdPointReachTime;
				float t = 0f;
				while( t < _t )
				{			
					d_velocity.x += Time.deltaTime / 10f;
					c_velocity.x += Time.deltaTime / 10f;
					
					Vector3 aPos = Vector3.Lerp(m_Decoparts.Target.localPosition, d_velocity, t / _t);
					m_Decoparts.Target.localPosition = aPos;

					Vector3 bPos = Vector3.Lerp(character.transform.localPosition, c_velocity, t / _t);
					character.transform.localPosition = bPos;

					t += Time.deltaTime;

					yield return null;
				}
			}

			break;

		case CircusBalanceBall.MOVE_DIRECTION.BOTTOM:
			{
				float _t = decoHouse.ThresholdPointReachTime;
				float t = 0f;
				while( t < _t )
				{			
					d_velocity.y -= Time.deltaTime / 10f;
					c_velocity.y -= Time.deltaTime / 10f;
					
					Vector3 aPos = Vector3.Lerp(m_Decoparts.Target.localPosition, d_velocity, t / _t);
					m_Decoparts.Target.localPosition = aPos;

					Vector3 bPos = Vector3.Lerp(character.transform.localPosition, c_velocity, t / _t);
					character.transform.localPosition = bPos;

					t += Time.deltaTime;

					yield return null;
				}
			}

			break;

		case CircusBalanceBall.MOVE_DIRECTION.LEFT:
			{
				float _t = decoHouse.ThresholdPointReachTime;
				float t = 0f;
				while( t < _t )
				{			
					d_velocity.x -= Time.deltaTime / 10f;
					c_velocity.x -= Time.deltaTime / 10f;
					
					Vector3 aPos = Vector3.Lerp(m_Decoparts.Target.localPosition, d_velocity, t / _t);
					m_Decoparts.Target.localPosition = aPos;

					Vector3 bPos = Vector3.Lerp(character.transform.localPosition, c_velocity, t / _t);
					character.transform.localPosition = bPos;
				
					t += Time.deltaTime;

					yield return null;
				}
			}

			break;
		}

		// The positions are snapped to the drifted goals, because the lerp loop can end short of
		// them.
		m_Decoparts.Target.localPosition = d_velocity;
		character.transform.localPosition = c_velocity;

		yield return null;
		yield return null;
	}
		
	/// <summary>
	/// Sets the facing for entering or leaving: entering faces back, and leaving faces front.
	/// HasTurned mirrors the side, so entering turns left when HasTurned is set and right
	/// otherwise, while leaving does the reverse.
	/// </summary>
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if(IsEnteringRoom)
		{
			character.SetBack();
			
			if (objManager.HasTurned)
			{
				character.SetLeft();
			}
			else
			{	
				character.SetRight();
			}
		}
		else
		{
			character.SetFront();

			if (objManager.HasTurned)
			{
				character.SetRight();
			}
			else
			{
				character.SetLeft();
			}
		}
	}
	
	private Character.DIRECTION _GetDirection( Vector3 from, Vector3 to )
	{
		// The horizontal and vertical flags are combined with a bitwise OR. The vertical test has
		// a 0.3 margin, so from.y = 1.0 and to.y = 0.8 still gives Back, because 1.0 < 1.1.
		Character.DIRECTION dir =
			(from.x < to.x ? Character.DIRECTION.Right : Character.DIRECTION.Left ) |
			((from.y < to.y + 0.3f) ? Character.DIRECTION.Back : Character.DIRECTION.Front );

		return dir;
	}
}
