/*
 * Walks the character to a sit point offset from the decoration's local position, then has it
 * either crouch or sleep for a random time before walking back to the entry point. OnFinished
 * passes the use mask to the decoration's Finish.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_FirePlace : CharacterState_DecopartsBase
{
	FirePlace.RoutineParam param = null;

	public CharacterState_Decoparts_FirePlace(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_FirePlace)
	{
	}

	public override void OnFinished()
	{
		base.OnFinished();
		if (this.decoparts != null && this.param != null)
		{
			((FirePlace)this.decoparts).Finish(this.param.useMask);
		}
	}
	
	protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{
		this.param = (FirePlace.RoutineParam)_param;
		Vector3 basePosition = this.decoparts.transform.localPosition;
		Vector3 entryPoint = basePosition + this.param.entryPoint;
		Vector3 sitEndPoint = basePosition + this.param.sitPoint;
		
		this.character.SetFront();
		SetDirection(false);
		
		this.GotoWalkLinerNoNormalize(sitEndPoint);
		
		yield return null;//Finish arrive normalize position
		
		// Random.Range(0, 100) yields 0 to 99, so sleepPro works as a percent chance to sleep:
		// with 30, rolls 0 to 30 sleep (31 of 100) and rolls 31 to 99 crouch.
		int random = this.param.sleepPro;
		if (Random.Range(0, 100) > random)
		{
			// Crouching faces left or right with even odds.
			character.Direction = Random.Range(0, 100) % 2 == 0 ? Character.DIRECTION.Left: Character.DIRECTION.Right;
			animeManager.PlayLoop(CharaAnime.Crouch, false);
			WaitForSecondWithRequestingAbort(Random.Range(this.param.minActionTime, this.param.maxActionTime));
			yield return null;
		}
		else
		{
			this.SetLookDirectionLR(this.decoparts.transform.localPosition, false);
			this.PlayAnimeAsync(CharaAnime.SleepBegin, false);
			yield return null;
			
			animeManager.PlayLoop(CharaAnime.SleepingOpenEye, false);
			WaitForSecondWithRequestingAbort(Random.Range(this.param.minActionTime, this.param.maxActionTime));
			yield return null;
		}

		this.GotoWalkLiner(entryPoint);
		yield return null;
		yield break;
	}
}
