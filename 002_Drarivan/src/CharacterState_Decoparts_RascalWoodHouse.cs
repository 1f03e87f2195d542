using UnityEngine;

public class CharacterState_Decoparts_RascalWoodHouse : CharacterState_DecopartsBase
{
}
