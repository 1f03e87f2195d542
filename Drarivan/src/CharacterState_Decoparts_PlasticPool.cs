/*
 * Plays a pool decoration: the character walks to the entry point, jumps in, hops in place for a
 * random number of rounds and jumps out to the exit. The same state serves two decorations. A
 * BallPool param is recognised with an as cast and may choose a dive instead, while any other
 * param is cast to PlasticPool's. The effect prefab and its spawn points are kept in fields so
 * that _Splash can use them. _Splash is handed to the jump motions and also called after the dive,
 * and it spawns the effects and plays the matching sound.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ビニールプール / ボールプール: プールに飛び込んでぴょんぴょん跳ね、出口へ飛び出す。
/// BallPool hands over the same state with its own RoutineParam and may dive instead of jumping.
/// </summary>
public class CharacterState_Decoparts_PlasticPool : CharacterState_DecopartsBase
{
	private GameObject	effect;			// 波紋 / ボール
	private Vector3[]	effectPoints;	// 波紋の発生地点(部品のローカル座標)

	public CharacterState_Decoparts_PlasticPool(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_PlasticPool)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		animeManager.SetActiveShadow(true);

		if (decoparts is PlasticPool) {
			((PlasticPool)decoparts).Finish();
		} else if (decoparts is BallPool) {
			((BallPool)decoparts).Finish();
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// Shows the shadow before the base handling runs, because the routine hides it while the
		// character is in the pool.
		animeManager.SetActiveShadow(true);
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		Vector3 basePosition = decoparts.transform.localPosition;
		BallPool.RoutineParam ball = param_ as BallPool.RoutineParam;
		if (ball != null) {
			effect = ball.particle;
			// A ball pool has one spawn point and the plastic pool has two ripple points. One
			// effect is spawned at each point per splash.
			effectPoints = new Vector3[] { ball.particlePoint };
			if (ball.actionType == BallPool.ActionType.Dive) {
				RunAsyncAndBlockedResume(_Dive(ball, basePosition));
				yield return null;
				// The dive is a complete route of its own, so the jump sequence below is skipped.
				yield break;
			}
			RunAsyncAndBlockedResume(_Jump(basePosition + ball.entryPoint, basePosition + ball.jumpPoint, basePosition + ball.exitPoint, ball.jumpPointHigh,
				ball.termCountMin, ball.termCountMax, ball.jumpCountMin, ball.jumpCountMax));
			yield return null;
			yield break;
		}

		PlasticPool.RoutineParam param = (PlasticPool.RoutineParam)param_;
		effect = param.ripple;
		effectPoints = new Vector3[] { param.ripplePoint, param.ripplePoint1 };
		RunAsyncAndBlockedResume(_Jump(basePosition + param.entryPoint, basePosition + param.jumpPoint, basePosition + param.exitPoint, param.jumpPointHigh,
			param.termCountMin, param.termCountMax, param.jumpCountMin, param.jumpCountMax));
		yield return null;
	}

	private IEnumerator _Jump(Vector3 entryPosition, Vector3 jumpPosition, Vector3 exitPosition, Vector3 jumpHigh,
		int termCountMin, int termCountMax, int jumpCountMin, int jumpCountMax)
	{
		KeepGotoNoNormalize(entryPosition);
		yield return null;

		// プールへ飛び込む
		SetLookDirection(jumpPosition);
		animeManager.SetActiveShadow(false);
		playing = true;
		PlayJumpMotionAsync(jumpPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, _Splash);
		yield return null;
		SetPosition(jumpPosition);

		// Terms of splash jumps with a rest between them; jumpHigh is the height of each hop.
		int termCount = Random.Range(termCountMin, termCountMax);
		// Both loops check for an abort each time round, so an abort skips the remaining hops but
		// the character still jumps out to the exit.
		for (int term = 0; term < termCount && !RequestingAbort(); term++) {
			int jumpCount = Random.Range(jumpCountMin, jumpCountMax);
			for (int i = 0; i < jumpCount && !RequestingAbort(); i++) {
				character.SetFront();
				PlayJumpMotionAsync(jumpPosition, DEFAULT_JUMP_SPEED, jumpHigh.y, _Splash);
				yield return null;
				PlayAnimeAsync(CharaAnime.GladMute);
				yield return null;
			}
			animeManager.PlayLoop(CharaAnime.Wait);
			WaitForSecondWithRequestingAbort(1f);
			yield return null;
		}
		playing = false;

		// 出口へ飛び出す
		SetLookDirection(exitPosition);
		PlayJumpMotionAsync(exitPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, _Splash);
		yield return null;
		animeManager.SetActiveShadow(true);
	}

	private IEnumerator _Dive(BallPool.RoutineParam param, Vector3 basePosition)
	{
		Vector3 fromPosition = basePosition + param.entryPoint;
		Vector3 toPosition = basePosition + param.actionPoint;
		// Walking stops actionStartTiming of the way from entry to action point, and the dive arc
		// covers the rest.
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, param.actionStartTiming);
		KeepGotoNoNormalize(middlePosition);
		yield return null;

		SetLookDirection(toPosition);
		// The middle control point is raised by diveJumpHeight along Character.JumpVector above
		// the halfway point, so the curve arcs up and lands on the action point.
		Bezier2 bezier = new Bezier2(middlePosition, (toPosition + middlePosition) * 0.5f + Character.JumpVector * param.diveJumpHeight, toPosition);
		PlayAnimeAsync(CharaAnime.Jump1);
		yield return null;
		animeManager.Play(CharaAnime.Jump2);
		playing = true;
		bool switchAnime = false;
		for (float t = 0f; t < param.actionTime; ) {
			t += Time.deltaTime;
			// Clamped because t can overshoot actionTime on the last frame. The SetPosition after
			// the loop snaps to the exact end.
			float a = Mathf.Clamp01(t / param.actionTime);
			// The dive pose takes over once the arc passes action2StartTiming.
			if (!switchAnime && a > param.action2StartTiming) {
				animeManager.Play(CharaAnime.Dive);
				switchAnime = true;
			}
			SetPosition(bezier.GetPointAtTime(a));
			yield return null;
		}
		SetPosition(toPosition);
		animeManager.SetActiveShadow(false);
		_Splash();

		WaitForSecondWithRequestingAbort(Random.Range(param.minSitTime, param.maxSitTime));
		yield return null;
		playing = false;

		PlayAnimeAsync(CharaAnime.Tumble2);
		yield return null;
		animeManager.SetActiveShadow(true);

		// After tumbling out, the character hops to a point offset from the entry point and then
		// walks the remaining way to the entry.
		Vector3 landingPosition = fromPosition + param.diveLandingOffset;
		SetLookDirection(landingPosition);
		PlayJumpMotionAsync(landingPosition);
		yield return null;
		GotoWalkLinerNoNormalize(fromPosition);
		yield return null;
	}

	// 着水ごとに波紋(ボール)と音を出す
	private void _Splash()
	{
		if (decoparts is BallPool) {
			((BallPool)decoparts).PlaySE();
		} else {
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple, -1);
		}
		// The sound plays even without an effect prefab; only the spawning is skipped.
		if (effect == null) {
			return;
		}
		foreach (Vector3 point in effectPoints) {
			GameObject effectObject = GameObject.Instantiate(effect);
			effectObject.SetParent(decoparts.transform);
			// Spawn points are local to the decoration and converted with its TransformPoint, so
			// the same points work wherever the pool stands.
			effectObject.transform.position = decoparts.TransformPoint(point);
		}
	}
}
