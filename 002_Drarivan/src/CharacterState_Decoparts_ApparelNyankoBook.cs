using UnityEngine;

public class CharacterState_Decoparts_ApparelNyankoBook : CharacterState_DecopartsBase
{
}
