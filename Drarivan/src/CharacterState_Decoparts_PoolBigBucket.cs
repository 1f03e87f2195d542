/*
 * Splits the characters at a big bucket by entry index: indices below MAX_TARGET_COUNT run
 * _Target, and the rest run _Audience with an audience spot of index minus MAX_TARGET_COUNT.
 * Targets register with the bucket and publish their progress in m_TargetState. The bucket's count
 * and its all and any state checks let each target wait for the others before the water falls.
 * They also let the audience cheer once a target reaches Falling. Every character then leaves by
 * its own exit point. OnFinished unregisters the target and frees the useMask slot, even after an
 * early stop.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 大きなバケツのプール: ターゲット(入口0～2)はバケツの下に並んで水をかぶり、観客(入口3～6)はそれを見て喜ぶ
/// </summary>
public class CharacterState_Decoparts_PoolBigBucket : CharacterState_DecopartsBase
{
	// ターゲットの進行状態(値の大小で進み具合を比べる)
	public enum TargetState {
		None = 0,
		In,
		WaitOther,
		WaitFall,
		Falling,
		Fallen,
		Out,
	}

	private const float WAIT_OTHER_TIME = 15f;	// 他のターゲットを待つ時間

	/// <summary>
	/// Public because the bucket's all and any checks compare this value across the registered
	/// targets.
	/// </summary>
	public TargetState m_TargetState = TargetState.None;

	private PoolBigBucket m_Bucket;
	private PoolBigBucket.RoutineParam m_Param;

	public CharacterState_Decoparts_PoolBigBucket(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_PoolBigBucket) {}

	public override void OnFinished()
	{
		if (m_Bucket != null && m_Param != null) {
			m_Bucket.UnregisterTarget(this);
			m_Bucket.Finish(m_Param.useMask);
		}
		base.OnFinished();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Bucket = decoparts.GetComponent<PoolBigBucket>();
		m_Param = (PoolBigBucket.RoutineParam)param_;
		playing = true;
		GotoRunningLinerNoNormalize(m_Bucket.EntryPointList[m_Param.index]);
		yield return null;
		if (m_Param.index < PoolBigBucket.MAX_TARGET_COUNT) {
			RunAsyncAndBlockedResume(_Target());
		}
		else {
			RunAsyncAndBlockedResume(_Audience());
		}
		yield return null;
		playing = false;
		GotoRunningOrWalkNoNormalizeIfAbort(m_Bucket.ExitPointList[m_Param.index]);
		yield return null;
	}

	private IEnumerator _Target()
	{
		int index = m_Param.index;
		m_TargetState = TargetState.In;
		m_Bucket.RegisterTarget(this);
		GotoRunningLinerNoNormalize(m_Bucket.InPointList[index]);
		yield return null;

		// 全員そろうまで待つ
		m_TargetState = TargetState.WaitOther;
		GotoRunningLinerNoNormalize(m_Bucket.WaitOtherPointList[index]);
		yield return null;
		float time = 0f;
		// Waits up to WAIT_OTHER_TIME seconds of frame time for the bucket to hold
		// MAX_TARGET_COUNT registered targets.
		while (m_Bucket.GetTargetCount() < PoolBigBucket.MAX_TARGET_COUNT && time < WAIT_OTHER_TIME && !RequestingAbort()) {
			time += Time.deltaTime;
			PlayLoop(CharaAnime.Wait);
			yield return null;
		}
		// If the group is still short, or an abort came, this target unregisters and plays
		// Heartbroken2. It then leaves without getting wet.
		if (m_Bucket.GetTargetCount() < PoolBigBucket.MAX_TARGET_COUNT || RequestingAbort()) {
			m_TargetState = TargetState.Out;
			m_Bucket.UnregisterTarget(this);
			PlayAnimeAsync(CharaAnime.Heartbroken2, 2, false);
			yield return null;
			yield break;
		}

		// バケツの下へ
		GotoRunningLinerNoNormalize(m_Bucket.WaitFallPointList[index]);
		yield return null;
		character.Direction = Character.DIRECTION.Front;
		PlayLoop(CharaAnime.Wait);
		m_TargetState = TargetState.WaitFall;
		// Targets arrive at different times, so each one holds here until the bucket reports every
		// target at WaitFall or later. This makes the water fall for all of them together.
		while (!m_Bucket.IsAllTargetStateOver(TargetState.WaitFall)) {
			yield return null;
		}

		// 水が落ちてくる
		m_TargetState = TargetState.Falling;
		m_Bucket.FallWaterAnimation(index);
		WaitForSecond(m_Bucket.m_TargetParams.fallingTime);
		yield return null;
		PlayAnimeAsync(CharaAnime.Splash, false);
		yield return null;
		m_TargetState = TargetState.Fallen;
		// This second sync point means the bucket is reversed only after every target has been
		// splashed.
		while (!m_Bucket.IsAllTargetStateOver(TargetState.Fallen)) {
			yield return null;
		}
		m_Bucket.ReverseAnimation(index);
		PlayAnimeAsync(CharaAnime.GladMute, 2, false);
		yield return null;
		m_Bucket.ReplenishAnimation(index);

		m_TargetState = TargetState.Out;
		GotoRunningLinerNoNormalize(m_Bucket.OutPointList[index]);
		yield return null;
		m_Bucket.UnregisterTarget(this);
	}

	private IEnumerator _Audience()
	{
		int audience = m_Param.index - PoolBigBucket.MAX_TARGET_COUNT;
		GotoRunningLinerNoNormalize(m_Bucket.AudiencePointList[audience]);
		yield return null;
		PlayLoop(CharaAnime.Wait);
		// ターゲットが水をかぶるのを見届ける
		while (m_Bucket.IsTargetExist() && !m_Bucket.IsAnyTargetStateOver(TargetState.Falling) && !RequestingAbort()) {
			SetLookDirection(m_Bucket.transform.localPosition);
			yield return null;
		}
		// Cheers only while targets remain, so if every target gave up, the audience leaves
		// without cheering.
		if (m_Bucket.IsTargetExist() && !RequestingAbort()) {
			PlayAnimeAsync(CharaAnime.Glad, Random.Range(2, 4), false);
			yield return null;
		}
	}
}
