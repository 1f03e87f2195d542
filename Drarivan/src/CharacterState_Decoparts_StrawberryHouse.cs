/*
 * Walks a character through a strawberry house: it jumps to movePoints[0] and movePoints[1], walks
 * to movePoints[2], then sits at movePoints[3] facing viewPos for waitTime. It gets up and leaves
 * by walking to movePoints[1], jumping to movePoints[0], jumping to endPoint and walking to
 * entryPoint, so movePoints needs at least four entries. The horizontal facing flips between jumps
 * and is mirrored when the decoration is turned. Both OnFinished and OnDecopartsMoving reset the
 * rotation and release the slot through Finish with the stored index.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_StrawberryHouse : CharacterState_DecopartsBase
{
	/// <summary>
	/// Both fields are null until DecopartsRoutine sets them, and OnFinished and OnDecopartsMoving
	/// check for that before calling Finish.
	/// </summary>
	CommonDeco.RoutineParam m_param = null;
	CommonDeco m_deco = null;
	
	public CharacterState_Decoparts_StrawberryHouse( Character chara, CharacterAnimeManager anime, object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_StrawberryHouse )
	{}

	public override void OnFinished()
	{
		this.RestoreShadow();
		// Here the base finish runs before the rotation reset and the slot release.
		base.OnFinished();
		
		this.SetRotate( 0.0f );

		if( this.m_deco != null && this.m_param != null )
		{
			this.m_deco.Finish( this.m_param.index );
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		this.RestoreShadow();
		this.SetRotate( 0.0f );
		// The shadow is turned back on and the slot is freed, then the base enumerator is returned
		// directly rather than wrapped in a new one.
		this.animeManager.SetActiveShadow( true );
		
		if( this.m_deco != null && this.m_param != null )
		{
			this.m_deco.Finish( this.m_param.index );
		}
		
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
	    this.m_deco = (CommonDeco)this.decoparts;
		this.m_param = (CommonDeco.RoutineParam)param_;
		
        // The horizontal side is set before SetBack for the first jump. It is right when the
        // decoration is not turned and left when it is.
        if( this.m_deco.IsTurned() == false )
        {
            this.character.SetRight();
        }
        else
        {
            this.character.SetLeft();
        }
        
        this.character.SetBack();
        GotoJumpLinerNoNormalize( m_param.movePoints[ 0 ] );
        yield return null;
        
        // The horizontal facing flips for the jump to movePoints[1], again mirrored by IsTurned.
        if( this.m_deco.IsTurned() == false )
        {
            this.character.SetLeft();
        }
        else
        {
            this.character.SetRight();
        }
        
        GotoJumpLinerNoNormalize( m_param.movePoints[ 1 ] );
        yield return null;
        GotoWalkLinerNoNormalize( m_param.movePoints[ 2 ] );
        yield return null;
		
		this.SetLookDirection( m_param.viewPos );
		PlayAnimeAndMoveAsync( CharaAnime.Sitdown2, m_param.movePoints[ 3 ], 0.2f );
		yield return null;
		PlayLoop( CharaAnime.Sit2 );
		
        WaitForSecondWithRequestingAbort( this.m_param.waitTime );
        yield return null;
        
		// The character stands back up at the same seat point it sat down on, movePoints[3].
		PlayAnimeAndMoveAsync( CharaAnime.Situp2, m_param.movePoints[ 3 ], 0.2f );
		yield return null;

        GotoWalkLinerNoNormalize( m_param.movePoints[ 1 ] );
        yield return null;
        if( this.m_deco.IsTurned() == false )
        {
            this.character.SetRight();
        }
        else
        {
            this.character.SetLeft();
        }
        
        // The way out mirrors the way in, with front facing and the same side flips.
        this.character.SetFront();
        GotoJumpLinerNoNormalize( m_param.movePoints[ 0 ] );
        yield return null;
        
        if( this.m_deco.IsTurned() == false )
        {
            this.character.SetLeft();
        }
        else
        {
            this.character.SetRight();
        }
        
        // The character leaves through endPoint before walking to entryPoint.
        GotoJumpLinerNoNormalize( m_param.endPoint );
        yield return null;
        GotoWalkLinerNoNormalize( this.m_param.entryPoint );
        yield return null;

		yield break;
	}
}
