/*
 * Sends a character along a CommonDeco route for the bobsled. It runs through the move points,
 * faces the view position and idles with occasional GladMute2 plays while waitTime counts down,
 * then walks to the end point. Both cleanup overrides reset the rotation, restore the shadow and
 * release the decoration by the routine's index.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_Bobsled : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_Bobsled(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_Bobsled)
	{
	}

	public override void OnFinished()
	{
		this.RestoreShadow();
		base.OnFinished();
		base.SetRotate(0f);
		if (this.m_deco != null && this.m_param != null)
		{
			this.m_deco.Finish(this.m_param.index);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		this.RestoreShadow();
		base.SetRotate(0f);
		this.animeManager.SetActiveShadow(true);
		if (this.m_deco != null && this.m_param != null)
		{
			this.m_deco.Finish(this.m_param.index);
		}
		// This method has no yield, so the cleanup above runs as soon as it is called, and the
		// base enumerator is returned as is.
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.m_deco = (base.decoparts as CommonDeco);
		this.m_param = (param_ as CommonDeco.RoutineParam);
		base.GotoRunningLinerNoNormalize(this.m_param.movePoints, false, 1f, false);
		yield return null;
		base.SetLookDirection(this.m_param.viewPos);
		base.PlayLoop(CharaAnime.Wait);
		base.RunAsyncAndBlockedResume(this.WaitView(), null, null);
		yield return null;
		base.GotoWalkLinerNoNormalize(this.m_param.endPoint, null, 1f);
		yield return null;
		yield break;
	}

	private IEnumerator WaitView()
	{
		float timer = this.m_param.waitTime;
		// Each pass subtracts 1 however long it took, so the timer counts passes, not seconds. For
		// example, waitTime 3 gives passes at 3, 2, 1 and 0, four in all.
		while (timer >= 0f)
		{
			// n is 0 to 99, so values below 30 pick GladMute2 about 30% of the time.
			int n = UnityEngine.Random.Range(0, 100);
			if (n < 30)
			{
				base.PlayAnimeAsync(CharaAnime.GladMute2, 2, false);
				yield return null;
			}
			else
			{
				base.PlayLoop(CharaAnime.Wait);
				base.WaitForSecondWithRequestingAbort(1f);
				yield return null;
			}
			timer -= 1f;
		}
		yield break;
	}

	private CommonDeco.RoutineParam m_param;

	private CommonDeco m_deco;
}
