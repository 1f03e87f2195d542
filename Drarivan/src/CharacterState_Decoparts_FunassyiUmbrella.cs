/// <summary>
/// An umbrella decoration state that adds nothing beyond its base class.
/// </summary>
public class CharacterState_Decoparts_FunassyiUmbrella : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_FunassyiUmbrella(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_FunassyiUmbrella)
	{
	}
}
