/// <summary>
/// Ties the base deco-part behaviour to the Decoparts_ProdChikenChick state id and adds nothing
/// else.
/// </summary>
public class CharacterState_Decoparts_ProdChikenChick : CharacterState_DecopartsBase
{
  public CharacterState_Decoparts_ProdChikenChick(Character chara, CharacterAnimeManager anime, object param, bool resume)
    : base(chara, anime, CharacterState.Decoparts_ProdChikenChick)
  {
  }
}
