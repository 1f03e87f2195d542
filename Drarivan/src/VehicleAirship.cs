/*
 * Runs a lifting balloon decoration that characters board through numbered entry points. IsUsable
 * claims a slot in m_enteringFlag and sends the boarding points. Each boarding character later
 * calls SetReady, which sets its bit in m_readyFlag, and the first such call starts the FlyAction
 * coroutine. FlyAction waits for the claimed slots to report ready, plays the lift animation and
 * keeps the sprite offset following the lift; Finish clears a slot's bit in both masks, and
 * ResetAll puts the balloon, shadow and sprite back to their defaults.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 飛行船用.
/// </summary>
public class VehicleAirship : DecopartsManager
{
	/// <summary>
	/// 通常氏名にまとめてパラメータが送られてくるが、飛行船は少し違う
	/// </summary>
	public class RoutineParam
	{

		public Vector3 entryPoint;      // エントリー地点
		public Vector3 jumpPoint;       // 飛び乗り地点
		public Vector3 jumpEndPoint;    // 飛び乗り終了座標
		public Vector3 waitPoint;       // 待機地点
		public float offsetY;           // 上昇/下降終了座標
		public int no;                 // エントリー番号

	}

	#region Serialize変数



	// 猫が降り立つ地点
	[SerializeField]
	protected Vector3[] m_entryPoints;

	// 飛び乗り始点
	[SerializeField]
	protected Vector3[] m_jumpPoints;

	// 飛び乗り終了地点
	[SerializeField]
	protected Vector3[] m_jumpEndPoints;

	// 故永示の待機座標
	[SerializeField]
	protected Vector3[] m_waitPoints;

	// 影.
	[SerializeField]
	protected exSprite m_shadow;


	// 気球上下移動.
	[SerializeField]
	private Animation m_liftAnimation;

	// 気球本体.
	[SerializeField]
	private Transform m_baseTrans;

	// 気球本体
	[SerializeField]
	private exSprite m_baseSprite;

	// 気球上下中のアニメ.
	[SerializeField]
	private SequencialAnime m_seqAnime;




	[SerializeField]
	protected int m_maxEnteringCount = 1;

    #endregion


    // 使用中フラグ.
    private int m_enteringFlag;

	// 飛び乗り準備が完了したか
	// True=完了
	private int m_readyFlag;

	// 演出が有効か
	private bool m_isFly;

	private bool m_isCanceled;

	// 気球アニメデフォルト位置
	private Vector3 m_balloonDefaultLocalPosition;

	// オフセット.
	private Vector2 m_baseSpriteOffset = Vector2.zero;


	// 影のデフォルトスケール.
	private readonly Vector2 m_shadowDefaultScale = new Vector2 (0.027f, 0.027f);

	// アニメインデックス.
	private static string ANIM_BALLOON_LIFT = "AirShipAnimation";
	private static string ANIM_BALLOON_LIFT_TURN = "AirShipAnimation___turn";

	#region OverrideMethod



	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( m_entryPoints );
	}


    public override bool IsBusy()
	{
		return m_enteringFlag != 0;
	}


	/// <summary>
	/// With the default m_maxEnteringCount of 1 the mask is 1, so a claim on slot 0 alone makes the
	/// balloon full; IsBusyByEntryPoint and IsPlayingAnimation both answer with this.
	/// </summary>
	public override bool IsAllBusy()
	{
		return m_enteringFlag == ( 1 << m_maxEnteringCount ) - 1;
	}


    public override bool IsBusyByEntryPoint(int i)
    {
		return IsAllBusy ();
    }


	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	#endregion


	#region パブリックメソッド



	public void Finish( int no )
	{
		// no & 31 keeps the shift count between 0 and 31.
		m_enteringFlag &= ~( 1 << ( no & 31 ) );
		m_readyFlag &= ~( 1 << ( no & 31 ) );
	}

	#endregion




	#region Coroutine



	protected override void Awake ()
	{
		base.Awake();

		m_enteringFlag = 0;
		m_readyFlag = 0;

		// The offset and position captured here are the rest state that ResetAll restores and that
		// FlyAction measures the lift against.
		m_baseSpriteOffset = m_baseSprite.offset;
		m_balloonDefaultLocalPosition = m_baseTrans.localPosition;

	}


	protected override Param IsUsable( Character chara )
	{
        if (IsAllBusy())
        {
			return null;
		}

		var offset = chara.transform.localPosition - this.transform.localPosition;
		for( int i = 0; i < m_entryPoints.Length; i++ )
		{
			// 使用中ならパス.
			if ((m_enteringFlag & (1 << i)) != 0) continue;

			var entryPoint = RevisionTurn( m_entryPoints[i] );
			// Only x and y count toward the reach test; z is ignored.
			if ( ( new Vector2( entryPoint.x, entryPoint.y ) - new Vector2( offset.x, offset.y ) ).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR )
            {
				continue;
			}

			// 使用状態へ遷移
			SetEnterFlag (i);

			var p = new RoutineParam();
			p.entryPoint 	= TransformPoint( m_entryPoints[i] );
			p.jumpPoint		= TransformPoint( m_jumpPoints[i] );
			p.jumpEndPoint	= TransformPoint( m_jumpEndPoints[i] );
			p.waitPoint		= TransformPoint( m_waitPoints[i] );

			// offsetY is the vertical gap from the balloon base to the wait point after
			// TransformPoint, e.g. wait y 3.0 and base y 1.0 give 2.0.
			p.offsetY		= p.waitPoint.y - TransformPoint( m_baseTrans.localPosition ).y;

			p.no 			= i;

			return CreateParam(CharacterState.Decoparts_VehicleAirship, p );
		}
		return null;
	}



	void SetEnterFlag( int no )
	{
		m_enteringFlag |= 1 << (no & 31);
	}



	public Vector3 GetBasePosition()
	{
		return m_baseTrans.position;
	}


	public void SetReady( int no )
	{
		// Only the first ready call of a round restarts FlyAction; stopping it by name first keeps
		// a single instance running.
		if ( m_readyFlag == 0 )
		{
            StopCoroutine("FlyAction");
			StartCoroutine( "FlyAction" );
		}
		m_readyFlag |= 1 << (no & 31);
	}


	public bool IsFlying()
	{
		return m_isFly;
	}


	public void ResetAll()
	{
		//コルーチンが止まっているので再生もとめる
		m_liftAnimation.Stop(ANIM_BALLOON_LIFT);
		m_liftAnimation.Stop(ANIM_BALLOON_LIFT_TURN);

		m_baseTrans.localPosition = m_balloonDefaultLocalPosition;
		m_shadow.scale = m_shadowDefaultScale;
		// When turned, the shadow's x scale is negated to mirror it.
		if (IsTurned())
		{
			m_shadow.scale = new Vector2(m_shadow.scale.x * -1, m_shadow.scale.y);
		}
		m_baseSprite.offset = m_baseSpriteOffset;
		m_isCanceled = true;
	}



	IEnumerator FlyAction()
	{
		// Waits at most about 10 seconds of frame time for m_readyFlag to equal m_enteringFlag,
		// then goes on even if some slots never reported ready.
		float timer = 10.0f;
		m_isFly = false;
        while (timer > 0)
        {
			if (m_readyFlag == m_enteringFlag) break;
			yield return null;
			timer -= Time.deltaTime;
		}

		// If every rider finished during the wait, the flight is abandoned.
		if ( ! IsBusy() )
		{
            yield break;
		}


		StartFly();


		if (m_seqAnime != null)
		{
			m_seqAnime.Play("Fly", true);
		}
		
		// The loop ends when the lift clip stops or every slot is released; a base raised 0.8
		// above its rest position adds 0.8 to the stored offset y.
		while (m_liftAnimation.IsPlaying(IsTurned() ? ANIM_BALLOON_LIFT_TURN : ANIM_BALLOON_LIFT) && m_enteringFlag != 0 )
        {

            m_baseSprite.offset = new Vector2 (m_baseSprite.offset.x, m_baseSpriteOffset.y + (m_baseTrans.localPosition.y - m_balloonDefaultLocalPosition.y));
			yield return null;
		}
		if (m_seqAnime != null)
		{
			m_seqAnime.Stop(true);
		}
		m_isFly = false;
	}


	void StartFly()
	{
		m_liftAnimation.Play( IsTurned() ? ANIM_BALLOON_LIFT_TURN : ANIM_BALLOON_LIFT );
		m_isFly = true;
	}
    #endregion
}
