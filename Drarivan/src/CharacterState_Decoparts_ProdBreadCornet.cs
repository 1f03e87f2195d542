/// <summary>
/// Ties the base deco-part behaviour to the Decoparts_ProdBreadCornet state id and adds nothing
/// else.
/// </summary>
public class CharacterState_Decoparts_ProdBreadCornet : CharacterState_DecopartsBase
{
  public CharacterState_Decoparts_ProdBreadCornet(Character chara, CharacterAnimeManager anime, object param, bool resume)
    : base(chara, anime, CharacterState.Decoparts_ProdBreadCornet)
  {
  }
}
