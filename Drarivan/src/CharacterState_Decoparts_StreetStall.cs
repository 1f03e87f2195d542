/*
 * Pairs two characters at a street stall, one as customer and one as clerk, and each state
 * registers itself with the stall through Assign. Each moves through middlePoint to actionPoint,
 * then waits up to maxWaitTime for the stall to report a partner. With a partner, _MainRoutine
 * runs by type. The customer fakes eating four times and then leaves, while the clerk plays a glad
 * animation at intervals until the customer sets quit. The two states read each other's quit and
 * abort flags through GetPartner. Afterwards each one releases the stall, returns to middlePoint
 * and heads to entryPoint.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_StreetStall : CharacterState_DecopartsBase
{
	private StreetStall m_Decoparts;
	private StreetStall.RoutineParam m_Params;
	private StreetStall.Food m_Food;
	private ObjectManager m_ObjManager;
	
	// 中断フラグ
	private bool abort = false;
	/// <summary>
	/// Only the customer branch sets these flags. quit ends the partner clerk's loop, and abort
	/// makes the clerk choose the angry or heartbroken ending.
	/// </summary>
	private bool quit = false;
	
	public CharacterState_Decoparts_StreetStall( Character chara, CharacterAnimeManager anime, object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_StreetStall )
	{}
	
	public override void OnFinished()
	{
		base.OnFinished();
		
		// The food is hidden and the stall is released and finished only when DecopartsRoutine has
		// stored both references.
		if( this.m_Decoparts != null && this.m_Params != null )
		{
			this.m_Decoparts.SetActiveFood( false );
			this.m_Decoparts.Release( this, this.m_Params );
			this.m_Decoparts.Finish( this.m_Params );
		}
	}
	
	CharacterState_Decoparts_StreetStall _GetPartner()
	{
		return this.m_Decoparts.GetPartner( this.m_Params );
	}
	
	IEnumerator _Wait()
	{
		this.animeManager.PlayLoop( CharaAnime.Wait );
		float actionTimer = 0.0f;
		float limit = this.m_Decoparts.maxWaitTime;
		
		// The wait ends on whichever comes first: a partner appears, an abort is requested, or
		// limit runs out. actionTimer starts at 0, so the first frame already acts.
		while( this._GetPartner() == null && this.RequestingAbort() == false && limit > 0.0f )
		{
			var deltaTime = Time.deltaTime;
			actionTimer -= deltaTime;
			limit -= deltaTime;
			
			if( actionTimer < 0.0f )
			{
				// When no character is heading to the stall, a free cat is sent toward it.
				// Otherwise actionTimer is negative here, so limit loses half the overshoot extra;
				// for example, an actionTimer of -0.02 cuts another 0.01.
				if( this.decoparts.GetGotoDecopartsChara() == 0 )
				{
					this.character.GotoFreeCatToDecoparts( this.objManager, false, 1 );
				}
				else
				{
					limit += actionTimer * 0.5f;
				}
				
				// The facing is picked at random on both axes, and the image is redrawn only when
				// it changed.
				var beforeDirection = this.character.Direction;
				this.character.SetLeftOrRight( UnityEngine.Random.Range( 0, 2 ) == 0 );
				this.character.SetFrontOrBack( UnityEngine.Random.Range( 0, 2 ) == 0 );
				actionTimer = this.m_Decoparts.waitActionInterval;
				
				if( this.character.Direction != beforeDirection )
				{
					this.animeManager.UpdateImage();
				}
			}
		
			yield return null;
		}
		
		// Ending the wait with no partner (timeout or abort) plays the heartbroken animation.
		if( this._GetPartner() == null )
		{
			this.PlayAnimeAsync( CharaAnime.Heartbroken, 3, false );
			yield return null;
		}
		
		yield break;
	}
	
	void _RevisionZ()
	{
		var pos = this.GetPosition();
		// For example, with a stall z of 5 and an edge length of 1, a z of 4.5 is set to 3.9.
		var maxZ = this.decoparts.transform.localPosition.z - this.objManager.EdgeLength();
		
		if( pos.z > maxZ )
		{
			pos.z = maxZ - 0.1f;
			this.SetPosition( pos );
		}
	}
	
	protected override IEnumerator DecopartsRoutine( object _param, bool resumed )
	{
	    this.m_Params = (StreetStall.RoutineParam)_param;
		this.m_Decoparts = (StreetStall)this.decoparts;
		// playing stays true from Assign until the Release below.
		this.playing = true;
		this.m_Decoparts.Assign( this, this.m_Params );
		
		this.KeepGotoNoNormalize( this.m_Params.middlePoint );
		yield return null;
		
		this.KeepGotoNoNormalize( this.m_Params.actionPoint );
		yield return null;
		
		this.RunAsyncAndBlockedResume( this._Wait() );
		yield return null;

		// The main routine runs only when a partner was found and no abort is pending.
		if( this.RequestingAbort() == false && this._GetPartner() != null )
		{
			this.RunAsyncAndBlockedResume( this._MainRoutine( this.m_Params.type ) );
			yield return null;
		}
		
		this.m_Decoparts.Release( this, this.m_Params );
		this.playing = false;
		
		this.KeepGotoNoNormalize( this.m_Params.middlePoint );
		yield return null;
		
		this.GotoRunningOrWalkNoNormalizeIfAbort( this.m_Params.entryPoint );
		yield return null;
		
		yield break;
	}
	
	IEnumerator _MainRoutine( StreetStall.ActionType type )
	{
		CharacterState_Decoparts_StreetStall partner = null;
		
		switch( type )
		{
		case StreetStall.ActionType.Customer: // 客
			this.m_Decoparts.SummonVisitor( this.character );
			partner = this._GetPartner();
			// The food and object manager are read from the params only in the customer branch.
			m_Food = m_Params.food;
			m_ObjManager = m_Params.objManager;
			
			// 設定
			this.SetDirection( true );
			this.animeManager.PlayLoop( CharaAnime.Wait );
			yield return null;
			
			// エサを食べているふりをする
			this.m_Food.animation.Stop();
			// The food's animation is stopped and the food appears only after the two-second wait.
			this.WaitForSecond( 2.0f );
			yield return null;
			this.m_Decoparts.SetActiveFood( true );
			// When HasTurned is true the first eat animation name is used as is; otherwise
			// "___turn" is appended to it.
			this.m_Food.animation.Play( this.m_ObjManager.HasTurned ? this.m_Food.EatAnimNames[ 0 ] : this.m_Food.EatAnimNames[ 0 ] + "___turn" );
			this.PlayAnimeAsync( CharaAnime.EatFood );
			yield return null;
			
// 食べている待機状態
			this.PlayLoop( CharaAnime.EatFoodWait );
			// Each of the four eat cycles waits a random time between minEatInterval and
			// maxEatInterval. A fifth wait follows with the food hidden.
			this.WaitForSecondWithRequestingAbort( UnityEngine.Random.Range( this.m_Params.minEatInterval, this.m_Params.maxEatInterval ) );
			yield return null;
			
			this.m_Food.animation.Play( this.m_ObjManager.HasTurned ? this.m_Food.EatAnimNames[ 0 ] : this.m_Food.EatAnimNames[ 0 ] + "___turn" );
			this.PlayAnimeAsync( CharaAnime.EatFood );
			yield return null;
			
// 食べている待機状態
			this.PlayLoop( CharaAnime.EatFoodWait );
			this.WaitForSecondWithRequestingAbort( UnityEngine.Random.Range( this.m_Params.minEatInterval, this.m_Params.maxEatInterval ) );
			yield return null;
			
			this.m_Food.animation.Play( this.m_ObjManager.HasTurned ? this.m_Food.EatAnimNames[ 0 ] : this.m_Food.EatAnimNames[ 0 ] + "___turn" );
			this.PlayAnimeAsync( CharaAnime.EatFood );
			yield return null;
			
// 食べている待機状態
			this.PlayLoop( CharaAnime.EatFoodWait );
			this.WaitForSecondWithRequestingAbort( UnityEngine.Random.Range( this.m_Params.minEatInterval, this.m_Params.maxEatInterval ) );
			yield return null;
			
			this.m_Food.animation.Play( this.m_ObjManager.HasTurned ? this.m_Food.EatAnimNames[ 0 ] : this.m_Food.EatAnimNames[ 0 ] + "___turn" );
			this.PlayAnimeAsync( CharaAnime.EatFood );
			yield return null;
			
// 食べている待機状態
			this.PlayLoop( CharaAnime.EatFoodWait );
			this.WaitForSecondWithRequestingAbort( UnityEngine.Random.Range( this.m_Params.minEatInterval, this.m_Params.maxEatInterval ) );
			yield return null;
			
			this.m_Decoparts.SetActiveFood( false );
			this.PlayLoop( CharaAnime.Wait );
			this.WaitForSecondWithRequestingAbort( UnityEngine.Random.Range( this.m_Params.minEatInterval, this.m_Params.maxEatInterval ) );
			yield return null;
			
			// 中断リクエストがあった場合
			if( this.RequestingAbort() )
			{
				this.abort = true;
			}
			
			// quit is set even on abort, so the clerk's loop ends in both cases.
			this.quit = true;
			this.m_Decoparts.LeaveVisitor();
			break;
		case StreetStall.ActionType.Clerk: // 店
		default: // 店
			// 店にお客さんが来てるとき
			// 停止
			var actionTimer = 0.0f;

			// The clerk faces from entryPoint toward actionPoint: an entry x greater than the
			// action x gives Left.
			if( this.m_Params.entryPoint.x > this.m_Params.actionPoint.x ){
				this.character.Direction = Character.DIRECTION.Left;
			}
			else{
				this.character.Direction = Character.DIRECTION.Right;
			}

			// The partner is looked up again each frame. The loop ends when the partner is gone or
			// has set quit, or on abort.
			while( (partner = this._GetPartner()) != null && partner.quit == false )
			{
				if( this.RequestingAbort() )
				{
					this.abort = true;
					break;
				}
				
				var deltaTime = Time.deltaTime;
				actionTimer -= deltaTime;
				
				if( actionTimer < 0.0f )
				{
					// Since actionTimer starts at 0, GladMute2 plays on the first pass and then
					// every waitActionInterval.
					this.animeManager.Play( CharaAnime.GladMute2, 3 );
					yield return null;
					actionTimer = this.m_Decoparts.waitActionInterval;
				}

				yield return null;
			}
			
			break;
		}

		// Range(0, 100) on ints yields 0 to 99, so values below 60 give GladMute 60% of the time
		// and FarmCare the other 40%, unless an abort, a missing partner or a partner abort forces
		// the angry or heartbroken ending.
		if( this.RequestingAbort() || partner == null || partner.abort )
		{
			this.PlayAngryOrHeartBrokenAnimeAsync();
			this.m_Decoparts.LeaveVisitor();
			yield return null;
		}
		else if( UnityEngine.Random.Range( 0, 100 ) < 60 ) // 60%の確率で
		{
			this.PlayAnimeAsync( CharaAnime.GladMute, 3 );
			yield return null;
		}
		else
		{
			this.PlayAnimeAsync( CharaAnime.FarmCare );
			yield return null;
		}
		
		yield break;
	}
}
