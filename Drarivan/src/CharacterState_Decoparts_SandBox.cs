/*
 * Drives one visit to a sandbox decoration as a single coroutine. The character walks to the entry
 * point, then jumps along a curve to the action point while the drop shadow fades and slides; the
 * jump ends in a tumble or a landing. It then plays each queued action in order and leaves by a
 * jump or a hop back. The routine parameter is stored in a field when the routine starts.
 * OnFinished passes its useFlag to the sandbox's Finish only once that field is set, and the
 * helper coroutines read the same field.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ActionType = SandBox.ActionType;

public class CharacterState_Decoparts_SandBox : CharacterState_DecopartsBase
{
	/// <summary>
	/// Null until DecopartsRoutine runs, which is why OnFinished checks it before calling Finish.
	/// </summary>
	SandBox.RoutineParam routineParam;

	public CharacterState_Decoparts_SandBox(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_SandBox)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished ();

		RestoreShadow();

		if (decoparts != null && routineParam != null)
		{
			SandBox d = (SandBox)decoparts;
			d.Finish(routineParam.useFlag);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (SandBox.RoutineParam)param_;
		SandBox sandBox = decoparts.GetComponent<SandBox>();

		Vector3 basePosition = decoparts.transform.localPosition;
		// entryPoint and actionPoint are offsets from the decoration's local position;
		// basePosition keeps that origin for the JumpMove points.
		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		Vector3 jumpPosition = decoparts.transform.localPosition + routineParam.actionPoint;

		var shadowTransform = animeManager.shadow.transform;
		var sprite = shadowTransform.GetComponent<exSprite>();
		var shadowActived = shadowTransform.gameObject.activeSelf;
		var beginShadow = character.transform.position + DEFAULT_SHADOW_LOCALPOSITION;
		// The shadow end is the start moved by the same offset as the jump (entry to action
		// point), so the shadow slides under the arc.
		var endShadow = beginShadow - entryPosition + jumpPosition;

		// Unity's integer Random.Range excludes the upper bound, so the roll is 1 to 98; with
		// ProbabilityWillTumble 30, rolls 1 to 29 tumble, 29 cases of 98.
		var TumbleFlag = Random.Range(1, 99) < routineParam.ProbabilityWillTumble;

		var isAlreadyEmitParticle = false;
		var isTumble = false;


		// 穴の入口に移動
		KeepGotoNoNormalize (entryPosition);

		yield return null;

		playing = true;

		// 向きの設定
		character.Direction = (entryPosition.x < jumpPosition.x ? Character.DIRECTION.Front : Character.DIRECTION.Back) | Character.DIRECTION.Right;

		// ジャンプ直前モーション
		animeManager.Play(CharaAnime.Jump1);
		while (animeManager.IsPlaying())
		{
			yield return null;
		}

		// A tumble uses a low arc (height factor 0.35) and a fixed 1.1 s flight; a normal jump
		// uses factor 2 and lasts as long as the Jump2 animation.
		var bezier = generateBezier(entryPosition, jumpPosition, (TumbleFlag) ? 0.35f : 2f);

		// ジャンプモーション
		animeManager.Play(CharaAnime.Jump2);

		var totalTime = (TumbleFlag) ? 1.1f : animeManager.GetAnimeLength(CharaAnime.Jump2);
		for (float t = 0; t <= totalTime; t += Time.deltaTime)
		{
			var p = Mathf.Clamp01(t / totalTime);
			SetPosition(bezier.GetPointAtTime(p));

			// ドロップシャドウ更新
			var active = false;
			// The shadow fades out over the first fifth of the flight, is hidden in the middle,
			// and fades back in over the last fifth: p 0.1 gives alpha 0.5, and p 0.9 gives (0.9 -
			// 0.8) / 0.2 = 0.5.
			if (p < 0.2f)
			{
				active = true;
				sprite.color = new Color(1, 1, 1, 1 - p / 0.2f);
			}
			else if (p > 0.8f)
			{
				active = true;
				sprite.color = new Color(1, 1, 1, (p - 1 + 0.2f) / 0.2f);
			}
			else
			{
				active = false;
			}

			if (shadowActived != active)
			{
				shadowActived = active;
				shadowTransform.gameObject.SetActive(active);
			}
			shadowTransform.position = Vector3.Lerp(beginShadow, endShadow, p);

			// トンネルの場合の地面に入るときのモーション
			if (isTumble == false &&
			    p > 0.3f)
			{
				// isTumble makes Tumble1 start once, on the first frame past 30% of the flight,
				// and only when tumbling.
				if (TumbleFlag)
				{
					isTumble = true;
					animeManager.Play(CharaAnime.Tumble1);
				}
			}

			// 砂煙再生処理
			if (isAlreadyEmitParticle == false &&
			    p > 0.6f)
			{
				// Dust is emitted once, past 60%, only when tumbling; the bool tells the sandbox
				// whether the jump goes toward larger x.
				if (TumbleFlag)
				{
					isAlreadyEmitParticle = true;
					sandBox.EmitDustParticle(SandBox.DustMode.Tumble, entryPosition.x < jumpPosition.x);
				}
			}

			yield return null;
		}

		if (TumbleFlag)
		{
			animeManager.Play(CharaAnime.Tumble2);
		}
		else
		{
			if (routineParam.jumpMoveFlag == false)
			{
				sandBox.EmitDustParticle(SandBox.DustMode.None, entryPosition.x < jumpPosition.x);
			}
			animeManager.Play(CharaAnime.Jump3);
		}
		while (animeManager.IsPlaying())
		{
			yield return null;
		}

		RestoreShadow();

		// Same Front/Back choice as the outward jump, but with the Left flag instead of Right for
		// the part after landing.
		character.Direction = (entryPosition.x < jumpPosition.x ? Character.DIRECTION.Front : Character.DIRECTION.Back) | Character.DIRECTION.Left;

		// Actions run in list order, and a repeated entry runs again; each case hands its
		// coroutine to RunAsyncAndBlockedResume and then yields a frame.
		foreach (var anime in routineParam.actionType)
		{
			switch (anime)
			{
			case ActionType.Glad:			RunAsyncAndBlockedResume(_GladAnimation(3, entryPosition, jumpPosition, true));		yield return null;	break;
			case ActionType.Look:			RunAsyncAndBlockedResume(_LookingAnimation());				yield return null;	break;
			case ActionType.Play:			RunAsyncAndBlockedResume(_KumadeAnimation());					yield return null;	break;
			case ActionType.Build:			RunAsyncAndBlockedResume(_BuildingAnimation(3, entryPosition, jumpPosition));		yield return null;	break;
			case ActionType.Sleep:			RunAsyncAndBlockedResume(_SleepingAnimation());					yield return null;	break;
			case ActionType.JumpMove:		RunAsyncAndBlockedResume(_JumpAroundAnimation(basePosition));			yield return null;	break;
			}
		}
		
		SetLookDirectionLR (entryPosition);

		// Without JumpMove the character jumps back to the entry point at height 2; with it, the
		// routine ends with a glad animation that emits no dust.
		if (routineParam.jumpMoveFlag == false)
		{
			Jump (entryPosition, 2f);
			yield return null;
		}
		else
		{
			RunAsyncAndBlockedResume(_GladAnimation(3, entryPosition, jumpPosition, false));
			yield return null;
		}

		playing = false;
	}

	Bezier2 generateBezier(Vector3 from, Vector3 to, float jumpHeight)
	{
		return new Bezier2(from, (from + to) * 0.5f + Character.JumpVector * jumpHeight, to);
	}

	IEnumerator _KumadeAnimation()
	{
		animeManager.PlayLoop(CharaAnime.Crouch);

		WaitForSecondWithRequestingAbort(Random.Range(0.3f, 0.8f));

		yield return null;

		var totalTime = 0.0f;
		// The limit is redrawn from minActionTime..maxActionTime at every check, and it is only
		// checked after a full Gathering and GatheringFast round.
		while (totalTime < Random.Range(routineParam.minActionTime, routineParam.maxActionTime))
		{
			// The integer range excludes 4, so Gathering repeats 1 to 3 times, and the wait below
			// counts that many animation lengths.
			var repeatNum = Random.Range(1, 4);
			animeManager.Play(CharaAnime.Gathering, repeatNum);
			for (float t = 0; t <= animeManager.GetAnimeLength(CharaAnime.Gathering) * repeatNum; t += Time.deltaTime)
			{
				totalTime += Time.deltaTime;
				yield return null;
			}

			animeManager.Play(CharaAnime.GatheringFast, 3);
			for (float t = 0; t <= animeManager.GetAnimeLength(CharaAnime.GatheringFast) * 3 + 0.1f; t += Time.deltaTime)
			{
				totalTime += Time.deltaTime;
				yield return null;
			}
		}

		animeManager.Play(CharaAnime.FarmCare);
		for (float t = 0; t <= animeManager.GetAnimeLength(CharaAnime.FarmCare); t += Time.deltaTime)
		{
			totalTime += Time.deltaTime;
			yield return null;
		}
	}

	IEnumerator _LookingAnimation()
	{
		animeManager.PlayLoop(CharaAnime.Crouch);

		WaitForSecondWithRequestingAbort(Random.Range(routineParam.minActionTime, routineParam.minActionTime + 2.0f));

		yield return null;
	}

	IEnumerator _SleepingAnimation()
	{
		animeManager.Play(CharaAnime.SleepBegin);
		for (float t = 0; t <= animeManager.GetAnimeLength(CharaAnime.SleepBegin); t += Time.deltaTime)
		{
			yield return null;
		}
		animeManager.PlayLoop(CharaAnime.Sleeping);

		// Integer overload, so the sleep lasts 3 or 4 seconds.
		WaitForSecondWithRequestingAbort(Random.Range(3, 5));

		yield return null;

		animeManager.Play(CharaAnime.SleepEnd);
		for (float t = 0; t <= animeManager.GetAnimeLength(CharaAnime.SleepEnd); t += Time.deltaTime)
		{
			yield return null;
		}
	}

	IEnumerator _BuildingAnimation(int MaxGladCount, Vector3 entryPosition, Vector3 jumpPosition)
	{
		var sandBox = decoparts.GetComponent<SandBox>();



		var count = 0;
		while (count < MaxGladCount)
		{
			animeManager.Play(CharaAnime.HammerNoTool);
			var anime = animeManager.exSpriteAnime;
			while (animeManager.IsPlaying())
			{
				// Dust fires on every game frame while the sprite shows frame 2, 5, 8 and so on,
				// so a sprite frame held for several game frames emits several times.
				if (anime.GetCurFrameIndex() % 3 == 2)
				{
					sandBox.EmitDustParticle(SandBox.DustMode.Build, entryPosition.x < jumpPosition.x);
				}
				yield return null;
			}

			++count;

			yield return null;
		}
	}

	IEnumerator _GladAnimation(int MaxGladCount, Vector3 entryPosition, Vector3 jumpPosition, bool WithParticle = true)
	{
		var sandBox = decoparts.GetComponent<SandBox>();

		animeManager.PlayLoop(CharaAnime.Wait);

		WaitForSecondWithRequestingAbort(Random.Range(0.5f, 1.5f));

		yield return null;

		var count = 0;
		while (count < MaxGladCount)
		{
			animeManager.Play(CharaAnime.GladMute);
			var anime = animeManager.exSpriteAnime;
			while (animeManager.IsPlaying())
			{
				if (anime.GetCurFrameIndex() == 6)
				{
					if (WithParticle)
					{
						sandBox.EmitDustParticle(SandBox.DustMode.Glad, entryPosition.x < jumpPosition.x);
					}
				}
				yield return null;
			}

			++count;

			yield return null;
		}
	}

	IEnumerator _JumpAroundAnimation(Vector3 basePosition)
	{
		for(var i = 0; i < routineParam.JumpingPoints.Length; ++i)
		{
			// The first half of the points face back and the rest face front: with 5 points
			// Length/2 is 2, so points 0 and 1 use SetBack and points 2 to 4 use SetFront.
			if (routineParam.JumpingPoints.Length / 2 <= i)
			{
				character.SetFront();
			}
			else
			{
				character.SetBack();
			}

			PlayJumpMotionAsync(routineParam.JumpingPoints[i] + basePosition, DEFAULT_JUMP_SPEED, 1.5f, null);

			yield return null;
		}
	}
}
