/*
 * A mini table decoration that gives each nearby character a free entry point, tried in random
 * order, and plays its part animations at random intervals while any registered character is
 * there. A bit mask holds the claimed entry points: IsUsable sets a bit, and Finish clears it and
 * unregisters the character. AddCharaList registers users without duplicates. Clear resets all
 * state on wake, on move and on turn, and again on every frame the object manager reports the
 * table as not fixed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// 
/// 結婚式２
/// ミニテーブル
/// 
/// </summary>
public class Wedding2MiniTable : DecopartsManager
{
	public Vector3[] entryPoints;

	public enum ActionType
	{
        FRONT=0,
        BACK,

        NUM
	}

	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public ActionType actionType;
		public int index;
		public int useFlag;
		public RouteParam param;
	}
	
	[Serializable]
    public class RouteParam
    {
        // 動作の種類
        public ActionType type;
        // 移動経路
        public Vector3[] path;

		public int index;
    }


    public RouteParam[] routeParam;
	public Animation[] partsAnim;

	private int m_Used = 0;
    private int m_PrevUsed = 0;

	private float m_WaitTime = 0.0f;
	private float m_WaitTimeMax = 0.0f;
	private List<Character> m_CharaList = new List<Character>();

	private float[] m_PartsAnimeTime = null;


	private void Clear()
	{
		m_Used = 0;
		
		m_PrevUsed = 0;
		
		m_WaitTime = 0.0f;
		m_WaitTimeMax = 0.0f;

		m_CharaList.Clear();

		// Each part animation gets its own countdown of 2 to 4 seconds, so the parts fire at
		// different times.
		m_PartsAnimeTime = new float[partsAnim.Length];
		for( int i = 0 ; i < m_PartsAnimeTime.Length ; ++i )
		{
			m_PartsAnimeTime[i] = UnityEngine.Random.Range( 2.0f, 4.0f );
		}

		for( int i = 0 ; i < partsAnim.Length ; ++i )
		{
			partsAnim[i].Stop();
			// Stopping a clip leaves the part wherever the clip left it; resetting the local
			// position puts it back at rest.
			partsAnim[i].transform.localPosition = Vector3.zero;
		}
	}
	
	
	/// <summary>
	/// Linear search that returns the first entry of the given type, or null when none matches.
	/// </summary>
	public RouteParam GetRouteParam( ActionType type )
	{
		for( int i = 0 ; i < routeParam.Length ; ++i )
		{
			if( routeParam[i].type == type )
			{
				return routeParam[i];
			}
		}
		
		return null;
	}


    public bool IsActive(int index)
    {
        if ((m_Used & (1 << index)) != 0)
        {
            return true;
        }

        return false;
    }
	

	// 進入地点
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( entryPoints );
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
	
	
	public void Finish( int useFlag, Character chara, int index )
	{
		m_Used &= ~useFlag;
		
		if (m_CharaList.Contains(chara))
			m_CharaList.Remove(chara);
		
	}


	protected override Param IsUsable(Character chara)
	{
		Vector3 charaP = chara.transform.localPosition - this.transform.localPosition;

		int[] indices = new int[entryPoints.Length];
		for( int index = 0 ; index < entryPoints.Length ; ++index )
		{
			indices[index] = index;
		}
		
		// Swapping each slot with a random one shuffles the try order, so when several free points
		// are in range, chance decides which one is taken.
		for( int index = 0 ; index < entryPoints.Length ; ++index )
		{
            int swapIndex = UnityEngine.Random.Range(0, entryPoints.Length);
			int temp = indices[index];
			indices[index] = indices[swapIndex];
			indices[swapIndex] = temp;
		}
		
		for( int index = 0 ; index < entryPoints.Length ; ++index )
		{
			int ntt_index = indices[index];
			Vector3 entryPoint = RevisionTurn( entryPoints[ntt_index] );
			
			int useFlag = (1 << ntt_index);
			if (((useFlag & m_Used) != 0))
				continue;

            Vector3 distanseDiff = entryPoint - charaP;
            // Only x and y count toward the range; z is ignored.
            Vector2 distanseDiff2 = new Vector2(distanseDiff.x, (entryPoint - charaP).y);
            float mag = distanseDiff2.sqrMagnitude;
			// A free entry point out of range is skipped.
			if (mag > 1.0f)
				continue;

			m_Used |= useFlag;

			RoutineParam param = new RoutineParam();
			// routeParam is indexed by entry point, so it needs at least as many entries as
			// entryPoints.
			param.actionType = routeParam[ntt_index].type;
			param.index = ntt_index;
			param.useFlag = useFlag;
			param.entryPoint = TransformPoint(entryPoints[ntt_index]);
			param.param = routeParam[ntt_index];
            return CreateParam(CharacterState.Decoparts_Wedding2MiniTable, param);
			
		}
		
		return null;
	}
	
	
	// 利用者の登録
	public void AddCharaList( Character chara )
	{
		if (m_CharaList.Contains(chara))
			return;
		
		m_CharaList.Add( chara );
	}


	public override void TapAction()
	{
		base.TapAction();
	}


	protected override void Update()
	{
		base.Update();

		// While the table is not fixed, it is cleared on every frame and nothing below runs.
		if (!objManager.IsFixed())
		{
			Clear();
			return;
		}
		
		// Countdowns only run while someone is registered. When one reaches zero, its clip plays
		// unless it is already playing, and a new 2 to 4 second interval starts.
		if (m_CharaList.Count > 0)
		{
			for(int i = 0 ; i < m_PartsAnimeTime.Length ; ++i )
			{
				m_PartsAnimeTime[i] -= Time.deltaTime;
				if( m_PartsAnimeTime[i] <= 0.0f )
				{
					if( partsAnim[i].isPlaying == false )
					{
						partsAnim[i].Play();
					}

					m_PartsAnimeTime[i] = UnityEngine.Random.Range( 2.0f, 4.0f );
				}
			}
		}
	}	
}
