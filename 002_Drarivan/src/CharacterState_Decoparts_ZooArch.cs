using UnityEngine;

public class CharacterState_Decoparts_ZooArch : CharacterState_DecopartsBase
{
}
