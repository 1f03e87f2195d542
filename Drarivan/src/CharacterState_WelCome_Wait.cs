/*
 * A free welcome-waiting state whose routine only yields frame after frame, so it lasts until
 * something else changes the state.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_WelCome_Wait : CharacterStateBase
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_WelCome_Wait(Character chara, CharacterAnimeManager anime, object param, bool resume)
	: base(chara, anime, CharacterState.WelCome_Wait, CharacterStateType.Free)
	{
    }

	// 自由待機
	override public System.Collections.IEnumerator Routine(object param, bool resumed)
	{
        // Never exits by itself; an outside state change is the only way out.
        while (true)
        {
            yield return null;
        }
    }
}
