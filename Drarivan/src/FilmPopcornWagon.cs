/*
 * Runs a popcorn wagon where characters stand at action points and watch a look point. m_UsingMask
 * holds bit i for entry i. IsUsable reserves the first free nearby entry and passes points and
 * timing through CreateParam, and Finish clears the bit. The class also drives the visuals: goods
 * animations started one by one in a coroutine, popcorn emission ramped by a curve over the action
 * time, and a fever particle at a fixed rate. Update stops all of these every frame while the
 * object is not fixed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FilmPopcornWagon : DecopartsManager
{
	public new class RoutineParam
	{
		public int index = 0;
		public int useMask;
		public Vector3 entryPoint;
		public Vector3 actionPoint;
		public Vector3 lookPoint;
		public float minActionTime;
		public float maxActionTime;
	}

	[System.Serializable]
	public class PopCornParticleSettings
	{
		public ParticleSystem m_Particle = null;
		public int m_MaxCount = default;
	}

	[System.Serializable]
	public class PopCornParticleFeverSettings	// For Event
	{
		public ParticleSystem	m_Particle	= null;
		public int				m_MaxCount	= default;
	}

	//---------------------------------------------------------
	// inspector set parameters

	[SerializeField] private List<Vector3> m_EntryPoint	= default;
	[SerializeField] private List<Vector3> m_ActionPoint = default;
	[SerializeField] private Vector3 m_LookPoint = default;
	[SerializeField] private float m_MinActionTime = default;
	[SerializeField] private float m_MaxActionTime = default;

	[SerializeField] private PopCornParticleSettings m_PopCornParticle = default;

	/// <summary>
	/// Seconds between starting one goods animation and the next.
	/// </summary>
	[SerializeField] private float m_GoodAnimationDistance = default;

	[SerializeField] private List<Animation> m_GoodsAnimation = default;

	[SerializeField] private PopCornParticleFeverSettings m_PopCornFeverParticle = default;

	//---------------------------------------------------------

	int m_UsingMask = default;

	//---------------------------------------------------------

	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn( m_EntryPoint.ToArray() );
	}

	public override bool IsBusy()
	{
		return ( m_UsingMask != 0 );
	}

	public override bool IsAllBusy()
	{
		// The mask is sized from m_ActionPoint, while IsUsable iterates m_EntryPoint, so both
		// lists need the same count.
		int maxMask = ( 1 << m_ActionPoint.Count ) - 1;
		if ( ( m_UsingMask & maxMask ) == maxMask )	return true;

		return false;
	}

	public override bool IsBusyByEntryPoint( int entryPointIndex )
	{
		return ( ( m_UsingMask & ( 1 << entryPointIndex ) ) != 0 );
	}

	public override bool IsPlayingAnimation()
	{
		return IsAllBusy();
	}

	//---------------------------------------------------------

	protected override void Awake()
	{
		base.Awake();

		m_UsingMask = 0;
	}
	protected override void Update()
	{
		base.Update();

		// 男女展示台から、置いとく展示台になった時に、吹き出しが残るので、ここで毎フレーム処理を行う。
		if ( !objManager.IsFixed() )
		{
			// StopPopCornParticle calls StopAllCoroutines, which also ends any goods stagger still
			// running.
			StopGoodsAnimation();
			StopPopCornParticle();
			StopPopCornFeverParticle();
		}
	}

	//---------------------------------------------------------

	public void Finish( int useMask )
	{
		// Clears only the given bits; the routine passes back its useMask.
		m_UsingMask &= ~useMask;
	}

	//---------------------------------------------------------

	protected override Param IsUsable( Character chara )
	{
		Vector3 local_posiiton = chara.transform.localPosition - transform.localPosition;

		for ( int i = 0; i < m_EntryPoint.Count; ++i )
		{
			Vector3 entry_point = RevisionTurn( m_EntryPoint[ i ] );

			// 他が使用中か
			int use_mask = 1 << i;
			if ( ( m_UsingMask & use_mask ) != 0 )		continue;

			// 入口に一定以上離れているか
			if ( ENTRY_DISTANCE_LIMIT_SQR < ( entry_point - local_posiiton ).sqrMagnitude )		continue;

			// ここまできたら、条件を満たしているので座りに行く
			RoutineParam routine_param = new RoutineParam();
			routine_param.index = i;
			routine_param.entryPoint = TransformPoint( m_EntryPoint[ i ] );  // 店内空間に変換
			// m_ActionPoint must be at least as long as m_EntryPoint.
			routine_param.actionPoint = TransformPoint( m_ActionPoint[ i ] );
			routine_param.lookPoint = TransformPoint( m_LookPoint );
			routine_param.minActionTime = m_MinActionTime;
			routine_param.maxActionTime = m_MaxActionTime;
			// Single bit returned to Finish when the character leaves.
			routine_param.useMask = use_mask;

			m_UsingMask |= use_mask;

			return	CreateParam( CharacterState.Decoparts_FilmPopcornWagon, routine_param );
		}

		return	null;
	}

	public void StartGoodsAnimation()
	{
		// The only thing that stops this coroutine is StopAllCoroutines in StopPopCornParticle;
		// StopGoodsAnimation halts the clips but not later starts.
		StartCoroutine( _StartGoodAnimation() );
	}

	public void StopGoodsAnimation()
	{
		m_GoodsAnimation.ForEach( o => { o.Stop(); });
	}

	// グッズを一個ずつズラして再生。
	private IEnumerator _StartGoodAnimation()
	{
		foreach ( var anim in m_GoodsAnimation )
		{
			anim.Play();

			// With 3 goods and a spacing of 0.2, the animations start at 0, 0.2 and 0.4 seconds.
			yield return new WaitForSeconds( m_GoodAnimationDistance );
		}

		yield return	null;
	}

	public void StartPopCornParticle( float actionTime )
	{
		StartCoroutine( _StartPopCornParticle( actionTime ) );
	}
	public void StopPopCornParticle()
	{
		StopAllCoroutines();

		// Stopping the ramp leaves the last rate in place, so it is set to zero here.
		m_PopCornParticle.m_Particle.emissionRate = 0.0f;
	}

	private IEnumerator _StartPopCornParticle( float actionTime )
	{
		float nowTime = 0.0f;

		// 全体の回転角度相殺するために、ここ回転。
		m_PopCornParticle.m_Particle.transform.localRotation = Quaternion.Euler( new Vector3( 270.0f, 90.0f, 0.0f ) );

		m_PopCornParticle.m_Particle.emissionRate = 0.0f;

		// 上方向から出現
		Bezier2 bezier = new Bezier2( new Vector3( 0.0f, 0.0f ), new Vector3( 0.3f, 0.0f ), new Vector3( 1.0f, 0.0f ) ); 

		// When actionTime is zero or less the loop never runs; when it ends, the rate stays at its
		// last value.
		while ( nowTime < actionTime )
		{
			// Normalized time is clamped to 0 to 1, and the rate is m_MaxCount scaled by the x of
			// the curve point.
			Vector3 pos = bezier.GetPointAtTime( Mathf.Clamp01( nowTime / actionTime ) );

			m_PopCornParticle.m_Particle.emissionRate = m_PopCornParticle.m_MaxCount * pos.x;	// pos.x == 0 ~ 1

			nowTime += Time.deltaTime;

			yield return	null;
		}
	}

	// ＝＝＝＝＝＝ここから Fever用

	public void StartPopCornFeverParticle()
	{
		// 全体の回転角度相殺するために、ここ回転。
		m_PopCornFeverParticle.m_Particle.transform.localRotation = Quaternion.Euler( new Vector3( 270.0f, 90.0f, 0.0f ) );

		// Jumps straight to the maximum with no ramp, and stays there until
		// StopPopCornFeverParticle.
		m_PopCornFeverParticle.m_Particle.emissionRate = m_PopCornFeverParticle.m_MaxCount;
	}
	public void StopPopCornFeverParticle()
	{
		m_PopCornFeverParticle.m_Particle.emissionRate = 0;
	}
}
