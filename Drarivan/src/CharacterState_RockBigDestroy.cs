/*
 * Sends the character to a large rock to break it. Breaking is first reserved on the
 * `RockManager`, and the routine gives up if that fails. The character runs next to the rock and
 * stands beside it on its own side. It swings a pickaxe several times, each swing spawning
 * particles, with the last swing starting the destruction. It then cheers and walks back to where
 * it first arrived.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_RockBigDestroy : CharacterStateBase {

	/// <summary>
	/// Passed together to `GotoRunning` as the two cells the character may head for around the
	/// object.
	/// </summary>
	static Vector2Int FIRST_OFFSET	= new Vector2Int(0, 0);
	static Vector2Int SECOND_OFFSET	= new Vector2Int(2, 2);
	/// <summary>
	/// Standing offset from the rock. The x sign is flipped so the character stays on the side it
	/// came from.
	/// </summary>
	static Vector3 POS_OFFSET	= new Vector3(2.4f, 2.0f, 2.0f );

	public CharacterState_RockBigDestroy( Character chara, CharacterAnimeManager anime,
			object param, bool resume )
		: base( chara, anime, CharacterState.RockBigDestroy, CharacterStateType.Work )
	{

	}
	
	/// <summary>
	/// Returns false when the rock is null or when `DestroyReserve` throws for any reason.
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
		// `param` must be the rock's `GameObject`; any other type fails this cast.
		GameObject rockObject = (GameObject)param;
		RockManager rock = rockObject.GetComponent<RockManager>();
		ObjectManager objManager = rockObject.GetComponent<ObjectManager>();

		if( !_RockDestroyReserve( rock ) ){
			//	予約失敗
			yield break;
		}
		GotoRunning( objManager, new Vector2Int[]{FIRST_OFFSET, SECOND_OFFSET}, false );
		yield return null;

		// Saved after the first run, so the final walk returns here rather than to the starting
		// point.
		Vector3 resumePosition = GetPosition();

		Vector3 pos = POS_OFFSET;
		Vector3 cpos = GetPosition();
		// Example: a character at x = 1 with the rock at x = 3 gets offset x = -2.4, so it stands
		// at rock x - 2.4.
		if( cpos.x <= rockObject.transform.localPosition.x ){
			pos = new Vector3( pos.x * -1.0f, pos.y, pos.z );
		}
		pos = NormalizePosition( pos );
		GotoRunningLiner(objManager.transform.localPosition + pos , false, true );

		yield return null;

		SetLookDirection( objManager.transform.localPosition );
		yield return null;

		PlayAnimeAsync( CharaAnime.Pickaxe, 6, ( () => rock.CreateParticle() ) );
		yield return null;

		PlayAnimeAsync( CharaAnime.Pickaxe, 6, ( () => rock.CreateParticle() ) );
		yield return null;

		PlayAnimeAsync( CharaAnime.FarmCare );
		yield return null;

		PlayAnimeAsync( CharaAnime.Pickaxe, 6, ( () => rock.CreateParticle() ) );
		yield return null;

		PlayAnimeAsync( CharaAnime.Pickaxe, 6, ( () => rock.CreateParticle() ) );
		yield return null;

		PlayAnimeAsync( CharaAnime.FarmCare );
		yield return null;

		PlayAnimeAsync( CharaAnime.Pickaxe, 6, ( () => rock.CreateParticle() ) );
		yield return null;

		// Only the last of the six swings calls `DestroyStart`; the others only call
		// `CreateParticle`.
		PlayAnimeAsync( CharaAnime.Pickaxe, 6, ( () => rock.DestroyStart() ) );
		yield return null;

		PlayAnimeAsync( CharaAnime.Wait );
		yield return null;

		// The integer `Random.Range` excludes its upper bound, so this always passes 2.
		PlayAnimeAsync( CharaAnime.Glad, Random.Range( 2, 3 ) );
		yield return null;

		GotoWalkLiner( resumePosition );
		yield return null;
	}
}
