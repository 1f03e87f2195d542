/*
 * Builds the work state from the param, which is cast to an UpgradeEventManager, and from that
 * object's ObjectManager. Two interrupts are registered: one for when the upgrade ends, which runs
 * GladAndQuitRoutine, and one for when the decoration is not fixed, which re-enters this state.
 * The loop in Routine has no exit of its own, so these interrupts are what end it.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Work state for an upgrade event: the cat runs to the object being upgraded, then hammers at it
/// from one front side and the other until the upgrade ends.
/// </summary>
public class CharacterState_UpgradeEvent_Work : CharacterStateBase
{
	UpgradeEventManager m_Upgrade;
	ObjectManager m_ObjManager;

	public CharacterState_UpgradeEvent_Work( Character chara, CharacterAnimeManager anime, object param, bool resume )
	: base( chara, anime, CharacterState.UpgradeEvent_Work, CharacterStateType.Work ) 
	{
		m_Upgrade = (UpgradeEventManager)param;
		if (m_Upgrade != null)
		{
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
		// With no ObjectManager the object counts as fixed, so this interrupt never fires.
		if( m_ObjManager == null ) return ( false );

		return( !m_ObjManager.IsFixed() );
	}
	IEnumerator _OnDecopartsMoving()
	{
		// Snaps the cat onto the grid and waits, then re-enters this same state with the same
		// manager, so the approach runs again toward the moved object.
		SetPosition( NormalizePosition( GetPosition() ) );
		animeManager.PlayLoop( CharaAnime.Wait );
		yield return null;
		ChangeState( CharacterState.UpgradeEvent_Work, m_Upgrade );
	}

	bool _IsCompleted()
	{
		// True once the object is upgradable again, or once no upgrade is in progress.
		return (m_Upgrade.IsUpgradable() || m_Upgrade.IsUpgrading() == false);
	}

	override public IEnumerator Routine(object param, bool resumed)
	{
		// The move target is registered only for the run to the object and is released right after
		// it.
		RegisterMoveTarget(m_ObjManager);
		GotoRunning( m_ObjManager, Vector3.zero, false );
		yield return null;
		UnregisterMoveTarget();

		// 左右の正面を交互に叩く
		float side = 1f;
		while (true)
		{
			// side flips between 1 and -1 on each pass. For an unturned object at (5,0,3) and side
			// 1, the cat walks to (6,0.5,2), then on the next pass to (4,0.5,2).
			GotoWalkLinerNoNormalize(TransformPoint(new Vector3(side, 0.5f, -1)), null);
			yield return null;

			SetLookDirection(TransformPoint(new Vector3(0f, 4f, 0)));
			yield return null;

			// Random.Range on ints excludes its upper bound, so the value passed is 2 or 3.
			PlayAnimeAsync(CharaAnime.Hammer, Random.Range(2, 4));
			yield return null;

			PlayAnimeAsync(CharaAnime.Wait);
			yield return null;
			side = -side;
		}
	}

	Vector3 TransformPoint(Vector3 p)
	{
		// 左右反転
		if( m_ObjManager.HasTurned ) p.x = -p.x;
		// 家具の位置での値を現在地にもってくる
		return ( p += m_ObjManager.transform.localPosition );
	}
}
