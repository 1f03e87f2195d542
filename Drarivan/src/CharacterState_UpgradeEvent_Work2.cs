/*
 * A work state for an upgrade event: it runs the character to the ObjectManager of the
 * UpgradeEventManager passed as param. It then loops forever, walking to a random offset beside
 * that object, facing almost straight up and playing a pickup then a put animation. Two interrupts
 * leave the loop: GladAndQuitRoutine once the upgrade is upgradable or no longer upgrading, and a
 * wait-and-restart while the object is not fixed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_UpgradeEvent_Work2 : CharacterStateBase
{
	UpgradeEventManager m_Upgrade;
	ObjectManager m_ObjManager;
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_UpgradeEvent_Work2( Character chara, CharacterAnimeManager anime, object param, bool resume )
	: base( chara, anime, CharacterState.UpgradeEvent_Work2, CharacterStateType.Work ) 
	{
		m_Upgrade = (UpgradeEventManager)param;
		if (m_Upgrade != null)
		{
			// Stays null when param is null; only _DecopartsIsMoving checks for that, and it then
			// reports false.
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
		// After one waiting frame, requests this same state again with the same upgrade manager.
		ChangeState( CharacterState.UpgradeEvent_Work2, m_Upgrade );
	}

	bool _IsCompleted()
	{
		return (m_Upgrade.IsUpgradable() || m_Upgrade.IsUpgrading() == false);
	}

	override public IEnumerator Routine(object param, bool resumed)
	{
		RegisterMoveTarget(m_ObjManager);

		// Offsets from the object's position, two on each side of its x axis, which TransformPoint
		// mirrors when the object has turned.
		List<Vector3> targetPosList = new List<Vector3>{
			new Vector3(1, 0.5f, -1),
			new Vector3(-1, 0.5f, -1),
			new Vector3(2, 1, -1),
			new Vector3(-2, 1, -1)
		};

		GotoRunning( m_ObjManager, Vector3.zero, false );
		yield return null;

		UnregisterMoveTarget();

		Vector3 basePoint = Vector3.zero;
		Vector3 lookPoint = Vector3.zero;
		Vector3 actionPoint = Vector3.zero;
		Vector3 beforePoint = Vector3.zero;

		while (true)
		{
			basePoint = TransformPoint(Vector3.zero);
			lookPoint = TransformPoint(new Vector3(0f, 4f, 0));	// ほぼまっすぐ上
			beforePoint = actionPoint;
			actionPoint = TransformPoint(targetPosList[Random.Range(0, targetPosList.Count)]);
			// actionPoint starts at zero, so on the first pass there is no previous target and the
			// crossing test is skipped.
			if (beforePoint != Vector3.zero)
			{
				// 始点をまたぐ
				if (((beforePoint.x - basePoint.x < 0) && (0 < (actionPoint.x - basePoint.x))) ||
					((actionPoint.x - basePoint.x < 0) && (0 < (beforePoint.x - basePoint.x))))
				{
					// The previous and new targets lie on opposite sides of the object's x, so
					// walk back to its origin first; e.g. previous offset x 1 and new offset x -2
					// give 1 > 0 and -2 < 0.
					GotoWalkLinerNoNormalize(TransformPoint(Vector3.zero), null);
					yield return null;
				}
			}
			GotoWalkLinerNoNormalize(actionPoint, null);
			yield return null;


			SetLookDirection(lookPoint);
			yield return null;

			PlayAnimeAsync(CharaAnime.Pickup);
			yield return null;

			PlayAnimeAsync(CharaAnime.Put);
			yield return null;
		}
	}
	/// <summary>
	/// Example: offset (2, 1, -1) on a turned object at local (5, 0, 0) gives (-2, 1, -1) + (5, 0,
	/// 0) = (3, 1, -1).
	/// </summary>
	Vector3 TransformPoint(Vector3 p)
	{
		// 左右反転
		if (m_ObjManager.HasTurned)
		{
			p.x = -p.x;
		}
		// 家具の位置での値を現在地にもってくる
		return p += m_ObjManager.transform.localPosition;
	}
}
