using UnityEngine;

public class CharacterState_Decoparts_Sports16HammerThrow : CharacterState_DecopartsBase
{
}
