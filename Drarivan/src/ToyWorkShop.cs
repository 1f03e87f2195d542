/*
 * Runs a toy workshop decoration where cats take numbered work slots and a lever drives a conveyor
 * belt of pooled trains. IsUsable claims a slot bit in m_Used and registers the cat, and Finish
 * releases it. When no slot remains, the BGM stops and everything is reset. While the lever flag
 * is set, Update releases one pooled train onto the belt every ProductionTime seconds until
 * ProductionCount trains have gone out, then lowers the lever. Each train asks GetBeltLinePos for
 * its position along the belt polyline, and Update returns finished trains to the pool.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// おもちゃ工房
/// </summary>
// ※060 -> おもちゃ工房
public class ToyWorkShop : DecopartsManager
{
	/******************************
	 * Unite中に編集するデータ
	 ******************************/
	/// <summary>
	/// 各エントリポイント座標
	/// </summary>
	public Vector3[] entryPoints;
	/// <summary>
	/// Indexed in step with entryPoints, so it needs at least as many entries; the slot's type
	/// becomes the routine's action type.
	/// </summary>
	public RouteParam[] routeParam;

	public exSpriteAnimation BeltFrontAnimation;
	public exSpriteAnimation BeltBackAnimation;
	/// <summary>
	/// Belt polyline points in travel order; each point's state picks which train part is shown
	/// while a train is on the segment that starts there.
	/// </summary>
	public BeltLineParam[] BeltLineData;
	public GameObject ToyTrain;
	public Transform BaseTrans;
	public int ProductionCount;
	public float ProductionTime;


	// --------------------------------------------------             
	//!_public 
	/******************************
	 * プログラム中に使用するパラメータ
	 ******************************/
	private int m_Used;
	private int m_PrevUsed;
	private float m_WaitTime;
	private float m_WaitTimeMax;
	/// <summary>
	/// Total 2D length of the belt polyline, summed once in Awake; GetBeltLinePos scales it by a
	/// 0..1 fraction.
	/// </summary>
	private float m_BeltLineDistance;

	/// <summary>
	/// Trains released since the lever was raised; Update compares it with ProductionCount.
	/// </summary>
	private int m_ProductionCount;
	private float m_ProductionTime;
	private bool m_LeverFlag;

	private bool m_PressRequestFlag;
		

	private List<Character> m_CharaList = new List<Character>();
	/// <summary>
	/// Fixed pool of train instances made in Awake; a train is free while its IsUsed is false.
	/// </summary>
	private List<ToyWorkShop_Train> m_PresentBoxList = new List<ToyWorkShop_Train>();

	// --------------------------------------------------             
	//!_public

	/// <summary>
	/// データのクリア
	/// </summary>
	private void Clear(bool smoke = true)
	{
		// Resets slot bits, production state, the cat list and the belt. Each pooled train is
		// re-initialised, which also marks it unused and hides it.
		this.m_Used = 0;
		this.m_PrevUsed = 0;
		this.m_WaitTime = 0;
		this.m_WaitTimeMax = 0;

		this.m_ProductionCount = 0;
		this.m_ProductionTime = 0f;
		this.m_LeverFlag = false;
		this.m_PressRequestFlag = false;

		m_CharaList.Clear();
		BeltActive(false);

		for( int i = 0; i < m_PresentBoxList.Count; i++ )
		{
			m_PresentBoxList[i].Init( this );
		}
	}

	// -------------------------------------
	//!_public

	public void PlayBGM()
	{
		this.PlayBGM( true );
	}

	public bool IsActive( int index )
	{
		// Slot index maps to bit 1 << index in m_Used, e.g. index 2 tests bit 4.
		if( (m_Used & ( 1 << index )) != 0 ) {
			return true;
		}
		return false;
	}


	/// <summary>
	/// エントリーポイントを取得する
	/// </summary>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( this.entryPoints );
	}


	protected override void Awake()
	{
		base.Awake();

		this.Clear(true);

		// Sums the distances between consecutive belt points in x and y only; z does not count
		// toward the length.
		m_BeltLineDistance = 0f;

		for( int i = 0; i < BeltLineData.Length-1; i++ )
		{
			m_BeltLineDistance += Vector2.Distance((Vector2)BeltLineData[i].pos,
												   (Vector2)BeltLineData[i+1].pos);
		}

		// Builds a pool of ten trains parented under BaseTrans; an instance without a
		// ToyWorkShop_Train component is left out of the pool.
		for( int i = 0; i < 10; i++ )
		{
			ToyWorkShop_Train fTrainWood = null;
			GameObject trainObject = UnityEngine.Object.Instantiate( this.ToyTrain );
			if( trainObject != null )
			{
				trainObject.transform.parent = BaseTrans;
				trainObject.transform.localPosition = Vector3.zero;
				trainObject.SetActive( true );

				fTrainWood = trainObject.GetComponent<ToyWorkShop_Train>();
			}

			if( fTrainWood != null )
			{
				fTrainWood.Init( this );
				m_PresentBoxList.Add( fTrainWood );
			}
		}
	}

	protected override void OnChangePosition()
	{
		// Moving or turning the decoration drops all slots and trains, since entry points and belt
		// positions are read through RevisionTurn.
		this.Clear(true);
	}
	protected override void OnChangeTurn()
	{
		this.Clear(true);
	}


	public void Finish(int useFlag, Character chara, int index)
	{
		// 使用状態を未使用に設定
		this.m_Used &= ~useFlag;


		if( m_CharaList.Contains( chara ) )
		{
			m_CharaList.Remove( chara );
		}

		// When the last slot bit is cleared the workshop goes idle: the BGM stops and all state,
		// including trains on the belt, is reset.
		if( this.m_Used == 0 ) {
			// 全滅
			StopBGM( );
			this.Clear(false);
		}
	}



	/// <summary>
	/// ネコがその装飾品を使用できるかをチェックし、使用可能であれば装飾品を使用するパラメータを返す
	/// </summary>
	protected override Param IsUsable(Character chara)
	{
		Vector3 charaDelta = chara.transform.localPosition - this.transform.localPosition;


		for (int i = 0; i < entryPoints.Length; i++) {
			// 使用されていたらチェックする必要無し
			int index = i;
			Vector3 localPos = RevisionTurn(entryPoints[index]);

			// 使用中かどうかチェック
			int useFlag = 1 << index;

			if( (useFlag & this.m_Used) != 0 ) {
				// 使用中
				continue;
			}

			// 遠いかどうかチェック
			float dist;
			Vector2 dist2;
			// Distance is judged in x and y only against a radius of 2 units (squared limit 4).
			// For example, a cat offset by (1.5, 1.5) from a free slot gives 4.5, so that slot is
			// skipped. The first slot that is both free and close wins.
			float clampscale = 2f;
			Vector3 localdelta = localPos - charaDelta;
			dist2 = new Vector2( localdelta.x, (localPos - charaDelta).y );
			dist = dist2.sqrMagnitude;
			// A free slot that is out of reach is skipped, so later slots are still tried for
			// this cat.
			if(  dist > ( clampscale * clampscale ))
			{ 
				continue;
			}

			// 挙動を返す
			this.m_Used |= useFlag;
			// The slot bit is set before returning, so a second cat asking next gets a different
			// slot.
			RoutineParam retroutine = new RoutineParam();
			retroutine.actionType = routeParam[index].type;
			retroutine.index = index;
			retroutine.useFlag = useFlag;
			retroutine.entryPoint = TransformPoint( this.entryPoints[index] );
			retroutine.param = routeParam[index];

			// The Contains check keeps each cat listed once.
			if( !m_CharaList.Contains( chara ) )
			{
				m_CharaList.Add( chara );
			}

			return CreateParam(CharacterState.Decoparts_ToyWorkShop, retroutine);
		}

		return null;
	}

	public override void TapAction()
	{
		base.TapAction();
	}

	protected override void Update()
	{
		base.Update();

		// おかれているかどうかの判定
		if( !objManager.IsFixed() )
		{
			// While the decoration is not fixed in place, everything is reset every frame, so
			// nothing runs until it is placed.
			Clear(true);
			return ;
		}

		if( m_LeverFlag )
		{
			m_ProductionTime += Time.deltaTime;
			// If every pooled train is busy, CreatePresentBox fails and the timer is not reset, so
			// the release is retried each frame until a train frees up. For example,
			// ProductionCount 3 releases three trains and then lowers the lever.
			if( m_ProductionTime >= ProductionTime )
			{
				if( CreatePresentBox() == true )
				{
					m_ProductionTime = 0;
					m_ProductionCount++;
					if( m_ProductionCount >= ProductionCount )
					{
						m_ProductionCount = 0;
						m_LeverFlag = false;
					}
				}
			}
		}

		// 電車を開放する
		for( int i = 0; i < m_PresentBoxList.Count; i++ )
		{
			// A train that reached the end of its run is re-initialised, which marks it unused and
			// hides it so CreatePresentBox can reuse it.
			if( m_PresentBoxList[i].CheckFinish() == true )
			{
				m_PresentBoxList[i].Init(this);
			}
		}
	}

	bool CreatePresentBox()
	{

		for( int i = 0; i < m_PresentBoxList.Count; i++ )
		{
			if( m_PresentBoxList[i].IsUsed() == false )
			{
				// Init must come before SetUsed(true) because Init clears the used flag; it also
				// restarts the train at the belt start.
				m_PresentBoxList[i].Init(this);
				m_PresentBoxList[i].SetUsed( true );
				return true;
			}
		}

		return false;
	}

	public bool IsActivePresentBox()
	{
		// True when at least one train is on the belt.
		for( int i = 0; i < m_PresentBoxList.Count; i++ )
		{
			if( m_PresentBoxList[i].IsUsed() == true )
			{
				return true;
			}
		}

		return false;
	}

	public bool IsWork1PresentBox()
	{
		// True while any train on the belt is inside its first work time window; IsWork2PresentBox
		// does the same for the second window.
		for( int i = 0; i < m_PresentBoxList.Count; i++ )
		{
			if( m_PresentBoxList[i].CheckWork1() == true )
			{
				return true;
			}
		}

		return false;		
	}

	public bool IsWork2PresentBox()
	{
		for( int i = 0; i < m_PresentBoxList.Count; i++ )
		{
			if( m_PresentBoxList[i].CheckWork2() == true )
			{
				return true;
			}
		}

		return false;
	}


	public void SetLeverFlag( bool flag )
	{
		m_LeverFlag = flag;
	}

	public bool CheckLeverFlag()
	{
		return m_LeverFlag;
	}


	public void SetPressRequestFlag( bool flag )
	{
		m_PressRequestFlag = flag;
	}

	public bool CheckPressRequest()
	{
		return m_PressRequestFlag;
	}


	#region BeltLine
	public enum ActionType
	{ 
		WORK1 = 0,
		WORK2,
		NUM,
	}

	public class RoutineParam
	{
		public Vector3		entryPoint;
		public Vector3		actionPoint;
		public ActionType	actionType;
		public int			index;
		public int			useFlag;
		public RouteParam	param;
	}
	
	[Serializable]
	public class RouteParam
	{
		public ActionType	type;
		public Vector3[]	path;
		public int			index;
	}

	public void BeltActive( bool act )
	{
		if( act )
		{
			// Both layers restart from frame 0 when turned on; turning off stops them and parks
			// them on frame 0.
			BeltBackAnimation.Stop();
			BeltBackAnimation.SetFrame("TOYWORKSHOP_RailBack", 0);	
			BeltBackAnimation.PlayDefault();
			BeltFrontAnimation.Stop();
			BeltFrontAnimation.SetFrame("TOYWORKSHOP_RailFront", 0);
			BeltFrontAnimation.PlayDefault();
		}
		else
		{
			BeltBackAnimation.Stop();
			BeltBackAnimation.SetFrame("TOYWORKSHOP_RailBack", 0);	
			BeltFrontAnimation.Stop();
			BeltFrontAnimation.SetFrame("TOYWORKSHOP_RailFront", 0);
		}
	}

	[Serializable]
	public class BeltLineParam
	{
		public ToyWorkShop_Train.BOX_STATE  state;
		public Vector3 pos;
	}

	public Vector3 GetBeltLinePos( float per, ref BeltLineParam prm )
	{
		float d1 = 0;
		float d2 = 0;
		// ld is the distance to travel along the belt. Segments are walked until the running
		// length d1 + d2 reaches ld. For example, lengths 3 and 5 with per 0.5 give ld 4, so the
		// second segment matches and amount = 1 - (8 - 4) / 5 = 0.2, i.e. 20% of the way from its
		// start point in x and y.
		float ld = m_BeltLineDistance * per;
		prm = null;
		for( int i = 0; i < BeltLineData.Length-1; i++ )
		{
			// prm ends as the start entry of the matched segment, or of the last segment when ld
			// is past the end; it stays null if there are fewer than two points.
			prm = BeltLineData[i];
			d2 = Vector2.Distance((Vector2)RevisionTurn(BeltLineData[i].pos),
								  (Vector2)RevisionTurn(BeltLineData[i+1].pos));

			if( ld <= d1 + d2 )
			{
				float amount = 1.0f - ((d1 + d2)-ld) / d2;
				float z = ( BeltLineData[i].pos.z - BeltLineData[i + 1].pos.z ) * amount + BeltLineData[i + 1].pos.z;
				Vector3 w = Vector2.Lerp( (Vector2)RevisionTurn(BeltLineData[i].pos),
				                         (Vector2)RevisionTurn(BeltLineData[i+1].pos), amount );
				w.z = z;
				return w;
			}

			d1 += d2;
		}

		// Reached when ld lies beyond the summed length, e.g. per above 1.
		return RevisionTurn(BeltLineData[BeltLineData.Length-1].pos);
	}

	public bool CheckStopPresentBox()
	{
		// True once any train has used up its full time on the belt.
		for( int i = 0; i < m_PresentBoxList.Count; i++ )
		{
			if( m_PresentBoxList[i].CheckStop() == true )
			{
				return true;
			}
		}
		return false;
	}


	#endregion

	public void PressSound()
	{
        // Plays the press sound effect through the SoundManager singleton.
        EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Casher, -1);
	}

}
