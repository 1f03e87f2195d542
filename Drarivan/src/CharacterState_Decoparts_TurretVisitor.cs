/*
 * Sends a visitor character running to a Turret's offset spot. While the turret keeps playing, it
 * repeats short drum or glad animations, facing front and randomly left or right each round. When
 * play ends after at least one round, the character cheers and LastUseDecopartsTime is stamped;
 * otherwise there is a 70% chance of an angry reaction before the state quits.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_TurretVisitor : CharacterStateBase
{

	public CharacterState_Decoparts_TurretVisitor(Character chara, CharacterAnimeManager anime, object param, bool resume)
		:base(chara, anime, CharacterState.Decoparts_TurretVisitor, CharacterStateType.Play)
    {
		RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
    }

    private Turret turret = null;

    private bool _IsContinued()
    {
        return (turret != null && turret.Playing && !RequestingAbort());
    }

    public override IEnumerator Routine(object param_, bool resumed)
	{
        Turret.VisitorParam param = (Turret.VisitorParam)param_;
        turret = param.turret;
        
        GotoRunning(turret.GetComponent<ObjectManager>(), param.offset);
        yield return null;

        if(turret == null)
        {
			PlayAnimeAsync(CharaAnime.Angry);
            yield return null;
            QuitCurrentState();
            yield return null;
        }

        bool played = false;
        while (_IsContinued())
        {
            // Random.Range(0,100) yields 0 to 99, so 80 of the 100 values pick the drum animation.
            int ran = Random.Range(0,100);
            played = true;
            if(ran < 80)
            {
			    PlayAnimeAsync(CharaAnime.DrumNoTool);
			    yield return null;
            }
            else
            {
			    PlayAnimeAsync(CharaAnime.GladMute);
                yield return null;
            }

            character.SetFront();
            if(Random.Range(0,2)==0)
            {
                character.SetLeft();
            }
            else
            {
                character.SetRight();
            }
        }

        // Also counts as aborted when the loop never ran, for example when the turret had already
        // stopped playing on arrival.
        bool abort = (RequestingAbort() || !played);

        if( turret != null && !abort )
        {
            PlayAnimeAsync(CharaAnime.GladMute, 5);
            yield return null;
            character.LastUseDecopartsTime = GameController.GetNowTime();
        }
        else if(Random.Range(0, 100) < 70)
        {
			PlayAnimeAsync(CharaAnime.Angry);
            yield return null;
        }

        QuitCurrentState();
        yield return null;
    }
}
