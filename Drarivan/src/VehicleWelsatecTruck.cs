/*
 * Runs a truck parade decoration with a configurable row size, where each boarding character
 * claims one target from m_targetList and walks the shared m_nodeList path to it. IsUsable accepts
 * characters only while unlocked and in READY, always measures reach against entryPoints[0], and
 * packs the path and chosen target into a WelsatecTruckParam. SetDoor shows every opened door
 * object and hides every closed one, or the reverse.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// コンビニトラック.
/// </summary>
public class VehicleWelsatecTruck : ParadeBase
{

	public class WelsatecTruckParam : RoutineParam{
		public List<TransNode> movePoint = new List<TransNode>();
		public TransNode targetNode;
	}

	#region SerializeVariable


	[SerializeField]
	private List<GameObject> m_openedDoor;

	[SerializeField]
	private List<GameObject> m_closedDoor;

	[SerializeField]
	private List<TransNode> m_nodeList;		// Transform

	[SerializeField]
	private List<TransNode> m_targetList;	// Node設置Transform

	// 一列に乗る頭数
	[SerializeField]
	private int m_GridSize;

	#endregion



	/// <summary>
	/// ドア表示切り替え.
	/// </summary>
	public void SetDoor( bool isOpen ){
		foreach (var obj in m_openedDoor) {
			obj.SetActive(isOpen == true);
		}
		foreach (var obj in m_closedDoor) {
			obj.SetActive(!isOpen);
		}
	}
	




	/// <summary> 処理開始地点 </summary>
	void Start() {
		// m_GridSize is 0 unless it is set in the inspector.
		SetGridSize( m_GridSize );
		SetAnimeTime(1f);
        SetCharacterState(CharacterState.Decoparts_VehicleWelsatecTruck);

		// 猫　リストアの設定.
		int i = 0;
		for ( int a = 0; a < paradeCars.Length; ++a ){
			for ( int b = 0; b < paradeCars[a].nyankoPos.Length; ++b ) {
				paradeCars[a].SetRideCharaList( null, i, b );
				++i;
				
			}
			
		}
	}


	// ========== オーバーライド ==========


	
	protected override Param IsUsable( Character chara )
	{
		if (lockFlag) {
			return null;
		}

		if( state != State.READY ){
			return null;
		}

		var offset = chara.transform.localPosition - this.transform.localPosition;

		for( int i = 0; i < m_targetList.Count; i++ )
		{
			var entryPoint = RevisionTurn( entryPoints[0] );

			int flag = 1 << i;
			if( ( flag & used ) != 0 )
			{
				continue;
			}

			var v = entryPoint - offset;
			float dist = new Vector2( v.x, v.y ).sqrMagnitude;
			// 0.05 is a squared distance, so the character needs to be within about 0.22 units in
			// x and y.
			if (dist > 0.05f )
			{
				continue;
			}

			used |= flag;

			// The same list object is handed to every rider, so movePoint is not a private copy.
			var tmpTransList = m_nodeList;

			foreach( var node in tmpTransList) {
				// Offsets are recomputed for all nodes on every boarding, as the shift
				// RevisionTurn applies to each node's local position.
				var off = RevisionTurn( node.transform.localPosition ) - node.transform.localPosition;
				node.SetOffset( off );

			}


			var p = new WelsatecTruckParam();
			p.catObj 			= chara.gameObject;
			p.index 			= i;
			p.useFlag 			= flag;
			p.entryPoint 		= TransformPoint( entryPoints[0] );
			p.actionPoint 		= TransformPoint( actionPoints[0] );
			p.movePoint			= tmpTransList;
			p.targetNode		= m_targetList[i];
			return CreateParam( characterState, p );
		}
		// 空きがないから見送りで対応.
		return null;
	}


	protected override Vector3 GetCarsPosition(ParadeCarBase parade, Vector3 pos){
        if (parade.IsHTurn()) {
			pos.x = -pos.x;
		}
		return pos;
	}
}
