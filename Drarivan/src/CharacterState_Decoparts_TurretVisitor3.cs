/*
 * Brings a visitor to a Turret3. It runs to the entry offset, walks to the action point with
 * KeepGotoNoNormalize, then loops drum or glad animations while the decoration plays and no abort
 * is requested. It then runs straight to the exit point, cheering first on success or going
 * through _Exit's angry reaction otherwise. LastUseDecopartsTime is stamped on every outcome.
 */
using System.Collections;
using UnityEngine;

public class CharacterState_Decoparts_TurretVisitor3 : CharacterStateBase
{
	public CharacterState_Decoparts_TurretVisitor3(Character chara, CharacterAnimeManager anime, object param, bool resume)
		:base(chara, anime, CharacterState.Decoparts_TurretVisitor3, CharacterStateType.Play)
    {
		RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
    }

    private Turret3 m_Decoparts = null;

	private bool _IsContinued()
    {
        return (m_Decoparts != null && m_Decoparts.Playing && !RequestingAbort());
    }

    public override IEnumerator Routine(object param_, bool resumed)
	{
        Turret3.VisitorParam m_Param = (Turret3.VisitorParam)param_;
        m_Decoparts = m_Param.m_Instance;

        Vector3 basePosition = m_Decoparts.transform.localPosition;
        Vector3 entryPosition = basePosition + m_Param.m_Offset;
        Vector3 actionPosition = basePosition + m_Param.m_ActionPoint;
        Vector3 exitPosition = basePosition + m_Param.m_ExitPoint;

        GotoRunning(m_Decoparts.GetComponent<ObjectManager>(), m_Param.m_Offset);
        yield return null;

        // Faces the action point and away from the viewer; the exit directions mirror this side
        // and use Front.
        character.Direction = (entryPosition.x > actionPosition.x ? Character.DIRECTION.Left : Character.DIRECTION.Right) | Character.DIRECTION.Back;

        KeepGotoNoNormalize(actionPosition);
        yield return null;

        if (m_Decoparts == null)
        {
			PlayAnimeAsync(CharaAnime.Angry);
            yield return null;
            QuitCurrentState();
            yield return null;
        }

        bool played = false;
        while (_IsContinued())
        {
            int ran = Random.Range(0,100);
            played = true;
            if(ran < 80)
			    PlayAnimeAsync(CharaAnime.DrumNoTool,2);
            else
                PlayAnimeAsync(CharaAnime.Glad);
            yield return null;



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

        // Also true when the loop never ran, for example when the decoration was not playing on
        // arrival.
        bool abort = (RequestingAbort() || !played);

        if( m_Decoparts != null && !abort )
        {
            PlayAnimeAsync(CharaAnime.GladMute,2);
            yield return null;

            character.Direction = (entryPosition.x > actionPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION.Front;
            GotoRunningLiner(exitPosition, false, true);
            yield return null;
        }
        else if(abort || m_Decoparts == null)
        {
            RunAsyncAndBlockedResume(_Exit(entryPosition,actionPosition,exitPosition));
        }
        character.LastUseDecopartsTime = GameController.GetNowTime();

        QuitCurrentState();
        yield return null;
    }
		

    /// <summary>
    /// Shows anger, turns toward the exit side facing front, then runs in a straight line to the
    /// exit point.
    /// </summary>
    private IEnumerator _Exit(Vector3 entryPosition,Vector3 actionPosition,Vector3 exitPosition)
    {
		PlayAnimeAsync(CharaAnime.Angry);
        yield return null;

        character.Direction = (entryPosition.x > actionPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION.Front;
        GotoRunningLiner(exitPosition, false, true);
        yield return null;
	}
}
