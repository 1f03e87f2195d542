/*
 * Runs a decoration part where characters stand at entry points under a particle shower. IsUsable
 * gives a nearby character the first free entry point, packs that slot's entry and pour points
 * into a RoutineParam, and sets the slot's bit in m_PourPointFlag. Finish clears the bit later,
 * and the busy queries read the same flag. StartParticle and SlowlyStopParticle drive the emitters
 * through iTween value tweens from 0 to 1. Their per-frame callbacks blend velocity and emission
 * between a starting trickle and a full spray, using mirrored velocities when the object has
 * turned.
 */
using UnityEngine;
using System.Collections.Generic;

public class SunFlowerShower : DecopartsManager {
  [SerializeField]
  Vector3[] m_EntryPoints;
  [SerializeField]
  Vector3[] m_PourPoints;
  [SerializeField]
  ParticleEmitter[] m_ParticleEmitters;
  /// <summary>
  /// Bit i is set while entry point i, with its pour point at the same index, is in use; IsUsable
  /// sets it and Finish clears it.
  /// </summary>
  int m_PourPointFlag;
  ObjectManager m_ObjManager;

  [SerializeField]
  CharacterState m_ChangeState = CharacterState.Decoparts_Shower;
  [SerializeField]
  float m_MinActionTime = 5.0f;
  [SerializeField]
  float m_MaxActionTime = 10.0f;
  [SerializeField]
  int m_SurprisePercent = 20;

  [SerializeField]
  float m_StartbeginTime = 0.5f;
  int m_StartBeginMinEmission = 1;
  int m_StartBeginMaxEmission = 2;

  int m_MinEmission = 4;
  int m_MaxEmission = 8;
  Vector3 m_DefaultParticleVel = new Vector3(0.7f, -2, 0);
  /// <summary>
  /// Per-emitter target velocities, indexed by emitter position, so there must be an entry for each
  /// emitter; m_RevParticleVels mirrors them in x for a turned object.
  /// </summary>
  List<Vector3> m_ParticleVels = new List<Vector3>() {
    new Vector3(-0.8f, -2, 0), new Vector3(-0.3f, -2, 0), new Vector3(-0.7f, -2, 0), new Vector3(0.1f, -2, 0), new Vector3(0.2f, -2, 0)
  };
  Vector3 m_DefaultRevParticleVel = new Vector3(-0.7f, -2, 0);
  List<Vector3> m_RevParticleVels = new List<Vector3>() {
    new Vector3(0.8f, -2, 0), new Vector3(0.3f, -2, 0), new Vector3(0.7f, -2, 0), new Vector3(-0.1f, -2, 0), new Vector3(-0.2f, -2, 0)
  };

  public class RoutineParam {
    public Vector3  entryPoint;
    public Vector3  pourPoint;
    public int      useMask;
    public float    minActionTime;
    public float    maxActionTime;
    public int      surprisePercent;
  }

  public override Vector3[] GetEntryPoints() {
    return RevisionTurn(m_EntryPoints);
  }

  public override bool IsBusy() {
    return (m_PourPointFlag != 0);
  }

  public override bool IsAllBusy() {
    // One bit per pour point, e.g. three pour points give 0b111, so the part counts as all busy
    // only when every one of those bits is set.
    int mask =  (1 << m_PourPoints.Length) - 1;
    return ((m_PourPointFlag & mask) == mask);
  }

  public override bool IsBusyByEntryPoint(int entryPointIndex) {
    return ((m_PourPointFlag & (1 << entryPointIndex)) != 0);
  }

  public override bool IsPlayingAnimation() {
    return IsAllBusy();
  }

  protected override void Awake() {
    base.Awake();
    m_PourPointFlag = 0;
    m_ObjManager = transform.GetComponent<ObjectManager>();
  }

  public void StartParticle() {
     for (int i = 0; i < m_ParticleEmitters.Length; i++) {
       if (m_ObjManager.HasTurned) {
          m_ParticleEmitters[i].localVelocity = m_DefaultRevParticleVel;
       } else {
         m_ParticleEmitters[i].localVelocity = m_DefaultParticleVel;
       }
       m_ParticleEmitters[i].minEmission  = m_StartBeginMinEmission;
       m_ParticleEmitters[i].maxEmission  = m_StartBeginMaxEmission;
       m_ParticleEmitters[i].emit  = true;

       // The tween calls _StartParticle with a value rising from 0 to 1 over m_StartbeginTime
       // seconds, growing the spray from the trickle set above.
       iTween.ValueTo(gameObject, iTween.Hash(
          "from", 0.0f,
          "to",   1.0f,
          "time",  m_StartbeginTime,
          "onupdate", "_StartParticle"));
     }
  }

  void _StartParticle(float value) {
    for (int i = 0; i < m_ParticleEmitters.Length; i++) {
      if (m_ObjManager.HasTurned) {
        m_ParticleEmitters[i].localVelocity = Vector3.Lerp(m_DefaultRevParticleVel, m_RevParticleVels[i], value);
      } else {
        m_ParticleEmitters[i].localVelocity = Vector3.Lerp(m_DefaultParticleVel, m_ParticleVels[i], value);
      }
      // At value 0.5, for example, max emission is 2 + (8 − 2)·0.5 = 5.
      m_ParticleEmitters[i].maxEmission  = Mathf.Lerp(m_StartBeginMaxEmission, m_MaxEmission, value);
      m_ParticleEmitters[i].minEmission  = Mathf.Lerp(m_StartBeginMinEmission, m_MinEmission, value);
    }
  }

  public void StopParticle() {
    foreach (var part in m_ParticleEmitters) {
      part.emit  = false;
    }
  }

  public void SlowlyStopParticle() {
    iTween.ValueTo(gameObject, iTween.Hash(
      "from", 0.0f,
      "to",   1.0f,
      "time",  m_StartbeginTime,
      "onupdate", "_SlowlyStopParticle"));
  }

  /// <summary>
  /// Reverse of _StartParticle, blending from the full spray back toward the starting trickle;
  /// emission stays on, and StopParticle is what sets emit to false.
  /// </summary>
  void _SlowlyStopParticle(float value) {
    for (int i = 0; i < m_ParticleEmitters.Length; i++) {
      if (m_ObjManager.HasTurned) {
        m_ParticleEmitters[i].localVelocity = Vector3.Lerp(m_RevParticleVels[i], m_DefaultRevParticleVel, value);
      } else {
        m_ParticleEmitters[i].localVelocity = Vector3.Lerp(m_ParticleVels[i], m_DefaultParticleVel, value);
      }
      m_ParticleEmitters[i].maxEmission  = Mathf.Lerp(m_MaxEmission, m_StartBeginMaxEmission, value);
      m_ParticleEmitters[i].minEmission  = Mathf.Lerp(m_MinEmission, m_StartBeginMinEmission, value);
    }
  }

  public void Finish(int useMask) {
    // Clears only the bits passed in, normally the useMask that IsUsable stored in its
    // RoutineParam, so other slots stay reserved.
    m_PourPointFlag &= ~useMask;
  }

  protected override Param IsUsable(Character chara) {
    // Character position relative to this part, compared against the turn-corrected entry points.
    Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
    for (int i = 0; i < m_EntryPoints.Length; i++) {
      System.Func<int, bool>         fnFlagCheck = (flag) => ((flag & m_PourPointFlag) != 0);
      var                            entryPoint  = RevisionTurn(m_EntryPoints[i]);
      int                            index       = 1 << i;
      if (fnFlagCheck(index)) {
        continue;
      }
      if ((entryPoint - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) { continue; }
      
      RoutineParam param     = new RoutineParam();
      param.entryPoint       = entryPoint;
      param.pourPoint        = RevisionTurn(m_PourPoints[i]);
      param.useMask          = index;
      param.minActionTime    = m_MinActionTime;
      param.maxActionTime    = m_MaxActionTime;
      param.surprisePercent  = m_SurprisePercent;
      // The slot is reserved before the param is returned, so a second character checked right
      // after gets a different entry point or null.
      m_PourPointFlag        |= param.useMask;
      return CreateParam(m_ChangeState, param);
    }
    return null;
  }
}
