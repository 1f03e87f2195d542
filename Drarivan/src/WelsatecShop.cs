/*
 * Runs a shop building that characters enter through several entry points, tracked both as bits in
 * m_Used and as a character list. IsUsable turns everyone away while the attached
 * EventFacilityManager is creating or running an event. Otherwise it reserves a nearby free entry,
 * tried in random order, and starts the free state; Finish releases it and calls Clear once the
 * shop is empty. Update keeps the logo side, signboard clip and fever particles in step each
 * frame, but while objManager is not fixed it resets the shop instead. GetPath builds walking
 * routes around the ring of SHOP_IN path points.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// お店のビルを管理する
/// </summary>
public class WelsatecShop : DecopartsManager
{
	// 動作の種類
	public enum ActionType
	{
		SHOP_IN,
		ROOF,
		NUM
	}
	
	// お店の中での動作の種類
	public enum ShopActionType
	{
		BOOK,
		ICECASE,
		SHOWCASE_FRONT_1,
		SHOWCASE_FRONT_2,
		SHOWCASE_BACK_1,
		NUM
	}
	
	public Vector3[] entryPoints;
	
	// 動作用パス情報
	public RouteParam[] routeParam;
	public ShopActionParam[] shopActionParam;
	
	public GameObject frontDoor1;
	public GameObject frontDoor2;
	public GameObject backDoor1;
	public GameObject backDoor2;
	
	public GameObject leftLogo;
	public GameObject rightLogo;
	
	public exSpriteAnimation signboardAnim;
	public Animation boardAnim;

    public Animation missionAnimation;
    public ParticleEmitter[] particles;

	/// <summary>
	/// Bit i is set while entry i is reserved.
	/// </summary>
	private int m_Used = 0;
	private int m_PrevUsed = 0;

	private float m_WaitTime = 0f;
	private float m_WaitTimeMax = 0f;
	
	private List<Character> m_CharaList = new List<Character>();
	
	private EventFacilityManager m_EventFacility = null;
	
	private bool m_SignBoardFlag = false;
	/// <summary>
	/// Count of outstanding PlayRef(true) requests; the signboard stays lit while it is above zero.
	/// </summary>
	private int m_RefAnimCount = 0;
	
	/// <summary>
	/// Awake
	/// </summary>
	protected override void Awake() 
	{
		base.Awake();
		Clear();
		
		// Fetched after Clear, so the first Clear sees no event facility and leaves the fever
		// particles off.
		m_EventFacility = GetComponent<EventFacilityManager>();
	}

    private void Clear()
    {
        // Resets reservations and visuals: particles are cleared, logo and signboard refreshed,
        // doors closed and the signboard flag turned off.
        m_Used = 0;
        m_PrevUsed = 0;

        m_WaitTime = 0f;
        m_WaitTimeMax = 0f;

        m_SignBoardFlag = false;
        m_RefAnimCount = 0;
		
		m_CharaList.Clear();

        for (int i = 0; i < particles.Length; i++) 
		{
            if (particles[i] != null) 
			{
                particles[i].ClearParticles();
            }
        }

        UpdateLogo();
        UpdateSignBoard();
        UpdateFeverParticle();

        OpenDoor(false);
        PlaySignBoard(false);
        PlayBoard(false);
    }
	
	// お祭りが開催されていたら帰る
	private void EventClear()
	{
		for(int i = 0; i < m_CharaList.Count; i++)
		{
			// Only characters in the work state are moved; each is exited, placed at the entry
			// point matching its position in m_CharaList and put back into the same state.
			if(m_CharaList[i].State == CharacterState.EventFacility_WelsatecShop_Work)
			{
				// イベントで帰させる為にデフォルトの場所に返す
				m_CharaList[i].CurrentState.Exit();
				m_CharaList[i].gameObject.transform.localPosition = TransformPoint(entryPoints[i]);
				m_CharaList[i].ChangeState(CharacterState.EventFacility_WelsatecShop_Work, this.gameObject, false);
		   }
		}
		UpdateLogo();
        OpenDoor(false);
	}
	
	/// <summary>
	/// 動作のパスを取得する
	/// </summary>
	public RouteParam GetRouteParam(WelsatecShop.ActionType type)
	{
		for(int i = 0; i < routeParam.Length; i++)
		{
			if(routeParam[i].type == type)
			{
				return routeParam[i];
			}
		}
		return null;
	}

    /// <summary>
    /// ロゴ表示切り替え
    /// </summary>
    private void UpdateLogo()
    {
        // The left logo shows when not turned and the right one when turned; the activeInHierarchy
        // checks avoid calling SetActive every frame.
        if (!IsTurned())
        {
            if (leftLogo != null && !leftLogo.activeInHierarchy)
            {
                leftLogo.SetActive(true);
            }
            if (rightLogo != null && rightLogo.activeInHierarchy)
            {
                rightLogo.SetActive(false);
            }
        }
        else
        {
            if (leftLogo != null && leftLogo.activeInHierarchy)
            {
                leftLogo.SetActive(false);
            }
            if (rightLogo != null && !rightLogo.activeInHierarchy)
            {
                rightLogo.SetActive(true);
            }
        }
    }

    private void UpdateSignBoard()
    {
        if (signboardAnim != null)
        {
            // A clip is started only when it is not already playing, so calling this every frame
            // does not restart it.
            if (m_SignBoardFlag)
            {
                if (!signboardAnim.IsPlaying("LAWSONSHOP_SignBoardNormal"))
                {
                    signboardAnim.Play("LAWSONSHOP_SignBoardNormal");
                }
            }
            else
            {
                if (!signboardAnim.IsPlaying("LAWSONSHOP_SignBoardWait"))
                {
                    signboardAnim.Play("LAWSONSHOP_SignBoardWait");
                }
            }
        }
    }

    private void UpdateFeverParticle()
    {
        if (CheckNowTicket())
        {
            PlayFeverParticle(true);
        }
        else {
            PlayFeverParticle(false);
        }
    }

    // フィーバー中かチェック
    private bool CheckNowTicket()
    {
        if (m_EventFacility != null
            && m_EventFacility.IsActiveEvent()
            && m_EventFacility.IsCreatingFever())
        {
            return true;
        }
        return false;
    }
	
	public void OpenDoor(bool open)
	{
		// false activates frontDoor1 and backDoor1 and hides the two others, true does the
		// reverse, and unassigned doors are skipped.
		if (!open)
		{
			if (frontDoor1 != null)
			{
				frontDoor1.SetActive(true);
			}
			if (frontDoor2 != null)
			{
				frontDoor2.SetActive(false);
			}
			if (backDoor1 != null)
			{
				backDoor1.SetActive(true);
			}
			if (backDoor2 != null)
			{
				backDoor2.SetActive(false);
			}
		}
		else
		{
			if (frontDoor1 != null)
			{
				frontDoor1.SetActive(false);
			}
			if (frontDoor2 != null)
			{
				frontDoor2.SetActive(true);
			}
			if (backDoor1 != null)
			{
				backDoor1.SetActive(false);
			}
			if (backDoor2 != null)
			{
				backDoor2.SetActive(true);
			}
		}
	}

    public void PlaySignBoard(bool play)
    {
        m_SignBoardFlag = play;
    }

    public void PlayBoard(bool play)
    {
    }

    private void PlayFeverParticle(bool play)
    {
        for (int i = 0; i < particles.Length; i++) 
		{
            if (particles[i] != null)
            {
                particles[i].emit = play;
            }
        }
    }

    public Vector3[] GetPath(int now, int next)
    {
		int[] path = null;
        int SIZE = 2;
		int index = 0;
		int offset = 0;
		int pathIndex =0;
		bool isLeft = false;
		
		// 行動の取得
		RouteParam shopInParam = GetRouteParam(ActionType.SHOP_IN);
		
		// 返す情報の作成
		List<Vector3> targetPathList = new List<Vector3>();
		
		if(shopInParam==null)
		{
			return null;
		}
		// The first SIZE path points are left out of the ring, and now and next become ring
		// indices; with 8 path points the ring has 6 slots and now = 2 becomes 0.
		now -= SIZE;
		next -= SIZE;
		offset = shopInParam.path.Length - SIZE;
		
		// now sits in the middle slot, later ring indices to its right and earlier ones to its
		// left with wrap-around; for 6 slots and now 0 this gives [3, 4, 5, 0, 1, 2].
		path = new int[offset];
		index = offset / 2;
		path[index] = now;
		for(int i = 1; i <= offset / 2; i++)
		{
			if(((index + i) < path.Length))
			{
				pathIndex = (now + i) % offset;
				path[index + i] = pathIndex;
				// Each ring index lands in exactly one slot, so isLeft ends up recording the side
				// on which next was placed.
				if(pathIndex == next)
				{
					isLeft = false;
				}
			}
			if(((index - i) >= 0))
			{
				if((now - i) < 0)
				{
					pathIndex = offset + (now -i);
					path[index - i] = pathIndex;
				}
				else
				{
					pathIndex = now -i;
					path[index - i] = pathIndex;
				}
				if(pathIndex == next)
				{
					isLeft = true;
				}
			}
		}
		
		// Pathに加算しておく
		for(int i = 0; i < path.Length; i++)
		{
			path[i] = path[i] + SIZE;
		}
		
        // Walks from the middle slot toward next and adds points including both ends; now 2 and
        // next 4 (ring 0 and 2) yield path points 2, 3 and 4. If next never matches, the walk runs
        // to the right end.
        if (!isLeft)
        {
            for (int i = index; i < path.Length; i++)
            {
                targetPathList.Add(shopInParam.path[path[i]]);

                if (path[i] == next + SIZE)
                {
                    break;
                }
            }
        }
        else
        {
            for (int i = index; i >= 0; i--)
            {
                targetPathList.Add(shopInParam.path[path[i]]);

                if (path[i] == next + SIZE)
                {
                    break;
                }
            }
        }
		
		return targetPathList.ToArray();
    }

    public float GetNyankoSpeed()
    {
        // Returns 4 while the fever check holds, otherwise 1.
        if (CheckNowTicket())
        {
            return 4f;
        }
        return 1f;
    }

    public void PlayRef(bool play)
    {
        if (play)
        {
            // Only the first request lights the signboard; later requests just add to the count.
            if (m_RefAnimCount == 0)
            {
                // 掲示板を光らせる
                PlaySignBoard(true);
                PlayBoard(true);
            }
            m_RefAnimCount++;
        }
        else
        {
            m_RefAnimCount--;
            // The last release turns it off, and the count is clamped at zero so extra releases
            // cannot leave it negative.
            if (m_RefAnimCount <= 0)
            {
                // 掲示板を光らせない
                PlaySignBoard(false);
                PlayBoard(false);
                m_RefAnimCount = 0;
            }
        }
    }
	
    public override Vector3[] GetEntryPoints()
    {
        return RevisionTurn(entryPoints);
    }

    public Vector3 GetEventFacilityEntryPoint()
    {
        RouteParam param = GetRouteParam(ActionType.SHOP_IN);
		// Without a SHOP_IN route the building origin is returned; otherwise the entry point at
		// that route's index, not passed through RevisionTurn.
		if(param == null)
		{
			return TransformPoint( Vector3.zero );
		}
        return TransformPoint(entryPoints[param.index]);
    }
	
	// 終了
    public void Finish( int useFlag,Character chara, int index )
    {
		m_Used &= ~useFlag;
		// Removes the character if it is listed, and once no entry bit remains the whole shop is
		// reset with Clear.
		if(m_CharaList.Contains(chara))
		{
			m_CharaList.Remove(chara);
		}		
		if( m_Used == 0 )
		{
			Clear();
		}
    }
	
    /// <summary>
    /// 更新
    /// </summary>
    protected override void Update() 
	{
		base.Update();
		// During an event that is no longer being created, the signboard is forced off.
		if (m_EventFacility != null && m_EventFacility.IsActiveEvent() && !m_EventFacility.IsCreating())
		{
			PlaySignBoard(false);
			PlayBoard(false);			
		}

		// While the building is not fixed the shop is reset every frame and the visual refresh
		// below is skipped; IsActiveEvent checks IsCreating, so EventClear runs while an event is
		// being created.
		if (objManager.IsFixed()==false)
		{
			if(IsActiveEvent()==false)
			{
				Clear();
			}
			else
			{
				EventClear();
			}
			return;
		}

       UpdateLogo();
       UpdateSignBoard();
       UpdateFeverParticle();
    }
	
	private void UpdateLevel5()
	{
	}
	
	/// <summary>
	/// 利用可能な状況かチェックする
	/// </summary>
	bool IsActiveEvent()
	{
		if (m_EventFacility != null && m_EventFacility.IsCreating() == true)
		{
			return true;
		}		
		return false;
	}
	
	/// <summary>
	/// 利用可能かチェック
	/// </summary>
	protected override Param IsUsable(Character chara)
	{
		if (m_EventFacility != null)
		{
			if (m_EventFacility.IsCreating())
			{
				return null;
			}
			if (m_EventFacility.IsActiveEvent())
			{
				return null;
			}
		}
		
		// 配置箇所分回して利用可能なキャラか調べる
		int[] indexArray = new int[entryPoints.Length];
		for(int i = 0; i < entryPoints.Length; i++)
		{
			indexArray[i] = i;
		}
		// Swapping each slot with a random one puts the indices in random order, so entries are
		// tried in that order.
		for(int i = 0; i < entryPoints.Length; i++)
		{
			int randI = Random.Range(0, entryPoints.Length);
			int mem = indexArray[randI];
			indexArray[randI] = indexArray[i];
			indexArray[i] = mem;
		}
		
		for(int index = 0; index < entryPoints.Length; index++)
		{
			int routeIndex = indexArray[index];
			Vector3 entryPoint = RevisionTurn(entryPoints[routeIndex]);

			int useFlag = 1 << routeIndex;
			if((m_Used & useFlag) != 0)
			{
				continue;
			}

			Vector3 charaPosition = chara.transform.localPosition - transform.localPosition;
			// The cast to Vector2 drops z, so only x and y count toward the distance limit.
			float e = ((Vector2)(entryPoint - charaPosition)).sqrMagnitude;
			if (e > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			m_Used |= useFlag;

			RoutineParam routineParam = new RoutineParam();
			// routeParam is indexed with the entry index, so it needs an element for each entry
			// point.
			routineParam.actionType = routeParam[routeIndex].type;
			routineParam.index = routeIndex;
			routineParam.useFlag = useFlag;
			routineParam.entryPoint = TransformPoint(entryPoints[routeIndex]);
			routineParam.param = routeParam[routeIndex];
			
			// Listed so PlayTapAnimation and EventClear can see the character; Finish removes it
			// again.
			AddCharacterList(chara);
			return CreateParam(CharacterState.EventFacility_WelsatecShop_Free, routineParam);
		}
		return null;
	}

    public override bool IsAnimationEnable()
    {
        return !IsBusy();
    }

	public void PlayTapAnimation()
	{
	    // The full-shop clip plays when at least as many characters are listed as there are entry
	    // points.
	    if(m_CharaList.Count >= entryPoints.Length)	
		{
			// 入り口がいっぱいの時の反応
			GetComponent<Animation>().Play("DecopartsTap2");
		}
		else
		{
			GetComponent<Animation>().Play("DecopartsTap");
		}
	}	
	// キャラリストに追加
	public void AddCharacterList(Character chara)
	{
		if(m_CharaList.Contains(chara) == false)
		{
			m_CharaList.Add(chara);
		}
	}
	
	/// <summary>
	/// 固定中かどうか
	/// </summary>
	public bool IsFixed()
	{
		if(objManager == null)
		{
			return false;	
		}
		else
		{
			return objManager.IsFixed();
		}
	}
	
	/// <summary>
	/// 動作の種類
	/// </summary>
	public class RoutineParam
    {
        public Vector3 entryPoint;
        public Vector3 actionPoint;
		public ActionType actionType;
		
		public int index;
        /// <summary>
        /// Bit to pass back to Finish.
        /// </summary>
        public int useFlag;
		
 		public RouteParam param;
   }

	/// <summary>
	/// 客が動く動作のパス
	/// </summary>
	[System.Serializable]
	public class RouteParam
	{
		public ActionType type;
		public Vector3 []path;
		/// <summary>
		/// Index into entryPoints, read by GetEventFacilityEntryPoint.
		/// </summary>
		public int index;
	}
	
	/// <summary>
	/// 客のお店の中での動作のパス
	/// </summary>
	[System.Serializable]
	public class ShopActionParam
	{
		public ShopActionType type;
		public Vector3 path;
		public int index;
	}
}
