/*
 * Keeps the character at the enhancer's hammer position while its parent object is being moved.
 * Each pass resets the position and requests a change back to Gatenyan_Enhancer with the same
 * param.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Gatenyan_Enhancer_Moving : CharacterStateBase
{
	private FacilityEnhancer m_Enhancer;

	private ObjectManager m_ObjManager;

	public CharacterState_Gatenyan_Enhancer_Moving(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Gatenyan_Enhancer_Moving, CharacterStateType.Free)
	{
		m_Enhancer = chara.transform.parent.GetComponent<FacilityEnhancer>();
		m_ObjManager = chara.transform.parent.GetComponent<ObjectManager>();
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		while (true)
		{
			SetPosition(m_Enhancer.HammerPosition);
			ChangeState(CharacterState.Gatenyan_Enhancer, param);
			yield return null;
		}
	}
}
