/*
 * Pairs two cats on a NyankoCupidStatue. Each cat runs to its sitFromPoint, registers with the
 * statue via Assign, and waits in _Wait until the statue reports a partner, the wait limit runs
 * out, or an abort is requested. With a partner, the cat slides onto its seat over toSitTime, sits
 * a random time, and slides back over fromSitTime. Without one it plays Heartbroken. Either way it
 * walks to exitPoint. OnFinished releases the registration, and OnDecopartsMoving returns the cat
 * to the stored entry point.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Message;

public class CharacterState_Decoparts_NyankoCupidStatue : CharacterState_DecopartsBase 
{
	// エントリーポイント
	Vector3 m_EntryPos;
	// デコパーツの参照
	NyankoCupidStatue 							m_Decoparts;
	// ルーチンパラメータの参照
	NyankoCupidStatue.RoutineParam 				m_Param;


	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_Decoparts_NyankoCupidStatue(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_NyankoCupidStatue) 
	{
	}

	/// <summary>
	/// 終了
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		if (m_Decoparts != null && m_Param != null) {
			// Release comes before Finish, and both receive the same parameter that was passed to
			// Assign.
			m_Decoparts.Release(this, m_Param);
			m_Decoparts.Finish(m_Param);
		}
	}

	/// <summary>
	/// 移動中
	/// </summary>
	/// <returns></returns>
	protected override IEnumerator OnDecopartsMoving() 
	{
		// The points in this state are used exactly as given, with no offset from the statue's
		// position.
		SetPosition(m_EntryPos);
		RestoreShadow();
    	if (decoparts != null) {
			decoparts.transform.localScale 		= Vector3.one;
			decoparts.transform.localRotation 	= Quaternion.Euler(Vector3.zero);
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
		m_Param						= (NyankoCupidStatue.RoutineParam)param_;
		m_Decoparts					= decoparts as NyankoCupidStatue;
		m_EntryPos					= m_Param.entryPoint;
		var fromPosition 			= m_Param.entryPoint;
		var sitFromPosition 		= m_Param.sitFromPoint;
		var sitToPosition 			= m_Param.sitToPoint;
		var exitPosition			= m_Param.exitPoint;
		// 登場->チェア到着
		GotoRunningLinerNoNormalize(fromPosition, false, 1, false);
		yield return null;
		GotoRunningLinerNoNormalize(sitFromPosition, false, 1, false);
		yield return null;
		// 演出開始・相手を待つ
		playing 					= true;
		m_Decoparts.Assign(this, m_Param);
		RunAsyncAndBlockedResume(_Wait());
		yield return null;
		// 相手が決まった
		if (RequestingAbort() == false && _GetPartner() != null) {
			// The partner is checked again because _Wait can also end by time-out or abort. Left
			// or right comes from x. Front is chosen when the entry y is below the seat y plus
			// 0.3: entry 1.0 against seat 0.8 gives 1.0 < 1.1, so Front, while entry 1.2 gives
			// Back.
			character.Direction		= (fromPosition.x < sitFromPosition.x ? Character.DIRECTION.Left : Character.DIRECTION.Right) | 
									 ((fromPosition.y < sitFromPosition.y + 0.3f) ? Character.DIRECTION.Front : Character.DIRECTION.Back);
			animeManager.Play(CharaAnime.Sitdown2);
			// 座りきる
			var now					= 0.0f;
			var limit				= m_Param.toSitTime;
			while (now < limit) {
				now					+= Time.deltaTime;
				// Vector3.Lerp clamps t above 1, so the last frame lands on sitToPosition. The
				// SetPosition after the loop makes this exact.
				SetPosition(Vector3.Lerp(sitFromPosition, sitToPosition, now / limit));
				yield return null;
			}
			animeManager.PlayLoop(CharaAnime.Sit2);
			SetPosition(sitToPosition);
			// 同時に座ってうれしいやで
			WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(m_Param.minSittingTime, m_Param.maxSittingTime));
			yield return null;
			// 立ち上がって帰る
			animeManager.Play(CharaAnime.Situp2);
			// 戻る
			now						= 0.0f;
			limit					= m_Param.fromSitTime;
			while (now < limit) {
				now					+= Time.deltaTime;
				SetPosition(Vector3.Lerp(sitToPosition, sitFromPosition, now / limit));
				yield return null;
			}
		}
		// 演出終了・退場
		playing						= false;
		GotoWalkLinerNoNormalize(exitPosition);
		yield return null;
	}

	// パートナーを取得する
	CharacterState_Decoparts_NyankoCupidStatue _GetPartner() {
		return m_Decoparts.GetPartner(m_Param);
	}

	// 待機中
	IEnumerator _Wait() {
		var actionTimer 						= 0.0f;
		var limit  								= m_Param.maxWaitTimeSec;
		animeManager.PlayLoop (CharaAnime.Wait);
		// The loop ends once a partner exists, an abort is requested, or limit has counted down to
		// zero.
		while (_GetPartner() == null && RequestingAbort() == false && limit > 0) {
			var dt 						   		= Time.deltaTime;
			actionTimer 						-= dt;
			limit  							   -= dt;
			// モジモジする
 			if (actionTimer < 0) {
				// actionTimer starts at 0, so the first frame already runs an action, and later
				// actions come every waitActionInterval seconds. If no cat is heading to the
				// statue, GotoFreeCatToDecoparts is called. Otherwise limit shrinks further by
				// half of actionTimer's overshoot below zero.
				if (decoparts.GetGotoDecopartsChara() == 0)
					character.GotoFreeCatToDecoparts(objManager, false, 1);
				else
					limit							+= actionTimer * 0.5f;
				var beforeDirection					= character.Direction;
				character.SetLeftOrRight(UnityEngine.Random.Range(0, 2) == 0);
	           	character.SetFrontOrBack(UnityEngine.Random.Range(0, 2) == 0);
				actionTimer 					   	= m_Param.waitActionInterval;
				// The image is refreshed only when the random left/right and front/back picks
				// actually changed the direction.
				if(character.Direction != beforeDirection) {
					animeManager.UpdateImage();
				}
			}
			yield return null;
		}
		if (_GetPartner() == null) {
			PlayAnimeAsync(CharaAnime.Heartbroken, 3);
			yield return null;
		}
	}
}
