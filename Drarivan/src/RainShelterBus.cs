/*
 * Runs a shelter decoration with several entry points, each tracked as one bit of m_UseMask, and
 * keeps every instance in a static list so GetRandomDecoHouse can pick one that is fixed in place
 * and has a free entry. IsUsable claims the first free entry within reach, sets its bit, raises
 * m_EnteringCount and returns sitting parameters converted with TransformPoint. Finish, given the
 * same mask, undoes both and dims the light and smoke once nobody is inside. While any bit is set,
 * Update starts coroutines that spawn rain line and drop objects. Door and lock requests are
 * counted, so each open or lock must be matched by a close or unlock.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 家
/// </summary>
public class RainShelterBus : DecopartsManager
{
	/// <summary>
	/// 休憩処理ごとのパラメータ
	/// </summary>
	[System.Serializable]
	public class Sitting : System.ICloneable
	{
		public Vector3	thresholdPoint;
		public Vector3	sitPoint;
		public Vector3	windowFromPoint;
		public Vector3	windowThresholdPoint;
		public Vector3	windowToPoint;
		public Vector3	standPoint;
		public float	standRate;
		public float 	sitStartTiming;
		public int		minViewSec = 10;
		public int		maxViewSec = 30;

		/// <summary>
		/// MemberwiseClone copies shallowly, but every field here is a value type, so the copy
		/// shares nothing with the serialized original and its points can be overwritten freely.
		/// </summary>
		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}

	/// <summary>
	/// 入る処理のパラメータ
	/// </summary>
	[System.Serializable]
	public class Entering : System.ICloneable
	{
		public Vector3	thresholdPoint;
		public Vector3	stayPoint;
		public Vector3	sitPoint;
		public int		minStaySec = 3;
		public int		maxStaySec = 5;
		public float	sitTime = 0.1f;

		public object Clone()
		{
			return this.MemberwiseClone();
		}
	}

	/// <summary>
	/// 行動一覧
	/// </summary>
	public enum ActionType
	{
		RIDE,		// 乗り物に乗る（未使用）
		SIT,		// 椅子で休憩
		ENTERING	// 家に入る
	}

	/// <summary>
	/// ルーチンパラメータ
	/// </summary>
	public class RoutineParam
	{
		public int index;
		/// <summary>
		/// Holds the single bit 1 &lt;&lt; entry index claimed in IsUsable; pass it back to Finish
		/// to release that entry.
		/// </summary>
		public int useMask;
		public Vector3 entryPoint;

		public ActionType actionType;
		public Sitting		sittingParams;
		public Entering		enteringParams;
		public float minRainDropInterval;
		public float maxRainDropInterval;
	}

    [SerializeField] private float m_ExitRoomInterval = 1f;// 雨宿りハウスから出る前に硬直させるinterval
    [SerializeField] private float m_MinRainDropInterval = 0.5f;	// 雨粒演出の最低間隔
    [SerializeField] private float m_MaxRainDropInterval = 1.5f;	// 雨粒演出の最大間隔
	/// <summary>
	/// Used twice for each drop: as the spacing between coroutine starts in Update, and as the
	/// delay inside CreateRainDrop before spawning.
	/// </summary>
	[SerializeField] private float m_RainDropInterval = 1.5f;	// 雨粒演出オブジェクトの発生間隔

	[SerializeField] private List<Vector3> m_EntryPoints = new List<Vector3>();
	[SerializeField] private GameObject m_RainLine;										// 雨粒演出の線
	[SerializeField] private List<Transform> m_RainLinePoints = new List<Transform>();	// 雨粒演出の線の座標
	[SerializeField] private GameObject m_RainDrop;										// 雨粒演出の滴
	[SerializeField] private List<Transform> m_RainDropPoints = new List<Transform>();	// 雨粒演出の滴の座標
	/// <summary>
	/// Indexed by entry point number in IsUsable, so it needs at least as many elements as
	/// m_EntryPoints.
	/// </summary>
	[SerializeField] private List<Sitting> m_SittingParam = new List<Sitting>();		// 休憩処理のパラメータ
	[SerializeField] private Entering m_EnteringParam;									// 入る処理のパラメータ

	[SerializeField] private List<GameObject> m_CloseDoorObjects = new List<GameObject>();	// ドアが閉じた時に表示するオブジェクト
	[SerializeField] private List<GameObject> m_OpenDoorObjects = new List<GameObject>();	// ドアが開いた時に表示するオブジェクト
	[SerializeField] private List<GameObject> m_LightOnObjects = new List<GameObject>();	// 灯りがついた時に表示するオブジェクト
	[SerializeField] private List<GameObject> m_LightOffObjects = new List<GameObject>();	// 灯りが消えた時に表示するオブジェクト
	[SerializeField] private List<ParticleEmitter> m_SmokeParticles = new List<ParticleEmitter>();	// 煙エフェクト
	[SerializeField] private List<GameObject> m_CloseWindowObjects = new List<GameObject>();	// 窓が閉じた時に表示するオブジェクト
	[SerializeField] private List<GameObject> m_OpenWindowObjects = new List<GameObject>();	// 窓が開いた時に表示するオブジェクト

	[SerializeField] private static int MAX_SITTING_COUNT = 5;
	[SerializeField] private static int MAX_ENTERING_COUNT = 1;
	[SerializeField] private static int MAX_RIDING_COUNT = 0;
	/// <summary>
	/// Evaluated once at static initialisation: 5 + 1 + 0 = 6.
	/// </summary>
	private static int MAX_ACTION_COUNT = MAX_SITTING_COUNT + MAX_ENTERING_COUNT + MAX_RIDING_COUNT;
	/// <summary>
	/// Shared by all instances; Awake adds to it and OnDestroy removes from it.
	/// </summary>
	private static List<RainShelterBus> decoHouses = new List<RainShelterBus>();

	// 雨粒演出
	[SerializeField] private List<exSpriteAnimation> m_RainDropAnimation = new List<exSpriteAnimation>();	// アニメーションタイル

	private int m_OpenDoorRequestCount;		// ドア開放要求数(0〜)
	private int m_EnteringCount;			// 入ってガラガラ音する数(0〜)
	private int m_LockRequestCount;			// アニメーションのロック要求数(0〜)

	/// <summary>
	/// Starts at 0, so the first CanExitRoom call succeeds once Time.time exceeds
	/// m_ExitRoomInterval.
	/// </summary>
	private float m_LastExitTime;			// 最後に退出した時刻
	private float m_NextRainDropTime;		// 次に雨粒演出を開始できる時刻

	// 使用フラグ(入口ごとのビット)
	private int m_UseMask;

	#region DecopartsManagerインターフェース実装
	/// <summary>
	/// 入口座標を返す。
	/// </summary>
	/// <returns></returns>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints.ToArray());
	}

	/// <summary>
	/// 使用中かを返す。
	/// </summary>
	/// <returns></returns>
	public override bool IsBusy()
	{
		return !(m_UseMask == 0);
	}

	/// <summary>
	/// すべての入口が使用中かを返す。
	/// </summary>
	/// <returns></returns>
	public override bool IsAllBusy()
	{
		// With 3 entry points the mask is 0b111 = 7, and all three bits must be set. With no entry
		// points the mask is 0, so the test is always true and the house counts as full.
		int allMask = (1 << m_EntryPoints.Count) - 1;
		return ((m_UseMask & allMask) == allMask);
	}

	/// <summary>
	/// 入口番号で使用中かを返す
	/// </summary>
	/// <param name="entryPointIndex"></param>
	/// <returns></returns>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return !((m_UseMask & (1 << entryPointIndex)) == 0);
	}

	/// <summary>
	/// 装飾家のアニメーションを再生中かを返す。
	/// </summary>
	/// <returns></returns>
	public override bool IsPlayingAnimation()
	{
		return ( this.IsAllBusy () );
	}

	/// <summary>
	/// 終了処理
	/// </summary>
	/// <param name="useMask"></param>
	public void Finish(int useMask)
	{
		// Clears only the given bits, so entries held by other characters stay claimed.
		m_UseMask &= ~useMask;		// 使用状況リセット
		// Decremented before SetLight and SetSmog, so the last character to leave sees a count of
		// 0 and actually turns them off.
		m_EnteringCount--;			// 入っている数減少

		// 灯りを消す
		SetLight(false);

		// 煙エフェクト停止
		SetSmog(false);

		// 住人がいなくなったら各演出を停止する
		if ( m_UseMask == 0 ) {
			// 雨粒演出停止
			StopRainDropAnimation ();
		}
	}
	#endregion DecopartsManagerインターフェース実装

	#region MonoBehaviourメソッド
	protected override void Awake()
	{
		base.Awake();

		// m_UseMask初期化
		m_UseMask = 0;

		// 入っている数を初期化
		m_EnteringCount = 0;

		// 家リストに追加する
		decoHouses.Add(this);
	}

	protected override void Update()
	{
		base.Update();

		// 住人が一人でもいる場合は雨粒演出を行う
		if ( m_UseMask > 0 && UnityEngine.Time.time >= m_NextRainDropTime ) {
			m_NextRainDropTime = UnityEngine.Time.time + m_RainDropInterval;
			// 雨粒演出作成コルーチン開始
			StartCoroutine (this.CreateRainDrop ());
		}
	}

	private void OnDestroy()
	{
		decoHouses.Remove(this);
	}
	#endregion MonoBehaviourメソッド

	/// <summary>
	/// 家を返す
	/// </summary>
	/// <returns></returns>
	public static RainShelterBus GetRandomDecoHouse()
	{
		if (decoHouses.Count == 0) return null;

		// Skips destroyed houses, houses with no object manager or not fixed in place, and houses
		// whose entries are all taken.
		RainShelterBus[] usable = decoHouses.Where(house => (house != null) && (house.objManager != null) && house.objManager.IsFixed() && !house.IsAllBusy()).ToArray();
		if (usable.Length <= 0) return null;

		// Integer Range excludes the maximum, so any index from 0 to Length - 1 can be chosen.
		return usable[UnityEngine.Random.Range(0, usable.Length)];
	}

	/// <summary>
	/// 使用できる入り口があるか
	/// </summary>
	/// <param name="chara"></param>
	/// <returns></returns>
	protected override Param IsUsable(Character chara)
	{
		// すべて入り口が使用されている場合は終了する。
		if ( this.IsAllBusy() )
		{
			return null;
		}

		// キャラと家の距離取得
		Vector3 charaLocalPosition = (chara.transform.localPosition - this.transform.localPosition);

		// 入り口数分ループ
		int entryPointsIndexMax = m_EntryPoints.Count;
		for ( int i = 0; i < entryPointsIndexMax; ++i )
		{
			// 使用中であれば次のループへ移る
			if ( this.IsBusyByEntryPoint(i) )
			{
				continue;
			}

			// 使用されていない場合は距離を調べる
			Vector3 entryPoint = RevisionTurn( m_EntryPoints[i] );
			if ( (entryPoint - charaLocalPosition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
			{
				continue;
			}

			// 使用できる入り口を見つけた。
			RoutineParam param = new RoutineParam();

			// 入口番号記録
			param.useMask = 1 << i;

			// 家の座標記録
			param.entryPoint = this.TransformPoint( m_EntryPoints[i] );

			// 雨粒演出のパラメータ記録
			param.minRainDropInterval = m_MinRainDropInterval;
			param.maxRainDropInterval = m_MaxRainDropInterval;

			// 行動内容決定
			param.actionType = ActionType.SIT;

			// 座る時のパラメータ記録
			{
				// コピーしてパラメータの初期値を上書き
				param.sittingParams = (Sitting)m_SittingParam[ i ].Clone();

				// 各座標
				param.sittingParams.thresholdPoint = this.TransformPoint( param.sittingParams.thresholdPoint );
				// Only the threshold, sit and stand points are converted; the window points stay
				// as stored.
				param.sittingParams.sitPoint = this.TransformPoint( param.sittingParams.sitPoint );
				param.sittingParams.standPoint = this.TransformPoint( param.sittingParams.standPoint );
			}

			// 使用状況を記録
			m_UseMask |= param.useMask;
			// Recorded before returning so another character cannot take this entry;
			// Finish(param.useMask) reverses both lines.
			m_EnteringCount++;

			// コントローラパラメータパッケージにして返す。
			return this.CreateParam( CharacterState.Decoparts_RainShelterBus, param);
		}

		// Reached when every free entry is farther away than the squared limit
		// ENTRY_DISTANCE_LIMIT_SQR.
		return null;
	}

	/// <summary>
	/// アニメーションしていいか
	/// </summary>
	/// <returns></returns>
	public override bool IsAnimationEnable()
	{
		// 装飾家を使用していないときはtrue、使用しているときはfalse
		return ( this.IsBusy() == false );
	}

	/// <summary>
	/// アニメーションのロックを掛けるか
	/// </summary>
	/// <returns></returns>
	public void RequestLockAnimation( bool isLock )
	{
		if ( isLock ) {
			// A count, not a flag: two locks need two unlocks before IsLockingAnimation returns
			// false.
			m_LockRequestCount++;
		}
		else {
			m_LockRequestCount--;
		}
	}

	/// <summary>
	/// ドアを開ける
	/// </summary>
	public void OpenDoor()
	{
		// 閉じているドアを非表示にする
		m_CloseDoorObjects.ForEach(o => o.SetActive(false));

		// 開いているドアを表示する
		m_OpenDoorObjects.ForEach(o => o.SetActive(true));

		// ドア開放要求数 +1
		m_OpenDoorRequestCount++;
	}

	/// <summary>
	/// ドアを閉じる
	/// </summary>
	public void CloseDoor()
	{
		// ドア開放要求数 -1
		m_OpenDoorRequestCount--;

		// ドア開放要求数 >0 なら開いたままにする
		if ( m_OpenDoorRequestCount == 0 )
		{
			// 閉じているドアを表示する
			m_CloseDoorObjects.ForEach(o => o.SetActive(true));

			// 開いているドアを非表示にする
			m_OpenDoorObjects.ForEach(o => o.SetActive(false));

		}
	}

	/// <summary>
	/// ドアを開ける・灯り・煙 リセット
	/// </summary>
	public void ResetDoor()
	{
		// Zeroes the door counter so later OpenDoor and CloseDoor pairs start balanced, and uses
		// the forced light and smoke setters, which ignore m_EnteringCount.
		m_OpenDoorRequestCount = 0;

		// 閉じているドアを表示する
		m_CloseDoorObjects.ForEach(o => o.SetActive(true));
		// 開いているドアを非表示にする
		m_OpenDoorObjects.ForEach(o => o.SetActive(false));

		// 灯りを暗くする
		this.SetLightForce(false);

		// 煙を止める
		this.SetSmogForce(false);
	}

	/// <summary>
	/// 窓を開ける
	/// </summary>
	public void OpenWindow()
	{
		// 閉じている窓を非表示にする
		m_CloseWindowObjects.ForEach(o => o.SetActive(false));

		// 開いている窓を表示する
		m_OpenWindowObjects.ForEach(o => o.SetActive(true));
	}

	/// <summary>
	/// 窓を閉じる
	/// </summary>
	public void CloseWindow()
	{
		// 閉じている窓を表示する
		m_CloseWindowObjects.ForEach(o => o.SetActive(true));

		// 開いている窓を非表示にする
		m_OpenWindowObjects.ForEach(o => o.SetActive(false));
	}

	/// <summary>
	/// 灯りを設定
	/// </summary>
	/// <param name="isEnable"></param>
	public void SetLight( bool isEnable )
	{
		// Turning on always takes effect, but turning off is skipped while m_EnteringCount is
		// above 0, so one leaver cannot darken the house for those still inside.
		if ( isEnable ) {
			// 灯りを明るくする
			m_LightOnObjects.ForEach(o => o.SetActive(true));

			// 灯りを暗くする
			m_LightOffObjects.ForEach(o => o.SetActive(false));
		}
		else if ( isEnable == false && m_EnteringCount == 0) {
			// もう入っている人がいない場合のみ処理をする

			// 灯りを明るくする
			m_LightOnObjects.ForEach(o => o.SetActive(false));

			// 灯りを暗くする
			m_LightOffObjects.ForEach(o => o.SetActive(true));
		}
	}

	/// <summary>
	/// 灯りを設定(強制)
	/// </summary>
	/// <param name="isEnable"></param>
	private void SetLightForce( bool isEnable )
	{
		// Sets both lists from the flag whatever the occupancy.
		m_LightOnObjects.ForEach (o => o.SetActive (isEnable));
		m_LightOffObjects.ForEach (o => o.SetActive (!isEnable));
	}

	/// <summary>
	/// 煙を設定
	/// </summary>
	/// <param name="isEnable"></param>
	public void SetSmog( bool isEnable )
	{
		m_SmokeParticles.ForEach (smoke => {
			// Applies the same occupancy rule as SetLight to each emitter.
			if ( isEnable ) {
				// 煙を発生させる
				smoke.emit = true;
			}
			else if ( isEnable == false && m_EnteringCount == 0) {
				// もう入っている人がいない場合のみ処理をする

				// 煙を止める
				smoke.emit = false;
			}
		});
	}

	/// <summary>
	/// 煙を設定(強制)
	/// </summary>
	/// <param name="isEnable"></param>
	private void SetSmogForce( bool isEnable )
	{
		m_SmokeParticles.ForEach (smoke => {
			smoke.emit = isEnable;
		});
	}

	/// <summary>
	/// 退出できるか
	/// </summary>
	/// <returns></returns>
	public bool	CanExitRoom(){
		// Acts as a shared gate and stamps the time on success. With an interval of 1 and a last
		// exit at 10.0, a call at 10.5 fails, while one at 11.2 succeeds and becomes the new
		// stamp.
		if ( UnityEngine.Time.time - m_LastExitTime > m_ExitRoomInterval )
		{
			m_LastExitTime = UnityEngine.Time.time;
			return true;
		}
		return false;
	}

	/// <summary>
	/// タップ演出のアニメーション
	/// </summary>
	public void PlayTapAnimation()
	{
		if ( this.IsAnimating() == false && this.IsLockingAnimation() == false )
		{
			if (this.GetComponent<Animation>().GetClip("DecopartsTap") != null)
			{
				this.GetComponent<Animation>().Play("DecopartsTap");
			}
			// Play with one argument stops other clips on the same layer, so when both clips exist
			// on one layer the second replaces the first.
			if (this.GetComponent<Animation>().GetClip("DecopartsTap2") != null)
			{
				this.GetComponent<Animation>().Play("DecopartsTap2");
			}
		}
	}

	/// <summary>
	/// 家のアニメーション
	/// </summary>
	public void PlayAnimation()
	{
		if ( this.IsAnimating() == false && this.IsLockingAnimation() == false )
		{
			// Integer Range excludes the maximum, so with 3 clips it returns 0 or 1, giving
			// DecoHouse0 or DecoHouse1; with 1 clip it returns 0.
			int playAnimation = Random.Range(0, this.GetComponent<Animation>().GetClipCount() - 1);
			this.GetComponent<Animation>().Play("DecoHouse" + playAnimation);
		}
	}

	/// <summary>
	/// 雨粒演出
	/// </summary>
	public void PlayRainDropAnimation()
	{
		if (m_RainDropAnimation != null) {
			exSpriteAnimation animationPrefab;
			foreach(exSpriteAnimation anime in m_RainDropAnimation){
				animationPrefab = anime;
				animationPrefab.gameObject.SetActive(true);
				// Each tile is activated before playing because StopRainDropAnimation deactivates
				// it.
				animationPrefab.Play(animationPrefab.defaultAnimation.name);
			}
		}
	}

	/// <summary>
	/// 雨粒演出停止
	/// </summary>
	public void StopRainDropAnimation()
	{
		if (m_RainDropAnimation != null) {
			exSpriteAnimation animationPrefab;
			foreach(exSpriteAnimation anime in m_RainDropAnimation){
				animationPrefab = anime;
				animationPrefab.Stop();
				animationPrefab.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// 雨粒演出作成
	/// </summary>
	public IEnumerator CreateRainDrop()
	{
		// 既定の時間待つ
		yield return new WaitForSeconds(m_RainDropInterval);

		// 演出座標群から表示する場所を取得
		int randomId = Random.Range(0, m_RainDropPoints.Count);

		// プレハブの生成
		GameObject rainline = Object.Instantiate(m_RainLine);
		rainline.transform.parent = this.transform;
		// The same random index places both the line and the drop, so m_RainLinePoints needs at
		// least as many elements as m_RainDropPoints.
		rainline.transform.localPosition = m_RainLinePoints[randomId].transform.localPosition;

		// プレハブの生成
		GameObject raindrop = Object.Instantiate(m_RainDrop);
		raindrop.transform.parent = this.transform;
		raindrop.transform.localPosition = m_RainDropPoints[randomId].transform.localPosition;

		// Keeps the coroutine alive until the spawned line is destroyed, which Unity's overloaded
		// equality reports as null.
		while (rainline != null) {
			yield return null;
		}
	}

	/// <summary>
	/// アニメーション中か
	/// </summary>
	/// <returns></returns>
	public bool IsAnimating()
	{
		// A destroyed component compares equal to null under Unity's equality and is treated as
		// animating, so the play methods do nothing.
		if (this == null) return true;

		Animation anim = this.GetComponent<Animation>();
		// A missing Animation also counts as animating, which blocks PlayTapAnimation and
		// PlayAnimation.
		if (anim == null) return true;

		return anim.isPlaying;
	}

	/// <summary>
	/// アニメーションのロック中か
	/// </summary>
	/// <returns></returns>
	private bool IsLockingAnimation()
	{
		return m_LockRequestCount > 0;
	}
}
