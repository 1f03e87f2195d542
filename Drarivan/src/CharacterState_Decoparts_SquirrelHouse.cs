/*
 * Plays a visit to a SquirrelHouse decoration. The cat runs to the entry point, performs the
 * climb, song or sleep action chosen by the parameters, and then walks back to the entry point.
 * Each action holds its main pose for up to 15 seconds and ends early when an abort is requested.
 * Finish is sent to the house with the action type from OnFinished, and again from
 * OnDecopartsMoving, which also stops vocal sound effects.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_SquirrelHouse : CharacterState_DecopartsBase
{
	private SquirrelHouse 				m_deco = null;
	private SquirrelHouse.RoutineParam 	m_param = null;
	
	public CharacterState_Decoparts_SquirrelHouse( Character chara, CharacterAnimeManager anime, object param, bool resume )
		:base(chara, anime, CharacterState.Decoparts_SquirrelHouse)
	{}
	
	public override void OnFinished ()
	{
		base.OnFinished ();
		
		if( m_deco != null && m_param != null )
		{
			m_deco.Finish( m_param.type );
		}
	}
	
	protected override IEnumerator OnDecopartsMoving ()
	{
		playing = false;
		EL_Singleton<SoundManager>.GetInstance().StopSE( SoundManager.SE.Vocal );
		if (m_deco != null && m_param != null)
		{
			m_deco.Finish( m_param.type );
		}
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		yield return null;
	}
	
	protected override IEnumerator DecopartsRoutine (object param_, bool resumed)
	{
		m_deco = decoparts.GetComponent<SquirrelHouse>();
		m_param = (SquirrelHouse.RoutineParam) param_;
		
		GotoRunningLinerNoNormalize(m_param.entryPoint, false, 1.0f);
		yield return null;
		
		RunAsyncAndBlockedResume( OnAction() );
		yield return null;
	}
	
	private IEnumerator OnAction()
	{
		// Any other type runs no action and goes straight to the walk back.
		switch( m_param.type )
		{
		case SquirrelHouse.ActionType.CLIMB:
			RunAsyncAndBlockedResume( ActClimb() );	
			break;
			
		case SquirrelHouse.ActionType.SONG:
			RunAsyncAndBlockedResume( ActSong() );	
			break;
			
		case SquirrelHouse.ActionType.SLEEP:
			RunAsyncAndBlockedResume( ActSleep() );	
			break;
		}
		
		yield return null;
		
		// 終了モーション経由して帰還
		GotoWalkLinerNoNormalize(m_param.entryPoint, null, 1.0f);
		yield return null;
	}
	
	private IEnumerator ActClimb()
	{
		// Climbing needs three points: the start of the rope, the top reached by climbing, and the
		// sitting spot.
		if( m_param.movePoints.Length < 3 )
		{
			Debug.LogError ("Less Move Point..");
			yield break;
		}
		
		GotoRunningLinerNoNormalize( m_param.movePoints[0], false );
		yield return null;
		
		// Looks up and to the left while climbing, or to the right on a turned house. The descent
		// to the seat below mirrors this downward.
		SetLookDirection( GetPosition() + new Vector3(!m_deco.IsTurned() ? -1.0f : 1.0f, 1, 0) );
		PlayAnimeAndMoveAsync(CharaAnime.RopeClimbing, m_param.movePoints[1], 5.0f);
		yield return null;
		
		SetLookDirection( GetPosition() + new Vector3(!m_deco.IsTurned() ? -1.0f : 1.0f, -1, 0) );
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, m_param.movePoints[2], 0.5f);
		yield return null;
		
		// 揺れる
		PlayLoop(CharaAnime.Sit2); 
		WaitForSecondWithRequestingAbort(15.0f);
		yield return null;
		
		// Returns along the same points in reverse order.
		PlayAnimeAndMoveAsync(CharaAnime.Situp2, m_param.movePoints[1], 0.5f);
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.RopeClimbing, m_param.movePoints[0], 5.0f);
		yield return null;
	}
	
	private IEnumerator ActSong()
	{
		// リスの家の前の歌うポイントへ移動して移動方向を家の方に向け
		GotoWalkLinerNoNormalize( m_param.movePoints[0], null, 1.0f );
		yield return null;
		
		SetLookDirection( GetPosition() + new Vector3(!m_deco.IsTurned() ? 1.0f : -1.0f, -1.0f, 0) );
		PlayLoop(CharaAnime.Wait);
		WaitForSecondWithRequestingAbort(0.5f);
		yield return null;
		
		// 鳴いている
		PlayLoop(CharaAnime.Sing); 
		WaitForSecondWithRequestingAbort(15.0f);
		yield return null;
		
		// 待機に戻る
		PlayLoop(CharaAnime.Wait);
		WaitForSecondWithRequestingAbort(0.5f);
		yield return null;
	}
	
	private IEnumerator ActSleep()
	{
		// リスの家の前の座るポイントへ移動して移動方向を家の方に向け
		GotoWalkLinerNoNormalize( m_param.movePoints[0], null, 1.0f );
		yield return null;
		
		SetLookDirection( GetPosition() + new Vector3(!m_deco.IsTurned() ? 1.0f : -1.0f, -1.0f, 0) );
		
		// 眠る
		PlayAnimeAsync(CharaAnime.SleepBegin);
		yield return null;
		PlayLoop(CharaAnime.Sleeping); 
		WaitForSecondWithRequestingAbort(15.0f);
		yield return null;
		PlayAnimeAsync(CharaAnime.SleepEnd);
		yield return null;
	}
}
