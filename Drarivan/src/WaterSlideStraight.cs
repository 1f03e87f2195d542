/*
 * Lets characters use a straight water slide, keeping the claimed entry points in a bit mask where
 * bit i stands for entry point i. IsUsable finds a free entry point within range of the character
 * and claims its bit. It then builds the character's parameter from a deep copy of that entry
 * point's serialized route set, with points passed through TransformPoint and the ripple prefab
 * attached. Finish clears bits again. With simultaneousUse off, a single claimed bit makes the
 * whole slide busy.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// ウォータースライダー（直線）
/// </summary>
public class WaterSlideStraight : DecopartsManager
{

	/// <summary>
	/// 動作の種類
	/// </summary>
	public enum ActionType
	{
		RUN,WALK,JUMP,SLIDE,
	}
	
	/// <summary>
	/// Route set for one entry point; m_param[i] belongs to entryPoints[i], so m_param needs at
	/// least as many entries as entryPoints.
	/// </summary>
	[Serializable]
	public class RoutineParam : ICloneable
    {
		/// <summary>
		/// 動き
		/// </summary>
    	public Route[] routes;

		/// <summary>
		/// 滑る位置
		/// </summary>
        public Route[] slide;

        public Vector3 entryPoint;
		public int useFlag;
		public float timer;

        /// <summary>
        /// Memberwise copy plus fresh Route arrays, so converting the copy in IsUsable leaves the
        /// serialized routes untouched; routes and slide must not be null. Each Route is itself a
        /// memberwise copy, so the ripple GameObject reference is shared.
        /// </summary>
        public object Clone()
        {
            RoutineParam param = (RoutineParam)this.MemberwiseClone();
            param.routes = RoutesClone(this.routes);
            param.slide = RoutesClone(this.slide);
            return param;
        }

        static Route[] RoutesClone(Route[] routes)
        {
            Route[] cloneRoutes = new Route[routes.Length];
            for (int i = 0; i < cloneRoutes.Length; i++)
            {
                cloneRoutes[i] = (Route)routes[i].Clone();
            }

            return cloneRoutes;
        }
    }

	[Serializable]
	public class Route : ICloneable
    {
    	public Vector3 p;
		public ActionType actionType;

        public float slideSpeed = 2.0f;
        public float runningSpeed = 1.0f;

		public float charaRotate;
		public float startTimer;
        public bool slidePoint;

		public bool swimGrounded;
		public bool standBy;
		public bool end;

        public GameObject ripple;

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

	public Transform effectRoot;

	/// <summary>
	/// 進入地点
	/// </summary>
	public Vector3[] entryPoints;
	
	[SerializeField]
    TapSound m_soundAction;
	
	/// <summary>
	/// 下に座るの高さ offset
	/// </summary>
	public Vector3 sitdownOffset;
	
	public Vector3 tumbleOffset;
	public Vector3 jumpOffset;
	
	public float sitdownTime;
	public float tumbleTime;
	
	/// <summary>
	/// バシャンと飛び込む時
	/// </summary>
	public float jumpSpeed = 7.2f;
	public float slideSpeed = 4.2f;
	
	public float endParsent = 30;

	public Vector3 baseOffset = new Vector3(0, 0, 0.012f);

	/// <summary>
	/// 頂上での待ち時間
	/// </summary>
	[SerializeField]
	public float waitTimeOnTop = 0.5f;
	
	[SerializeField]
	public float reverseParsent = 100;
	
	[SerializeField]
	public float slideParsent = 85;
	
	[SerializeField]
	public float jumpPath1Parsent = 2.5f;

	/// <summary>
	/// 実行可能人数の数値
	/// </summary>
	public int maxUseCount;

	/// <summary>
	/// 再生するSE
	/// </summary>
	[SerializeField]
	SoundManager.SE currentSound;
	
	/// <summary>
	/// 同時使用可能か否か
	/// </summary>
	[SerializeField]
    bool simultaneousUse;
	
	[SerializeField]
	CharacterState m_CurrentState = CharacterState.Decoparts_WaterSlideStraight;
	
	int used;
	[SerializeField]
    public RoutineParam[] m_param;

	[SerializeField]
    GameObject m_Ripple;

	public float minPlayTime = 10;
	public float maxPlayTime = 20;


	/// <summary>
	/// 使用出来ない時の待ち時間
	/// </summary>
	public float waitTime = 10;
	
	/// <summary>
	/// ランダム発動ストック
	/// </summary>
	private Stack<int> m_playIndex = new Stack<int>();


	/// <summary>
	/// 進入地点
	/// </summary>
	/// <returns></returns>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( entryPoints );
	}

	/// <summary>
	/// 使用中かどうか
	/// </summary>
	public override bool IsBusy()
	{
		return used != 0;
	}

	/// <summary>
	/// 全て使用中かどうか
	/// </summary>
	public override bool IsAllBusy()
	{
		// With simultaneous use, all busy means every entry bit is set: for three entry points
		// that is (1<<3)-1 = 7. Otherwise one user is enough.
		return simultaneousUse
			? (used == (1<<entryPoints.Length) - 1)
			: (used != 0);
	}

	/// <summary>
	/// 再生中かどうか
	/// </summary>
	public override bool IsPlayingAnimation()
	{
		return simultaneousUse
			? IsAllBusy()
			: IsBusy();
	}

	/// <summary>
	/// 現在使用中かどうか
	/// この場所で使用中か
	/// </summary>
	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		// Shift binds tighter than &, so this tests (1<<entryPointIndex) & used.
		if (simultaneousUse)
			return (1<<entryPointIndex & used) != 0;
		else
			return used != 0;
	}

	/// <summary>
	/// スタートルートキャラに待機ルーチンがあるか
	/// </summary>
	public bool CharacterStandBy(Route[] routes)
	{
		// Each pass overwrites ret, so the result is the last route's standBy, or false for an
		// empty array.
		bool ret = false;
		
		for (int index = 0; index < routes.Length; index++)
		{
			ret = routes[index].standBy;
		}
		
		return ret;
	}

	/// <summary>
	/// Sum of every route's startTimer; 0 for an empty array.
	/// </summary>
	public float GetStartTimer(Route[] routes)
	{
		float time = 0;
		for (int routineIndex = 0; routineIndex < routes.Length; ++routineIndex)
		{
			time = time + routes[routineIndex].startTimer;
		}

		return time;
	}
    
	// Use this for initialization
	protected override void Awake () {
		base.Awake();
		// Starts with no entry point claimed.
		used = 0;
	}


	/// <summary>
	/// 使用フラグを解除する
	/// </summary>
	/// <param name="pUseFlag"></param>
	public void Finish(int pUseFlag)
	{
		// pUseFlag is the mask carried in RoutineParam.useFlag; clearing bits that are already
		// clear changes nothing.
		used &= ~pUseFlag;
	}

	
	/// <summary>
	/// 現在のアクションSE
	/// </summary>
	public void PlaySE()
	{
		SoundManager instance = EL_Singleton<SoundManager>.GetInstance();
		instance.Play(currentSound, -1);
	}
	
	private void _NormalizeRoutes( Route[] routes )
	{
        for( int i = 0; i < routes.Length; i++ )
        {
            // Applied in this code only to clones made in IsUsable, so the stored m_param keeps
            // its original coordinates.
            routes[i].p = TransformPoint( routes[i].p );
        }
	}

    private void _NormalizeGo( Route[] routes )
    {
        for( int i = 0; i < routes.Length; i++ )
        {
            routes[i].ripple = m_Ripple;
        }
    }

	protected override Param IsUsable(Character chara)
	{
		// Without simultaneous use, one claimed entry point turns every other character away.
		if (!simultaneousUse && used != 0)
		{
			return null;
		}
		
		Vector3 charaP = chara.transform.localPosition - this.transform.localPosition;
		
		for( int i = 0 ; i < entryPoints.Length ; ++i )
		{
			Vector3 entryPoint = RevisionTurn( entryPoints[i] );
			
			int useFlag = (1 << i);
			if( (useFlag & used) != 0 ) continue;
			
			// Squared distance saves a square root, so the limit compared against is in squared
			// units.
			if( (entryPoint - charaP).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) continue;
			
			// The first free entry point in range wins, in array order, and its bit is claimed
			// before the parameter is built.
			used |= useFlag;
			
			RoutineParam param = (RoutineParam)m_param[i].Clone();
            _NormalizeRoutes( param.routes );
            _NormalizeRoutes( param.slide );

            _NormalizeGo( param.routes );
            _NormalizeGo( param.slide );

            // The bit travels with the parameter so Finish can release exactly this entry point.
            param.useFlag = useFlag;
			param.entryPoint = TransformPoint(entryPoints[i]);

            return CreateParam(m_CurrentState, param);
			
		}

		return null;
	}
}
