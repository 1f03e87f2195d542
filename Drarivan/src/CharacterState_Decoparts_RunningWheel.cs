/*
 * Runs a character through a running-wheel part. It jumps along the landingPoints route, then
 * either runs in place while the wheel spins or dives onto the action point. It then sits for a
 * random time and jumps to the exit. routineParam is set at the start of DecopartsRoutine, and
 * that is what lets OnFinished and OnDecopartsMoving call the part's Finish with its useFlag; both
 * also turn the shadow back on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterState_Decoparts_RunningWheel : CharacterState_DecopartsBase
{
	/** パラメータ */
	private RunningWheel.RoutineParam routineParam = null;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_Decoparts_RunningWheel(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_RunningWheel) { }

	/// <summary>
	/// ステート終了
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();
		// 影を戻す
		animeManager.SetActiveShadow(true);
		RestoreShadow();

		if (decoparts != null 
			&& routineParam != null)
		{
			((RunningWheel)decoparts).Finish(routineParam.useFlag);
		}
	}

	/// <summary>
	/// 移動遷移時あった場合の処理
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		// 影を戻す
		animeManager.SetActiveShadow(true);
		RestoreShadow();

		if (decoparts != null 
			&& routineParam != null)
		{
			((RunningWheel)decoparts).Finish(routineParam.useFlag);
		}

		// This method contains no yield, so it is not an iterator: the shadow restore and Finish
		// run as soon as it is called, and the base's enumerator is handed back unchanged.
		return base.OnDecopartsMoving();
	}

	/// <summary>
	/// ルーチンワークをオーバーライド
	///
	/// 戻り値について。
	/// trueに設定することでルーチン終了後、直ちに次のステートに移行できます。
	/// falseに設定するとCharacterStateBase.normalizeWaitの秒数分だけ余韻を残してから次のステートに移行します
	/// ステート側で時間制御をしたい時はfalseを設定すると良いです。
	///
	/// 召喚やProtagonist、BigGirl等の特殊状態に移行すると"強制的に"ステート終了するので、
	/// dontInterruptをtrueに設定している場合は必ず制御を返すルーチンワークを書くこと。
	/// さもないとステート終了処理が行われなくなり、製作は非常に困難になります。
	/// </summary>
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (RunningWheel.RoutineParam)param_;
		Vector3 basePosition = decoparts.transform.localPosition;
		RunningWheel wheel = decoparts.GetComponent<RunningWheel>();

		// Entry, action and exit are offsets from the part's position, while the landingPoints
		// route is used as given.
		Vector3 fromPosition = basePosition + routineParam.entryPoint;
		Vector3 toPosition = basePosition + routineParam.actionPoint;
		Vector3 exitPosition = basePosition + routineParam.exitPoint;

		RunAsyncAndBlockedResume(_GoLandingPoint());
		yield return null;

		// Wherever the route ended becomes the start of the dive arc.
		Vector3 middlePosition = GetPosition();

		// 座ったりタンブルしたり
		if(routineParam.actionType == RunningWheel.ActionType.Run)
		{
			// 座った時の方向
			Character.DIRECTION sitDirection = (Character.DIRECTION)(((fromPosition.x < toPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | ((routineParam.useFlag != 1) ? Character.DIRECTION.Back : Character.DIRECTION.Front));

			// 座る
			character.Direction = sitDirection;
			// Run type: facing is Right when the entry lies at lower x than the action point, and
			// Back unless useFlag is 1, which gives Front.
			wheel.PlayWheelAnimation();
			animeManager.PlayLoop(CharaAnime.Run);
		}
		else if (routineParam.actionType == RunningWheel.ActionType.Tumble)
		{
			// 向きを調整
			SetLookDirection(toPosition);
			
			// ジャンプ
			Bezier2 bezier = new Bezier2(middlePosition, (toPosition + middlePosition) * 0.5f + Character.JumpVector * routineParam.diveJumpHeight, toPosition);

			// Tumble type: after Jump1 the character follows the arc over actionTime seconds, with
			// the arc's offset scaled by diveJumpHeight.
			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;
			animeManager.Play(CharaAnime.Jump2);

			// タンブル
			float t = 0.0f;
			float time = routineParam.actionTime;
			bool switchAnime = false;
			while (t < time)
			{
				// 進行
				t += Time.deltaTime;

				// 正規化(Lerp保障じゃないから明示的にClampしておく)
				float normalize = Mathf.Clamp01(t / time);

				// Dive replaces Jump2 once, on the first frame the normalized progress passes
				// action2StartTiming. Example: an actionTime of 1.0 and a timing of 0.6 switch the
				// clip on the first frame after 0.6 seconds.
				if (!switchAnime && normalize > routineParam.action2StartTiming)
				{
					animeManager.Play(CharaAnime.Dive);
					switchAnime = true;
				}

				// 終点到達
				SetPosition(bezier.GetPointAtTime(normalize));
				
				yield return null;
			}

			// エフェクト処理
			if(wheel != null){
				wheel.EmmitDustParticle();
			}
			
			// 次に座る時の始点
			middlePosition = fromPosition + routineParam.diveLandingOffset;
		}

		// 目的位置
		SetPosition(toPosition);

		// 座る時間
		float sitTime = UnityEngine.Random.Range(routineParam.minSitTime, routineParam.maxSitTime);
		// Every action type ends up placed on the action point before the sit. The sit lasts a
		// random float between minSitTime and maxSitTime, both ends included, and an abort request
		// can cut it short.
		WaitForSecondWithRequestingAbort(sitTime);
		yield return null;
		
		// 終点座標
		character.Direction = (Character.DIRECTION)(((toPosition.x < exitPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | ((routineParam.useFlag != 1) ? Character.DIRECTION.Back : Character.DIRECTION.Front));
		// Facing toward the exit uses the same useFlag rule for Front or Back before the jump out.
		PlayJumpMotionAsync(exitPosition);
		yield return null;
	}

	// ランディングポイントへ移動
	private IEnumerator _GoLandingPoint()
	{
		// 修正位置へ移動
		foreach (RunningWheel.Route route in routineParam.landingPoints)
		{
			// Each route leg jumps from wherever the character is to route.p. The side flag is
			// true when the target lies at lower x, and route.turn inverts it; route.front picks
			// front or back. An empty route only waits one frame.
			Vector3 fromPosition = GetPosition();
			Vector3 toPosition = route.p;

			character.SetLeftOrRight((fromPosition.x > toPosition.x) ^ route.turn);
			character.SetFrontOrBack(route.front);

			PlayJumpMotionAsync(toPosition);
			yield return null;
		}

		yield return null;
	}
}
