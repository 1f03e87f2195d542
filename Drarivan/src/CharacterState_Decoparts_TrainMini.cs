/*
 * Runs one character's visit to a mini train decoration as a coroutine state. DecopartsRoutine
 * asks the TrainMini for a slot with Assign; if none is given, the character plays an angry or
 * heartbroken animation and quits. The first state to find the mini train not dancing becomes the
 * dancer: it hops in over the threshold points and dances until abort or GetOff, then hops back
 * out to the nearest exit point. Any other state is a rider: it boards, copies its seat data from
 * the Train every frame, then gets off. OnFinished releases the slot, clears the dance flag if
 * this state set it, leaves the train and restores size and shadow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_TrainMini : CharacterState_DecopartsBase
{
	/// <summary>
	/// Reset to false when the routine starts; set true once the dancer reaches the action point or
	/// the rider has jumped onto its seat.
	/// </summary>
	public bool DoesGetOn { get; private set; }

	/// <summary>
	/// True only in the state that switched trainmini.Dancing on, so only that state switches it
	/// back off in OnFinished.
	/// </summary>
	public bool Dancing { get; private set; }

	/// <summary>
	/// Slot data returned by trainmini.Assign; when it is null, OnFinished skips both the release
	/// and the leave.
	/// </summary>
	private TrainMini.RoutineParam param;
	private TrainMini trainmini;
	private Train train;

	/// <summary>
	/// Set by GetOff; the _Sit and _Dance loops end at their next check of it.
	/// </summary>
	private bool getoff;

	public CharacterState_Decoparts_TrainMini(Character chara,
				CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_TrainMini)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();

		playing = false;

		_ResetCharaSize();

		// Release and Leave both need an assigned slot, so they are skipped when Assign failed or
		// never ran.
		if (param != null) {
			if(trainmini != null) {
				trainmini.Release(param);
				if (Dancing) {
					trainmini.Dancing = false;
				}
			}
			if (train != null) {
				train.Leave(param);
			}
		}

		RestoreShadow();
	}

	private void _ResetCharaSize()
	{
		character.transform.localScale = Vector3.one;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		DoesGetOn = false;

		trainmini = (TrainMini)decoparts;
		param = trainmini.Assign(this);
		if (param == null) {
			PlayAngryOrHeartBrokenAnimeAsync();
			yield return null;
			QuitCurrentState();
			yield break;
		}

		// The first arrival takes the dancer role; states that arrive while it dances become
		// riders.
		if (!trainmini.Dancing) {
			trainmini.Dancing = true;
			Dancing = true;
		}

		train = param.train;

		playing = true;

		if (Dancing) {

			for (int i = 0; i < param.thresholdPoints.Length; i++) {
				SetLookDirection(param.thresholdPoints[i]);
				PlayJumpMotionAsync(param.thresholdPoints[i],
						    DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
				yield return null;
			}

			SetLookDirection(param.actionPoint);
			PlayJumpMotionAsync(param.actionPoint,
						DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
			yield return null;

			DoesGetOn = true;

			RunAsyncAndBlockedResume(_Dance());
			yield return null;

			// Leave train

			List<Vector3> path = new List<Vector3>(param.thresholdPoints);
			// Reversing the threshold points sends the dancer back along the route it came in by,
			// before its last hop to the nearest exit point.
			path.Reverse();

			for (int i = 0; i < path.Count; i++) {
				SetLookDirection(path[i]);
				PlayJumpMotionAsync(path[i],
						    DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
				yield return null;
			}

			Vector3 exitPoint = _GetExitPoint();
			SetLookDirection(exitPoint);
			PlayJumpMotionAsync(exitPoint,
					    DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
			yield return null;

		} else {
			RunAsyncAndBlockedResume(_GetOn());
			yield return null;

			RunAsyncAndBlockedResume(_Sit());
			yield return null;

			// On a normal finish the rider walks off through _GetOff. On abort it returns to
			// normal size and jumps from its seat straight to the nearest exit point, with a 0.5
			// upward offset; the two points are passed as delegates rather than values.
			if(!RequestingAbort()) {
				RunAsyncAndBlockedResume(_GetOff());
				yield return null;

				trainmini.Release(param);
			} else {
				trainmini.Release(param);
				_ResetCharaSize();
				PlayJumpMotionToGroundAsync(
						_GetExitPoint,
						_GetPositionOnTrain,
						new Vector3(0.0f, 0.5f, 0.0f),
						DEFAULT_JUMP_SPEED,
						DEFAULT_JUMP_HEIGHT);
				yield return null;
			}
		}
	}

	/// <summary>
	/// Asks a seated or dancing character to stop; this takes effect at the next loop check in _Sit
	/// or _Dance.
	/// </summary>
	public void GetOff()
	{
		getoff = true;
	}

	/// <summary>
	/// Walks the get-on path at speed 0.7 and registers with the train. It then scales the
	/// character by charaScaleInTrain and hops to its seat, nudged toward the train centre and
	/// raised by 0.3, with a jump height of 1.5.
	/// </summary>
	private IEnumerator _GetOn()
	{
		MovePathAsync(trainmini.GetGetOnPath(param), 0.7f);
		yield return null;

		// Get on train

		train.Enter(param);

		character.transform.localScale = Vector3.one * trainmini.charaScaleInTrain;

		Train.CharaInfo info = train.GetCharaInfo(param);
		SetLookDirection(info.position);
		Vector3 p = info.position;
		p = _RevisionToTrainCenter(p) + new Vector3(0.0f, 0.3f, 0.0f);
		PlayJumpMotionAsync(p,
				DEFAULT_JUMP_SPEED,
				1.5f);
		yield return null;

		DoesGetOn = true;
	}

	/// <summary>
	/// Moves p 0.2 units toward the train centre; for example, with the centre at (0,0,0), p
	/// (1,0,0) becomes (0.8,0,0). If p already lies on the centre, the normalized vector is zero
	/// and p is returned unchanged.
	/// </summary>
	private Vector3 _RevisionToTrainCenter(Vector3 p)
	{
		Vector3 vec = train.GetTrainCenter() - p;
		p += vec.normalized * 0.2f;
		return p;
	}

	private IEnumerator _Tumble()
	{
		animeManager.Play(CharaAnime.Tumble1);
		WaitForSecond(Random.Range(1.0f, 2.0f));
		yield return null;

		PlayAnimeAsync(CharaAnime.Tumble2);
		yield return null;
	}

	/// <summary>
	/// After a random wait of 0 to 1 seconds, the rider returns to normal size and jumps from its
	/// nudged seat position to the first point of the get-off path. It then leaves the train and
	/// may tumble before walking the rest of the path.
	/// </summary>
	private IEnumerator _GetOff()
	{
		MovePath path = trainmini.GetGetOffPath(param);

		WaitForSecond(Random.Range(0.0f, 1.0f));
		yield return null;

		// Get off from train

		SetLookDirection(path.points[0].position);

		_ResetCharaSize();

		Vector3 p = _RevisionToTrainCenter(GetPosition())
						+ new Vector3(0.0f, 0.3f, 0.0f);
		SetPosition(p);
		PlayJumpMotionAsync(path.points[0].position,
				DEFAULT_JUMP_SPEED, 1.5f);
		yield return null;

		train.Leave(param);

		// Mathf.Abs counts a fast train in either direction; a speed of 120 or more counts as
		// fast.
		bool tumble = Mathf.Abs(train.velocity) >= 120.0f;

		// Because && binds tighter than ||, this reads as (tumble && 70%) || 20%, so a slow ride
		// can still end in a tumble.
		if (tumble && Util.Percent(70) || Util.Percent(20)) {
			RunAsyncAndBlockedResume(_Tumble());
			yield return null;
		}

		// Go

		if (!RequestingAbort()) {
			PlayAnimeAsync(CharaAnime.GladMute, Random.Range(3, 5));
			yield return null;
		}

		// After a slow ride, or with a 10% chance after a fast one, the rider walks the path
		// normally; otherwise it steps point by point and may tumble along the way.
		if (!tumble || Util.Percent(10)) {
			MovePathAsync(path, 0.7f);
			yield return null;
		} else {
			foreach (var point in path.points) {
				Vector3 target = point.position;
				while (true) {
					Vector3 position = GetPosition();
					Vector3 f = target - position;
					float mag = f.magnitude;
					if (mag < 0.01f) {
						break;
					}	
					// The step length is min(mag, 1): a target 3 units away gives a 1-unit step,
					// and one 0.5 units away is reached in a single step. The loop ends once the
					// rider is within 0.01 of the target.
					Vector3 v = position + f * Mathf.Min(1.0f, 1.0f / mag);
					GotoRunningLinerNoNormalize(v);
					yield return null;

					// There is a 30% chance of another tumble after each step.
					if (Util.Percent(30)) {
						RunAsyncAndBlockedResume(_Tumble());
						yield return null;
					}
				}
			}
		}
	}

	/// <summary>
	/// Each frame it copies position, animation, left/right and front/back from the train's
	/// CharaInfo for this slot.
	/// </summary>
	private IEnumerator _Sit()
	{

		bool handshake = train.HandshakeEnable;
		bool judgedChangeAnime = false;
		while (!RequestingAbort() && !getoff) {
			Train.CharaInfo info = train.GetCharaInfo(param);
			Vector3 position = info.position;

			CharaAnime anime = info.anime;
			CharaAnime currentAnime = animeManager.CurrentAnime;
			// On a side seat, with handshake enabled and the part working, the handshake is
			// decided once with handShakePersent2 percent odds. The choice is kept because the
			// current animation stays the handshake one on later frames. Any other seat animation
			// clears the decision, so the next side-seat stretch rolls again.
			if(handshake && anime == CharaAnime.SitSide_WithoutTail
				     && decoparts.Working) {

				if(!judgedChangeAnime) {
					if(UnityEngine.Random.Range(0,100) <
							trainmini.handShakePersent2) {
						currentAnime = CharaAnime.SitSide_ShakeHandWithoutTail;
					}
					judgedChangeAnime = true;
				}

				if(currentAnime == CharaAnime.SitSide_ShakeHandWithoutTail) {
					anime = CharaAnime.SitSide_ShakeHandWithoutTail;
				}
			} else {
				judgedChangeAnime = false;
			}

			PlayLoop(anime);
			SetPosition(position);
			character.SetLeftOrRight(info.turn);
			character.SetFrontOrBack(info.front);
			animeManager.UpdateImage();
			yield return null;
		}
	}

	/// <summary>
	/// Faces front and repeats one dance cycle until abort or GetOff. A cycle is two Turn loops
	/// with about 60% odds (only while this state holds the dance and the part works), then
	/// GladMute2, then four Sing loops.
	/// </summary>
	private IEnumerator _Dance()
	{
		character.SetFront();
		while (!RequestingAbort() && !getoff) {

			bool turn = Random.value > 0.4f;

			if (turn && Dancing && decoparts.Working) {
				int turnCount = 2;
				for (int i = 0; i < turnCount; i++) {
					PlayLoopOnlyOnce(CharaAnime.Turn);
					yield return null;
				}
			}

			PlayAnimeAsync(CharaAnime.GladMute2, 2);
			yield return null;

			int singCount = 4;
			for (int i = 0; i < singCount; i++) {
				PlayLoopOnlyOnce(CharaAnime.Sing);
				yield return null;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Converts the character position with InverseTransformPoint, picks the nearest entry of
	/// trainmini.exitPoints in that space, and converts the result back with TransformPoint.
	/// </summary>
	private Vector3 _GetExitPoint()
	{
		return TransformPoint(
				Util.GetNearPoint(InverseTransformPoint(GetPosition()),
				trainmini.exitPoints));
	}

	private Vector3 _GetPositionOnTrain()
	{
		return train.GetCharaInfo(param).position;
	}
}
