/// <summary>
/// Ties the base deco-part behaviour to the Decoparts_ProdChikenChickTop state id and adds nothing
/// else.
/// </summary>
public class CharacterState_Decoparts_ProdChikenChickTop : CharacterState_DecopartsBase
{
  public CharacterState_Decoparts_ProdChikenChickTop(Character chara, CharacterAnimeManager anime, object param, bool resume)
    : base(chara, anime, CharacterState.Decoparts_ProdChikenChickTop)
  {
  }
}
