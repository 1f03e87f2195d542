/*
 * Runs one character's ride on a swinging water-side boat as a coroutine-driven character state.
 * DecopartsRoutine runs the character to the entry and threshold points and waits for the boat to
 * stop or slow down. It then jumps aboard and waits until the boat is full or the boat's shared
 * wait timer runs out. Next it steps a pendulum model of the board angle until the swing settles,
 * then sits up, reacts and heads back to the entry point. The rider with index 0 leads: it picks
 * the action, applies each simulated angle and pushes angle and animation to the others through
 * the boat's AllSync calls. OnFinished and OnDecopartsMoving clear rotation, board angle and
 * shadow offset, so a broken-off ride leaves no tilt.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_WaterSideViking : CharacterState_DecopartsBase
{
	/// <summary>
	/// The values are single bits, so the swing loop tests the mode with bitwise AND.
	/// </summary>
	public enum Mode
	{
		Accelerate = 1,
		Decelerate = 2
	}

	public bool m_IsSitting;

	private WaterSideVikingView.SitObjectDefine m_Def;

	private WaterSideViking.RoutineParam m_Param;

	private WaterSideViking m_Decoparts;

	private Transform m_ShadowTransform;

	/// <summary>
	/// Shadow local position read when the ride starts and written back by _RestoreShadowPosition.
	/// </summary>
	private Vector3 m_DefaultShadowOffset = Vector3.zero;

	private Vector3 m_BeforePosition = Vector3.zero;

	/// <summary>
	/// The normal sitting pose; comparing CurrentAnime with it decides whether _SetAngle applies
	/// the situp offset and which exit animation plays.
	/// </summary>
	private CharaAnime beforeAnimation = CharaAnime.Sitdown;

	/// <summary>
	/// Set by TapReaction only while playing and cleared after every swing frame, so a tap boosts
	/// at most one frame's worth of substeps.
	/// </summary>
	private bool m_Tapped;

	public CharacterState_Decoparts_WaterSideViking(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_WaterSideViking)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		SetRotate(0f);
		// m_Param is null until DecopartsRoutine has started, so Finish is only sent for a rider
		// that the boat was told about.
		if (decoparts != null && m_Param != null)
		{
			((WaterSideViking)decoparts).Finish(m_Param.useFlag, m_Param.characterIndex);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		if (m_Decoparts != null)
		{
			// The board is levelled and its parameters zeroed before the decoration moves, so it
			// does not keep a mid-swing tilt.
			m_Decoparts.SetBoardAngle(0f, 0);
			m_Decoparts.SetParam(0f, 0f);
		}
		SetRotate(0f);
		_RestoreShadowPosition();
		return base.OnDecopartsMoving();
	}

	private void _RestoreShadowPosition()
	{
		if (m_ShadowTransform != null)
		{
			m_ShadowTransform.localPosition = m_DefaultShadowOffset;
			m_ShadowTransform.gameObject.SetActive(value: true);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = (WaterSideViking)decoparts;
		m_Param = (WaterSideViking.RoutineParam)param_;
		// The character must have a direct child named Shadow, because the next line reads its
		// position without a null check.
		m_ShadowTransform = character.transform.FindChild("Shadow");
		m_DefaultShadowOffset = m_ShadowTransform.localPosition;
		// The entry point is relative to the decoration, while the threshold and sit points in the
		// param are used as given.
		Vector3 entryPoint = m_Decoparts.transform.localPosition + m_Param.entryPoint;
		Vector3 startOffset = m_Decoparts.RevisionTurn(m_Decoparts.StartOffset);
		m_Decoparts.Assign(this, m_Param);
		m_Decoparts.SetRunMode(m_Param);
		SetLookDirection(entryPoint);
		GotoRunningLiner(entryPoint + startOffset, normalizePosition: false, disableTapReaction: true);
		yield return null;
		SetLookDirection(m_Param.thresholdPoint);
		GotoRunningLiner(m_Param.thresholdPoint + startOffset, normalizePosition: false, disableTapReaction: true);
		yield return null;
		// A stopped boat is boarded at once; otherwise the rider waits in place until the
		// Deceleate callback sets finished.
		if (m_Decoparts.IsStoped())
		{
			PlayJumpMotionAsync(m_Param.sitStartPoint, DEFAULT_JUMP_SPEED, m_Decoparts.JumpHeight);
			yield return null;
		}
		else
		{
			SetLookDirection(m_Param.thresholdPoint);
			animeManager.PlayLoop(CharaAnime.Wait);
			bool finished = false;
			m_Decoparts.Deceleate(delegate
			{
				finished = true;
			});
			while (!finished)
			{
				yield return null;
			}
			PlayJumpMotionAsync(m_Param.sitStartPoint, DEFAULT_JUMP_SPEED, m_Decoparts.JumpHeight);
			yield return null;
		}
		m_Decoparts.PlayRandomSE();
		// Only the leader chooses the actor and whether this ride has an action; other riders read
		// Action and ActionAnime from the shared boat.
		if (m_Param.characterIndex == 0)
		{
			m_Decoparts.SetActor(this, m_Param);
			m_Decoparts.Action = m_Decoparts.HasAction();
		}
		if (m_Decoparts.Action && m_Decoparts.ActionAnime == CharaAnime.Wait)
		{
			m_Decoparts.ActionAnime = m_Decoparts.GetRandomAnime();
		}
		m_Decoparts.Ready(this, m_Param);
		// _Wait advances the boat's LimitTime, so this loop ends at MaxWaitTimeSecond even if the
		// boat never fills.
		while (!m_Decoparts.GetFullLength() && m_Decoparts.LimitTime < m_Decoparts.MaxWaitTimeSecond)
		{
			RunAsyncAndBlockedResume(_Wait());
			yield return null;
		}
		playing = true;
		m_Decoparts.Playing = playing;
		// Direction 1 when the boat is not turned, 0 when it is.
		character.Direction = (Character.DIRECTION)((!m_Decoparts.IsTurned()) ? 1 : 0);
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, m_Param.sitPoint, m_Param.sitTime);
		yield return null;
		WaitForSecondWithRequestingAbort(2f);
		yield return null;
		int partition = m_Decoparts.Partition;
		float angle = m_Decoparts.Angle;
		// Each ride varies its parameters; for example, a maxAngularSpeed of 100 becomes a value
		// from 100 to 115, and the start speed is scaled by 0.8 to 1.5.
		float maxAngularSpeed = m_Decoparts.maxAngularSpeed * UnityEngine.Random.Range(1f, 1.15f);
		float angularSpeed = m_Decoparts.startAngularSpeed * UnityEngine.Random.Range(0.8f, 1.5f);
		float angularForce = m_Decoparts.angularForce * UnityEngine.Random.Range(1f, 1.1f);
		float acceleForceMultipier = m_Decoparts.acceleForceMultipier * UnityEngine.Random.Range(1f, 1.2f);
		float deceleForceMultipier = m_Decoparts.deceleForceMultipier;
		float exitAngle = m_Decoparts.exitAngular;
		float exitAngularSpeed = m_Decoparts.exitAngularSpeed;
		float swingTime = m_Decoparts.GetPlaytime();
		// Each frame runs partition substeps with dt scaled by timeScale / partition. For example,
		// with timeScale 2 and partition 4, each substep covers 0.5 × deltaTime, and a frame
		// covers 2 × deltaTime in all.
		float timeScale = m_Decoparts.timeScale / partition;
		float playtime = swingTime / 4f;
		m_Decoparts.Angle = angle;
		Mode mode = Mode.Accelerate;
		bool angry = false;
		m_BeforePosition = GetPosition();
		m_Def = m_Decoparts.View.CurrentDef;
		while (true)
		{
			float dt = Time.deltaTime;
			float realDt = dt;
			dt *= timeScale;
			// swingTime counts down in unscaled time, and Accelerate turns into Decelerate once it
			// drops below zero.
			swingTime -= realDt;
			if (mode == Mode.Accelerate && (swingTime < 0f || swingTime < -10f))
			{
				mode = Mode.Decelerate;
			}
			// The ride ends only when both the angle and the speed are under their exit limits;
			// the board is then levelled and held for half a second.
			if (mode == Mode.Decelerate && Mathf.Abs(angle) < exitAngle && Mathf.Abs(angularSpeed) < exitAngularSpeed)
			{
				_SetAngle(0f);
				yield return new WaitForSeconds(0.5f);
				break;
			}
			bool playVoice = false;
			for (int j = 0; j < partition; j++)
			{
				angle += angularSpeed * dt;
				// The restoring force points against the angle's sign, and at exactly zero it is
				// positive.
				float force = ((!(angle > 0f)) ? angularForce : (0f - angularForce));
				// In Accelerate, force in the direction of motion is amplified; in Decelerate,
				// force against motion is amplified. With angle 5 and speed +10, the force is
				// negative, so no Accelerate boost applies until the speed turns negative.
				if ((mode & Mode.Accelerate) != 0 && angularSpeed * force > 0f)
				{
					if (m_Tapped)
					{
						playVoice = true;
						force *= acceleForceMultipier * m_Decoparts.tapCoeff;
					}
					else
					{
						force *= acceleForceMultipier;
					}
				}
				else if ((mode & Mode.Decelerate) != 0 && angularSpeed * force < 0f)
				{
					force *= deceleForceMultipier;
				}
				angularSpeed += force * dt;
				angularSpeed = Mathf.Clamp(angularSpeed, 0f - maxAngularSpeed, maxAngularSpeed);
			}
			m_Decoparts.Angle = angle;
			m_Tapped = false;
			if (playVoice)
			{
				animeManager.PlayGladSE();
			}
			// Only the leader applies the angle and drives the other riders' angle and animation.
			if (m_Param.characterIndex == 0)
			{
				_SetAngle(angle);
				m_Decoparts.AllSyncAngle(angle);
				// While swing time remains and an action is on, Keep holds each action for a
				// quarter of the swing time; when its second callback runs, it picks the next
				// random animation.
				if (swingTime > 0f && m_Decoparts.Action)
				{
					m_Decoparts.AllSyncAnime();
					if (!m_Decoparts.KeepAction)
					{
						m_Decoparts.Keep(playtime, delegate
						{
						}, delegate
						{
							m_Decoparts.ActionAnime = m_Decoparts.GetRandomAnime();
						});
					}
				}
				else
				{
					animeManager.PlayLoop(beforeAnimation);
				}
			}
			yield return null;
		}
		_RestoreShadowPosition();
		playing = false;
		if (m_Decoparts.Action)
		{
			// If the rider is not in the sitting pose it plays Situp, otherwise FarmIdle; only the
			// leader moves by the situp offset.
			CharaAnime anime = ((animeManager.CurrentAnime != beforeAnimation) ? CharaAnime.Situp : CharaAnime.FarmIdle);
			Vector3 pos = GetPosition() + m_Decoparts.RevisionTurn(m_Decoparts.situpOffset);
			PlayAnimeAndMoveAsync(anime, (m_Param.characterIndex != 0) ? GetPosition() : pos, m_Param.sitTime);
			yield return new WaitForSeconds(4f);
		}
		SetLookDirection(entryPoint);
		if (!m_Decoparts.Action)
		{
			PlayAnimeAndMoveAsync(CharaAnime.Situp, m_Param.sitStartPoint, m_Param.sitTime);
		}
		yield return null;
		// Threshold actions take precedence; otherwise the rider is glad, or if angry it has an 80
		// in 100 chance of an angry or heartbroken animation.
		if (m_Param.threshouldActions.Count > 0)
		{
			int _index = Random.Range(0, m_Param.threshouldActions.Count);
			PlayAnimeAsync(m_Param.threshouldActions[_index].anime, 3);
			yield return null;
		}
		else if (angry)
		{
			if (Random.Range(0, 100) < 80)
			{
				PlayAngryOrHeartBrokenAnimeAsync();
				yield return null;
			}
		}
		else
		{
			PlayAnimeAsync(CharaAnime.Glad, 3);
			yield return null;
		}
		SetLookDirection(entryPoint);
		PlayJumpMotionAsync(m_Param.thresholdPoint, DEFAULT_JUMP_SPEED, m_Decoparts.JumpHeight);
		yield return null;
		// The rider runs rather than walks back when an abort is requested.
		if (!RequestingAbort())
		{
			GotoWalkLinerNoNormalize(entryPoint);
		}
		else
		{
			GotoRunningLinerNoNormalize(entryPoint, false, 1f);
		}
		yield return null;
	}

	/// <summary>
	/// Asks the boat for this seat's pose at the given board angle, then adds the seat's weight
	/// offset (scaled by deltaTime and param speed) and its z offset. The loop sets elapsed to
	/// sitTime on its first pass, so the lerp factor is 1 and the character lands exactly on the
	/// target. If sitTime is zero or less, neither position nor rotation is set.
	/// </summary>
	private void _SetAngle(float angle)
	{
		Vector3 position = GetPosition();
		Vector3 turnedSitupOffset = m_Decoparts.RevisionTurn(m_Decoparts.situpOffset);
		WaterSideVikingView.CharaPosition charaPosition = m_Decoparts.SetBoardAngle(angle, m_Param.characterIndex);
		charaPosition.offset += m_Decoparts.RevisionTurn(m_Decoparts.View.characterWeightOffset[m_Param.characterIndex]) * Time.deltaTime * m_Param.speed;
		charaPosition.offset.z += m_Decoparts.View.charaOffsetZAddWeights[m_Param.characterIndex];
		float elapsed = 0f;
		float sitTime = m_Param.sitTime;
		while (elapsed < sitTime)
		{
			elapsed = sitTime;
			// Outside the sitting pose, both ends of the lerp are shifted by the situp offset.
			if (animeManager.CurrentAnime != beforeAnimation)
			{
				SetPosition(Vector3.Lerp(position + turnedSitupOffset, charaPosition.offset + turnedSitupOffset, elapsed / sitTime));
			}
			else
			{
				SetPosition(Vector3.Lerp(position, charaPosition.offset, elapsed / sitTime));
			}
			// The rotation sign is flipped when the boat is not turned.
			SetRotate((!m_Decoparts.IsTurned()) ? (0f - charaPosition.angle) : charaPosition.angle);
		}
	}

	private void _SyncAngle()
	{
		_SetAngle(m_Decoparts.GetBoardAngle());
	}

	protected override void TapReaction()
	{
		if (playing)
		{
			m_Tapped = true;
		}
	}

	/// <summary>
	/// Entering faces the back, and leaving faces the front; the left or right side is swapped
	/// depending on objManager.HasTurned.
	/// </summary>
	private void _UpdateCharacterDivision(bool isEntering)
	{
		if (isEntering)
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

	/// <summary>
	/// Loops the Wait animation while adding real time to the boat's shared LimitTime, so every
	/// waiting rider shortens the common wait. Every waitActionInterval it may call a free cat over
	/// and then picks a random facing, redrawing the image only if the direction changed.
	/// </summary>
	private IEnumerator _Wait()
	{
		animeManager.PlayLoop(CharaAnime.Wait);
		float actionTimer = 0f;
		float limit = m_Decoparts.MaxWaitTimeSecond;
		while (!RequestingAbort() && m_Decoparts.LimitTime < limit)
		{
			float deltaTime = Time.deltaTime;
			actionTimer -= deltaTime;
			limit -= deltaTime;
			m_Decoparts.LimitTime += deltaTime;
			if (actionTimer < 0f)
			{
				if (decoparts.GetGotoDecopartsChara() != m_Decoparts.GetStateCallCount())
				{
					CatController.GotoFreeCatToDecoparts(objManager, false, m_Decoparts.GetStateCallCount());
				}
				else
				{
					// actionTimer is zero or slightly negative here, and LimitTime gets an extra
					// half frame, so the wait ends a little sooner.
					limit += actionTimer * 0.5f;
					m_Decoparts.LimitTime += deltaTime * 0.5f;
				}
				Character.DIRECTION direction = character.Direction;
				character.SetLeftOrRight(Random.Range(0, 2) == 0);
				character.SetFrontOrBack(Random.Range(0, 2) == 0);
				actionTimer = m_Param.waitActionInterval;
				if (character.Direction != direction)
				{
					animeManager.UpdateImage();
				}
			}
			yield return null;
		}
	}

	private CharacterState_Decoparts_WaterSideViking _GetSelf()
	{
		return m_Decoparts.GetSelf(m_Param);
	}

	/// <summary>
	/// Public entry to _SetAngle so the boat can tilt this rider to the leader's angle.
	/// </summary>
	public void SyncAngle(float angle)
	{
		_SetAngle(angle);
	}

	private void _SyncAnime()
	{
		// Falls back to the sitting pose when there is no boat.
		animeManager.PlayLoop((!(m_Decoparts != null)) ? beforeAnimation : m_Decoparts.ActionAnime);
	}

	public void SyncAnime()
	{
		_SyncAnime();
	}
}
