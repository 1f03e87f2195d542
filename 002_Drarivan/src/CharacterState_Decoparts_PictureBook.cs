using UnityEngine;

public class CharacterState_Decoparts_PictureBook : CharacterState_DecopartsBase
{
}
