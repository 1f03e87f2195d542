/*
 * Runs a bear pool part that characters use one per entry point, with each taken entry marked by a
 * bit in m_used. IsUsable picks the first free entry within reach, marks it, and passes the
 * character that entry's own move, jump, ready and splash points; Finish frees the bit again.
 * Awake starts m_anime, PlayKumaAnime plays m_kumaAnime on request, tapping restarts the particle
 * effects, and moving or turning the part frees every entry.
 */
using UnityEngine;

//======================================================================
/// <summary>
/// 熊の池 の内容。
/// </summary>
//======================================================================
public class IcePolar : DecopartsManager 
{
	//========================================
	// プライベートメンバ
	//========================================
	[SerializeField] SequencialAnime m_anime;
	[SerializeField] SequencialAnime m_kumaAnime;

	/// <summary>
	/// 入口の地点配列
	/// </summary>
	[SerializeField] Vector3[] m_entryPoints;
	/// <summary>
	/// Read by entry index in IsUsable, so this array and the next three need at least as many
	/// elements as m_entryPoints.
	/// </summary>
	[SerializeField] Vector3[] m_movePoints;
	[SerializeField] Vector3[] m_jumpPoints;
	[SerializeField] Vector3[] m_readyPoints;
	[SerializeField] Vector3[] m_splashPoints;
	[SerializeField] ParticleSystem[] m_particles;

	private int m_used;

	//========================================
	/// <summary>
	/// クリア 
	/// </summary>
	//========================================
	private void Clear()
	{
		m_used = 0;
	}


	//========================================
	/// <summary>
	/// 入口の位置リストを取得
	/// </summary>
	//========================================
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_entryPoints);
	}


	//========================================
	/// <summary>
	/// 起動 
	/// </summary>
	//========================================
	protected override void Awake()
	{
		base.Awake();
		if(m_anime != null)
		{
			m_anime.Play (0, true);
		}
		this.Clear();
	}

	//========================================
	/// <summary>
	/// ポジション変えた
	/// </summary>
	//========================================
	protected override void OnChangePosition()
	{
		this.Clear();
	}

	//========================================
	/// <summary>
	/// ターン変えた
	/// </summary>
	//========================================
	protected override void OnChangeTurn()
	{
		this.Clear();
	}

	//========================================
	/// <summary>
	/// タップ
	/// </summary>
	//========================================
	public override void TapAction()
	{
		base.TapAction();
		//パーティクルのプレイ
		if(m_particles != null)
		{
			foreach(ParticleSystem particle in m_particles)
			{
				// Restarts a particle that is stopped or has been playing for more than 9 seconds,
				// because && binds tighter than ||.
				if(particle.isPlaying && particle.time > 9.0f
					|| !particle.isPlaying)
				{
					particle.Play();
				}
			}
		}
	}

	public void Finish(int index)
	{
		// Frees only this entry's bit; masking with 31 keeps the shift within an int's 32 bits.
		// Nothing visual is reset here.
		m_used &= ~(1 << (index & 31));
	}

	public void PlayKumaAnime()
	{
		if(m_kumaAnime != null)
		{
			m_kumaAnime.Play (0, false);
		}
	}



	//========================================
	/// <summary>
	/// 使えるかどうか 
	/// </summary>
	//========================================
	protected override Param IsUsable( Character chara )
	{
		//======== 入口点に動かす ========
		Vector3 charaPos = chara.transform.localPosition - this.transform.localPosition;
		for( int i = 0; i < m_entryPoints.Length; i++ )
		{
			int index = i;

			Vector3 entryPoint = m_entryPoints[index];
			entryPoint = RevisionTurn(entryPoint);

			// このエリアが使用中の場合
			int flag = 1 << index;	// [0,1,2]
			if( ( flag & m_used ) != 0 ) continue;

			//  このエリアが近いかどうか
			Vector2 disVec = entryPoint - charaPos;
			float dis = ( new Vector2(
				disVec.x,
				( entryPoint - charaPos ).y
			) ).sqrMagnitude;
			// The Vector2 keeps only x and y, and 0.3 is a squared distance, so the reach is about
			// 0.55 units.
			if( dis > 0.3f ) continue;

			//======== このエリアを使用中にする ========
			m_used |= flag;
			// The bit is set before the route is built and stays set until Finish gets this index.
			RoutineParam param = new RoutineParam();
			param.index = index;
			param.entryPoint = TransformPoint(m_entryPoints[index]);
			// The route points go through TransformPoint, while the proximity test above compares
			// turn-adjusted local points.
			param.movePoint = TransformPoint(m_movePoints[index]);

			param.jumpPoint = TransformPoint(m_jumpPoints[index]);
			param.readyPoint = TransformPoint(m_readyPoints[index]);
			param.splashPoint = TransformPoint(m_splashPoints[index]);

			return this.CreateParam( CharacterState.Decoparts_BearPool, param );

		}
		return null;
	}



	//========================================
	// データ
	//========================================
	public class RoutineParam 
	{
		public Vector3 entryPoint;
		public Vector3 movePoint;
		public Vector3 jumpPoint;
		public Vector3 readyPoint;
		public Vector3 splashPoint;


		// 場所の判定に利用する
		public int index;
	}
}
