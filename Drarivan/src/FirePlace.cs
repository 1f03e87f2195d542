using UnityEngine;

/// <summary>
/// 暖炉・囲炉裏クラス	
/// </summary>
public class FirePlace : DecopartsManager
{
	// キャラクターの入る場所
	[SerializeField]
	private Vector3[] entryPoints;
	
	// キャラクターの座る場所
	[SerializeField]
	private Vector3[] sitPoints;
	
	// キャラクターの入っている場所
	private int sits;
	
	// キャラクターの使用状態（暖炉・囲炉裏）
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_FirePlace;
	
	// 座り行動が終わるタイミング
	[SerializeField]
	private float sideSitTime = 0.8f;
	
	// 座り行動が開始するタイミング
	[SerializeField]
	private float sideSitStartTiming = 0.7f;

	// 最低暖を取る時間
	[SerializeField]
	private float minSitTime = 5.0f;

	// 最大暖を取る時間
	[SerializeField]
	private float maxSitTime = 10.0f;

	// スリープ行動率
	[SerializeField]
	private int sleepPro = 50;

	/// <summary>
	/// 	
	/// 	入口の座標リストを取得
	/// 	
	/// </summary>
	/// <returns></returns>
	public override Vector3[] GetEntryPoints()
	{
		// Returns the entry points corrected for the current facing.
		return RevisionTurn(entryPoints);
	}
	
	/// <summary>
	/// 使用中か
	/// </summary>
	/// <returns>true(使用中) / false(未使用)</returns>
	public override bool IsBusy()
	{
		return sits != 0;
	}
	
	/// <summary>
	/// 全て使用中か
	/// </summary>
	/// <returns>true(全て使用中) / false(一部未使用)</returns>
	public override bool IsAllBusy()
	{
		// This makes one bit per sit point. With 3 sit points the mask is (1<<3)-1 = 7, that is
		// 0b111.
		int allBit = (1 << sitPoints.Length) - 1;
		
		return (sits & allBit) == allBit;
	}
	
	/// <summary>
	/// 開いている場所かどうか
	/// 全て満席かどうかで判定するが、暖炉の場合は他のギミックと同様一部開いているか判定
	/// </summary>
	/// <param name="entryPointIndex"></param>
	/// <returns></returns>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		// Bit i of sits marks seat i as taken.
		return ((sits & (1 << entryPointIndex)) != 0);
		
	}
	
	/// <summary>
	/// アニメーション中かどうか(全て埋まっているかで、)
	/// </summary>
	/// <returns></returns>
	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	/// <summary>
	/// 起動時
	/// </summary>
	protected override void Awake()
	{
		// No seat is taken at start. Seats are freed only through Finish.
		base.Awake();
		
		// 空いている場所のBitをクリアする
		sits = 0;
	}
	
	/// <summary>
	/// 使用終了
	/// </summary>
	/// <param name="useMask">使用したビットフラグ</param>
	public void Finish(int useMask)
	{
		// 終了した場所を有効とする。
		sits &= ~useMask;
	}
	
	/// <summary>
	/// ギミック使用判定
	/// </summary>
	/// <param name="chara">キャラクター</param>
	/// <returns>行動パラメータ</returns>
	protected override Param IsUsable(Character chara)
	{
		// キャラクターの座標算出
		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;

		// The loop runs over entryPoints, but sitPoints[i] uses the same index, so sitPoints must
		// be at least as long.
		for(int i = 0; i < this.entryPoints.Length; ++i)
		{
			// 入口の座標
			Vector3 entry = RevisionTurn(this.entryPoints[i]);
			
			// 使用判定のビット
			int bit = 1 << i;

			// 使用していたら駄目
			if((sits & bit) != 0)
			{
				continue;
			}

			// 入口からのベクトル
			Vector3 vec = entry - charaPos;
			
			// 近くにいなければ駄目
			if(vec.sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR)
			{
				// Unlike the fire station, an out-of-range entry is skipped and later ones are
				// still tried.
				continue;
			}
			
			// パラメータ設定
			RoutineParam param = new RoutineParam();
			param.entryPoint = entry;
			// The sit point is turn-corrected, like the entry, so the two stay aligned after the
			// piece is turned.
			param.sitPoint = RevisionTurn(this.sitPoints[i]);
			param.useMask = bit;
			param.minActionTime = this.minSitTime;
			param.maxActionTime = this.maxSitTime;
			param.sleepPro = this.sleepPro;
		
			// 使用した場所を設定
			sits |= param.useMask;
			
			// The seat bit is already set here, so the returned mask is what Finish must later
			// receive to free it.
			return CreateParam(changeState, param);
		}
		return null;
	}
	
	/// <summary>
	/// 処理	 パラメータ	
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint;		// 使用開始座標
		
		public Vector3 sitPoint;		//　使用状態での座標
		
		public int useMask;				// ビットフラグ
		
		// 暖を取る最低時間
		public float minActionTime;

		// 暖を取る最大時間
		public float maxActionTime;	
		
		// スリープの確率
		public int sleepPro;
	}
}
