using UnityEngine;
using System.Collections;

/// <summary>
/// Fells an obstacle tree: runs beside it, chops, lets it fall away from the worker, then returns to the start.
/// </summary>
public class CharacterState_TreeDestroy : CharacterStateBase {

	protected Vector2Int[]	m_MoveOffsets	= new Vector2Int[]{ new Vector2Int(0,0), new Vector2Int(1,1) };
	protected Vector3		m_PosOffset		= new Vector3( 1.2f, 1.0f, 1.0f );
	protected int			m_ChopCount		= 2;

	public CharacterState_TreeDestroy( Character chara, CharacterAnimeManager anime,
			object param, bool resume )
		: this( chara, anime, CharacterState.TreeDestroy )
	{
	}

	protected CharacterState_TreeDestroy( Character chara, CharacterAnimeManager anime, CharacterState state )
		: base( chara, anime, state, CharacterStateType.Work )
	{
	}

	bool _TreeDestroyReserve(ObstacleTreeManager tree){
		if(tree == null){
			return false;
		}
		bool reserved =	true;
		try {
				tree.DestroyReserve();
			}
		catch(System.Exception){
			reserved = false;
			}
		return reserved;
	}

	public override IEnumerator Routine( object param, bool resumed ) {
		GameObject treeObject		= (GameObject)param;
		ObstacleTreeManager tree	= treeObject.GetComponent<ObstacleTreeManager>();
		ObjectManager objManager = treeObject.GetComponent<ObjectManager>();
		if( !_TreeDestroyReserve( tree ) ){
			//	予約失敗
			yield break;
		}
		GotoRunning( objManager, m_MoveOffsets, false );
		yield return null;

		Vector3 resumePosition = GetPosition();

		Vector3 opos	=	treeObject.transform.localPosition;
		// Stands to the side of the tree where the worker came from.
		Vector3 pos = new Vector3( ( ( opos.x >= GetPosition().x )? -m_PosOffset.x: m_PosOffset.x ), m_PosOffset.y, m_PosOffset.z );
		GotoRunningLiner( opos + NormalizePosition( pos ), false, true );
		yield return null;

		SetLookDirection( opos );
		yield return null;

		// The chop motion swings three times (frames 3, 9 and 15); each hit shakes the tree.
		var hits = new CharacterAnimeManager.CALLBACK_INFO[]{
			new CharacterAnimeManager.CALLBACK_INFO( 3, tree.SetChopAction ),
			new CharacterAnimeManager.CALLBACK_INFO( 9, tree.SetChopAction ),
			new CharacterAnimeManager.CALLBACK_INFO( 15, tree.SetChopAction ),
		};
		for( int i = 0; i < m_ChopCount; i++ ){
			PlayAnimeAsync( CharaAnime.Chop, hits );
			yield return null;
			if( i % 2 == 1 && i < m_ChopCount - 1 ){
				PlayAnimeAsync( CharaAnime.FarmCare );
				yield return null;
			}
		}

		// 倒れる向きは猫の反対側
		tree.SetFallsDownAction( GetPosition().x > opos.x );
		RunAsyncAndBlockedResume( GladOrFarmCare() );
		yield return null;

		GotoWalkLiner( resumePosition );
		yield return null;
	}
}
