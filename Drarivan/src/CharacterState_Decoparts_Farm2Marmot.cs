/*
 * Plays a short entry sequence for a character at a Farm2Marmot decoration. The character runs to
 * the entry point, stands facing the decoration and waits, then plays a glad and a surprise
 * animation, turns sideways and idles briefly. Only the IN action type is handled; any other type
 * ends the routine at once. OnFinished and OnDecopartsMoving both restore the shadow, and the
 * moving handler resets the decoration's scale and rotation before the base routine runs.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Collections.Generic;

public class CharacterState_Decoparts_Farm2Marmot : CharacterState_DecopartsBase {
	private Farm2Marmot nyankoStatue;
	
	Farm2Marmot.RoutineParam routineParam;
	Farm2Marmot.RouteParam   routeParam;
	private Farm2Marmot.ActionType actionType = Farm2Marmot.ActionType.NUM;
	
	//constructor
	public CharacterState_Decoparts_Farm2Marmot (Character chara, CharacterAnimeManager anime, object param, bool resume) : base (chara, anime, CharacterState.Decoparts_Farm2Marmot)
	{
	}
	
	//終了時にコールされる
	public override void OnFinished(){
		RestoreShadow ();
		
		// routineParam is null if the routine never started, which skips Finish. base.OnFinished
		// runs last, after Finish and RestoreShadow.
		if(decoparts != null && routineParam != null){
			((Farm2Marmot)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
		}
		
		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving ()
	{
		RestoreShadow ();

		if( decoparts != null )
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero );
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());

		yield return null;
	}

	//根本コルーチン
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed){
		routineParam = (Farm2Marmot.RoutineParam)param_;
		
		nyankoStatue = decoparts.GetComponent<Farm2Marmot>();
		if ( routineParam.actionType == Farm2Marmot.ActionType.IN )
		{
			RunAsyncAndBlockedResume(InRoutine(routineParam, resumed));
			yield return null;
		}
	}
	
	//入場フローの根本コルーチン
	IEnumerator InRoutine(Farm2Marmot.RoutineParam param, bool resumed){
		GotoRunningLiner(param.entryPoint, true, true);
		yield return null;

		// Faces BackRight normally and Back when the decoration is turned.
		if(!nyankoStatue.IsTurned())
			character.Direction = Character.DIRECTION.BackRight;
		else
			character.Direction = Character.DIRECTION.Back;

		// 透明な状態で通常立ちアニメ
		PlayLoop(CharaAnime.Wait);
		yield return null;

		//すぐ出るとぬるっと出て気持ち悪いので、少し待つ
		float time = UnityEngine.Random.Range(1.5f, 2.0f);
		while(time > 0){
			time -= Time.deltaTime;
			yield return null;
		}

		//びっくりさせるのタイミングを同じにしないように、わずかにずらす
		time = 0.2f;
		while(time > 0f){
			time -= Time.deltaTime;
			yield return null;
		}

		//円錐がきえる
		PlayAnimeAsync(CharaAnime.GladMute2);
		yield return null;

		//びっくりアニメ
		PlayAnimeAsync(CharaAnime.Surprise);
		yield return null;

		//びっくり方向変更
		if(!nyankoStatue.IsTurned())
			character.Direction = Character.DIRECTION.Right;
		else
			character.Direction = Character.DIRECTION.Left;

		// びっくりしてやめた動きをちょっとやって終わる
		PlayLoop(CharaAnime.Wait);
		yield return null;
		
		// A final half-second idle ends the sequence, and with it the state's routine.
		time = 0.5f;
		while(time > 0f){
			time -= Time.deltaTime;
			yield return null;
		}
	 }
}
