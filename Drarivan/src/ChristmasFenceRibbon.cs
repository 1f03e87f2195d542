/*
 * Picks which of two ribbon objects to show on a fence piece. The choice depends on which fence
 * sides are active and on whether the cells at y - 1 and x + 1 hold the same object type.
 */
using UnityEngine;

public class ChristmasFenceRibbon : DecoPartConnect {
	[SerializeField]
	private GameObject Fence_R;
	[SerializeField]
	private GameObject Fence_L;
	[SerializeField]
	private GameObject Ribbon_R;
	[SerializeField]
	private GameObject Ribbon_L;

	public override void ConnectAction() {
		ObjectManager objectManager = GetComponent<ObjectManager>();
		int objectType = objectManager.m_ObjectType;
		Vector2Int coord = objectManager.m_Coord;

		bool ConnectLeft = false;
		bool ConnectRight = false;

		// The y - 1 neighbour is not read on the map's lowest row.
		if (!IsBottomLeftCorner(coord)) {
			if (MapController.sInstance.GetMapGrid(coord + new Vector2Int(0, - 1)).m_ObjectType == objectType)
				ConnectLeft = true;
		}
		if (MapController.sInstance.GetMapGrid(coord + new Vector2Int(1, 0)).m_ObjectType == objectType)
			ConnectRight = true;

		// Later blocks overwrite earlier ones, so Ribbon_L wins whenever both of the first two
		// conditions hold.
		if (Fence_R.activeSelf || ConnectLeft) {
			Ribbon_L.SetActive (false);
			Ribbon_R.SetActive (true);
		} 
		if(Fence_L.activeSelf || ConnectRight) {
			Ribbon_L.SetActive (true);
			Ribbon_R.SetActive (false);
		}

		if (Fence_R.activeSelf && Fence_L.activeSelf) {
			if (ConnectLeft) {
				if (ConnectRight) {
					Ribbon_L.SetActive (true);
					Ribbon_R.SetActive (false);
				}
			}
		}

		// With no fence side and no neighbour, Ribbon_L is shown by default.
		if (!Fence_R.activeSelf &&  !Fence_L.activeSelf && !ConnectLeft && !ConnectRight) {
			Ribbon_L.SetActive (true);
			Ribbon_R.SetActive (false);
		}
	}

	public bool IsBottomLeftCorner( Vector2Int coord ) {
		return coord.y == MapController.sInstance.GetCurMapSize ().minRow;
	}
}
