/*
 * A free state that ends a welcome: the customer waits one second, runs to the port's go point,
 * then runs to a random grid coord before switching to Walk.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_WelCome_End : CharacterStateBase
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_WelCome_End(Character chara, CharacterAnimeManager anime, object param, bool resume)
	: base(chara, anime, CharacterState.WelCome_End, CharacterStateType.Free)
	{
    }

	override public System.Collections.IEnumerator Routine(object param, bool resumed)
	{
		animeManager.Play(CharaAnime.Wait);
		yield return null;
    
        PlayLoop(CharaAnime.Wait);
        yield return new WaitForSeconds(1f);
        
        // Integer Range excludes its max, so x is 0..9 and y is 9 or 10.
        int randomX = UnityEngine.Random.Range(0, 10);
        int randomY = UnityEngine.Random.Range(9, 11);

        GotoCustomerRunningLiner(CruiseShipManager.sInstance.GetPortInGo(), Customer.TapDisableFlag, true);
        yield return null;

        GotoCustomerRunning(new Vector2Int(randomX, randomY), Customer.TapDisableFlag, true);
        yield return null;

		// After reaching the random coord, the customer goes on wandering in the ordinary Walk
		// state.
		ChangeState(CharacterState.Walk);
    }
}
