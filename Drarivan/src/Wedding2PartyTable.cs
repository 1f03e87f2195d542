/*
 * A party table decoration that shares the mini table's entry point claiming, random try order,
 * user list and idle part animations, and adds a chicken dish. Clear resets the table, shows the
 * dish with its appear clip and hides the chicken. While the character set by SetChikenChara plays
 * its fast-eating clip, Update poses the chicken from that character's current frame. The meat
 * type set by SetMeatType picks the sprite swapped in at the top frame. The meat sprite is loaded
 * by name into a dynamic atlas, and Update reports its blit every frame.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// 結婚式２　宴会テーブル
/// </summary>
public class Wedding2PartyTable : DecopartsManager
{
    // 進入地点
	public Vector3[] entryPoints;

	public enum ActionType
    {
        CHIKEN=0,
        FRONT,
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
    	/// <summary>
		/// 動作の種類
		/// </summary>
        public ActionType type;
    	
    	/// <summary>
		/// 移動経路
		/// </summary>
        public Vector3[] path;

		public int index;
    }


    public RouteParam[]    routeParam;
	public Animation[]     partsAnim;
	public Animation       chikenDishObj;
	public GameObject      chikenObj;

	private int m_Used = 0;
    private int m_PrevUsed = 0;

	private float m_WaitTime = 0.0f;
	private float m_WaitTimeMax = 0.0f;
	private List<Character> m_CharaList = new List<Character>();

	private float[] m_PartsAnimeTime = null;

	// ごちそう
    private Character m_ChikenChara;
	/// <summary>
	/// The exSprite on the chicken object's Bone/Meat child, looked up in Clear.
	/// </summary>
	private exSprite m_ChikenSprite;
    /// <summary>
    /// Meat choice applied at the top eating frame; type 4 hides the meat there.
    /// </summary>
    private int m_MeatType;



	private void Clear()
	{
		m_Used = 0;
		
		m_PrevUsed = 0;
		
		m_WaitTime = 0.0f;
		m_WaitTimeMax = 0.0f;
		
		m_CharaList.Clear();

		m_PartsAnimeTime = new float[partsAnim.Length];
		for( int i = 0 ; i < m_PartsAnimeTime.Length ; ++i )
		{
			m_PartsAnimeTime[i] = UnityEngine.Random.Range( 2.0f, 4.0f );
		}

		for( int i = 0 ; i < partsAnim.Length ; ++i )
		{
			partsAnim[i].Stop();
			partsAnim[i].transform.localPosition = Vector3.zero;
		}

		//ご馳走
        m_ChikenChara = null;
        m_MeatType = 0;

        // Looked up only while still missing, so repeated Clear calls reuse it; chikenObj must
        // have a Bone/Meat child carrying an exSprite.
        if (m_ChikenSprite == null && chikenObj != null)
        {
            m_ChikenSprite = chikenObj.transform.FindChild("Bone/Meat").GetComponent<exSprite>();
        }
        
		// Resets to the first meat sprite and shows the dish. Index -1 matches no frame, so the
		// chicken is hidden.
		SetMeatSprite(0);
		SetChikenDishAct(true);
        SetChikenPosition(-1, Vector3.zero, m_MeatType);
    }
	
	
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
	
	
	/// <summary>
	/// Releases the entry bit and removes the character from the user list, which stops the idle
	/// animations once the list is empty.
	/// </summary>
	public void Finish( int useFlag, Character chara, int index )
	{
		m_Used &= ~useFlag;
		
		if (m_CharaList.Contains(chara))
			m_CharaList.Remove(chara);
		
	}


	/// <summary>
	/// Same claim and random-order search as the mini table, with the wider range noted below.
	/// </summary>
	protected override Param IsUsable(Character chara)
	{
		Vector3 charaP = chara.transform.localPosition - this.transform.localPosition;
		
		int[] indices = new int[entryPoints.Length];
		for( int index = 0 ; index < entryPoints.Length ; ++index )
		{
			indices[index] = index;
		}
		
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
            Vector2 distanseDiff2 = new Vector2(distanseDiff.x, (entryPoint - charaP).y);
			// Range is 2 units here (squared 4), against 1 for the mini table. A free entry point
			// out of range is skipped.
			if (distanseDiff2.sqrMagnitude > 4.0f)
				continue;
			
			m_Used |= useFlag;
			
			RoutineParam param = new RoutineParam();
			param.actionType = routeParam[ntt_index].type;
			param.index = ntt_index;
			param.useFlag = useFlag;
			param.entryPoint = TransformPoint(entryPoints[ntt_index]);
			param.param = routeParam[ntt_index];
			return CreateParam(CharacterState.Decoparts_Wedding2PartyTable, param);
			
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
		
        //テクスチャ差し替え終了
        if (m_ChikenSprite != null)
        {
            // Runs before the fixed check, so it also happens on frames that clear the table.
            DynamicAtlas.DynamicSpriteManager.NotifyBlitComplete(m_ChikenSprite);
        }
        
		if (!objManager.IsFixed())
		{
			Clear();
			return;
		}
		
		if (m_CharaList.Count > 0)
		{
			for( int i = 0 ; i < m_PartsAnimeTime.Length ; ++i )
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

        // During the fast-eating clip the current frame index picks the chicken pose, and during
        // the wait clip it holds pose 0; any other clip leaves it where it was.
        if (m_ChikenChara != null)
        {
			if (m_ChikenChara.animeManager != null)
			{
				if (m_ChikenChara.animeManager.exSpriteAnime != null)
				{
					if (m_ChikenChara.animeManager.CurrentAnime == CharaAnime.EatFoodFast)
					{
						SetChikenPosition(m_ChikenChara.animeManager.exSpriteAnime.GetCurFrameIndex(), m_ChikenChara.transform.localPosition, m_MeatType);
					}
					
					if (m_ChikenChara.animeManager.CurrentAnime == CharaAnime.EatFoodFastWait)
					{
						SetChikenPosition(0, m_ChikenChara.transform.localPosition, m_MeatType);
					}
				}
			}
        }
    }

    /// <summary>
    /// The chicken follows this character in Update until Clear sets it back to null.
    /// </summary>
    public void SetChikenChara(Character chara)
    {
        m_ChikenChara = chara;
    }


    public void SetChikenDishAct(bool act)
	{
		if (chikenDishObj != null)
		{
			if(chikenDishObj.gameObject.activeInHierarchy != act)
			{
				chikenDishObj.gameObject.SetActive(act);
			}
			
			// Showing the dish starts the appear clip only if it is not already running, so
			// repeated calls do not restart it; hiding stops it.
			if (act)
			{
				if(!chikenDishObj.IsPlaying("WEDDING2PARTYTABLE_MeatAppear"))
				{
					chikenDishObj.Play("WEDDING2PARTYTABLE_MeatAppear");
				}
			}
			else
			{
				chikenDishObj.Stop("WEDDING2PARTYTABLE_MeatAppear");
			}
		}
	}

	
	public void SetMeatType(int type)
    {
        m_MeatType = type;
    }
    
    
    /// <summary>
    /// Poses the chicken for an eating frame. Frames 0 to 5 rise and fall: 1 and 5 share a pose, 2
    /// and 4 share a pose, and frame 3 sits highest with the steepest tilt. Any other index hides
    /// the chicken.
    /// </summary>
    public void SetChikenPosition(int index, Vector3 basePos, int meatType)
    {
        Vector3     chickenPos = Vector3.zero;
		Quaternion  chickenRot = Quaternion.identity;
		
		if (chikenObj != null)
		{
			chikenObj.SetActive(true);
			
	        if (index == 0)
	        {
                // The offset is measured from the character at basePos, and subtracting the
                // table-to-character difference moves it into the table's frame. If RevisionTurn
                // returns the vector as is, a table at (2,0,0) and a character at (1.5,0,0) give
                // (0.31,0.46,0) - (0.5,0,0) = (-0.19,0.46,0), then z becomes 0.296.
                chickenPos = RevisionTurn(new Vector3(0.31f, 0.46f, 0.0f))
                    - (this.transform.localPosition - basePos);
                chickenPos.z = chickenPos.z + 0.296f;
                chickenRot = Quaternion.Euler(0.0f, 0.0f, 70.0f);
	        }
	        
	        else if (index == 1 || index == 5)
	        {
                chickenPos = RevisionTurn(new Vector3(0.31f, 0.53f, 0.0f))
                    - (this.transform.localPosition - basePos);
                chickenPos.z = chickenPos.z + 0.296f;
                chickenRot = Quaternion.Euler(0.0f, 0.0f, 74.0f);
	        }
	        
	        else if(index == 2 || index == 4)
	        {
                chickenPos = RevisionTurn(new Vector3(0.31f, 0.56f, 0.0f))
                    - (this.transform.localPosition - basePos);
                chickenPos.z = chickenPos.z + 0.296f;
                chickenRot = Quaternion.Euler(0.0f, 0.0f, 78.0f);
	        }
	        else if(index == 3)
	        {
                chickenPos = RevisionTurn(new Vector3(0.31f, 0.6f, 0.0f))
                    - (this.transform.localPosition - basePos);
                chickenPos.z = chickenPos.z + 0.296f;
                chickenRot = Quaternion.Euler(0.0f, 0.0f, 80.0f);
	            // The meat sprite changes only at the top frame, and type 4 hides it there.
	            SetMeatSprite(meatType);
            }
	        else
	        {
				// The position and rotation below are still written, as zero and identity.
				chikenObj.SetActive(false);
	        }
				
			// Mirrors the tilt when turned, so 70 degrees becomes -70.
			if (IsTurned())
			{
				Vector3 cursvertical = chickenRot.eulerAngles;
				cursvertical.z = -cursvertical.z;
				chickenRot = Quaternion.Euler(cursvertical);
			}
			
			chikenObj.transform.localPosition = chickenPos;
			chikenObj.transform.localRotation = chickenRot;
		}
    }


	public void SetMeatSprite(int index)
	{
		string name = string.Empty;
		
		if (m_ChikenSprite == null)
		{
			return;
		}
		
		// Index 4 hides the sprite; every other index shows it.
		if (index == 4)
		{
			if (m_ChikenSprite.gameObject.activeInHierarchy)
			{
				m_ChikenSprite.gameObject.SetActive(false);
			}
		}
		else		
		{
			if (!m_ChikenSprite.gameObject.activeInHierarchy)
			{
				m_ChikenSprite.gameObject.SetActive(true);
			}
		}
		
		// Indices 0 to 3 each pick their own meat sprite; any other index, 4 included, falls back
		// to the first name.
		if (index == 0)
		{
			name = "4268_WEDDING2PARTYTABLE_meat_meat01";
		}
		else if (index == 1)
		{
			name = "4268_WEDDING2PARTYTABLE_meat_meat02";
		}
		else if (index == 2)
		{
			name = "4268_WEDDING2PARTYTABLE_meat_meat03";
		}
		else if ( index == 3)
		{
			name = "4268_WEDDING2PARTYTABLE_meat_meat04";
		}
		else
		{
			name = "4268_WEDDING2PARTYTABLE_meat_meat01";
		}
		
		
		//テクスチャ埋め込みのものが異なる場合のみ
		if (!m_ChikenSprite.GetNowTextureName().Equals(name))
		{
			// Reached only when the sprite shows a different name, so repeated calls with the same
			// index do not restart the load. Any pending load is cancelled before the new one is
			// queued at high priority.
			m_ChikenSprite.CancelLoad();
			SpriteUtility.SetSpriteFromName3(m_ChikenSprite, name, ItemMaterialType.Default);
			m_ChikenSprite.LoadDynamicSprite(DynamicAtlas.ResourceLoader.PRIORITY.HIGH);
		}
	}
}
