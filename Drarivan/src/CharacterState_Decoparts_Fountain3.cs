/*
 * Runs one of four fountain actions picked by the routine parameter: sitting, sleeping, standing
 * while facing a look position, or jumping in. Each action starts from the entry point; all except
 * the jump pass a middle point before sliding or walking to the action point and back. The points
 * are used directly as positions, not offset from the decoration. The playing flag is set once the
 * entry point is reached and cleared as the character leaves. OnFinished passes the use flag to
 * the decoration's Finish.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Fountain3 : CharacterState_DecopartsBase
{
	private Fountain3 Fountain3;
	private Fountain3.RoutineParam routineParam;
	public CharacterState_Decoparts_Fountain3(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_Fountain3)
	{
	}
	
	public override void OnFinished()
	{
		this.RestoreShadow();
		base.OnFinished();
		if (this.decoparts != null && this.routineParam != null)
		{
			((Fountain3)this.decoparts).Finish(this.routineParam.useFlag);
		}
	}

	/// <summary>
	/// Restores the shadow and resets the decoration's scale and rotation before the base move
	/// handling runs.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		this.RestoreShadow();
		if (this.decoparts != null)
		{
			this.decoparts.transform.localScale = Vector3.one;
			this.decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		this.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
	}
	
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.routineParam = (Fountain3.RoutineParam)param_;
		this.Fountain3 = this.decoparts.GetComponent<Fountain3>();
		Vector3 fromPosition = this.routineParam.entryPoint;
		Vector3 toPosition = this.routineParam.actionPoint;
		Vector3 middlePosition = this.routineParam.middlePoint;
		
		this.KeepGotoNoNormalize(fromPosition);
		
		yield return null;//Finish arrive normalize position
		
		playing = true;
		
		if (this.routineParam.actionType == global::Fountain3.ActionType.SitAround)
		{
			this.KeepGotoNoNormalize(middlePosition);
			yield return null;//Finish arrive normalize position
			
			// Direction is built from two bits: bit 0 is set when the entry is not left of the
			// action point, and bit 1 is set when the entry y is not below the action point's y
			// plus 0.3. Entry (2,0) and action (1,1) give 1 | 0 = 1.
			Character.DIRECTION sitDirection = (Character.DIRECTION)(((fromPosition.x < toPosition.x) ? 0 : 1) | ((fromPosition.y < toPosition.y + 0.3f) ? 0 : 2));
			this.character.Direction = sitDirection;

			this.animeManager.Play(CharaAnime.Sitdown2);
			
			// Slide from the middle point to the action point over actionTime; Lerp clamps t/time
			// at 1, and a zero actionTime skips the loop, so the SetPosition after it snaps
			// straight to the end.
			float t = 0f;
			float time = routineParam.actionTime;
			while (t < time)
			{
				t += Time.deltaTime;
				this.SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
				yield return null;
			}
			this.animeManager.PlayLoop(CharaAnime.Sit2, false);
			SetPosition(toPosition);

			this.WaitForSecondWithRequestingAbort(Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
			yield return null;
			
			this.SetLookDirection(fromPosition);
			
			this.animeManager.Play(CharaAnime.Situp2);
			
			// Rising runs the slide in reverse but times it with actionStartTiming instead of
			// actionTime.
			t = 0f;
			time = routineParam.actionStartTiming;
			while (t < time)
			{
				t += Time.deltaTime;
				this.SetPosition(Vector3.Lerp(toPosition, middlePosition, t / time));
				yield return null;
			}
			SetPosition(middlePosition);
			
			playing = false;
			
			this.GotoWalkLinerNoNormalize(fromPosition);
			yield return null;
		}
		else if (routineParam.actionType == global::Fountain3.ActionType.Sleep)
		{
			this.KeepGotoNoNormalize(middlePosition);
			yield return null;//Finish arrive normalize position
			
			// Same facing formula as the sitting branch.
			Character.DIRECTION sitDirection = (Character.DIRECTION)(((fromPosition.x < toPosition.x) ? 0 : 1) | ((fromPosition.y < toPosition.y + 0.3f) ? 0 : 2));
			this.character.Direction = sitDirection;

			this.animeManager.Play(CharaAnime.SleepBegin);
			
			float t = 0f;
			float time = routineParam.actionTime;
			while (t < time)
			{
				t += Time.deltaTime;
				this.SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
				yield return null;
			}
			this.animeManager.PlayLoop(CharaAnime.Sleeping, false);
			SetPosition(toPosition);
			
			this.WaitForSecondWithRequestingAbort(Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
			yield return null;
			
			this.SetLookDirection(fromPosition);
			
			this.animeManager.Play(CharaAnime.SleepEnd);
			
			t = 0f;
			time = routineParam.actionStartTiming;
			while (t < time)
			{
				t += Time.deltaTime;
				this.SetPosition(Vector3.Lerp(toPosition, middlePosition, t / time));
				yield return null;
			}
			SetPosition(middlePosition);
			
			playing = false;
			
			this.GotoWalkLinerNoNormalize(fromPosition);
			yield return null;
		}
		else if (routineParam.actionType == global::Fountain3.ActionType.Stand)
		{
			this.KeepGotoNoNormalize(middlePosition);
			yield return null;//Finish arrive normalize position
			this.KeepGotoNoNormalize(toPosition);
			yield return null;//Finish arrive normalize position
			
			// Standing has no slide: the character walks via the middle point and faces
			// lookPosition.
			this.SetLookDirection(routineParam.lookPosition);

			this.animeManager.PlayLoop(CharaAnime.Wait);
			this.animeManager.UpdateImage();
			
			this.WaitForSecondWithRequestingAbort(Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
			yield return null;

			playing = false;
			
			this.GotoWalkLinerNoNormalize(middlePosition);
			yield return null;
			
			this.GotoWalkLinerNoNormalize(fromPosition);
			yield return null;
		}
		else //Jump
		{
			this.SetLookDirection(toPosition);
			this.PlayJumpMotionAsync(toPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
			yield return null;
			
			if (this.routineParam.ripple != null)
			{
				this.InstantiateRippleBesideNyanko(this.routineParam.ripple, this.character.transform.position);
			}

			// Three GladMute plays at the action point; while each play runs, every update that
			// lands on frame 6 spawns another ripple pair, and one more frame is yielded after
			// each play ends.
			int MaxJumpCount = 3;
			int count = 0;
			while (count < MaxJumpCount)
			{
				this.animeManager.Play(CharaAnime.GladMute);
				
				exSpriteAnimation anime = this.animeManager.exSpriteAnime;
				while (this.animeManager.IsPlaying())
				{
					if (anime.GetCurFrameIndex() == 6 && this.routineParam.ripple != null)
					{
						this.InstantiateRippleBesideNyanko(this.routineParam.ripple, this.character.transform.position);
					}
					yield return null;
				}
				yield return null;//Finish arrive normalize position
				
				++count;
			}

			this.SetLookDirection(fromPosition);
			this.PlayJumpMotionAsync(fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
			yield return null;
		}

		yield break;
	}
	
	/// <summary>
	/// Spawns two copies of the ripple prefab under the decoration, half a unit left and right of
	/// the given world position, and plays the ripple sound once for the pair.
	/// </summary>
	private void InstantiateRippleBesideNyanko(GameObject rippleeffect, Vector3 nyankoPosition)
	{
		GameObject firstRipple = Object.Instantiate(rippleeffect);
		GameObject secondRipple = Object.Instantiate(rippleeffect);
		firstRipple.SetParent(this.decoparts.transform);
		secondRipple.SetParent(this.decoparts.transform);
		firstRipple.transform.position = nyankoPosition + new Vector3(-0.5f, 0f, 0f);
		secondRipple.transform.position = nyankoPosition + new Vector3(0.5f, 0f, 0f);

		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Ripple);
	}
}
