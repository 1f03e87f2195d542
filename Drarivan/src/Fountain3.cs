/*
 * Manages a fountain whose entry points are claimed through the bit mask used. With
 * simultaneousUse off, the first character blocks the whole fountain until Finish clears its bit.
 * With it on, each entry is held separately, and the fountain counts as full only when every bit
 * is set, e.g. 7 for three entries. IsUsable takes the first free entry near the character and
 * packs that entry's points, action type, timings, wait range and look position into a
 * RoutineParam.
 */
using UnityEngine;

/// <summary>
/// 噴水３
/// </summary>
public class Fountain3 : DecopartsManager
{
	// 同時使用可にすると問題ありだと思うので、設定し直すのをおすすめします。
	[SerializeField]
	private bool simultaneousUse;
	
	// 噴水使用開始場所(使用全てが終わった場所)
	[SerializeField]
	public Vector3[] entryPoints;
	
	// 噴水泳ぎの開始場所(入口から中央)
	[SerializeField]
	public Vector3[] middlePoints;
	
	// 噴水個別使用場所(使用開始中使用したい場所)
	[SerializeField]
	public Vector3[] actionPoints;

	// 全ての噴水で使用する行動の種類
	[SerializeField]
	private ActionType[] ActionTypes;
	
	// 一匹が使用している時間
	[SerializeField]
	private float[] sitTimes;
	
	// 泳ぎ動作終了前に始めるタイミング
	[SerializeField]
	private float[] sitStartTimings;

	// 噴水の波紋
	[SerializeField]
	private GameObject m_Ripple;

	// 最低待つ時間
	[SerializeField]
	private float minSitTime = 5.0f;

	// 最大待つ時間
	[SerializeField]
	private float maxSitTime = 10.0f;

	/// <summary>
	/// Optional look targets per entry; any entry past the end of this array looks at
	/// TransformPoint(Vector3.zero) instead.
	/// </summary>
	[SerializeField]
	private Vector3[] lookPositions;

	// 使用中の場所(現在使用中の場所)
	int used;
	
	// 自分を変える遷移先
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_Fountain3;

	/// <summary>
	/// 	
	/// 	入口の座標リストを取得
	/// 	
	/// </summary>
	/// <returns></returns>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(entryPoints);
	}
	
	/// <summary>
	/// 使用中か
	/// </summary>
	/// <returns>true(使用中) / false(未使用)</returns>
	public override bool IsBusy()
	{
		return used != 0;
	}
	
	/// <summary>
	/// 使用中か
	/// </summary>
	/// <returns>true(全て使用中) / false(一部未使用)</returns>
	public override bool IsAllBusy()
	{
		//　使えない時
		return (simultaneousUse == false && used != 0 || 
			//　使えない時（使えるけど全ての箇所に使用フラグが入っている
			simultaneousUse == true && used == ((1 << entryPoints.Length) - 1));
	}
	
	/// <summary>
	/// アニメーション中かどうか
	/// </summary>
	/// <returns></returns>
	public override bool IsPlayingAnimation()
	{
		// Without simultaneous use, one occupant already counts as playing; with it, only a full
		// fountain does.
		return (simultaneousUse == false ? IsBusy() : IsAllBusy());
	}

	/// <summary>
	/// 開いている場所かどうか
	/// 全て満席かどうかで判定するが、噴水の場合は他のギミックと同様一部開いているか判定
	/// </summary>
	/// <param name="entryPointIndex"></param>
	/// <returns></returns>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// With simultaneous use only this entry's bit matters; otherwise any occupant makes every
		// entry busy.
		if (simultaneousUse == true)
		{
			return ((1 << entryPointIndex) & used) != 0;
		}
		return used != 0;
	}

	/// <summary>
	/// 起動時
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		// 噴水使用フラグの初期化(クリア)
		used = 0;
	}
	
	/// <summary>
	/// 使用終了
	/// </summary>
	/// <param name="useFlag">使用した場所</param>
	public void Finish(int useFlag)
	{
		// Clears just the bits in useFlag, normally the single bit handed out as
		// RoutineParam.useFlag. Once used is 0, IsBusy turns false, and without simultaneous use
		// IsUsable accepts characters again.
		used &= ~useFlag;	/* 使用済の場所 */
	}
	
	/// <summary>
	/// ギミック使用判定
	/// </summary>
	/// <param name="chara">キャラクター</param>
	/// <returns>行動パラメータ</returns>
	protected override Param IsUsable(Character chara)
	{
		// 使用済だと使えないので、全て進入不可
		if (simultaneousUse == false && used != 0)
			return null;
		
		// キャラクターの座標を調整
		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;
		
		// 入口が空いているか判定
		for (int j = 0; j < entryPoints.Length; ++j)
		{
			// 入口の座標を調整(噴水内の座標の回転を調整している)
			Vector3 entry = RevisionTurn(entryPoints[j]);
			
			int bit = 1 << j; // 急なビット演算なので、今回は、１セット分のスコープを使用して、ビットフラグを調整しやすくしてます。
			// 使用済だったらさよなら
			if ((bit & used) != 0)
				continue;
			
			// 近くにキャラクターがいなければ行動不可
			if ((entry - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				continue;
			}
			
			// 使用しているビットフラグを制御する。(このままだと、何匹ぶちこんでも行動できる。)
			used |= bit;
			
			// 実行パラメータ
			RoutineParam param = new RoutineParam();
			// middlePoints, actionPoints, ActionTypes, sitTimes and sitStartTimings are read at
			// the same index j, so each needs at least as many items as entryPoints. Only
			// lookPositions may be shorter.
			param.entryPoint = TransformPoint(entryPoints[j]);
			param.middlePoint = TransformPoint(middlePoints[j]);
			param.actionPoint = TransformPoint(actionPoints[j]);
			param.actionType = ActionTypes[j];
			param.actionTime = sitTimes[j];
			param.actionStartTiming = sitStartTimings[j];
			param.ripple = m_Ripple;
			param.useFlag = bit;
			param.minSitTime = this.minSitTime;
			param.maxSitTime = this.maxSitTime;
			if (j < lookPositions.Length)
			{
				param.lookPosition = TransformPoint(lookPositions[j]);
			}
			else
			{
				param.lookPosition = TransformPoint(Vector3.zero);
			}
			return CreateParam(changeState, param);
		}
		return null;
	}
	
	/// <summary>
	/// 処理パラメータ
	/// </summary>
	public class RoutineParam
	{
		public Vector3		entryPoint;			// 使用開始座標

		public Vector3		middlePoint;			// 使用中継座標

		public Vector3		actionPoint;			// 噴水使用の座標

		public ActionType	actionType;			//　行動の種類	
		
		public float		actionTime;			//　行動にかかる時間	

		public float		actionStartTiming;	//　行動の開始タイミング

		/// <summary>
		/// The same ripple prefab is passed for every entry.
		/// </summary>
		public GameObject	ripple;

		public int			useFlag;			// 使用フラグ

		public float		minSitTime;			// 最低待つ時間

		public float		maxSitTime;			// 最大待つ時間

		public Vector3		lookPosition;		// 見る位置
	}
	
	public enum ActionType
	{
		SitAround =0,			// 日向ぼっこ
		PlayInPool,				// 泳ぎ
		Sleep,					// 寝る
		Stand,					// 立つ
	}
}
