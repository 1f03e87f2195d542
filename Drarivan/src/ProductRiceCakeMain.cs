/*
 * Hands out a set of entry points to characters, one character per point, and keeps the taken
 * points as bits of m_Used. IsUsable takes the first free point within reach, sets its bit,
 * records the character and returns a Param that wraps a RoutineParam for that point. Finish frees
 * the point again. Awake, a change of position or turn, and any Update where objManager is not
 * fixed reset all of it through Clear.
 */
using System.Collections.Generic;
using UnityEngine;
public class ProductRiceCakeMain : DecopartsManager {
	public enum ActionType {
		SLEEP,
		SIT,
		NUM,
	}
	public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public ActionType actionType;
		public float timeMin;
		public float timeMax;
		public int index;
		public int useFlag;
		public RouteParam param;
	}
	[System.Serializable]
	public class RouteParam {
		public ActionType	type;
		public Vector3[]	path;
		public int index;
	}

	public Vector3[] entryPoints;
	public RouteParam[] routeParam;

	/// <summary>
	/// Bit i is set while entry point i is taken. C# masks shift counts to five bits, so only 32
	/// points get distinct bits.
	/// </summary>
	int m_Used;
	int m_PrevUsed;
	float m_WaitTime;
	float m_WaitTimeMax;
	public float timeMin = 1.5f;
	public float timeMax = 2f;
	List<Character> m_CharaList = new List<Character>();

	private void Clear() {
		m_Used = 0;
		m_PrevUsed = 0;
		m_WaitTime = 0;
		m_WaitTimeMax = 0;
		m_CharaList.Clear();
	}

	public RouteParam GetRouteParam(ActionType type) {
		for( int i = 0; i < routeParam.Length; ++i ){
			if( routeParam[i].type == type ){
				return routeParam[i];
			}
		}
		return null;
	}

	public bool IsActive(int index) {
		if( ( m_Used & (1<<index) ) != 0 ){
			return true;
		}
		return false;
	}
	public override Vector3[] GetEntryPoints() {
		return RevisionTurn( entryPoints );
	}

	protected override void Awake() {
		base.Awake();

		Clear();
	}

	protected override void OnChangePosition() {
		Clear();
	}
	protected override void OnChangeTurn() {
		Clear();
	}

	public void Finish( int useFlag, Character chara, int index) {
		m_Used &= ~useFlag;

		if( m_CharaList.Contains(chara) ){
			m_CharaList.Remove(chara);
		}
	}

	protected override Param IsUsable( Character chara )
	{
		Vector3 localPos = chara.transform.localPosition - transform.localPosition;
		float dis;

		for (int i = 0; i < entryPoints.Length; i++) {
			int index = i;
			Vector3 entryPoint = RevisionTurn( entryPoints[index] );
			int useFlag = 1 << index;
			if( (useFlag & m_Used) != 0 ){
				continue;
			}
			// The cast to Vector2 drops z, so reach is judged on x and y only: a point at (1,0,0)
			// and an offset of (2.5,0,5) give 1.5 squared, 2.25, which is within the limit of 4.
			dis = ((Vector2)( entryPoint - localPos )).sqrMagnitude;

			// Points are tried in array order. A free point that is out of reach is skipped.
			if( dis > 4f ){
				continue;
			}

			m_Used |= useFlag;

			// routeParam is read at the same index as entryPoints, so it must be at least as long.
			var routineParam = new RoutineParam() {
				actionType = routeParam[index].type,
				index		= index,
				useFlag		= useFlag,
				timeMin		= timeMin,
				timeMax		= timeMax,
				entryPoint	= TransformPoint( entryPoints[index] ),
				param		= routeParam[index],
			};

			if( !m_CharaList.Contains(chara) ){
				m_CharaList.Add(chara);
			}

			return CreateParam( CharacterState.Decoparts_ProductRiceCakeMain, routineParam );
		}

		return null;
	}

	public override void TapAction ()
	{
		base.TapAction ();
	}

	protected override void Update() {
		base.Update();

		if (!objManager.IsFixed()) {
			Clear();
			return;
		}
	}


}
