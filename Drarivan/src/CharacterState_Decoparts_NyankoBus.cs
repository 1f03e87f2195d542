/*
 * Runs a cat's visit to a NyankoBus decoration. DecopartsRoutine asks the bus for a slot with
 * Assign and stops at once if none comes back. Otherwise the cat walks in through the door, jumps
 * to a spot inside, stands or sits, plays stay rounds, then leaves the same way, and ExitDeco
 * receives the slot's entry number. The slot parameter is kept in routineParam so OnFinished can
 * hand its useFlag back. OnDecopartsMoving resets the bus's door and parameters, and both methods
 * turn the shadow back on because the jumps hide it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Message;

/// <summary>
/// デコバスの猫様態
/// </summary>
public class CharacterState_Decoparts_NyankoBus : CharacterState_DecopartsBase 
{
	// 待機座標
	private Vector3 defaultPosition = Vector3.zero;
	
	// パラメータ
	NyankoBus.RoutineParam	routineParam;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_Decoparts_NyankoBus(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_NyankoBus) 
	{
	}

	/// <summary>
	/// 終了
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();
		
		// 終了通知
		if (decoparts != null) {
			if (routineParam != null) {
				(decoparts as NyankoBus).Finish(routineParam.useFlag);
			}
			animeManager.SetActiveShadow(true);
		}
	}

	/// <summary>
	/// 移動中
	/// </summary>
	/// <returns></returns>
	protected override IEnumerator OnDecopartsMoving() 
	{
		if (decoparts != null) {
			decoparts.transform.localScale 		= Vector3.one;
			decoparts.transform.localRotation 	= Quaternion.Euler(Vector3.zero);
			(decoparts as NyankoBus).ResetDoor();
			(decoparts as NyankoBus).ResetParam();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		animeManager.SetActiveShadow(true);
		yield return null;
	}

	/// <summary>
	/// 演出本体
	/// </summary>
	/// <param name="param_"></param>
	/// <param name="resumed"></param>
	/// <returns></returns>
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		var bus 						= decoparts as NyankoBus;
		// Assign returns this character's slot parameter. Null means there is no place, and
		// routineParam stays null, so OnFinished skips Finish.
		routineParam					= bus.Assign(character);
		if (routineParam == null) {
			yield break;
		}
		var basePosition 				= decoparts.transform.localPosition;
		var entryPosition				= basePosition + routineParam.entryPoint;
		// A, バス内ほぼ中心(主に入室とヒーロ系・下り時用)
		var middlePosition				= basePosition + routineParam.middlePoint;
		// B, バス内ジャンプ先
		var jumpPosition				= basePosition + routineParam.jumpPoint;
		// C, バス内アクション先
		var actionPosition				= basePosition + routineParam.actionPoint;
		// 出入り中は裏を向く
		UpdateCharacterDivision(true);
		// ドアを開いて入室
		animeManager.Play (CharaAnime.Wait);
		yield return new WaitForSeconds(0.5f);
		// The door opens only after the bus's own animation has stopped under the lock.
		bus.RequestLockAnimation(true);
		while (bus.IsAnimating()) {
			yield return null;
		}
		bus.OpenDoor();
		SetLookDirection(middlePosition);
		GotoWalkLinerNoNormalize(middlePosition);
		yield return null;
		// ほんもののジャンプ
		bus.PlayRandomSE();
		SetLookDirection(jumpPosition);
		// The shadow is hidden just for the jump and shown again right after. OnFinished and
		// OnDecopartsMoving also switch it on, so an interrupted jump does not leave it hidden.
		animeManager.SetActiveShadow(false);
		PlayJumpMotionAsync(jumpPosition, DEFAULT_JUMP_SPEED, 0.01f);
		yield return null;
		animeManager.SetActiveShadow(true);
		// ドアを閉じてアクション
		bus.CloseDoor();
		bus.RequestLockAnimation(false);
		playing 						= true;
		// The slot's standing flag picks the stand or sit pose here, and the matching way back at
		// exit.
		if (routineParam.standing) {
			// 立っているだけ
			GotoWalkLinerNoNormalize(actionPosition);
			yield return null;
			// When standing, the cat faces the side the walk went toward on x and shows the front.
			// The sit path below uses the opposite side.
			var standDirection			= (jumpPosition.x < actionPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION.Front;
			character.Direction			= standDirection;
			animeManager.Play (CharaAnime.Wait);
		} else {
			// おすわり。途中まで走って行って、タイミングが来たらもうアクションへ
			var sitMiddlePosition		= Vector3.Lerp(jumpPosition, actionPosition, routineParam.actionStartTiming);
			KeepGotoNoNormalize(sitMiddlePosition);
			var sitDirection			= (jumpPosition.x < actionPosition.x ? Character.DIRECTION.Left : Character.DIRECTION.Right) | Character.DIRECTION.Front;
			character.Direction			= sitDirection;
			animeManager.Play (CharaAnime.Sitdown);
			var t						= 0.0f;
			var time					= routineParam.actionTime;
			while (t < time) {
				t						+= Time.deltaTime;
				SetPosition(Vector3.Lerp(jumpPosition, actionPosition, t / time));
				yield return null;
			}
			character.Direction			= sitDirection;
			// Range(0, 2) gives 0 or 1, an even pick between the handshake sit and the plain sit.
			switch(UnityEngine.Random.Range(0, 2)) {
			case 0:
				animeManager.PlayLoop (CharaAnime.SitSide_ShakeHand);
				break;
			case 1:
				animeManager.PlayLoop (CharaAnime.Sit);
				break;
			}
		}
		// アクション本当はここから始まる
  		RunAsyncAndBlockedResume(_FirstStayAnimation(routineParam.stayAnimTime));
		yield return null;
        // maxStayCount is excluded from the random count, and an abort request ends the rounds
        // early.
        for (int stayCount = UnityEngine.Random.Range(routineParam.minStayCount, routineParam.maxStayCount); stayCount > 0 && !RequestingAbort(); stayCount--)  {
            RunAsyncAndBlockedResume(_StayAnimation(routineParam.stayAnimTime));
            yield return null;
		}
		// おすわり解除
		bus.RequestLockAnimation(true);
		while (bus.IsAnimating() || !bus.CanExitRoom()) {
			yield return null;
		}
		if (routineParam.standing) {
			// 立っているだけ
			GotoWalkLinerNoNormalize(jumpPosition);
			yield return null;
		} else {
			// おすわり
			var sitUpPosition		= character.transform.localPosition;
			// Only the sitting path shifts 0.01 back before walking to jumpPosition. The standing
			// path walks there directly.
			sitUpPosition			+= Vector3.back * 0.01f;		// 微妙に後ろへずれる
			SetPosition(sitUpPosition);
			GotoWalkLinerNoNormalize(jumpPosition);
			yield return null;
		}
		// た、退室
		playing 						= false;
		bus.OpenDoor();
		animeManager.SetActiveShadow(false);
		// なんかその場のノリでジャンプとか
		SetLookDirection(middlePosition);
		PlayJumpMotionAsync(middlePosition, DEFAULT_JUMP_SPEED, 0.1f);
		yield return null;
		animeManager.SetActiveShadow(true);
		// ドアを閉じて移動開始
		bus.CloseDoor();
		bus.RequestLockAnimation(false);
		// ごきげん・嫌がる・びっくりする
		switch (UnityEngine.Random.Range(0, 4))
        {
        // Range(0, 4) can return 3, which has no case, so no reaction plays for that value.
        case 0:
            PlayAnimeAsync(CharaAnime.GladMute, 3);
			yield return null;
            break;
        case 1:
            PlayAnimeAsync(CharaAnime.FarmCare);
			yield return null;
            break;
        case 2:
            PlayAnimeAsync(CharaAnime.Tumble);
			yield return null;
            PlayAnimeAsync(CharaAnime.Surprise);
			yield return null;
            break;
        }
        // 立ち去る
		GotoWalkLinerNoNormalize(entryPosition);
		yield return null;
		// 次を起動
		bus.ExitDeco(routineParam.entryNo);
	}

	/// <summary>
	/// なかよし、初回
	/// </summary>
	/// <param name="animTime"></param>
	/// <returns></returns>
	protected IEnumerator _FirstStayAnimation(float animTime) {
		var decoHouse			= decoparts as NyankoBus;
		var now 				= 0.0f;
		var limit 				= animTime;
		decoHouse.PlayTapAnimation();
		while (now < limit) {
			now 				+= Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(1f);
	}

	/// <summary>
	/// なかよし
	/// </summary>
	/// <param name="animTime"></param>
	/// <returns></returns>
	protected IEnumerator _StayAnimation(float animTime) {
		var decoHouse			= decoparts as NyankoBus;
		var now 				= 0.0f;
		var limit 				= animTime;
		decoHouse.PlayAnimation();
		while (now < limit) {
			now 				+= Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));
	}

	// 出入り中はキャラクターを裏面にする
	void UpdateCharacterDivision(bool IsEnteringRoom) {
		// Entering shows the back and leaving shows the front. Each picks its left or right side
		// from objManager.HasTurned, in opposite ways.
		if (IsEnteringRoom) {
			character.SetBack();
			if (objManager.HasTurned) {
				character.SetLeft();
			} else {
				character.SetRight();
			}
		} else {
			character.SetFront();
			if (objManager.HasTurned) {
				character.SetRight();
			} else {
				character.SetLeft();
			}
		}
	}
}
