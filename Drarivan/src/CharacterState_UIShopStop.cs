/*
 * Holds the character in the shop-stop loop animation forever. It hides its parameter and blocks
 * direction changes and running away for as long as this state lasts.
 */
using UnityEngine;
using System.Collections;


public class CharacterState_UIShopStop : CharacterStateBase {

	public CharacterState_UIShopStop( Character chara, CharacterAnimeManager anime,
			object param, bool resume )
		: base( chara, anime, CharacterState.UIShopStop, CharacterStateType.Play ) 
	{
		RoutineTraits = Character.ROUTINE_TRAITS.HideParameter |
						Character.ROUTINE_TRAITS.PreventChangeDirection |
						Character.ROUTINE_TRAITS.PreventRunAway;
	}

	public override IEnumerator Routine( object param_, bool resumed ) {
		PlayLoop( CharaAnime.ShopStop );
		// Never ends by itself; leaving this state depends on another state change.
		for( ; ; ){
			yield return null;
		}
	}
}
