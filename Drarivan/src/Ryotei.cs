/*
 * Runs a restaurant decoration with a front entry and a back entry, tracked as bits in sits.
 * IsUsable gives the first free entry near the character a RoutineParam with that side's
 * turn-adjusted sit point and threshold path, together with the ProcessingFacilityManager on the
 * same object. The back seat only opens once someone is already seated. The stand counts as closed
 * while the facility is wrapping, or when no cooking has started and no items are waiting, and
 * that closed state also makes IsPlayingAnimation true. Update mirrors the fish sprites to match
 * the part's turn.
 */
using UnityEngine;

/// <summary>
/// 料亭
/// </summary>
public class Ryotei : DecopartsManager 
{
	/// <summary>
	/// ルーチン用パラメータ.
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3[] threthouldPoints;
		public Vector3 sitPoint;
		public float sitTime;
		public int useMask;
		public float minActionTime;
		public float maxActionTime;
		public ProcessingFacilityManager facility;
		public int index;
	}

	/// <summary>
	/// Index 0 uses the front sit point and thresholds; any other index uses the back ones.
	/// </summary>
	private const int FRONT_NUMBER = 0;
	private const int BACK_NUMBER = 1;

	[SerializeField]
	float sitTime = 0.8f;												// 座るアニメーション時間

	[SerializeField]
	float sideSitTime = 0.8f;												// 横から座るアニメーション時間
	[SerializeField]
	float sideSitStartTiming = 0.7f;												// 座るアニメーションが始まって足付き中型卓までくるまでの時間

	/// <summary>
	/// WarpAppealで使うキャラステート.
	/// </summary>
	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_Ryotei;

	[SerializeField] GameObject ryoteiFish;									// 料亭のお品書きにいる魚
	[SerializeField] exSprite swimingFish;									// 演出で泳いでいる魚
	[SerializeField] exSprite poseFish;										// 演出でポーズを決めている魚
	[SerializeField] Vector3[] entryPoints; 								// 入場位置
	[SerializeField] Vector3[] threshouldPointsFront; 						// しきい値(犬正面用)
	[SerializeField] Vector3[] threshouldPointsBack; 						// しきい値(犬背面用)
	[SerializeField] Vector3 sitPointFront; 								// 座る位置(犬正面用)
	[SerializeField] Vector3 sitPointBack; 								// 座る位置(犬背面用)
	/// <summary>
	/// Bit mask of occupied seats: bit 0 is the front, bit 1 the back.
	/// </summary>
	int sits;										// 座る位置
	[SerializeField] float minSitTime = 5.0f;												// 最短の座っている時間
	[SerializeField] float maxSitTime = 10.0f;												// 最長の座っている時間

	[SerializeField] bool closeRyouteiStand;

	ProcessingFacilityManager m_processingFacilityManager = null;

	public bool CloseRyouteiStand{
		get{ 
			return closeRyouteiStand;
		}
	}

	/// <summary>
	/// XOR with true flips the flag on every call.
	/// </summary>
	public void ChangeRyouteiStandFlag(){
		var app = true;

		closeRyouteiStand ^= app;
	}

	protected ProcessingFacilityManager CachedProccessingManager
	{
		get{
			if ( m_processingFacilityManager == null ) {
				// The component is looked up on this object on first use and then cached. If none
				// exists, the field stays null and later reads look it up again.
				m_processingFacilityManager =  this.GetComponent<ProcessingFacilityManager >();
			}
			return m_processingFacilityManager;
		}
	}

	/// <summary>
	/// 入場口を取得する
	/// </summary>
	/// <returns>入場口の配列</returns>
	public override Vector3[] GetEntryPoints() 
	{
		return RevisionTurn(entryPoints);
	}

	/// <summary>
	/// 使用中かどうか.
	/// </summary>
	/// <returns></returns>
	public override bool IsBusy() { return sits != 0; }

	/// <summary>
	/// 準備中状態かどうか.
	/// </summary>
	/// <returns></returns>
	public override bool IsAllBusy() { 
		// With two entries the mask is 3, so the part is all busy only when both seats are taken.
		var mask = (1 << entryPoints.Length) - 1;
		return (sits & mask) == mask;
	}

	/// <summary>
	/// 入り口が使用中かどうか.
	/// </summary>
	/// <param name="i"></param>
	/// <returns></returns>
	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		return (sits & (1 << entryPointIndex)) != 0;
	}

	/// <summary>
	/// 演出中かどうか.
	/// </summary>
	/// <returns></returns>
	public override bool IsPlayingAnimation() 
	{
		// A closed stand counts as playing even when seats are free.
		if (IsAllBusy () || IsRyouteiStandClose()) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Awake.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		sits = 0;
		return;
	}

	private void FishUpdate()
	{
		if ( ryoteiFish != null ) {
			// The sign of the x scale is set from the turn state instead of being negated, so
			// running this every frame never flips the sprite back and forth.
			var localScale = ryoteiFish.transform.localScale;
			if ( IsTurned() ) {
				localScale.x = -Mathf.Abs(localScale.x);		
			} else {
				localScale.x = Mathf.Abs(localScale.x);		
			}
			ryoteiFish.transform.localScale = localScale;
		}

		if ( swimingFish != null ) {
			var localScale = swimingFish.transform.localScale;
			if ( IsTurned() ) {
				localScale.x = -Mathf.Abs(localScale.x);		
			} else {
				localScale.x = Mathf.Abs(localScale.x);		
			}
			swimingFish.transform.localScale = localScale;
		}

		if ( poseFish != null ) {
			var localScale = poseFish.transform.localScale;
			if ( IsTurned() ) {
				localScale.x = -Mathf.Abs(localScale.x);		
			} else {
				localScale.x = Mathf.Abs(localScale.x);		
			}
			poseFish.transform.localScale = localScale;
		}
	}

	protected override void Update()
	{
		base.Update();
		FishUpdate();
	}

	/// <summary>
	/// 終了処理.
	/// </summary>
	public void Finish(int useMask)
	{
		// Only the caller's seat bit is cleared; useMask must come from that caller's
		// RoutineParam.
		sits &= ~useMask;
	}

	public int GetSits()
	{
		return sits;
	}

	/// <summary>
	/// 利用可能か.
	/// </summary>
	/// <param name="par"></param>
	/// <returns></returns>
	protected override DecopartsManager.Param IsUsable(Character chara) 
	{
		Vector3 localPos = chara.transform.localPosition - this.transform.localPosition;

		// 入場位置の先着検索
		for( int i=0; i<entryPoints.Length;i++) {
			Vector3 pos = RevisionTurn(entryPoints[i]);

			int entryMask = 1 << i;

			// 使用中ならここじゃない.
			if((entryMask & sits) != 0) {
				continue;
			}

			// 入場ポイントと離れすぎていたらここじゃない
			if((pos - localPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			// 誰もいないときは奥には入れない
			if (i == BACK_NUMBER && sits == 0) {
				continue;
			}

			// 調理が始まるか調理が終わったら料亭スタンドを閉じる
			if (CachedProccessingManager != null) {
				if (CachedProccessingManager.IsWrapping ()
				    || (CachedProccessingManager.m_CookingStartTime == 0 && CachedProccessingManager.GetWaitItemList ().Count == 0)) {
					closeRyouteiStand = true;
				}
			}

			bool isFront = i == FRONT_NUMBER;
			RoutineParam t = new RoutineParam();
			t.entryPoint = pos;
			t.sitTime = sitTime;
			t.sitPoint = RevisionTurn (isFront ? sitPointFront : sitPointBack);
			// The threshold path is turned as a whole array, matching the turned sit point.
			t.threthouldPoints = RevisionTurn (isFront ? threshouldPointsFront : threshouldPointsBack);
			t.useMask = entryMask;
			t.minActionTime = minSitTime;
			t.maxActionTime = maxSitTime;
			t.facility = CachedProccessingManager;
			t.index = i;

			// The seat bit is set just before returning, so the next caller sees the seat as
			// taken.
			sits |= t.useMask;

			return CreateParam(changeState, t);
		}
		return null;
	}

	/// <summary>
	/// Uses the same condition that IsUsable uses to close the stand, but without changing
	/// anything; it returns false when no ProcessingFacilityManager is attached.
	/// </summary>
	public bool IsRyouteiStandClose() {
		if (CachedProccessingManager != null) {
			if (CachedProccessingManager.IsWrapping ()
				|| (CachedProccessingManager.m_CookingStartTime == 0 && CachedProccessingManager.GetWaitItemList ().Count == 0)) {
				return true;
			}
		}

		return false;
	}
}
