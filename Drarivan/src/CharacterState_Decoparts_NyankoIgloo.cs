/*
 * Moves a cat into a NyankoIgloo and back out along three points offset from the igloo's position.
 * It crawls from the entry point to the middle point, slides to the action point while sitting
 * down, sits a random time, stands back to the middle and crawls out. Each leg lerps over a time
 * from the parameter. The igloo light is on from the end of the crawl in until the stand-up ends.
 * OnDecopartsMoving forces the light off and resets the igloo's scale and rotation. OnFinished
 * calls Finish with useFlag.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Message;

/// <summary>
/// 猫イグルー
/// </summary>
public class CharacterState_Decoparts_NyankoIgloo : CharacterState_DecopartsBase 
{
	// 参照するイグルー
	NyankoIgloo igloo;
	// ルーチンパラメータ
	NyankoIgloo.RoutineParam		routineParam;


	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_Decoparts_NyankoIgloo(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_NyankoIgloo) 
	{
	}

	/// <summary>
	/// 終了
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();
		
		// 終了通知
		if (decoparts != null && routineParam != null) {
			(decoparts as NyankoIgloo).Finish(routineParam.useFlag);
		}
	}

	/// <summary>
	/// 移動中
	/// </summary>
	/// <returns></returns>
	protected override IEnumerator OnDecopartsMoving() 
	{
		// igloo is set only in DecopartsRoutine, so this reset is skipped before that runs.
		if (igloo != null) {
			igloo.transform.localScale 					= Vector3.one;
			igloo.transform.localRotation 				= Quaternion.Euler(Vector3.zero);
			igloo.SetLightForce(false);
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
		igloo										= decoparts as NyankoIgloo;
		routineParam								= (NyankoIgloo.RoutineParam)param_;
		var basePosition 							= decoparts.transform.localPosition;
	  	var fromPosition							= basePosition + routineParam.entryPoint;
		var middlePosition							= basePosition + routineParam.middlePoint;
   	    var toPosition								= basePosition + routineParam.actionPoint;
		// 移動中はキャラクターを横を向いてる画像に
		character.Direction							= fromPosition.x < middlePosition.x? Character.DIRECTION.Right : Character.DIRECTION.Left;
		animeManager.PlayLoop (CharaAnime.CrawlBack);
		var t										= 0.0f;
		var time									= routineParam.crawlTime;
		while (t < time) {
			t										+= Time.deltaTime;
			SetPosition(Vector3.Lerp(fromPosition, middlePosition, t / time));
			yield return null;
		}
		igloo.SetLight(true);
		// The cat faces toward the action point on x. It shows its back when that point lies
		// higher on y and its front otherwise.
		var sitDirection							= (middlePosition.x < toPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left) |
													  (middlePosition.y < toPosition.y ? Character.DIRECTION.Back  : Character.DIRECTION.Front);
		character.Direction							= sitDirection;
		animeManager.Play (CharaAnime.Sitdown);
		t											= 0.0f;
		time										= routineParam.actionTime;
		while (t < time) {
			t										+= Time.deltaTime;
			SetPosition(Vector3.Lerp(middlePosition, toPosition, t / time));
			yield return null;
		}
		animeManager.PlayLoop (CharaAnime.Sit);
		SetPosition(toPosition);
		WaitForSecondWithRequestingAbort (UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime));
		yield return null;
		// The cat turns left or right toward the entry point before standing up.
		SetLookDirectionLR(fromPosition, false);
		animeManager.Play (CharaAnime.Situp);
		t											= 0.0f;
		time										= routineParam.situpTime;
		while (t < time) {
			t										+= Time.deltaTime;
			SetPosition(Vector3.Lerp(toPosition, middlePosition, t / time));
			yield return null;
		}
		SetPosition(middlePosition);
		igloo.SetLight(false);
		animeManager.PlayLoop (CharaAnime.CrawlFront);
		t											= 0.0f;
		time										= routineParam.crawlTime;
		while (t < time) {
			t										+= Time.deltaTime;
			SetPosition(Vector3.Lerp(middlePosition, fromPosition, t / time));
			// Once the elapsed time passes the fraction adjustExitPoint.time of crawlTime, z is
			// replaced by fromPosition.z times zValue. For example, crawlTime 2 and time 0.6 start
			// this after 1.2 seconds.
			if (igloo.EnableAdjustPoint && (time * igloo.adjustExitPoint.time < t)) {
				var p			 			= GetPosition();
				p.z							= fromPosition.z * igloo.adjustExitPoint.zValue;
				SetPosition(p);
			}
			yield return null;
		}
		// A final walk to the entry point after the crawl out.
		GotoWalkLinerNoNormalize(fromPosition);
		yield return null;
	}
}
