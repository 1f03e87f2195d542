using UnityEngine;

/// <summary>
/// No routine of its own; the constructor passes the Decoparts_CircusTrapeze state.
/// </summary>
public class CharacterState_Decoparts_CircusTrapeze : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_CircusTrapeze(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_CircusTrapeze)
	{
	}
}
