/*
 * Runs a character's visit to a panda enclosure decoration, picking one scripted routine from the
 * action type in the routine parameter. Each routine runs to the entry point, moves to the exit
 * point, spends a random time between minActionTime and maxActionTime there, and returns to the
 * entry point. Left and right variants use mirrored facings, which also flip when the enclosure
 * IsTurned. DecopartsRoutine stores the enclosure and parameter in fields, so OnFinished can call
 * Finish with the mask flag. Both exit paths restore the shadow that the seated routines hide.
 */
using UnityEngine;
using System.Collections;
using System;

public class CharacterState_Decoparts_ZooPandaArea : CharacterState_DecopartsBase
{
	/// <summary>
	/// Set only by DecopartsRoutine and null until then, which OnFinished checks before calling
	/// Finish.
	/// </summary>
	private ZooPandaArea m_Decoparts;
	private ZooPandaArea.RoutineParam m_Param;
	
	public CharacterState_Decoparts_ZooPandaArea(Character chara, CharacterAnimeManager anime, object param, bool resume)
        : base(chara, anime, CharacterState.Decoparts_ZooPandaArea)
	{
	}
	
	/// <summary>
	/// Brings the shadow back first, so a visit ended while seated does not leave it hidden; Finish
	/// runs only once DecopartsRoutine has stored both fields.
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();
		
		this.RestoreShadow();
		if(this.m_Decoparts != null && this.m_Param != null)
		{
			this.m_Decoparts.Finish(this.m_Param.useMask);
		}
	}
	
	/// <summary>
	/// Restores the shadow and resets the enclosure's scale and rotation before handing off to the
	/// base routine.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		this.RestoreShadow();
		
		if(this.m_Decoparts != null)
		{
			this.m_Decoparts.gameObject.transform.localScale = Vector3.one;
			this.m_Decoparts.gameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		
		this.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);
		
		yield return null;
	}
	
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.m_Decoparts = (ZooPandaArea)this.decoparts;
		this.m_Param = (ZooPandaArea.RoutineParam)param_;
		// Initial facing is BackRight on a turned enclosure and Back otherwise, with the back
		// sprite shown.
		if(this.m_Decoparts.IsTurned() == true)
		{
			this.character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Back;
		}
		this.character.SetBack();
		
		yield return null;
		
		// PANDA_SMALL shares the left panda routine, which tests the type again to drive the small
		// panda. Action types with no case end the routine after the facing setup.
		switch(this.m_Param.actionType)
		{
		case ZooPandaArea.ActionType.SITDOWN_LEFT:
			this.RunAsyncAndBlockedResume(this._SitDownLeftAction(), null);
			break;
			
		case ZooPandaArea.ActionType.SITDOWN_RIGHT:
			this.RunAsyncAndBlockedResume(this._SitDownRightAction(), null);
			break;
			
		case ZooPandaArea.ActionType.PANDA_LEFT:
		case ZooPandaArea.ActionType.PANDA_SMALL:
			this.RunAsyncAndBlockedResume(this._PandaLeftAction(), null);
			break;
			
		case ZooPandaArea.ActionType.PANDA_RIGHT:
			this.RunAsyncAndBlockedResume(this._PandaRightAction(), null);
			break;
			
		case ZooPandaArea.ActionType.GUEST_LEFT_01:
			this.RunAsyncAndBlockedResume(this._GuestLeftAction(), null);
			break;
			
		case ZooPandaArea.ActionType.GUEST_RIGHT_01:
			this.RunAsyncAndBlockedResume(this._GuestRightAction(), null);
			break;
		}
	}
	
	private IEnumerator _GuestLeftAction()
	{
		this.GotoRunningLiner(this.m_Param.entryPoint, false);
		
		yield return null;
		
		this.GotoRunningLiner(this.m_Param.exitPoint, false);
		
		yield return null;
		
		// Facing is the reverse of the right guest routine: Back on a turned enclosure, BackRight
		// otherwise.
		if(this.m_Decoparts.IsTurned() == true)
		{
			this.character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.BackRight;
		}
		
		yield return null;
		
		// Time counts down by deltaTime each frame. rnd runs from 0 to 99 and is at most 10 for 11
		// of those values, so each frame has an 11 in 100 chance of a voice with GladMute2;
		// otherwise Wait plays.
		float time = UnityEngine.Random.Range(this.m_Param.minActionTime, this.m_Param.maxActionTime);
		while(time > 0.0f)
		{
			time -= Time.deltaTime;
			
			int rnd = UnityEngine.Random.Range(0, 100);
			if(rnd <= 10)
			{
				this.CatVoice();
				this.PlayAnimeAsync(CharaAnime.GladMute2);
			}
			else
			{
				this.PlayAnimeAsync(CharaAnime.Wait);
			}
			
			yield return null;
		}

		this.CatVoice();
		this.PlayAnimeAsync(CharaAnime.GladMute2, 2);
		
		yield return null;
		
		this.GotoRunningLiner(this.m_Param.entryPoint, false);
		
		yield return null;
	}
	
	/// <summary>
	/// Same steps as _GuestLeftAction; only the facing at the exit point is swapped.
	/// </summary>
	private IEnumerator _GuestRightAction()
	{
		this.GotoRunningLiner(this.m_Param.entryPoint, false);
		
		yield return null;
		
		this.GotoRunningLiner(this.m_Param.exitPoint, false);
		
		yield return null;
		
		if(this.m_Decoparts.IsTurned() == true)
		{
			this.character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Back;
		}
		
		yield return null;
		
		float time = UnityEngine.Random.Range(this.m_Param.minActionTime, this.m_Param.maxActionTime);
		while(time > 0.0f)
		{
			time -= Time.deltaTime;
			
			int rnd = UnityEngine.Random.Range(0, 100);
			if(rnd <= 10)
			{
				this.CatVoice();
				this.PlayAnimeAsync(CharaAnime.GladMute2);
			}
			else
			{
				this.PlayAnimeAsync(CharaAnime.Wait);
			}
			
			yield return null;
		}

		this.CatVoice();
		this.PlayAnimeAsync(CharaAnime.GladMute2, 2);
		
		yield return null;
		
		this.GotoRunningLiner(this.m_Param.entryPoint, false);
		
		yield return null;
	}
	
	private IEnumerator _PandaLeftAction()
	{
		this.GotoRunningLiner(this.m_Param.entryPoint, false);
		
		yield return null;
		
		// The panda routines reach the exit point with GotoRunningLinerNoNormalize, where the
		// guest routines use GotoRunningLiner for the same step.
		this.GotoRunningLinerNoNormalize(this.m_Param.exitPoint, false, 1f, false);
		
		yield return null;
		
		if(this.m_Decoparts.IsTurned() == true)
		{
			this.character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.BackRight;
		}
		
		yield return null;
		
		float time = UnityEngine.Random.Range(this.m_Param.minActionTime, this.m_Param.maxActionTime);
		
		this.PlayAnimeAsync(CharaAnime.GiveBambooWait);
		
		yield return null;
		
		while(time > 0.0f)
		{
			time -= Time.deltaTime;
			
			// Values 0 to 50 cover 51 of 100, so each frame has roughly even odds of playing a
			// panda animation together with GiveBamboo.
			if(UnityEngine.Random.Range(0, 100) <= 50)
			{
				if(this.m_Param.actionType == ZooPandaArea.ActionType.PANDA_SMALL)
				{
					this.m_Decoparts.PandaSmallPlay();
				}
				else
				{
					this.m_Decoparts.PandaBigLeftPlay();
				}

				this.PlayAnimeAsync(CharaAnime.GiveBamboo);
			}
			else
			{
				this.PlayAnimeAsync(CharaAnime.GiveBambooWait);
			}
			
			yield return null;
		}
		
		// The clear uses the same actionType test as the play loop, so the panda that was animated
		// is the one cleared.
		if(this.m_Param.actionType == ZooPandaArea.ActionType.PANDA_SMALL)
		{
			this.m_Decoparts.PandaSmallClear();
		}
		else
		{
			this.m_Decoparts.PandaBigLeftClear();
		}

		this.CatVoice();
		this.PlayAnimeAsync(CharaAnime.GladMute2, 2);
		
		yield return null;
		
		this.GotoRunningLiner(this.m_Param.entryPoint, false);
		
		yield return null;
	}
	
	/// <summary>
	/// Follows the left panda routine's steps with the mirrored facing, always driving the big
	/// right panda.
	/// </summary>
	private IEnumerator _PandaRightAction()
	{
		this.GotoRunningLiner(this.m_Param.entryPoint, false);
		
		yield return null;
		
		this.GotoRunningLinerNoNormalize(this.m_Param.exitPoint, false, 1f, false);
		
		yield return null;
		
		if(this.m_Decoparts.IsTurned() == true)
		{
			this.character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Back;
		}
		
		yield return null;
		
		this.PlayAnimeAsync(CharaAnime.GiveBambooWait);
		yield return null;
		
		float time = UnityEngine.Random.Range(this.m_Param.minActionTime, this.m_Param.maxActionTime);
		while(time > 0.0f)
		{
			time -= Time.deltaTime;
			
			if(UnityEngine.Random.Range(0, 100) <= 50)
			{
				this.m_Decoparts.PandaBigRightPlay();
				this.PlayAnimeAsync(CharaAnime.GiveBamboo);
			}
			else
			{
				this.PlayAnimeAsync(CharaAnime.GiveBambooWait);
			}
			
			yield return null;
		}
		
		this.CatVoice();
		this.m_Decoparts.PandaBigRightClear();
		
		this.PlayAnimeAsync(CharaAnime.GladMute2, 2);
		
		yield return null;
		
		this.GotoRunningLiner(this.m_Param.entryPoint, false);
		
		yield return null;
	}
	
	private IEnumerator _SitDownLeftAction()
	{
		// The approach point is 0.4 above exitPoint on y; the character jumps onto it and then
		// slides down onto exitPoint.
		Vector3 sit = new Vector3(0.0f, 0.4f, 0.0f);
		
		this.GotoRunningLiner(this.m_Param.entryPoint, false);
		
		yield return null;
		
		if(this.m_Decoparts.IsTurned() == true)
		{
			this.character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.BackRight;
		}
		
		yield return null;
		
		this.PlayJumpMotionAsync(this.m_Param.exitPoint + sit);
		
		yield return null;
		
		// The shadow stays hidden while seated; RestoreShadow brings it back at the end of this
		// routine, in OnFinished and in OnDecopartsMoving.
		this.HideShadow();
		
		yield return null;
		
		// Sideways facing is Right on a turned enclosure and Left otherwise, the opposite of
		// _SitDownRightAction.
		if(this.m_Decoparts.IsTurned() == true)
		{
			this.character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Left;
		}
		
		yield return null;
		
		float sitTime = 0.2f;
		this.animeManager.Play(CharaAnime.Sitdown);
		
		{
			float time = 0.0f;
			// Slides down over 0.2 seconds. The final t above 1 is clamped, so the character ends
			// exactly on exitPoint. For example, frames of 0.07 s give t 0.35, 0.7, then 1.05
			// clamped to 1.
			while(time < sitTime)
			{
				time += Time.deltaTime;
				this.SetPosition(Vector3.Lerp(this.m_Param.exitPoint + sit, this.m_Param.exitPoint, ((time / sitTime))));
				yield return null;
			}
		}
		
		// The seated time is random between minActionTime and maxActionTime, with Sit replayed
		// each frame.
		float time2 = UnityEngine.Random.Range(this.m_Param.minActionTime, this.m_Param.maxActionTime);
		while(time2 > 0.0f)
		{
			time2 -= Time.deltaTime;
			
			this.PlayAnimeAsync(CharaAnime.Sit);
			
			yield return null;
		}
		
		// Sitdown is replayed for getting up while the position rises back by the same 0.4.
		this.animeManager.Play(CharaAnime.Sitdown);
		
		yield return null;
		
		{
			float time = 0.0f;
			while(time < sitTime)
			{
				time += Time.deltaTime;
				this.SetPosition(Vector3.Lerp(this.m_Param.exitPoint, this.m_Param.exitPoint + sit, ((time / sitTime))));
				yield return null;
			}
		}
		
		this.PlayJumpMotionAsync(this.m_Param.entryPoint);
		
		yield return null;
		
		this.RestoreShadow();
		
		yield return null;
	}
	
	/// <summary>
	/// Same steps as _SitDownLeftAction, with both facings swapped.
	/// </summary>
	private IEnumerator _SitDownRightAction()
	{
		Vector3 sit = new Vector3(0.0f, 0.4f, 0.0f);
		
		this.GotoRunningLiner(this.m_Param.entryPoint, false);
		
		yield return null;
		
		if(this.m_Decoparts.IsTurned() == true)
		{
			this.character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Back;
		}
		
		yield return null;
		
		this.PlayJumpMotionAsync(this.m_Param.exitPoint + sit);
		
		yield return null;
		
		this.HideShadow();
		
		yield return null;
		
		if(this.m_Decoparts.IsTurned() == true)
		{
			this.character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			this.character.Direction = Character.DIRECTION.Right;
		}
		
		yield return null;
		
		float sitTime = 0.2f;
		this.animeManager.Play(CharaAnime.Sitdown);
		
		{
			float time = 0.0f;
			while(time < sitTime)
			{
				time += Time.deltaTime;
				this.SetPosition(Vector3.Lerp(this.m_Param.exitPoint + sit, this.m_Param.exitPoint, ((time / sitTime))));
				yield return null;
			}
		}
		
		float time2 = UnityEngine.Random.Range(this.m_Param.minActionTime, this.m_Param.maxActionTime);
		while(time2 > 0.0f)
		{
			time2 -= Time.deltaTime;
			
			this.PlayAnimeAsync(CharaAnime.Sit);
			
			yield return null;
		}
		
		this.animeManager.Play(CharaAnime.Sitdown);
		
		yield return null;
		
		{
			float time = 0.0f;
			while(time < sitTime)
			{
				time += Time.deltaTime;
				this.SetPosition(Vector3.Lerp(this.m_Param.exitPoint, this.m_Param.exitPoint + sit, ((time / sitTime))));
				yield return null;
			}
		}
		
		this.PlayJumpMotionAsync(this.m_Param.entryPoint);
		
		yield return null;
		
		this.RestoreShadow();
		
		yield return null;
	}
	
	private void CatVoice()
	{
		// Values 0 to 79 split 21, 20, 20 and 19 ways over the four voices, so CatVoice1 is
		// slightly favoured.
		int randomValue = UnityEngine.Random.Range(0, 80);
		
		if(randomValue <= 20)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice1, -1);
		}
		else if(randomValue <= 40)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice2, -1);
		}
		else if(randomValue <= 60)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice3, -1);
		}
		else
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.CatVoice4, -1);
		}
	}
}
