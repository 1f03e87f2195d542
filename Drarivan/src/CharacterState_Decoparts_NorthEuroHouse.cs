/*
 * Drives a cat through a visit to a house decoration, and the parameter given to DecopartsRoutine
 * picks one of two paths. A DecoHouseWithChimney.RoutineParam with isStayMode set runs
 * _WithChimneyStayAnimation: the cat jumps onto the house, sits, then jumps back down. Any other
 * parameter is cast to NorthEuroHouse.RoutineParam and runs the door path: walk in, sit, repeated
 * stay rounds, walk out. DecopartsRoutine stores the parameter and the shadow sprite.
 * OnDecopartsMoving and OnFinished later read them to put the house, the cat and the shadow back
 * and to tell the house the visit has ended.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Message;

/// <summary>
/// 北欧の家
/// </summary>
public class CharacterState_Decoparts_NorthEuroHouse : CharacterState_DecopartsBase 
{
	// 待機座標
	private Vector3 defaultPosition = Vector3.zero;
	// 入室時パラメータ
	private object m_Param = null;
	// 猫影
	exSprite m_Shadow = null;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_Decoparts_NorthEuroHouse(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_NorthEuroHouse) 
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
			// The stored parameter's type decides which house class receives Finish. The chimney
			// house gets the seat index from its parameter, and anything else is treated as a
			// NorthEuroHouse.
			if(m_Param is DecoHouseWithChimney.RoutineParam) {
				var sp = m_Param as DecoHouseWithChimney.RoutineParam;
				if (sp != null)
					(decoparts as DecoHouseWithChimney).Finish(sp.sitIndex);
			} else {
				(decoparts as NorthEuroHouse).Finish();
			}
		}

		// Stay mode sets the shadow's alpha to zero, so it is set back to full opacity here.
		// m_Shadow is still null if DecopartsRoutine never ran.
		if (m_Shadow != null) {
			m_Shadow.color				= new Color (1f, 1f, 1f, 1f);
		}
	}

	/// <summary>
	/// 移動中
	/// </summary>
	/// <returns></returns>
	protected override IEnumerator OnDecopartsMoving() 
	{
		// defaultPosition is captured only on the door path. In stay mode this puts the cat at
		// Vector3.zero until the chimney branch below replaces it.
		SetPosition(defaultPosition);
		if (decoparts != null) {
			decoparts.transform.localScale 		= Vector3.one;
			decoparts.transform.localRotation 	= Quaternion.Euler(Vector3.zero);
		}
		if (decoparts != null) {
			if (decoparts is DecoHouseWithChimney) {
				(decoparts as DecoHouseWithChimney).ResetDoor();
				// For a chimney house with its parameter, the cat goes back to the entry point
				// offset from the house, which is where its jump began.
				if (m_Param != null && m_Param is DecoHouseWithChimney.RoutineParam) {
					var entryParam 		= m_Param as DecoHouseWithChimney.RoutineParam;
					var basePosition 	= decoparts.transform.localPosition;
					SetPosition(basePosition + entryParam.entryPoint);
				}
			}
			else 
				(decoparts as NorthEuroHouse).ResetDoor();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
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
		// パラメータ特定
		m_Param 			= param_;
		// 猫影
		m_Shadow			= character.transform.Find("Shadow").GetComponent<exSprite>();

		// 煙突付きの家で過ごすモード
		bool stayMode = (param_ is DecoHouseWithChimney.RoutineParam && ((DecoHouseWithChimney.RoutineParam)param_).isStayMode);
		if (stayMode) {
			// Alpha 0 hides the cat's shadow for the whole chimney sequence, and OnFinished sets
			// it back to 1.
			m_Shadow.color						= new Color (1f, 1f, 1f, 0f);
			RunAsyncAndBlockedResume(_WithChimneyStayAnimation(m_Param as DecoHouseWithChimney.RoutineParam));
			yield return null;
		}
		else {
			// This cast throws if the parameter is neither a stay-mode chimney parameter nor a
			// NorthEuroHouse.RoutineParam.
			var param					= (NorthEuroHouse.RoutineParam)param_;
			var deco					= decoparts as NorthEuroHouse;
			// Remembered so that OnDecopartsMoving can return the cat to this spot.
			defaultPosition 			= GetPosition();
			// 出入りする場所
			var entryPosition 			= decoparts.transform.localPosition + param.entryPoint;
			// 扉
			var thresholdPosition 		= decoparts.transform.localPosition + param.thresholdPoint;
			// ほっこりする場所
			var stayPosition 			= decoparts.transform.localPosition + param.stayPoint;
			// 出入り中は裏を向く
			UpdateCharacterDivision(true);
			// 入室
			animeManager.Play (CharaAnime.Wait);
			yield return new WaitForSeconds(0.5f);
			// The lock is requested first, then the loop waits for the house's own animation to
			// stop, so the door opens only while the house is idle.
			deco.RequestLockAnimation(true);
			while (deco.IsAnimating()) {
				yield return null;
			}
			deco.OpenDoor();
			// The cat goes to the threshold first and then to the stay point, so it passes the
			// door position before reaching its seat.
			GotoRunningLinerNoNormalize(thresholdPosition, false, 1, false);
			yield return null;
			GotoRunningLinerNoNormalize(stayPosition, false, 1, false);
			yield return null;
			deco.CloseDoor();
			// The lock is released only after the door has closed behind the cat. playing is true
			// only while the cat is inside.
			deco.RequestLockAnimation(false);
			playing 					= true;
			// 座る
			animeManager.Play (CharaAnime.Sit);
			var sitDownPosition			= character.transform.localPosition;
			// The cat is nudged 0.1 forward on z when it sits. The matching 0.1 back at stand-up
			// cancels this, so it stands where it sat down.
			sitDownPosition			    += Vector3.forward * 0.1f;
			SetPosition(sitDownPosition);
			// ようこそ
			UpdateCharacterDivision(false);
			RunAsyncAndBlockedResume(_FirstStayAnimation(param.stayAnimTime));
			yield return null;
	        // 座って楽しむ
			for (int stayCount = UnityEngine.Random.Range(param.minStayCount, param.maxStayCount); stayCount > 0 && !RequestingAbort(); stayCount--)  {
            	// The int overload of Random.Range excludes its upper bound, so minStayCount 2 and
            	// maxStayCount 5 give 2, 3 or 4 rounds. An abort request stops further rounds.
            	RunAsyncAndBlockedResume(_StayAnimation(param.stayAnimTime));
            	yield return null;
			}
			// 退室
			deco.RequestLockAnimation(true);
			// Leaving waits for the house to stop animating and also for CanExitRoom to allow it.
			while (deco.IsAnimating() || !deco.CanExitRoom()) {
				yield return null;
			}
			// 立ち上がり、出ていく
			var sitUpPosition			= character.transform.localPosition;
			sitUpPosition			    += Vector3.back * 0.1f;
			SetPosition(sitUpPosition);
			playing 					= false;
			deco.OpenDoor();
			GotoRunningLinerNoNormalize(thresholdPosition, false, 1, false);
			yield return null;
			GotoRunningLinerNoNormalize(entryPosition, false, 1, false);
			yield return null;
			deco.CloseDoor();
			deco.RequestLockAnimation(false);
			// ごきげん・嫌がる・びっくりする
	        switch (UnityEngine.Random.Range(0, 4))
	        {
	        // Range(0, 4) gives 0 to 3. The value 3 matches no case, so about one exit in four has
	        // no reaction.
	        case 0:
	            PlayAnimeAsync(CharaAnime.Glad);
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
		}
	}

	/// <summary>
	/// ほっこり、初回
	/// </summary>
	/// <param name="animTime"></param>
	/// <returns></returns>
	protected IEnumerator _FirstStayAnimation(float animTime) {
		var northEuroHouse		= decoparts as NorthEuroHouse;
		var now 				= 0.0f;
		var limit 				= animTime;
		northEuroHouse.PlayTapAnimation();
		// Time.deltaTime is summed until animTime seconds have passed, then one more fixed second
		// elapses.
		while (now < limit) {
			now 				+= Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(1f);
	}

	/// <summary>
	/// ほっこり
	/// </summary>
	/// <param name="animTime"></param>
	/// <returns></returns>
	protected IEnumerator _StayAnimation(float animTime) {
		var northEuroHouse		= decoparts as NorthEuroHouse;
		var now 				= 0.0f;
		var limit 				= animTime;
		northEuroHouse.PlayAnimation();
		while (now < limit) {
			now 				+= Time.deltaTime;
			yield return null;
		}
		// The float overload of Random.Range includes both ends, so it adds a pause of 0.1 to 0.5
		// seconds after each round.
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));
	}

	// 出入り中はキャラクターを裏面にする
	void UpdateCharacterDivision(bool IsEnteringRoom) {
		// Entering shows the back, with the side set by objManager.HasTurned. Leaving shows the
		// front, with the opposite side for the same HasTurned value.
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

	/// <summary>
	/// 煙突付きの家でほっこり。ジャンプ->落下・回転->座る->立ち上がる->ジャンプ->飛び降り
	/// </summary>
	/// <param name="m_Param"></param>
	/// <returns></returns>
	private IEnumerator _WithChimneyStayAnimation(DecoHouseWithChimney.RoutineParam m_Param) {
		// 座標群
		var basePosition		= decoparts.transform.localPosition;
		var entryPosition 		= basePosition + m_Param.entryPoint;
		var sitLandPosition 	= basePosition + m_Param.sitLandPoint;
		var sitRotatePosition 	= basePosition + m_Param.sitRotatePoint;
		var sitPosition 		= basePosition + m_Param.sitPoint;

		// ジャンプ -> 回転 -> 座る -> 立ち上がる -> ジャンプ -> 出ていく
  		{
			// ジャンプ
			var bezier			= new Bezier2(entryPosition, (entryPosition + sitLandPosition) * 0.5f + Character.JumpVector * 2.0f, sitLandPosition);
			// The quadratic curve's control point lies halfway between take-off and landing,
			// raised by twice Character.JumpVector, which gives the arc. The cat faces toward the
			// landing on x and shows its back.
			character.Direction	= (entryPosition.x < sitLandPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION.Back;
			PlayAnimeAsync (CharaAnime.Jump1);
			yield return null;
			character.Direction	= (entryPosition.x < sitLandPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION.Back;
			animeManager.Play (CharaAnime.Jump2);
			var limit 			= animeManager.GetAnimeLength(CharaAnime.Jump2);
			// t counts seconds up to the Jump2 length, and t/limit maps it from 0 to just under 1.
			// The call after the loop places the cat exactly on the landing point.
			for (var t = 0.0f ; t < limit; t += Time.deltaTime) {
				SetPosition (bezier.GetPointAtTime (t / limit));
				yield return null;
			}
			SetPosition (bezier.GetPointAtTime (1));
		}
		// 落下 -> 回転 -> Sitting -> 位置補正
		animeManager.PlayLoop (CharaAnime.HalfSitting);
		yield return null;
		// There are two short HalfSitting holds, the second after turning to the front. Then the
		// cat faces the seat on x and moves to the rotate point.
		WaitForSecond (0.2f);
		yield return null;
		character.SetFront ();
		animeManager.PlayLoop (CharaAnime.HalfSitting);
		yield return null;
		WaitForSecond (0.2f);
		yield return null;
		character.Direction	= (sitLandPosition.x < sitPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left) | Character.DIRECTION.Front;
		SetPosition (sitRotatePosition);
		WaitForSecond (0.4f);
		yield return null;
		// 座る
		PlayAnimeAndMoveAsync (CharaAnime.Sitdown, sitPosition, animeManager.GetAnimeLength(CharaAnime.Sitdown));
		yield return null;
		animeManager.PlayLoop (CharaAnime.Sit);
		// The sit lasts a random minSitTime to maxSitTime seconds and can be cut short by an abort
		// request.
		WaitForSecondWithRequestingAbort (UnityEngine.Random.Range (m_Param.minSitTime, m_Param.maxSitTime));
		yield return null;
		PlayAnimeAndMoveAsync(CharaAnime.Situp, sitLandPosition, animeManager.GetAnimeLength(CharaAnime.Situp));
		yield return null;
		// ジャンプ -> 回転 -> 飛び降り
		{
			// ジャンプ
			var bezier			= new Bezier2(sitLandPosition, (sitLandPosition + entryPosition) * 0.5f + Character.JumpVector * 2.0f, entryPosition);
			// On the way down the cat faces back toward the entry point on x and shows the front.
			character.Direction	= (entryPosition.x < sitLandPosition.x ? Character.DIRECTION.Left : Character.DIRECTION.Right) | Character.DIRECTION.Front;
			PlayAnimeAsync (CharaAnime.Jump1);
			yield return null;
			character.Direction	= (entryPosition.x < sitLandPosition.x ? Character.DIRECTION.Left : Character.DIRECTION.Right) | Character.DIRECTION.Front;
			character.SetFront();
			animeManager.Play (CharaAnime.Jump2);
			var limit 			= animeManager.GetAnimeLength(CharaAnime.Jump2);
			for (var t = 0.0f ; t < limit; t += Time.deltaTime) {
				SetPosition (bezier.GetPointAtTime (t / limit));
				yield return null;
			}
		}
		// ジャンプ -> 飛び降り
		SetPosition (entryPosition);
		PlayAnimeAsync (CharaAnime.Jump3);
		yield return null;
	}
}
