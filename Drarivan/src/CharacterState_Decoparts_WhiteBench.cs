/*
 * Walks a character to a point partway between the bench entry and the seat, then slides it onto
 * the seat over sitTime. Depending on routineParam.sleep, it either sleeps in the sleep pose or
 * sits for a random time. It then slides back to the midpoint and walks out to the entry.
 * OnFinished releases the bench with useMask when the routine had started.
 */
using UnityEngine;
using System.Collections;

//
//	キャラの状態「ベンチで寝る」
//
public class CharacterState_Decoparts_WhiteBench : CharacterState_DecopartsBase
{


	private WhiteBench.RoutineParam routineParam;
	

	//	コンストラクタ
	public CharacterState_Decoparts_WhiteBench(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_WhiteBench)
	{
	}

	
	//	終了通知
	public override void OnFinished()
	{
		base.OnFinished();
		
		//	オブジェクト開放通知
		if(decoparts != null && routineParam != null)
		{
			((WhiteBench)decoparts).Finish(routineParam.useMask);
		}
	}
	
	
	//	ルーチン開始
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (WhiteBench.RoutineParam)param_;
		
		
		Vector3 basePosition   = decoparts.transform.localPosition;
		Vector3 fromPosition   = basePosition + routineParam.entryPoint;
		Vector3 toPosition     = basePosition + routineParam.sitPoint;
		// Example: entry (0,0,0), seat (2,0,0) and sitStartTiming 0.75 give a midpoint of
		// (1.5,0,0).
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, routineParam.sitStartTiming);

		
		KeepGotoNoNormalize(middlePosition);
		yield return null;		//	ここで衝突判定が生じるためポーズが入る

		SetDirection(false);
		animeManager.Play(CharaAnime.Sitdown);

		//	ベンチに座る為の移動
		{
			float t = 0.0f;
			float time = routineParam.sitTime;
			
			while(t < time)
			{
				t += Time.deltaTime;
				
				SetPosition(Vector3.Lerp(middlePosition, toPosition, t/time));
				yield return null;
			}
		}
		// Snaps to the seat, which also covers a zero sitTime that skips the loop.
		SetPosition(toPosition);

		if(routineParam.sleep == true)
		{
			// キャラクターとの重なりを消す処理から
			playing = true;
			
			// 寝ているポーズを作る
			SetDirection (true);
			// The sleep pose uses its own sleepPoint rather than the seat position.
			SetPosition(basePosition + routineParam.sleepPoint);
			PlayAnimeAsync(CharaAnime.SleepChairBegin);
			yield return null;	//	ここで衝突判定が生じるためポーズが入る

			// Sleeps a random time between minActionTime and maxActionTime, cut short if abort is
			// requested.
			PlaySleepingAnimeWithRequestingAbort(UnityEngine.Random.Range(routineParam.minActionTime, routineParam.maxActionTime));
			yield return null;	//	ここで衝突判定が生じるためポーズが入る

			PlayAnimeAsync(CharaAnime.SleepChairEnd);
			yield return null;	//	ここで衝突判定が生じるためポーズが入る
			SetDirection (false);

			// playing is true only while in the sleep pose.
			playing = false;
		}
		else
		{
			// 座りモーション
			animeManager.PlayLoop(CharaAnime.Sit);
			
			//	座りモーション時間分待つ
			WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(routineParam.minActionTime, routineParam.maxActionTime));
			yield return null;		//	ここで衝突判定が生じるためポーズが入る
		}

		//	間の位置に戻る
		animeManager.Play(CharaAnime.Situp);
		{
			float t = 0.0f;
			float time = routineParam.sitTime;
			
			while(t < time)
			{
				t += Time.deltaTime;
				
				SetPosition(Vector3.Lerp(toPosition, middlePosition, t/time));
				yield return null;
			}
		}
		// Snaps to the midpoint so the walk out starts exactly there.
		SetPosition(middlePosition);

		//	入口へ
		GotoWalkLinerNoNormalize(fromPosition);
		yield return null;		//	ここで衝突判定が生じるためポーズが入る
	}
}
