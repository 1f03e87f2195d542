/*
 * Plays a spectator of the SportsTrack race. It runs in to the offset point, walks to the action
 * point and cheers while the track keeps playing. When the race ends normally, it walks out
 * pleased and records when it last used a decoration. If an abort is requested or it never got to
 * cheer, it walks off angry 70 percent of the time and otherwise quits in place.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_SportsTrackVisitor : CharacterStateBase
{
	private SportsTrack                   m_Decoparts = null;
	private SportsTrack.RoutineParam      m_Params = null;
	
	public CharacterState_Decoparts_SportsTrackVisitor( Character chara, CharacterAnimeManager anime, object param, bool resume )
	:base(chara, anime, CharacterState.Decoparts_SportsTrackVisitor, CharacterStateType.Play)
	{
		// Declare to characterStateManager that this method is specified to need to move to.

		RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
	}

	private bool _IsContinued()
	{
		// The spectator keeps watching only while the track exists, reports Playing and no abort
		// is requested.
		return m_Decoparts != null && m_Decoparts.Playing && RequestingAbort() == false;
	}

	public override IEnumerator Routine (object param_, bool resumed)
	{
		SportsTrack.VisitorParam m_Param = (SportsTrack.VisitorParam) param_;

		m_Decoparts     	= m_Param.m_Instance;
		Vector3 basePosition 	= m_Decoparts.transform.localPosition;
		Vector3 entryPosition 	= basePosition + m_Param.m_Offset;
		Vector3 actionPosition 	= basePosition + m_Param.m_ActionPoint;
		Vector3 exitPosition 	= basePosition + m_Param.m_ExitPoint;

		GotoRunning( m_Decoparts.GetComponent<ObjectManager>(), m_Param.m_Offset, false );
		yield return null;

		// Faces back, on the side of the action point as seen from the entry point.
		character.Direction = (entryPosition.x > actionPosition.x ? Character.DIRECTION.Left | Character.DIRECTION.Back : Character.DIRECTION.Right | Character.DIRECTION.Back);
		KeepGotoNoNormalize( actionPosition );
		yield return null;

		// If the track is gone by the time the visitor arrives, it shows Angry and quits.
		if( m_Decoparts == null )
		{
			PlayAnimeAsync(CharaAnime.Angry);
			yield return null;
			QuitCurrentState();
			yield return null;
		}

		bool played = false;
		while( _IsContinued() )
		{
			// Each cheer is Wait for values 0 to 79, so 80 percent of the time, and Glad
			// otherwise.
			int random    = Random.Range( 0, 100 );
			played        = true;
			if( random < 80 )
			{
				PlayAnimeAsync(CharaAnime.Wait, 2);
			}
			else
			{
				PlayAnimeAsync(CharaAnime.Glad, 2);
			}
			yield return null;

			if( m_Decoparts != null )
			{
				SetLookDirection( m_Decoparts.GetCenter() );
			}
		}

		// A visitor that never cheered is treated as aborted.
		bool abort = RequestingAbort() || played == false;

		if( m_Decoparts != null && abort == false )
		{
			PlayAnimeAsync(CharaAnime.Glad);
			yield return null;

			SetLookDirection( exitPosition );
			KeepGotoNoNormalize( exitPosition );
			yield return null;
			character.LastUseDecopartsTime = GameController.GetNowTime();
		}
		else if( Random.Range( 0, 100 ) < 70 )
		{
			PlayAnimeAsync(CharaAnime.Angry);
			yield return null;
			SetLookDirection( exitPosition );
			KeepGotoNoNormalize( exitPosition );
			yield return null;
		}

		QuitCurrentState();
		yield return null;
	}
}
