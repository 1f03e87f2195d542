/*
 * Walks a character past a snow covered tree in two legs, first to middlePoint and then to
 * exitPoint, both offsets from the tree's position. After each leg it drops a snow fall particle
 * at one of the tree's tapActionPoints, chosen by rootNumber. Then it finishes the tree.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_SnowCoveredTree : CharacterState_DecopartsBase
{
	SnowCoveredTree snowCoveredTree = null;
	SnowCoveredTree.RoutineParam param = null;

	public CharacterState_Decoparts_SnowCoveredTree(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_SnowCoveredTree)
	{
	}
	public override void OnFinished()
	{
		if(snowCoveredTree != null)snowCoveredTree.Finish();
		base.OnFinished();
	}
	protected override IEnumerator OnDecopartsMoving ()
	{
		if(snowCoveredTree != null)snowCoveredTree.Finish();
		return base.OnDecopartsMoving ();
	}
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed)
	{
		param = (SnowCoveredTree.RoutineParam)param_;
		snowCoveredTree = (SnowCoveredTree)decoparts;
		
		Vector3  basePosition = decoparts.transform.localPosition;
		KeepGotoNoNormalize( param.middlePoint + basePosition);
		yield return null;
		
		// rootNumber 0 uses points 3 then 4, and rootNumber 1 uses points 1 then 2. Any other
		// value walks the route with no particles.
		if( param.rootNumber == 0)
		{
			snowCoveredTree.InstantiateFallParticle( snowCoveredTree.tapActionPoints[3]);
		}
		else if(param.rootNumber == 1)
		{
			snowCoveredTree.InstantiateFallParticle( snowCoveredTree.tapActionPoints[1]);
		}
		
		KeepGotoNoNormalize( param.exitPoint + basePosition);
		yield return null;
		
				
		if( param.rootNumber == 0)
		{
			snowCoveredTree.InstantiateFallParticle( snowCoveredTree.tapActionPoints[4]);
		}
		else if(param.rootNumber == 1)
		{
			snowCoveredTree.InstantiateFallParticle( snowCoveredTree.tapActionPoints[2]);
		}
		
		snowCoveredTree.Finish();
	}
}
