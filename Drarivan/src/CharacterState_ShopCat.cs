/*
 * Keeps a shop cat idling and, every 2 seconds, flips it left or right with a 50% chance, but only
 * while the wait animation is current. `GoShopCounter` walks it to the counter, activates the
 * counter cat and destroys this character.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_ShopCat : CharacterStateBase {

	public CharacterState_ShopCat( Character chara, CharacterAnimeManager anime,
			object param, bool resume )
		: base( chara, anime, CharacterState.ShopCat, CharacterStateType.Free ) {}

	public override IEnumerator Routine( object param, bool resumed ) {
		animeManager.PlayLoop( CharaAnime.Wait , false );
		const float flashTime = 2.0f;

		for(;;) {
			// `Range(0, 100)` gives 0–99, so values 0–49 (50 of 100) flip.
			if( Random.Range( 0, 100 ) < 50 && animeManager.CurrentAnime == CharaAnime.Wait ){
				character.FlipLR();
			}
			yield return new WaitForSeconds( flashTime );
		}
	}

	public void GoShopCounter( Vector3 counterPosition) {
		// The movement runs through `character.PushRoutine`, not inside `Routine`.
		character.PushRoutine( _GoCounter( counterPosition ) );
	}

	private IEnumerator _GoCounter( Vector3 counterPosition ) {
		// レジ前後移動
		GotoRunningLiner( GetPositionByCoord( new Vector2Int( 13, 7 ) ) );
		yield return null;
		GotoRunningLiner( GetPositionByCoord( new Vector2Int( 11, 7 ) ) );
		yield return null;
		GotoRunningLiner( GetPositionByCoord( new Vector2Int( 11, 6 ) ) );
		yield return null;
		// The final target is 0.7 below the counter position.
		Vector3[] path = { counterPosition + new Vector3( 0, -0.7f, 0 ) };
		GotoRunningLiner( path, true, false );
		yield return null;
	
		OrderShopPositionManager.sInstance.ActiveCat();
		character.Destroy(); // レジへ移動後消す
	}
}
