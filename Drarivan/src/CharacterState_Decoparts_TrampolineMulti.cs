/*
 * Runs one character's turn on a trampoline shared by several characters. It records its
 * routineParam as the trampoline's last route, marks itself READY, and waits facing front until
 * trampoline.StateReady() is true. Then it jumps on and bounces the count given by
 * TrampolineMultiPlayingCount for its index. On even-numbered bounces it may do a mid-air action
 * when CanJumpingAction allows. It leaves to its own entry point and finally marks its state END.
 * OnDecopartsMoving and OnFinished restore the shadow, the position or slot, and the trampoline.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_TrampolineMulti : CharacterState_DecopartsBase
{
	private TrampolineMulti.RoutineParam routineParam = null;
	private TrampolineMulti trampoline = null;
	private Transform charaTransform = null;
	private Transform shadow = null;
	private Vector3 shadowLocalPosition;

	Vector3 jumpPosition = Vector3.zero;
	Vector3 beginPosition = Vector3.zero;
	Vector3 basePositon = Vector3.zero;
	Vector3 shadowBeginPositon;
	Vector3 shadowEndPosition;

	/// <summary>
	/// Set when a mid-air action starts and cleared whenever the character is back on the surface.
	/// While set, it selects Idarm over Jump2 and blocks a second action in the same flight.
	/// </summary>
	bool m_ActionTrigger;

	// 島では使わないので
	public static bool Used;

	float velocity = 0.0f;
	float positionY = 0.0f;

	public CharacterState_Decoparts_TrampolineMulti(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_TrampolineMulti)
	{
	}
	/// <summary>
	/// The shadow is restored before the base teardown and then re-enabled. Finish runs only if
	/// DecopartsRoutine got far enough to store routineParam.
	/// </summary>
	public override void OnFinished()
	{
		RestoreShadow();
		base.OnFinished();
		animeManager.SetActiveShadow(true);
		if (decoparts != null && routineParam != null) {
			((TrampolineMulti)decoparts).Finish(routineParam.index);
		}
	}

	/// <summary>
	/// Puts back the shadow, the saved position and the trampoline scale, and stops the
	/// trampoline's play with KillPlay, before the base handling runs.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		SetPosition(beginPosition);
		animeManager.SetActiveShadow(true);
		if (shadow != null) {
			shadow.localPosition = shadowLocalPosition;
		}
		if (decoparts != null) {
			decoparts.transform.localScale = Vector3.one;
			((TrampolineMulti)decoparts).KillPlay();
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (TrampolineMulti.RoutineParam)param_;
		Vector3 basePosition = decoparts.transform.localPosition;

		// 初期位置保持 resumeのあとに戻るために必須な処理
		beginPosition = GetPosition();

		trampoline = (TrampolineMulti)decoparts;

		charaTransform = character.transform;	// キャラの子オブジェクトのトランスフォーム
		shadow = character.transform.Find("Shadow");	// キャラの影
		jumpPosition = basePosition + routineParam.jumpPosition;	// キャラの跳ぶ場所

		shadowLocalPosition = shadow.localPosition;	// キャラの影の位置を初期化

		// 自分の位置と状態を保持する
		trampoline.SetCurrentLastRoute(routineParam);
		routineParam.state = TrampolineMulti.TrampolinState.READY;

		// While waiting, the character loops Wait and faces front, turned left or right according
		// to objManager.HasTurned.
		while (!trampoline.StateReady()) {
			animeManager.PlayLoop(CharaAnime.Wait, false);
			UpdateCharacterDivision(IsEnteringRoom: false);
			yield return null;
		}

		SetLookDirection(jumpPosition);
		RunAsyncAndBlockedResume(_FirstJump());
		yield return null;

		basePositon = GetPosition();
		positionY = 0.0f;
		velocity = 0.0f;
		character.SetFront();

		// キャラ跳ねる処理

		playing = true;

		trampoline.Jumping = true;

		// The count runs from jumpCount down to 1, and even i allows an action; a count of 5 gives
		// i = 5, 4, 3, 2, 1, so actions may happen on 4 and 2.
		int jumpCount = trampoline.TrampolineMultiPlayingCount(routineParam.index);

		for (int i = jumpCount; i > 0; i--) {
			if (RequestingAbort()) {
				break;
			}
			RunAsyncAndBlockedResume(_Jump(i % 2 == 0));
			yield return null;
		}
		playing = false;

		decoparts.transform.localScale = new Vector3(1f,1f,1f);

		// 離脱
		RunAsyncAndBlockedResume(
			_LastJump(
				basePosition +
				routineParam.entryPoint));
		yield return null;

		// 島ではタップ不可
		if (!FriendIslandController.In())
		{
			Used = true;
		}

		if (!RequestingAbort()) {
			GladAndQuit();
			yield return null;
		}

		routineParam.state = TrampolineMulti.TrampolinState.END;
		yield return null;
	}

	protected IEnumerator _Jump(bool even)
	{
		trampoline.PlayActionSound();

		bool quit1 = false;
		bool quit2 = false;

		float param2 = trampoline.param2 * UnityEngine.Random.Range(0.9f, 1.1f);
		float param3 = trampoline.param3 * UnityEngine.Random.Range(0.9f, 1.1f);

		float dt = Time.deltaTime;
		while (true) {
			const int partition = 16;
			// This threshold is taken once per frame, before the substeps; a height of 3 gives 1.5
			// times less, that is 2.
			var _position = positionY / 1.5f;
			float dt2 = dt / partition;

			for (int i = 0; i < partition; i++) {
				if (positionY > 0.0f) {
					if (even) {
						// An action fires while airborne on an even bounce, once velocity falls
						// below positionY/1.5, if none has fired this flight and the trampoline
						// allows it.
						if (velocity < _position&& m_ActionTrigger == false) {
							if (trampoline.CanJumpingAction()) {
								RunAsyncAndBlockedResume(_Turn());
							}
						}
					}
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
				float r = Mathf.Min(positionY / trampoline.param4, trampoline.param5);
				decoparts.transform.localScale = new Vector3(1.0f - r * trampoline.param6, 1.0f - r, 1.0f);
				jump.z = 0.0f;
				// Touching the surface clears the action flag so the next even flight can act
				// again.
				m_ActionTrigger = false;
			}
			var pos = jump * positionY;
			SetPosition(pos + basePositon);
			shadow.localPosition = shadowLocalPosition - pos;
			// Replaying GetAnime every frame keeps Idarm visible during an action and Jump2
			// otherwise.
			animeManager.PlayLoop(GetAnime());
			yield return null;
		}
	}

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

	IEnumerator _FirstJump()
	{
		animeManager.SetActiveShadow(false);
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

	/// <summary>
	/// The guard makes the action one-shot: it sets the flag, plays the animation GetAnime now
	/// returns (Idarm), and waits for its length.
	/// </summary>
	private IEnumerator _Turn()
	{
		if (m_ActionTrigger == false) {
			m_ActionTrigger = true;

			var i = GetAnime();
			PlayAnimeAsync(i);
			yield return new WaitForSeconds(animeManager.GetAnimeLength(i));
		}
	}

	private IEnumerator _LastJump(Vector3 target)
	{
		character.Direction = character.GetDirectionByVector(target - _GetCenter());

		RunAsyncAndBlockedResume(_Jump(jumpPosition, target));
		yield return null;

		animeManager.PlayLoop(CharaAnime.Jump3);
		yield return null;
	}

	IEnumerator _Jump(Vector3 from, Vector3 target)
	{
		_ResetShadowParam(target);

		// Jump2 is not started over an action already in progress.
		if (m_ActionTrigger == false) {
			animeManager.PlayLoop(CharaAnime.Jump2);
		}
		float time = animeManager.GetAnimeLength(CharaAnime.Jump2);

		var jumpV = Character.JumpVector * character.JumpHeight;	// キャラの跳んだ際の上がり幅
		var bezier = new Bezier2(from, (from + target) * 0.5f + jumpV, target);	// 出発地、到着地、跳んだ際の高さ

		for (float t = 0; t <= time; t += Time.deltaTime) {  // 跳ぶアニメーション時間分だけ到着点までの軌跡を進行する
			float alpha = Mathf.Clamp01(t / time);
			charaTransform.localPosition = bezier.GetPointAtTime(alpha);
			shadow.position = Vector3.Lerp(shadowBeginPositon, shadowEndPosition, alpha);
			yield return null;
		}

		shadow.localPosition = shadowLocalPosition;
		charaTransform.localPosition = target;
	}

	private CharaAnime GetAnime()
	{
		return m_ActionTrigger ? CharaAnime.Idarm : CharaAnime.Jump2;
	}

	/// <summary>
	/// Entering a room faces the character back, turned left if objManager.HasTurned is true and
	/// right if not. Otherwise it faces front with the sides swapped. Only the non-entering case is
	/// used here.
	/// </summary>
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if (IsEnteringRoom) {
			character.SetBack();
			if (objManager.HasTurned) {
				character.SetLeft();
			} else {
				character.SetRight();
			}
		} else {
			character.SetFront();
			if (objManager.HasTurned) {
				character.SetRight();
			} else {
				character.SetLeft();
			}
		}
	}
}
