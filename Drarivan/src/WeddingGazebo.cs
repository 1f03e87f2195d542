/*
 * Lets characters sit on or dive into the gazebo, and pops hearts once every seat is filled. The
 * used bitmask holds one bit per entry point; with simultaneousUse false, any set bit makes the
 * whole gazebo busy. IsUsable claims a bit and chooses a sit or dive action, taking its timings
 * from the per-index arrays. Finish frees the bit and lowers sitCount. CountUpSitCount raises
 * sitCount, and when it reaches the number of entry points, _PopHeart repeats the first heart
 * animation until a Finish call drops the count below that.
 */
using UnityEngine;
using System.Collections;

public class WeddingGazebo : DecopartsManager
{
	public enum ActionType
	{
		Sit,
		Dive,
	}
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 actionPoint;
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

	[SerializeField] private bool simultaneousUse;			// true:複数人利用可 , false:1人しか利用不可
	[SerializeField] public Vector3[] entryPoints;			// 進入点
	[SerializeField] public Vector3[] sitPoints;			// 座る(or座る前ジャンプの)位置
	[SerializeField] public Vector3[] divePoints;			// 1段目から飛び込む時の飛び込む前の位置
	[SerializeField] private float[] sitTimes;				// 座る時間
	[SerializeField] private float[] sitStartTimings;		// 座る開始位置
	[SerializeField] private float diveParsent;				// どちらの座り方になるか

	[SerializeField] private float[] diveTimes;				// 飛ぶ時間
	[SerializeField] private float[] diveStartTimings;		// 飛ぶ開始位置
	[SerializeField] private float[] diveJumpHeight;	// ジャンプの高さ
	[SerializeField] private float[] diveAnimeSwitchTimings;		// アニメーションを切り替えるタイミング
	[SerializeField] private float[] diveSitupTimes;		// 起き上がる時間
	[SerializeField] private Vector3[] diveLandingOffset;		// 着地地点のオフセット

	private int used;	// 利用しているかどうか

	[SerializeField] private ParticleSystem dustParticle;	// ダストパーティクル
	[SerializeField] private Animation[] heartAnimes;		// ハートのアニメーション

	[SerializeField] private float minSitTime = 5f;
	[SerializeField] private float maxSitTime = 10f;

	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_WeddingGazebo;

	public void EmmitDustParticle()
	{
		if(dustParticle != null)
		{
			dustParticle.Play();
		}
	}

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}

	public override bool IsBusy()
	{
		return (used != 0);
	}

	public override bool IsAllBusy()
	{
		// With single use, it is busy as soon as any bit is set; with shared use, only when every
		// entry bit is set, so 3 entries need used == 7.
		return ((!simultaneousUse && used != 0) || (simultaneousUse && used == ((1 << entryPoints.Length) - 1)));
	}

	public override bool IsPlayingAnimation()
	{
		return !simultaneousUse ? IsBusy() : IsAllBusy();
	}

	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		if(simultaneousUse)
		{
			return ((1 << entryPointIndex & used) != 0);
		}
		return (used != 0);		// 複数人利用不可＝どこか一つの進入点が使われている場合は、全部の進入点が使われてることになります
	}

	protected override void Awake()
	{
		base.Awake();
		used = 0;
	}

	public void Finish(int useFlag)
	{
		used &= ~useFlag;
		sitCount--;
	}

	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		if(!simultaneousUse && used != 0)
		{
			return null;
		}

		Vector3 diff = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; ++i)
		{
			Vector3 entryPoint = RevisionTurn(entryPoints[i]);
			int useFlag = 1 << i;

			if ((useFlag & used) != 0)
			{
				continue;
			}

			if ((entryPoint - diff).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}

			// The bit is set before the action is chosen, and every sit or dive array read below
			// must reach index i.
			used |= (useFlag);

			var param = new RoutineParam();

			// 座る座り方
			bool sitFlag = true;
			// A zero vector marks an index with no sit or dive position, and an array too short
			// for i counts as absent too.
			bool sitAvailable = (i < sitPoints.Length && sitPoints[i] != Vector3.zero);
			bool diveAvailable = (i < divePoints.Length && divePoints[i] != Vector3.zero);

			if(sitAvailable && diveAvailable == true)
			{
				// Random.value lies in 0..1, so a diveParsent of 0.3 picks sitting about 70% of
				// the time and diving about 30%.
				sitFlag = (diveParsent <= Random.value);
			}
			else
			{
				sitFlag = sitAvailable;		// 座る場所が設定されていないなら、飛び込むしかない
			}


			if(sitFlag == true)
			{
				param.actionStartTiming = sitStartTimings[i];
				param.actionTime = sitTimes[i];
				// Sitting uses the same sitTimes entry for both the action time and the stand-up
				// time.
				param.situpTime = sitTimes[i];
				param.actionPoint = RevisionTurn(sitPoints[i]);
				param.entryPoint = entryPoint;
				param.actionType = ActionType.Sit;
			}
			else
			{
				param.actionStartTiming = diveStartTimings[i];
				param.actionTime = diveTimes[i];
				param.actionPoint = RevisionTurn(divePoints[i]);
				param.situpTime = diveSitupTimes[i];
				// Diving also carries the jump height, the landing offset and the moment the
				// animation switches, all taken from index i.
				param.action2StartTiming = diveAnimeSwitchTimings[i];	// ジャンプアニメと着地アニメを切り替えるタイミングを放り込む
				param.diveJumpHeight = diveJumpHeight[i];		// ジャンプの高さ
				param.diveLandingOffset = diveLandingOffset[i];
				param.entryPoint = entryPoint;
				param.actionType = ActionType.Dive;
			}

			param.useFlag = useFlag;
			param.minSitTime = minSitTime;
			param.maxSitTime = maxSitTime;

			return CreateParam(changeState,param);		
		}
		
		return null;
	}


	public void RequestHeartAnimation(int index) {
		if (heartAnimes[index].isPlaying) {
			heartAnimes[index].Stop();
		}
		heartAnimes[index].Play();
	}

	private int sitCount = 0;
	public void CountUpSitCount() {
		sitCount++;
		// 全員座っていたら
		if( sitCount >= entryPoints.Length ){
			StartCoroutine(_PopHeart());
		}
	}

	private bool isCoroutine = false;

	private IEnumerator _PopHeart(){
		float diffTime = 0.0f;
		// The length of heart 0's clip sets the interval, so the animation is retriggered about
		// once per clip.
		float waitTime = heartAnimes[0].clip.length;
		// Ends once a Finish call lowers sitCount below the number of entry points.
		while( sitCount >= entryPoints.Length ){
			diffTime += Time.deltaTime;
			if( diffTime >= waitTime ){
				diffTime = 0;
				RequestHeartAnimation(0);
			}
			yield return null;
		}
	}

}
