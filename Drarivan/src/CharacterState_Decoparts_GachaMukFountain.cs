/*
 * Drives one character through the decoration's fountain routine, from an entry point to an action
 * point and back. DecopartsRoutine reads a GachapinMockFountain.RoutineParam and takes one of two
 * paths. In the Sit path the character hops from a middle point down to the action point, sits for
 * a random time, and hops back up. In the RandomPose path the character stands at the action point
 * and loops randomly chosen dance animations until a random play time ends. The routine stores the
 * fountain and its parameters in fields so that OnFinished can later hand useFlag back through
 * fountain.Finish.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// キャラクター行動制御：デコパーツガチャピンムクの噴水用ルーチン
/// </summary>
public class CharacterState_Decoparts_GachaMukFountain : CharacterState_DecopartsBase
{
	//==============================================================================
	// 変数群
	//==============================================================================
	//----------------------------------------------------------------
	// 制御変数
	//----------------------------------------------------------------
	private GachapinMockFountain fountain = null;
	/// <summary>
	/// Set only by DecopartsRoutine. While it is null, OnFinished skips the call to
	/// fountain.Finish.
	/// </summary>
	private GachapinMockFountain.RoutineParam routineParam = null;

	/// <summary>
	/// Serialized so it shows in the inspector. It becomes true once the Sit path starts its
	/// sit-down animation, and false when the RandomPose path starts. Nothing in this class reads
	/// it back.
	/// </summary>
	[SerializeField]
	bool sitting = false;

	//==============================================================================
	// 関数群
	//==============================================================================
	//----------------------------------------------------------------
	// インスタンス生成のみ行い初期化は行ってないため
	// 呼び出し側で引数をセットし、Initialize()を呼び出してインスタンスを初期化する必要がある
	//----------------------------------------------------------------
	public CharacterState_Decoparts_GachaMukFountain(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_GachaMukFountain)
	{
	}

	//----------------------------------------------------------------
	// ステートを終了する
	//----------------------------------------------------------------
	public override void OnFinished()
	{
		// The shadow is restored before anything else, so it comes back even if the state ends
		// during a routine step that changed it.
		RestoreShadow();
		// ディレイを抜けても大丈夫なように基底クラスの終了処理を先にしとく
		base.OnFinished();

		// 終了処理
		if (decoparts != null && (routineParam != null))
		{
			// The fountain gets back the same useFlag that was passed in through the routine
			// parameters.
			fountain.Finish(routineParam.useFlag);
		}
	}

	//----------------------------------------------------------------
	// デコパーツとの距離が閾値を下回った
	//----------------------------------------------------------------
	protected override IEnumerator OnDecopartsMoving()
	{
		// Leaving range restores the shadow and resets the decoration's scale and rotation to
		// identity before the base class's leaving behaviour runs.
		RestoreShadow();
		if (decoparts != null)
		{
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero );
		}
		// The base enumerator is handed to RunAsyncAndBlockedResume instead of being returned, and
		// this override yields once after that.
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}
 
	//----------------------------------------------------------------
	// ルーチン
	// param = 決められた順番の配列を渡すこと
	//----------------------------------------------------------------
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// キャスト
		routineParam = (GachapinMockFountain.RoutineParam)param_;
		// The fountain component is fetched from the decoration's GameObject. OnFinished needs it
		// to be assigned here.
		fountain = decoparts.GetComponent<GachapinMockFountain>();

		Vector3 fromPosition = routineParam.entryPoint;
		Vector3 toPosition = routineParam.actionPoint;
		Vector3 middlePosition = routineParam.middlePoint;

		// Each movement call is followed by a yield, so control returns before the next step
		// starts.
		KeepGotoNoNormalize( fromPosition );
		yield return null;

		playing = true;
		if ( routineParam.actionType == GachapinMockFountain.ActionType.Sit )
		{
			KeepGotoNoNormalize( middlePosition );
			yield return null;

			// 適切な方向を向き、アニメーションを再生する
			Character.DIRECTION sitDirection
				= (Character.DIRECTION)((fromPosition.x < toPosition.x ? Character.DIRECTION.Left : Character.DIRECTION.Right) |
				((fromPosition.y < toPosition.y + 0.3f) ? Character.DIRECTION.Front : Character.DIRECTION.Back));
			// The side is Left when the entry point lies left of the action point (from.x < to.x),
			// otherwise Right. Front is used when the entry is lower than the action point plus
			// 0.3. For example, from (0,0) and to (1,0) give Left|Front, and from (2,1) and to
			// (1,0) give Right|Back.
			character.Direction = sitDirection;
			animeManager.Play(CharaAnime.Sitdown2, null);
			sitting = true;

			// ぴょーんと降りる
			float timer = 0;
			float timerMax = routineParam.actionTime;
			// The descent takes actionTime seconds. Vector3.Lerp clamps t, so the last frame's
			// overshoot stays at toPosition. If actionTime is zero or less, the loop is skipped
			// and the next line snaps the character into place.
			while (timer < timerMax)
			{
				timer += Time.deltaTime;
				SetPosition( Vector3.Lerp( middlePosition, toPosition, timer / timerMax ) );
				yield return null;
			}
			animeManager.PlayLoop(CharaAnime.Sit2);  // エフェクト再生時にループアニメーションを設定するためこの位置にしておく
			// Snaps to the exact target, because the loop can stop one frame short of t = 1.
			SetPosition(toPosition);

            // 座る
			WaitForSecondWithRequestingAbort(Random.Range(routineParam.minActionTime, routineParam.maxActionTime));
			// The sit time is drawn as a float from minActionTime up to maxActionTime, and an
			// abort request can end it early.
			yield return null;

			// 意味なく向く（左右どっちを向いても仕様上問題なし、戻るアニメーションを再生するため固定にしない）
			SetLookDirection(fromPosition);
			
			// ぴょーんと上がる
			animeManager.Play(CharaAnime.Situp2);
			timer = 0;
			// The rise back to the middle point is timed by actionStartTiming, not by actionTime.
			timerMax = routineParam.actionStartTiming;
			while (timer < timerMax)
			{
				timer += Time.deltaTime;
				SetPosition( Vector3.Lerp( toPosition, middlePosition, timer / timerMax ) );
				yield return null;
			}
			SetPosition(middlePosition);
			// playing is cleared before the walk out, so the exit is no longer counted as playing.
			playing = false;

			// 退場
			GotoWalkLinerNoNormalize( fromPosition );
			yield return null;
		}
		else if ( routineParam.actionType == GachapinMockFountain.ActionType.RandomPose )
		{
			// This path never uses middlePoint. The character walks straight to the action point.
			sitting = false;
			KeepGotoNoNormalize( toPosition );
			yield return null;

			float nowTime = 0;
			// The total dance time is a random float between minPlayTime and maxPlayTime. The loop
			// below also stops at once when an abort is requested.
			float waitTime = Random.Range( routineParam.minPlayTime, routineParam.maxPlayTime );
			float actionTime = 0;			// 踊りだした時間
			float actionInterval = 0;		// 踊っている間隔(秒)

			animeManager.Play(CharaAnime.Wait);
			SetPosition( toPosition );

			while ( nowTime < waitTime && RequestingAbort() == false )
			{
				// 踊りの間隔が0か、現在踊り終わっている場合
				if ( actionTime == 0 )
				{
					// The integer Random.Range excludes its upper bound, so rand is 0, 1 or 2,
					// each with equal chance.
					int rand = Random.Range( 0, 3 );
					if( rand == 0 )
					{
						// Each dance runs for a whole number of animation cycles. For example, a
						// 0.5 s cossack clip gives a 4 s interval, and a 0.5 s pose clip gives 2
						// s.
						actionInterval
							= animeManager.GetAnimeLength( CharaAnime.GachaMukCossack ) * 8;
						animeManager.PlayLoop( CharaAnime.GachaMukCossack );
					}
					else if( rand == 1 )
					{
						actionInterval
							= animeManager.GetAnimeLength( CharaAnime.GachaMukHandclap ) * 6;
						animeManager.PlayLoop( CharaAnime.GachaMukHandclap );
					}
					else if( rand == 2 )
					{
						actionInterval
							= animeManager.GetAnimeLength( CharaAnime.GachaMukPose ) * 4;
						animeManager.PlayLoop( CharaAnime.GachaMukPose );
					}
				}

				// 制御時間を加算
				nowTime += Time.deltaTime;
				actionTime += Time.deltaTime;

				// ポーズ経過時間が今回のポーズ時間を超えた場合
				if ( actionInterval < actionTime)
				{
					// Resetting to 0 makes the next frame pick a new random dance. That dance can
					// be the same one again.
					actionTime = 0;
				}
				yield return null;
			}

			playing = false;

			// 退場
			GotoWalkLinerNoNormalize( fromPosition );
			yield return null;
		}
	}
}
