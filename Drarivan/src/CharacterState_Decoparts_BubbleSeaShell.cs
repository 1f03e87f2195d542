/*
 * Runs a customer visit to a BubbleSeaShell. DecopartsRoutine computes entry and target positions
 * as offsets from the shell's local position and starts EntryAction. The character walks to the
 * target and plays the configured loop. The shell then goes through PrepareDeco, StartDeco,
 * PrepareDeco again and ReleaseDeco, waiting on IsStateEnd after each prepare. After activeTime
 * the character walks back to the entry point. OnFinished and OnDecopartsMoving restore the shadow
 * and call Finish with the routine's type.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_BubbleSeaShell : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_BubbleSeaShell(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_BubbleSeaShell)
	{
	}

	/// <summary>
	/// Entering faces back and left, or back and right when the object is turned. Leaving faces
	/// front and right, or front and left when turned.
	/// </summary>
	private void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		if (IsEnteringRoom)
		{
			this.character.SetBack();
			if (this.objManager.HasTurned)
			{
				this.character.SetRight();
			}
			else
			{
				this.character.SetLeft();
			}
		}
		else
		{
			this.character.SetFront();
			if (this.objManager.HasTurned)
			{
				this.character.SetLeft();
			}
			else
			{
				this.character.SetRight();
			}
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		// Reads m_param.type, which is assigned only in DecopartsRoutine.
		base.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		this.playing = false;
		this.RestoreShadow();
		this.animeManager.SetActiveShadow(true);
		if (this.decoparts != null)
		{
			(this.decoparts as BubbleSeaShell).Finish(this.m_param.type);
		}
		yield return null;
		yield break;
	}

	public override void OnFinished()
	{
		base.OnFinished();
		this.RestoreShadow();
		this.animeManager.SetActiveShadow(true);
		if (this.decoparts != null)
		{
			(this.decoparts as BubbleSeaShell).Finish(this.m_param.type);
		}
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.m_deco = base.decoparts.GetComponent<BubbleSeaShell>();
		this.m_param = (param_ as BubbleSeaShell.RoutineParam);
		Vector3 basePos = this.m_deco.transform.transform.localPosition;
		this.m_entryPos = basePos + this.m_param.entryPoint;
		this.m_targetPos = basePos + this.m_param.targetPoint;
		this.m_charaAnime = this.m_param.charaAnime;
		this.m_activeTime = this.m_param.activeTime;
		BubbleSeaShell.ActionType type = this.m_param.type;
		// Only CUSTOMER_00 is supported. Any other type throws.
		if (type != BubbleSeaShell.ActionType.CUSTOMER_00)
		{
			throw new Exception("unknown customer type");
		}
		base.RunAsyncAndBlockedResume(this.EntryAction(), null, null);
		yield return null;
		yield break;
	}

	private IEnumerator EntryAction()
	{
		this.UpdateCharacterDivision(false);
		base.SetDirection(true);
		this.character.SetBack();
		base.GotoWalkLinerNoNormalize(this.m_targetPos, null, 1f);
		yield return null;
		base.PlayLoop(this.m_charaAnime);
		this.m_deco.PrepareDeco();
		// Waits for the shell to finish its prepare state before starting it; the same wait guards
		// the release later.
		while (!this.m_deco.IsStateEnd())
		{
			yield return null;
		}
		this.m_deco.StartDeco();
		float timer = this.m_activeTime;
		// The loop runs while timer >= 0, so it lasts at least one frame even when activeTime is
		// 0.
		while (timer >= 0f)
		{
			timer -= Time.deltaTime;
			yield return null;
		}
		this.m_deco.PrepareDeco();
		while (!this.m_deco.IsStateEnd())
		{
			yield return null;
		}
		this.m_deco.ReleaseDeco();
		base.GotoWalkLinerNoNormalize(this.m_entryPos, null, 1f);
		yield return null;
		yield break;
	}

	private BubbleSeaShell m_deco;

	private BubbleSeaShell.RoutineParam m_param;

	private Vector3 m_entryPos;

	private Vector3 m_targetPos;

	private CharaAnime m_charaAnime;

	private float m_activeTime;

	private Vector3 m_beforePos = Vector3.zero;
}
