/*
 * Moves a character out of the game world into the UI layer, tweens it to a point on screen, holds
 * it there until the caller's completion check passes, and then puts it back. Routine maps
 * positions between the game camera's and the UI camera's screen spaces, then lerps position and
 * scale over p.time seconds. While the character waits, SetParam can queue an ActionType from
 * outside. The wait loop applies it on the next frame, and for Good it runs OnGoodAction, which
 * sets m_state back to Idle when done. After restoring layer, position and scale, the player's own
 * traveler is handed on to another state.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterState_GotoUI : CharacterStateBase
{
	public class Parameter
	{
		public float time;
		public Transform target;

		/// <summary>
		/// Polled once per frame after the tween, with no null check.
		/// </summary>
		public Func<bool> isComplete;
	}

	public enum ActionType : int
	{
		None = -1, Idle = 0, Good = 1
	}

	private ActionType m_state;
	/// <summary>
	/// None means nothing is queued; SetParam writes this field, and the wait loop reads it and
	/// then resets it to None.
	/// </summary>
	private ActionType m_nextState = ActionType.None;

	// コンストラクタ
	public CharacterState_GotoUI(Character chara, CharacterAnimeManager anime, System.Object param, bool resume) : base(chara, anime, CharacterState.GotoUI, CharacterStateType.Work)
	{
		RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
		DefaultTapReaction = TapReactionContext.CreateImmediate(() => { });
	}
	public override void SetParam(System.Object param)
	{
		// param is unboxed as an int, so it has to be a boxed int; a null throws.
		m_nextState = (ActionType)(int)param;
	}

	public override IEnumerator Routine(object param, bool resumed)
	{
		Parameter p = (Parameter)param;

		int layer_UI = LayerMask.NameToLayer("Nyanko UI");
		int layer_Game = LayerMask.NameToLayer("Game");

		//UI移動前のワールド座標
		Vector3 basePos = GetPosition();

		//ターゲット座標を算出
		Vector3 targetScreenPos;
		if (p.target != null)
		{
			targetScreenPos = UICamera.Get().WorldToScreenPoint(p.target.position);
		}
		else 
		{
			// With no target, aims at a point 15% across and 30% up the screen, with a depth of 1
			// for ScreenToWorldPoint.
			targetScreenPos = new Vector3(Screen.width * 0.15f, Screen.height * 0.30f, 1.0f);
		}

		//描画レイヤーをUI表示用に変更
		character.gameObject.layer = layer_UI;
		// Passing true includes inactive children too, so the whole hierarchy switches to the UI
		// layer.
		foreach (Transform t in character.GetComponentsInChildren<Transform>(true))
		{
			t.gameObject.layer = layer_UI;
		}

		//UI移動開始と終了のスクリーン座標を→ワールド座標に変換
		Vector3 basePosUI = UICamera.Get().ScreenToWorldPoint(GameCamera.Get().WorldToScreenPoint(character.transform.position));
		basePosUI -= character.transform.parent.position;//変換できたワールド座標を→特別ノードからの相対ワールド座標に変換

		Vector3 targetWorldPos = UICamera.Get().ScreenToWorldPoint(targetScreenPos);
		Vector3 targetPos = targetWorldPos - character.transform.parent.position;

		character.SetFront();
		character.SetRight();

		PlayLoop(CharaAnime.Wait);

		// Makes the start size follow the game camera's zoom: orthographicSize 8 gives s = 1 and
		// start scale 50, while size 16 gives s = 2 and start scale 25.
		float s = GameCamera.Get().orthographicSize / 8f;

		//画面下から引き寄せる
		float timer = p.time;
		// t falls from about 1 toward 0. On the final frame timer is negative, and Lerp clamps t
		// to 0, so the character lands exactly on targetPos at scale 100; p.time of 0 also ends in
		// that state after one frame.
		while (timer >= 0)
		{
			timer -= Time.deltaTime;

			float t = timer / p.time;

			Vector3 pos = Vector3.Lerp(targetPos, basePosUI, t);
            // z is fixed per frame, -1200 for the player's own traveler and -1100 for others.
            pos = new Vector3(pos.x, pos.y, character.IsMyTraveler() ? -1200f : -1100f);
			SetPosition(pos);

			Vector3 scale = Vector3.Lerp(Vector3.one * 100f, Vector3.one * (50f / s) ,t);
			SetScale(new Vector3(scale.x, scale.y, 1f));

			yield return null;
		}

		/* ここでaction終了まで待機 */

		while (!p.isComplete()) 
		{
			if (m_nextState != ActionType.None) 
			{
				ChangeState(m_nextState);
				m_nextState = ActionType.None;
			}

			// OnGoodAction sets m_state back to Idle when it finishes.
			if (m_state == ActionType.Good)
			{
				RunAsyncAndBlockedResume(OnGoodAction());
			}

			yield return null;
		}

		//描画レイヤーをゲーム用に変更
		character.gameObject.layer = layer_Game;
		foreach (Transform t in character.GetComponentsInChildren<Transform>(true))
		{
			t.gameObject.layer = layer_Game;
		}

		//UI移動前のワールド座標に戻して
		SetPosition(basePos);
		SetScale(Vector3.one);

        // Characters that are not the player's traveler get no state change here.
        if (character.IsMyTraveler()) {
            var ctrl = EL_Singleton<TravelerController>.GetInstance();
            // If the base point reports departure, the traveler goes to TravelerReturnIsland;
            // otherwise it goes to MyTraveler.
            if (ctrl != null && ctrl.GetBasePoint() != null && ctrl.GetBasePoint().IsDeparture()) {
                // キャンプ出発中のとき
                CharacterState_TravelerReturnIsland.Parameter tempParam = new CharacterState_TravelerReturnIsland.Parameter();

                // Return target is FIRST_MAP_BASE_POS minus the base point's local position, plus
                // a fresh queue number.
                tempParam.returnPos = TravelerController.FIRST_MAP_BASE_POS;
                tempParam.returnPos -= ctrl.GetBasePoint().transform.localPosition;
                tempParam.no = ctrl.GetBasePoint().GetNewQueueNo();
                
                ctrl.GetBasePoint().SetTravelSignBoard(true);
                ChangeState(CharacterState.TravelerReturnIsland, tempParam);
            }
            else {
                ChangeState(CharacterState.MyTraveler, null);
            }
        }
	}

    /// <summary>
    /// This overload only sets the inner m_state; the base ChangeState taking a CharacterState
    /// switches the whole state.
    /// </summary>
    private void ChangeState(ActionType _type)
    {
    	m_state = _type;
    }


	/// <summary>
	/// Plays FastTurn, SigPoseReserve, then SigPose looped for half a second, then SigPoseReserve
	/// again, and returns to Wait and Idle.
	/// </summary>
	private IEnumerator OnGoodAction()
	{
		float timer = 0f;
		PlayAnimeAsync(CharaAnime.FastTurn, 2);
		yield return null;

		PlayAnimeAsync(CharaAnime.SigPoseReserve);
		yield return null;

		PlayLoop(CharaAnime.SigPose);

		timer = 0.5f;
		while (timer > 0)
		{
			timer -= Time.deltaTime;
			yield return null;
		}


		PlayAnimeAsync(CharaAnime.SigPoseReserve);
		yield return null;

		PlayLoop(CharaAnime.Wait);

		ChangeState(ActionType.Idle);
	}
}
