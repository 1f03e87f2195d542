using UnityEngine;

/// <summary>
/// ノベルティ章トランポリン
/// </summary>
public class CharacterState_Decoparts_ProdoctOctopusTrampoline : CharacterState_DecopartsBase
{
	//----- params -----

	//----- field -----

	//----- property -----

	//----- method -----
	public CharacterState_Decoparts_ProdoctOctopusTrampoline(Character chara,CharacterAnimeManager anime,object param,bool resume)
		: base(chara,anime,CharacterState.Decoparts_ProdoctOctopusTrampoline)
	{
	}
}
