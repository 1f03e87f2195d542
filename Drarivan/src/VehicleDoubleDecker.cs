/*
 * Runs a three-cell double-decker bus decoration whose boarding characters walk a chain of
 * TransNode points to a target on the upper or lower floor. Every boarding uses entryPoints[0] and
 * actionPoints[0], and the bit claimed in used belongs to a target in m_targetList, so the bus
 * takes at most as many riders as it has targets. SetDoor shows either the opened or the closed
 * door object.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// 2階建てバス.
/// </summary>
public class VehicleDoubleDecker : ParadeBase
{

	public class DoubleDeckerParam : RoutineParam{
		public List<TransNode> movePoint = new List<TransNode>();
		public TransNode targetNode;
	}


	[SerializeField]
	private GameObject m_openedDoor;

	[SerializeField]
	private GameObject m_closedDoor;

	[SerializeField]
	private List<TransNode> m_node1f;		// 1階のとき

	[SerializeField]
	private List<TransNode> m_node2f;		// 2階のとき

	[SerializeField]
	private List<TransNode> m_targetList;	// Node設置Transform


	/// <summary>
	/// ドア表示切り替え.
	/// </summary>
	public void SetDoor( bool isOpen ){
		if (isOpen) {
			m_openedDoor.SetActive(true);
			m_closedDoor.SetActive(false);
		} else {
			m_openedDoor.SetActive(false);
			m_closedDoor.SetActive(true);
		}
	}



	void Start() {
		SetGridSize(3);
		SetAnimeTime(1f); // ちょっと長めにしてるから利用ユーザーは1でいいと思われ。
		SetCharacterState(CharacterState.Decoparts_VehicleDoubleDecker);

		// 猫　リストアの設定.
		int i = 0;
		for ( int a = 0; a < paradeCars.Length; ++a ){
			for ( int b = 0; b < paradeCars[a].nyankoPos.Length; ++b ) {
				paradeCars[a].SetRideCharaList( null, i, b );
				++i;
				
			}
			
		}
	}


	
	protected override Param IsUsable( Character chara )
	{
		if (lockFlag) {
			return null;
		}

		if( state != State.READY ){
			return null;
		}

		int i;
		var offset = chara.transform.localPosition - this.transform.localPosition;

		for( i = 0; i < m_targetList.Count; i++ )
		{
			// The entry point does not depend on i, so the reach test either passes for the first
			// free target or fails for all of them.
			var entryPoint = RevisionTurn( entryPoints[0] );

			int flag = 1 << i;
			if( ( flag & used ) != 0 )
			{
				continue;
			}
			var v = entryPoint - offset;
			float dist = new Vector2( v.x, v.y ).sqrMagnitude;
			if (dist > 0.05f )
			{
				continue;
			}
			
			used |= flag;

			// A target listed in m_node1f takes the first-floor path; any other target takes
			// m_node2f.
			var tmpTransList = m_node1f.Contains(m_targetList[i]) ? m_node1f : m_node2f;

			//	変更先2階or1階
			foreach( var node in tmpTransList) {
				// Each node's offset is the shift RevisionTurn applies to its local position, zero
				// when that leaves it unchanged; the nodes are shared, so this rewrites the offset
				// for every rider using that floor.
				var off = RevisionTurn( node.transform.localPosition ) - node.transform.localPosition;
				node.SetOffset( off );

			}


			var p = new DoubleDeckerParam();
			p.catObj 			= chara.gameObject;
			p.index 			= i;
			p.useFlag 			= flag;
			p.entryPoint 		= TransformPoint( entryPoints[0] );
			p.actionPoint 		= TransformPoint( actionPoints[0] );
			p.movePoint			= tmpTransList;
			p.targetNode		= m_targetList[i];
			
			return CreateParam( characterState, p );
		}
		
		return null;
	}


	protected override Vector3 GetCarsPosition(ParadeCarBase parade, Vector3 pos){
        if (parade.IsHTurn()) {
			pos.x = -pos.x;
		}
		return pos;
	}
}
