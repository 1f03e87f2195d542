/*
 * Runs a toy factory decoration whose entry points lead characters onto LEVER, PRESENT or HOUSE
 * routes. IsUsable claims a free point near a character by setting its bit in m_Used and hands the
 * route to the Decoparts_ToyFactory state; Finish clears the bit and resets everything once the
 * last slot is free. While the lever flag is set, Update releases pooled present boxes at a timed
 * pace, and GetBeltLinePos maps a fraction to a point along the belt. Lights and door use
 * reference counts so overlapping users keep them on until the last one turns them off, while
 * Clear forces all effects off whenever the factory is moved, turned or not fixed.
 */
using UnityEngine;
using System.Collections.Generic;

public class ToyFactory : DecopartsManager
{

	/// <summary>
	/// GetHousePostion uses HOUSE, value 2, as an index into routeParam.
	/// </summary>
	public enum ActionType
	{
		LEVER = 0,
		PRESENT,
		HOUSE,
		NUM,
	}

	/// <summary>
	/// Per-visit data from IsUsable; useFlag is the bit that Finish later clears from m_Used.
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public ActionType actionType;

		public int index;
		public int useFlag;
		public RouteParam param;
	}

	/// <summary>
	/// Waypoint route for one entry point, stored in routeParam at the same index as entryPoints.
	/// </summary>
	[System.Serializable]
	public class RouteParam
	{
		public ActionType type;
		public Vector3[] path;
		public int index;
	}

	/// <summary>
	/// One belt point; pos feeds the belt length in Awake and the lookup in GetBeltLinePos.
	/// </summary>
	[System.Serializable]
	public class BeltLineParam
	{
		public ToyFactory_PresentBox.BOX_STATE state;
		public Vector3 pos;
	}

	/// <summary>
	/// entryPoints and routeParam are parallel: IsUsable reads routeParam at each entry index, so
	/// routeParam must be at least as long.
	/// </summary>
	public Vector3[] entryPoints;
	public RouteParam[] routeParam;

	// パーティクル
	public ParticleSystem TopSmoke;
	public ParticleSystem HouseSmoke;
	
	public exSpriteAnimation BeltAnimation;
	
	public GameObject[] LightSprite;
	public GameObject DoorOpenSprite;
	public GameObject DoorCloseSprite;
	public GameObject[] LeverSprite;
	public Animation PressBellAnimation;

	public BeltLineParam[] BeltLineData;

	public GameObject ToyFactoryPresent;
	public Transform BaseTrans;

	/// <summary>
	/// Boxes per lever pull and seconds between boxes; m_ProductionCount and m_ProductionTime count
	/// progress toward them.
	/// </summary>
	public int ProductionCount = 0;
	public float ProductionTime = 0.0f;

	public float LeverAnimTime;

	public Vector3[] HouseRestartPoints;
	
	/// <summary>
	/// Bit i is set while entry point i is taken.
	/// </summary>
	int m_Used;
	int m_PrevUsed;
	float m_WaitTime;
	float m_WaitTimeMax;

	/// <summary>
	/// Total belt length summed in Awake.
	/// </summary>
	float m_BeltLineDistance;

	int m_ProductionCount = 0;
	float m_ProductionTime = 0.0f;
	bool m_LeverFlag = false;
	/// <summary>
	/// Reference counts behind DoorActive and LightActive.
	/// </summary>
	int m_DoorRefCount = 0;
	int m_LightRefCount = 0;

	bool m_PressRequestFlag = false;

	bool m_LeverAnimFlag = false;
	int m_LeverAnimIndex = 0;
	float m_LeverAnimTime = 0.0f;

	List<Character> m_CharaList = new List<Character>();//使用中のキャラリスト
	List<Character> m_FinishList = new List<Character>();//終了したキャラのリスト

	List<ToyFactory_PresentBox> m_PresentBoxList = new List<ToyFactory_PresentBox>();

	List<Character> m_HouseCharaList = new List<Character>();

	/// <summary>
	/// smoke decides whether live smoke particles are wiped as well as stopped; Finish passes false
	/// so they fade out. The forced light and door calls skip the counts, which were zeroed just
	/// before.
	/// </summary>
	void Clear(bool smoke = true)
	{
		m_Used = 0;
		m_PrevUsed = 0;
		m_WaitTime = 0.0f;
		m_WaitTimeMax = 0.0f;
		m_ProductionCount = 0;
		m_ProductionTime = 0.0f;
		m_LeverFlag = false;
		m_DoorRefCount = 0;
		m_LightRefCount = 0;

		m_PressRequestFlag = false;

		m_LeverAnimFlag = false;
		m_LeverAnimIndex = 0;
		m_LeverAnimTime = 0.0f;
		
		m_CharaList.Clear();
		m_FinishList.Clear();

		m_HouseCharaList.Clear();

		LightActive(false,true);
		DoorActive(false,true);
		SmokeActive(false,smoke);

		BeltActive(false);
		PressBellActive(false);
		LeverActive(m_LeverAnimIndex);

		for(int ii=0;ii<m_PresentBoxList.Count;++ii)
		{
			m_PresentBoxList[ii].Init(this,false);
		}
	}

	//終了ﾘｽﾄから削除
	public void RemoveFinish(Character chara)
	{
		if(CheckFinish(chara) == true)
		{
			m_FinishList.Remove(chara);
		}
	}

	//終了ﾘｽﾄに追加(箱の送り出し済か否か)
	public void AddFinish(Character chara)
	{
		if(CheckFinish(chara) == false)
		{
			m_FinishList.Add(chara);
		}
	}

	//送り出し済か否か
	public bool CheckFinish(Character chara)
	{
		if(m_FinishList.Contains(chara) == true)
		{
			return true;
		}

		return false;
	}

	public void PlayBGM()
	{
		PlayBGM(true);
	}

	public bool IsActive(int index)
	{
		if((m_Used & (1 << index)) != 0)
		{
			return true;
		}
		return false;
	}


	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	protected override void Awake()
	{
		base.Awake();
		// Clear runs before the pool is built, so its box loop does nothing here.
		Clear();
		m_BeltLineDistance = 0.0f;
		// Sums the 2D lengths of consecutive segments, ignoring z; points (0,0), (4,0), (4,2) give
		// 6.
		for(int ii=0;ii<(BeltLineData.Length - 1);++ii)
		{
			m_BeltLineDistance += Vector2.Distance(BeltLineData[ii].pos,BeltLineData[ii + 1].pos);
		}

		//箱生成
		for(int ii=0;ii<10;++ii)
		{
			ToyFactory_PresentBox _box = null;
			GameObject _obj = Instantiate(ToyFactoryPresent);
			if(_obj != null)
			{
				_obj.transform.parent = BaseTrans;
				_obj.transform.localPosition = Vector3.zero;
				_obj.SetActive(true);
				_box = _obj.GetComponent<ToyFactory_PresentBox>();
			}

			if(_box != null)
			{
				_box.Init(this,false);
				m_PresentBoxList.Add(_box);
			}
		}
	}

	/// <summary>
	/// Moving the factory drops all slots, lists and effects.
	/// </summary>
	protected override void OnChangePosition()
	{
		Clear();
	}

	/// <summary>
	/// Turning the factory resets it the same way.
	/// </summary>
	protected override void OnChangeTurn()
	{
		Clear();
	}

	public void Finish(int useFlag, Character chara, int index)
	{
		// When the last slot is freed, BGM stops and Clear(false) resets state while letting smoke
		// particles fade.
		m_Used &= ~useFlag;
		if(m_CharaList.Contains(chara) == true)
		{
			m_CharaList.Remove(chara);
		}
		if(m_Used == 0)
		{
			StopBGM();
			Clear(false);
		}
	}

	protected override Param IsUsable(Character chara)
	{
		Vector3 _charaPos = chara.transform.localPosition - transform.localPosition;
		for(int ii=0;ii<entryPoints.Length;++ii)
		{
			int nIndex = ii;

			Vector3 _transPos = RevisionTurn(entryPoints[nIndex]);

			int flag = 1 << nIndex;

			//使用中チェック
			if((flag & m_Used) != 0)
			{
				continue;
			}

			//アクション位置との距離チェック
			Vector2 dist = new Vector2(_transPos.x - _charaPos.x,(_transPos - _charaPos).y);
			float distance = dist.sqrMagnitude;
			// Squared distance 4.0 means a reach of 2 units. A far free point is skipped and later
			// points are still tried.
			if(distance > 4.0f)
			{
				continue; //距離外
			}

			// The slot is claimed before returning, so the first free point in reach wins.
			m_Used |= flag;
			RoutineParam param = new RoutineParam();
			param.actionType = routeParam[nIndex].type;
			param.index = nIndex;
			param.useFlag = flag;
			// The entry point goes through TransformPoint, unlike the RevisionTurn value used for
			// the distance test.
			param.entryPoint = TransformPoint(entryPoints[nIndex]);
			param.param = routeParam[nIndex];
			// The Contains check keeps the character list free of duplicates.
			if(m_CharaList.Contains(chara) == false)
			{
				m_CharaList.Add(chara);
			}
			return CreateParam(CharacterState.Decoparts_ToyFactory, param);
		}

		return null;
	}

	public override void TapAction ()
	{
		base.TapAction ();
	}

	protected override void Update()
	{
		base.Update ();
		// While the factory is not fixed, it is cleared every frame and nothing else runs.
		if(objManager.IsFixed() == false)
		{
			Clear();
			return;
		}

		if(m_LeverFlag == true)
		{
			m_ProductionTime += Time.deltaTime;
			// If no box is READY the timer is not reset, so the spawn is retried every frame until
			// one frees up; ProductionCount 3 with ProductionTime 1.0 releases about one box per
			// second and stops after the third.
			if(m_ProductionTime >= ProductionTime)
			{
				if(CreatePresentBox() == true)
				{
					m_ProductionTime = 0.0f;
					m_ProductionCount += 1;
					if(m_ProductionCount >= ProductionCount)
					{
						m_ProductionCount = 0;
						m_LeverFlag = false;
					}
				}
			}
		}
		// Boxes in HIDE are put back through Init each frame.
		for(int ii=0;ii<m_PresentBoxList.Count;++ii)
		{
			if(m_PresentBoxList[ii].IsState(ToyFactory_PresentBox.STATE.HIDE) == true)
			{
				m_PresentBoxList[ii].Init(this,false);
			}
		}

		if(m_LeverAnimFlag == true)
		{
			m_LeverAnimTime += Time.deltaTime;
			// Steps through LeverSprite every LeverAnimTime seconds; after the last frame it
			// returns to frame 0 and stops.
			if(m_LeverAnimTime >= LeverAnimTime)
			{
				m_LeverAnimTime = 0.0f;
				m_LeverAnimIndex += 1;
				if(m_LeverAnimIndex >= LeverSprite.Length)
				{
					m_LeverAnimIndex = 0;
					m_LeverAnimFlag = false;
				}
			}
			LeverActive(m_LeverAnimIndex);
		}
	}

	bool CreatePresentBox()
	{
		for(int ii=0;ii<m_PresentBoxList.Count;++ii)
		{
			if(m_PresentBoxList[ii].IsState(ToyFactory_PresentBox.STATE.READY) == true)
			{
				m_PresentBoxList[ii].Init(this,true);
				m_PresentBoxList[ii].RequestVisible();
				return true;
			}
		}
		return false;
	}

	public bool IsActivePresentBox()
	{
		// True if any pooled box is not READY, that is, in use.
		for(int ii=0;ii<m_PresentBoxList.Count;++ii)
		{
			if(m_PresentBoxList[ii].IsState(ToyFactory_PresentBox.STATE.READY) == false)
			{
				return true;
			}
		}
		return false;
	}


	public void SetLeverFlag(bool flag)
	{
		m_LeverFlag = flag;
	}

	public bool CheckLeverFlag()
	{
		return m_LeverFlag;
	}

	public void SetPressRequestFlag(bool flag)
	{
		m_PressRequestFlag = flag;
	}

	public bool CheckPressRequest()
	{
		return m_PressRequestFlag;
	}

	public void SetLeverAnim(bool flag)
	{
		m_LeverAnimFlag = flag;
	}

	public void LightActive(bool act, bool force = false)
	{
		// Example: two callers turn the light on, the count goes 1 then 2 and the second call
		// returns early; the first off leaves 1 and returns, the second reaches 0 and turns the
		// sprites off. force skips the count entirely.
		if(force == false)
		{
			if(act == true)
			{
				m_LightRefCount += 1;
				if(m_LightRefCount >= 2)
				{
					return;
				}
			}
			else
			{
				m_LightRefCount -= 1;
				if(m_LightRefCount > 0)
				{
					return;
				}
				m_LightRefCount = 0;
			}
		}
		for(int ii=0;ii<LightSprite.Length;++ii)
		{
			LightSprite[ii].SetActive(act);
		}
	}

	public void DoorActive(bool act, bool force = false)
	{
		// Same counting as LightActive; a count that drops below zero is reset to 0 and the door
		// is shown closed.
		if(force == false)
		{
			if(act == true)
			{
				m_DoorRefCount += 1;
				if(m_DoorRefCount > 1)
				{
					return;
				}
			}
			else
			{
				m_DoorRefCount -= 1;
				if(m_DoorRefCount > 0)
				{
					return;
				}
				m_DoorRefCount = 0;
			}
		}

		if(act == true)
		{
			if(DoorOpenSprite != null)
			{
				DoorOpenSprite.SetActive(true);
			}
			if(DoorCloseSprite != null)
			{
				DoorCloseSprite.SetActive(false);
			}
		}
		else
		{
			if(DoorOpenSprite != null)
			{
				DoorOpenSprite.SetActive(false);
			}
			if(DoorCloseSprite != null)
			{
				DoorCloseSprite.SetActive(true);
			}
		}
	}


	public void SmokeActive(bool act, bool clear = false)
	{
		// Turning off only disables emission; clear also removes particles already alive.
		if(TopSmoke != null)
		{
			if(act == true)
			{
				TopSmoke.Play();
			}
			TopSmoke.enableEmission = act;

			if(clear == true)
			{
				TopSmoke.Clear();
			}
		}

		if(HouseSmoke != null)
		{
			if(act == true)
			{
				HouseSmoke.Play();
			}
			HouseSmoke.enableEmission = act;

			if(clear == true)
			{
				HouseSmoke.Clear();
			}
		}
	}

	public void BeltActive(bool act)
	{
		if(BeltAnimation != null)
		{
			// Both branches rewind to frame 0; only act restarts the default animation.
			if(act == true)
			{
				BeltAnimation.Stop();
				BeltAnimation.SetFrame("TOYFACTORY_Belt",0);
				BeltAnimation.PlayDefault();
			}
			else
			{
				BeltAnimation.Stop();
				BeltAnimation.SetFrame("TOYFACTORY_Belt",0);
			}
		}
	}

	public void PressBellActive(bool act)
	{
		if(PressBellAnimation != null)
		{
			// Both branches rewind the clip to its start; false also sets its speed to 0 and stops
			// it.
			if(act == true)
			{
				PressBellAnimation["TOYFACTORY_BellPress"].time = 0.0f;
				PressBellAnimation["TOYFACTORY_BellPress"].normalizedTime = 0.0f;
				PressBellAnimation["TOYFACTORY_BellPress"].speed = 1.0f;
				PressBellAnimation.Play("TOYFACTORY_BellPress");
			}
			else
			{
				PressBellAnimation["TOYFACTORY_BellPress"].time = 0.0f;
				PressBellAnimation["TOYFACTORY_BellPress"].normalizedTime = 0.0f;
				PressBellAnimation["TOYFACTORY_BellPress"].speed = 0.0f;
				PressBellAnimation.Stop();
			}
		}
	}

	public void LeverActive(int index)
	{
		// Hides every lever sprite and shows only the one at index; an out-of-range index leaves
		// all hidden.
		for(int ii=0;ii<LeverSprite.Length;++ii)
		{
			LeverSprite[ii].SetActive(false);
		}
		if(index < 0 || index >= LeverSprite.Length)
		{
			return;
		}
		LeverSprite[index].SetActive(true);
	}

	public Vector3 GetBeltLinePos(float per, ref BeltLineParam prm)
	{
		float fBeltLine = 0.0f;
		float fDistance = 0.0f;
		float _check = m_BeltLineDistance * per;

		// prm ends as the start point of the segment holding the position; with one belt point it
		// stays null and that point is returned.
		prm = null;
		for(int ii=0;ii<(BeltLineData.Length - 1);++ii)
		{
			prm = BeltLineData[ii];
			fDistance = Vector2.Distance(RevisionTurn(BeltLineData[ii].pos),RevisionTurn(BeltLineData[ii + 1].pos));
			if(_check <= (fBeltLine + fDistance))
			{
				// Example: points (0,0), (4,0), (4,2) and per 0.5 give _check 3; the first
				// segment, of length 4, holds it, _f = 1 - (4 - 3) / 4 = 0.75, and the result is
				// (3, 0).
				float _f = 1.0f - ((fBeltLine + fDistance - _check)/fDistance);
				// z is interpolated on its own from the untransformed points because Vector2.Lerp
				// drops it.
				float _z = ((BeltLineData[ii + 1].pos.z) - (BeltLineData[ii].pos.z)) * _f + (BeltLineData[ii].pos.z);
				Vector3 _v = Vector2.Lerp(RevisionTurn(BeltLineData[ii].pos),RevisionTurn(BeltLineData[ii + 1].pos),_f);
				_v.z = _z;
				
				return _v;
			}
			fBeltLine += fDistance;
		}
		// A per above 1 lands here and returns the last point.
		return RevisionTurn(BeltLineData[BeltLineData.Length - 1].pos);
	}

	public bool CheckStopPresentBox()
	{
		for(int ii=0;ii<m_PresentBoxList.Count;++ii)
		{
			if(m_PresentBoxList[ii].CheckStop() == true)
			{
				return true;
			}
		}
		return false;
	}

	public void PressSound()
	{
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Casher, -1);
	}

	public void AddHouseChara(Character chara)
	{
		if(m_HouseCharaList.Contains(chara) == false)
		{
			m_HouseCharaList.Add(chara);
		}
	}

	public void RemoveHouseChara(Character chara)
	{
		if(m_HouseCharaList.Contains(chara) == true)
		{
			m_HouseCharaList.Remove(chara);
		}
	}

	public Character GetHouseChara()
	{
		if(m_HouseCharaList.Count <= 0)
		{
			return null;
		}
		// The pick is removed, so repeated calls return different characters until the list is
		// empty.
		int rand = Random.Range(0,m_HouseCharaList.Count);
		Character chara = m_HouseCharaList[rand];
		RemoveHouseChara(chara);
		return chara;
	}

	public Vector3 GetHousePostion()
	{
		// Requires the HOUSE route path to have at least four points.
		return routeParam[(int)ToyFactory.ActionType.HOUSE].path[3];
	}
}
