/// <summary>
/// Ties the base deco-part behaviour to the Decoparts_ProdBreadMelonPan state id and adds nothing
/// else.
/// </summary>
public class CharacterState_Decoparts_ProdBreadMelonPan : CharacterState_DecopartsBase
{
  public CharacterState_Decoparts_ProdBreadMelonPan(Character chara, CharacterAnimeManager anime, object param, bool resume)
    : base(chara, anime, CharacterState.Decoparts_ProdBreadMelonPan)
  {
  }
}
