/*
 * Drives a character through one use of an EndaiSparkler decoration. It walks to a point partway
 * between the entry and action points. Then it either sits, pours tea and shows the firework
 * effect, or jumps along an arc to the action point. After a random wait it stops the effect, gets
 * up, returns to a middle point and walks back to the entry point. routineParam is kept in a field
 * so that OnFinished can stop the effect and report useFlag if the state ends early.
 */
using System.Collections;
using UnityEngine;
using System;

public class CharacterState_Decoparts_EndaiSparkler : CharacterState_DecopartsBase {
	private EndaiSparkler.RoutineParam routineParam;

	//constructor
	public CharacterState_Decoparts_EndaiSparkler (Character chara, CharacterAnimeManager anime, object param, bool resume) : base (chara, anime, CharacterState.Decoparts_EndaiSparkler)
	{
	}

	public override void OnFinished ()
	{
		base.OnFinished();
		
		// routineParam stays null until DecopartsRoutine starts, so a state that finishes before
		// then skips this cleanup and the Finish call.
		if(decoparts != null && routineParam != null){
			routineParam.anim.Stop();
			routineParam.firework.SetActive(false);
			
			((EndaiSparkler)decoparts).Finish(routineParam.useFlag);
		}
	}
	
	//根本コルーチン
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed){
		routineParam = (EndaiSparkler.RoutineParam)param_;

		Vector3 basePosition = decoparts.transform.localPosition;
		EndaiSparkler endaiSparkler = decoparts.GetComponent<EndaiSparkler>();


		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 toPosition = basePosition + routineParam.actionPoint;


		// Example: entry (0,0,0), action (4,0,0) and actionStartTiming 0.25 give a middle point of
		// (1,0,0).
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.actionStartTiming);
		KeepGotoNoNormalize (middlePosition);
		yield return null;

		if(routineParam.actionType == EndaiSparkler.ActionType.Sit){
			// A destination with larger x gives BackLeft; equal or smaller x gives BackRight.
			Character.DIRECTION sitDirection = (fromPosition.x < toPosition.x) ? Character.DIRECTION.BackLeft : Character.DIRECTION.BackRight;
			character.Direction = sitDirection;
			animeManager.Play(CharaAnime.Sitdown, null);

			float t = 0f;
			float time = routineParam.actionTime;
			while(t < time){
				t += Time.deltaTime;
				// Vector3.Lerp clamps t / time to 1, so the last frame's overshoot stays at
				// toPosition. A zero actionTime skips the loop, and the SetPosition after the
				// branches places the character.
				SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
				yield return null;
			}

			// ティーポット操作アニメ再生
			animeManager.Play(CharaAnime.TeaPourBegin, null);
			yield return null;
			animeManager.PlayLoop(CharaAnime.TeaPourMiddle);

			// 演出実行
			routineParam.firework.SetActive(true);
			routineParam.anim.PlayDefault();
		}else if(routineParam.actionType == EndaiSparkler.ActionType.Dive){
			SetLookDirection(toPosition);

			// The control point sits halfway between the middle and landing points and is raised
			// by JumpVector times diveJumpHeight, which makes a single arc.
			Bezier2 bezier = new Bezier2(middlePosition, (toPosition + middlePosition) * 0.5f + Character.JumpVector * routineParam.diveJumpHeight, toPosition);

			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;
			animeManager.Play(CharaAnime.Jump2);
			
			float t = 0f;
			float time = routineParam.actionTime;
			bool switchAnime = false;
			while(t < time){
				t += Time.deltaTime;
				
				float percentage = Mathf.Clamp01(t / time);
				// switchAnime makes Dive start only once, on the first frame whose progress passes
				// action2StartTiming.
				if(!switchAnime && percentage > routineParam.action2StartTiming){
					animeManager.Play(CharaAnime.Dive);
					switchAnime = true;
				}
				
				SetPosition(bezier.GetPointAtTime(percentage));
				yield return null;
			}
			if(endaiSparkler != null){
				endaiSparkler.EmmitDustParticle();
			}
			
			// After a dive, the sit-up slide and the walk home start from the entry point plus
			// diveLandingOffset instead of the original middle point.
			middlePosition = fromPosition + routineParam.diveLandingOffset;
		}

		// しばし待機
		SetPosition(toPosition);
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
		yield return null;
		
		// 演出停止
		routineParam.anim.Stop();
		routineParam.firework.SetActive(false);
		
		// 帰宅行動
		animeManager.Play(CharaAnime.TeaPourEnd, null);
		yield return null;
		
		SetLookDirectionLR(fromPosition, false);
		animeManager.Play(CharaAnime.Situp, null);
		{
			float t = 0f;
			float time = routineParam.situpTime;
			while(t < time){
				t += Time.deltaTime;
				SetPosition(Vector3.Lerp(toPosition, middlePosition, t / time));
				yield return null;
			}
		}
		
		SetPosition(middlePosition);
		GotoWalkLinerNoNormalize(fromPosition, null);
		yield return null;
	}
}
