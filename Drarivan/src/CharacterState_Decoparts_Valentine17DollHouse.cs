/*
 * Runs one visit by a character to the Valentine doll house decoration. DecopartsRoutine casts the
 * parameter and draws the action time, walks the character in to the entry point and lights the
 * decoration when its mask check is non-zero. It then dispatches to one of four action coroutines
 * by action type: chair, bowl, chocolate or kitchen. Each action walks the route in
 * m_Param.actionRoute, works there and walks back to m_EntryPos. OnFinished and OnDecopartsMoving
 * undo the shadow hiding and scaling that an interrupted action can leave behind, and OnFinished
 * hands useMask back to the decoration.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// @file chara_decoparts_valentine17doll_house.cs
/// 
/// @date 2017/01/11 new

/// <summary>
/// キャラクターのデコレーションアクション[バレンタイン17 人形の家]
/// </summary>
public class CharacterState_Decoparts_Valentine17DollHouse : CharacterState_DecopartsBase
{
	/// <summary>
	/// デコレーション
	/// </summary>
	private Valentine17DollHouse m_Decoparts = null;

	/// <summary>
	/// Routine parameter cast in DecopartsRoutine. It stays null until the routine runs, which is
	/// why OnFinished checks it before calling Finish.
	/// </summary>
	private Valentine17DollHouse.RoutineParam m_Param = null;

	/// <summary>
	/// Seconds of the main activity, drawn once per visit; for example a min of 5 and a max of 8
	/// could give 6.3.
	/// </summary>
	private float m_ActionTime = 0;

	/// <summary>
	/// Copy of the entry point, used as the last walk target by every action.
	/// </summary>
	private Vector3 m_EntryPos = Vector3.zero;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_Decoparts_Valentine17DollHouse(Character chara, CharacterAnimeManager anime, object param, bool resume)
			:base(chara, anime, CharacterState.Decoparts_Valentine17DollHouse)
	{
	}

	/// <summary>
	/// 終了処理
	/// </summary>
	public override void OnFinished()
	{
		// The shadow is restored here as well because the chair action hides it while seated, and
		// the state can end at that moment.
		base.OnFinished();
		RestoreShadow();

		// 終了リクエスト
		if (m_Decoparts != null && m_Param != null)
		{
			// Skipped when the routine never started, since both fields are still null then.
			m_Decoparts.Finish(m_Param.useMask);
		}
	}

	/// <summary>
	/// デコレーションの移動処理
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		// Resets the character's shadow and the decoration's scale and rotation to identity before
		// the base moving routine runs, in case an action was cut short.
		RestoreShadow();

		if (m_Decoparts != null)
		{
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	/// <summary>
	/// デコレーションルーチン
	/// </summary>
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		// If param_ is not a RoutineParam, m_Param is null and the next line throws.
		m_Decoparts = decoparts as Valentine17DollHouse;
		m_Param = param_ as Valentine17DollHouse.RoutineParam;
		m_EntryPos = m_Param.entryPoint;
		// The float overload of Random.Range includes both ends.
		m_ActionTime = Random.Range(m_Param.minActionTime, m_Param.maxActionTime);

		// 出現位置
		GotoRunning(objManager.m_Coord + new Vector2Int(1, 0), true);
		// Starts one grid cell to the right (+1 in x) of objManager's coordinate.
		yield return null;

		// デコの座標まで来たことにして、足踏みさせる
		GotoRunningLinerNoNormalize(m_Param.entryPoint);
		yield return null;

		// The light is only switched on when CheckUseMask returns non-zero.
		if (m_Decoparts.CheckUseMask() != 0)
		{
			m_Decoparts.ActiveLight(true);
		}

		// Any other action type ends the routine at the entry point with no return walk.
		switch (m_Param.actionType)
		{
			case Valentine17DollHouse.ActionType.CHAIR:
				RunAsyncAndBlockedResume(_ChairAction());
				yield return null;
				break;

			case Valentine17DollHouse.ActionType.BOUL:
				RunAsyncAndBlockedResume(_BoulAction());
				yield return null;
				break;

			case Valentine17DollHouse.ActionType.CHOCO:
				RunAsyncAndBlockedResume(_ChocoAction());
				yield return null;
				break;

			case Valentine17DollHouse.ActionType.KITCHEN:
				RunAsyncAndBlockedResume(_KitchenAction());
				yield return null;
				break;
		}
	}

	/// <summary>
	/// 椅子アクション
	/// </summary>
	private IEnumerator _ChairAction()
	{
		// 指定場所まで移動
		for (int i = 0; i < m_Param.actionRoute.Count - 1; i++)
		{
			// Walks every route point except the last one, which is the seat and is reached by the
			// sit-down lerp below. The route needs at least two points.
			GotoRunningLinerNoNormalize(m_Param.actionRoute[i]);
			yield return null;
		}

		// A turned decoration is mirrored, so Left becomes Right and Back becomes BackRight.
		if (!decoparts.IsTurned())
		{
			// Only Left and Back are mapped; any other direction leaves the current facing
			// unchanged.
			if (m_Param.direction == Character.DIRECTION.Left)
			{
				character.Direction = Character.DIRECTION.Left;
			}
			if (m_Param.direction == Character.DIRECTION.Back)
			{
				character.Direction = Character.DIRECTION.Back;
			}
		}
		else
		{
			if (m_Param.direction == Character.DIRECTION.Left)
			{
				character.Direction = Character.DIRECTION.Right;
			}
			if (m_Param.direction == Character.DIRECTION.Back)
			{
				character.Direction = Character.DIRECTION.BackRight;
			}
		}

		// 座るアニメ
		Vector3 fromPosition = m_Param.actionRoute[m_Param.actionRoute.Count - 2];
		Vector3 toPosition = m_Param.actionRoute[m_Param.actionRoute.Count - 1];
		// The start is a quarter of the way from the second-to-last point to the seat; for
		// example, from (0,0,0) to (4,0,0) gives (1,0,0).
		Vector3 middlePosition = Vector3.Lerp(fromPosition, toPosition, 0.25f);

		animeManager.Play(CharaAnime.Sitdown);
		float timer = 0.0f;
		float sitTime = 0.20f;
		while (timer < sitTime)
		{
			timer += Time.deltaTime;
			SetPosition(Vector3.Lerp(middlePosition, toPosition, timer / sitTime));
			yield return null;
		}

		SetPosition(toPosition);

		HideShadow();
		if (character.IsFront())
		{
			animeManager.PlayLoop(CharaAnime.Sit);
		}
		else
		{
			animeManager.PlayLoop(CharaAnime.Sit2);
		}
		timer = 0.0f;
		float time = m_ActionTime;
		// The loop also ends early when an abort is requested, which goes straight to standing up.
		while (timer < time && !RequestingAbort())
		{
			// The integer overload gives 0 to 99, and <= 1 matches 2 of those 100 values, so there
			// is about a 2% chance per frame of playing a shake.
			if (UnityEngine.Random.Range(0, 100) <= 1)
			{
				if (character.IsFront())
				{
					PlayAnimeAsync(CharaAnime.SitShake, 3);
				}
				else
				{
					PlayAnimeAsync(CharaAnime.SitShakeBack, 3);
				}
				yield return null;
				// After a shake, returns to the seated loop that matches the current facing.
				if (character.IsFront())
				{
					animeManager.PlayLoop(CharaAnime.Sit);
				}
				else
				{
					animeManager.PlayLoop(CharaAnime.Sit2);
				}
			}

			timer += Time.deltaTime;
			yield return null;
		}

		// 立つアニメ
		animeManager.Play(CharaAnime.Situp);
		float wait = 0.0f;
		float sitUpTime = 0.25f;
		while (wait < sitUpTime)
		{
			wait += Time.deltaTime;
			// Reverses the sit-down lerp over 0.25 s, from the seat back to the quarter point.
			SetPosition(Vector3.Lerp(toPosition, middlePosition, wait / sitUpTime));
			yield return null;
		}
		SetPosition(middlePosition);
		RestoreShadow();

		// 元の道を戻る
		for (int i = m_Param.actionRoute.Count - 2; i >= 0; i--)
		{
			// Walks back from Count-2 down to 0; for example, with Count 4 it visits points 2, 1
			// and 0, then the entry point.
			GotoRunningLinerNoNormalize(m_Param.actionRoute[i]);
			yield return null;
		}
		GotoRunningLinerNoNormalize(m_EntryPos);
		yield return null;
	}

	/// <summary>
	/// チョコ作りアクション
	/// </summary>
	private IEnumerator _ChocoAction()
	{
		// 指定場所まで移動
		for (int i = 0; i < 2; i++)
		{
			// Points 0 and 1 are on the floor and point 2 is on the worktop, so this action needs
			// at least three points.
			GotoRunningLinerNoNormalize(m_Param.actionRoute[i]);
			yield return null;
		}

		if (!decoparts.IsTurned())
		{
			// Faces right, or left when the decoration is turned.
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}

		// 作業台へジャンプ
		PlayJumpMotionAsync(m_Param.actionRoute[2], DEFAULT_JUMP_SPEED, 1);
		yield return null;

		// 作業開始
		animeManager.PlayLoop(CharaAnime.SuiteStick);

		// アニメタイミング合わせ
		float timer = 0.0f;

		// 鍋左を使用
		while (timer < 0.5f)
		{
			// Timing wait: the left pot starts 0.5 s after the jump and the scale 1.5 s after
			// that.
			timer += Time.deltaTime;
			yield return null;
		}
		m_Decoparts.KitchenAnimPlay(Valentine17DollHouse.KITCHEN_TOOL.POT_LEFT);

		// 計りを使用
		timer = 0.0f;
		while (timer < 1.5f)
		{
			timer += Time.deltaTime;
			yield return null;
		}
		m_Decoparts.KitchenAnimPlay(Valentine17DollHouse.KITCHEN_TOOL.SCALE);

		// 作業終了
		timer = 0.0f;
		// An abort only shortens this last wait; the two timing waits above always run to
		// completion.
		while (timer < (m_ActionTime) && !RequestingAbort())
		{
			timer += Time.deltaTime;
			yield return null;
		}

		// デコを非表示
		m_Decoparts.KitchenAnimPlay(Valentine17DollHouse.KITCHEN_TOOL.POT_LEFT, false);
		// Both tools are stopped before the character leaves the worktop.
		m_Decoparts.KitchenAnimPlay(Valentine17DollHouse.KITCHEN_TOOL.SCALE, false);

		// 奥を向く
		if (!decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}

		// 床に移動
		PlayJumpMotionAsync(m_Param.actionRoute[1], DEFAULT_JUMP_SPEED, 1);
		yield return null;

		// 元の道を戻る
		for (int i = m_Param.actionRoute.Count - 2; i >= 0; i--)
		{
			// The character lands on point 1 first, so with three points it walks 1 and then 0
			// before going to the entry point.
			GotoRunningLinerNoNormalize(m_Param.actionRoute[i]);
			yield return null;
		}
		GotoRunningLinerNoNormalize(m_EntryPos);
		yield return null;
	}

	/// <summary>
	/// ボウルアクション
	/// </summary>
	private IEnumerator _BoulAction()
	{
		// 指定場所まで移動
		for (int i = 0; i < 2; i++)
		{
			GotoRunningLinerNoNormalize(m_Param.actionRoute[i]);
			yield return null;
		}

		if (!decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}

		// 作業台へジャンプ
		PlayJumpMotionAsync(m_Param.actionRoute[2], DEFAULT_JUMP_SPEED, 1);
		yield return null;

		// 作業開始
		if (!decoparts.IsTurned())
		{
			// After the jump, the facing flips so the character works facing left, or right when
			// turned.
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		animeManager.PlayLoop(CharaAnime.Facility_CAKEOVEN);

		// アニメタイミング合わせ
		float time;
		time = 1.0f;

		// The back pot starts at once, the front pot one second later and the egg one second after
		// that.
		m_Decoparts.KitchenAnimPlay(Valentine17DollHouse.KITCHEN_TOOL.POT_BACK);
		while (time > 0)
		{
			time -= Time.deltaTime;
			yield return null;
		}

		m_Decoparts.KitchenAnimPlay(Valentine17DollHouse.KITCHEN_TOOL.POT_FRONT);
		time = 1.0f;
		while (time > 0)
		{
			time -= Time.deltaTime;
			yield return null;
		}

		m_Decoparts.KitchenAnimPlay(Valentine17DollHouse.KITCHEN_TOOL.EGG);
		time = (m_ActionTime);
		// An abort only cuts this egg phase short.
		while (time > 0 && !RequestingAbort())
		{
			time -= Time.deltaTime;
			yield return null;
		}

		// 奥を向く
		if (!decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}

		// All three tools are stopped before the jump back down to point 1.
		m_Decoparts.KitchenAnimPlay(Valentine17DollHouse.KITCHEN_TOOL.POT_BACK, false);
		m_Decoparts.KitchenAnimPlay(Valentine17DollHouse.KITCHEN_TOOL.POT_FRONT, false);
		m_Decoparts.KitchenAnimPlay(Valentine17DollHouse.KITCHEN_TOOL.EGG, false);

		// 床に移動
		PlayJumpMotionAsync(m_Param.actionRoute[1], DEFAULT_JUMP_SPEED, 1);
		yield return null;

		// 元の道を戻る
		for (int i = m_Param.actionRoute.Count - 2; i >= 0; i--)
		{
			GotoRunningLinerNoNormalize(m_Param.actionRoute[i]);
			yield return null;
		}
		GotoRunningLinerNoNormalize(m_EntryPos);
		yield return null;
	}


	/// <summary>
	/// キッチンアクション
	/// </summary>
	private IEnumerator _KitchenAction()
	{
		//最初はドアの位置まで移動
		GotoRunningLinerNoNormalize(m_Param.actionRoute[0]);
		// Point 0 is the door, and points 1 to 5 are stations, so this action needs at least six
		// route points.
		yield return null;

		float time = (m_ActionTime);
		int prevIndex = -1;
		// count only drops when the character moves to a station other than the last one, so ten
		// moves happen and no station is used twice in a row. A repeated draw is re-rolled in the
		// same frame.
		int count = 10;
		while (count > 0)
		{
			// The integer overload excludes the maximum, so this gives 1 to 5.
			int index = Random.Range(1, 6);
			if (prevIndex != index)
			{
				GotoRunningLinerNoNormalize(m_Param.actionRoute[index]);
				yield return null;
				// Faces the back, or BackRight when turned, at every station.
				if (!decoparts.IsTurned())
				{
					character.Direction = Character.DIRECTION.Back;
				}
				else
				{
					character.Direction = Character.DIRECTION.BackRight;
				}
				yield return null;
				if (index == 1)
				{
					// Matches 51 of the 100 values 0 to 99.
					if (Random.Range(0, 100) <= 50)
					{
						PlayAnimeAsync(CharaAnime.StarCake_Low_Back_01, false);
						yield return null;
						// Fridge2 is shown for the one second between the two plays of the
						// animation; the other branch does the same with Fridge1.
						m_Decoparts.Fridge2.SetActive(true);
						
						PlayLoop(CharaAnime.Wait);
						time = 1.0f;
						while (time > 0)
						{
							time -= Time.deltaTime;
							yield return null;
						}
						
						PlayAnimeAsync(CharaAnime.StarCake_Low_Back_01, false);
						yield return null;
						m_Decoparts.Fridge2.SetActive(false);
					}
					else
					{
						PlayAnimeAsync(CharaAnime.Put, false);
						yield return null;
						m_Decoparts.Fridge1.SetActive(true);
						
						PlayLoop(CharaAnime.Wait);
						time = 1.0f;
						while (time > 0)
						{
							time -= Time.deltaTime;
							yield return null;
						}
						
						PlayAnimeAsync(CharaAnime.Put, false);
						yield return null;
						m_Decoparts.Fridge1.SetActive(false);
					}
				}
				if (index == 2)
				{
					PlayLoop(CharaAnime.StarCake_Back_02);
					yield return null;
					// Stations 2 and 5 only play a looping animation for 3 to 10 s. Station 3 also
					// runs the kettle and station 4 the pan, and each tool is stopped when its
					// wait ends.
					time = UnityEngine.Random.Range(3.0f, 10.0f);
					while (time > 0)
					{
						time -= Time.deltaTime;
						yield return null;
					}
				}
				if (index == 3)
				{
					PlayLoop(CharaAnime.StarCake_Back_02);
					yield return null;
					m_Decoparts.KitchenAnimPlay(Valentine17DollHouse.KITCHEN_TOOL.KATTLE);
					time = UnityEngine.Random.Range(3.0f, 10.0f);
					while (time > 0)
					{
						time -= Time.deltaTime;
						yield return null;
					}
					m_Decoparts.KitchenAnimPlay(Valentine17DollHouse.KITCHEN_TOOL.KATTLE, false);
				}
				if (index == 4)
				{
					PlayLoop(CharaAnime.StarCake_Back_03);
					yield return null;
					m_Decoparts.KitchenAnimPlay(Valentine17DollHouse.KITCHEN_TOOL.PAN);
					time = UnityEngine.Random.Range(3.0f, 10.0f);
					while (time > 0)
					{
						time -= Time.deltaTime;
						yield return null;
					}
					m_Decoparts.KitchenAnimPlay(Valentine17DollHouse.KITCHEN_TOOL.PAN, false);
				}
				if (index == 5)
				{
					PlayLoop(CharaAnime.StarCake_Back_03);
					yield return null;
					time = UnityEngine.Random.Range(3.0f, 10.0f);
					while (time > 0)
					{
						time -= Time.deltaTime;
						yield return null;
					}
				}

				prevIndex = index;
				count--;
			}

		}
		//最初のドアの位置まで戻る
		GotoRunningLinerNoNormalize(m_Param.actionRoute[0]);
		// Returns through the door point before heading back to the entry point.
		yield return null;

		// 元の道を戻る
		GotoRunningLinerNoNormalize(m_EntryPos);
		yield return null;

	}

}
