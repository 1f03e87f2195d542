/// <summary>
/// Moves a character through one slot of a cushion decoration. It runs to the slot's entry point
/// and route start, jumps onto the cushion, sleeps or sits there for a random time depending on the
/// slot's action type, then jumps off and runs back. The parameter's index selects the entry, exit
/// and route points. The cushion registers the character when the jump lands and unregisters it
/// before the jump off. Both OnFinished and OnDecopartsMoving restore the shadow and call Finish
/// with the parameter's usemask.
/// </summary>
public class CharacterState_Decoparts_Cat17Cushion : CharacterState_DecopartsBase
{
	private Cat17Cushion m_Decoparts;

	private Cat17Cushion.RoutineParam m_Param;

	public override void OnFinished()
	{
		base.RestoreShadow();
		if (this.m_Decoparts != null && this.m_Param != null)
		{
			this.m_Decoparts.Finish(this.m_Param.usemask);
		}
		base.OnFinished();
	}

	public CharacterState_Decoparts_Cat17Cushion(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_Cat17Cushion)
	{
	}

	protected override System.Collections.IEnumerator OnDecopartsMoving()
	{
		base.RestoreShadow();
		if (this.m_Decoparts != null)
		{
			// Resets the cushion's scale and rotation before finishing when the decoration is
			// moved.
			this.m_Decoparts.transform.localScale = UnityEngine.Vector3.one;
			this.m_Decoparts.transform.localRotation = UnityEngine.Quaternion.Euler(UnityEngine.Vector3.zero);
			this.m_Decoparts.Finish(this.m_Param.usemask);
		}
		base.RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null, null);
		yield return null;
		yield break;
	}

	protected override System.Collections.IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.m_Param = (Cat17Cushion.RoutineParam)param_;
		this.m_Decoparts = this.decoparts.GetComponent<Cat17Cushion>();
		// The whole sequence runs as a child routine that blocks resume.
		base.RunAsyncAndBlockedResume(this._JumpRoutine(), null, null);
		yield return null;
		yield break;
	}

	private System.Collections.IEnumerator _JumpRoutine()
	{
		// InRoute[0] is the ground point before the jump, InRoute[1] is the spot on the cushion,
		// and InRoute[2] is where SIT settles.
		base.GotoRunningLinerNoNormalize(this.m_Decoparts.EntryPointList[this.m_Param.index], false, 1f, false);
		yield return null;
		base.GotoRunningLinerNoNormalize(this.m_Decoparts.m_ActionParams[this.m_Param.index].InRoute[0], false, 1f, false);
		yield return null;
		base.SetLookDirection(this.m_Decoparts.m_ActionParams[this.m_Param.index].InRoute[1]);
		this.character.SetFront();
		// Registration waits until the jump reaches the cushion.
		System.Action onReached = delegate()
		{
			this.m_Decoparts.RegistCharacter(this.m_Param.index);
		};
		base.GotoJumpLinerNoNormalize(this.m_Decoparts.m_ActionParams[this.m_Param.index].InRoute[1], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, onReached);
		yield return null;
		this.WaitAsync(1f, true);
		yield return null;
		if (this.m_Decoparts.m_ActionParams[this.m_Param.index].ActionType == Cat17Cushion.ActionType.SLEEP)
		{
			base.SetLookDirection(this.m_Decoparts.LEFT_DOWN);
			this.PlayAnimeAsync(CharaAnime.SleepBegin, false);
			yield return null;
			this.PlayAnimeAndMoveAsync(CharaAnime.Sleeping, this.m_Decoparts.m_ActionParams[this.m_Param.index].InRoute[1], UnityEngine.Random.Range(this.m_Decoparts.m_MinSleepTime, this.m_Decoparts.m_MaxSleepTime));
			yield return null;
			this.PlayAnimeAsync(CharaAnime.SleepEnd, false);
			yield return null;
		}
		else if (this.m_Decoparts.m_ActionParams[this.m_Param.index].ActionType == Cat17Cushion.ActionType.SIT)
		{
			// The shadow stays hidden while sitting until RestoreShadow runs in OnFinished or
			// OnDecopartsMoving.
			this.HideShadow();
			this.PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, this.m_Decoparts.m_ActionParams[this.m_Param.index].InRoute[2], 0.3f);
			yield return null;
			this.PlayAnimeAndMoveAsync(CharaAnime.Sit2, this.m_Decoparts.m_ActionParams[this.m_Param.index].InRoute[2], 0.3f);
			yield return null;
			this.PlayAnimeAndMoveAsync(CharaAnime.Sit2, this.m_Decoparts.m_ActionParams[this.m_Param.index].InRoute[2], UnityEngine.Random.Range(this.m_Decoparts.m_MinSitTime, this.m_Decoparts.m_MaxSitTime));
			yield return null;
			this.PlayAnimeAndMoveAsync(CharaAnime.Situp2, this.m_Decoparts.m_ActionParams[this.m_Param.index].InRoute[1], 0.3f);
			yield return null;
		}
		this.WaitAsync(1f, true);
		yield return null;
		base.SetLookDirection(this.m_Decoparts.ExitPointList[this.m_Param.index]);
		this.character.SetBack();
		// The character is unregistered before jumping back to InRoute[0], facing the exit point.
		this.m_Decoparts.UnregistCharacter(this.m_Param.index);
		base.GotoJumpLinerNoNormalize(this.m_Decoparts.m_ActionParams[this.m_Param.index].InRoute[0], DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT, null);
		yield return null;
		base.GotoRunningLinerNoNormalize(this.m_Decoparts.EntryPointList[this.m_Param.index], false, 1f, false);
		yield return null;
		yield break;
	}
}
