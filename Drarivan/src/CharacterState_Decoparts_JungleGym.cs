/*
 * Drives a character through one visit to a jungle gym: it walks along a path of nodes, jumps into
 * a seat to sit, or jumps into a tunnel to play and sleep, depending on the animeType in the
 * routine parameter. DecopartsRoutine stores that parameter and the character's shadow sprite in
 * fields, then runs one of WalkIn, SitOn or SleepOn. OnFinished and OnDecopartsMoving later read
 * the same fields to release the jungle gym and make the shadow opaque again. Each point taken
 * from the parameter is relative to the jungle gym, so each use adds the jungle gym's
 * localPosition before moving the character.
 */
using System.Collections;

using UnityEngine;

#pragma warning disable 168

/// <summary>
/// ジャングルジム
/// </summary>
public class CharacterState_Decoparts_JungleGym : CharacterState_DecopartsBase
{
	/// <summary>
	/// パラメーター
	/// </summary>
	private JungleGym.RoutineParam m_Param = null;

	/// <summary>
	/// 影
	/// </summary>
	private exSprite m_Shadow = null;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="chara"></param>
	/// <param name="anime"></param>
	/// <param name="param"></param>
	/// <param name="resume"></param>
	public CharacterState_Decoparts_JungleGym(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_JungleGym)
	{
	}

	/// <summary>
	/// 終了
	/// </summary>
	public override void OnFinished()
	{
		// The base finish runs first. The jungle gym is released with the stored useMask only when
		// DecopartsRoutine has already stored its parameter, so a state finished before the
		// routine ran skips that call.
		base.OnFinished();

		// 使い終わったから、ジャングルジムのアクション終了
		if (decoparts != null && m_Param != null)
		{
			((JungleGym)decoparts).Finish(m_Param.useMask);
		}

		// 影を戻す
		if (m_Shadow != null)
		{
			// Sit and Sleeping set the shadow's alpha to 0 while the character is inside the
			// jungle gym, and alpha 1 here undoes that whether or not the routine reached its end.
			m_Shadow.color = new Color(1f, 1f, 1f, 1f);
		}
	}

	/// <summary>
	/// 移動開始
	/// </summary>
	/// <returns></returns>
	protected override IEnumerator OnDecopartsMoving()
	{
		// 影を戻す
		if (m_Shadow != null)
		{
			m_Shadow.color = new Color(1f, 1f, 1f, 1f);
		}

		if (m_Param != null)
		{
			if (decoparts != null)
			{
				// 座標系はジャングルジムに親子関係で所属しているので、それを加味して座標を求める
				var basePosition = decoparts.transform.localPosition;
				// Places the character on the entry point before the base moving routine runs; for
				// example, a jungle gym at (10, 2, 0) with entryPoint (-1, 0, 0) gives (9, 2, 0).
				// This step is skipped while no parameter is stored.
				this.SetPosition(basePosition + m_Param.entryPoint);
			}
		}

		// ベースの停止処理を実行するとこまで進んだら、
		// ベースの実行よりこちらを先に終了させる必要がある
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);

		yield return null;
	}

	/// <summary>
	/// ルーチン
	/// </summary>
	/// <param name="_param"></param>
	/// <param name="resumed"></param>
	/// <returns></returns>
	protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{
		// Kept in a field because OnFinished and OnDecopartsMoving need useMask and entryPoint
		// after this routine has returned or been cut short.
		m_Param = (JungleGym.RoutineParam)_param;
		playing = true;

		// 影を参照
		m_Shadow = character.transform.Find("Shadow").GetComponent<exSprite>();
		
		// An animeType other than Walk, Sit or Sleeping matches no case, so the routine only
		// toggles playing and ends without moving the character.
		switch (m_Param.animeType)
		{
			case CharaAnime.Walk:
				RunAsyncAndBlockedResume(WalkIn());
				yield return null;
				break;
			case CharaAnime.Sit:
				m_Shadow.color = new Color(1f, 1f, 1f, 0f);
				RunAsyncAndBlockedResume(SitOn());
				yield return null;
				break;
			case CharaAnime.Sleeping:
				m_Shadow.color = new Color(1f, 1f, 1f, 0f);
				RunAsyncAndBlockedResume(SleepOn());
				yield return null;
				break;
		}

		playing = false;
	}

	/// <summary>
	/// ジャングルジムを歩いて移動する
	/// </summary>
	/// <returns></returns>
	private IEnumerator WalkIn()
	{
		// 初期位置
		var basePosition = decoparts.transform.localPosition;

		// ジャングルジム内部で設定されている座標は
		// ジャングルジムからの相対値なので、
		var entryPoint = basePosition + m_Param.entryPoint;

		// 歩くノードの座標群を設定する
		var walkPathes = new Vector3[m_Param.walkPathes.Length];
		for (int i = 0; i < m_Param.walkPathes.Length; ++i)
		{
			walkPathes[i] = basePosition + m_Param.walkPathes[i];
		}

		// まずは背景の前に行く。
		// 一番上の座標が背景より上で、
		// それより下の座標が背景より前になるので、
		// その演算を簡単に行うためにもキャラを
		// 背景の前に出しておく。
		this.character.SetBack();

		// 歩く
		{
			for (int i = 0; i < walkPathes.Length; ++i)
			{
				var toPos = walkPathes[i];
				// Each segment starts from the character's current position rather than from the
				// previous node, so the first segment starts wherever the character stood when
				// WalkIn began.
				var fromPos = GetPosition();

				// 移動速度から正規化する
				var limit = ((Vector2)(toPos - fromPos)).magnitude / character.WalkSpeed;

				// limit is the segment duration in seconds: the x/y distance divided by WalkSpeed,
				// with z dropped by the Vector2 cast. A step of (3, 4) at speed 2.5 gives 5 / 2.5
				// = 2 seconds, and t / limit runs from 0 toward 1 as frames pass. A zero-length
				// step gives limit 0 and skips the loop.
				float t = 0f;

				// たまに止まりながら移動する。
				// 最初は歩く。
				animeManager.Play(CharaAnime.Walk, null);

				// X軸比較して移動する向きを決める
				character.Direction = fromPos.x < toPos.x ? Character.DIRECTION.Right : Character.DIRECTION.Left;

				// Y軸比較して背景とキャラの前後を決める。
				if (toPos.y < fromPos.y)
				{
					character.SetFront();
				}
				else
				{
					character.SetBack();
				}

				// 移動する
				while (t < limit)
				{
					// 中断要求があったら抜ける
					if (RequestingAbort())
					{
						break;
					}

					SetPosition(Vector3.Lerp(fromPos, toPos, t / limit));
					t += Time.deltaTime;
					yield return null;
				}

				// 中断要求があったら抜ける
				if (RequestingAbort())
				{
					break;
				}

				// 上ってきて一段目の段差に足を掛けたら、しゃがんだ状態で一段目の段差で待機する
				if (i == m_Param.walkActionIndex)
				{
					// At walkActionIndex the character crouches for a random time between
					// minWalkActionTime and maxWalkActionTime. An index outside the node range
					// never matches, so no crouch happens.
					animeManager.PlayLoop(CharaAnime.Crouch);
					WaitForSecondWithRequestingAbort(
						Random.Range(
							m_Param.minWalkActionTime,	// 開始
							m_Param.maxWalkActionTime));// 終了
					yield return null;
				}
			}
		}

		// キャラの中断解除
		if (RequestingAbort())
		{
			Vector3[] abortRoutes = null;
			// After an abort, the exit depends on which side of the jungle gym's origin the
			// character stopped. If x is greater than basePosition.x, it runs to the last walk
			// node; otherwise it runs back to the first node and then to the entry point. For
			// example, base x 10 and character x 11.5 give the single route to the last node.
			if (0f < (character.transform.localPosition.x - basePosition.x))
			{
				abortRoutes = new Vector3[]
				{
					walkPathes[walkPathes.Length - 1]
				};
			}
			else
			{
				abortRoutes = new Vector3[]
				{
					walkPathes[0],
					entryPoint
				};
			}

			// 走る
			for (int i = 0; i < abortRoutes.Length; ++i)
			{
				var toPos = abortRoutes[i];
				var fromPos = GetPosition();

				// 移動速度から正規化する
				var limit = ((Vector2)(toPos - fromPos)).magnitude / character.RunningSpeed;

				// Same timing as the walk but with RunningSpeed. The escape loop does not check
				// RequestingAbort, so the abort request that started it does not cut the route
				// short.
				float t = 0f;

				animeManager.Play(CharaAnime.Run, null);

				// X軸比較して移動する向きを決める
				character.Direction = fromPos.x < toPos.x ? Character.DIRECTION.Right : Character.DIRECTION.Left;

				// Y軸比較して背景とキャラの前後を決める。
				if (toPos.y < fromPos.y)
				{
					character.SetFront();
				}
				else
				{
					character.SetBack();
				}

				// 移動する
				while (t < limit)
				{
					SetPosition(Vector3.Lerp(fromPos, toPos, t / limit));
					t += Time.deltaTime;
					yield return null;
				}
			}
		}
	}

	/// <summary>
	/// くつろぎポイントに入る
	/// </summary>
	/// <returns></returns>
	private IEnumerator SitOn()
	{
		// 初期位置
		var basePosition = decoparts.transform.localPosition;

		// ジャングルジム内部で設定されている座標は
		// ジャングルジムからの相対値なので
		// 絶対座標を加味する。
		// （※ 自身が親なので自身の初期位置を足す）
		var entryPosition = basePosition + m_Param.entryPoint;
		var sitLandPosition = basePosition + m_Param.sitLandPoint;
		var sitRotatePosition = basePosition + m_Param.sitRotatePoint;
		var sitPosition = basePosition + m_Param.sitPoint;

		// シートに入って座るまで
		{
			// The middle control point lies halfway between the entry and the landing point,
			// raised by twice Character.JumpVector, which gives the jump its arc. For example,
			// entry (0, 0), landing (4, 2) and a JumpVector of (0, 1) give a control point of (2,
			// 3).
			Bezier2 bezier = new Bezier2(
				entryPosition,													// 入口
				((entryPosition + sitLandPosition) * 0.5f) + Character.JumpVector * 2f,	// 中間
				sitLandPosition);												// 着地点

			// 進む向きに応じて進行方向を設定する
			character.Direction = entryPosition.x < sitLandPosition.x ? Character.DIRECTION.BackRight : Character.DIRECTION.Back;

			// ジャンプの１フレーム目に入る
			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;

			character.Direction = entryPosition.x < sitLandPosition.x ? Character.DIRECTION.BackRight : Character.DIRECTION.Back;

			// ジャンプ中のモーションに移り、着地点まで動かす
			animeManager.Play(CharaAnime.Jump2, null);
			{
				// The jump lasts as long as the Jump2 clip, so the position follows the clip:
				// halfway through the clip the character is at curve time 0.5.
				float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
				float t = 0f;
				while (t < limit)
				{
					SetPosition(bezier.GetPointAtTime(t / limit));
					t += Time.deltaTime;
					yield return null;
				}
			}
			// The loop stops with t / limit just below 1, so this call puts the character exactly
			// on the landing point.
			SetPosition(bezier.GetPointAtTime(1f));
		}

		animeManager.PlayLoop(CharaAnime.HalfSitting);
		yield return null;

		// すこし待つ
		WaitForSecond(0.2f);
		yield return null;

		character.SetFront();

		// 待機モーションに戻す（キャラ設定ファイルに、ハーフ・シッティングは待機しかない
		animeManager.PlayLoop(CharaAnime.HalfSitting);
		yield return null;

		// すこし待つ
		WaitForSecond(0.2f);
		yield return null;

		// 座る方向に向く
		character.Direction = sitLandPosition.x < sitPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left;
		SetPosition(sitRotatePosition);

		// すこし待つ
		WaitForSecond(0.4f);
		yield return null;

		// 座るアニメに入る
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown, sitPosition, animeManager.GetAnimeLength(CharaAnime.Sitdown));
		// The Sitdown clip length is used as the travel time from sitRotatePosition to
		// sitPosition; Situp later uses its own length to return to sitLandPosition.
		yield return null;
 
		// 座ったアニメに入る
		animeManager.PlayLoop(CharaAnime.Sit);

		// ランダムで一定時間
		WaitForSecondWithRequestingAbort(
			Random.Range(
				m_Param.minSitTime,
				m_Param.maxSitTime));
		// SitOn never calls RequestingAbort itself, so the getting-up and the exit jump follow the
		// seated wait.
		yield return null;

		// 立ち上がるモーションに入る
		PlayAnimeAndMoveAsync(CharaAnime.Situp, sitLandPosition, animeManager.GetAnimeLength(CharaAnime.Situp));
		yield return null;

		// シートから出ていく
		{
			Bezier2 bezier = new Bezier2(
				sitLandPosition,												// 起点
				((sitLandPosition + entryPosition) * 0.5f) + Character.JumpVector * 2f,	// 中間
				entryPosition);													// 出口

			// 進む向きに応じて進行方向を設定する
			character.Direction = entryPosition.x < sitLandPosition.x ? Character.DIRECTION.Left : Character.DIRECTION.Right;

			// ジャンプの１フレーム目に入る
			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;

			character.Direction = entryPosition.x < sitLandPosition.x ? Character.DIRECTION.Left : Character.DIRECTION.Right;

			// 背景より前に出しておく
			character.SetFront();

			// ジャンプ中のモーションに移り、出口まで動かす
			animeManager.Play(CharaAnime.Jump2, null);
			{
				float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
				float t = 0f;
				while (t < limit)
				{
					SetPosition(bezier.GetPointAtTime(t / limit));
					t += Time.deltaTime;
					yield return null;
				}
			}
		}

		// 入口に戻す
		SetPosition(entryPosition);

		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;
	}

	/// <summary>
	/// トンネルに入ったらお休み開始
	/// </summary>
	/// <returns></returns>
	private IEnumerator SleepOn()
	{
		// 初期位置
		var basePosition = decoparts.transform.localPosition;

		// ジャングルジム内部で設定されている座標は
		// ジャングルジムからの相対値なので、
		// 絶対座標を加味する。
		// （※ 自身が親なので自身の初期位置を足す）
		var entryPosition = basePosition + m_Param.entryPoint;
		var sleepPosition = basePosition + m_Param.sleepPoint;

		// トンネルに入るまで
		{
			Bezier2 bezier = new Bezier2(
				entryPosition,													// 入口
				((entryPosition + sleepPosition) * 0.5f) + Character.JumpVector * 2f,	// 中間
				sleepPosition);													// 着地点

			// 進む向きに応じて進行方向を設定する
			character.Direction = entryPosition.x < sleepPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left;

			// ジャンプの１フレーム目に入る
			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;

			character.Direction = entryPosition.x < sleepPosition.x ? Character.DIRECTION.Right : Character.DIRECTION.Left;

			// ジャンプ中のモーションに移り、着地点まで動かす
			animeManager.Play(CharaAnime.Jump2, null);
			{
				float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
				float t = 0f;
				while (t < limit)
				{
					SetPosition(bezier.GetPointAtTime(t / limit));
					t += Time.deltaTime;
					yield return null;
				}
			}
			SetPosition(bezier.GetPointAtTime(1f));
		}

		// 待機モーションに入る
		animeManager.PlayLoop(CharaAnime.HalfSitting);
		yield return null;

		// すこし待つ
		yield return new WaitForSeconds(0.2f);

		// The play loop runs at least once and repeats while Random.Range(0, 100) exceeds 50. With
		// integers 0 to 99 that is 49 of 100 values, so FarmCare is chosen and each extra round
		// happens with a 49% chance.
		do
		{
			// 50%の確率で２つある草を育成するアクションに入る
			if (Random.Range(0, 100) > 50)
			{
				SetDirection(true);

				// 草を育成するモーションへ
				PlayAnimeAsync(CharaAnime.FarmCare);
				yield return null;

				SetDirection(false);

				// 草を育成するモーションへ
				PlayAnimeAsync(CharaAnime.FarmCare);
				yield return null;
			}
			// 50%の確率で一つある草をリズミカルに叩くアクションに入る
			else
			{
				SetDirection(true);

                // 待機モーションへ
                PlayAnimeAsync(CharaAnime.Wait);
				yield return null;

                // タル太鼓たたきモーションへ
                PlayAnimeAsync(CharaAnime.DrumNoTool, 4);
				yield return null;

				SetDirection(false);

                // タル太鼓たたきモーションへ
                PlayAnimeAsync(CharaAnime.DrumNoTool, 4);
				yield return null;

                // 待機モーションへ
                PlayAnimeAsync(CharaAnime.Wait);
				yield return null;
			}

			// 次に待機しなおすか50%の確率で判定する
		}
		while (Random.Range(0, 100) > 50);

		// 一定時間まではそのまま草を育成、ぽかぽか陽気
		SetDirection(true);
		PlayAnimeAsync(CharaAnime.SleepBegin);
		yield return null;

		// 睡眠開始
		animeManager.PlayLoop(CharaAnime.Sleeping);
		{
			float   time    = 0f;
			// Sleep length is a random float between minSleepTime and maxSleepTime seconds,
			// counted up by frame delta. An abort request ends the sleep at the next frame check,
			// and SleepEnd and the exit jump still follow.
			float   limit   = UnityEngine.Random.Range(m_Param.minSleepTime, m_Param.maxSleepTime);
			while (time < limit)
			{
				// 中断が要求されている場合
				if (RequestingAbort())
				{
					break;
				}

				time += Time.deltaTime;
				yield return null;
			}
		}

		// 睡眠終了
		PlayAnimeAsync(CharaAnime.SleepEnd);
		yield return null;

		// トンネルから出ていく
		{
			Bezier2 bezier = new Bezier2(
				sleepPosition,													// 起点
				((sleepPosition + entryPosition) * 0.5f) + Character.JumpVector * 2f,	// 中間
				entryPosition);													// 出口

			SetDirection(true);
			// Unlike the exit from SitOn, the character leaves the tunnel behind the background,
			// and both facing and layering are applied again after the Jump1 yield.
			character.SetBack();

			// ジャンプの１フレーム目に入る
			PlayAnimeAsync(CharaAnime.Jump1);
			yield return null;

			SetDirection(true);
			character.SetBack();

			// ジャンプ中のモーションに移り、出口まで動かす
			animeManager.Play(CharaAnime.Jump2, null);
			{
				float limit = animeManager.GetAnimeLength(CharaAnime.Jump2);
				float t = 0f;
				while (t < limit)
				{
					SetPosition(bezier.GetPointAtTime(t / limit));
					t += Time.deltaTime;
					yield return null;
				}
			}
		}

		// 入口に戻す
		SetPosition(entryPosition);

		PlayAnimeAsync(CharaAnime.Jump3);
		yield return null;
	}
}
