/*
 * Lets several characters use a house at once, one per entry point. IsUsable claims the first free
 * entry point within reach by setting its bit in m_Used, and Finish clears that bit and drops the
 * character. Door and light objects are reference-counted through DoorObjectActive and
 * LightObjectActive, so they change only on the first open and the last close. Clear resets this
 * state. It runs on Awake, on position or turn changes, on each Update while objManager reports
 * the part not fixed, and when the last bit is freed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DecoHouse4 : DecopartsManager	{
	public enum ActionType
	{
		IN = 0,
		NUM,
	}

	/// <summary>
	/// Inspector-set route for one action type. IsUsable pairs routeParam[i] with entryPoints[i] by
	/// index.
	/// </summary>
	[System.Serializable]
	public class RouteParam
	{
		public ActionType type;
		public Vector3[] path;
		public int index;
	}
	
	public class RoutineParam 
	{
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public ActionType actionType;
		public int index;
		/// <summary>
		/// Single-bit mask of the claimed entry point, handed back to Finish to release it.
		/// </summary>
		public int useFlag;
		public RouteParam param;
	}
	
	public Vector3[] entryPoints;
	public RouteParam[] routeParam;
	public GameObject doorOpenObject;
	public GameObject doorCloseObject;
	public GameObject[] lightOnObject;
	public GameObject[] lightOffObject;
	public float waitCharaTime;
	public bool ExitNow {
		get{return m_ExitNow;} set{m_ExitNow=value;}
	}
	/// <summary>
	/// Bit i is set while entry point i is in use, so entry point 2 corresponds to mask 4.
	/// </summary>
	private int m_Used = 0;
	private int m_PrevUsed = 0;
	private float m_WaitTime = 0;
	private float m_WaitTimeMax = 0;
	private List<Character> m_CharaList = new List<Character>();
	private int m_RefDoorCount = 0;
	private int m_RefLightCount = 0;
	private bool m_ExitNow = false;
	
	private void Clear()
	{
		m_Used = 0;
		m_PrevUsed = 0;
		m_WaitTime = 0;
		m_WaitTimeMax = 0;
		m_CharaList.Clear();
		m_RefDoorCount = 0;
		m_RefLightCount = 0;
		m_ExitNow = false;
		DoorObjectActive(false);
		LightObjectActive(false);
	}
	
	/// <summary>
	/// Opening adds a reference and shows the open door only on the step from 0 to 1. Closing
	/// removes one reference, never going below 0, and shows the closed door at 0. Two opens and
	/// one close leave the door open.
	/// </summary>
	public void DoorObjectActive(bool open)
	{
		if( open )
		{
			if( m_RefDoorCount == 0 )
			{
				if( doorOpenObject != null )
				{
					doorOpenObject.SetActive(true);
				}
				if( doorCloseObject != null )
				{
					doorCloseObject.SetActive(false);
				}
			}
			m_RefDoorCount++;
		}
		else
		{
			if( m_RefDoorCount > 0 )
			{
				m_RefDoorCount--;
			}
			if( m_RefDoorCount == 0 )
			{
				if( doorOpenObject != null )
				{
					doorOpenObject.SetActive(false);
				}
				if( doorCloseObject != null )
				{
					doorCloseObject.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// Uses the same counting as DoorObjectActive, applied to the on and off light groups.
	/// </summary>
	public void LightObjectActive(bool light)
	{
		if( light )
		{
			if( m_RefLightCount == 0 )
			{
				if( lightOnObject != null )
				{
					for( int i = 0; i < lightOnObject.Length; i++ )
					{
						lightOnObject[i].SetActive(true);
					}
				}
				if( lightOffObject != null )
				{
					for( int i = 0; i < lightOffObject.Length; i++ )
					{
						lightOffObject[i].SetActive(false);
					}
				}
			}
			m_RefLightCount++;
		}
		else
		{
			if( m_RefLightCount > 0 )
			{
				m_RefLightCount--;
			}
			if( m_RefLightCount == 0 )
			{
				if( lightOnObject != null )
				{
					for( int i = 0; i < lightOnObject.Length; i++ )
					{
						lightOnObject[i].SetActive(false);
					}
				}
				if( lightOffObject != null )
				{
					for( int i = 0; i < lightOffObject.Length; i++ )
					{
						lightOffObject[i].SetActive(true);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the first entry whose type matches, or null when none does.
	/// </summary>
	public RouteParam GetRouteParam(ActionType type)
	{
		for( int i = 0; i < routeParam.Length; i++ )
		{
			if(routeParam[i].type == type )
			{
				return routeParam[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Tests bit index of m_Used. With m_Used at 5 (binary 101), indices 0 and 2 are active.
	/// </summary>
	public bool IsActive(int index)
	{
		if( (m_Used & (1<<index) ) != 0 )
		{
			return true;
		}
		return false;
	}
	
	public override UnityEngine.Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}


	protected override void Awake()
	{
		base.Awake();
		Clear();
	}
	protected override void OnChangePosition()
	{
		Clear();
	}
	
	protected override void OnChangeTurn()
	{
		Clear();
	}
	
	/// <summary>
	/// Clears every bit in useFlag. Once no entry point is in use, Clear also resets the door and
	/// light counts.
	/// </summary>
	public void Finish(int useFlag,Character chara, int index)
	{
		m_Used &= ~useFlag;
		if( m_CharaList.Contains(chara) )
		{
			m_CharaList.Remove(chara);
		}
		if( m_Used == 0 )
		{
			Clear();
		}
	}
	
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		Vector3 chara2dist = chara.transform.localPosition - transform.localPosition;
		// Takes the first free entry point in reach. routeParam must have at least as many entries
		// as entryPoints.
		for( int i = 0; i < entryPoints.Length; i++ )
		{
			int AddIndex = i;
			Vector3 entryPoint = RevisionTurn(entryPoints[AddIndex]);
			int useFlag = 1<<AddIndex;

			if( (useFlag & m_Used) != 0 )
			{
				continue;
			}

			float sla_f;
			sla_f = ((Vector2)(entryPoint - chara2dist)).sqrMagnitude;
			// A free entry point more than 2 units away in XY is skipped.
			if( sla_f > 2f * 2f ) {
				continue;
			}

			// The bit is set before the request is built, so a later call in the same frame cannot
			// take this entry point.
			m_Used |= useFlag;
			RoutineParam request = new RoutineParam () 
			{
				actionType = routeParam[AddIndex].type,
				index = AddIndex,
				useFlag = useFlag,
				entryPoint = TransformPoint(entryPoints[AddIndex]),
				param = routeParam[AddIndex],
			};

			if( m_CharaList.Contains(chara) == false )
			{
				m_CharaList.Add(chara);
			}

			return CreateParam(CharacterState.Decoparts_DecoHouse4, request);
		}
		return null;
	}

	/// <summary>
	/// While the part is not fixed, all occupancy, door and light state is wiped every frame.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		if( ! this.objManager.IsFixed() )
		{
			Clear();
			return;
		}
	}
	
	/// <summary>
	/// The house clip plays on tap only when no entry point is in use.
	/// </summary>
	public override void TapAction()
	{
		base.TapAction();
		if( m_Used == 0 )
		{
			PlayHouseAnimation();
		}
	}

	public override bool IsAnimationEnable()
	{
		return false;
	}

	public void PlayHouseAnimation()
	{
		Animation anim = GetComponent<Animation>();
		if( anim != null && !anim.isPlaying )
		{
			anim.Play("DecopartsTap2");
		}
	}
}
