/*
 * Drives a character through a free-time visit to a WelsatecShop decoration. After the base
 * movement step, DecopartsRoutine runs to the shop's tile and then to its entry point. It then
 * hands off to ShopInRoutine (walk in, browse five random spots, walk out) or RoofInRoutine (jump
 * onto the roof, sleep, jump back). DecopartsRoutine fills the deco and routineParam fields at its
 * start, and both sub-routines and OnFinished read them, so they depend on that routine having run
 * first. In-store waits are scaled by the shop's speed through GetWaitPer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// フリー用：コンビニ
public class CharacterState_EventFacility_WelsatecShop_Free : CharacterState_DecopartsBase
{
	// 擬似クラス化
	private WelsatecShop deco; // コンビニ取得用
	private WelsatecShop.RoutineParam routineParam; // コンビニ登録用パラメータ

	// 待機系
	WelsatecShop.RouteParam routeParam; // 経路用パラメータ
	/// <summary>
	/// Fixed speed for the walks to the door, into the store and to the roof approach; the browsing
	/// and exit walks use the shop's GetNyankoSpeed instead.
	/// </summary>
	private float speed = 1.0f; // 移動速度(デバッグ用とマップの大きさに見合う速度に)
	private WelsatecShop.ActionType actionType = WelsatecShop.ActionType.NUM; // 動作種類

	// コンストラクタ
	public CharacterState_EventFacility_WelsatecShop_Free(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.EventFacility_WelsatecShop_Free)
	{
		// 影を戻す
		RestoreShadow();

		if (decoparts != null && routineParam != null)
		{
			(decoparts as WelsatecShop).Finish(routineParam.useFlag, character, routineParam.index);
		}
		base.OnFinished();
	}

	// 終了時処理
	public override void OnFinished()
	{
		// 影を戻す
		RestoreShadow();

		// routineParam is only set once DecopartsRoutine has started, so a state finished before
		// that skips the Finish report and only restores the shadow and calls the base.
		if (decoparts != null && routineParam != null)
		{
			(decoparts as WelsatecShop).Finish(routineParam.useFlag, character, routineParam.index);
		}
		base.OnFinished();
	}

	// 開始時(オーバライド)
	protected override IEnumerator OnDecopartsMoving()
	{
		// 影を戻す
		RestoreShadow();

		// スケールと回転を戻す
		if (decoparts != null)
		{
			// Resets the decoration to unit scale and zero rotation, so any scale or rotation left
			// on it is cleared before the base movement step.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		// 基底の移動処理
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());

		yield return null;
	}

	// ルーチン
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// コンビニへの変換
		routineParam = (WelsatecShop.RoutineParam)param_;
		// param_ must be a WelsatecShop.RoutineParam, or the cast above throws
		// InvalidCastException.
		deco = decoparts.GetComponent<WelsatecShop>();

		// デフォルトの位置取得
		if (deco.IsTurned() == false)
		{
			// An unturned shop starts from the object's own grid coordinate; a turned shop offsets
			// it by (1, 1), so coord (4, 7) becomes (5, 8).
			GotoRunning(objManager.m_Coord);
			yield return null;
		}
		else
		{
			GotoRunning(objManager.m_Coord + new Vector2Int(1, 1));
			yield return null;
		}

		// 店の入口への経路取得
		GotoRunningLiner(deco.GetEventFacilityEntryPoint(), false);
		yield return null;

		// 店の入口に位置取得可能になったら
		deco.PlayRef(true);

		// 処理内容を選ぶ
		switch (routineParam.actionType)
		{
			// Only SHOP_IN and ROOF have cases; any other actionType does nothing between
			// PlayRef(true) and PlayRef(false).
			case WelsatecShop.ActionType.SHOP_IN: // 店に入るとき

				RunAsyncAndBlockedResume(ShopInRoutine(routineParam, resumed));
				yield return null;
				break;

			case WelsatecShop.ActionType.ROOF: // 屋上に行くとき
				RunAsyncAndBlockedResume(RoofInRoutine(routineParam, resumed));
				yield return null;

				break;
		}

		// 店の入口に位置取得不可能になったら
		deco.PlayRef(false);
	}

	// 屋上登りルーチン
	private IEnumerator RoofInRoutine(WelsatecShop.RoutineParam param, bool resumed)
	{
		// 屋上の入口への移動
		GotoWalkLinerNoNormalize(deco.TransformPoint(param.param.path[0]), null, speed);
		// Path point 0 is the roof approach and point 1 the spot on the roof; both pass through
		// deco.TransformPoint before each move.
		yield return null;

		// 待機中
		PlayLoop(CharaAnime.Wait);

		// 所定方向への向き変換
		if (deco.IsTurned() == false)
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}

		// 待機中
		WaitForSecondWithRequestingAbort(0.5f);
		yield return null;

		// 屋上へのジャンプ
		GotoJumpLinerNoNormalize(deco.TransformPoint(param.param.path[1]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		// 待機中
		PlayLoop(CharaAnime.Wait);

		// 所定方向への向き変換
		if (deco.IsTurned() == false)
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}

		// 待機中
		WaitForSecondWithRequestingAbort(0.5f);
		yield return null;

		// 寝始め
		HideShadow();
		// The sleep pose moves to path[1] lowered by 0.25 along Vector3.up (a roof point at y 2.0
		// gives y 1.75), and waking moves back up to path[1].
		PlayAnimeAndMoveAsync(CharaAnime.SleepBegin, deco.TransformPoint(param.param.path[1] - Vector3.up * 0.25f), 0.5f);
		yield return null;

		// 睡眠中
		HideShadow();
		PlayLoop(CharaAnime.Sleeping);
		// Sleep lasts a random 10 to 15 seconds, since the float Random.Range can return both
		// ends, and it is cut short if an abort is requested.
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(10.0f, 15.0f));
		yield return null;

		// 起きる
		PlayAnimeAndMoveAsync(CharaAnime.SleepEnd, deco.TransformPoint(param.param.path[1]), 0.5f);
		yield return null;

		// 喜ぶ
		RestoreShadow();
		PlayAnimeAsync(CharaAnime.Glad, 3, false);
		yield return null;

		// 屋上の入口へ飛び降りる
		GotoJumpLinerNoNormalize(deco.TransformPoint(param.param.path[0]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		yield return null;
	}

	// 店に入るとき
	private IEnumerator ShopInRoutine(WelsatecShop.RoutineParam param, bool resumed)
	{
		// 仮変数
		int now = -1;
		int next = -1;
		WelsatecShop.ShopActionParam[] temp = null;

		// 初期化
		now = 2; // 入ったところを基準に
		// Route index 2 is the spot reached inside the door; the first GetPath starts from it and
		// the exit route returns to it.
		next = 2;

		// 入店処理

		// 自動ドア開かせる
		deco.OpenDoor(true);

		// ドアのところへ移動
		GotoWalkLinerNoNormalize(deco.TransformPoint(param.param.path[0]), null, speed);
		yield return null;

		// 店内へ移動
		GotoWalkLinerNoNormalize(deco.TransformPoint(param.param.path[1]), null, speed);
		yield return null;
		GotoWalkLinerNoNormalize(deco.TransformPoint(param.param.path[2]), null, speed);
		yield return null;

		WelsatecShop.ShopActionParam shopParam;
		Vector3[] path;

		// 自動ドア閉めさせる
		deco.OpenDoor(false);

		// Five browsing visits per trip; each picks a random shopActionParam entry, so the same
		// spot can repeat.
		int count = 5;
		while (count > 0)
		{
			// ランダム抽出
			int index = UnityEngine.Random.Range(0, deco.shopActionParam.Length);

			// 基本迂回
			shopParam = deco.shopActionParam[index];

			// ランダム値をもとに抽出
			next = shopParam.index;

			// 経路作成
			path = deco.GetPath(now, next);
			// Walks the route from now to the chosen spot's index, then along the spot's own path;
			// now is updated only after both walks, so the next GetPath starts from this spot.
			GotoWalkLinerNoNormalize2(deco.TransformPoint(path), null, GetNyankoWalkSpeed());
			yield return null;

			// 動作位置へ移動
			GotoWalkLinerNoNormalize2(deco.TransformPoint(shopParam.path), null, GetNyankoWalkSpeed());
			yield return null;

			now = next;

			// 待機中
			PlayLoop(CharaAnime.Wait);

			// 少し待機
			float time = 0.2f * GetWaitPer();
			// GetWaitPer scales the 0.2 s pause: at shop speed 2 it lasts 0.1 s, and at 0.5 it
			// lasts 0.4 s.
			while (time > 0.0f)
			{
				time -= Time.deltaTime;
				yield return null;
			}

			// 一方向首振り
			Character.DIRECTION direction = character.Direction;

			// Each type turns the character to a facing that depends on IsTurned and stores it in
			// direction. SetDirection may then swap Back and BackRight and play a looping pose,
			// which holds for 1 to 2 seconds times GetWaitPer.
			if (shopParam.type == WelsatecShop.ShopActionType.BOOK)
			{
				if (deco.IsTurned() == false)
				{
					character.Direction = Character.DIRECTION.Back;
				} else {
					character.Direction = Character.DIRECTION.BackRight;
				}
				yield return null;

				direction = character.Direction;

				SetDirection(character.Direction);

				yield return null;

				time = UnityEngine.Random.Range(1.0f, 2.0f) * GetWaitPer();
				while (time > 0.0f)
				{
					time -= Time.deltaTime;
					yield return null;
				}
			}

			// 奥側前面展示
			if (shopParam.type == WelsatecShop.ShopActionType.SHOWCASE_FRONT_1)
			{
				if (deco.IsTurned() == false)
				{
					character.Direction = Character.DIRECTION.BackRight;
				} else {
					character.Direction = Character.DIRECTION.Back;
				}
				yield return null;

				direction = character.Direction;

				SetDirection(character.Direction);

				yield return null;

				time = UnityEngine.Random.Range(1.0f, 2.0f) * GetWaitPer();
				while (time > 0.0f)
				{
					time -= Time.deltaTime;
					yield return null;
				}
			}

			// 手前側前面展示
			if (shopParam.type == WelsatecShop.ShopActionType.SHOWCASE_FRONT_2)
			{
				if (deco.IsTurned() == false)
				{
					character.Direction = Character.DIRECTION.BackRight;
				}
				else
				{
					character.Direction = Character.DIRECTION.Back;
				}
				yield return null;

				direction = character.Direction;

				SetDirection(character.Direction);

				yield return null;

				time = UnityEngine.Random.Range(1.0f, 2.0f) * GetWaitPer();
				while (time > 0.0f)
				{
					time -= Time.deltaTime;
					yield return null;
				}
			}

			// 奥側後面展示
			if (shopParam.type == WelsatecShop.ShopActionType.SHOWCASE_BACK_1)
			{
				if (deco.IsTurned() == false)
				{
					character.Direction = Character.DIRECTION.Left;
				}
				else
				{
					character.Direction = Character.DIRECTION.Right;
				}
				yield return null;

				direction = character.Direction;

				SetDirection(character.Direction);

				yield return null;

				time = UnityEngine.Random.Range(1.0f, 2.0f) * GetWaitPer();
				while (time > 0.0f)
				{
					time -= Time.deltaTime;
					yield return null;
				}
			}

			// アイスケース
			if (shopParam.type == WelsatecShop.ShopActionType.ICECASE)
			{
				if (deco.IsTurned() == false)
				{
					character.Direction = Character.DIRECTION.BackRight;
				}
				else
				{
					character.Direction = Character.DIRECTION.Back;
				}
				yield return null;

				direction = character.Direction;

				SetDirection(character.Direction);

				yield return null;

				time = UnityEngine.Random.Range(1.0f, 2.0f) * GetWaitPer();
				while (time > 0.0f)
				{
					time -= Time.deltaTime;
					yield return null;
				}
				yield return null;
			}

			// 一方向首振り戻す
			character.Direction = direction;

			// 待機中
			PlayLoop(CharaAnime.Wait);
			// The facing restored above is the one stored before SetDirection's swap, or the
			// arrival facing when the type has no case.
			yield return null;

			// 少し待機
			time = 0.2f * GetWaitPer();
			while (time > 0.0f)
			{
				time -= Time.deltaTime;
				yield return null;
			}

			// ワークエリア出口へ移動
			GotoWalkLinerNoNormalize(deco.TransformPoint(path[path.Length - 1]), null, GetNyankoWalkSpeed());
			// Returns to the last point of the route walked to reach the spot, not the end of the
			// spot's own path, before the next visit.
			yield return null;

			// ワークエリア滞在カウントダウン
			count--;
		}

		// 退店
		path = deco.GetPath(now, 2);
		// The exit goes from the last visited index back to index 2, then out through path[1] and
		// path[0] with the door open, the reverse of the way in.
		GotoWalkLinerNoNormalize2(deco.TransformPoint(path), null, GetNyankoWalkSpeed());
		yield return null;

		// 自動ドア開かせる
		deco.OpenDoor(true);

		// 店の外へ
		GotoWalkLinerNoNormalize(deco.TransformPoint(param.param.path[1]), null, GetNyankoWalkSpeed());
		yield return null;

		// 喜ぶ
		PlayAnimeAsync(CharaAnime.Glad, 3, false);
		yield return null;

		GotoWalkLinerNoNormalize(deco.TransformPoint(param.param.path[0]), null, GetNyankoWalkSpeed());
		yield return null;

		// 自動ドア閉めさせる
		deco.OpenDoor(false);

		yield return null;

		// 店の入口へ戻る
		GotoWalkLinerNoNormalize(deco.GetEventFacilityEntryPoint(), null, GetNyankoWalkSpeed());
		yield return null;
	}

	/// <summary>
	/// 向きを振ってモーションを再生する
	/// </summary>
	/// <param name="defDirection"></param>
	private void SetDirection(Character.DIRECTION defDirection)
	{
		bool lowPose = false;
		// Random.Range(int, int) excludes the top value, so it draws 0 to 99, and <= 50 picks the
		// low pose 51 times in 100.
		if (UnityEngine.Random.Range(0, 100) <= 50)
		{
			lowPose = true;
		}

		// Only Back and BackRight are swapped; Left and Right, set for SHOWCASE_BACK_1, pass
		// through unchanged.
		if (defDirection == Character.DIRECTION.Back)
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else if (defDirection == Character.DIRECTION.BackRight)
		{
			character.Direction = Character.DIRECTION.Back;
		}

		int rand = UnityEngine.Random.Range(0, 100);

		if (lowPose == true)
		{
			// 後ろ
			if (character.IsBack() == true)
			{
				// Low pose facing back: rand 0 to 50 picks Low_Back_00 and 51 to 99 picks
				// Low_Back_02; facing front always uses Low_Front_01.
				if (rand <= 50)
				{
					PlayLoop(CharaAnime.StarCake_Low_Back_00);
				}
				else
				{
					PlayLoop(CharaAnime.StarCake_Low_Back_02);
				}
			}
			else
			{
				PlayLoop(CharaAnime.StarCake_Low_Front_01);
			}
		}
		else
		{
			// 後ろ
			if (character.IsBack() == true)
			{
				PlayLoop(CharaAnime.StarCake_Back_01);
			}
			else
			{
				// Standing and not facing back, rand falls in 0–25, 26–50, 51–75 or 76–99, so
				// Front_00 to Front_03 get 26, 25, 25 and 24 chances in 100.
				if (rand <= 25)
				{
					PlayLoop(CharaAnime.StarCake_Front_00);
				}
				else if (rand <= 50)
				{
					PlayLoop(CharaAnime.StarCake_Front_01);
				}
				else if (rand <= 75)
				{
					PlayLoop(CharaAnime.StarCake_Front_02);
				}
				else
				{
					PlayLoop(CharaAnime.StarCake_Front_03);
				}
			}
		}
	}

	// 速度計算用
	private float GetNyankoWalkSpeed()
	{
		return deco.GetNyankoSpeed();
	}

	// 待機時間の倍率
	private float GetWaitPer()
	{
		// This is the inverse of the shop speed, so speed 4 gives 0.25 and makes every scaled wait
		// four times shorter.
		return (1.0f / deco.GetNyankoSpeed());
	}

	// 中断要求付きの待機
	private void WaitForSecondWithRequestingAbort(float s)
	{
		RunAsyncAndBlockedResume(_WaitForSecondWithRequestingAbort(s));
	}

	// 中断要求付きの待機(本体)
	private IEnumerator _WaitForSecondWithRequestingAbort(float s)
	{
		while (s > 0.0f)
		{
			// Each frame subtracts deltaTime and then checks RequestingAbort, ending with yield
			// break when it is set; without an abort, a 0.5 s wait at 60 fps takes about 30
			// frames.
			s -= Time.deltaTime;
			if (RequestingAbort()) { yield break; }
			yield return null;
		}
	}

}
