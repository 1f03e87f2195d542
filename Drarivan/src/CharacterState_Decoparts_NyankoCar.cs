/*
 * Runs a cat's ride on a NyankoCar. The cat goes to its seat's jump point, jumps in, fidgets
 * half-seated while turning, sits, sometimes shakes, waits, stands and jumps back to the entry
 * point. Every point comes from the car by the seat index in the parameter, and particles play
 * only for index 1. m_Decoparts and m_Param are stored so that OnFinished and OnDecopartsMoving
 * can release that seat with Finish and restore the shadow.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Message;

public class CharacterState_Decoparts_NyankoCar : CharacterState_DecopartsBase 
{
	// デコパーツ
	private NyankoCar m_Decoparts;
	// ルーチンパラメータ
	NyankoCar.RoutineParam m_Param;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_Decoparts_NyankoCar(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_NyankoCar) 
	{
	}
		
	/// <summary>
	/// 終了
	/// </summary>
	public override void OnFinished()
	{
		// Both fields are set only by DecopartsRoutine, so before it runs no seat is released.
		if (m_Decoparts != null && m_Param != null)
			m_Decoparts.Finish(m_Param.index);
		RestoreShadow();
		base.OnFinished();
	}



	/// <summary>
	/// 移動中
	/// </summary>
	/// <returns></returns>
	protected override IEnumerator OnDecopartsMoving() 
	{
		// Being moved also releases the seat, then the base movement enumerator is returned
		// directly rather than wrapped.
		if (m_Decoparts != null && m_Param != null)
			m_Decoparts.Finish(m_Param.index);
		RestoreShadow();
		return base.OnDecopartsMoving();
	}

	/// <summary>
	/// 演出本体
	/// </summary>
	/// <param name="param_"></param>
	/// <param name="resumed"></param>
	/// <returns></returns>
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// 必要なパラメータをストックする
		m_Param 						= (NyankoCar.RoutineParam)param_;
		m_Decoparts 					= decoparts as NyankoCar;
		var index 						= m_Param.index;
		// ジャンプポイントへ直行
		KeepGotoNoNormalize(m_Decoparts.GetJumpPoint(index));
		// Finding the jump point by seat index lets the cat head to its own seat's side of the
		// car.
		yield return null;
		// ジャンプ
		SetLookDirection(m_Decoparts.GetJumpLookPoint());
		PlayJumpMotionAsync(m_Decoparts.GetSitStartPoint(index), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
  		yield return null;
		// モタモタ
		animeManager.PlayLoop (CharaAnime.HalfSitting);
		yield return null;
		WaitForSecond (m_Decoparts.halfSittingTime);
		yield return null;
		SetLookDirection(m_Decoparts.GetSitLookPoint());
		WaitForSecond (m_Decoparts.halfSittingTime);
		yield return null;
		// おすわり
		PlayAnimeAndMoveAsync (CharaAnime.Sitdown, m_Decoparts.GetSitEndPoint(index),  animeManager.GetAnimeLength(CharaAnime.Sitdown));
		yield return null;
		// Range(0, 100) gives 0 to 99. Values 41 to 99, 59 chances in 100, add a one-second sit
		// and a SitShake given 2 to 4 as its second argument.
		if (UnityEngine.Random.Range(0, 100) > 40) {
			animeManager.PlayLoop (CharaAnime.Sit);
			WaitForSecondWithRequestingAbort (1.0f);
			yield return null;
			PlayAnimeAsync (CharaAnime.SitShake, UnityEngine.Random.Range(2, 5));
			yield return null;
		}
		// パーティクル再生
		if (index == 1)
			m_Decoparts.PlayParticles();
		// スピードダウンするからのんびり待つ
		animeManager.PlayLoop (CharaAnime.Sit);
		// The float range includes both ends, and an abort request can cut the wait short.
		WaitForSecondWithRequestingAbort (UnityEngine.Random.Range(m_Decoparts.minSitTime, m_Decoparts.maxSitTime));
		yield return null;
		// 立ちなおる
		PlayAnimeAndMoveAsync(CharaAnime.Situp, m_Decoparts.GetSitStartPoint(index), animeManager.GetAnimeLength(CharaAnime.Situp));
		yield return null;
		// 退室
		SetLookDirection(m_Decoparts.GetEntryPoint(index));
		PlayJumpMotionAsync(m_Decoparts.GetEntryPoint(index), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;
	}

	
}
