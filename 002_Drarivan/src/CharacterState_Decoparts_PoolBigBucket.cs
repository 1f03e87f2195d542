using UnityEngine;

public class CharacterState_Decoparts_PoolBigBucket : CharacterState_DecopartsBase
{
}
