/*
 * Runs a character to the snowman's action point and builds the snowman in rounds of one Pickup
 * and several Put animations. It then returns to the entry point and finishes the snowman. Round
 * and action counts come from the snowman's own min and max fields rather than from the routine
 * parameter.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_SnowMan2 : CharacterState_DecopartsBase
{
	SnowMan2		snowman = null;
	SnowMan2.RoutineParam	param = null;

	public CharacterState_Decoparts_SnowMan2(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_SnowMan2)
	{
	}
	public override void OnFinished()
	{
		if(snowman != null)snowman.Finish();
		base.OnFinished();
	}
	protected override IEnumerator OnDecopartsMoving ()
	{
		if(snowman != null)snowman.Finish();
		return base.OnDecopartsMoving ();
	}
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		param = (SnowMan2.RoutineParam)param_;
		snowman = (SnowMan2)decoparts;

		snowman.m_DeltaTime = 0f;

		GotoRunningLinerNoNormalize( param.actionPoint, false);
		yield return null;

		SetLookDirection( param.actionPoint);

		// Integer Random.Range excludes maxTermCount, so min 2 and max 5 give 2 to 4 rounds.
		int term_count = Random.Range( snowman.minTermCount, snowman.maxTermCount);
		int term_playCount = 0;
		while( term_playCount < term_count && RequestingAbort() == false)
		{
			SetLookDirection( decoparts.GetCenter());
			PlayAnimeAsync( CharaAnime.Pickup, false);
			yield return null;
			
			for( int action_count = Random.Range( snowman.minActionCount, snowman.maxActionCount), action_playCount = 0; action_playCount < action_count && RequestingAbort() == false; ++action_playCount)
			{
				SetLookDirection( decoparts.GetCenter());
				PlayAnimeAsync( CharaAnime.Put, false);
				yield return null;
			}

			++term_playCount;

			// On a melted snowman, SnowManCreate runs right after the second-to-last round, so
			// term_count 4 calls it after round 3. With term_count 1 it needs term_playCount 0
			// after the increment, so it does not fire.
			if(snowman.m_IsMelt && term_playCount == (term_count - 1))
			{
				snowman.SnowManCreate();
			}
		}

		GotoRunningOrWalkNoNormalizeIfAbort( param.entryPoint);
		snowman.Finish();
	}
}
