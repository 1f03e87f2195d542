/*
 * Gives the SigPose state a decoration routine that yields one frame and ends, leaving all other
 * behaviour to CharacterState_DecopartsBase.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_SigPose : CharacterState_DecopartsBase
{
	public CharacterState_Decoparts_SigPose( Character chara, CharacterAnimeManager anime, object param, bool resume ) : base( chara, anime, CharacterState.Decoparts_SigPose )
	{
	}

	protected override IEnumerator	DecopartsRoutine( object param_, bool resumed )
	{
		yield return null;
	}
}
