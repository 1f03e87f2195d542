/*
 * Runs a running-wheel decoration in which entry point i uses the prepared RoutineParam m_Param[i]
 * as a template. IsUsable claims the first free entry near the character as a bit in used,
 * deep-copies its template, turns or transforms the points, and fills in the bit and sit times
 * before wrapping it with CreateParam. Finish releases the bit and stops the wheel sprite
 * animation once nobody is left; PlayWheelAnimation starts that animation without restarting a
 * clip that is already playing.
 */
using System;
using UnityEngine;

/// <summary>
/// 回し車
/// </summary>
public class RunningWheel : DecopartsManager
{
	/// <summary>
	/// 回し車で行うアクション
	/// </summary>
	public enum ActionType
	{
		Run,
		Tumble,
	}

	/// <summary>
	/// 回し車で使用する通過点
	/// </summary>
	[Serializable]
	public class Route : System.ICloneable
	{
		// 地点
		public Vector3 p;
		// 通過点までの行動でターンが必要か
		public bool turn;
		// 通過点でターンするか
		public bool front;
		// ルートの終端か
		public bool end;
		/// <summary>
		/// A shallow copy is enough here because every field of Route is a value type.
		/// </summary>
		public object Clone() 
		{
			return this.MemberwiseClone ();
		}
	}

	/// <summary>
	/// ルーチン用パラメータ.
	/// </summary>
	[Serializable]
	public class RoutineParam : System.ICloneable
	{
		/// <summary>
		/// The entries in m_Param act as templates; IsUsable only ever modifies clones of them.
		/// </summary>
		public Vector3 entryPoint;
		public Vector3 exitPoint;
		public Route[] landingPoints;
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

		private static Route[] RoutesClone(Route[] routes) {
			Route[] t = new Route[routes.Length];
			for (int i = 0; i < t.Length; i++) {
				t[i] = (Route)routes[i].Clone ();
			}
			return t;
		}

		/// <summary>
		/// MemberwiseClone alone would share the landingPoints array, so it is copied route by
		/// route. Without this, _NormalizeRoutes would transform the stored template again on every
		/// use.
		/// </summary>
		public object Clone() 
		{
			RoutineParam t = (RoutineParam)this.MemberwiseClone ();
			t.landingPoints = RoutesClone (landingPoints);
			return t;
		}
	}

	[SerializeField] private bool simultaneousUse;							// trueの場合、入場地点は同時に複数を使用可能
	public Vector3[] entryPoints;											// 入場地点
	public Vector3[] exitPoints;											// 退場地点
	public Vector3[] sitPoints;												// お座り地点
	public Vector3[] divePoints;											// 飛び込み地点
	public Vector3[] sleepPoints;											// お昼寝地点
	private float[] sitTimes;												// 犬座り時間
	private float[] sitStartTimings;										// 犬座り開始タイミング
	private float diveParsent;												// 転がり率
	private float[] diveTimes;												// 転がり時間
	private float[] diveStartTimings;										// 転がり開始タイミング
	private float[] diveJumpHeight;											// 飛び跳ねる高さ
	private float[] diveAnimeSwitchTimings;									// 飛び込みアニメーション切り替え開始タイミング
	private float[] diveSitupTimes;											// 転がり後お座り時間
	private Vector3[] diveLandingOffset;									// 着地位置オフセット
	/// <summary>
	/// Indexed in parallel with entryPoints, so it needs at least as many elements.
	/// </summary>
	public RoutineParam[] m_Param;

	/// <summary>
	/// WarpAppealで使うキャラステート
	/// </summary>
	[SerializeField] private CharacterState changeState = CharacterState.Decoparts_RunningWheel;
	/// <summary>
	/// This sit range is copied into every RoutineParam; it is not serialized, so it stays 5 to 10
	/// seconds unless code changes it.
	/// </summary>
	private float minSitTime = 5.0f;
	private float maxSitTime = 10.0f;

	/// <summary>
	/// Bit mask of occupied entries, with bit i standing for entryPoints[i].
	/// </summary>
	private int used;
	[SerializeField] private ParticleSystem dustParticle;	// 滑り終わったときの土埃パーティクル

	[SerializeField] private exSpriteAnimation wheelAnimation;	// ホイールアニメーション
	[SerializeField] private string wheelAnimName;				// ホイールアニメーション名

	/// <summary>
	/// 土埃パーティクルを発生させる
	/// </summary>
	public void EmmitDustParticle()
	{
		if (dustParticle != null) {
			dustParticle.Play ();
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
	public override bool IsBusy() { 
		return used != 0;
	}

	/// <summary>
	/// 準備中状態かどうか.
	/// </summary>
	/// <returns></returns>
	public override bool IsAllBusy() { 
		// For example, with two entries and simultaneousUse on, the part is all busy only when
		// used equals 3.
		return (!simultaneousUse && used != 0) || 
		(simultaneousUse && used == ((1 << entryPoints.Length) - 1));
	}

	/// <summary>
	/// 演出中かどうか.
	/// </summary>
	/// <returns></returns>
	public override bool IsPlayingAnimation() { 
		return !simultaneousUse ? IsBusy() : IsAllBusy(); 
	}

	/// <summary>
	/// 入り口が使用中かどうか.
	/// </summary>
	/// <param name="i"></param>
	/// <returns></returns>
	public override bool IsBusyByEntryPoint(int entryPointIndex) {
		if(simultaneousUse) {
			return ((1 << entryPointIndex) & used) != 0;
		} else {
			return used != 0;
		}
	}
	
	/// <summary>
	/// Awake.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		used = 0;
		return;
	}

	/// <summary>
	/// 終了処理.
	/// </summary>
	public void Finish(int useFlag)
	{
		// The wheel sprite stops only once the last user's bit is cleared, so a remaining runner
		// keeps it turning.
		used &= ~useFlag;
		if(!IsBusy())
		{
			StopWheelAnimation();
		}
		return;
	}

	/// <summary>
	/// 利用可能か.
	/// </summary>
	/// <param name="par"></param>
	/// <returns></returns>
	protected override DecopartsManager.Param IsUsable(Character chara) 
	{
		if(!simultaneousUse && used != 0) {
			return null;
		}

		Vector3 localPos = chara.transform.localPosition - this.transform.localPosition;

		// 入場位置の先着検索
		for( int i=0; i<entryPoints.Length;i++) {
			Vector3 pos = RevisionTurn(entryPoints[i]);

			int entryMask = 1 << i;

			// 使用中ならここじゃない.
			if((entryMask & used) != 0) {
				continue;
			}

			// 入場ポイントと離れすぎていたらここじゃない
			if((pos - localPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			used |= entryMask;

			// Working on a clone leaves m_Param unchanged, so repeated uses never stack turns or
			// transforms.
			var t = (RoutineParam)m_Param [i].Clone ();
			// Entry, exit and action points are turned with RevisionTurn, route points go through
			// TransformPoint, and sleepPoint is copied as it stands.
			t.entryPoint = RevisionTurn (t.entryPoint);
			t.exitPoint = RevisionTurn (t.exitPoint);
			t.actionPoint = RevisionTurn (t.actionPoint);
			_NormalizeRoutes (t.landingPoints);
			t.useFlag = entryMask;
			t.minSitTime = minSitTime;
			t.maxSitTime = maxSitTime;

			return CreateParam(changeState, t);
		}
		return null;
	}

	/// <summary>
	/// Rewrites the points in place, so it must only be given a cloned array.
	/// </summary>
	private void _NormalizeRoutes(Route[] routes) {
		for (int i = 0; i < routes.Length; i++) {
			routes [i].p = TransformPoint (routes [i].p);
		}
	}

	public void PlayWheelAnimation(){
		// Checking IsPlaying first stops each new user from restarting the wheel clip from its
		// start.
		if (!wheelAnimation.IsPlaying(wheelAnimName))
		{
			wheelAnimation.Play(wheelAnimName);
		}
	}

	public void StopWheelAnimation(){
		wheelAnimation.Stop();
	}
}
