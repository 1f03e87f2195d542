/*
 * Runs a character's turn on a single trampoline. It jumps from its spot onto the jump position
 * along a quadratic Bezier arc, then bounces 4 to 9 times in a small substepped spring simulation
 * that also squashes the trampoline. Finally it jumps out to a randomly chosen entry point.
 * beginPosition is saved first so OnDecopartsMoving can put back the position, the trampoline
 * scale and the shadow if the part moves mid-routine.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Trampoline : CharacterState_DecopartsBase
{
	private Trampoline.RoutineParam routineParam = null;
	private Transform charaTransform = null;
	private Transform shadow = null;
	private Vector3 shadowLocalPosition;
	
	/// <summary>
	/// Landing spot on the trampoline: the part's local position plus routineParam.jumpPosition.
	/// </summary>
	Vector3 jumpPosition = Vector3.zero;
	Vector3 beginPosition = Vector3.zero;
	Trampoline trampoline = null;
	/// <summary>
	/// Rest point of the bounce; each frame the character sits at positionY times JumpVector from
	/// here.
	/// </summary>
	Vector3 basePositon = Vector3.zero;
	Vector3 shadowBeginPositon;
	Vector3 shadowEndPosition;

	// 島では使わないので
	public static bool Used;

	/// <summary>
	/// Bounce state along JumpVector. It is shared by successive _Jump calls, so each bounce
	/// carries on from the last, and it is zeroed once after the first jump.
	/// </summary>
	float velocity = 0.0f;
	float positionY = 0.0f;

	public CharacterState_Decoparts_Trampoline(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Trampoline)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();

		if (decoparts != null) {
			((Trampoline)decoparts).Finish();
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		SetPosition(beginPosition);
		if (decoparts != null) {
			decoparts.transform.localScale = Vector3.one;
		}
		if (shadow != null) {
			shadow.localPosition = shadowLocalPosition;
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (Trampoline.RoutineParam)param_;
		// This local part position is distinct from the basePositon field, which holds the
		// character's rest point.
		Vector3 basePosition = decoparts.transform.localPosition;

		// 初期位置保持 resumeのあとに戻るために必須な処理
		beginPosition = GetPosition();

		trampoline = (Trampoline)decoparts;

		charaTransform = character.transform;	// キャラの子オブジェクトのトランスフォーム
		shadow = character.transform.Find("Shadow");	// キャラの影
		jumpPosition = basePosition + routineParam.jumpPosition;	// キャラの跳ぶ場所

		shadowLocalPosition = shadow.localPosition;	// キャラの影の位置を初期化

		RunAsyncAndBlockedResume(_FirstJump());
		yield return null;

		basePositon = GetPosition();
		positionY = 0.0f;
		velocity = 0.0f;
		character.SetFront();

		// キャラ跳ねる処理

		playing = true;

		trampoline.Jumping = true;

		// The int overload excludes the upper bound, giving 4 to 9 bounces; abort is checked
		// before each bounce.
		int jumpCount = UnityEngine.Random.Range(4, 10);

		for (; jumpCount > 0; jumpCount--) {
			if (RequestingAbort()) {
				break;
			}
			RunAsyncAndBlockedResume(_Jump());
			yield return null;
		}
		playing = false;

		decoparts.transform.localScale = new Vector3(1f,1f,1f);

		// 離脱
		RunAsyncAndBlockedResume(
			_LastJump(
				basePosition +
				routineParam.entryPoint[UnityEngine.Random.Range(0,routineParam.entryPoint.Length)]
				));
		yield return null;

		trampoline.Jumping = false;

		// 島ではタップ不可
		if (!FriendIslandController.In())
		{
			Used = true;
		}

		if (!RequestingAbort()) {
			GladAndQuit();
			yield return null;
		}
	}

	/// <summary>
	/// Each frame's motion is split into 16 substeps using the deltaTime read when the bounce
	/// began. Above zero, only param1 applies. At or below zero, a falling character gets param1
	/// plus the spring term positionY*param2, and a rising one gets param3. quit1 marks that the
	/// character has been airborne; quit2 marks a later push-up. The bounce ends at the first
	/// airborne substep after both are set.
	/// </summary>
	protected IEnumerator _Jump()
	{
		trampoline.PlayActionSound();

		bool quit1 = false;
		bool quit2 = false;

		// Scaling param2 and param3 by 0.9 to 1.1 makes each bounce slightly different.
		float param2 = trampoline.param2 * UnityEngine.Random.Range(0.9f, 1.1f);
		float param3 = trampoline.param3 * UnityEngine.Random.Range(0.9f, 1.1f);

		float dt = Time.deltaTime;
		while (true) {
			const int partition = 16;
			float dt2 = dt / partition;

			for (int i = 0; i < partition; i++) {
				if (positionY > 0.0f) {
					velocity += trampoline.param1 * dt2;
					quit1 = true;
					if (quit2) {
						yield break;
					}
				} else {
					if (velocity <= 0.0f) {
						velocity += (trampoline.param1 + positionY * param2) * dt2;
					} else {
						velocity += param3 * dt2;
						if (quit1) {
							quit2 = true;
						}
					}
				}

				positionY += velocity * dt2;
			}
			
			var jump = Character.JumpVector;
			if (positionY > 0.0f) {
				decoparts.transform.localScale = Vector3.one;
			} else {
				// While pressed, the squash is r = min(positionY/param4, param5), and the scale
				// becomes (1 - r*param6, 1 - r, 1). For example, positionY -0.2 with param4 -1,
				// param5 0.3 and param6 0.5 gives r 0.2 and a scale of (0.9, 0.8, 1). Zeroing
				// jump.z drops the depth part of the offset while pressed.
				float r = Mathf.Min(positionY / trampoline.param4, trampoline.param5);
				decoparts.transform.localScale = new Vector3(1.0f - r * trampoline.param6, 1.0f - r, 1.0f);
				jump.z = 0.0f;
			}
			var pos = jump * positionY;
			SetPosition(pos + basePositon);
			// Subtracting the offset keeps the shadow on the ground while the body moves.
			shadow.localPosition = shadowLocalPosition - pos;

			yield return null;
		}
	}

	/// <summary>
	/// The shadow's world start is its current spot; its end is shifted by the move from the
	/// current local position to target.
	/// </summary>
	void _ResetShadowParam(Vector3 target)
	{
		shadowBeginPositon = character.transform.position + shadowLocalPosition;
		shadowEndPosition = character.transform.position
			+ (target - charaTransform.localPosition)
				+ shadowLocalPosition;
	}

	void _ShadowLeap(float a)
	{
		shadow.position = Vector3.Lerp(shadowBeginPositon, shadowEndPosition, a);
	}

	private IEnumerator _FirstJump()
	{
		var begin = charaTransform.localPosition;
		character.Direction = character.GetDirectionByVector(_GetCenter() - begin);

		animeManager.PlayLoop(CharaAnime.Jump1);
		yield return null;

		RunAsyncAndBlockedResume(_Jump(begin, jumpPosition));
		yield return null;
	}

	private Vector3 _GetCenter()
	{
		return decoparts.transform.localPosition + Vector3.up;
	}

	private IEnumerator _LastJump(Vector3 target)
	{
		character.Direction = character.GetDirectionByVector(target - _GetCenter());

		RunAsyncAndBlockedResume(_Jump(jumpPosition, target));
		yield return null;

		animeManager.PlayLoop(CharaAnime.Jump3);
		yield return null;
	}

	/// <summary>
	/// The jump lasts as long as the Jump2 animation, with the arc's control point at the midpoint
	/// raised by JumpVector*JumpHeight. Stepping by deltaTime can stop short of the end: with a
	/// time of 0.5 and 0.2-second frames, alpha stops at 0.8. The final snap therefore puts both
	/// body and shadow at their end positions.
	/// </summary>
	IEnumerator _Jump(Vector3 from, Vector3 target)
	{
		_ResetShadowParam(target);

		animeManager.PlayLoop(CharaAnime.Jump2);
		float time = animeManager.GetAnimeLength(CharaAnime.Jump2);

		var jumpV = Character.JumpVector * character.JumpHeight;	// キャラの跳んだ際の上がり幅
		var bezier = new Bezier2(from, (from + target) * 0.5f + jumpV, target);	// 出発地、到着地、跳んだ際の高さ

		for ( float t = 0; t <= time; t += Time.deltaTime ) {	// 跳ぶアニメーション時間分だけ到着点までの軌跡を進行する
			float alpha = Mathf.Clamp01(t / time);
			charaTransform.localPosition = bezier.GetPointAtTime(alpha);
			shadow.position = Vector3.Lerp(shadowBeginPositon, shadowEndPosition, alpha);
			yield return null;
		}

		shadow.localPosition = shadowLocalPosition;
		charaTransform.localPosition = target;
	}
}
