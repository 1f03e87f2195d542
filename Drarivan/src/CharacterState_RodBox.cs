/*
 * Sends the character to a fishing rod box and keeps it repairing while a rod repair is pending.
 * It walks to the grid cell nearest the path start and along the box path. It loops the repair
 * animation until `FishingController` reports no repairing rod, then walks the path back.
 * `QuitRepair` is called once the outer loop ends.
 */
using UnityEngine;
using System.Collections;


public class CharacterState_RodBox : CharacterStateBase {
	FishingRodBox box;

	public CharacterState_RodBox( Character chara, CharacterAnimeManager anime,
			object param, bool resume )
		: base( chara, anime, CharacterState.RodBox, CharacterStateType.Work ) {}

	public override IEnumerator Routine( object param, bool resumed ) {

		box = (FishingRodBox)param;
		while( _IsRepairing() ) {
			Vector3[] p = box.GetPath();
			// Nearest grid cell to the first path point. The character returns to this cell after
			// each repair.
			Vector2Int coord = MapController.sInstance.GetNearCoord( p[0], 0.5f, 0.5f );


			// On resume the walk-in is skipped and the character is placed directly at the last
			// path point.
			if( !resumed ){
				GotoRunning( coord, false );
				yield return null;
				GotoRunningLiner( p, false );
				yield return null;
			}
			else {
				SetNormalizePosition( p[p.Length-1] );
			}
			// Cleared so that any later pass of the outer loop walks in normally.
			resumed = false;
			character.Direction = Character.DIRECTION.Right;
			animeManager.PlayLoop( CharaAnime.RepairRod, false );
			while( _IsRepairing() ) yield return null;

			// Reversed in place so the same array is walked back from the box to its start.
			System.Array.Reverse( p );

			GotoRunningLiner( p, false );
			yield return null;

			GotoRunningLiner( GetPositionByCoord( coord ), false );
			yield return null;

		}


		box.QuitRepair();
	}

	private bool _IsRepairing() {
		return FishingController.IsRepairingRodExist() ;
	}
}
