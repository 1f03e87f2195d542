/*
 * Runs a pond of floating ice that characters use one per entry point, with each taken entry
 * marked by a bit in m_used. IsUsable gives the first free entry within reach to a character and
 * passes it that entry together with the shared start, jump and end points. ReqFloatIce starts a
 * short bob on one ice piece, and Finish frees the entry. Tapping restarts the particle effects,
 * and moving or turning the part frees every entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//======================================================================
/// <summary>
/// 浮き氷の池 の内容。
/// </summary>
//======================================================================
public class IceFloatPond : DecopartsManager 
{
	//========================================
	// プライベートメンバ
	//========================================
	/// <summary>
	/// 入口の地点配列
	/// </summary>
	[SerializeField] Vector3[] m_entryPoints;
	/// <summary>
	/// Shared by every entry, unlike m_entryPoints.
	/// </summary>
	[SerializeField] Vector3 m_startPos;
	[SerializeField] Vector3[] m_jumpPoints;
	[SerializeField] Vector3 m_endPos;

	/// <summary>
	/// Indexed by entry number; ReqFloatIce and Finish ignore indices past its end.
	/// </summary>
	[SerializeField] Transform[] m_floatIce;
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
				// && binds tighter than ||, so a particle restarts when it is stopped or has been
				// playing for more than 9 seconds.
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
		// Masking with 31 keeps the shift count within the 32 bits of an int.
		m_used &= ~(1 << (index & 31));
		if(m_used == 0 && index < m_floatIce.Length)
		{
			// The ice snaps back to rest only once no entry is in use. Indices past the last
			// floating ice are ignored, as in ReqFloatIce.
			m_floatIce[index].localPosition = new Vector3(0, 0, m_floatIce[index].localPosition.z);
		}
	}

	public void ReqFloatIce(int index)
	{
		if(index >= m_floatIce.Length)
		{
			return;
		}

		StartCoroutine(OnFloatIce(index));
	}

	IEnumerator OnFloatIce(int index)
	{
		if(index >= m_floatIce.Length)
		{
			yield break;
		}

		float max = 0.5f;
		// Bobs for 0.5 seconds, and the sine goes through two full cycles as timer falls from 0.5
		// to 0. For example, at timer 0.4375 the angle is 3.5π, the sine is -1 and y is 0.05.
		for(float timer = max; timer > 0; timer -= Time.deltaTime)
		{
			float rot = Mathf.Sin(timer / max * (Mathf.PI * 4.0f));
			m_floatIce[index].localPosition = 
				new Vector3(0, rot * -0.05f, m_floatIce[index].localPosition.z);

			yield return null;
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
			// Squared distance in x and y only, so 0.3 means a reach of about 0.55 units.
			if( dis > 0.3f ) continue;

			//======== このエリアを使用中にする ========
			m_used |= flag;
			// The entry's bit stays set until Finish is called with this index.
			RoutineParam param = new RoutineParam();
			param.index = index;
			param.entryPoint = TransformPoint(m_entryPoints[index]);
			param.jumpPoints = TransformPoint(m_jumpPoints);
			param.startPos   = TransformPoint(m_startPos);
			param.endPoint = TransformPoint(m_endPos);

			return this.CreateParam( CharacterState.Decoparts_IceFloatPond, param );

		}
		return null;
	}

	//========================================
	// データ
	//========================================
	public class RoutineParam 
	{
		public Vector3 entryPoint;
		public Vector3 startPos;
		public Vector3[] jumpPoints;
		public Vector3 endPoint;

		// 場所の判定に利用する
		public int index;
	}
}
