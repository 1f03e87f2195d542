/// <summary>
/// Ties the base deco-part behaviour to the Decoparts_ProdBreadNyankoPan state id and adds nothing
/// else.
/// </summary>
public class CharacterState_Decoparts_ProdBreadNyankoPan : CharacterState_DecopartsBase
{
  public CharacterState_Decoparts_ProdBreadNyankoPan(Character chara, CharacterAnimeManager anime, object param, bool resume)
    : base(chara, anime, CharacterState.Decoparts_ProdBreadNyankoPan)
  {
  }
}
