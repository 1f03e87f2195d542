/*
 * Runs a farm decoration where characters that arrive near an entry point are handed a route,
 * while two sheep move between rest spots on their own. Entry points are claimed through a
 * bitmask: IsUsable sets a bit when a character in range enters the Decoparts_Farm2Sheep state,
 * and Finish clears it. On each frame while the object is fixed, UpdateSheep takes every idle
 * sheep, finds a free spot and a waypoint route for it, and passes them to
 * Farm2SheepAction.ReqMove. Which spots are taken is shared with the sheep through each
 * SheepActionParam's use flag. A move, a turn or any unfixed frame calls Clear, which drops all
 * claims and puts both sheep back on their start spots.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Farm2Sheep : DecopartsManager
{
	/// <summary>
	/// Route data for one entry point; IsUsable reads routeParam by the same index as entryPoints,
	/// so the two arrays must line up.
	/// </summary>
	[Serializable]
	public class RouteParam{
		public ActionType type;
		public Vector3[] path;
		public int index;
	}
	[Serializable]
	public class SheepActionParam{
		public SheepActionType type;
		public Vector3 pos;
		public Character.DIRECTION dir;
		public bool use=false;
	}
	[Serializable]
	public class SheepPathParam{
		public SheepActionType type;
		public Vector3 pos;
	}
	public class RoutineParam{
		public ActionType actionType;
		public int index;
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public int useFlag;
		public RouteParam param;
	}
	public class SheepParam{
		public SheepActionType type;
		public Vector3 startPos;
		public Vector3 endPos;
		public float time;
		public float distance;
	}

	public enum SheepActionType: int{
		NONE	= 0,
		HOUSE_SIT = 1,
		EAT,
		PARK_SIT,
		NUM
	}
	public enum ActionType: int{
		SHEEP1,
		SHEEP2,
		SHEEP3,
		GUEST_RIGHT,
		GUEST_LEFT,
		NUM
	}

	/// <summary>
	/// Bit i of m_Used matches entryPoints[i], so only the first 32 entry points can be tracked.
	/// </summary>
	public Vector3[] entryPoints;				// 行動開始位置

	public RouteParam[] routeParam;

	public SheepActionParam[] sheepActionParam;
	public SheepPathParam[] sheepPathParam;

	public Farm2SheepAction sheep1;
	public Farm2SheepAction sheep2;
	
	// 使用中フラグ
	private int m_Used = 0;
	private int m_PrevUsed = 0;

	private float m_WaitTime = 0.0f;
	private float m_WaitTimeMax = 0.0f;

	/// <summary>
	/// This is a counter, not a flag: AddSheepLock adds to it and sheep get no new moves while it
	/// is above zero, so each increase needs a matching decrease.
	/// </summary>
	private int m_SheepLock;
	private bool m_CharaLock;

	private List<Character> m_CharaList = new List<Character>();
	//--------------------------------------------
	// Init●New☆
	//--------------------------------------------
	void Clear(){
		// Resets all shared state: claims and the lock are dropped, and sheep1 and sheep2 are put
		// back on sheepActionParam[0] and [1], which marks those two spots as in use.
		m_Used  = 0;
		m_PrevUsed = 0;
		m_WaitTime    = 0.0f;
		m_WaitTimeMax = 0.0f;
		m_SheepLock   = 0;
		m_CharaLock   = false;

		m_CharaList.Clear();

		if( sheep1 != null ){
			sheep1.Reset( sheepActionParam[0] );
		}
		if( sheep2 != null ){
			sheep2.Reset( sheepActionParam[1] );
		}
	}

	// ルート情報の取得
	public RouteParam GetRouteParam( ActionType type ){
		// Linear search that returns the first entry of that type, or null when none matches.
		for( int i=0; i<routeParam.Length; i++ ){
			if( routeParam[i].type == type ){
				return routeParam[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Tests the entry point's bit in the claim mask; for example, index 2 checks the value 4.
	/// </summary>
	public bool IsActive( int index ){
		if( (m_Used & (1<<index)) != 0 ){
			return true;
		}
		return false;
	}
	/// <summary>
	/// Entry points are stored unadjusted and go through RevisionTurn here, as every stored
	/// position in this class does before use.
	/// </summary>
	public override Vector3[] GetEntryPoints(){
		return RevisionTurn( this.entryPoints );
	}
	protected override void Awake(){
		base.Awake();
		Clear();
	}
	/// <summary>
	/// Moving or turning makes claimed entry points and sheep positions out of date, so everything
	/// starts over.
	/// </summary>
	protected override void OnChangePosition(){
		Clear();
	}
	protected override void OnChangeTurn(){
		Clear();
	}

	/// <summary>
	/// Clears the bits in useFlag (the value IsUsable put in RoutineParam.useFlag) and forgets the
	/// character; clearing a bit that is already clear does nothing.
	/// </summary>
	public void Finish( int useFlag, Character chara, int index ){
		m_Used &= ~useFlag;
		if( m_CharaList.Contains(chara) ){
			m_CharaList.Remove(chara);
		}
	}
	//--------------------------------------------
	// イベント開始
	//--------------------------------------------
	protected override DecopartsManager.Param IsUsable(Character chara){
		// 条件と合致したら
		Vector3 pos = chara.transform.localPosition - this.transform.localPosition;
		
		// 開始場所を上から順に探す
		int max = entryPoints.Length;
		// Entry points are tried in array order and the first free one near the character wins;
		// the character's offset is measured in the decoration's local frame.
		for( int i=0; i<max; i++ ){
			int index = i;
			Vector3 ep = RevisionTurn(this.entryPoints[index]);

			int useEvent = (1<<index);
			// 使用中は判定せず行く
			if( (useEvent & m_Used) != 0 ){
				continue;
			}
			// 開始位置とキャラの位置が近いかチェック
			Vector3 diff = ep - pos;
			// Only x and y count; a squared distance above 4 means farther than 2 units, so an
			// offset of (1.5, 1.5) gives 4.5 and is skipped.
			float dis = new Vector2( diff.x, diff.y ).sqrMagnitude;
			if( dis > 4.0f ){
				continue;
			}
			
			// イベント開始
			m_Used |= useEvent;

			// The claim bit is set before the parameter is built, so a second character checked in
			// the same frame cannot take this entry point.
			RoutineParam param = new RoutineParam();
			param.actionType  = routeParam[index].type;
			param.index       = index;
			param.useFlag     = useEvent;
			param.entryPoint  = TransformPoint( this.entryPoints[index] );
			param.param       = routeParam[index];

			// The list holds each character only once, even if it claims again.
			if( !m_CharaList.Contains(chara) ){
				m_CharaList.Add( chara );
			}
			return CreateParam( CharacterState.Decoparts_Farm2Sheep, param );
		}
		return null;
	}
	public override void TapAction(){
		base.TapAction();
	}
	/// <summary>
	/// While IsFixed is false the part is reset on every frame, so the sheep only move once the
	/// object is fixed.
	/// </summary>
	protected override void Update(){
		base.Update();
		if( this.objManager.IsFixed() == false ){
			Clear();
		}else{
			UpdateSheep();
		}
	}

	/// <summary>
	/// True when either sheep is walking, or still counting down its wait unless nonTime is set;
	/// both sheep must be assigned.
	/// </summary>
	public bool CheckSheepMove( bool nonTime=false ){
		if( sheep1.CheckMove( nonTime ) || sheep2.CheckMove( nonTime ) ){
			return true;
		}
		return false;
	}
	/// <summary>
	/// Asks the same question about the sheep that is not me; returns false if me is neither sheep.
	/// </summary>
	public bool CheckSheepMove2( Farm2SheepAction me, bool nonTime=false ){
		if( sheep1.Equals(me) ){
			if( sheep2.CheckMove( nonTime ) ){
				return true;
			}
		}
		if( sheep2.Equals(me) ){
			if( sheep1.CheckMove( nonTime ) ){
				return true;
			}
		}
		return false;
	}

	//--------------------------------------------
	// 羊●うごけー☆
	//--------------------------------------------
	void UpdateSheep(){
		// A positive lock count stops new routes from being chosen, but sheep already walking
		// carry on, because their movement runs in Farm2SheepAction.
		if( CheckSheepLock() ){
			return;
		}
		SheepActionParam param = null;
		Vector3[] array = null;
		// A sheep is idle when its CheckMove is false, meaning it is in WAIT and its wait time has
		// run out.
		if( sheep1 != null && sheep1.CheckMove( false ) == false ){
			param = sheep1.GetNowSheepActionParam();
			if( GetNextAction( this.sheep1, ref param, ref array ) ){
				sheep1.ReqMove( param, array );
			}
		}

		if( sheep2 != null && sheep2.CheckMove( false ) == false ){
			param = sheep2.GetNowSheepActionParam();
			if( GetNextAction( this.sheep2, ref param, ref array ) ){
				sheep2.ReqMove( param, array );
			}
		}
	}
	/// <summary>
	/// Picks the first spot in array order that is free, of a different type from the sheep's
	/// current spot, and reachable by a route; for a sheep at EAT with the HOUSE_SIT spot held by
	/// the other sheep, this gives the PARK_SIT spot. Spots of type NONE never get a route, and the
	/// chosen route goes through RevisionTurn before it is returned.
	/// </summary>
	bool GetNextAction( Farm2SheepAction action, ref SheepActionParam actionParam, ref Vector3[] pathArray ){
		actionParam = null;
		pathArray = null;

		SheepActionParam nowParam = action.GetNowSheepActionParam();
		if( nowParam == null ){
			return false;
		}
		for( int i=0; i<sheepActionParam.Length; i++ ){
			if( sheepActionParam[i].use == true ){
				continue;
			}
			if( sheepActionParam[i].type == nowParam.type ){
				continue;
			}

			if( GetSheepRootPath( nowParam.type, sheepActionParam[i].type, ref pathArray ) == false ){
				continue;
			}
			pathArray = RevisionTurn( pathArray );

			actionParam = sheepActionParam[i];

			break;
		}
		if( actionParam != null ){
			return true;
		}
		return false;
	}
	/// <summary>
	/// Builds a character's route. From NONE it runs through waypoint 1 (plus others for HOUSE_SIT
	/// and EAT) and ends at the sheep's GetCharacterPosition; toward NONE it runs from the spot
	/// back to waypoint 1. Each waypoint is shifted by the fixed offset and passed through
	/// TransformPoint, and any other pair returns false with a null array.
	/// </summary>
	public bool GetCharaRootPath( Farm2SheepAction sheep, SheepActionType now, SheepActionType next, ref Vector3[] pathArray ){
		Vector3 offset = new Vector3( -0.25f, 0.25f, -0.05f );
		pathArray = null;
		if( now == SheepActionType.NONE && next == SheepActionType.PARK_SIT  ){
			pathArray = new Vector3[2];
			pathArray[0] = TransformPoint(offset+sheepPathParam[1].pos);
			pathArray[1] = sheep.GetCharacterPosition();
			return true;
		}else if( now == SheepActionType.NONE && next == SheepActionType.HOUSE_SIT ){
			pathArray = new Vector3[4];
			pathArray[0] = TransformPoint(offset+sheepPathParam[1].pos);
			pathArray[1] = TransformPoint(offset+sheepPathParam[2].pos);
			pathArray[2] = TransformPoint(offset+sheepPathParam[3].pos);
			pathArray[3] = sheep.GetCharacterPosition();
			return true;
		}else if( now == SheepActionType.NONE && next == SheepActionType.EAT ){
			pathArray = new Vector3[3];
			pathArray[0] = TransformPoint(offset+sheepPathParam[1].pos);
			pathArray[1] = TransformPoint(offset+sheepPathParam[4].pos);
			pathArray[2] = sheep.GetCharacterPosition();
			return true;
		}else if( now == SheepActionType.EAT && next == SheepActionType.NONE ){
			pathArray = new Vector3[2];
			pathArray[0] = TransformPoint(offset+sheepPathParam[4].pos);
			pathArray[1] = TransformPoint(offset+sheepPathParam[1].pos);
			return true;
		}else if( now == SheepActionType.HOUSE_SIT && next == SheepActionType.NONE ){
			pathArray = new Vector3[3];
			pathArray[0] = TransformPoint(offset+sheepPathParam[3].pos);
			pathArray[1] = TransformPoint(offset+sheepPathParam[2].pos);
			pathArray[2] = TransformPoint(offset+sheepPathParam[1].pos);
			return true;
		}else if( now == SheepActionType.PARK_SIT && next == SheepActionType.NONE ){
			pathArray = new Vector3[1];
			pathArray[0] = TransformPoint(offset+sheepPathParam[1].pos);
			return true;
		}
		return false;
	}

	
	/// <summary>
	/// Routes use the stored, unadjusted coordinates and run from the current spot to the target
	/// spot. sheepActionParam[0] is read as the HOUSE_SIT spot, [1] as EAT and [2] as PARK_SIT, so
	/// the array must keep that order.
	/// </summary>
	bool GetSheepRootPath( SheepActionType now, SheepActionType next, ref Vector3[] pathArray ){
		pathArray = null;
		if( now == SheepActionType.EAT && next == SheepActionType.PARK_SIT  ){
			pathArray = new Vector3[4];
			pathArray[0] = sheepActionParam[1].pos;
			pathArray[1] = sheepPathParam[4].pos;
			pathArray[2] = sheepPathParam[1].pos;
			pathArray[3] = sheepActionParam[2].pos;
			return true;
		}else if( now == SheepActionType.PARK_SIT && next == SheepActionType.EAT ){
			pathArray = new Vector3[4];
			pathArray[0] = sheepActionParam[2].pos;
			pathArray[1] = sheepPathParam[1].pos;
			pathArray[2] = sheepPathParam[4].pos;
			pathArray[3] = sheepActionParam[1].pos;
			return true;
		}else if( now == SheepActionType.HOUSE_SIT && next == SheepActionType.PARK_SIT  ){
			pathArray = new Vector3[6];
			pathArray[0] = sheepActionParam[0].pos;
			pathArray[1] = sheepPathParam[3].pos;
			// When leaving the house, the first step keeps the house spot's z and only the next
			// point takes waypoint 3's z, so movement in x/y and the change in z fall into
			// separate segments.
			pathArray[1].z = pathArray[0].z;
			pathArray[2] = sheepPathParam[3].pos;
			pathArray[3] = sheepPathParam[2].pos;
			pathArray[4] = sheepPathParam[1].pos;
			pathArray[5] = sheepActionParam[2].pos;
			return true;
		}else if( now == SheepActionType.PARK_SIT && next == SheepActionType.HOUSE_SIT ){
			pathArray = new Vector3[5];
			pathArray[0] = sheepActionParam[2].pos;
			pathArray[1] = sheepPathParam[1].pos;
			pathArray[2] = sheepPathParam[2].pos;
			pathArray[3] = sheepPathParam[3].pos;
			pathArray[4] = sheepActionParam[0].pos;
			return true;
		}else if( now == SheepActionType.HOUSE_SIT && next == SheepActionType.EAT ){
			pathArray = new Vector3[7];
			pathArray[0] = sheepActionParam[0].pos;
			pathArray[1] = sheepPathParam[3].pos;
			pathArray[1].z = pathArray[0].z;
			pathArray[2] = sheepPathParam[3].pos;
			pathArray[3] = sheepPathParam[2].pos;
			pathArray[4] = sheepPathParam[1].pos;
			pathArray[5] = sheepPathParam[4].pos;
			pathArray[6] = sheepActionParam[1].pos;
			return true;
		}else if( now == SheepActionType.EAT && next == SheepActionType.HOUSE_SIT  ){
			pathArray = new Vector3[6];
			pathArray[0] = sheepActionParam[1].pos;
			pathArray[1] = sheepPathParam[4].pos;
			pathArray[2] = sheepPathParam[1].pos;
			pathArray[3] = sheepPathParam[2].pos;
			pathArray[4] = sheepPathParam[3].pos;
			pathArray[5] = sheepActionParam[0].pos;
			return true;
		}
		return false;
	}
	public void AddSheepLock( int add ){
		m_SheepLock += add;
	}
	public bool CheckSheepLock(){
		if( m_SheepLock > 0 ){
			return true;
		}
		return false;
	}
	/// <summary>
	/// Returns a sheep with no character attached, picking at random which one to try first. r runs
	/// from 0 to 99, so values up to 50 (51 of the 100) try sheep1 first. Returns null when both
	/// sheep have a character.
	/// </summary>
	public Farm2SheepAction GetBlankSheep(){
		int r = UnityEngine.Random.Range(0,100);
		if( r <= 50 ){
			if( sheep1.GetCharacter() == null ){
				return sheep1;
			}else if( sheep2.GetCharacter() == null ){
				return sheep2;
			}
		}else{
			if( sheep2.GetCharacter() == null ){
				return sheep2;
			}else if( sheep1.GetCharacter() == null ){
				return sheep1;
			}
		}
		return null;
	}
	public void SetCharaLock( bool flag ){
		m_CharaLock = flag;
	}
	public bool CheckCharaLock(){
		return m_CharaLock;
	}
}
