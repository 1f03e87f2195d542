/*
 * Runs a character up a chain of points to a posing spot and then down a slide. DecopartsRoutine
 * copies the point set from the parameter, climbs, poses for about 2 s, walks to the slide start,
 * and hands the slide routes to _Sliding before running to the exit. Unlike the other routines in
 * this document, the points are used as given, with the NoNormalize movement calls, rather than
 * being offset by the attraction's position. OnFinished and OnDecopartsMoving restore the shadow
 * and notify the attraction.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// フジ登山用処理
/// </summary>
public class CharacterState_Decoparts_ClimbMt : CharacterState_DecopartsBase
{
	Fujisan2					m_Decoparts;
	Fujisan2.RoutineParam		m_Param;
	Vector3						m_EntryPosition;
	Vector3[]					m_ToActionPositions;
	Vector3						m_ActionPosition;
	Vector3[]					m_ToExitPositions;
	Vector3						m_StartSlidePosition;
	Vector3						m_ExitPosition;
	/// <summary>
	/// Set by casting decoparts, while m_Decoparts comes from GetComponent; _Sliding uses this
	/// field for its sit-down offset and time.
	/// </summary>
	Fujisan2					slide;
	/// <summary>
	/// Kept across routes so that the sit-down animation plays only on the first of a run of Slide
	/// routes.
	/// </summary>
	Fujisan2.MoveType			beforeMoveType;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public CharacterState_Decoparts_ClimbMt(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_ClimbMt)
	{
	}

	/// <summary>
	/// 後始末
	/// </summary>
	public override void OnFinished()
	{
		RestoreShadow();
		base.OnFinished();

		if (m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.Finish(m_Param.useFlag);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		if (m_Decoparts != null)
		{
			// Resets the attraction's scale and rotation before calling its own OnDecopartsMoving
			// and waiting on the base routine.
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);

			m_Decoparts.OnDecopartsMoving();
		}
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = decoparts.GetComponent<Fujisan2>();
		slide = (Fujisan2)decoparts;
		m_Param = (Fujisan2.RoutineParam)param_;

		m_EntryPosition			= m_Param.entryPoint;
		m_ToActionPositions		= m_Param.toActionPoints;
		m_ActionPosition		= m_Param.actionPoint;
		m_StartSlidePosition	= m_Param.startSlidePoint;
		m_ExitPosition			= m_Param.exitPoint;

		playing = true;

		//登り中の経路
		int index = 0;
		if (m_ToActionPositions.Length > 0)
		{
			foreach (Vector3 p in m_ToActionPositions)
			{
				//梯子を登る
				if (index < m_Param.climbTiredCount)
				{
					// The first climbTiredCount points are run and the rest walked; for example,
					// with a count of 2 and four points the moves are run, run, walk, walk.
					GotoRunningLinerNoNormalize(p, false, 1f);
				}
				else
				{
					GotoWalkLinerNoNormalize(p);
				}
				index++;
				yield return null;
			}
		}

		//目的地に向かう
		GotoWalkLinerNoNormalize(m_ActionPosition);
		yield return null;
		// Snaps to the exact action point so that the pose starts from it.
		SetPosition(m_ActionPosition);

		//ポーズ
		PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false);
		yield return null;

		//ポーズしたまま2秒待つ
		animeManager.PlayLoop(CharaAnime.SigPose);
		WaitForSecondWithRequestingAbort(2f);
		yield return null;

		//ポーズを待機モーションに戻す
		PlayAnimeAndWaitTime(CharaAnime.SigPoseReserve, false);
		yield return null;

		//ロープウェイ待ち地点に進む
		GotoWalkLinerNoNormalize(m_StartSlidePosition);
		yield return null;

		//ロープウェイ待ちモーションへ
		PlayLoop(CharaAnime.Wait);
		yield return null;
		WaitForSecondWithRequestingAbort(1f);
		yield return null;

		//降る
		RunAsyncAndBlockedResume(_Sliding(m_Param.slide,false));
		yield return null;

		//[滑り終わった]
		PlayAnimeAsync(CharaAnime.FarmCare,false);
		yield return null;
		// Clears playing after the slide, before the character runs to the exit.
		playing = false;

		//出口地点に進んで終了
		GotoRunningLinerNoNormalize(m_ExitPosition, false, 1f);
		yield return null;
		SetPosition(m_ExitPosition);

		yield return null;
	}


	/// <summary>
	/// 飛び降りルート
	/// </summary>
	System.Collections.IEnumerator _Sliding(Fujisan2.Route[] routes,bool reverse=false)
	{
		//段差から落ちる時は滑る
		Fujisan2.MoveType slideConvertTo = Fujisan2.MoveType.Slide;

		HideShadow();

		//最終地点までの経路を設定
		if (routes.Length > 0)
		{
			int routeIndex = 0;
			while (routeIndex < routes.Length)
			{
				Fujisan2.Route route = routes[routeIndex];
				Vector3 fromPosition = GetPosition();
				Vector3 toPosition = route.p;
				// The rotation is mirrored when the attraction is turned.
				float charaRotate = (!(decoparts.IsTurned())) ? route.charaRotate : -route.charaRotate;

				//キャラクターの向きを補正.
				Character.DIRECTION beforeDirection = character.Direction;
				// Faces left when moving toward smaller x, and route.reverseLR flips that choice
				// through the XOR.
				character.SetLeftOrRight((fromPosition.x > toPosition.x) ^ route.reverseLR);
				character.SetFrontOrBack(route.front);
				Character.DIRECTION currentDirection = character.Direction;

				Fujisan2.MoveType moveType = route.moveType;
				// Slide routes are mapped to slideConvertTo, which is Slide here; other types fall
				// through and only advance the index.
				if (moveType == Fujisan2.MoveType.Slide)
				{
					moveType = slideConvertTo;
				}

				//滑り台での座り
				if (moveType == Fujisan2.MoveType.Slide)
				{
					if (beforeMoveType != Fujisan2.MoveType.Slide)
					{
						// The sit-down plays with the facing from before this route, and the new
						// facing is applied only for the sliding move.
						character.Direction = beforeDirection;
						animeManager.SetActiveShadow(false);
						PlayAnimeAndTransformAsync(CharaAnime.Sitdown, fromPosition + slide.RevisionTurn(slide.sitdownOffset), charaRotate, slide.sitdownTime);
						yield return null;
						character.Direction = currentDirection;
					}
					// The sliding move takes distance divided by slideSpeed seconds, offset by the
					// attraction's turned sit-down offset.
					PlayAnimeAndTransformAsync(CharaAnime.Sit, toPosition + slide.RevisionTurn(slide.sitdownOffset), charaRotate, Vector2.Distance(toPosition, fromPosition) / route.slideSpeed);
					yield return null;
				}

				//終了判定
				if (route.end)
				{
					// An ending route breaks before beforeMoveType is updated.
					break;
				}
				beforeMoveType = moveType;
				routeIndex++;
			}
		}

		//影を元に戻す
		RestoreShadow();
		animeManager.SetActiveShadow(true);
	}

}
