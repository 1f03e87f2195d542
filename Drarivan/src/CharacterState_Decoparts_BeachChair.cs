/*
 * Makes a character use a beach chair. It walks part of the way from the entry point toward the
 * seat, then slides onto the seat while the sit-down animation plays. It lies at the sleep point
 * for a random time, slides back and walks to the entry point. All points are offsets from the
 * chair's local position.
 */
using System.Collections;
using UnityEngine;

//! キャラクターステート：砂浜イスのデコパーツ
public class CharacterState_Decoparts_BeachChair : CharacterState_DecopartsBase
{
	// コンストラクタ.
	public CharacterState_Decoparts_BeachChair(
		Character				chara,
		CharacterAnimeManager	anime,
		object					param,
		bool					resume )
		: base(
			chara,
			anime,
			CharacterState.Decoparts_BeachChair 
		)
	{
	}

	//! ルーチン終了.
	public override void OnFinished()
	{
		base.OnFinished();

		if( decoparts != null )
		{
			( ( BeachChair )decoparts ).Finish();
		}
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		var routineParam = ( BeachChair.RoutineParam )param_;
		var chair = ( BeachChair )decoparts;

		// 座標系.
		//				in
		//	from--(1)--->|--(2)--->to
		//	^
		//	| decopartsの位置からみた相対座標
		var basePosition = decoparts.transform.localPosition;
		var fromPosition = basePosition + routineParam.entryPoint;
		var toPosition   = basePosition + routineParam.sitPoint;
		// sitStartTiming sets how far along entry-to-seat the walk ends; from (0,0,0), to (2,0,0)
		// and a timing of 0.75 give (1.5,0,0).
		var middlePosition = Vector3.Lerp( fromPosition, toPosition, chair.sitStartTiming );

		// 座る位置へ移動.
		GotoWalkLiner( middlePosition );
		yield return null;

		// 手前向きにしてもらう.
		SetDirection( false );

		// 座るモーションループ
		animeManager.Play( CharaAnime.Sitdown );

		// 指定された位置へ移動.
		{
			var t = 0.0f;
			var time = chair.sitTime;
			while( t < time )
			{
				t += Time.deltaTime;
				// t / time passes 1 on the last frame, but Vector3.Lerp clamps it, so the
				// character stops exactly at the seat.
				SetPosition( Vector3.Lerp( middlePosition, toPosition, t / time ) );
				yield return null;
			}
		}
		// playing is true only while the character lies on the chair.
		playing = true;

		// 後ろを向かせる.
		SetDirection( true );
		// 一番寝やすいところへ.
		SetPosition( basePosition + routineParam.sleepPoint );

		// 寝るモーション.(はじめのほう)
		PlayAnimeAsync( CharaAnime.SleepChairBegin );
		yield return null;

		// 指定された秒数か、アボートが来るまで待機.
		PlaySleepingAnimeWithRequestingAbort(
			UnityEngine.Random.Range( chair.minSleepTime, chair.maxSleepTime )
		);
		yield return null;

		// 寝るモーション.(起きそうなほう)
		PlayAnimeAsync( CharaAnime.SleepChairEnd );
		yield return null;

		playing = false;

		SetDirection( false );	// 振り向く

		animeManager.Play( CharaAnime.Situp );

		// 指定された位置へ移動.
		{
			var t = 0.0f;
			var time = chair.sitTime;
			while( t < time )
			{
				t += Time.deltaTime;
				SetPosition( Vector3.Lerp( toPosition, middlePosition, t / time ) );
				yield return null;
			}
		}
		// Needed when sitTime is zero or less, because the slide loop then never runs.
		SetPosition( middlePosition );

		// 立った位置へ移動.
		GotoWalkLiner( fromPosition );
		yield return null;
	}

}
