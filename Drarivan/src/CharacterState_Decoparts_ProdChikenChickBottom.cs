/// <summary>
/// Ties the base deco-part behaviour to the Decoparts_ProdChikenChickBottom state id and adds
/// nothing else.
/// </summary>
public class CharacterState_Decoparts_ProdChikenChickBottom : CharacterState_DecopartsBase
{
  public CharacterState_Decoparts_ProdChikenChickBottom(Character chara, CharacterAnimeManager anime, object param, bool resume)
    : base(chara, anime, CharacterState.Decoparts_ProdChikenChickBottom)
  {
  }
}
