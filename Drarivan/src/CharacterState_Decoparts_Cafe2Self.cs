/*
 * Runs a two-character café scene in which index 0 acts as the clerk and index 1 as the customer.
 * Each side writes its progress to the decoration with SetCharaState and polls the other side's
 * value with GetCharaState, so the clerk and customer state values are compared as plain integers.
 * The customer signals ORDER, the clerk answers with SELECT, walks the selection and delivery
 * points, then signals HAND, after which the customer reacts and leaves. Facing directions are
 * mirrored when the decoration reports IsTurned.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Cafe2Self : CharacterState_DecopartsBase
{
	/// <summary>
	/// Values are shared through the decoration as ints, so their order and numbers must stay in
	/// step with what the other side polls for.
	/// </summary>
	enum ClerkState : int
	{
		NONE = 0,
		JOINED,
		SELECT,
		DELIVER,
		HAND,
		END,
	}
	enum CustomerState : int
	{
		NONE = 0,
		JOINED,
		ORDER,
		WAIT,
		END,
	}

	private Cafe2Self	 m_deco;
	private Cafe2Self.RoutineParam m_param;
	/// <summary>
	/// The last state written, always mirrored into the decoration under this character's index.
	/// </summary>
	private int		 m_state;

	public CharacterState_Decoparts_Cafe2Self( Character chara, CharacterAnimeManager anime, System.Object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_Cafe2Self )
	{
	}

	public override void OnFinished()
	{
		RestoreShadow();
		base.OnFinished();
		SetRotate(0.0f);
		if ( null != m_deco && null != m_param )
		{
			m_deco.Finish(m_param.index);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		SetRotate(0.0f);
		animeManager.SetActiveShadow(true);
		if ( null != m_deco && null != m_param )
		{
			m_deco.Finish(m_param.index);
		}
		return base.OnDecopartsMoving();
	}

	protected override IEnumerator DecopartsRoutine( System.Object param_, bool resumed )
	{
		m_deco = (Cafe2Self)decoparts;
		m_param = (Cafe2Self.RoutineParam)param_;

		// Any index other than 0 or 1 runs no scene and the state ends after a single yield.
		switch ( m_param.index )
		{
		case 0:		RunAsyncAndBlockedResume( ActClerk() );		break;
		case 1:		RunAsyncAndBlockedResume( ActCustomer() );	break;
		}
		yield return null;
	}

	private IEnumerator ActClerk()
	{
		var param = (Cafe2Self.ClerkRoutineParam)m_param;
		SetState(ClerkState.JOINED);
		GotoRunningLinerNoNormalize(param.movePoints);
		yield return null;

		character.SetDirectionByVector(new Vector3(m_deco.IsTurned() ? 1 : -1, -1, 0));
		PlayLoop(CharaAnime.Wait);
		// The clerk waits at most about 20 seconds, counted down by frame time, for the customer
		// to reach ORDER, and otherwise runs to endPoint and quits.
		float t = 20;
		while(m_deco.GetCharaState(1) != (int)CustomerState.ORDER)
		{
			if(t < 0)
			{
				GotoRunningLinerNoNormalize(param.endPoint);
				yield break;
			}
			t -= Time.deltaTime;
			yield return null;
		}

		SetState(ClerkState.SELECT);
		// The integer overload excludes the upper bound, so the clerk picks 3 or 4 times.
		int cnt = Random.Range(3, 5);
		for(int i = 0; i < cnt; ++i)
		{
			// Selection points are cycled with a modulo: with two points and four picks the clerk
			// visits 0, 1, 0, 1.
			GotoWalkLinerNoNormalize(param.selectPoints[i%param.selectPoints.Length]);
			yield return null;
			character.SetDirectionByVector(new Vector3(m_deco.IsTurned() ? 1 : -1, -1, 0));
			PlayAnimeAsync(CharaAnime.StarCake_Low_Front_01, 2);
			yield return null;
		}

		PlayLoop(CharaAnime.Wait);
		WaitForSecondWithRequestingAbort(0.1f);
		yield return null;
		GotoRunningLinerNoNormalize(param.deliveryPoints, true, 0.8f);
		yield return null;
	
		// HAND is the signal the customer waits on before turning to take the order.
		SetState(ClerkState.HAND);
		PlayLoop(CharaAnime.Wait);
		WaitForSecondWithRequestingAbort(0.2f);
		yield return null;
		PlayAnimeAsync(CharaAnime.BrideBow);
		yield return null;
			
		character.SetDirectionByVector(new Vector3(m_deco.IsTurned() ? -1 : 1, -1, 0));
		PlayLoop(CharaAnime.Wait);
		WaitForSecondWithRequestingAbort(6.5f);
		yield return null;
		SetState(ClerkState.END);
		// Retraces the delivery points from last to first, then returns to the final move point
		// before walking out.
		for (int i = param.deliveryPoints.Length-1; i >= 0; --i)
		{
			GotoRunningLinerNoNormalize(param.deliveryPoints[i], true, 0.8f);
			yield return null;
		}
		GotoRunningLinerNoNormalize(param.movePoints[param.movePoints.Length-1]);
		yield return null;

		PlayLoop(CharaAnime.Wait);
		WaitForSecondWithRequestingAbort(1);
		yield return null;
		GotoWalkLinerNoNormalize(param.endPoint);
		yield return null;
	}

	private IEnumerator ActCustomer()
	{
		var param = (Cafe2Self.CustomerRoutineParam)m_param;
		SetState(CustomerState.JOINED);
		GotoRunningLinerNoNormalize(param.movePoints);
		yield return null;

		character.SetDirectionByVector(new Vector3(m_deco.IsTurned() ? -1 : 1, 1, 0));
		PlayLoop(CharaAnime.Wait);
		WaitForSecondWithRequestingAbort(0.5f);
		yield return null;
		PlayAnimeAsync(CharaAnime.PaintNonBlush, 4);
		yield return null;

		PlayLoop(CharaAnime.Wait);
		SetState(CustomerState.ORDER);
		// The customer waits for the clerk's SELECT and then HAND states without a time limit.
		while(m_deco.GetCharaState(0) != (int)ClerkState.SELECT)
			 yield return null;
		SetState(CustomerState.WAIT);
		while(m_deco.GetCharaState(0) != (int)ClerkState.HAND)
			yield return null;
		
		character.SetDirectionByVector(new Vector3(m_deco.IsTurned() ? 1 : -1, 1, 0));
		PlayLoop(CharaAnime.Wait);
		WaitForSecondWithRequestingAbort(3.5f);
		yield return null;
		PlayAnimeAsync(CharaAnime.GladMute2, 3);
		yield return null;

		GotoWalkLinerNoNormalize(param.endPoint);
		yield return null;
	}

	private void SetState( ClerkState _state )
	{ 
		SetState((int)_state);
	}

	private void SetState( CustomerState _state )
	{
		SetState((int)_state);
	}

	/// <summary>
	/// Keeps the local copy and the decoration's per-index value the same.
	/// </summary>
	private void SetState( int _state )
	{
		m_state = _state;
		m_deco.SetCharaState(m_param.index, m_state);
	}
}
