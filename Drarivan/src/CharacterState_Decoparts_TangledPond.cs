/*
 * Moves a character across a pond decoration. It runs to a start point set relative to the pond,
 * then takes one of two paths. On the sit path it makes one hop to a landing spot, sits for a
 * random time, and hops on to the finish point. On the stone path it makes four hops: across three
 * stones, then to the finish point. Each hop follows a three-point Bezier curve timed by the Jump2
 * animation, with a Jump1 takeoff and a Jump3 landing that each play to their end. OnFinished and
 * OnDecopartsMoving hand useFlag back to the pond through Finish, once DecopartsRoutine has stored
 * the param.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Pond routine: either jump onto a landing spot and sit, or hop across three stones, then walk to
/// the exit.
/// </summary>
public class CharacterState_Decoparts_TangledPond : CharacterState_DecopartsBase
{
	/// <summary>
	/// Stays null until DecopartsRoutine casts and stores it, so both exit paths check it before
	/// calling Finish.
	/// </summary>
	private TangledPond.RoutineParam routineParam;

	/// <summary>
	/// Holds the character's position as read by GetPosition when the routine starts.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;

	public CharacterState_Decoparts_TangledPond(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_TangledPond)
	{
	}

	/// <summary>
	/// Runs the base cleanup first and then releases the pond with useFlag. Nothing is released if
	/// the routine never started.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null && routineParam != null)
		{
			((TangledPond)decoparts).Finish(routineParam.useFlag);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// The base moving sequence runs to its end before playing is cleared and the pond is
		// released.
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		playing = false;
		if (decoparts != null && routineParam != null)
		{
			((TangledPond)decoparts).Finish(routineParam.useFlag);
		}
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (TangledPond.RoutineParam)param_;
		TangledPond bigpond = (TangledPond)decoparts;
		defaultPosition = GetPosition();
		// Param points are offsets from the pond, e.g. pond at (5,0,0) and offset (1,2,0) give
		// (6,2,0).
		Vector3 jumpStartPoint = decoparts.transform.localPosition + routineParam.jumpStartPoint;
		// routineParam.jumpPoint must hold at least three entries.
		Vector3[] jumpPoint = new Vector3[3]
		{
			decoparts.transform.localPosition + routineParam.jumpPoint[0],
			decoparts.transform.localPosition + routineParam.jumpPoint[1],
			decoparts.transform.localPosition + routineParam.jumpPoint[2]
		};
		Vector3 jumpFinishPoint = decoparts.transform.localPosition + routineParam.jumpFinishPoint;
		Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;
		Vector3 sitPosition = decoparts.transform.localPosition + routineParam.sitPoint;
		Vector3 landingPosition = decoparts.transform.localPosition + routineParam.landingPoint;
		// Stays set for the whole routine. OnDecopartsMoving clears it.
		playing = true;
		GotoRunningLinerNoNormalize(jumpStartPoint);
		yield return null;
		// isSit picks the path. The sit path faces with SetDirection(false) and the stone path
		// with SetDirection(true) throughout.
		if (routineParam.isSit)
		{
			// The curve's control point is the midpoint of the hop lifted by twice
			// Character.JumpVector, so every hop arcs upward.
			Bezier2 bezier = new Bezier2(jumpStartPoint, (jumpStartPoint + landingPosition) * 0.5f + Character.JumpVector * 2f, landingPosition);
			// Direction and front facing are set again before every animation phase of each hop.
			SetDirection(false);
			character.SetFront();
			// Takeoff plays to its end before the character moves. Only Jump2 carries it along the
			// curve.
			animeManager.Play(CharaAnime.Jump1);
			while (animeManager.IsPlaying())
			{
				yield return null;
			}
			SetDirection(false);
			character.SetFront();
			// The shadow is off from the first airborne phase until just before the final landing.
			animeManager.SetActiveShadow(false);
			animeManager.Play(CharaAnime.Jump2);
			// Jump2's length maps elapsed time onto 0–1 along the curve.
			float time = animeManager.GetAnimeLength(CharaAnime.Jump2);
			float t = 0f;
			while (animeManager.IsPlaying())
			{
				// Clamp01 keeps progress in 0–1 if Jump2 plays longer than its measured length.
				// For example, a length of 0.5 s with t at 0.6 s gives 1.
				float progress = Mathf.Clamp01(t / time);
				SetPosition(bezier.GetPointAtTime(progress));
				t += Time.deltaTime;
				yield return null;
			}
			// The last frame can stop short of the end, so the character is snapped onto it.
			SetPosition(bezier.GetPointAtTime(1f));
			// On the first landing the pond plays both its landing animation and a ripple.
			bigpond.LandingAnimation();
			bigpond.PlayRipple();
			SetDirection(false);
			character.SetFront();
			animeManager.Play(CharaAnime.Jump3);
			while (animeManager.IsPlaying())
			{
				yield return null;
			}
			animeManager.PlayLoop(CharaAnime.Sit);
			// Sits at sitPosition, then snaps back to landingPosition before the jump out.
			SetPosition(sitPosition);
			// Float Random.Range can return either bound, so the sit lasts between minSitTime and
			// maxSitTime inclusive.
			float time_sit = Random.Range(routineParam.minSitTime, routineParam.maxSitTime);
			float t_sit = 0f;
			while (time_sit > t_sit)
			{
				t_sit += Time.deltaTime;
				yield return null;
			}
			SetPosition(landingPosition);
			// The hop out starts from landingPosition rather than sitPosition, which is why the
			// position was snapped back just before.
			bezier = new Bezier2(landingPosition, (landingPosition + jumpFinishPoint) * 0.5f + Character.JumpVector * 2f, jumpFinishPoint);
			SetDirection(false);
			character.SetFront();
			animeManager.Play(CharaAnime.Jump1);
			while (animeManager.IsPlaying())
			{
				yield return null;
			}
			// On the hop out, LandingAnimation fires as soon as Jump1 ends, before the character
			// leaves the spot, and no ripple plays.
			bigpond.LandingAnimation();
			SetDirection(false);
			character.SetFront();
			animeManager.Play(CharaAnime.Jump2);
			time = animeManager.GetAnimeLength(CharaAnime.Jump2);
			t = 0f;
			while (animeManager.IsPlaying())
			{
				float progress = Mathf.Clamp01(t / time);
				SetPosition(bezier.GetPointAtTime(progress));
				t += Time.deltaTime;
				yield return null;
			}
			SetPosition(bezier.GetPointAtTime(1f));
			SetDirection(false);
			character.SetFront();
			// The shadow comes back before the final Jump3, so it shows on touchdown.
			animeManager.SetActiveShadow(true);
			animeManager.Play(CharaAnime.Jump3);
			while (animeManager.IsPlaying())
			{
				yield return null;
			}
		}
		else
		{
			// No-sit path: three hops across the stones, then one to the finish point.
			Bezier2 bezier = new Bezier2(jumpStartPoint, (jumpStartPoint + jumpPoint[0]) * 0.5f + Character.JumpVector * 2f, jumpPoint[0]);
			SetDirection(true);
			character.SetFront();
			animeManager.Play(CharaAnime.Jump1);
			while (animeManager.IsPlaying())
			{
				yield return null;
			}
			SetDirection(true);
			character.SetFront();
			animeManager.SetActiveShadow(false);
			animeManager.Play(CharaAnime.Jump2);
			float time = animeManager.GetAnimeLength(CharaAnime.Jump2);
			float t = 0f;
			while (animeManager.IsPlaying())
			{
				float progress = Mathf.Clamp01(t / time);
				SetPosition(bezier.GetPointAtTime(progress));
				t += Time.deltaTime;
				yield return null;
			}
			SetPosition(bezier.GetPointAtTime(1f));
			SetDirection(true);
			character.SetFront();
			animeManager.Play(CharaAnime.Jump3);
			while (animeManager.IsPlaying())
			{
				yield return null;
			}
			// Each stone hop starts at the point where the previous curve ended, so the hops chain
			// from stone 0 to 1 and then 1 to 2.
			bezier = new Bezier2(jumpPoint[0], (jumpPoint[0] + jumpPoint[1]) * 0.5f + Character.JumpVector * 2f, jumpPoint[1]);
			SetDirection(true);
			character.SetFront();
			animeManager.Play(CharaAnime.Jump1);
			while (animeManager.IsPlaying())
			{
				yield return null;
			}
			SetDirection(true);
			character.SetFront();
			animeManager.Play(CharaAnime.Jump2);
			time = animeManager.GetAnimeLength(CharaAnime.Jump2);
			t = 0f;
			while (animeManager.IsPlaying())
			{
				float progress = Mathf.Clamp01(t / time);
				SetPosition(bezier.GetPointAtTime(progress));
				t += Time.deltaTime;
				yield return null;
			}
			SetPosition(bezier.GetPointAtTime(1f));
			SetDirection(true);
			character.SetFront();
			animeManager.Play(CharaAnime.Jump3);
			while (animeManager.IsPlaying())
			{
				yield return null;
			}
			bezier = new Bezier2(jumpPoint[1], (jumpPoint[1] + jumpPoint[2]) * 0.5f + Character.JumpVector * 2f, jumpPoint[2]);
			SetDirection(true);
			character.SetFront();
			animeManager.Play(CharaAnime.Jump1);
			while (animeManager.IsPlaying())
			{
				yield return null;
			}
			SetDirection(true);
			character.SetFront();
			animeManager.Play(CharaAnime.Jump2);
			time = animeManager.GetAnimeLength(CharaAnime.Jump2);
			t = 0f;
			while (animeManager.IsPlaying())
			{
				float progress = Mathf.Clamp01(t / time);
				SetPosition(bezier.GetPointAtTime(progress));
				t += Time.deltaTime;
				yield return null;
			}
			SetPosition(bezier.GetPointAtTime(1f));
			SetDirection(true);
			character.SetFront();
			animeManager.Play(CharaAnime.Jump3);
			while (animeManager.IsPlaying())
			{
				yield return null;
			}
			// The last hop goes from stone 2 to the same finish point the sit path uses.
			bezier = new Bezier2(jumpPoint[2], (jumpPoint[2] + jumpFinishPoint) * 0.5f + Character.JumpVector * 2f, jumpFinishPoint);
			SetDirection(true);
			character.SetFront();
			animeManager.Play(CharaAnime.Jump1);
			while (animeManager.IsPlaying())
			{
				yield return null;
			}
			SetDirection(true);
			character.SetFront();
			animeManager.Play(CharaAnime.Jump2);
			time = animeManager.GetAnimeLength(CharaAnime.Jump2);
			t = 0f;
			while (animeManager.IsPlaying())
			{
				float progress = Mathf.Clamp01(t / time);
				SetPosition(bezier.GetPointAtTime(progress));
				t += Time.deltaTime;
				yield return null;
			}
			SetPosition(bezier.GetPointAtTime(1f));
			SetDirection(true);
			character.SetFront();
			// The shadow is restored only before this final landing, so it stays hidden over all
			// four stone hops.
			animeManager.SetActiveShadow(true);
			animeManager.Play(CharaAnime.Jump3);
			while (animeManager.IsPlaying())
			{
				yield return null;
			}
		}
		// Both paths end with a walk from the finish point to the exit point.
		GotoWalkLinerNoNormalize(exitPosition);
	}
}
