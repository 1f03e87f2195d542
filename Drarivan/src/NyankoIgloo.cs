/*
 * Hands out the entry points of a multi-seat decoration to characters and tracks which seats are
 * taken with a bitmask, bit i standing for entry point i. IsUsable claims the first free entry
 * point close enough to the character, fills a RoutineParam from the per-index inspector arrays
 * and wraps it with CreateParam. Finish releases the bits and lowers the occupant count. SetLight
 * turns the light objects off only once that count is back to zero. When simultaneousUse is off,
 * any set bit makes the whole igloo busy.
 */
using UnityEngine;
using System.Collections.Generic;

public class NyankoIgloo : DecopartsManager
{
	#region パブリック メンバ
	#region プロパティ
	//いぐるーをいじれるかどうか
	public bool					EnableAdjustPoint
		{ get {return enableAdjustPoint;} }
	//のびのび終了時の入り口前スライドアニメのための情報
	public AdjustExitPoint		adjustExitPoint
		{ get {return m_adjustExitPoint;} }
	#endregion プロパティ
	#region インターフェース
	public override Vector3[] GetEntryPoints ()
	{
		return RevisionTurn(entryPoints);
	}
	public override bool IsBusy()
	{
		// Any claimed entry point counts as busy, whether or not simultaneous use is allowed.
		return used != 0;
	}
	public override bool IsAllBusy()
	{
		if( !simultaneousUse && used != 0 ) return true;
		// With simultaneous use, the igloo is full only when every entry bit is set; for example,
		// three entry points give the mask (1 << 3) - 1 = 7.
		if( simultaneousUse  && used == (1 << entryPoints.Length) -1 ) return true;

		return false;
	}
	public override bool IsPlayingAnimation()
	{
		if( !simultaneousUse ){
			return IsBusy();
		}else{
			return IsAllBusy();
		}
	}
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if( simultaneousUse ){
			// Tests only the bit for this entry point, so other occupied entries do not affect the
			// result.
			return ( ( 1 << entryPointIndex ) & used ) != 0;
		}else{
			return used != 0;
		}
	}
	#endregion インターフェース

	#region routine用パラメータクラス
	public class RoutineParam
	{
		public Vector3	entryPoint;
		public Vector3	actionPoint;
		public Vector3	middlePoint;
		public Vector3	exitPoint;

		public float	crawlTime;
		public float	actionTime;
		public float	situpTime;

		public float	actionStartTiming;
		
		public int		useFlag;

		public float	minSitTime;
		public float	maxSitTime;
	}
	#endregion routine用パラメータクラス
	#endregion パブリック メンバ

	#region プライベート メンバ
	protected override void Awake ()
	{
		base.Awake();
		used = 0;
		m_EnteringCount = 0;
	}
	//direct call
	public void Finish(int useFlag)
	{
		// useFlag is the bit stored in RoutineParam.useFlag, so clearing it frees that entry point
		// for IsUsable again.
		used &= ~useFlag;
		m_EnteringCount--;
		SetLight(false);
	}
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if( !simultaneousUse && used != 0 ) return null;

		// The character's offset from the igloo is compared against each entry point after
		// RevisionTurn has been applied.
		var	charaPosition = chara.transform.localPosition - transform.localPosition;
		for( int i=0; i<entryPoints.Length; i++)
		{
			var ePos	= RevisionTurn(entryPoints[i]);
			var flag	= 1 << i;
			if( ( flag & used ) != 0 ) continue;			//ビジー状態のエントリーポイントはスキップ

			// Entry points beyond the squared distance limit are skipped, so a character far from
			// every entry point gets null.
			if( ( ePos - charaPosition ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR ) continue;

			// The bit is set before the parameters are built. The parallel arrays below are read
			// at index i, so each one must be at least as long as entryPoints.
			used |= flag; //使用中フラグをたてる

			RoutineParam param = new RoutineParam();
			
			m_EnteringCount++;//入園者カウントアップ
			
			param.crawlTime			= crawlTimes[i];
			param.actionStartTiming	= sitStartTimings[i];
			param.actionTime		= sitTimes[i];
			param.situpTime			= sitTimes[i];
			param.actionPoint		= RevisionTurn(sitPoints[i]);
			param.entryPoint		= ePos;
			param.middlePoint		= RevisionTurn(middlePoints[i]);
			param.exitPoint			= RevisionTurn(exitPoints[i]);
			param.useFlag			= flag;
			param.minSitTime		= minSitTime;
			param.maxSitTime		= maxSitTime;

			// Only the first free, close-enough entry point is claimed; the loop stops here.
			return CreateParam( changeState, param );
		}
		return null;
		
	}

	public void SetLight(bool isEnable)
	{
		if( isEnable ) {
			lightOnObjects.ForEach((obj) => {obj.SetActive(true);});
		} else if ( !isEnable && m_EnteringCount == 0 ) {
			lightOnObjects.ForEach((obj) => {obj.SetActive(false);});
		}
	}

	//isEnableがfalseの時は、みんな出ていっていないといけない
	public void SetLightForce(bool isEnable)
	{
		// Skips the occupant count check, so callers must make sure the igloo is empty before
		// passing false.
		lightOnObjects.ForEach((obj) => {obj.SetActive(isEnable);});
	}
	#endregion プライベート メンバ

	#region inspecterで設定するメンバ
	[SerializeField]
	private bool						simultaneousUse;
	[SerializeField]
	private float						minSitTime		= 5;
	[SerializeField]
	private float						maxSitTime		= 10;
	[SerializeField]
	public	Vector3[]					entryPoints;
	[SerializeField]
	public	Vector3[]					middlePoints;
	[SerializeField]
	public	Vector3[]					sitPoints;
	[SerializeField]
	public	Vector3[]					exitPoints;
	[SerializeField]
	private CharacterState				changeState			= CharacterState.Decoparts_NyankoIgloo;		
	[SerializeField]
	private float[]						sitTimes;
	[SerializeField]
	private float[]						sitStartTimings;
	[SerializeField]
	private float[]						crawlTimes;
	[SerializeField]
	List<GameObject>					lightOnObjects;
	[SerializeField]
	private bool						enableAdjustPoint;

	#endregion inspecterで設定するメンバ

	#region デバック用
	[System.Serializable]
	public class AdjustExitPoint
	{ 
		public float                time	= 0;
		public float                zValue	= 0;
	}
	[SerializeField]
	private AdjustExitPoint				m_adjustExitPoint;
	#endregion デバック用

	#region 状態変数
	/// <summary>
	/// One bit per entry point index; the bitmask is reset in Awake.
	/// </summary>
	private int				used;
	private int				m_EnteringCount = 0;	
	#endregion 状態変数
}
