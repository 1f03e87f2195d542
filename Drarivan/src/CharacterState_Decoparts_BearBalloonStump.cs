/*
 * Sends a character onto a bear balloon stump decoration. It runs to the stand point, starts the
 * decoration and sits at the seat point with a looping sit animation until the decoration reports
 * its state has ended. It then returns to the stand point, releases the decoration and walks to
 * the entry point. Positions are offsets from the decoration's local position, and both cleanup
 * paths restore the shadow and call Finish with the action type.
 */
using System.Collections;
using UnityEngine;
using System;

public class CharacterState_Decoparts_BearBalloonStump : CharacterState_DecopartsBase
{
	private BearBalloonStump m_deco = null;
	private BearBalloonStump.RoutineParam m_param = null;
	private Vector3 m_sitPoint;
	private Vector3 m_standPoint;
	private Vector3 m_endPos;

	// コンストラクタ.
	public CharacterState_Decoparts_BearBalloonStump(
		Character chara,
		CharacterAnimeManager anime,
		object param,
		bool resume )
		: base(
		  chara,
		  anime,
		  CharacterState.Decoparts_BearBalloonStump
		)
	{

	}

	/// <summary>
	/// Entering faces the character away, to the right when objManager.HasTurned and to the left
	/// otherwise; leaving faces it forward toward the opposite side.
	/// </summary>
	void UpdateCharacterDivision( bool IsEnteringRoom )
	{

		if( IsEnteringRoom )
		{
			// 画面奥向き
			character.SetBack();

			// 画面の左右はトンネル↔部屋の侵入方向
			if( this.objManager.HasTurned )
			{ character.SetRight(); }
			else { character.SetLeft(); }
		}
		else
		{
			// 画面手前向き
			character.SetFront();
			// 画面の左右は部屋↔トンネルの侵入方向
			if( this.objManager.HasTurned ) { character.SetLeft(); }
			else { character.SetRight(); }
		}
	}

	//! 移動中別パートへ移行.
	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume
		(
			base.OnDecopartsMoving()
		);
		this.playing = false;

		RestoreShadow();
		this.animeManager.SetActiveShadow( true );

		if( this.decoparts != null )
		{
			( ( BearBalloonStump )this.decoparts ).Finish( this.m_param.type );
		}

		yield return null;
	}

	//! ルーチン終了.
	public override void OnFinished()
	{
		base.OnFinished();

		RestoreShadow();
		this.animeManager.SetActiveShadow( true );

		if( this.decoparts != null )
		{
			( ( BearBalloonStump )this.decoparts ).Finish( this.m_param.type );
		}
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		this.m_deco = this.decoparts.GetComponent<BearBalloonStump>();

		this.m_param = ( BearBalloonStump.RoutineParam )param_;

		// The stand, seat and exit points become positions in the decoration's parent space by
		// adding the routine offsets to the decoration's own position.
		var basePos = this.m_deco.transform.transform.localPosition; // 再生元の座標
		this.m_sitPoint = basePos + this.m_param.sitPoint;
		this.m_standPoint = basePos + this.m_param.standPoint;
		this.m_endPos = basePos + this.m_param.entryPoint;


		// Only CUSTOMER_00 has an action; any other type throws.
		switch( this.m_param.type )
		{
			// 通常キャラ
			case BearBalloonStump.ActionType.CUSTOMER_00:
				RunAsyncAndBlockedResume( DefaultAction() );
				break;
			default: throw new System.Exception( "unknown customer type" );
		}
		yield return null;
	}


	private IEnumerator DefaultAction()
	{
		UpdateCharacterDivision( true );
		// SetFront overrides the back facing that was just set, so only the left or right choice
		// remains.
		character.SetFront();

		// 画面奥の根本の土台まで移動
		GotoRunningLinerNoNormalize( m_standPoint );

		yield return null;

		m_deco.StartDeco();

		// 座席の正面まで移動
		SetPosition( m_sitPoint );
		UpdateCharacterDivision( true );
		character.SetFront();

		// アニメを再生し、コマンドの終了まで再生
		while( !this.m_deco.IsStateEnd() )
		{
			// 座っているように見えるアニメをループ
			PlayLoop( CharaAnime.Sit );
			yield return null;
		}

		// 根本まで移動
		SetPosition( m_standPoint );

		yield return null;


		m_deco.ReleaseDeco();
		// 退場し土台に戻る.
		GotoWalkLinerNoNormalize( m_endPos );

		yield return null;
	}

}
