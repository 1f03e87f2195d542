/*
 * Plays a hammock visit. The character runs to an entry point, jumps onto the hammock and sits.
 * Each frame it is moved by however far the hammock has swung, until the hammock reports its state
 * has ended or an abort is requested. Then it gets up, releases the hammock and jumps back to the
 * entry point.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Rainbow hammock: jump onto the hammock, lie in it while it swings, then jump back down and
/// leave.
/// </summary>
public class CharacterState_Decoparts_RainbowHammock : CharacterState_DecopartsBase
{
	/// <summary>
	/// Both fields are set at the start of DecopartsRoutine; OnFinished calls Finish only when both
	/// are set.
	/// </summary>
	private RainbowHammock m_deco = null;
	private RainbowHammock.RoutineParam m_param = null;

	public CharacterState_Decoparts_RainbowHammock( Character chara, CharacterAnimeManager anime, object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_RainbowHammock )
	{
	}

	/// <summary>
	/// Clears playing and restores the shadow after the base move runs, undoing what the routine
	/// set while on the hammock.
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		this.playing = false;
		RestoreShadow();
		yield return null;
	}

	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		if( this.m_deco != null && this.m_param != null )
		{
			this.m_deco.Finish( this.m_param.type );
		}
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		this.m_deco = this.decoparts.GetComponent<RainbowHammock>();
		this.m_param = ( RainbowHammock.RoutineParam )param_;

		// The param points are offsets from the hammock's local position.
		var basePos = this.m_deco.transform.localPosition;
		Vector3 entryPos = basePos + this.m_param.entryPoint;
		Vector3 jumpPos = basePos + this.m_param.jumpPoint;

		GotoRunningLinerNoNormalize( entryPos );
		yield return null;

		// ハンモックに飛び乗る
		SetLookDirectionLR( jumpPos );
		PlayJumpMotionAsync( jumpPos );
		yield return null;
		HideShadow();

		this.playing = true;
		this.m_deco.StartDeco();
		// Captured right after StartDeco, so only later movement is applied. Example: if GetPos
		// goes from (0,1,0) to (0,0.8,0), the character sits at jumpPos + (0,−0.2,0).
		Vector3 startHammock = this.m_deco.GetPos();
		PlayAnimeAsync( CharaAnime.SwingHammockSitting_Start );
		yield return null;
		PlayLoop( CharaAnime.Sit );

		// 揺れが収まるまでハンモックの動きに合わせる
		while( !this.m_deco.IsStateEnd() )
		{
			if( RequestingAbort() )
			{
				break;
			}
			SetPosition( jumpPos + ( this.m_deco.GetPos() - startHammock ) );
			yield return null;
		}
		// Snaps back to the jump point so the character gets up from the resting spot.
		SetPosition( jumpPos );
		this.playing = false;

		PlaySitupAnimeAsync();
		yield return null;

		// The hammock is released only after the Situp animation, before the jump back down.
		this.m_deco.ReleaseDeco();
		RestoreShadow();
		SetLookDirectionLR( entryPos );
		PlayJumpMotionAsync( entryPos );
		yield return null;
		SetNormalizePosition();
	}
}
