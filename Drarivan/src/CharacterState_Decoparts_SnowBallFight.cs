/*
 * Runs one side of a two-character snowball fight as a small state machine. DecopartsRoutine loops
 * over m_CurrentState and runs the coroutine for the current state. Each coroutine sets the next
 * state, and the loop exits once the state is ABORT. _Wait registers the character with the
 * decoration and waits for an opponent. _Playing throws until time runs out or the opponent sets
 * its end flag, and _Finish leaves by the exit point. The opponent is another instance of this
 * class, found through the decoration, and its success and end fields are read directly.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_SnowBallFight : CharacterState_DecopartsBase
{
	SnowBallFight m_Deco = null;
	SnowBallFight.RoutineParam m_Param = null;
	SnowBallFight.SnowBallFightState m_CurrentState = SnowBallFight.SnowBallFightState.WAIT;
	Character.DIRECTION beforeDirection;

	/// <summary>
	/// Holds the result of the current throw; it is read by the ball callback and by the opponent's
	/// _Playing loop.
	/// </summary>
	bool success = false;
	/// <summary>
	/// Set when this side's _Playing loop ends; the opponent's loop condition stops once it sees
	/// this.
	/// </summary>
	bool end = false;

	public CharacterState_Decoparts_SnowBallFight(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_SnowBallFight)
	{
	}
	/// <summary>
	/// Releases the character from the decoration and finishes it only when DecopartsRoutine has
	/// set both fields.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();

		if(m_Deco != null && m_Param != null)
		{
			m_Deco.Release( this, m_Param);
			m_Deco.Finish( m_Param);
		}
	}
	/// <summary>
	/// Moving the decoration releases the character but, unlike OnFinished, does not call Finish.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		
		if(m_Deco != null && m_Param != null)
		{
			m_Deco.Release( this, m_Param);
		}
		return base.OnDecopartsMoving();
	}

	/// <summary>
	/// _Wait treats a null result as meaning that no opponent has joined yet.
	/// </summary>
	CharacterState_Decoparts_SnowBallFight _GetEnemy()
	{
		return m_Deco.GetEnemy( m_Param);
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		m_Deco = (SnowBallFight)decoparts;
		m_Param = (SnowBallFight.RoutineParam)param_;
		m_CurrentState = SnowBallFight.SnowBallFightState.WAIT;

		playing = true;

		while( true)
		{
			switch( m_CurrentState)
			{
			case SnowBallFight.SnowBallFightState.WAIT:
			{
				RunAsyncAndBlockedResume( _Wait(), null, null);
				yield return null;
			}break;
			case SnowBallFight.SnowBallFightState.NOT_EXIST_ENEMY:
			{
				RunAsyncAndBlockedResume( _NotExistEnemy(), null, null);
				yield return null;
			}break;
			case SnowBallFight.SnowBallFightState.PLAYING:
			{
				RunAsyncAndBlockedResume( _Playing(), null, null);
				yield return null;
			}break;
			case SnowBallFight.SnowBallFightState.FINISH:
			{
				RunAsyncAndBlockedResume( _Finish(), null, null);
				yield return null;
			}break;
			// Any state without its own case ends the fight by switching to ABORT.
			default:
			{
				Debug.Log("SnowBallFightState is null");
				m_CurrentState = SnowBallFight.SnowBallFightState.ABORT;
				yield return null;
			}break;
			}

			if( m_CurrentState == SnowBallFight.SnowBallFightState.ABORT)
			{
				playing = false;
				break;
			}
		}
		yield return null;
	}

	IEnumerator _Wait()
	{
		animeManager.PlayLoop( CharaAnime.Wait, false);

		// actionTimer starts at zero, so the first frame already drops below zero and triggers an
		// action.
		float actionTimer = 0f;
		float limit = m_Deco.waitTimeLimit;
		m_Deco.Assign( this, m_Param);

		// Waits until an opponent appears, an abort is requested or waitTimeLimit runs out.
		while( RequestingAbort() == false && _GetEnemy() == null && limit > 0f)
		{
			float dt = Time.deltaTime;
			actionTimer -= dt;
			limit -= dt;

			if( actionTimer < 0f)
			{
				// When no character is heading to the decoration, one free cat is sent to it.
				// Otherwise the negative overshoot in actionTimer is added to limit, so an
				// overshoot of -0.02 cuts another 0.02 seconds off the wait.
				if(decoparts.GetGotoDecopartsChara() == 0)
				{
					CatController.GotoFreeCatToDecoparts( objManager, false, 1);
				}
				else
				{
					limit += actionTimer * 1f;
				}

				// Picks a random facing; the image is redrawn only if the direction actually
				// changed.
				beforeDirection = character.Direction;
				character.SetLeftOrRight( Random.Range( 0, 2) == 0);
				character.SetFrontOrBack( Random.Range( 0, 2) == 0);
				actionTimer = m_Deco.waitActionInterval;

				if(character.Direction != beforeDirection)
				{
					animeManager.UpdateImage();
				}
			}

			yield return null;
		}

		// With no opponent the character shows anger or heartbreak and the fight aborts; otherwise
		// play begins.
		if(_GetEnemy() == null)
		{
			PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;

			m_CurrentState = SnowBallFight.SnowBallFightState.ABORT;
			yield return null;
		}
		else
		{
			m_CurrentState = SnowBallFight.SnowBallFightState.PLAYING;
			yield return null;
		}
	}

	IEnumerator _NotExistEnemy()
	{
		yield return null;
	}

	IEnumerator _Playing()
	{
		float t = 0f;
		float time = m_Deco.playingTime;

		// t grows by one frame's deltaTime times timeScale per throw, not by the time a throw
		// takes, so at 60 fps with timeScale 1 a playingTime of 0.5 allows about 30 throws.
		while( RequestingAbort() == false && t < time && _GetEnemy().end == false)
		{
			t += Time.deltaTime * m_Deco.timeScale;
			// Each throw decides up front whether it hits; succeedThrowRate 0.3 gives about three
			// hits in ten.
			success = Random.value < m_Deco.succeedThrowRate;

			// The single callback handed to the wind-up animation spawns and launches the ball.
			CharacterAnimeManager.CALLBACK_INFO[] callbacks = new []
			{
				new CharacterAnimeManager.CALLBACK_INFO( 0, new System.Action(()=>{
					if( success)
					{
						GameObject newBall = m_Deco.GenerateSuccessBall();
						if(newBall != null)
						{
							// The ball starts at the character's position relative to the
							// decoration, raised by handOffset.y and shifted by handOffset.x
							// toward the side the character faces.
							newBall.transform.localPosition = character.transform.localPosition - decoparts.transform.localPosition;
							newBall.transform.localPosition += m_Deco.handOffset.y * Vector3.up;
							if(Character.IsLeft(character.Direction))
							{
								newBall.transform.localPosition -= m_Deco.handOffset.x * Vector3.right;
							}
							else
							{
								newBall.transform.localPosition += m_Deco.handOffset.x * Vector3.right;
							}

							Vector3 from = newBall.transform.localPosition;
							// A hit aims at the opponent's position offset by the decoration's
							// position; a miss aims at GetTargetPosition instead.
							Vector3 to = _GetEnemy().GetPosition() - decoparts.transform.position;
							// The control point is the midpoint raised by twice maxBallHeight:
							// from (0,0,0), to (4,0,0) and maxBallHeight (0,1,0) give mid (2,2,0).
							Vector3 mid = (from + to) * 0.5f + m_Deco.maxBallHeight * 2f;

							newBall.GetComponent<SnowBall>().SetBezier( new Bezier2( from, mid, to));
							// iTween drives a value from 0 to 1 over ballSpeed seconds, calling
							// OnUpdatePosition on each update and OnCompleteUpdatePosition at the
							// end, so ballSpeed is a duration.
							iTween.ValueTo( newBall, iTween.Hash( "from", 0, "to", 1, "time",(m_Deco.ballSpeed), "onupdate","OnUpdatePosition", "oncomplete", "OnCompleteUpdatePosition"));
						}
					}
					else
					{
						GameObject newBall = m_Deco.GenerateFailedBall();
						if(newBall != null)
						{
							newBall.transform.localPosition = character.transform.localPosition - decoparts.transform.localPosition;
							newBall.transform.localPosition += m_Deco.handOffset.y * Vector3.up;
							if(Character.IsLeft(character.Direction))
							{
								newBall.transform.localPosition -= m_Deco.handOffset.x * Vector3.right;
							}
							else
							{
								newBall.transform.localPosition += m_Deco.handOffset.x * Vector3.right;
							}

							Vector3 from = newBall.transform.localPosition;
							Vector3 to = m_Deco.GetTargetPosition( m_Param);
							Vector3 mid = (from + to) * 0.5f + m_Deco.maxBallHeight * 2f;

							newBall.GetComponent<SnowBall>().SetBezier( new Bezier2( from, mid, to));
							iTween.ValueTo( newBall, iTween.Hash( "from", 0, "to", 1, "time",(m_Deco.ballSpeed), "onupdate","OnUpdatePosition", "oncomplete", "OnCompleteUpdatePosition"));
						}
					}
				}))
			};

			//振りかぶる
			if( m_Param.isFront)
			{
				// Front-facing players wind up with Tamaire and back-facing ones with Kone; both
				// turn toward the decoration first.
				character.SetFront();
				SetLookDirection( decoparts.transform.localPosition);
				PlayAnimeAsync( CharaAnime.Tamaire, callbacks, false);
				yield return null;
			}
			else
			{
				character.SetBack();
				SetLookDirection( decoparts.transform.localPosition);
				PlayAnimeAsync( CharaAnime.Kone, callbacks, false);
				yield return null;
			}

			//待機
			PlayLoop( CharaAnime.Wait);
			// Pauses for a random 0 to 1 seconds before reacting.
			float now = 0f;
			float limit = Random.Range( 0f, 1f);
			{
				while( now < limit)
				{
					now += Time.deltaTime;

					yield return null;
				}
			}

			// First reacts to the opponent's last throw, then maybe to its own: glad on a hit with
			// chance succeedGladRate, or briefly angry on a miss with chance failedAngryRate.
			if( _GetEnemy().success)
			{
				PlayAnimeAsync( CharaAnime.Surprise, false);
				yield return null;
			}
			if( success && Random.value < m_Deco.succeedGladRate)
			{
				PlayAnimeAsync( CharaAnime.Glad, false);
				yield return null;
			}
			else if( !success && Random.value < m_Deco.failedAngryRate)
			{
				PlayAnimeAsync( CharaAnime.ShortAngry, false);
				yield return null;
			}

			// Returns to the throw position before the next throw.
			GotoRunningLiner( m_Deco.GetThrowPosition( m_Param), false, true);
			yield return null;

			PlayLoop(CharaAnime.Wait);
			
			SetLookDirection( decoparts.transform.localPosition);
			character.SetFront();
			yield return null;
		}
		// Setting end also lets the opponent's loop stop.
		end = true;
		m_CurrentState = SnowBallFight.SnowBallFightState.FINISH;
		yield return null;
	}

	IEnumerator _Finish()
	{
		PlayAnimeAsync( CharaAnime.GladMute, 4, false);
		yield return null;

		SetLookDirection( m_Param.exitPoint);
		GotoRunningLinerNoNormalize( m_Param.exitPoint, false);
		yield return null;

		m_CurrentState = SnowBallFight.SnowBallFightState.ABORT;
		yield return null;
	}
}
