/*
 * Runs a character's visit to a statue decoration. Only the IN action type does anything; other
 * types end the routine at once. The character runs to the entry, faces the statue, watches, shows
 * gladness and surprise, turns aside and waits. On finish the decoration is told which character
 * and slot are done.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Decoparts内 家コンテンツ
/// </summary>
public class CharacterState_Decoparts_Convenience : CharacterState_DecopartsBase 
{
	/// <summary> 対象デコパーツ </summary>
	private Convenience				nyankoStatue	= null;
	/// <summary> ルーチンパラメータ </summary>
	private	Convenience.RoutineParam	routineParam	= null;
	/// <summary> ルートパラメータ </summary>
	private Convenience.RouteParam	routeParam		= null;
	
	private		Convenience.ActionType	actionType		= Convenience.ActionType.NUM;
	
	/// <summary> コンストラクター </summary>
	public CharacterState_Decoparts_Convenience( Character chara, CharacterAnimeManager anime, object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_Convenience )
	{
	}

	/// <summary> 終了処理 </summary>
	public override void OnFinished()
	{
		RestoreShadow();
		if( decoparts != null && routineParam != null ) {
			(decoparts as Convenience).Finish( routineParam.useFlag, character, routineParam.index  );
		}
		base.OnFinished();
	}

	/// <summary> 強制終了処理 </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if ( decoparts != null ) {
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero );
		}
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		yield return null;
	}

	/// <summary> メインルーチン </summary>
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		routineParam = param_ as Convenience.RoutineParam;
		// Fetched as a component here, while OnFinished casts decoparts directly.
		nyankoStatue = decoparts.GetComponent<Convenience>();
		
		switch( routineParam.actionType ) {
			case Convenience.ActionType.IN: {
				RunAsyncAndBlockedResume( InRoutine( routineParam, resumed ) );			yield return null;
				break;
			}
			default:break;
		}
	}
	
	private IEnumerator InRoutine( Convenience.RoutineParam param, bool resumed )
	{
		//歩いて入口まで移動
		GotoRunningLiner( param.entryPoint, true, true );								yield return null;
		
		// The facing while watching depends on whether the decoration is turned: BackRight when
		// not turned, Back when turned.
		if( nyankoStatue.IsTurned() == false ) {
			character.Direction = Character.DIRECTION.BackRight;
		}
		else {
			character.Direction = Character.DIRECTION.Back;
		}
		
		PlayLoop( CharaAnime.Wait );													yield return null;
		
		//ネコ像を見つめる
		float time = Random.Range( 1.5f, 2.0f );
		while( time > 0 ) {
			time -= Time.deltaTime;
			yield return null;
		}
		time = 0.2f;
		while( time > 0 ) {
			time -= Time.deltaTime;
			yield return null;
		}
		// GladMute2 and then Surprise play in turn, each one finishing before the next starts.
		PlayAnimeAsync( CharaAnime.GladMute2 ); 		yield return null;
		PlayAnimeAsync( CharaAnime.Surprise );	 	 	yield return null;
		
		// After reacting, the character turns to the side, right or left by the decoration's turn,
		// and waits 0.5 s.
		if( nyankoStatue.IsTurned() == false ) {
			character.Direction = Character.DIRECTION.Right;
		}
		else {
			character.Direction = Character.DIRECTION.Left;
		}
		
		PlayLoop( CharaAnime.Wait );													yield return null;
		
		//ネコ像を見つめる
		time = 0.5f;
		while( time > 0 ) {
			time -= Time.deltaTime;
			yield return null;
		}
	}
}
