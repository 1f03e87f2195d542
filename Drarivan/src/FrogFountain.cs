/*
 * Runs a frog fountain decoration where each entry point leads a character through a middle,
 * action and exit point, while a bit in sits marks that slot as taken. IsUsable claims the first
 * free slot within reach, filling a parameter set from the parallel point lists at the same index;
 * only slot 0 gets the splash event and sit point, and only when splashing is enabled. Finish
 * clears the slot bit again. The water, splash and fountain sprite animations are started
 * separately, and StopAnimation stops and hides only water and splash.
 */
using UnityEngine;
using System.Collections.Generic;

public class FrogFountain : DecopartsManager
{
	// 入口座標配列。
	[SerializeField] private List<Vector3> m_EntryPoints;

	// 中間地点座標配列。
	[SerializeField] private List<Vector3> m_MiddlePoints;

	// アクション位置座標
	[SerializeField] private List<Vector3> m_ActionPoints;

	// 次地点座標配列。
	[SerializeField] private List<Vector3> m_ExitPoints;

	// 着席地点座標
	[SerializeField] private Vector3 m_SitPoint;

	// アクション番号の地点を使用中かどうかを示すビット値
	int sits = 0;


	/// <summary>
	/// 泉からできる水演出のアニメーション名
	/// </summary>
	///
	private readonly string WATER_ANIM_NAME = "FrogFountain_Water";

	
	/// <summary>
	/// カエルが跳ね返った時のエフェクトのアニメーション名
	/// </summary>
	///
	private readonly string SPLASH_ANIM_NAME = "FrogFountain_Splash";

	
	/// <summary>
	/// 泉本体のアニメーション名
	/// </summary>
	///
	private readonly string FOUNTAIN_ANIM_NAME = "FrogFountain_Fountain";


	/// <summary>
	/// 泉からできる水演出のアニメーション
	/// </summary>
	///
	[SerializeField]
	private exSpriteAnimation m_WaterAnimation;

	
	/// <summary>
	/// カエルが跳ね返った時のエフェクトのアニメーション
	/// </summary>
	///
	[SerializeField]
	private exSpriteAnimation m_SplashAnimation;

	
	/// <summary>
	/// 泉本体のアニメーション
	/// </summary>
	///
	[SerializeField]
	private exSpriteAnimation m_FountainAnimation;

	/// <summary>
	/// アニメーションを変更する
	/// </summary>
	///
	[SerializeField]
	private CharacterState changeState = CharacterState.Decoparts_FrogFountain;

	
	/// <summary>
	/// デコパーツのアクターが着席時間
	/// </summary>
	///
	[SerializeField]
	private float m_SitTime = 0.8f;

	
	/// <summary>
	/// デコパーツのアクターが最小アクションインターバル
	/// </summary>
	///
	[SerializeField]
	private float m_MinActionTime = 10.0f;

	
	/// <summary>
	/// デコパーツのアクターが最大アクションインターバル
	/// </summary>
	///
	[SerializeField]
	private float m_MaxActionTime = 15.0f;

	/// <summary>
	/// デコパーツのアクターが着席タイミング
	/// </summary>
	///
	[SerializeField]
	private float m_SitStartTimiing = 0.7f;
	
	/// <summary>
	/// デコパーツのアクターが着席時間
	/// </summary>
	///
	[SerializeField]
	private float m_SideSitTime = 0.8f;

	
	/// <summary>
	/// デコパーツのアクターが着席タイミング
	/// </summary>
	///
	[SerializeField]
	private float m_SideSitStartTiming = 0.7f;


	/// <summary>
	/// カエルを弾く演出を発生させるかどうか
	/// </summary>
	///
	[SerializeField]
	private bool isSplash = true;


	/// <summary>
	/// ルーチンに必要なデータ
	/// </summary>
	public class RoutineParam
	{
		/// <summary>
		/// Positions hold points already passed through RevisionTurn in IsUsable.
		/// </summary>
		public Vector3 entryPoint;
		public Vector3 middlePoint;
		public Vector3 actionPoint;
		public Vector3 exitPoint;
		/// <summary>
		/// Set only for the splash slot; other slots leave it at Vector3.zero.
		/// </summary>
		public Vector3 sitPoint;
		public float sitTime;
		public float sitStartTiming;
		public bool splash;
		/// <summary>
		/// Single bit of the claimed slot, handed back to Finish.
		/// </summary>
		public int useMask;
		public float minActionTime;
		public float maxActionTime;
	};


	/// <summary>
	/// 入口座標配列を取得
	/// </summary>
	/// <returns></returns>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints.ToArray());
	}


	/// <summary>
	/// ビジー状態かどうか判定
	/// </summary>
	/// <returns></returns>
	public override bool IsBusy()
	{
		return this.sits != 0;
	}


	/// <summary>
	/// 全てのアクション地点で動作中か判定
	/// </summary>
	/// <returns> すべてのアクション地点で動作中なら true </returns>
	public override bool IsAllBusy()
	{
		// 全て使用されているか調べるためにすべて 1 にした ビットフラグ
		int compair_bit = (1 << this.m_ActionPoints.Count) - 1;

		// 全てのアクション地点で動作中か
		return (this.sits & compair_bit) == compair_bit;
	}


	/// <summary>
	/// 指定したアクション番号の地点で動作中かどうか
	/// </summary>
	/// <param name="entryPointIndex"> アクション番号 </param>
	/// <returns> アクション地点で動作中なら true </returns>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (this.sits & (1 << entryPointIndex)) != 0;
	}


	/// <summary>
	/// アニメーション再生中か判定
	/// </summary>
	/// <returns> アニメーション再生中なら true </returns>
	public override bool IsPlayingAnimation()
	{
		// Counts as playing when every action-point bit is set, e.g. three action points need sits
		// == 7.
		return IsAllBusy();
	}


    /// <summary>
    /// 初期化
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // Clears any slot bits so the fountain starts idle.
        this.sits = 0;
    }


	/// <summary>
	/// アニメーションを終了させる
	/// </summary>
	/// <param name="useMask"></param>
	public void Finish(int useMask)
	{
		// Only the caller's bits are cleared, so other occupants keep their slots.
		this.sits &= ~useMask;
	}


	/// <summary>
	/// ノンキャラクターを強制的にこのアニメーションにできるかどうか判定
	/// </summary>
	/// <returns> できないなら null </returns>
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		// 建物基準のキャラクター位置座標
		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;

		// The middle, action and exit lists are read at the same index, so each needs at least as
		// many entries as m_EntryPoints.
		for (int entrypoint_idx = 0; entrypoint_idx < this.m_EntryPoints.Count; entrypoint_idx++) {

			Vector3 entryPoint = this.RevisionTurn (this.m_EntryPoints [entrypoint_idx]);
			Vector3 middlePoint = this.RevisionTurn (this.m_MiddlePoints [entrypoint_idx]);
			Vector3 actionPoint = this.RevisionTurn (this.m_ActionPoints [entrypoint_idx]);
			Vector3 exitPoint = this.RevisionTurn (this.m_ExitPoints [entrypoint_idx]);
			// e.g. slot 2 gets the mask 4.
			int useMask = 1 << entrypoint_idx;

			// アクション地点で使用中なら飛ばす
			if ((this.sits & useMask) != 0) {
				continue;
			}

			// 遠すぎる
			if ((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}


			// 一つ目の地点のみ水はねイベント
			if (entrypoint_idx == 0 && this.isSplash) {

				// Integer division: with 1 action point 1/2 is 0 and slot 0 counts as centre; with
				// 3 points 3/2 is 1, so slot 0 uses the side timing and duration.
				bool isCenter = (this.m_ActionPoints.Count / 2 == entrypoint_idx);

				float sitStartTiming = !isCenter ? this.m_SideSitStartTiming : this.m_SitStartTimiing;
				float sitTime = !isCenter ? this.m_SideSitTime : this.m_SitTime;

				RoutineParam routineParams = new RoutineParam (){

					// 座標地点の補正
					entryPoint = entryPoint,
					middlePoint = middlePoint,
					actionPoint = actionPoint,
					exitPoint = exitPoint,
					sitPoint = RevisionTurn(m_SitPoint),
					sitTime = sitTime,
					sitStartTiming = sitStartTiming,
					useMask = useMask,
					splash = true,					// 水はねイベント
					minActionTime = m_MinActionTime,
					maxActionTime = m_MaxActionTime
				};


				//! 使用フラグ
				this.sits |= routineParams.useMask;

				// The slot is marked used before returning, so later calls skip it until Finish.
				return CreateParam (changeState, routineParams);


			} else { // 残りの地点は水はねイベントなし

				// Non-splash slots always use the centre sit timing and duration and leave
				// sitPoint unset.
				RoutineParam routineParams = new RoutineParam (){
					entryPoint = entryPoint,
					middlePoint = middlePoint,
					actionPoint = actionPoint,
					exitPoint = exitPoint,
					sitTime = m_SitTime,
					sitStartTiming = m_SitStartTimiing,
					useMask = useMask,
					splash = false,					// 残りの地点は水はねイベントなし
					minActionTime = m_MinActionTime,
					maxActionTime = m_MaxActionTime
				};


				//! 使用フラグ
				this.sits |= routineParams.useMask;

				return CreateParam (changeState, routineParams);
			}
		}

		// Every slot was taken or too far away.
		return null;
	}

	/// <summary>
	/// 泉の演出を開始する
	/// </summary>
	public void PlayWaterAnimation()
	{
		// Each play method does nothing when its animation reference is unset.
		if (m_WaterAnimation != null) {
			// 念のため表示しておく
			m_WaterAnimation.gameObject.SetActive(true);
			m_WaterAnimation.Play(WATER_ANIM_NAME);
		}
	}


	/// <summary>
	/// カエルが跳ね返った時の演出を開始する
	/// </summary>
	public void PlaySplashAnimation()
	{
		if (m_SplashAnimation != null) {
			// 念のため表示しておく
			m_SplashAnimation.gameObject.SetActive(true);
			m_SplashAnimation.Play(SPLASH_ANIM_NAME);
		}
	}


	/// <summary>
	/// 泉それ自体の演出を開始する
	/// </summary>
	public void PlayFountainAnimation()
	{
		if (m_FountainAnimation != null) {
			// 念のため表示しておく
			m_FountainAnimation.gameObject.SetActive(true);
			m_FountainAnimation.Play(FOUNTAIN_ANIM_NAME);
		}
	}


	/// <summary>
	/// 泉のアニメーションを停止する
	/// </summary>
	public void StopAnimation()
	{
		// The fountain animation keeps running; only water and splash are stopped and hidden.
		m_WaterAnimation.Stop();
		m_WaterAnimation.gameObject.SetActive(false);

		m_SplashAnimation.Stop();
		m_SplashAnimation.gameObject.SetActive(false);
	}


	/// <summary>
	/// スプライトアニメーションがメイン演出であるか
	/// </summary>
	/// <returns></returns>
	public bool IsPlaySpriteAnimation()
	{
		// 水発射演出が一番時間を使用するので、それでアニメーションの再生中か
		return this.m_WaterAnimation.IsPlaying(WATER_ANIM_NAME);
	}
}
