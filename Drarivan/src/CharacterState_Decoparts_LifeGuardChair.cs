/*
 * Plays a visitor using the lifeguard chair. It moves to the entry point and jumps to a spot 0.4
 * above the seat. There it settles facing away from the entry, sometimes glances right and left,
 * then lowers onto the seat, waits a random time, stands up and jumps back to the entry. One timer
 * t spans both settling loops. OnFinished restores the shadow and hands useFlag back to the chair.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_LifeGuardChair : CharacterState_DecopartsBase
{
	private LifeGuardChair.RoutineParam m_Param;
	private LifeGuardChair m_Decoparts;
		
	public CharacterState_Decoparts_LifeGuardChair(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_LifeGuardChair)
	{
	}
	public override void OnFinished()
	{
		RestoreShadow();
		
		base.OnFinished();

		if(decoparts != null && m_Param != null)
			{
			((LifeGuardChair)decoparts).Finish(m_Param.useFlag);

			}
	}
	// 移動処理
	protected override IEnumerator OnDecopartsMoving()
		{
		RestoreShadow();
		
		if(decoparts != null)
			{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
				
			}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());

		yield return null;
		}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
		{
		m_Param = (LifeGuardChair.RoutineParam)param_;
		m_Decoparts = decoparts.GetComponent<LifeGuardChair>();
		
		Vector3 fromPosition = m_Param.entryPoint;
		Vector3 toPosition = m_Param.actionPoint;
		
		KeepGotoNoNormalize(fromPosition);
		
		yield return null;
		
		float t = 0f, time = m_Param.actionTime;
		// The sitting time is drawn up front, before playing is set.
		float timer = Random.Range(m_Param.minActionTime, m_Param.maxActionTime);
	
		playing = true;
		// 侵入者の向き
		Character.DIRECTION startDirection = (fromPosition.x > toPosition.x ? Character.DIRECTION.Left : Character.DIRECTION.Right)
											| (fromPosition.y > toPosition.y + 0.3f ? Character.DIRECTION.Back : Character.DIRECTION.Front);
		Character.DIRECTION sitDirection = (fromPosition.x < toPosition.x ? Character.DIRECTION.Left : Character.DIRECTION.Right)
											| (fromPosition.y < toPosition.y + 0.3f ? Character.DIRECTION.Back : Character.DIRECTION.Front);
		// Yields 0 or 1, so the look-around happens about half the time.
		int type = Random.Range(0,2);
		Vector3 _toPosition = toPosition;
		_toPosition.y += 0.4f;
		character.Direction = startDirection;
		PlayJumpMotionAsync(_toPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		
		yield return null;
		
		// ライフガード台に座る態勢（子供が上を見上げるよう）
		character.Direction = sitDirection;
		PlayLoop(CharaAnime.Wait);
		
		// 椅子に座るように降りる（全身が見えるように）
		while (t < 3f)
		{
			t += Time.deltaTime;
			SetPosition(Vector3.Lerp(GetPosition(), _toPosition, t / time));
			yield return null;
		}
		
		if(type != 0)
		{
			character.Direction = Character.DIRECTION.Right;
			yield return new WaitForSeconds (0.8f);
			character.Direction = Character.DIRECTION.Left;
			yield return new WaitForSeconds (0.8f);
			}
		
		character.Direction = sitDirection;
		
		yield return new WaitForSeconds (0.8f);
		
		animeManager.Play(CharaAnime.Sitdown2, null);
		
		// t carries on from the first loop, so this phase lasts actionTime minus about 3 seconds;
		// if actionTime is 3 or less, it is skipped.
		while (t < time)
		{
			t += Time.deltaTime;
			SetPosition(Vector3.Lerp(GetPosition(), toPosition, t / time));
			yield return null;
		}
		animeManager.PlayLoop(CharaAnime.Sit2);
		
		yield return null;
		SetPosition(toPosition);
		
		WaitForSecondWithRequestingAbort(timer);
		
		yield return null;
		
		var vec = character.transform.localPosition;
		// Raises the character by the same 0.4 used for the jump target, so Situp2 starts from the
		// raised spot.
		vec.y += 0.4f;
		character.transform.localPosition = vec;
		
		animeManager.Play(CharaAnime.Situp2, null);
		
		yield return null;
		
		SetLookDirection(fromPosition);
		PlayJumpMotionAsync(fromPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
	
		playing = false;
}
}
