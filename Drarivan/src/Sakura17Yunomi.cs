/*
 * Runs a decoration where characters take entry points one at a time, with taken points tracked in
 * a bitmask. It also fades a set of leaf sprites and spawns delayed water ripples with a sound.
 * IsUsable claims the first free entry point within reach of the character and returns a routine
 * parameter built with the route for the IN action. Finish releases that bit, and once none are
 * held the shared state is reset while the leaf fade is kept. Update resets everything each frame
 * while the object is not fixed, and otherwise advances the leaf fade that SetLeafFlag drives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class Sakura17Yunomi : DecopartsManager
{
	/// <summary>
	/// Per-visit data passed through CreateParam to the character: index is the bit position of the
	/// claimed entry point and useFlag is that bit already shifted, which the caller hands back to
	/// Finish.
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public ActionType actionType;
		public float timeMin;
		public float timeMax;
		public int index;	// 1が立つビットフラグナンバー
		public int useFlag;
		public RouteParam param;
	};

	[System.Serializable]
	public class RouteParam
	{
		public ActionType type;
		public Vector3[] path;
		public int index;	// 入場地点何番目の道か
	}

	public Vector3[] entryPoints;
	public RouteParam[] routeParam;
	public enum ActionType
	{
		IN,
		NUM,
	};

	/// <summary>
	/// Bit i is set while entry point i is taken.
	/// </summary>
	private int m_Used = 0;
	private int m_PrevUsed = 0;
	private float m_WaitTime = 0f;
	private float m_WaitTimeMax = 0f;

	private List<Character> m_CharaList = new List<Character>();

	public float timeMin = 1.5f;
	public float timeMax = 2f;

	/// <summary>
	/// Passing true keeps the leaf fade time and sprite colours, which Finish relies on; the
	/// default false also snaps every leaf back to opaque white. In both cases a pending ripple
	/// coroutine is stopped, so a delayed ripple does not appear after a reset.
	/// </summary>
	void Clear(bool flag = false)
	{
		m_Used = 0;
		m_PrevUsed = 0;
		m_WaitTime = 0f;
		m_WaitTimeMax = 0f;
		m_LeafFlag = false;
		m_CharaList.Clear();
		if(!flag)
		{
			m_LeafTime = 0f;
			for(int i=0;i<leafSprite.Length;++i)
			{
				if(leafSprite[i] != null)
				{
					leafSprite[i].color = Color.white;
				}
			}
		}
		if (m_RippleCoroutine != null) {
			StopCoroutine (m_RippleCoroutine);
			m_RippleCoroutine = null;
		}
	}

	/// <summary>
	/// Returns the first configured route whose type matches, or null if none does.
	/// </summary>
	public RouteParam GetRouteParam(ActionType type)
	{
		for(int i=0;i<routeParam.Length;++i)
		{
			if(routeParam[i].type == type)
			{
				return routeParam[i];
			}
		}
		return null;
	}

	public bool IsActive(int index)
	{
		if((m_Used & (1 << index))!=0)
		{
			return true;
		}
		return false;
	}

	override public Vector3[] GetEntryPoints()
	{
		return RevisionTurn (entryPoints);
	}
	////////////////////////////////////////////
	protected override void Awake()
	{
		base.Awake ();
		Clear ();
	}
	protected override void OnChangePosition ()
	{
		Clear ();
	}
	protected override void OnChangeTurn ()
	{
		Clear ();
	}

	/// <summary>
	/// Clears the bits of useFlag (useFlag 4 with m_Used 6 leaves 2) and drops the character from
	/// the list. Only when no entry point remains taken are the counters reset with Clear(true).
	/// index is not read.
	/// </summary>
	public void Finish(int useFlag, Character chara, int index)
	{
		m_Used &= ~useFlag;

		if (m_CharaList.Contains (chara)) {
			m_CharaList.Remove (chara);
		}
		if (m_Used == 0) {
			Clear (true);
		}
	}

	//---------------------------------
	protected override Param IsUsable(Character chara)
	{
		// Position relative to this object, in the same local frame as the turned entry points.
		Vector3 pos = chara.transform.localPosition - transform.localPosition;
		for(int  i=0;i<entryPoints.Length;++i)
		{
			int idx = i;
			Vector3 entryPos = RevisionTurn(entryPoints[idx]);

			int useFlag = (1 << idx);
			// 使用中
			if((useFlag & m_Used) != 0)
			{
				continue;
			}

			// 入場可能かどうか
			{
				Vector3 diff = entryPos - pos;
				// Only x and y count, and the squared limit 4 means within 2 units: an offset of
				// (1.5, 1.5) gives 4.5 and is skipped.
				float d = new Vector2(diff.x, diff.y).sqrMagnitude;
				if(d > 4f)
				{
					continue;
				}
			}
			// The bit is claimed before the parameter is built, so a second character checked in
			// the same frame finds this entry point taken.
			m_Used |= useFlag;

			RoutineParam routineParam = new RoutineParam();
			routineParam.actionType = ActionType.IN;
			routineParam.index = idx;
			routineParam.useFlag = useFlag;
			routineParam.timeMin = timeMin;
			routineParam.timeMax = timeMax;

			// The entry point handed on is the unturned point passed through TransformPoint, while
			// the reach test above used RevisionTurn.
			routineParam.entryPoint = TransformPoint(entryPoints[idx]);
			routineParam.param = GetRouteParam(routineParam.actionType);

			if(!m_CharaList.Contains(chara))
			{
				m_CharaList.Add(chara);
			}

			return CreateParam(CharacterState.Decoparts_Sakura17Yunomi,routineParam);
			
		}
		return null;
	}

	////////////////////////////////////////////
	public override void TapAction()
	{
		base.TapAction();
	}
	//----------------------------
	protected override void Update()
	{
		base.Update();

		// 建設中
		if(!objManager.IsFixed())
		{
			// Resetting every frame while unfixed drops all claims and restores the leaves, so
			// nothing carries over from placement.
			Clear();
			return;
		}

		LeafUpdate ();
	}



	Coroutine m_RippleCoroutine = null;
	IEnumerator _InstantiateRippleCoroutine(Vector3 pos, float time)
	{
		yield return new WaitForSeconds (time);
		_InstantiateRipple (pos);
	}

	/// <summary>
	/// Only the latest coroutine handle is kept, so Clear can stop only the most recent pending
	/// ripple.
	/// </summary>
	public void InstantiateRipple(Vector3 pos, float time)
	{
		m_RippleCoroutine = StartCoroutine (_InstantiateRippleCoroutine (pos, time));
	}

	// しずくの波紋はこいつが立っている波紋を生成する!
	void _InstantiateRipple(Vector3 nyankoPosition)
	{
		if (this.rippleDeco == null) {
			return;
		}
		// Two ripples are placed half a unit left and right of the given position, parented to
		// this object so they move with it.
		GameObject go = GameObject.Instantiate (this.rippleDeco);
		GameObject go2 = GameObject.Instantiate (this.rippleDeco);
		go.SetParent (this.transform);
		go2.SetParent (this.transform);
		go.transform.position = nyankoPosition + new Vector3 (-0.5f, 0, 0);
		go2.transform.position = nyankoPosition + new Vector3 (0.5f, 0, 0);
		EL_Singleton<SoundManager>.GetInstance().Play (SoundManager.SE.Ripple, -1);
	}


	// ヤテーー!

	public GameObject rippleDeco;

	// 葉っぱ
	public exSprite[] leafSprite;

	bool m_LeafFlag = false;
	float m_LeafTime = 0f;

	public void SetLeafFlag(bool flag)
	{
		m_LeafFlag = flag;
	}
	/// <summary>
	/// m_LeafTime climbs toward 0.5 s while the flag is set and falls back toward 0 when it is
	/// cleared. The ratio drives alpha from 1 down to 0: after 0.2 s with the flag set the ratio is
	/// 0.4 and alpha is 0.6.
	/// </summary>
	void LeafUpdate()
	{
		const float LEAF_FADE_TIME = 0.5f;
		// ふええ・・・　土台がなくなっちゃったよ・・・
		if(!m_LeafFlag)
		{
			m_LeafTime -= Time.deltaTime;
			if(m_LeafTime <= 0f)
			{
				m_LeafTime = 0f;
			}
		}
		else
		{
			m_LeafTime += Time.deltaTime;
			if(m_LeafTime >= LEAF_FADE_TIME)
			{
				m_LeafTime = LEAF_FADE_TIME;
			}
		}
		for(int i=0;i<leafSprite.Length;++i)
		{
			if(leafSprite[i] != null)
			{
				leafSprite[i].color = Color.Lerp(Color.white,new Color(1f,1f,1f,0f),m_LeafTime/LEAF_FADE_TIME);
			}
		}
	}
	//-------------------------------------------------
}
