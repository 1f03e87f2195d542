/// <summary>
/// Ties the base deco-part behaviour to the Decoparts_ProdChikenMain state id and adds nothing
/// else.
/// </summary>
public class CharacterState_Decoparts_ProdChikenMain : CharacterState_DecopartsBase
{
  public CharacterState_Decoparts_ProdChikenMain(Character chara, CharacterAnimeManager anime, object param, bool resume)
    : base(chara, anime, CharacterState.Decoparts_ProdChikenMain)
  {
  }
}
