/*
 * Keeps a character busy at a WelsatecShop while its event facility reports it is being created.
 * The constructor adds the character to the shop's list. Routine then waits for the shop's
 * components and for the shop to be fixed, moves to the entry point and shows the sign and board.
 * It runs ShopInRoutine and a walk back to the entry until IsCreating turns false, then hides both
 * boards. ShopInRoutine browses random spots like the free-time version, but keeps going until
 * creation ends and cuts every wait short at that moment.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 作業用：コンビニ
public class CharacterState_EventFacility_WelsatecShop_Work : CharacterStateBase
{
	// 擬似クラス化
	private EventFacilityManager eventFacility;
	private WelsatecShop deco; // コンビニ取得用
	private ObjectManager objManager;

	/// <summary>
	/// Fixed speed for the three walks through the door on the way in; every later move uses the
	/// shop's GetNyankoSpeed.
	/// </summary>
	private float speed = 1.0f; // 移動速度(デバッグ用とマップの大きさに見合う速度に)


	// コンストラクタ
	public CharacterState_EventFacility_WelsatecShop_Work(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.EventFacility_WelsatecShop_Work, CharacterStateType.Work)
	{
		if (param != null)
		{
			WelsatecShop welsatecShop = (param as GameObject).GetComponent<WelsatecShop>();
			if (welsatecShop != null)
			{
				// The character is added to the list only when a WelsatecShop is found on the
				// param GameObject.
				welsatecShop.AddCharacterList(chara);
			}
		}
	}

	// ルーチン処理
	public override IEnumerator Routine(object param, bool resumed)
	{
		// 仮変数
		GameObject shopObject = null;
		WelsatecShop.RouteParam routineParam = null;

		// 初期化
		while (true)
		{
			shopObject = (param as GameObject);
			// A param that is not a GameObject, or a missing EventFacilityManager, WelsatecShop or
			// ObjectManager, makes the loop wait one frame and retry, so the code after it uses
			// eventFacility, deco and objManager without null checks.
			if (shopObject == null) { yield return null; continue; }


			// 飾りものの本体のイベント施設管理取得
			eventFacility = shopObject.GetComponent<EventFacilityManager>();
			if (eventFacility == null) { yield return null; continue; }

			// 飾りもの取得
			deco = shopObject.GetComponent<WelsatecShop>();
			if (deco == null) { yield return null; continue; }
			objManager = shopObject.GetComponent<ObjectManager>();
			if (objManager == null) { yield return null; continue; }

			break;
		}

		// Until the shop reports IsFixed, the character only stands in the Wait loop, facing
		// BackRight, or Back when the shop is turned.
		while (deco.IsFixed() == false)
		{
			// 店が出来てないとき用の向き
			if (deco.IsTurned() == false)
			{
				character.Direction = Character.DIRECTION.BackRight;
			}
			else
			{
				character.Direction = Character.DIRECTION.Back;
			}
			PlayLoop(CharaAnime.Wait);

			yield return null; // 待機
		}

		// デフォルトの位置取得
		if (resumed == false)
		{
			// A fresh start runs to the shop's tile, offset by (1, 1) when the shop is turned, and
			// then to the entry point; a resumed state is placed at the entry point directly.
			if (deco.IsTurned() == false)
			{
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
		}
		else
		{
			// デフォルトの位置取得
			SetPosition(deco.GetEventFacilityEntryPoint());
			yield return null;
		}

		if (deco.IsTurned() == false)
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}

		// 表示されても向きをかえてて突然かわったように見えるておかしいので、フレームを進めて向きを確定させてから表示させる
		PlayLoop(CharaAnime.Wait);
		yield return null; // ネコが見える次のフレームに

		// オブジェクトマネージャーが有効かどうか
		if (objManager != null)
		{
			while (objManager.IsReady() == false)
			{
				yield return null;
			}
		}

		// 建設中表示を出すとき
		if (eventFacility.IsCreating() == true)
		{
			// The sign and board are shown only if creation is still in progress here, but both
			// are turned off after the loop in every case.
			deco.PlaySignBoard(true);

			deco.PlayBoard(true);
		}

		// 出入り経路作成
		routineParam = deco.GetRouteParam(WelsatecShop.ActionType.SHOP_IN);

		// ループ内容
		while (eventFacility.IsCreating() == true)
		{
			// Each pass runs a visit that keeps browsing until IsCreating turns false, then walks
			// back to the entry point; the while condition is checked again afterwards.
			RunAsyncAndBlockedResume(ShopInRoutine(routineParam, resumed));
			yield return null;

			GotoWalkLinerNoNormalize(deco.GetEventFacilityEntryPoint(), null, GetNyankoWalkSpeed());
			yield return null;
		}

		// 建設中表示を戻すとき
		deco.PlaySignBoard(false);
		deco.PlayBoard(false);
	}

	// 店に入るとき
	private IEnumerator ShopInRoutine(WelsatecShop.RouteParam param,bool resumed)
	{
		// 仮変数
		int now = -1;
		int next = -1;
		WelsatecShop.ShopActionParam[] temp = null;

		// 初期化
		now = 2; // 入ったところを基準に
		// Index 2 is the route point reached inside the door; browsing routes start from it and
		// the exit route returns to it.
		next = 2;

		// 入店処理

		// 自動ドア開かせる
		deco.OpenDoor(true);

		// ドアのところへ移動
		GotoWalkLinerNoNormalize(deco.TransformPoint(param.path[0]), null, speed);
		yield return null;

		// 店内へ移動
		GotoWalkLinerNoNormalize(deco.TransformPoint(param.path[1]), null, speed);
		yield return null;
		GotoWalkLinerNoNormalize(deco.TransformPoint(param.path[2]), null, speed);
		yield return null;

		WelsatecShop.ShopActionParam shopParam;
		Vector3[] path;

		// 自動ドア閉めさせる
		deco.OpenDoor(false);

		// 建設中の間は店内を回り続ける
		while (eventFacility.IsCreating() == true)
		{
			// ランダム抽出
			int index = UnityEngine.Random.Range(0, deco.shopActionParam.Length);

			// 基本迂回
			shopParam = deco.shopActionParam[index];

			// ランダム値をもとに抽出
			next = shopParam.index;

			// 経路作成
			path = deco.GetPath(now, next);
			// Walks the route from now to the randomly chosen spot's index, then the spot's own
			// path; now is updated only after both walks.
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
			// Every wait here also ends as soon as IsCreating turns false, so a 1.5 s browse is
			// cut off on the frame creation finishes; GetWaitPer at shop speed 2 halves the 0.2 s
			// pause to 0.1 s.
			while (time > 0.0f && eventFacility.IsCreating() == true)
			{
				time -= Time.deltaTime;
				yield return null;
			}

			// 一方向首振り
			Character.DIRECTION direction = character.Direction;

			// Each type sets a facing that depends on IsTurned and stores it in direction.
			// SetDirection then swaps Back and BackRight and plays a pose, followed by a wait of 1
			// to 2 seconds times GetWaitPer.
			if (shopParam.type == WelsatecShop.ShopActionType.BOOK)
			{
				if (deco.IsTurned() == false)
				{
					character.Direction = Character.DIRECTION.Back;
				}
				else
				{
					character.Direction = Character.DIRECTION.BackRight;
				}
				yield return null;

				direction = character.Direction;

				SetDirection(character.Direction);

				yield return null;

				time = UnityEngine.Random.Range(1.0f, 2.0f) * GetWaitPer();
				while (time > 0.0f && eventFacility.IsCreating() == true)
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
				while (time > 0.0f && eventFacility.IsCreating() == true)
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
				while (time > 0.0f && eventFacility.IsCreating() == true)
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
				while (time > 0.0f && eventFacility.IsCreating() == true)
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
				while (time > 0.0f && eventFacility.IsCreating() == true)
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
			// arrival facing for a type with no case.
			yield return null;

			// 少し待機
			time = 0.2f * GetWaitPer();
			while (time > 0.0f && eventFacility.IsCreating() == true)
			{
				time -= Time.deltaTime;
				yield return null;
			}

			// ワークエリア出口へ移動
			GotoWalkLinerNoNormalize(deco.TransformPoint(path[path.Length - 1]), null, GetNyankoWalkSpeed());
			// Returns to the end of the route taken to reach the spot before the loop checks
			// IsCreating again.
			yield return null;
		}

		// 退店
		path = deco.GetPath(now, 2);
		// The exit uses running moves, going from the last index to index 2 and then out through
		// path[1] and path[0] with the door open; Routine makes the walk back to the entry point.
		GotoRunningLinerNoNormalize(deco.TransformPoint(path), true, GetNyankoWalkSpeed());
		yield return null;


		// 自動ドア開かせる
		deco.OpenDoor(true);

		// 店の外へ
		GotoRunningLinerNoNormalize(deco.TransformPoint(param.path[1]), true, GetNyankoWalkSpeed());
		yield return null;
		GotoRunningLinerNoNormalize(deco.TransformPoint(param.path[0]), true, GetNyankoWalkSpeed());
		yield return null;

		// 自動ドア閉めさせる
		deco.OpenDoor(false);

		yield return null;
	}

	/// <summary>
	/// 向きを振ってモーションを再生する
	/// </summary>
	/// <param name="defDirection"></param>
	private void SetDirection(Character.DIRECTION defDirection)
	{
		bool lowPose = false;
		// Draws 0 to 99, so <= 50 picks the low pose 51 times in 100.
		if (UnityEngine.Random.Range(0, 100) <= 50)
		{
			lowPose = true;
		}

		// Only Back and BackRight are swapped; Left and Right from SHOWCASE_BACK_1 stay as set.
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
				// Standing and facing front, rand 0–25, 26–50, 51–75 and 76–99 give Front_00 to
				// Front_03 with 26, 25, 25 and 24 chances in 100.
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
		// Inverse of the shop speed: speed 4 gives 0.25, so every scaled wait is four times
		// shorter.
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
			s -= Time.deltaTime;
			// Each frame subtracts deltaTime, then ends the wait with yield break if
			// RequestingAbort is set.
			if (RequestingAbort()) { yield break; }
			yield return null;
		}
	}
}
