/*
 * Lets characters stand under a rain cloud decoration and drives the cloud's particle rain. Entry
 * point index i owns bit 1 << i in m_PourPointFlag. IsUsable sets that bit when a nearby character
 * claims entry i and returns a RoutineParam holding the matching pour point and timing values.
 * Finish clears the bits handed back as useMask, and every busy query reads the same flag.
 * StartParticle and SlowlyStopParticle ramp the emitters between a starting level and full rain
 * through iTween update callbacks, and they use the mirrored velocity set when the object has
 * turned.
 */
using UnityEngine;
using System.Collections.Generic;

public class CloudRain : DecopartsManager
{
	/// <summary>
	/// Handed to the character state through CreateParam; its useMask must be passed back to Finish
	/// to release the claimed entry.
	/// </summary>
	public class RoutineParam
	{
		public Vector3 entryPoint;
		public Vector3 pourPoint;
		public int useMask;
		public float minActionTime;
		public float maxActionTime;
		public int surprisePercent;
	};

	/// <summary>
	/// Entry and pour points are paired by index. IsUsable reads m_PourPoints[i] for each free
	/// entry i it accepts, so m_PourPoints needs at least as many elements as m_EntryPoints.
	/// </summary>
	[SerializeField]
	private Vector3[] m_EntryPoints;
	[SerializeField]
	private Vector3[] m_PourPoints;
	[SerializeField]
	private ParticleEmitter[] m_ParticleEmitters;
	[SerializeField]
	private CharacterState m_ChangeState = CharacterState.Decoparts_Shower;
	[SerializeField]
	private float m_MinActionTime = 5f;
	[SerializeField]
	private float m_MaxActionTime = 10f;
	[SerializeField]
	private int m_SurprisePercent = 20;
	[SerializeField]
	private float m_StartbeginTime = 0.5f;
	/// <summary>
	/// The start-level emission range: the ramp-up begins here and SlowlyStopParticle returns to
	/// it.
	/// </summary>
	[SerializeField]
	private int m_StartBeginMinEmission = 1;
	[SerializeField]
	private int m_StartBeginMaxEmission = 2;
	[SerializeField]
	private int m_MinEmission = 4;
	[SerializeField]
	private int m_MaxEmission = 8;
	[SerializeField]
	private Vector3 m_DefaultParticleVel = new Vector3(0.7f, -2, 0);
	/// <summary>
	/// One velocity per emitter. The ramp callbacks read element i for emitter i, so each list
	/// needs at least as many entries as m_ParticleEmitters. The Rev values mirror the x components
	/// for a turned object.
	/// </summary>
	[SerializeField]
	private List<Vector3> m_ParticleVels = new List<Vector3> { new Vector3(-0.8f, -2, 0), new Vector3(-0.3f, -2, 0), new Vector3(-0.7f, -2, 0), new Vector3(0.1f, -2, 0) };
	[SerializeField]
	private Vector3 m_DefaultRevParticleVel = new Vector3(-0.7f, -2, 0);
	[SerializeField]
	private List<Vector3> m_RevParticleVels = new List<Vector3> { new Vector3(0.8f, -2, 0), new Vector3(0.3f, -2, 0), new Vector3(0.7f, -2, 0), new Vector3(-0.1f, -2, 0) };

	/// <summary>
	/// Bit i is set while entry i is claimed; zero means nobody uses the cloud.
	/// </summary>
	private int m_PourPointFlag;
	private ObjectManager m_ObjManager;

	/// <summary>
	/// 次のステートで使用するパラメータをVector3配列型で返します。
	/// </summary>
	/// <returns>The entry points.</returns>
	public override Vector3[] GetEntryPoints()
	{
		return RevisionTurn(m_EntryPoints);
	}

	/// <summary>
	/// このデコパーツを使用しているかどうかを取得します。
	/// このデコパーツに出現するなんらかのキャラが、真のときに使用中。
	/// </summary>
	/// <returns>True の時、このデコパーツを使用しているキャラが存在います。</returns>
	public override bool IsBusy()
	{
		return m_PourPointFlag != 0 ? true : false;
	}

	/// <summary>
	/// このデコパーツの利用可能なエントリーポイントの、全てのエントリーポイントを使用中かどうかを取得します。
	/// </summary>
	/// <returns>True の時、このデコパーツのエントリー数一杯のキャラが、います。</returns>
	public override bool IsAllBusy()
	{
		// With three pour points, AllUsed = (1 << 3) - 1 = 7. A flag of 5 (bits 0 and 2) gives 5 &
		// 7 = 5, which is not 7, so the result is false.
		int AllUsed = (1 << m_PourPoints.Length) - 1;
		return (m_PourPointFlag & AllUsed) == AllUsed;
	}

	/// <summary>
	/// IsBusyByEntryPoint ですが、指定したエントリーポイントのみを評価します。
	/// </summary>
	/// <returns>指定したエントリーポイントのみを評価した結果。</returns>
	/// <param name="entryPointIndex">Entry point index.</param>
	public override bool IsBusyByEntryPoint(int entryPointIndex)
	{
		return (m_PourPointFlag & (1 << entryPointIndex)) != 0 ? true : false;
	}

	/// <summary>
	/// Counts set bits among the first m_EntryPoints.Length indices of m_PourPointFlag.
	/// </summary>
	public int IsBusyCount()
	{
		int count = 0;
		for (int i = 0; i < m_EntryPoints.Length; ++i) {
			if (IsBusyByEntryPoint(i)) {
				++ count;
			}
		}
		
		return count;
	}

	/// <summary>
	/// このデコパーツが表示を変更中、あるいは表示を変更する予定なのかを取得します。
	/// Effect_SetAnimation などで、要求されます。
	/// </summary>
	/// <returns>真のとき、表示を変更します。</returns>
	public override bool IsPlayingAnimation()
	{
		// Reports a display change only while every pour point is claimed.
		return this.IsAllBusy();
	}

	protected override void Awake()
	{
		base.Awake();
		
		m_PourPointFlag = 0;
		m_ObjManager = transform.GetComponent<ObjectManager>();
	}

	/// <summary>
	/// Starts every emitter at start-level emission and default velocity. It then tweens a value
	/// from 0 to 1 over m_StartbeginTime, and iTween passes each step by name to _StartParticle.
	/// </summary>
	public void StartParticle()
	{
		for (int i = 0; i < m_ParticleEmitters.Length; ++i) {
			if (m_ObjManager.HasTurned) {
				m_ParticleEmitters[i].localVelocity = m_DefaultRevParticleVel;
			} else {
				m_ParticleEmitters[i].localVelocity = m_DefaultParticleVel;
			}
			m_ParticleEmitters[i].minEmission = m_StartBeginMinEmission;
			m_ParticleEmitters[i].maxEmission = m_StartBeginMaxEmission;
			m_ParticleEmitters[i].emit = true;

			iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to",1f, "time", m_StartbeginTime, "onupdate", "_StartParticle"));
		}
	}
	
	/// <summary>
	/// Blends from the default velocity to emitter i's own velocity, and from start-level to full
	/// emission. With the defaults, value 0.5 gives maxEmission Lerp(2, 8, 0.5) = 5 and minEmission
	/// Lerp(1, 4, 0.5) = 2.5.
	/// </summary>
	private void _StartParticle(float value)
	{
		for (int i = 0; i < m_ParticleEmitters.Length; ++i) {
			if (m_ObjManager.HasTurned) {
				m_ParticleEmitters[i].localVelocity = Vector3.Lerp(m_DefaultRevParticleVel, m_RevParticleVels[i], value);
			} else {
				m_ParticleEmitters[i].localVelocity = Vector3.Lerp(m_DefaultParticleVel, m_ParticleVels[i], value);
			}
			m_ParticleEmitters[i].maxEmission = Mathf.Lerp(m_StartBeginMaxEmission, m_MaxEmission, value);
			m_ParticleEmitters[i].minEmission = Mathf.Lerp(m_StartBeginMinEmission, m_MinEmission, value);
		}
	}
	
	public void StopParticle()
	{
		// Emission keeps running while more than one entry is marked busy; with one or none, every
		// emitter stops at once.
		if (IsBusyCount() > 1) {
			return;
		}

		foreach (ParticleEmitter effect in m_ParticleEmitters) {
			effect.emit = false;
		}
	}
	
	/// <summary>
	/// Uses the same guard, but tweens back down to start level through _SlowlyStopParticle. It
	/// leaves emit switched on.
	/// </summary>
	public void SlowlyStopParticle()
	{
		if (IsBusyCount() > 1) {
			return;
		}
		
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to",1f, "time", m_StartbeginTime, "onupdate", "_SlowlyStopParticle"));
	}
	
	/// <summary>
	/// The reverse of _StartParticle: value 0 is full rain, and value 1 is the default velocity at
	/// start-level emission.
	/// </summary>
	private void _SlowlyStopParticle(float value)
	{
		for (int i = 0; i < m_ParticleEmitters.Length; ++i) {
			if (m_ObjManager.HasTurned) {
				m_ParticleEmitters[i].localVelocity = Vector3.Lerp(m_RevParticleVels[i], m_DefaultRevParticleVel, value);
			} else {
				m_ParticleEmitters[i].localVelocity = Vector3.Lerp(m_ParticleVels[i], m_DefaultParticleVel, value);
			}
			m_ParticleEmitters[i].maxEmission = Mathf.Lerp(m_MaxEmission, m_StartBeginMaxEmission, value);
			m_ParticleEmitters[i].minEmission = Mathf.Lerp(m_MinEmission, m_StartBeginMinEmission, value);
		}
	}
	
	/// <summary>
	/// Clears only the bits in useMask, so releasing one character's entry leaves the other claims
	/// in place.
	/// </summary>
	public void Finish(int useMask)
	{
		m_PourPointFlag &= ~useMask;
	}

	/// <summary>
	/// 次のキャラが出現するとき、出現位置に、登録済みのデコパーツが存在している場合に呼ばれます。
	/// 利用可能かどうかを判定します。
	/// </summary>
	/// <param name="chara">そのデコパーツに訪れるキャラクター.</param>
	protected override DecopartsManager.Param IsUsable(Character chara)
	{
		// The character's offset from the cloud, compared with each turn-corrected entry point.
		Vector3 subposition = chara.transform.localPosition - this.transform.localPosition;
		for (int i = 0; i < m_EntryPoints.Length; ++i) {
			Vector3 start = RevisionTurn(m_EntryPoints[i]);

			// This bit is both the busy test and the claim recorded in the flag.
			int mask = 1 << i;

			// 誰かがこのデコパーツを利用中かどうか判定します。
			if ((m_PourPointFlag & mask) != 0) {
				continue;
			}

			// キャラの座標とデコパーツの座標との距離を計算し、制限内かどうかを判定します。
			if ((start - subposition).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}

			// 制限内ならば、RoutineParam を作成し、デコパーツを使用状態にします。
			CloudRain.RoutineParam param = new CloudRain.RoutineParam();
			param.entryPoint = start;
			param.pourPoint = RevisionTurn(m_PourPoints[i]);
			param.useMask = mask;
			param.minActionTime = m_MinActionTime;
			param.maxActionTime = m_MaxActionTime;
			param.surprisePercent = m_SurprisePercent;

			// The claim is recorded before returning, so the next IsUsable call skips this entry.
			m_PourPointFlag |= param.useMask;
	
			return CreateParam(m_ChangeState, param);
		}
		// Null when every entry is claimed or no free entry is close enough.
		return null;
	}
}
