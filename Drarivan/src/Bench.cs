/*
 * Lets characters claim one of several entry points on a bench and hands each of them a sit or
 * dive routine. Each entry point index owns bit 1 << i of used. IsUsable sets the bit of the first
 * free, in-range point, and Finish clears whatever mask it is given, normally the useFlag returned
 * in the routine parameters. With simultaneousUse off, any set bit makes the whole bench busy;
 * with it on, the bench is full only when every entry point bit is set. A customerUse bench
 * accepts only Customer characters, skips the distance check and always picks the sit routine.
 */
using UnityEngine;

public class Bench : DecopartsManager {
    public void EmmitDustParticle()
    {
        if (this.dustParticle != null)
        {
            this.dustParticle.Play();
        }
    }

	public override Vector3[] GetEntryPoints(){
		return RevisionTurn(this.entryPoints);
	}
	
	
	
	// @Override
	public override bool IsBusy(){
		return (!(0 == this.used));
	}
	// @Override
	public override bool IsAllBusy(){
		// With three entry points, the full mask is (1 << 3) - 1 = 7.
		return ((!simultaneousUse && 0 != this.used) || (simultaneousUse && this.used == ((1 << entryPoints.Length) - 1)));
	}
	// @Override
	public override bool IsPlayingAnimation()
	{
		return (!simultaneousUse) ? IsBusy() : IsAllBusy();
	}
	// @Override
	public override bool IsBusyByEntryPoint(int entryPointIndex){
		if (simultaneousUse)
		{
			// In shared mode only this point's bit matters; otherwise any claim makes every point
			// busy.
			return ((1 << entryPointIndex & this.used) == 0) ? false : true;
		}
		return (0 == this.used) ? false : true;
	}	

	protected override void Awake()
	{
		base.Awake();
		this.used = 0;
	}
	
	
	/// <summary>
	/// 指定の箇所を使っていない状態にする
	/// </summary>
	public void Finish(int useFlag){
		// Bits that are not set are unaffected, and a mask of 0 changes nothing.
		this.used &= ~useFlag;
	}
	
	// @Override
	protected override Param IsUsable (Character chara)
	{
		// This writes the serialized changeState field, so every later routine from this bench
		// uses the customer wait state.
		if (this.customerUse && chara != null)
		{
			this.changeState = CharacterState.Decoparts_Customer_WaitBench;
			if (chara.GetComponent<Customer>() == null)
			{
				return null;
			}
		}
		
		if (!simultaneousUse && 0 != this.used) 
		{
			return null;
		}
		
		// 範囲チェック
		Vector3 tmp_chara_p = chara.transform.localPosition - transform.localPosition;
		
		for(int i = 0; i < entryPoints.Length; ++i){
			Vector3 tmp_entor_p = RevisionTurn(entryPoints[i]);
			
			// ベンチの使用をチェック 区別
			int tmp_useFlag = 1 << i;
			// A point that is already claimed is skipped, so the first free point in array order
			// wins.
			if(0 != (tmp_useFlag & this.used)) continue;
			// Customer benches hand out the first free point however far away the character
			// stands.
			if(!customerUse)
			{	
				// 量
				Vector3 dist = tmp_entor_p - tmp_chara_p;
				// 範囲外
				if(ENTRY_DISTANCE_LIMIT_SQR < dist.sqrMagnitude) continue;
			}
			// ビットを立てる
			used |= tmp_useFlag;

			RoutineParam param = new RoutineParam();

			bool isSit = true;
			// A zero vector, or an index past the end of the array, marks a point that has no sit
			// or dive position.
			bool canSit = i < sitPoints.Length && this.sitPoints[i] != Vector3.zero;
			bool canDive = i < divePoints.Length && this.divePoints[i] != Vector3.zero;
			bool canDiveWithSleep = this.diveWithSleepParsent != 0;
			if(canSit && canDive && !customerUse)
			{
				// Random.value lies in [0,1], so with diveParsent 0.3 the character sits about 70%
				// of the time.
				isSit = UnityEngine.Random.value >= this.diveParsent;
			}else{
				isSit = canSit;
			}

			if(isSit || customerUse)
			{
				// sitTimes supplies both actionTime and situpTime. When sleepPoints is non-empty,
				// it must cover every entry point index.
				param.actionStartTiming = this.sitStartTimings[i];
				param.actionTime = this.sitTimes[i];
				param.situpTime = this.sitTimes[i];
				param.actionPoint = RevisionTurn(this.sitPoints[i]);
				param.entryPoint = tmp_entor_p;
				param.actionType = ActionType.Sit;
				if (this.sleepPoints.Length > 0)
				{
					param.sleepPoint = RevisionTurn(this.sleepPoints[i]);
				}
			}else{
				// A second roll picks the sleeping dive; with diveWithSleepParsent 0.5, about half
				// of all dives use it. A value of 0 turns the sleeping dive off entirely.
				if(canDiveWithSleep && UnityEngine.Random.value <= this.diveWithSleepParsent)
				{
					param.actionPoint = RevisionTurn(this.diveWithSleepPoints[i]);
					param.actionType = ActionType.DiveWithSleep;
				}else{
					param.actionPoint = RevisionTurn(this.divePoints[i]);
					param.actionType = ActionType.Dive;
				}
				// Every dive array must have an entry at each index that can dive, or this
				// indexing fails.
				param.actionStartTiming = this.diveStartTimings[i];
				param.actionTime = this.diveTimes[i];
				param.situpTime = this.diveSitupTimes[i];
				param.action2StartTiming = diveAnimeSwitchTimings[i];
				param.diveJumpHeight = this.diveJumpHeight[i];
				param.entryPoint = tmp_entor_p;
				param.diveLandingOffset = this.diveLandingOffset[i];
			}
			
			
			// Finish needs this mask to release the point.
			param.useFlag = tmp_useFlag;
			
			param.minSitTime = this.minSitTime;
			param.maxSitTime = this.maxSitTime;
			
			return CreateParam(this.changeState, param);
		}
		return null;
	}


	public enum ActionType
	{
		Sit,
		Dive,
		DiveWithSleep,
	}
	
	// 演出用
	public class RoutineParam {
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public Vector3 sleepPoint;
		public ActionType actionType;
		public float actionTime;
		public float situpTime;
		public float actionStartTiming;
		public float action2StartTiming;
		public float diveJumpHeight;
		public Vector3 diveLandingOffset;
		public int useFlag;
		public float minSitTime;
		public float maxSitTime;
	}


	// 状態が変わる正確なタイミングを知りたい場合
	[SerializeField]
	bool simultaneousUse = false; // 複数同時に演出可能かフラグ
	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_Bench;
	[SerializeField] private float minSitTime = 5.0f;
	[SerializeField] private float maxSitTime = 10.0f;

	//　エントリーポイント入口
	[SerializeField]
	public Vector3[] entryPoints;
	
	//  座る位置座標
	[SerializeField]
	public Vector3[] sitPoints;
	
	// ダイブ位置
	[SerializeField]
    public Vector3[] divePoints;
    
    //寝る位置で飛び込む
    [SerializeField]
    public Vector3[] diveWithSleepPoints;
    
	// 横になる位置座標
	[SerializeField]
	public Vector3[] sleepPoints;

    //　座る時間
    [SerializeField]
    float[] sitTimes;

    // 座り動作開始　タイミング	
	[SerializeField]
	float[] sitStartTimings;
	
	/// <summary>
	/// A probability from 0 to 1, compared against Random.value in IsUsable.
	/// </summary>
	[SerializeField]
	float diveParsent; //ダイブする確率
	
	[SerializeField]
	float diveWithSleepParsent; //寝ながらダイブする確率
	
	[SerializeField]
	float[] diveTimes;  //ダイブしている時間

	// ダイブ動作開始タイミング
	[SerializeField]
	float[] diveStartTimings;

	// Y軸オフセット	ジャンプの弾みをつける時はＹ軸旋回を使ってね。
	[SerializeField]
	float[] diveJumpHeight;

	// ダイブ中における２アニメ目の切り替える位置　狭い＊アニメの秒数　で指定
	[SerializeField]
	float[] diveAnimeSwitchTimings;

	// ダイブした後起き上がって普通に座るときまで
	[SerializeField]
	float[] diveSitupTimes;

	// ダイブ時着地オフセット
	[SerializeField]
	Vector3[] diveLandingOffset;
	
	[SerializeField]
	Vector3[] diveWithSleepLandingOffset;
	
	[SerializeField]
	bool customerUse; //客用にするかどうかのフラグ
    /// <summary>
    /// 猫用（フラグ管理）
    /// </summary>
	int used;
	
	[SerializeField]
	ParticleSystem dustParticle;
}
