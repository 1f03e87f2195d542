using UnityEngine;

/// <summary>
/// ノベルティ章おもちゃ
/// </summary>
public class CharacterState_Decoparts_ProdoctOctopusPlaything : CharacterState_DecopartsBase
{
	//----- params -----

	//----- field -----

	//----- property -----

	//----- method -----
	public CharacterState_Decoparts_ProdoctOctopusPlaything(Character chara,CharacterAnimeManager anime,object param,bool resume)
		: base(chara,anime,CharacterState.Decoparts_ProdoctOctopusPlaything)
	{
	}
}
