using UnityEngine;
using System.Collections;

/// <summary>
/// Big tree (five axes): a 2x2-offset approach, a wider standing spot and five rounds of chopping.
/// </summary>
public class CharacterState_TreeBigDestroy : CharacterState_TreeDestroy {

	public CharacterState_TreeBigDestroy( Character chara, CharacterAnimeManager anime,
			object param, bool resume )
		: base( chara, anime, CharacterState.TreeBigDestroy )
	{
		m_MoveOffsets	= new Vector2Int[]{ new Vector2Int(0,0), new Vector2Int(2,2) };
		m_PosOffset		= new Vector3( 2.4f, 2.0f, 2.0f );
		m_ChopCount		= 5;
	}
}
