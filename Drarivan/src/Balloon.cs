/*
 * Runs a two-seat balloon. IsUsable gives a nearby character a free entry slot, sets that slot's
 * bit in m_Used and packs the slot's world points into a RoutineParam. The character's state then
 * joins with Assign, finds the other rider with GetPartner, leaves the partner array with Release
 * and frees its bit with Finish. LidSetDefault restores the sprite offset saved in Awake, but only
 * after every bit has been cleared.
 */
using UnityEngine;

/// <summary>
/// 2人乗りの気球: 2つの入口にそろったら一緒に乗って浮かび、降りたらかごを元の位置に戻す
/// </summary>
public class Balloon : DecopartsManager
{
	public class RoutineParam
	{
		public int index;
		public int useFlag;
		public Vector3 entryPoint;
		public Vector3 jumpPoint;
		public Vector3 ridePoint;
		public float charaOffset;
		public Animation balloonAnimation;
		public Transform balloonObjects;
	}

	public Vector3[] entryPoints;
	public Vector3[] jumpPoints;
	public Vector3[] ridePoints;
	public float charaOffset = 0f;
	public Animation balloonAnimation;
	public Transform balloonObjects;

	public float maxWaitTime = 15f;			// 相手を待つ最大時間
	public float waitActionInterval = 1f;	// 待っている間に向きを変える間隔

	protected CharacterState changeState = CharacterState.Decoparts_Balloon;
	protected CharacterState_DecopartsBase[] m_Partners;
	private int m_Used;
	private Vector2 m_DefaultOffset;

	public override Vector3[] GetEntryPoints() { return RevisionTurn(entryPoints); }
	public override bool IsBusy() { return m_Used != 0; }
	/// <summary>
	/// With two entry points, all busy means m_Used equals 3 (binary 11).
	/// </summary>
	public override bool IsAllBusy() { return m_Used == (1 << entryPoints.Length) - 1; }
	public override bool IsBusyByEntryPoint(int entryPointIndex) { return (m_Used & (1 << entryPointIndex)) != 0; }
	public override bool IsPlayingAnimation() { return IsAllBusy(); }

	protected override void Awake()
	{
		base.Awake();
		m_Partners = new CharacterState_DecopartsBase[entryPoints.Length];
		var sprite = GetComponent<exSprite>();
		if (sprite != null) {
			m_DefaultOffset = sprite.offset;
		}
	}

	protected override Param IsUsable(Character chara)
	{
		// No new rider is accepted while the float animation plays, even if a slot has freed up.
		if (IsAllBusy() || balloonAnimation.IsPlaying("BalloonAnimation")) {
			return null;
		}
		Vector3 charaPos = chara.transform.localPosition - transform.localPosition;
		for (int i = 0; i < entryPoints.Length; i++) {
			int flag = 1 << i;
			// The slot is compared in local space: the turned entry point against the character's
			// offset from the balloon.
			if ((m_Used & flag) != 0 || (RevisionTurn(entryPoints[i]) - charaPos).sqrMagnitude > ENTRY_DISTANCE_LIMIT_SQR) {
				continue;
			}
			// The bit is set at selection, so a second character checked in the same frame cannot
			// take this slot.
			m_Used |= flag;
			var param = new RoutineParam();
			param.index = i;
			param.useFlag = flag;
			param.entryPoint = TransformPoint(entryPoints[i]);
			param.jumpPoint = TransformPoint(jumpPoints[i]);
			param.ridePoint = TransformPoint(ridePoints[i]);
			param.charaOffset = charaOffset;
			param.balloonAnimation = balloonAnimation;
			param.balloonObjects = balloonObjects;
			return CreateParam(changeState, param);
		}
		return null;
	}

	public void Assign(CharacterState_Decoparts_Balloon chara, RoutineParam param)
	{
		m_Partners[param.index] = chara;
	}

	public void Release(CharacterState_Decoparts_Balloon chara, RoutineParam param)
	{
		_Release(chara, param);
	}

	protected void _Release(CharacterState_DecopartsBase chara, RoutineParam param)
	{
		// The slot is cleared only if it still holds this caller, so a late release cannot remove
		// a newer occupant.
		if (m_Partners[param.index] == chara) {
			m_Partners[param.index] = null;
		}
	}

	// もう一方の入口で待っている相手
	protected CharacterState_DecopartsBase _GetPartner(RoutineParam param)
	{
		for (int i = 0; i < m_Partners.Length; i++) {
			// This returns the first occupied slot other than the caller's own.
			if (i != param.index && m_Partners[i] != null) {
				return m_Partners[i];
			}
		}
		return null;
	}

	public CharacterState_Decoparts_Balloon GetPartner(RoutineParam param)
	{
		return _GetPartner(param) as CharacterState_Decoparts_Balloon;
	}

	public void Finish(RoutineParam param)
	{
		m_Used &= ~param.useFlag;
	}

	// 浮かんでずれたかごの表示位置を元に戻す
	public void LidSetDefault()
	{
		var sprite = GetComponent<exSprite>();
		if (sprite != null && m_Used == 0) {
			sprite.offset = m_DefaultOffset;
		}
	}
}
