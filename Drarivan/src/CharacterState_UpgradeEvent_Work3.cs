/*
 * A work state for an upgrade event that runs the character to the upgrade manager's
 * ObjectManager, then repeats forever: it picks one of six spots beside the object, walks there,
 * looks up, and plays pickup then put. Leaving the loop is left to two interrupts:
 * GladAndQuitRoutine fires when the upgrade is upgradable or has stopped upgrading. The other
 * fires while the object is not fixed; it normalizes the position, waits one frame and re-requests
 * this state. Spot offsets are mirrored and moved by TransformPoint.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_UpgradeEvent_Work3 : CharacterStateBase
{
	UpgradeEventManager m_Upgrade;
	ObjectManager m_ObjManager;
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_UpgradeEvent_Work3( Character chara, CharacterAnimeManager anime, object param, bool resume )
	: base( chara, anime, CharacterState.UpgradeEvent_Work3, CharacterStateType.Work ) 
	{
		m_Upgrade = (UpgradeEventManager)param;
		if (m_Upgrade != null)
		{
			// Null param leaves this null; _DecopartsIsMoving then returns false.
			m_ObjManager = m_Upgrade.GetComponent<ObjectManager>();
		}
		RegisterInterrupt(_IsCompleted, GladAndQuitRoutine);
		RegisterInterrupt(_DecopartsIsMoving, _OnDecopartsMoving);
	}

	public override void OnFinished()
	{
		RestoreShadow();
		base.OnFinished();
	}

	bool _DecopartsIsMoving()
	{
		if( m_ObjManager == null ) return ( false );

		return( !m_ObjManager.IsFixed() );
	}
	IEnumerator _OnDecopartsMoving()
	{
		SetPosition( NormalizePosition( GetPosition() ) );
		animeManager.PlayLoop( CharaAnime.Wait );
		yield return null;
		// Re-enters this state with the same manager once the wait pose has been shown for a
		// frame.
		ChangeState( CharacterState.UpgradeEvent_Work3, m_Upgrade );
	}
	bool _IsCompleted()
	{
		return (m_Upgrade.IsUpgradable() || m_Upgrade.IsUpgrading() == false);
	}

	override public IEnumerator Routine(object param, bool resumed)
	{
		RegisterMoveTarget(m_ObjManager);

		// Three spots per side, stepping 0.5 in x and 0.25 in y away from the object's origin.
		List<Vector3> targetPosList = new List<Vector3>{
			new Vector3(0.5f, 0.25f, -1),
			new Vector3(1, 0.5f, -1),
			new Vector3(1.5f, 0.75f, -1),
			new Vector3(-0.5f, 0.25f, -1),
			new Vector3(-1, 0.5f, -1),
			new Vector3(-1.5f, 0.75f, -1),
		};

		GotoRunning( m_ObjManager, Vector3.zero, false );
		yield return null;
		
		// The object no longer needs to be tracked as a move target once the character has arrived
		// at it.
		UnregisterMoveTarget();

		Vector3 basePoint = Vector3.zero;
		Vector3 lookPoint = Vector3.zero;
		Vector3 actionPoint = Vector3.zero;
		Vector3 beforePoint = Vector3.zero;

		while( true )
		{
			basePoint = TransformPoint( Vector3.zero );
			lookPoint = TransformPoint( new Vector3( 0, 4, 0 ) ); // ほぼまっすぐ上
			beforePoint = actionPoint;
			actionPoint = TransformPoint( targetPosList[ Random.Range( 0, targetPosList.Count ) ] );
			// On the first pass beforePoint is still zero, so no crossing check is made.
			if( beforePoint != Vector3.zero )
			{
				// 始点をまたぐ
				if( ( ( beforePoint.x - basePoint.x < 0 ) && ( 0 < ( actionPoint.x - basePoint.x ) ) ) ||
					( ( actionPoint.x - basePoint.x < 0 ) && ( 0 < ( beforePoint.x - basePoint.x ) ) ) )
				{
					// Crossing sides goes through the object's origin; e.g. previous offset x 0.5
					// and new offset x -1.5 lie on opposite sides, so the character walks to the
					// origin before the new spot.
					GotoWalkLinerNoNormalize( TransformPoint( Vector3.zero ), null );
					yield return null;
				}
			}
			GotoWalkLinerNoNormalize( actionPoint, null );
			yield return null;


			SetLookDirection( lookPoint );
			yield return null;

			PlayAnimeAsync( CharaAnime.Pickup );
			yield return null;

			PlayAnimeAsync( CharaAnime.Put );
			yield return null;
		}
	}
	/// <summary>
	/// Mirrors x for a turned object, then adds its local position; offset (-1, 0.5, -1) on an
	/// unturned object at (4, 2, 0) gives (3, 2.5, -1).
	/// </summary>
	Vector3 TransformPoint( Vector3 p )
	{
		// 左右反転
		if( m_ObjManager.HasTurned ) p.x = -p.x;

		// 家具の位置での値を現在地にもってくる
		return ( p += m_ObjManager.transform.localPosition );
	}
}
