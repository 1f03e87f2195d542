/*
 * Runs one character's water-coaster ride as a small state machine. DecopartsRoutine assigns a
 * boat through Assign and then loops on currentState: riding point, ride, finish, then ABORT. Each
 * subroutine advances the state itself at its end. The loop breaks on ABORT and the character runs
 * to exitPoint. Any state without a case yields one frame and is checked again. On finish or
 * resume, the splash animation stops, the boat is reset and it is released; resuming also reopens
 * boarding with useMask.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

//	ウォーターコースター
public class CharacterState_Decoparts_WaterCoaster : CharacterState_DecopartsBase
{
	private WaterCoaster               coaster;
	private WaterCoaster.RoutineParam  routineParam;
	private	WaterCoaster.MoveState     currentState;
	
	
	//	コンストラクタ
	public CharacterState_Decoparts_WaterCoaster(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_WaterCoaster)
	{
	}

	
	//	終了通知
	public override void OnFinished()
	{
		base.OnFinished();
		RestoreShadow();
		
		//	アニメーション停止
		if(coaster != null && routineParam != null)
		{
			coaster.StopSplashAnimation();
			coaster.ResetBoat();
			
			//	小舟開放通知
			coaster.ReleaseBoat(routineParam);
		}
	}
	
	//	ルーチン開始直前（起床モーションか走りモーションが再生される前）呼び出される。
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		
		//	アニメーション停止
		if(coaster != null && routineParam != null)
		{
			coaster.StopSplashAnimation();
			coaster.ResetBoat();
			
			//	小舟開放通知
			coaster.ReleaseBoat(routineParam);
			
			//	キャラが入れない判定を緩める
			coaster.CanRide(routineParam.useMask);
		}

		// No yield here, so the cleanup above runs at call time and the base enumerator is
		// returned as is.
		return base.OnDecopartsMoving();
	}
	
	//	ルーチン開始
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		coaster = decoparts.GetComponent<WaterCoaster>();
		// Assign supplies the per-rider data, including boat, points and useMask, that every later
		// step and cleanup reads.
		routineParam  = coaster.Assign(character);
		currentState  = WaterCoaster.MoveState.GO_RIDING_POINT;
		
		while(true)
		{
			switch(currentState)
			{
			//	小舟の搭乗地点まで移動。
			case WaterCoaster.MoveState.GO_RIDING_POINT:
				RunAsyncAndBlockedResume(_GoRidingPoint());
				yield return null;		//	ここで衝突判定が生じるためポーズが入る
				break;
				
			//	搭乗。
			case WaterCoaster.MoveState.RIDING:
				RunAsyncAndBlockedResume(_Riding());
				yield return null;		//	ここで衝突判定が生じるためポーズが入る
				break;
				
			//	搭乗終了
			case WaterCoaster.MoveState.FINISH:
				RunAsyncAndBlockedResume(_Finish());
				yield return null;		//	ここで衝突判定が生じるためポーズが入る
				break;

			default:
				yield return null;		//	ここで衝突判定が生じるためポーズが入る
				break;
			}
			// Only _Finish sets ABORT, so the loop leaves after the full ride sequence.
			if(currentState == WaterCoaster.MoveState.ABORT)
			{
				break;
			}
		}
		
		//	終了場所へ
		GotoRunningLinerNoNormalize(routineParam.exitPoint, false);
		yield return null;		//	ここで衝突判定が生じるためポーズが入る
	}
	
	
	//	小舟の搭乗地点に行くルーチン
	private IEnumerator _GoRidingPoint()
	{
		GotoRunningLinerNoNormalize(routineParam.ridePoint, false);
		yield return null;		//	ここで衝突判定が生じるためポーズが入る
		currentState = WaterCoaster.MoveState.RIDING;
		yield return null;		//	ここで衝突判定が生じるためポーズが入る
	}
	
	//	滑走中
	private IEnumerator _Riding()
	{
		HideShadow();

		//	決まった強制ルートが存在するのでそのとおりに進む
		int animNum = UnityEngine.Random.Range(0,2);
		foreach(WaterCoaster.Route route in routineParam.slidingPoints)
		{
			Vector3 fromPosition = GetPosition();
			Vector3 toPosition   = route.position;
			// The boat follows the same path as the character but shifted 500 along z.
			Vector3 offset        = new Vector3(0.0f, 0.0f, 500.0f);
			
			float fromRotate     = GetRotate();
			float toRotate       = coaster.IsTurned()? -route.charaRotate: route.charaRotate;
			
			float fromBoatRotate = 0.0f;
			float toBoatRotate   = coaster.IsTurned()? -route.boatRotate: route.boatRotate;
			
			// XOR with isRight: for a segment moving left (from.x > to.x), isRight false gives
			// true and isRight true gives false.
			character.SetLeftOrRight(fromPosition.x > toPosition.x ^ route.isRight);
			character.SetFrontOrBack(route.isFront);
			
			// With a single anime this is always 0.
			int randomAnim = UnityEngine.Random.Range(0, route.animes.Length);
			if(route.animes.Length > 1)
			{
				animeManager.PlayLoop(route.animes[animNum]);
			}
			else
			{
				animeManager.PlayLoop(route.animes[randomAnim]);
			}

			coaster.SetLogBoat(routineParam, route);
			
			if(route.isAnimation == true)
			{
				coaster.PlayLogAnimations(routineParam.boat);
			}
			
			if(route.isSplash == true)
			{
				coaster.PlaySpray();
				coaster.PlaySplashAnimation();
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.WATERCOASTER, -1);
			}

			// Boarding reopens at the segment flagged isEnd, before the ride has finished.
			if (route.isEnd == true)
			{
				coaster.CanRide(routineParam.useMask);
			}

			if (route.isRattle == true)
			{
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.ROLLERCOASTER, -1);
			}

			if (route.isCatVoice == true)
			{
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.FishRating1, -1);
			}

			if (route.isStart == true)
			{
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.ROLLERCOASTER2, -1);
			}
			
			float t = 0.0f;
			// Duration uses only the x/y distance; for example, a 3-unit move at slideSpeed 1.5
			// takes 2 s. slideSpeed must be positive.
			float time = ((Vector2)(toPosition - fromPosition)).magnitude / route.slideSpeed;
			
			while(t < time)
			{
				t += Time.deltaTime;
				// percent can pass 1 on the last frame; Lerp and LerpAngle clamp it.
				float percent = (t / time);
				
				//	船は前方に、キャラは座標移動
				routineParam.boat.transform.position = Vector3.Lerp(fromPosition + offset, toPosition + offset, percent);
				routineParam.boat.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, Mathf.LerpAngle(fromBoatRotate, toBoatRotate, percent));

				// The seat offset's x is mirrored when the coaster is turned.
				Vector3 sitOffset = coaster.IsTurned()? new Vector3(-route.sitOffset.x, route.sitOffset.y, route.sitOffset.z): route.sitOffset;
				SetPosition(Vector3.Lerp(fromPosition + sitOffset, toPosition + sitOffset, percent));
				SetRotate(Mathf.LerpAngle(fromRotate, toRotate, percent));
				
				yield return null;		//	ここで衝突判定が生じるためポーズが入る
			}
			// Ends exactly on the route point without the seat offset, which is where the next
			// segment starts from.
			SetPosition(toPosition);
		}
		
		currentState = WaterCoaster.MoveState.FINISH;
		yield return null;		//	ここで衝突判定が生じるためポーズが入る
	}
	
	//	後始末
	private IEnumerator _Finish()
	{
		//	ちょっと余韻を残す
		WaitForSecondWithRequestingAbort(2.0f);
		yield return null;		//	ここで衝突判定が生じるためポーズが入る
		currentState = WaterCoaster.MoveState.ABORT;
		yield return null;		//	ここで衝突判定が生じるためポーズが入る
	}
}
