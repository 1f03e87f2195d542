/*
 * Drives a character through a magic shop: it walks to a random series of action spots, using A*
 * over the shop's node list to plan each walk, and plays a short routine at each spot. It then
 * walks back to the start node and on to the entry point. Each action is reserved on the shop
 * while in use and released afterwards. m_actType keeps the last reserved action so that either
 * cleanup path, OnDecopartsMoving or OnFinished, can release it and call Finish with the param's
 * useIndex.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 魔法の店
public class 
CharacterState_Decoparts_MagicShop
:	CharacterState_DecopartsBase
{

    /// <summary>
    /// Shop component on the decoparts object; it stays null until DecopartsRoutine runs, which
    /// lets both cleanup paths skip releasing when the routine never started.
    /// </summary>
    private MagicShop	m_deco;
    private MagicShop.RoutineParam m_param;
	/// <summary>
	/// Where the character ends the routine: the shop's local position plus the param's entryPoint.
	/// </summary>
	private Vector3		m_entryPos;	//開始位置
	/// <summary>
	/// Last action the character reserved; None means no action was ever set, so cleanup skips
	/// ResetAction.
	/// </summary>
	private MagicShop.ActionType	m_actType	= MagicShop.ActionType.None;

    //-------------------------------------.

    public
    CharacterState_Decoparts_MagicShop(
        Character              chara,
         CharacterAnimeManager anime,
         object                param,
         bool                  resume
         )
        :
        base(
             chara,
             anime,
             CharacterState.Decoparts_MagicShop            
             )
    {}


    	//--------------------------------------.

	protected override IEnumerator
	OnDecopartsMoving()
	{
		// After the base moving routine, the shadow is turned back on and the action and shop are
		// released, as OnFinished also does, so the shop is freed on either exit path.
		RunAsyncAndBlockedResume( base.OnDecopartsMoving(), null, null );
		playing = false;
		animeManager.SetActiveShadow( true );
		if( m_deco != null ) {
			if( m_actType != MagicShop.ActionType.None ) {
				m_deco.ResetAction( m_actType );
			}
			m_deco.Finish( m_param.useIndex );
		}
		yield return null;
	}

	//--------------------------------------.

	public override void
	OnFinished()
	{
		base.OnFinished();
		if( m_deco != null ) {
			if( m_actType != MagicShop.ActionType.None ) {
				m_deco.ResetAction( m_actType );
			}
			m_deco.Finish( m_param.useIndex );
		}
	}   


    	//--------------------------------------.

	protected
	override IEnumerator
	DecopartsRoutine(
		object	param_,
		bool	resumed)
	{
		m_deco	= decoparts.GetComponent<MagicShop>();
		m_param = (MagicShop.RoutineParam)param_;

		// Node positions and the entry point are offsets from this local position, so every walk
		// target adds basePos.
		var	basePos	= m_deco.transform.transform.localPosition;
		m_entryPos	= basePos + m_param.entryPoint;
		
		m_deco.PlayAnime();

		// Start is the node the character stands at before the first action and the A* start index
		// of the first search.
		m_actType	= MagicShop.ActionType.Start;

		// Integer Random.Range excludes its upper bound, so 3, 4 or 5 attempts are made.
		var	cnt	= UnityEngine.Random.Range(3, 6);
		for( var i = 0; i < cnt; ++i ) {

			// Draws an action from one above Start up to 3, since 4 is excluded.
			var	no	= (MagicShop.ActionType)UnityEngine.Random.Range((int)MagicShop.ActionType.Start+1, 4);

			// An action already in use on the shop is skipped, and the attempt still counts, so
			// fewer than cnt actions may play.
			if( m_deco.IsAction( no ) ) continue;

			m_deco.SetAction( no );

			// Action enum values double as node indexes: the path runs from the previous action's
			// node to the new one's.
			var	result	= SearchPathUtil.SearchPath_AStar( m_param.nodeList, (int)m_actType, (int)no );
			// Stored before walking, so that if the state is cut short on the way, cleanup
			// releases the action just reserved.
			m_actType	= no;

			foreach( var p in result.path ) {

				GotoWalkLinerNoNormalize( p.transform.localPosition + basePos );
				yield return null;
			}

			RunAsyncAndBlockedResume( OnAction( m_actType ), null, null );
			yield return null;
			// Released once its routine ends; m_actType still holds it as the start node of the
			// next search.
			m_deco.ResetAction( m_actType );
		}
		// If every attempt was skipped, m_actType is still Start and no return walk is needed.
		if( m_actType != MagicShop.ActionType.Start ) {

			var	result	= SearchPathUtil.SearchPath_AStar( m_param.nodeList, (int)m_actType, (int)MagicShop.ActionType.Start );
			foreach( var p in result.path ) {

				GotoWalkLinerNoNormalize( p.transform.localPosition + basePos );
				yield return null;
			}	

		}

		//終了
		GotoWalkLinerNoNormalize( m_entryPos );
		yield return null;

		m_deco.StopAnime();

	}

	//--------------------------------------.

	private
	IEnumerator
	OnAction(
		MagicShop.ActionType	_type)
	{
		// Start, None and any other value match no case and only yield.
		switch( _type ) {
		case MagicShop.ActionType.Magic:
			RunAsyncAndBlockedResume( ActionMagic(), null, null );
			break;
		case MagicShop.ActionType.Pot:
			RunAsyncAndBlockedResume( ActionPot(), null, null );
			break;
		case MagicShop.ActionType.Scroll:
			RunAsyncAndBlockedResume( ActionScroll(), null, null );
			break;
		case MagicShop.ActionType.Shelf:
			RunAsyncAndBlockedResume( ActionShelf(), null, null );
			break;
		}
		yield return null;
	}

	//--------------------------------------.

	// 魔法杖をふる
	private
	IEnumerator
	ActionMagic()
	{
		// The shop's own wand is hidden while the Witch animation plays and is shown again
		// afterwards.
		m_deco.ShowMagicWand( false );
		// Facing mirrors on a turned shop: the magic and pot actions face left when turned, while
		// the scroll and shelf actions face right.
		if( m_deco.IsTurned() ) {
			character.SetLeft();
		}
		else {
			character.SetRight();
		}
		character.SetFront();
		PlayAnimeAsync( CharaAnime.Witch, 4, false );
		yield return null;

		m_deco.ShowMagicWand( true );

	}
	
	//--------------------------------------.

	// 壺前
	// バック演出入れる
	private
	IEnumerator
	ActionPot()
	{
		if( m_deco.IsTurned() ) {
			character.SetLeft();
		}
		else {
			character.SetRight();
		}
		character.SetBack();
		PlayAnimeAsync( CharaAnime.HalfSitting, false );


		yield return null;

		// Holds the pose for 8 seconds, the same hold the scroll and shelf actions use.
		WaitForSecondWithRequestingAbort(8);
		yield return null;
	}

	//--------------------------------------.

	// スクロール前
	private
	IEnumerator
	ActionScroll()
	{
		if( m_deco.IsTurned() ) {
			character.SetRight();
		}
		else {
			character.SetLeft();
		}
		character.SetFront();

		PlayAnimeAsync( CharaAnime.StarCake_Low_Front_01, false );


		yield return null;

		WaitForSecondWithRequestingAbort(8);
		yield return null;

	}

	//--------------------------------------.

	// 棚
	private
	IEnumerator
	ActionShelf()
	{
		if( m_deco.IsTurned() ) {
			character.SetRight();
		}
		else {
			character.SetLeft();
		}
		character.SetBack();

		// Unlike the other actions, the shelf loops the Wait animation instead of playing a
		// one-shot animation.
		PlayLoop(CharaAnime.Wait);
		yield return null;

		WaitForSecondWithRequestingAbort(8);
		yield return null;
	}


}
