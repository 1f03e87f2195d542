/*
 * Runs a tower of ice-cream objects that characters can use from several entry points and that can
 * be made to sway. IsUsable gives a character the first free entry within reach, sets that entry's
 * bit in m_Used and records the character, and Finish releases both again. ReqShake turns the sway
 * on or off, Update advances each object's swing every frame from its ShakeParam, and
 * UpdateIceCream turns that state into a position and tilt. Clear rebuilds the sway state from the
 * rest poses that Awake captures, so Awake must capture them before its first Clear. Moving or
 * turning the part, or any frame in which objManager.IsFixed() is false, resets everything.
 */
using System.Collections.Generic;
using UnityEngine;

//======================================================================
/// <summary>
/// アイスクリームタワー の内容。
/// </summary>
//======================================================================
public class IceCreamTower : DecopartsManager 
{
	/// <summary>
	/// Upper bound for each ShakeParam.acc. The swing speed is scaled by acc / accMax, so it
	/// reaches full speed once acc has grown for 5 seconds.
	/// </summary>
	private const float accMax = 5.0f;

	//========================================
	// 公開クラス
	//========================================
	//----------------------------------------
	/// <summary>
	/// アクションタイプ
	/// </summary>
	//----------------------------------------
	public enum ActionType
	{
		BRIDGE1 = 0,
		NUM
	}

	//----------------------------------------
	/// <summary>
	/// ユーザー設定パラメータ
	/// </summary>
	//----------------------------------------
	[System.Serializable]
	public class RouteParam
	{
		public ActionType type;
		public Vector3[] path;
	}


	//========================================
	// 公開インスペクタ
	//========================================
	public Vector3[] entryPoints;
	public RouteParam[] routeParam;
	public GameObject[] iceCreamObj;
	public GameObject iceCreamBaseObj;
	/// <summary>
	/// Per-object multiplier on the tilt angle in UpdateIceCream, read with the same index as
	/// iceCreamObj, so it needs at least that many elements.
	/// </summary>
	public float[] AngleHosei;


	/// <summary>
	/// Limit for ShakeParam.power in both directions, and also the step between the objects' start
	/// delays in Clear.
	/// </summary>
	public float powerMax = 1.0f;
	/// <summary>
	/// Swing angle in degrees reached when power equals powerMax.
	/// </summary>
	public float powerAngle = 5.0f;					//振幅
	public float powerAngleHosei = 1.0f;

	//========================================
	// プライベートメンバ
	//========================================
	private List<Character> m_CharaList = new List<Character>();

	/// <summary>
	/// Bit i set means entry point i is taken; IsUsable sets it, and Finish and Clear(true) clear
	/// it.
	/// </summary>
	private int m_Used;
	private float m_WaitTime;
	private float m_WaitTimeMax;

	//変動フラグ
	private bool	m_ShakeFlag;
	private ShakeParam[]	m_ShakeParam;
	/// <summary>
	/// Rest local positions, captured once in Awake and restored by every Clear.
	/// </summary>
	private Vector3[] m_ShakePos;



	//ロック時間
	private float m_LockTime;

	//========================================
	/// <summary>
	/// クリア 
	/// </summary>
	//========================================
	private void Clear(bool flag = true)
	{
		// ReqShake passes false so that entries held by characters stay marked while the sway
		// restarts; the character list below is emptied either way.
		if(flag)
		{
			m_Used = 0;
		}

		m_LockTime			= 0.0f;
		m_WaitTime			= 0.0f;
		m_WaitTimeMax		= 0.0f;
		m_ShakeFlag			= false;

		//変動リセット
		m_ShakeParam	= new ShakeParam[iceCreamObj.Length];

		//ポジションリセット
		for(int i=0;i<iceCreamObj.Length;++i)
		{
			// Positions go back to rest before the loop below reads height, so height is always
			// the rest height and never a mid-swing value.
			iceCreamObj[i].transform.localPosition = m_ShakePos[i];
			iceCreamObj[i].transform.localRotation = Quaternion.identity;
		}

		for(int i=0;i<m_ShakeParam.Length;++i)
		{
			m_ShakeParam[i]								= new ShakeParam();
			m_ShakeParam[i].shakeObj					= iceCreamObj[i];
			// Staggers the starts: with powerMax 1, object 0 starts at once, object 1 after 1
			// second and object 2 after 2 seconds.
			m_ShakeParam[i].startTime					= i * powerMax;
			m_ShakeParam[i].power						= 0.0f;
			m_ShakeParam[i].acc							= 0.0f;
			m_ShakeParam[i].powerFlag					= false;
			m_ShakeParam[i].height						= m_ShakeParam[i].shakeObj.transform.localPosition.y;
		}
		

		// 記憶しているキャラクタのリストをクリア
		m_CharaList.Clear();
	}

	//========================================
	/// <summary>
	/// アクションタイプからパラメータの取得
	/// </summary>
	/// <param name="type">Type.</param>
	//========================================
	public RouteParam GetRouteParam(ActionType type)
	{
		// Returns the first element whose type matches, or null if none does.
		for(int i=0;i<routeParam.Length;++i)
		{
			if(routeParam[i].type == type)
			{
				return routeParam[i];
			}
		}
		return null;
	}
	
	//========================================
	/// <summary>
	/// 入口の位置リストを取得
	/// </summary>
	//========================================
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	//========================================
	/// <summary>
	/// 起動 
	/// </summary>
	//========================================
	protected override void Awake()
	{
		base.Awake();

		m_ShakePos							= new Vector3[iceCreamObj.Length];
		for(int shake = 0; shake < m_ShakePos.Length; shake++)
		{
			m_ShakePos[shake] 				= iceCreamObj[shake].transform.localPosition;
		}

		this.Clear(true);
	}

	//========================================
	/// <summary>
	/// ポジション変えた
	/// </summary>
	//========================================
	protected override void OnChangePosition()
	{
		this.Clear(true);
	}

	//========================================
	/// <summary>
	/// ターン変えた
	/// </summary>
	//========================================
	protected override void OnChangeTurn()
	{
		this.Clear(true);
	}

	public void Finish(int useFlag,Character chara,int index)
	{
		// Clears only the bits in useFlag, which is the value IsUsable stored in
		// RoutineParam.useFlag.
		m_Used &= ~useFlag;

		if(m_CharaList.Contains(chara) == true)
		{
			m_CharaList.Remove(chara);
		}
	}

	//========================================
	/// <summary>
	/// 使えるかどうか 
	/// </summary>
	//========================================
	protected override Param IsUsable( Character chara )
	{
		//======== 入口点に動かす ========
		if(m_LockTime > 0.0f)
		{
			// After ApplyLock no character gets an entry for 2 seconds; Update counts the time
			// down.
			return null;
		}

		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;
		for( int i = 0; i < entryPoints.Length; i++ )
		{
			int index = i;

			Vector3 entryPoint = entryPoints[index];
			entryPoint = RevisionTurn(entryPoint);

			// このエリアが使用中の場合
			int flag = 1 << index;	// [0,1,2]
			if( ( flag & m_Used ) != 0 ) continue;

			//  このエリアが近いかどうか 
			Vector2 disVec = entryPoint - charaPos;
			// Only x and y count, because the Vector2 drops z. The limit is a squared distance, so
			// 1.3 means a reach of about 1.14 units.
			float dis = ( new Vector2(
				disVec.x,
				( entryPoint - charaPos ).y
			) ).sqrMagnitude;
			if( dis > 1.3f ) continue;

			//======== このエリアを使用中にする ========
			m_Used |= flag;

			RoutineParam param = new RoutineParam();
			param.index		= index;
			param.useFlag	= flag;
			param.entryPoint = TransformPoint(entryPoints[index]);
			param.actionType = routeParam[index].type;

			param.routeParam = GetRouteParam(routeParam[index].type);



			if(!m_CharaList.Contains(chara))
			{
				m_CharaList.Add(chara);
			}

			return this.CreateParam( CharacterState.Decoparts_IceCreamTower, param );
		}

		return null;
	}

	//========================================
	/// <summary>
	/// 更新 
	/// </summary>
	//========================================
	protected override void Update()
	{
		base.Update();

		// While this is false everything is reset each frame, so no entry stays taken and nothing
		// sways.
		if(!this.objManager.IsFixed())
		{
			this.Clear(true);
			return;
		}

		//ロック時間経過
		if(m_LockTime > 0.0f)
		{
			m_LockTime -= Time.deltaTime;
		}

		if(m_ShakeFlag)
		{
			//変動
			for(int i=0;i<m_ShakeParam.Length;++i)
			{
				// A positive startTime is a delay, and the object does not move until it has run
				// out.
				if(m_ShakeParam[i].startTime > 0.0f)
				{
					m_ShakeParam[i].startTime -= Time.deltaTime;
					if(m_ShakeParam[i].startTime <= 0.0f)
					{
						m_ShakeParam[i].startTime = 0.0f;
					}
				}
				else
				{
					// acc ramps the speed up. One second in, acc is 1 and power moves at 0.2 per
					// second; from 5 seconds on, power moves at 1 per second.
					m_ShakeParam[i].acc += Time.deltaTime;
					if(m_ShakeParam[i].acc > accMax)
					{
						m_ShakeParam[i].acc = accMax;
					}

					// powerFlag false means power rises toward powerMax and true means it falls
					// toward -powerMax; reaching either limit flips the direction, which gives a
					// back-and-forth swing.
					if(!m_ShakeParam[i].powerFlag)
					{
						//上げる
						m_ShakeParam[i].power += Time.deltaTime * (m_ShakeParam[i].acc / accMax);
						if(m_ShakeParam[i].power >= powerMax)
						{
							m_ShakeParam[i].power = powerMax;
							m_ShakeParam[i].powerFlag = true;
						}
					}
					else
					{
						//下げる
						m_ShakeParam[i].power -= Time.deltaTime * (m_ShakeParam[i].acc / accMax);
						if(m_ShakeParam[i].power <= -powerMax)
						{
							m_ShakeParam[i].power = -powerMax;
							m_ShakeParam[i].powerFlag = false;
						}
					}

					UpdateIceCream(m_ShakeParam[i], AngleHosei[i]);


				}
			}
		}
		else
		{
			//アイスリセット
			for(int i=0;i<m_ShakeParam.Length;++i)
			{
				// When shaking stops, acc decays at 1 per second and power is eased toward zero at
				// the shrinking rate acc / accMax, then clamped so that it does not cross zero.
				m_ShakeParam[i].acc -= Time.deltaTime;
				if(m_ShakeParam[i].acc < 0.0f)
				{
					m_ShakeParam[i].acc = 0.0f;
				}

				if(m_ShakeParam[i].power > 0.0f)
				{
					m_ShakeParam[i].power -= Time.deltaTime * (m_ShakeParam[i].acc / accMax);
					if(m_ShakeParam[i].power <= 0.0f)
					{
						m_ShakeParam[i].power = 0.0f;
					}
				}
				else if(m_ShakeParam[i].power < 0.0f)
				{
					m_ShakeParam[i].power += Time.deltaTime * (m_ShakeParam[i].acc / accMax);
					if(m_ShakeParam[i].power >= 0.0f)
					{
						m_ShakeParam[i].power = 0.0f;
					}
				}

				UpdateIceCream(m_ShakeParam[i],AngleHosei[i]);
			}
		}
	}


	/// <summary>
	/// Places the object on an arc of radius height around its local origin and keeps its z. With
	/// power equal to powerMax and powerAngle 5, the rest offset (0, height, 0) is rotated 5
	/// degrees about z and the object is tilted by 5 times hosei degrees; with power 0 it stands
	/// upright at rest.
	/// </summary>
	private void UpdateIceCream(ShakeParam param, float hosei)
	{
		Quaternion rotation = Quaternion.AngleAxis((param.power / powerMax) * powerAngle, Vector3.forward);
		Vector3 result = rotation * (Vector3.up * param.height);
		result.z = param.shakeObj.transform.localPosition.z;
		param.shakeObj.transform.localPosition = result;

		//アイスの回転
		param.shakeObj.transform.localRotation = Quaternion.AngleAxis((param.power / powerMax) * (powerAngle * hosei), Vector3.forward);
	}

	//========================================
	/// <summary>
	/// 変動
	/// </summary>
	/// <param name="act">If set to <c>true</c> act.</param>
	//========================================
	public void ReqShake(bool act)
	{
		// Starting a shake resets the sway but keeps the used entries. Stopping skips Clear, so
		// Update can ease the objects back from wherever they are.
		if(act)
		{
			this.Clear(false);
		}
		m_ShakeFlag = act;
	}

	//========================================
	/// <summary>
	/// 使用ロック
	/// </summary>
	//========================================
	public void ApplyLock()
	{
		// Update counts this down, and IsUsable refuses every character until it is no longer
		// positive.
		m_LockTime = 2.0f;
	}

	//========================================
	// データ
	//========================================
	public class RoutineParam 
	{
		public ActionType actionType;
		public Vector3 entryPoint;
		public Vector3 actionPoint;

		// 場所の判定に利用する
		public int index;
		public int useFlag;

		public RouteParam routeParam;
	}


	//変動パラメータ
	public class ShakeParam
	{
		public GameObject shakeObj;

		/// <summary>
		/// Seconds left before this object starts to swing.
		/// </summary>
		public float	startTime;

		/// <summary>
		/// Current swing, kept between -powerMax and powerMax while shaking.
		/// </summary>
		public float	power;

		public bool		powerFlag;

		/// <summary>
		/// Rest y position, used as the arc radius in UpdateIceCream.
		/// </summary>
		public float	height;

		public float	acc;
	}
}
