/*
 * A free state that runs the customer from the back of the port to the position in its param,
 * turns it to the given direction, and then idles forever. The idle loop alternates waits of
 * random length with a short glad motion.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_WelCome_GotoPosition : CharacterStateBase
{
    /// <summary>
    /// Filled from the routine param; its type is the GotoBridge PARAM, the type that state
    /// forwards.
    /// </summary>
    public CharacterState_WelCome_GotoBridge.PARAM routineParam = new CharacterState_WelCome_GotoBridge.PARAM();

    public class PARAM
    {
        public Vector3 Pos;
        public Character.DIRECTION Direction;
    }

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_WelCome_GotoPosition(Character chara, CharacterAnimeManager anime, object param, bool resume)
	: base(chara, anime, CharacterState.WelCome_GotoPosition, CharacterStateType.Free)
	{
		// Stores the character's nearest grid coord as oldPosition before the routine starts.
		chara.oldPosition = MapController.sInstance.GetNearCoord(chara.transform.localPosition);
	}

	override public System.Collections.IEnumerator Routine(object param, bool resumed)
	{
        Vector3 pos = Vector3.zero;
        routineParam = (CharacterState_WelCome_GotoBridge.PARAM)param;
        if (routineParam != null)
        {
            pos = routineParam.Pos;
        }
        // Runs first to the back of the port, then on to the target spot.
        GotoCustomerRunningLiner(CruiseShipManager.sInstance.GetPortInBack(), Customer.TapDisableFlag, true);
        yield return null;

        // A null param sends the cat to the origin and keeps its current direction.
        GotoCustomerRunningLiner(pos, Customer.TapDisableFlag, true);
        yield return null;

        // With a null param the facing is left unchanged.
        if (routineParam != null)
        {
            character.Direction = routineParam.Direction;
        }
        
        PlayLoop(CharaAnime.Wait);
        yield return null;

        // Loops until another state replaces this one: wait 1 to 1.5 s, glad for 0.9 s, then wait
        // 1 to 4 s.
        while (true)
        {
            PlayLoop(CharaAnime.Wait);
            WaitForSecond(Random.Range(1, 1.5f));
            yield return null;
            
            animeManager.PlayLoop(CharaAnime.GladMute2);
            WaitForSecond(0.9f);
            yield return null;

            PlayLoop(CharaAnime.Wait);
            WaitForSecond(Random.Range(1, 4f));
            yield return null;
        }
    }
}
