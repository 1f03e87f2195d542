/*
 * Takes a character to a fountain deco part and has it idle there. The side comes from the
 * parameter's action type. The character runs to the entry point and then two path points, and
 * faces the fountain based on that side and whether the statue is turned. It then plays a cheer
 * twice at random intervals. OnFinished restores the shadow and passes the character and index to
 * Finish. OnDecopartsMoving resets the part's scale and rotation before running the base moving
 * routine.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_CinderellaFountain : CharacterState_DecopartsBase
{
	/// <summary>
	/// Fountain component fetched from the deco part; InRoutine checks its IsTurned state to choose
	/// the facing.
	/// </summary>
	private CinderellaFountain nyankoStatue;
	private CinderellaFountain.RoutineParam routineParam;
	private CinderellaFountain.RouteParam routeParam;
	private CinderellaFountain.ActionType actionType = CinderellaFountain.ActionType.NUM;

	public CharacterState_Decoparts_CinderellaFountain(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_CinderellaFountain)
	{
	}

    public override void OnFinished()
	{
		RestoreShadow();

		if (this.decoparts != null && this.routineParam != null)
        {
			((CinderellaFountain) this.decoparts).Finish(this.routineParam.useFlag, this.character, this.routineParam.index);
		}

		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		if (this.decoparts != null)
		{
			this.decoparts.transform.localScale = Vector3.one;
			this.decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		
        this.RunAsyncAndBlockedResume(base.OnDecopartsMoving());

		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		this.routineParam = (CinderellaFountain.RoutineParam) param_;
		this.nyankoStatue = this.decoparts.GetComponent<CinderellaFountain>();

		switch (this.routineParam.actionType)
		{
			case CinderellaFountain.ActionType.LEFT :

                // LEFT passes true and RIGHT passes false as the second argument; any other action
                // type starts no routine.
                this.RunAsyncAndBlockedResume(InRoutine(this.routineParam, true));
				yield return null;
				break;

			case CinderellaFountain.ActionType.RIGHT :
                this.RunAsyncAndBlockedResume(InRoutine(this.routineParam, false));
				yield return null;
				break;
		}
	}

	IEnumerator InRoutine(CinderellaFountain.RoutineParam param, bool resumed)
	{
		GotoRunningLiner(param.entryPoint, true, true);

		yield return null;

		// Path entries go through TransformPoint, so they are relative to the part, and path needs
		// at least two entries.
		GotoRunningLinerNoNormalize(TransformPoint(param.param.path[0]), true);
		yield return null;

		GotoRunningLinerNoNormalize(TransformPoint(param.param.path[1]), true);
		yield return null;

		// With an unturned statue, LEFT faces BackRight and RIGHT faces Back; a turned statue
		// swaps the two.
		if (resumed)
		{
			if (!this.nyankoStatue.IsTurned())
			{
				this.character.Direction = Character.DIRECTION.BackRight;
			}
			else
			{
				this.character.Direction = Character.DIRECTION.Back;
			}
		}
		else
		{
			if (!this.nyankoStatue.IsTurned())
			{
				this.character.Direction = Character.DIRECTION.Back;
			}
			else
			{
				this.character.Direction = Character.DIRECTION.BackRight;
			}
		}

		PlayLoop(CharaAnime.Wait);
		yield return null;

        // Exactly two cheers: each waits a fresh 1 to 4 s roll, for example 2.5 s then 1.2 s,
        // before GladMute2 plays and Wait loops again.
        int count = 2;
        float time = Random.Range(1f, 4f);

        while (count > 0)
		{
            time -= Time.deltaTime;

            if (time <= 0.0f)
            {
                --count;

                time = Random.Range(1f, 4f);

                PlayAnimeAsync(CharaAnime.GladMute2, 2, false);
				yield return null;

				PlayLoop(CharaAnime.Wait);
            }

            yield return null;
		}
	}
}
