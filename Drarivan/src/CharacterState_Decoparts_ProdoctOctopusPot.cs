using UnityEngine;

/// <summary>
/// ノベルティ章ポット
/// </summary>
public class CharacterState_Decoparts_ProdoctOctopusPot : CharacterState_DecopartsBase
{
	//----- params -----

	//----- field -----

	//----- property -----

	//----- method -----
	public CharacterState_Decoparts_ProdoctOctopusPot(Character chara,CharacterAnimeManager anime,object param,bool resume)
		: base(chara,anime,CharacterState.Decoparts_ProdoctOctopusPot)
	{
	}
}
