/*
 * Drives a character through a clock tower deco part. The character runs along route points, then
 * takes one of two paths. When isTop is set, it jumps up to an action point, performs one randomly
 * chosen action and jumps down to a landing point. Otherwise it sits at the action point with the
 * door shown open, then retraces the route and leaves. Every route, action, exit and landing
 * position is an offset from the deco part's local position. The routine parameter is kept in a
 * field so OnFinished and OnDecopartsMoving can pass its useFlag to Finish.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_CinderellaClockTower : CharacterState_DecopartsBase
{
	private CinderellaClockTower.RoutineParam routineParam;
	/// <summary>
	/// Character position captured when DecopartsRoutine starts.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_CinderellaClockTower(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_CinderellaClockTower)
	{
	}

    public override void OnFinished()
    {
        base.OnFinished();

        // routineParam is only assigned inside DecopartsRoutine, so this check covers a state that
        // ends before the routine ran.
        if (this.decoparts != null && this.routineParam != null)
		{
			((CinderellaClockTower) this.decoparts).Finish(this.routineParam.useFlag);

			// The non-top path shows the open door while sitting; putting the closed door back
			// here means a state ending mid-sit does not leave it open.
			if (!this.routineParam.isTop)
			{
				this.routineParam.doorClose.SetActive(true);
				this.routineParam.doorOpen.SetActive(false);
			}
		}
    }

    protected override IEnumerator OnDecopartsMoving()
	{
		this.RunAsyncAndBlockedResume(base.OnDecopartsMoving());

		// Cleared before Finish so the part is released with the character no longer marked as
		// playing.
		this.playing = false;

		if (this.decoparts != null && this.routineParam != null)
		{
			((CinderellaClockTower) this.decoparts).Finish(this.routineParam.useFlag);
		}

		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.routineParam = (CinderellaClockTower.RoutineParam) param_;
		this.defaultPosition = GetPosition();

		// Each route entry is an offset from the part, so offset (1,0,0) on a part at (5,2,0)
		// gives (6,2,0). The array needs at least one entry, because both branches index its last
		// element.
		var routes = new Vector3[this.routineParam.routes.Length];
	
		for (int i = 0; i < this.routineParam.routes.Length; i++)
        {
            routes[i] = this.decoparts.transform.localPosition + this.routineParam.routes[i];
        }

		var actionPosition = this.decoparts.transform.localPosition + this.routineParam.actionPoint;
		var exitPosition = this.decoparts.transform.localPosition + this.routineParam.exitPoint;
		var landingPosition = this.decoparts.transform.localPosition + this.routineParam.landingPoint;

		foreach (var route in routes)
		{
			GotoRunningLinerNoNormalize(route);
			yield return null;
		}
        
        if (this.routineParam.isTop)
        {
			var jumpStartPoint = routes[routes.Length - 1];

			// The control point sits at the midpoint of start and action point, raised by three
			// JumpVectors, which gives the jump its arc.
			var bezier = new Bezier2(jumpStartPoint, (jumpStartPoint + actionPosition) * 0.5f + Character.JumpVector * 3.0f, actionPosition);
			SetDirection(true);
			this.character.SetBack();
			this.animeManager.Play(CharaAnime.Jump1);
			while (this.animeManager.IsPlaying()) yield return null;

			SetDirection(true);
			this.character.SetBack();
			this.animeManager.SetActiveShadow(false);
			this.animeManager.Play(CharaAnime.Jump2);
			
			// Curve progress follows elapsed time over the Jump2 length, so with a 0.5 s
			// animation, t = 0.25 places the character halfway along the curve.
			var time = this.animeManager.GetAnimeLength(CharaAnime.Jump2);
			var t = 0f;

			while (this.animeManager.IsPlaying())
			{
				var param = Mathf.Clamp01(t / time);

				SetPosition(bezier.GetPointAtTime(param));
				t += Time.deltaTime;

				yield return null;
			}

			// The loop stops when the animation ends, which can be before param reaches 1, so the
			// end point is set explicitly.
			SetPosition(bezier.GetPointAtTime(1f));

			SetDirection(true);
			this.character.SetBack();
			this.animeManager.Play(CharaAnime.Jump3);
			while (this.animeManager.IsPlaying()) yield return null;

			SetDirection(true);
			this.character.SetFront();
			// The integer form of Random.Range excludes the upper bound, so this gives 0 to 3, and
			// 3 takes the default branch.
			var animNum = Random.Range(0, 4);
			var actionTime = Random.Range(this.routineParam.minActionTime, this.routineParam.maxActionTime);

			switch (animNum)
			{
				case 0 :
					this.animeManager.PlayLoop(CharaAnime.Wait);
					WaitForSecondWithRequestingAbort(actionTime);
					yield return null;
					break;

				case 1 :
					this.animeManager.PlayLoop(CharaAnime.Turn);
					WaitForSecondWithRequestingAbort(actionTime);
					yield return null;
					break;

				case 2 :
					this.animeManager.PlayLoop(CharaAnime.Sing);
					WaitForSecondWithRequestingAbort(actionTime);
					yield return null;
					break;

				default :
					PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false);
					yield return null;

					this.animeManager.PlayLoop(CharaAnime.SigPose);
					// SigPose only loops for a third of the rolled time, so a roll of 6 s holds
					// the pose for 2 s between the two reserve poses.
					WaitForSecondWithRequestingAbort(actionTime / 3f);
					yield return null;

					PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false);
					yield return null;
					break;
			}

			SetPosition(actionPosition);
			
			SetPosition(actionPosition);

			// The way down arcs higher, using four JumpVectors instead of three.
			var bezier2 = new Bezier2(actionPosition, (actionPosition + landingPosition) * 0.5f + Character.JumpVector * 4.0f, landingPosition);

			SetDirection(true);
			this.character.SetFront();
			this.animeManager.Play(CharaAnime.Jump1);
			while (this.animeManager.IsPlaying()) yield return null;

			SetDirection(true);
			this.character.SetFront();
			this.animeManager.Play(CharaAnime.Jump2);
			time = this.animeManager.GetAnimeLength(CharaAnime.Jump2);
			t = 0f;

			while (this.animeManager.IsPlaying())
			{
				var param = Mathf.Clamp01(t / time);

				SetPosition(bezier2.GetPointAtTime(param));
				t += Time.deltaTime;

				yield return null;
			}

			SetPosition(bezier2.GetPointAtTime(1f));

			SetDirection(true);
			this.character.SetFront();
			// Restores the shadow that was hidden for the whole stay at the top.
			this.animeManager.SetActiveShadow(true);
			this.animeManager.Play(CharaAnime.Jump3);
			while (this.animeManager.IsPlaying()) yield return null;
		}
		else
		{
			SetPosition(actionPosition);
			SetDirection(true);
			SetDirection(true);
			this.character.SetFront();
			this.animeManager.Play(CharaAnime.Wait);
			this.routineParam.doorClose.SetActive(false);
			this.routineParam.doorOpen.SetActive(true);
			this.animeManager.SetActiveShadow(false);

			// Sits for a random float time between minActionTime and maxActionTime, counted with
			// frame deltas.
			float time_sit = Random.Range(this.routineParam.minActionTime, this.routineParam.maxActionTime);
			float t_sit = 0.0f;
			while(time_sit > t_sit)
			{
				t_sit += Time.deltaTime;
				yield return null;
			}

			this.routineParam.doorClose.SetActive(true);
			this.routineParam.doorOpen.SetActive(false);
			this.animeManager.SetActiveShadow(true);

			// After snapping to the last route point, the loop walks the rest back in reverse;
			// with three points it visits routes[1] and then routes[0].
			SetPosition(routes[routes.Length - 1]);

			for (int i = routes.Length - 2; i >= 0; --i)
			{
				GotoRunningLinerNoNormalize(routes[i]);
				yield return null;
			}
			
			GotoRunningLinerNoNormalize(exitPosition);
			yield return null;
		}

		// Both branches finish with a walk to the exit point.
		GotoWalkLinerNoNormalize(exitPosition);
	}
}
