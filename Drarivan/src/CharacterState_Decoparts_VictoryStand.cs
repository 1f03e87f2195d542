/*
 * Runs one character's part in a victory-stand show, either as an audience member or in a podium
 * role (First, Second or Third). DecopartsRoutine registers with the shared VictoryStand through
 * Assign and walks to the action point. From there, audience members run _AudienceRoutine, while
 * podium characters run _Wait and then _PlayerRoutine. Podium instances drive the audience by
 * writing the playAnime and quit fields of the instances returned by GetAudience. Each playAnime
 * signal releases one audience wait step, and quit ends every audience loop. The stand is released
 * at the end of each routine and again in OnFinished, which also undoes the tilt and hidden shadow
 * left by a toss.
 */
using System.Collections;
using UnityEngine;


public class CharacterState_Decoparts_VictoryStand : CharacterState_DecopartsBase
{
	/// <summary>
	/// Round count shared by the audience wave loop and _TossedAction, so both sides run three
	/// rounds.
	/// </summary>
	private const int MAX_TOSS_COUNT = 3;
	/// <summary>
	/// Seconds each toss arc lasts; the arc's progress is localTime divided by this value.
	/// </summary>
	private const float MAX_TOSS_TIME = 2.0f;

	private VictoryStand VicStand;
	private VictoryStand.RoutineParam param;
	private bool abort = false;
	/// <summary>
	/// Set from another instance by _ForceToQuitAudience and checked by every audience wait and
	/// wave loop. Nothing in this class clears it again.
	/// </summary>
	private bool quit = false;
	/// <summary>
	/// Go signal written by a podium instance through _HaltAudienceWaiting. Each audience wait
	/// spins until it is true and then clears it. Because it is a bool, two signals sent before one
	/// is consumed count as one.
	/// </summary>
	private bool playAnime = false;
	/// <summary>
	/// Set only after the first-place toss finishes. _PlayerRoutine then jumps the character back
	/// to the landing point and plays Glad.
	/// </summary>
	private bool TossHasDone = false;


	//	コンストラクタ
	public CharacterState_Decoparts_VictoryStand (Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_VictoryStand)
	{
	}



	//	終了通知――
	public override void OnFinished()
	{
		base.OnFinished();

		//	変な向きになるとシャレにならないのでリセット
		if(character != null)
		{
			// _TossedAction tilts the character about z, so an interrupted toss would otherwise
			// leave it tilted.
			character.transform.rotation = Quaternion.Euler(Vector3.zero);
		}

		// _TossedAction hides the shadow for the duration of the toss.
		animeManager.SetActiveShadow(true);

		//	オブジェクト開放通知
		if(VicStand != null && param != null)
		{
			// Both fields are set only once DecopartsRoutine has started. On a normal finish,
			// Release has already run inside the routine and runs here a second time.
			VicStand.Release(this, param);
			VicStand.Finish (param);	// 終了通知
		}
	}



	//	ルーチン開始直前（起床モーションか走りモーションが再生される前）呼び出される。
	protected override IEnumerator OnDecopartsMoving()
	{
		//	再開したとき影あったら復活させる
		RestoreShadow();

		//	再開したとき変な角度になっていたら恥ずかしいので補正
		SetRotate(0);

		// This method has no yield of its own, so the two resets above run when it is called, and
		// the base enumerator is returned unchanged.
		return base.OnDecopartsMoving();
	}

	//	ルーチン開始
	protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{
		// The casts throw unless the param is a VictoryStand.RoutineParam and the decoparts is a
		// VictoryStand. OnFinished relies on these two fields.
		param      = (VictoryStand.RoutineParam)_param;
		VicStand   = (VictoryStand)decoparts;

		//	動作中であることを示す
		playing = true;

		//	オブジェクト使用通知
		VicStand.Assign(this, param);

		_RevisionZ();

		//	途中の移動
		if(param.type != VictoryStand.ActionType.Audience)
		{
			// Only podium roles follow the stand's route; audience members go straight to
			// actionPoint.
			Vector3[] route = VicStand.getRoute(param);
			foreach (Vector3 pos in route)
			{
				KeepGotoNoNormalize(pos);
				yield return null;
			}
		}

		//	最終的な移動
		KeepGotoNoNormalize(param.actionPoint);
		yield return null;	//	ここで衝突判定が生じるためポーズが入る

		if (param.type == VictoryStand.ActionType.Audience)
		{
			RunAsyncAndBlockedResume(_AudienceRoutine());
		}
		else     // Player or Doctor
		{
			// The wait ends when everyone is ready, when abort is requested, or on timeout.
			// _PlayerRoutine re-checks readiness and takes its early-release branch if the group
			// never formed.
			RunAsyncAndBlockedResume(_Wait());
			yield return null;
			RunAsyncAndBlockedResume(_PlayerRoutine());
		}
		yield return null;
	}

	//	停止位置取り直し（奥行きに応じて）
	private new void _RevisionZ()
	{
		// Example: a decoparts at z 5.0 with EdgeLength 1.0 gives an edge of 4.0. A character at z
		// 4.5 moves to 3.9, while one at 3.5 stays put. The 'new' modifier hides the base member
		// of the same name.
		Vector3 position = GetPosition();
		float edge = decoparts.transform.localPosition.z - objManager.EdgeLength();
		if(position.z > edge)
		{
			position.z = edge - 0.1f;
			SetPosition(position);
		}
	}

	private IEnumerator _Wait()
	{
		animeManager.PlayLoop(CharaAnime.Wait);
		VicStand.isGetReady(param, true);

		// Starting at zero makes the very first frame take the look-around branch.
		float actionTimer = 0.0f;
		float limit = VicStand.maxWaitTime;

		//	全部準備完了までの間
		while(! VicStand.IsAllGetReadyAction() &&
		      ! RequestingAbort() &&
		      limit > 0.0f)
		{
			//	待機時間
			float dt = Time.deltaTime;
			// When the timer fires, actionTimer is negative by the frame overshoot. In the
			// recruiting-failed branch, the limit is cut by a further half of that overshoot; for
			// example, a 0.02 s overshoot removes another 0.01 s.
			actionTimer -= dt;
			limit       -= dt;

			//	時間になったら
			if (actionTimer < 0.0f)
			{
				//	他ののキャラがいない！かつ　自分まだ作業してない
				if (decoparts.GetGotoDecopartsChara() == 0)
				{
					//	招き猫になる
					character.GotoFreeCatToDecoparts(objManager, false, 4);
				}
				else
				{
					//	一人も来てくれなかったら終わらない
					limit += 0.5f * actionTimer;
				}

				//	キャラ、周囲キョロキョロ
				Character.DIRECTION beforeDirection = character.Direction;

				// Each axis is picked 50/50 on its own, so the facing may not change. The texture
				// refresh below runs only when it did.
				character.SetLeftOrRight(Random.Range(0, 2) == 0);
				character.SetFrontOrBack(Random.Range(0, 2) == 0);
				actionTimer = VicStand.waitActionInterval;

				//	向き変更したら
				if (character.Direction != beforeDirection)
				{
					animeManager.UpdateImage();    //　テクスチャー更新
				}
			}
			yield return null;
		}

		// A timeout or abort with the group still incomplete ends in Heartbroken.
		if (!VicStand.IsAllGetReadyAction())
		{
			PlayAnimeAsync(CharaAnime.Heartbroken, 3);
			yield return null;
		}
	}


	/// <summary>
	/// Audience-side version of _Wait with the same exit conditions. It never recruits a free cat.
	/// </summary>
	private IEnumerator _WaitForOthers()
	{
		animeManager.PlayLoop(CharaAnime.Wait);

		float actionTimer = 0.0f;
		float limit = VicStand.maxWaitTime;

		//	全部準備完了までの間
		while(! VicStand.IsAllGetReadyAction()  &&
		      ! RequestingAbort() &&
		      limit > 0.0f)
		{
			//	待機時間
			float dt = Time.deltaTime;
			limit       -= dt;
			actionTimer -= dt;

			//	時間になったら
			if (actionTimer < 0.0f)
			{
				//	キャラ、周囲キョロキョロ
				Character.DIRECTION beforeDirection = character.Direction;

				character.SetLeftOrRight(Random.Range(0, 2) == 0);
				character.SetFrontOrBack(Random.Range(0, 2) == 0);
				// For example, a waitActionInterval of 1.5 s gives one look-around every 4.5 s.
				actionTimer = VicStand.waitActionInterval * 3;

				//	向き変更したら
				if (character.Direction != beforeDirection)
				{
					animeManager.UpdateImage();    //　テクスチャー更新
				}
			}
			yield return null;
		}
	}


	// 観戦時のルーチン
	private IEnumerator _AudienceRoutine()
	{
		// 全部準備完了までの間 or アニメーションスタート
		if (!playAnime && !RequestingAbort() && !quit)
		{
			// Skipped when a go signal or quit had already arrived before this routine began.
			RunAsyncAndBlockedResume(_WaitForOthers());
			yield return null;
		}

		// 観戦者の出そろった！
		if (VicStand.IsAllGetReadyAction() && !quit)
		{
			//	最前列の方を向く
			SetLookDirection(VicStand.getFirstPersonPosition());

			//	全部準備完了までの間
			while(playAnime == false && !RequestingAbort() && !quit)
			{
				yield return null;
			}
			// Consumes the first signal, which the first-place character sends from _MainAction
			// after drumming or sleeping. Clearing it makes the toss loop wait for a fresh signal.
			playAnime = false;

			//	投げに必要な数以上の人が揃ったら
			if (VicStand.IsSufficientAudienceNum() && !quit)
			{
				float elapsedTime = 0f;
				int count = 0;

				//	ぴょんぴょんしながら手を振る。
				while(count < MAX_TOSS_COUNT && !RequestingAbort() && !quit)
				{
					// Each round waits for the per-toss signal that _TossedAction sends at the
					// start of every toss.
					while(!playAnime && !RequestingAbort() && !quit)
					{
						yield return null;
					}
					playAnime = false;

					//	「ぴょん」
					PlayAnimeAsync(CharaAnime.Jump1);
					yield return null;

					// The quit checks after each await let a forced stop end the loop mid-round.
					if (quit)
					{
						break;
					}

					//	「ふぁあぁ」 - 手を振る
					elapsedTime = 0f;
					// The 1.6 s of waving plus the 0.4 s pause below equal MAX_TOSS_TIME, the
					// length of one toss arc.
					float SwingTimeLimit = 1.6f;
					
					base.animeManager.PlayLoop(CharaAnime.KeepSwingUpArms);
					
					while (elapsedTime < SwingTimeLimit && !quit)
					{
						elapsedTime += Time.deltaTime;
						yield return null;
					}

					PlayAnimeAsync(CharaAnime.SwingDownArms);
					yield return null;

					if (quit)
					{
						break;
					}
					
					base.animeManager.Play(CharaAnime.Wait);
					
					elapsedTime = 0.0f;
					float DelayTimeLimit = 0.4f;
					
					while(elapsedTime < DelayTimeLimit && !quit)
					{
						elapsedTime += Time.deltaTime;
						yield return null;
					}

					// The count advances only when a round completes.
					count++;

					if (quit)
					{
						break;
					}
				}
			}
		}
		else     // 足りない
		{
			// Reached when the group never became ready or quit was already set.
			PlayAnimeAsync(CharaAnime.Heartbroken2);
			yield return null;
		}


		//	停止位置取り直し（奥行きに応じて）
		_RevisionZ();

		GotoWalkLinerNoNormalize(param.landingPoint, null, 1.0f);

		//	使用終了通知
		VicStand.Release(this, param);

		playing = false;
		yield return null;
	}

	// 招き猫たちを観戦させる
	private void _HaltAudienceWaiting()
	{
		CharacterState_Decoparts_VictoryStand[] audiences = VicStand.GetAudience();

		foreach(CharacterState_Decoparts_VictoryStand audience in audiences)
		{
			// Null slots in the audience array are skipped.
			if (audience != null)
			{
				audience.playAnime = true;   // 準備完了判定を通してやる。
			}
		}
	}

	private void _ForceToQuitAudience()
	{
		CharacterState_Decoparts_VictoryStand[] audiences = VicStand.GetAudience();

		foreach(CharacterState_Decoparts_VictoryStand audience in audiences)
		{
			if (audience != null)
			{
				audience.quit = true;   // 観戦を終了させる。
			}
		}
	}

	// プレイヤ用ルーチン
	private IEnumerator _PlayerRoutine()
	{
		//	終了準備中ではなく、メンバがそろっている
		if (! RequestingAbort() && VicStand.IsAllGetReadyAction())
		{
			//	目標の設定
			SetLookDirection(param.landingPoint);
			// Jumps from the action point to the landing point before performing.
			PlayJumpMotionAsync(param.landingPoint);
			yield return null;

			// メインの演技
			RunAsyncAndBlockedResume(_MainAction(param.type));
			yield return null;


			//	終了準備
			// オブジェクト開放通知
			VicStand.Release(this, param);

			// Cleared only after the stand has been released.
			playing = false;

			// 立ち止まる位置取り直し（奥行きに応じて）
			_RevisionZ();

			//	「終了してからしばらく経つまでまた招き猫になれない」設定
			character.LastUseDecopartsTime = GameController.GetNowTime();

			//	入場位置に戻る
			SetLookDirection(param.entryPoint);

			//	トスに使われてたら着地点まで飛んでくる
			if(param.type == VictoryStand.ActionType.First && TossHasDone)
			{
				// First place only, after a toss: jumps from the toss spot back to the landing
				// point.
				SetLookDirection(param.landingPoint);
				PlayJumpMotionAsync(param.landingPoint, 10.8f, 2.6f);
				yield return null;

				//	喜びモーション（向きは通常に転がってきた扱いに合わせておく）
				character.Direction = decoparts.IsTurned() ? Character.DIRECTION.Right : Character.DIRECTION.Left;
				PlayAnimeAsync(CharaAnime.Glad);
				yield return null;
			}

			//	入場位置から終了位置に飛ぶ。
			//	入場位置に戻ってから終了位置に（走って）戻る設定だと、終了位置が画面外に出る場合において
			//	画面外 → 画面内 → 画面外　というのを防ぎたい。
			Vector3 EndPos = VicStand.getEndPosition(param.characterIndex);

			SetLookDirection(EndPos);
			PlayJumpMotionAsync(EndPos, 10.8f, 2.6f);
			yield return null;
		}
		//	予め終了要請が来てる場合
		else
		{
			// Early branch, taken on abort or an incomplete group: release at once and leave
			// without performing.
			VicStand.Release(this, param);

			playing = false;

			//	立ち止まる位置取り直し（奥行きに応じて）
			_RevisionZ();

			//	「終了してからしばらく経つまでまた招き猫になれない」設定
			character.LastUseDecopartsTime = GameController.GetNowTime();

			//	終了位置に戻る
			GotoRunningOrWalkNoNormalizeIfAbort(VicStand.getEndPosition(param.characterIndex));
			yield return null;
		}
	}

	// メインの演技
	private IEnumerator _MainAction(VictoryStand.ActionType type)
	{
		int     probability   = VicStand.ProbabilityGetAngry;
		// Example: ProbabilityAllSleeping 30 passes for rolls 0..29 out of 0..99, which is 30%.
		// The roll is made per call, so each podium character rolls separately.
		bool    AllSleep      = VicStand.ProbabilityAllSleeping > UnityEngine.Random.Range(0, 100) ? true : false;

		switch (type)
		{
			case VictoryStand.ActionType.First:
				// 寝る？
				if (AllSleep == true)
				{
					RunAsyncAndBlockedResume(_Sleeping());
					yield return null;

					// This releases the audience's first wait. No per-toss signals follow, so an
					// audience toss loop only ends through the quit set below.
					_HaltAudienceWaiting();
				}
				else
				{
					// どんどん！
					PlayAnimeAsync(CharaAnime.DrumNoTool, 3);
					yield return null;

					// The second drum roll faces the other way; the direction is mirrored when the
					// stand is turned.
					character.Direction = decoparts.IsTurned() ? Character.DIRECTION.Left : Character.DIRECTION.Right;

					PlayAnimeAsync(CharaAnime.DrumNoTool, 3);
					yield return null;

					PlayAnimeAsync(CharaAnime.Turn);
					yield return null;

					//	振り向いたら手を天に突き上げる！
					character.Direction = decoparts.IsTurned() ? Character.DIRECTION.Right : Character.DIRECTION.Left;
					PlayAnimeAsync(CharaAnime.FishingSuccessWait);

					// Holds the raised-arms pose for about 0.3 s of frame time.
					for (float t=0; t<0.3f; t+=Time.deltaTime)
						yield return null;

					//	招き猫数が足りてたら
					if (VicStand.IsSufficientAudienceNum())
					{
						//	招き猫にどんどん投げてもらう！
						_HaltAudienceWaiting();

						//	投げが終わるまで待つ
						Vector3 centerPosition = VicStand.getTossPosition();

						SetLookDirection(centerPosition);
						PlayJumpMotionAsync(centerPosition);
						yield return null;

						RunAsyncAndBlockedResume(_TossedAction());
						yield return null;

						// The only place the toss flag is set.
						TossHasDone = true;
					}
					else
					{
						//	足りない
						_HaltAudienceWaiting();
					}
				}

				// Every First-place path ends by forcing the audience out, so their routines walk
				// off and release the stand.
				_ForceToQuitAudience();
				break;
			case VictoryStand.ActionType.Second:
				// 寝る？
				if (AllSleep == true)
				{
					RunAsyncAndBlockedResume(_Sleeping());
					yield return null;
				}
				else if(probability < UnityEngine.Random.Range(0, 100))
				{
					// Reached when the roll beats ProbabilityGetAngry; with a value of 20, rolls
					// 21..99 pass. Range(1,100) yields 1..99, and only 51..99 pass, so FarmCare
					// plays 49 times in 99 and the triple Glad plays otherwise.
					if(50 < UnityEngine.Random.Range(1, 100))
					{
						// 喜ぶ
						PlayAnimeAsync(CharaAnime.FarmCare);
						yield return null;
					}
					else
					{
						// うれピョンピョン
						const int Max_Count = 3;

						for(int count = 0; count < Max_Count; count++)
						{
							PlayAnimeAsync(CharaAnime.Glad);
							yield return null;
						}
					}
				}
				else
				{
					// 怒る
					PlayAnimeAsync(CharaAnime.Angry);
					yield return null;
				}
				break;
			case VictoryStand.ActionType.Third:
				// 寝る？
				if (AllSleep == true)
				{
					RunAsyncAndBlockedResume(_Sleeping());
					yield return null;
				}
				else
				{
					PlayAngryOrHeartBrokenAnimeAsync();
					yield return null;
				}

				break;
		}
	}

	private IEnumerator _Sleeping()
	{
		// キャラクターが寝てるポーズを作る
		animeManager.Play(CharaAnime.SleepBegin);
		yield return null;	//	ここで衝突判定が生じるためポーズが入る

		
		animeManager.PlayLoop(CharaAnime.Sleeping);
		yield return null;	//	ここで衝突判定が生じるためポーズが入る
		
		// Sleeps a random float time between minSleepTime and maxSleepTime, cut short if abort is
		// requested.
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(VicStand.minSleepTime, VicStand.maxSleepTime));
		yield return null;	//	ここで衝突判定が生じるためポーズが入る

		animeManager.Play(CharaAnime.Situp);
		yield return null;

		yield break;
	}

	private IEnumerator _TossedAction()
	{
		// 回転させる。

		Vector3 calibratePosition;

		if (! VicStand.IsTurned())
		{
			// The tilt and seating offset differ when the stand is turned: 110° instead of 75°.
			character.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 75.0f);
			calibratePosition = new Vector3(1.30f, 0.60f, -0.012f );
		}
		else
		{
			character.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 110.0f);
			calibratePosition = new Vector3(1.08f, 1.15f, -0.012f);
		}

		// Kept as the origin of every arc and restored after the last toss.
		Vector3 basePosition = character.transform.position;
		Vector3 height  = new Vector3(0.0F, 0.0f, 0.0f);

		character.transform.position = basePosition + height + calibratePosition;
		animeManager.PlayLoop(CharaAnime.Jump2);
		animeManager.SetActiveShadow(false);

		// 何も変わってない状態から飛ぶ
		float localTime = 0.0f;

		for (int count = 0; count < MAX_TOSS_COUNT; count++)
		{
			// One signal per toss, matching one audience wave round.
			_HaltAudienceWaiting();

			localTime = 0.0f;
			float animeTime = animeManager.GetAnimeLength(CharaAnime.Jump1);
			while (localTime < animeTime)
			{
				localTime += Time.deltaTime;
				yield return null;
			}

			localTime = 0.0f;
			// この時間で着地！
			while (localTime < MAX_TOSS_TIME)
			{
				// Lift follows calcHeight with q 2.5: it is 0 at the start, 2.5 at 1.0 s, and 0
				// again at 2.0 s.
				height.y = calcHeight(1.00f, 2.5f, Mathf.Clamp01(localTime / MAX_TOSS_TIME));
				character.transform.position = basePosition + height + calibratePosition;
				
				localTime += Time.deltaTime;
				yield return null;
			}
			
			localTime = 0f;

			animeTime = animeManager.GetAnimeLength(CharaAnime.SwingDownArms);
			while (localTime < animeTime)
			{
				localTime += Time.deltaTime;
				yield return null;
			}
		}

		//	ホントは角度をも昔の位置に戻した方がいいと思うが、なんかしんらないけどおかしくなるので省略
		character.transform.rotation = Quaternion.Euler(Vector3.zero);
		// Snaps back to the pre-toss position.
		character.transform.position = basePosition;
		animeManager.SetActiveShadow(true);

		yield break;
	}


	//	ルートから現在地点の高さを決定。
	private float calcHeight (float a, float q, float t)
	{
		// A non-positive a or q gives no lift.
		if (a <= 0 || q <= 0)
		{
			return 0.0f;
		}
		
		// Substituting b gives y = q·(1−(2t−1)²), so a only guards the call and does not change
		// the shape. With a = 1 and q = 2.5, b ≈ 1.58: t = 0 gives 0, t = 0.5 gives 2.5, and t = 1
		// gives 0.
		float b = Mathf.Sqrt(q / a);
		float c = 2f * b * t;
		float y = -a * Mathf.Pow (c - b, 2) + q;
		
		return y;
	}
}
