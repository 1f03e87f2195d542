/*
 * A free state that runs the customer to the port entrance and then switches to
 * WelCome_GotoPosition, passing on its PARAM.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_WelCome_GotoBridge : CharacterStateBase
{
    /// <summary>
    /// Holds the PARAM passed to Routine; a null param leaves it null.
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
	public CharacterState_WelCome_GotoBridge(Character chara, CharacterAnimeManager anime, object param, bool resume)
	: base(chara, anime, CharacterState.WelCome_GotoBridge, CharacterStateType.Free)
	{
		// Records the nearest grid coord of the current local position as the character's old
		// position.
		chara.oldPosition = MapController.sInstance.GetNearCoord(chara.transform.localPosition);
	}

	override public System.Collections.IEnumerator Routine(object param, bool resumed)
	{
        Vector3 pos = Vector3.zero;
        routineParam = (PARAM)param;
        if (routineParam != null)
        {
            pos = routineParam.Pos;
        }
        GotoCustomerRunning(Customer.PortEntrance, Customer.TapDisableFlag, true);
        yield return null;

        // The next state casts its param to this class's PARAM, so the same object is forwarded
        // unchanged.
        ChangeState(CharacterState.WelCome_GotoPosition, routineParam);
        yield return null;
    }
}
