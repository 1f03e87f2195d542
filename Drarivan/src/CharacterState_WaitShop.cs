/*
 * A free-type waiting state for the shop whose routine yields a single frame and then ends, doing
 * nothing else itself.
 */
using UnityEngine;

public class CharacterState_WaitShop : CharacterStateBase
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_WaitShop( Character chara, CharacterAnimeManager anime, object param, bool resume )
	: base( chara, anime, CharacterState.WaitShop, CharacterStateType.Free ) 
	{ }

	// 自由待機
	override public System.Collections.IEnumerator Routine(object param_, bool resumed)
	{
		yield return null;
	}
}
