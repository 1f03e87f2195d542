/*
 * Runs a worker through breaking a small rock by reserving it, running beside it, swinging twice
 * and then walking back. Routine issues each step as an async call followed by a yield before the
 * next one, and it ends early only when reservation fails.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Small rock version: two swings, then glad or farm care, then back to the start.
/// </summary>
public class CharacterState_RockDestroy : CharacterStateBase {

	public CharacterState_RockDestroy( Character chara, CharacterAnimeManager anime,
			object param, bool resume )
		: base( chara, anime, CharacterState.RockDestroy, CharacterStateType.Work )
	{

	}

	/// <summary>
	/// Reports false for a missing RockManager or when DestroyReserve throws, so Routine can stop
	/// before the worker takes a step.
	/// </summary>
	bool _RockDestroyReserve(RockManager rock){
		if(rock == null){
			return false;
		}
		bool ret =	true;
		try {
				rock.DestroyReserve();
			}
		catch(System.Exception){
			ret = false;
			}
		return ret;
	}

	public override IEnumerator Routine( object param, bool resumed ) {
		GameObject rockObject		= (GameObject)param;
		RockManager rock	= rockObject.GetComponent<RockManager>();
		ObjectManager objManager = rockObject.GetComponent<ObjectManager>();
		if( !_RockDestroyReserve( rock ) ){
			yield break;
		}
		GotoRunning( objManager, new Vector2Int[]{ new Vector2Int(0,0), new Vector2Int(1,1) } , false );
		yield return null;

		// Taken after GotoRunning but before the side step, so the final walk returns here and not
		// to the original start.
		Vector3 resumePosition = GetPosition();

		Vector3 opos	=	rockObject.transform.localPosition;
		// Stands 1.2 to the side facing the rock, opposite the side where the worker is.
		Vector3 pos = new Vector3( ( ( opos.x >= GetPosition().x )? -1.2f: 1.2f ), 1.0f, 1.0f );
		pos	=	NormalizePosition( pos );
		GotoRunningLiner(objManager.transform.localPosition + pos , false, true );
		yield return null;

		PlayAnimeAsync( CharaAnime.Pickaxe, 6, ( () => rock.CreateParticle() ) );
		yield return null;
		// Unlike the first swing, this callback starts the destruction instead of spawning
		// particles.
		PlayAnimeAsync( CharaAnime.Pickaxe, 6, ( () => rock.DestroyStart() ) );

		yield return null;
		RunAsyncAndBlockedResume( GladOrFarmCare() );
		yield return null;

		GotoWalkLiner( resumePosition );
		yield return null;
	}
}
