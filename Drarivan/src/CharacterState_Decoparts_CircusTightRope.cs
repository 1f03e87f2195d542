/*
 * Drives one character through the tightrope-and-cycle attraction. DecopartsRoutine builds its
 * target points from the attraction's own position plus offsets in the parameter, runs the
 * character to the entry point, then steps through the route array with _GoRoutes. While it runs,
 * _GoRoutes sets the cycleTurn and exit flags. DecopartsRoutine reads them afterwards to choose
 * between the top-of-cycle sequence, a switch to the GotoDecoparts state, and the walk back out.
 * Coordination with other riders goes through the CircusTightRope object (HasRoute,
 * CanReadyCycleRoute, ActorChara) and through m_Param.State and m_Param.ready, which this class
 * writes.
 */
using UnityEngine;

/// <summary>
/// 着ぐるみ移動
/// </summary>
public class CharacterState_Decoparts_CircusTightRope
	: CharacterState_DecopartsBase
{
#region フィールド

	CircusTightRope.RoutineParam m_Param;
	CircusTightRope m_Decoparts;

	/// <summary>
	/// Set when _GoRoutes reaches an ending route or an ACTOR tumbles, and set by _VisitRoute. When
	/// DecopartsRoutine finds it false it hands the character to the GotoDecoparts state; when true
	/// it plays a farewell animation and walks to the end point.
	/// </summary>
	public bool exit		= false;
	/// <summary>
	/// Set by _GoRoutes when a route has cycleTurn, which also stops the route loop;
	/// DecopartsRoutine clears it again before running the top-of-cycle sequence.
	/// </summary>
	public bool cycleTurn	= false;
	public bool standBy		= false;
	public bool visit		= false;
	/// <summary>
	/// Assigned only in the ACTOR branch on top, from CanTumble(); _GoRoutes runs its tumble check
	/// only for routes with canTumble while this is true.
	/// </summary>
	public bool tumblePer	= false;

	/// <summary>
	/// Starts as JUMP so that the first CYCLE route counts as a change of type and runs the
	/// one-time rider offset and bar setup.
	/// </summary>
	CircusTightRope.ActionType beforeActionType = CircusTightRope.ActionType.JUMP;

#endregion // フィールド

#region パブリックメソッド

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public CharacterState_Decoparts_CircusTightRope(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_CircusTightRope)
	{
	}

	/// <summary>
	/// 後始末
	/// </summary>
	public override void OnFinished ()
	{
		// Shadow and rotation are reset first. Finish is called only if DecopartsRoutine has run,
		// because m_Param stays null until then.
		RestoreShadow();
		base.OnFinished ();
		SetRotate(0.0f);

		// 着ぐるみの終了処理
		if (decoparts != null && m_Param != null)
		{
			((CircusTightRope)decoparts).Finish(m_Param.useFlag,m_Param.index);
		}
	}

	protected override System.Collections.IEnumerator OnDecopartsMoving ()
	{
		// Stops the attraction's playback with KillPlay, then hands back the base enumerator
		// itself rather than wrapping it.
		RestoreShadow();
		SetRotate(0.0f);
		animeManager.SetActiveShadow(true);
		if (decoparts != null)
		{
			((CircusTightRope)decoparts).KillPlay ();
		}
		return base.OnDecopartsMoving ();
	}

#endregion

#region プライベートメソッド

	protected override System.Collections.IEnumerator DecopartsRoutine (object param_, bool resumed)
	{
		m_Decoparts	= (CircusTightRope)decoparts;
		m_Param		= (CircusTightRope.RoutineParam)param_;

		// All three points are in the attraction's local space. For example, with the attraction
		// at (2,1,0) and entryPoint (-1,0,0), the entry point is (1,1,0); endPoint is the
		// attraction's own position.
		Vector3 entryPoint		= m_Decoparts.transform.localPosition+m_Param.entryPoint;
		Vector3 tumblePoint	= m_Decoparts.transform.localPosition+m_Param.tumblePoint;
		Vector3 endPoint		= m_Decoparts.transform.localPosition+Vector3.zero;

		yield return null;

		SetLookDirection(entryPoint);
		GotoRunningLiner(entryPoint,false,true);
		yield return null;
		// The first pass over m_Param.routes; the cycleTurn and exit flags it leaves behind steer
		// every branch below.
		RunAsyncAndBlockedResume(_GoRoutes(m_Param.routes,false));
		yield return null;

		//サイクルサイドへ
		if (!RequestingAbort())
		{
			//[渡り終わったあと]でる
			if (cycleTurn)
			{
				cycleTurn = false;
				// Registers this parameter with the attraction; the HasRoute count is later
				// compared with MaxCharacterCount in the tumble logic.
				m_Decoparts.AddHasRoute(m_Param);

				//[橋渡りが終わったので]
				animeManager.PlayLoop(CharaAnime.Wait);
				yield return new WaitForSeconds(m_Decoparts.waitTimeOnTop);

				if (!m_Decoparts.CanReadyCycleRoute())//上段の人数制限チェック
				{
					//[向こう側の人が見れなかった]
					PlayAnimeAsync(CharaAnime.Glad, 1, false);
					yield return null;
					animeManager.PlayLoop(CharaAnime.Wait);
					LookAround(2f,true);
				}
				yield return null;

				// おじさんのターン待ち.
				if (m_Param.Ctype == CircusTightRope.CharacterType.ACTOR)
				{
					// Only the ACTOR decides whether tumbling is possible, and this happens before
					// the slides pass, where the tumble check can apply.
					tumblePer = m_Decoparts.CanTumble();

					//タイヤが建ち上がる調整
					float fadeTime = 0.2f;
					// The cycle slides from its initial position plus CycleOffset to the first
					// cycleRoute point; both ends go through RevisionTurn, as every cycle position
					// set in this file does.
					Vector3 _startPoint = m_Decoparts.RevisionTurn(m_Decoparts.CycleInitPosition + m_Decoparts.CycleOffset);
					Vector3 _endPoint = m_Decoparts.RevisionTurn(m_Decoparts.cycleRoute[0]);

					var cycles = m_Decoparts.CycleList;
					int _i = 0;
					// Fades in each cycle sprite in turn over 0.2 s. For every sprite but the
					// first, the cycle transform also moves along the start-to-end line; at _t =
					// 0.1 the factor is 0.5, so it sits halfway, one unit lower in z.
					for (int i = 0; i < cycles.Length; ++i)
					{
						_i = i;
						cycles[i].enabled = true;
						for (float _t = 0; _t < fadeTime; _t += Time.deltaTime)
						{
							//位置の補正
							if (_i != 0)
							{
								Vector3 cyclePoint = Vector3.Lerp(_startPoint, _endPoint, _t / fadeTime);
								cyclePoint.z += -1f;
								m_Decoparts.CycleTransform.localPosition = cyclePoint;
							}

							//フェードインして登場
							cycles[i].color = Color.Lerp(new Color(1, 1, 1, 0), Color.white, _t / fadeTime);

							yield return null;
						}

						//フェード完了
						cycles[i].color = Color.white;

						//位置の補正
						if (_i != 0)
						{
							// The -1 persists on _endPoint, so each later sprite aims one unit
							// further back in z than the one before: after sprites 1 and 2 it is
							// offset by -1 and then -2.
							_endPoint.z += -1f;
							m_Decoparts.CycleTransform.localPosition = _endPoint;

							//車輪のアニメを動かす
							m_Decoparts.PlayCycleAnime ();
						}
					}

					//車輪のアニメを止める
					m_Decoparts.CycleAnime (false);

					// Marks this rider as ready and starts the attraction only after every sprite
					// has finished fading in.
					m_Param.ready = true;
					m_Decoparts.Playing = true;
					yield return null;
				}
				else
				{
					m_Param.ready = true;
					yield return null;
				}

				//[橋渡りのローテーション完了]

				if (!m_Decoparts.CanReadyCycleRoute())//上段の人数制限チェック
				{
					UpdateCharacterDivision(false);
				}

				//次の人の渡りが終わるまで待機
				while (!m_Decoparts.CanReadyCycleRoute() && m_Decoparts.ActorChara == null)
				{
					animeManager.PlayLoop(CharaAnime.Wait);
					yield return null;
				}
				//サイクルに座って待機
				RunAsyncAndBlockedResume(_GoRoutes(m_Param.slides,false));
				yield return null;
				// CYCLEEND reports to the attraction that this character has finished the cycle
				// part.
				m_Param.State = CircusTightRope.ActionState.CYCLEEND;
				yield return null;
			}

			//[ロープウェイから離れる]
			if (!exit)
			{
				// With no exit flag, control passes to the GotoDecoparts state and Exit() is
				// called; the checks below still run afterwards.
				character.ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(objManager), false);
				yield return null;
				Exit();
				yield return null;
			}

			if (m_Param.Ctype == CircusTightRope.CharacterType.ACTOR)
			{
				animeManager.PlayLoop(CharaAnime.DrumNoTool);
				// The ACTOR fades the cycle sprites out before jumping to the tumble point; the
				// other branch reports VISITOR and drums for 4 s, re-applying the front division
				// every frame.
				RunAsyncAndBlockedResume(_FadeOut());
				yield return null;
				SetLookDirection(tumblePoint);
				PlayJumpMotionAsync(tumblePoint,DEFAULT_JUMP_SPEED,DEFAULT_JUMP_HEIGHT);
				yield return null;
			}
			else if (m_Param.Ctype == CircusTightRope.CharacterType.WAITVISITOR)
			{
				m_Param.State = CircusTightRope.ActionState.VISITOR;
				SetLookDirection(tumblePoint);
				PlayJumpMotionAsync(tumblePoint,DEFAULT_JUMP_SPEED,DEFAULT_JUMP_HEIGHT);
				yield return null;

				float _t = 0f;
				float wait = 4f;
				while (_t < wait)
				{
					_t += Time.deltaTime;
					animeManager.PlayLoop(CharaAnime.DrumNoTool);
					UpdateCharacterDivision(false);
					yield return null;
				}
			}

			//退場する
			if (exit)
			{
				// The integer form of Random.Range excludes its upper bound, so it returns 0 or 1
				// and each animation has an even chance.
				switch(Random.Range(0,2))
				{
				case 0: PlayAnimeAsync(CharaAnime.Glad,    2, false); break;
				case 1: PlayAnimeAsync(CharaAnime.FarmCare,2, false); break;
				}
				yield return null;

				// Clearing ready withdraws this character from the attraction's ready check before
				// it walks back to the attraction's position.
				m_Param.ready = false;
				animeManager.SetActiveShadow(true);

				SetLookDirection(endPoint);
				base.GotoWalkLiner(endPoint);
				yield return null;
			}
		}
	}

	/// <summary>
	/// 座標によってキャラクターのDivisionを変更する.
	/// </summary>
	void UpdateCharacterDivision(bool IsEnteringRoom)
	{
		// 足踏みする人が通ってはいるするときは奥に、帰ってくる時は手前に.
		if (IsEnteringRoom)
		{
			// Entering puts the character at the back and facing away from the turn side; the
			// other case puts it at the front with the mirrored facing, so the rope walker can see
			// it.
			character.SetBack();

			// 右から出入り口がある時は左、左から出入り口がある時は右で振り向く.
			if (objManager.HasTurned)
			{
				character.SetLeft();
			}
			else
			{
				character.SetRight();
			}
		}

		// 橋渡りをしているキャラからみて出口にいる人が見えるように手前に.
		else
		{
			character.SetFront();

			// 右から出入り口がある時は右、左から出入り口がある時は左で振り向く.
			if (objManager.HasTurned)
			{
				character.SetRight();
			}
			else
			{
				character.SetLeft();
			}
		}
	}

	/// <summary>
	/// 訪問経路
	/// </summary>
	System.Collections.IEnumerator _VisitRoute(Vector3 tumblePosition,Vector3 visitPosition)
	{
		// Jumps to the tumble position, runs to the visit position, then keeps turning toward the
		// ActorChara's x position with a Back facing and cheering until every route has ended;
		// only then does it set exit.
		m_Param.State = CircusTightRope.ActionState.VISITOR;
		SetLookDirection(tumblePosition);
		PlayJumpMotionAsync(tumblePosition,DEFAULT_JUMP_SPEED,DEFAULT_JUMP_HEIGHT);
		yield return null;
		SetLookDirection(visitPosition);
		GotoRunningLiner(visitPosition,false,true);
		yield return null;
		while (!m_Decoparts.GetAllEndedRoute())
		{
			character.Direction = GetPosition().x < m_Decoparts.ActorChara.transform.localPosition.x
										? Character.DIRECTION.Right | Character.DIRECTION.Back
										: Character.DIRECTION.Left | Character.DIRECTION.Back;
			animeManager.PlayLoop(CharaAnime.Glad);
			yield return null;
		}

		yield return null;

		exit = true;
		yield return null;
	}

	/// <summary>
	/// フェードアウト
	/// </summary>
	System.Collections.IEnumerator _FadeOut()
	{
		// Each sprite fades out over 2 s in turn, so three sprites take about 6 s. The cycle
		// transform then returns to its initial position through RevisionTurn.
		m_Decoparts.CycleAnime(false);

		var cycles = m_Decoparts.CycleList;
		float fadeTime = 2f;

		for (int i = 0; i < cycles.Length; ++i)
		{
			for (float _t = 0; _t < fadeTime; _t += Time.deltaTime)
			{
				cycles[i].color = Color.Lerp(Color.white, new Color(1, 1, 1, 0), _t / fadeTime);
				cycles[i].enabled = false;
				yield return null;
			}
		}

		m_Decoparts.CycleTransform.localPosition = m_Decoparts.RevisionTurn(m_Decoparts.CycleInitPosition);
	}

	System.Collections.IEnumerator _GoRoutes(CircusTightRope.Route[] routes,bool reverse=false)
	{
		//最初の配列から順に移動していく
		for (int index=0; index<routes.Length; ++index)
		{
			//一地点目の移動方法を決める
			CircusTightRope.Route route = routes[index];
			CircusTightRope.ActionType	moveType	= route.type;

			// Each step starts from wherever the character currently is and targets route.point
			// plus BaseOffset, so earlier steps determine the starting point of later ones.
			Vector3 fromPosition		= GetPosition();
			Vector3 toPosition			= route.point+m_Decoparts.BaseOffset;
			float		moveSpeed		= character.WalkSpeed;
			CharaAnime	animeType		= CharaAnime.Run;

			character.Direction = _GetDirection(fromPosition, toPosition);

			// IsSetFront replaces the movement-based facing with a plain left or right that
			// depends only on whether the attraction is turned.
			if (route.IsSetFront)
			{
				character.Direction = (m_Decoparts.IsTurned()) ? Character.DIRECTION.Right : Character.DIRECTION.Left;
			}

			//バーを隠す
			if (route.barHidden)
			{
				m_Decoparts.VisibleBar(false);
			}

			//移動手段に合わせたデータを当てる
			switch (moveType)
			{
				//一地点目の移動アニメを飛ばす
			case CircusTightRope.ActionType.RUN:
				// Running speed is scaled per route; for example, RunningSpeed 2 with runningSpeed
				// 1.5 gives 3 units per second.
				moveSpeed	= character.RunningSpeed * route.runningSpeed;
				animeType	= CharaAnime.Run;
				break;

				//一地点目の移動アニメを飛ばす
			case CircusTightRope.ActionType.JUMP:
				Vector3 jOffset = Vector3.zero;
				// JUMP and ACTION hand the move to PlayJumpMotionAsync, so they skip the transform
				// move below. In ACTION the ACTOR faces opposite to other characters for the same
				// turn state.
				character.Direction = (!m_Decoparts.IsTurned()) ? Character.DIRECTION.Left : Character.DIRECTION.Right;
				PlayJumpMotionAsync(toPosition + jOffset,m_Decoparts.jumpSpeed,DEFAULT_JUMP_HEIGHT);
				yield return null;
				break;

				//その場でジャンプアニメを行う
			case CircusTightRope.ActionType.ACTION:
				if (m_Param.Ctype == CircusTightRope.CharacterType.ACTOR)
				{
					character.Direction = (!m_Decoparts.IsTurned()) ? Character.DIRECTION.Left : Character.DIRECTION.Right;
				}
				else
				{
					character.Direction = (m_Decoparts.IsTurned()) ? Character.DIRECTION.Left : Character.DIRECTION.Right;
				}
				PlayJumpMotionAsync(toPosition, m_Decoparts.jumpSpeed, DEFAULT_JUMP_HEIGHT);
				yield return null;
				break;
			case CircusTightRope.ActionType.CYCLE:

				//オブジェクト側の処理
				{
					//影を止める
					animeManager.SetActiveShadow(false);

					//アニメを切り替える
					animeType = (m_Param.Ctype == CircusTightRope.CharacterType.ACTOR) ? CharaAnime.Cycle_00 : CharaAnime.Cycle;

					//キャラクターが向いてる方向に合わせて、車輪に対するキャラクターの左右を配置しなおす
					if (m_Param.Ctype == CircusTightRope.CharacterType.ACTOR)
					{
						character.Direction = (!m_Decoparts.IsTurned()) ? Character.DIRECTION.Left : Character.DIRECTION.Right;
					}
					else
					{
						character.Direction = (m_Decoparts.IsTurned()) ? Character.DIRECTION.Left : Character.DIRECTION.Right;
					}

					//座るアニメを動かす
					animeManager.PlayLoop(animeType);

					//最初のルートか、一段目のルートならまだ動きがない
					if (beforeActionType != CircusTightRope.ActionType.CYCLE)
					{
						//最初に車輪のライダーをずらしておく
						if (m_Param.Ctype == CircusTightRope.CharacterType.ACTOR)
						{
							Vector3 pos = m_Decoparts.CycleTransform.localPosition;
							pos.z += 1f;
							m_Decoparts.CycleTransform.localPosition = pos;

							m_Decoparts.VisibleBar (true);

							m_Decoparts.VisibleAnimeCycle (true);
						}
						yield return null;
					}

					// CYCLEMOVE reports to the attraction that this rider has reached the cycle;
					// the rider then waits until the attraction reports that the cycle has
					// started.
					m_Param.State = CircusTightRope.ActionState.CYCLEMOVE;

					while (!m_Decoparts.GetStateCycleStart ())
					{
						yield return null;
					}

					float t = 0f;


					//キャラクター移動先計算.

					//キャラが自分で動く
					//おじさんならcycleを手動で動かす
					if (m_Param.Ctype == CircusTightRope.CharacterType.ACTOR)
					{
                        animeManager.PlayLoop(CharaAnime.CycleMove);
						m_Decoparts.CycleAnime(true);

						// cyclePoints is indexed in step with routes and the previous entry is
						// read, so a CYCLE route in this branch must not be the first element of
						// the array.
						Vector3 _cycleBefore	= m_Decoparts.RevisionTurn(m_Param.cyclePoints[index - 1]);
						Vector3 _cycleNext		= m_Decoparts.RevisionTurn(m_Param.cyclePoints[index]);

						//移動開始~移動完了地点までの距離を算出して、速度から移動時間を算出
						float time = Vector2.Distance(toPosition, fromPosition) / route.cycleSpeed;
						while (t < time)
						{
							//経過時間から移動値を取得する
							t += Time.deltaTime;

							Vector3 cyclePoint = Vector3.Lerp(_cycleBefore, _cycleNext, t / time); 
							Vector3 charaPoint = Vector3.Lerp(fromPosition, toPosition, t / time); 
							SetPosition(charaPoint);
							m_Decoparts.CycleTransform.localPosition = cyclePoint;

							// For the second half of the move, SetRope(index, route.ropeReset) is
							// called on every frame.
							if (t > time/2f)
							{
								if (route.ropeReset)
								{
									m_Decoparts.SetRope(index, true);
								}
								else
								{
									m_Decoparts.SetRope(index, false);
								}
							}

							yield return null;
						}
						// Snaps both the cycle and the character to their exact end points in case
						// the last frame stopped short.
						m_Decoparts.CycleTransform.localPosition = _cycleNext;

						SetPosition(toPosition);
						m_Decoparts.CycleAnime(false);
						m_Param.State = CircusTightRope.ActionState.CYCLESTOP;
						animeManager.PlayLoop(CharaAnime.CycleBegin);
					}
					else
					{
						// Subtracting and then adding the ActorChara position means _toPosition
						// works out to toPosition itself.
						Vector3 _p = toPosition - m_Decoparts.ActorChara.transform.localPosition;
						Vector3 _toPosition = m_Decoparts.ActorChara.transform.localPosition + _p;

						//移動開始~移動完了地点までの距離を算出して、速度から移動時間を算出
						float time = Vector2.Distance(_toPosition, fromPosition) / route.cycleSpeed;
						while (t < time)
						{
							//経過時間から移動値を取得する
							t += Time.deltaTime;

							Vector3 charaPoint = Vector3.Lerp(fromPosition, _toPosition, t / time); 
							SetPosition(charaPoint);

							yield return null;
						}

						SetPosition(_toPosition);
						m_Param.State = CircusTightRope.ActionState.CYCLESTOP;
					}

					//完了
					yield return null;
				}
				break;
			}

			//実際に経由地点に移動する
			if (moveType != CircusTightRope.ActionType.JUMP
				&& moveType != CircusTightRope.ActionType.ACTION
				&& moveType != CircusTightRope.ActionType.CYCLE)
			{
				if (animeType == CharaAnime.Run)
				{
					PlayLoopAnimeAndTransformAsync(animeType, toPosition, 0, Vector2.Distance(toPosition, fromPosition) / moveSpeed);
				}
				else
				{
					PlayAnimeAndTransformAsync(animeType, toPosition, 0, Vector2.Distance(toPosition, fromPosition) / moveSpeed);
				}

				//移動が完了するまで待機
				yield return null;
			}

			//転倒するかどうか判定がある場合
			if (route.canTumble && tumblePer)
			{
				//移動が終わった瞬間には送られないように時間調整
				{
					float _t = 0;
					// Waits a quarter of PlayingTime after the move before deciding on a tumble.
					while (_t < m_Decoparts.PlayingTime/4f)
					{
						_t += Time.deltaTime;
						yield return null;
					}
				}

				//おじさんの場合のみ転倒する
				if (m_Param.Ctype == CircusTightRope.CharacterType.ACTOR)
				{
					//渡り終了, routes配列ループ中断

					//人数制限周りの調整
					//最後の2人以降の場合は、2人組が成立する先頭まで
					if (m_Decoparts.HasRoute.Count == m_Decoparts.MaxCharacterCount)
					{
						//最後の人は揺れなくてよい
						if (m_Param.index != 1)
						{
							route.end = true;
							exit = true;
						}
					}
					//最後の2人以前の場合
					//最後の人は揺れなくてよい
					else if (m_Decoparts.HasRoute.Count != m_Decoparts.MaxCharacterCount)
					{
						//最後の人は揺れなくてよい
						if (m_Param.index != 0)
						{
							route.end = true;
							exit = true;
						}
					}

					// An ACTOR character leaves the route loop here whether or not it was
					// marked to end.
					break;
				}
			}

			//反転する場合
			if (route.cycleTurn)
			{
				//サイクルの上に乗る
				cycleTurn = true;
				// Stops the route loop so that DecopartsRoutine can run the top-of-cycle sequence.
				break;
			}

			//*行き*の終了判定
			if (route.end)
			{
				//渡り終了, routes配列ループ中断
				exit = true;
				break;
			}

			//次ルート準備
			beforeActionType = moveType;
		}
	}

	private Character.DIRECTION _GetDirection(Vector3 from, Vector3 to)
	{
		// The vertical part uses a 0.3 margin. For example, from.y = 1 and to.y = 0.8 gives 1 <
		// 1.1, so the facing is Back.
		Character.DIRECTION d  = ((from.x < to.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left);
		           d |= ((from.y < to.y+0.3f)) ? Character.DIRECTION.Back : Character.DIRECTION.Front;
		return d;
	}

#endregion
}
