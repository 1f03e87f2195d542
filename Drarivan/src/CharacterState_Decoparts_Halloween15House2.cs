/*
 * Walks a character along a list of route points on a house decoration part; each point's action
 * type picks walking, running, jumping, a gimmick, a wait or sleeping. DecopartsRoutine caches the
 * part and parameter, sets playing, walks the routes and waits waitTimeOnTop seconds. Unless an
 * abort is requested, it then follows the exit routes in reverse mode if a reverse point was
 * reached, and switches to GotoDecoparts and exits if no end point was reached. _GoRoutes reports
 * back only through the exit and goReversePath fields, while beforeActionType carries the previous
 * move into the next jump.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_Halloween15House2 : CharacterState_DecopartsBase
{
	Halloween15House2.RoutineParam 	m_Param	    = null;
	Halloween15House2				m_Decoparts	= null;
	/// <summary>
	/// Stays NONE until a route step completes without breaking the loop; a jump while it is NONE
	/// gets no offset. Being a field, it carries over from the outbound walk into the exit walk.
	/// </summary>
	Halloween15House2.ActionType	beforeActionType	= Halloween15House2.ActionType.NONE;
	public bool exit				= false;	//	ルーム脱出フラグ
	public bool goReversePath		= false;	// 帰り道経路フラグ

	public CharacterState_Decoparts_Halloween15House2(Character chara, CharacterAnimeManager anime, object param, bool resume)
	    : base(chara, anime, CharacterState.Decoparts_Halloween15House2)
	{}
    
	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null && m_Param != null)
		{
			((Halloween15House2)decoparts).Finish(m_Param.useFlag);
		}
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		playing = false;
		RestoreShadow();
		if (m_Decoparts != null && m_Param != null)
		{
			// Gimmicks are only stopped once DecopartsRoutine has cached the part and parameter.
			m_Decoparts.StopAllGimik();
		}
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = (Halloween15House2)decoparts;
		m_Param		= (Halloween15House2.RoutineParam)param_;
		playing = true;

		// ここから移動処理
		RunAsyncAndBlockedResume(_GoRoutes(m_Param.routes));			yield return null;

		// 停止待ち
		animeManager.PlayLoop(CharaAnime.Wait);
		// Pause at the end of the outbound routes before deciding how to leave.
		yield return new WaitForSeconds(m_Decoparts.waitTimeOnTop);	yield return null;
	
		// 中断処理
		if(!RequestingAbort())
		{
			// 逆のパスを辿って帰る
			if(goReversePath)
			{
				goReversePath = false;
				RunAsyncAndBlockedResume(_GoRoutes(m_Param.exit, true));	yield return null;
			}
			
			// ルーム退場
			if(!exit)
			{
				// Reached when no route was marked as an end point: the character hands over to
				// the GotoDecoparts state and exits the room.
				character.ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(objManager));			yield return null;
				Exit();																									yield return null;
			}
			// ランダムでアニメーション
			switch(UnityEngine.Random.Range(0, 3))
			{
				// Random.Range(0, 3) yields 0, 1 or 2, so each of the three reactions has the same
				// chance.
				case 0:	PlayAnimeAsync(CharaAnime.Glad);		yield return null;			break;
				case 1:	PlayAnimeAsync(CharaAnime.FarmCare);	yield return null;			break;
				case 2:	PlayAnimeAsync(CharaAnime.Surprise);	yield return null;			break;
			}
			// 最後に完璧になる
			if(exit)
			{
				// An end point was reached, so the character walks back to the entry point.
				SetLookDirection(m_Param.entryPoint);
				GotoWalkLinerNoNormalize(m_Param.entryPoint);						yield return null;
			}
			
		}
	}
	
	/// <summary>
	/// Each target is the route point plus the part's base offset. The loop stops early at a
	/// reverse point, setting goReversePath, or at an end point, setting exit; the reverse check
	/// comes first.
	/// </summary>
	IEnumerator _GoRoutes(Halloween15House2.Route[] routes, bool reverse = false)
	{
		for(int index = 0; index < routes.Length; index++)
		{
			Halloween15House2.Route	route = routes[index];
			var fromPosition	= GetPosition();
			var toPosition		= route.p + m_Decoparts.baseOffset;
			var animeType		= CharaAnime.Walk;
			character.Direction = _GetDirection(fromPosition, toPosition);

			var moveType		= route.actionType;
			switch(moveType)
			{
			case Halloween15House2.ActionType.WALK:	// 歩く
				animeManager.PlayLoop(animeType);
				GotoWalkLinerNoNormalize(toPosition);				yield return null;
				break;
			case Halloween15House2.ActionType.RUN	:// 走る
				animeType = CharaAnime.Run;
				animeManager.PlayLoop(animeType);
				GotoRunningLiner(toPosition);						yield return null;
				break;
			case Halloween15House2.ActionType.JUMP	:// ジャンプ
				// A jump that is the first move gets no offset; later jumps use jumpOffset
				// adjusted for the part's turn.
				var	jOffset	= (beforeActionType == Halloween15House2.ActionType.NONE) ? Vector3.zero : m_Decoparts.RevisionTurn(m_Decoparts.jumpOffset);
				PlayJumpMotionAsync(toPosition + jOffset, m_Decoparts.jumpSpeed);
				yield return null;
				break;
			case Halloween15House2.ActionType.ACTION:	// ギミック発動
				animeManager.PlayLoop(CharaAnime.Wait);
				// アクション前の待ち時間
				var wait_time	= 0f;
				// Waits route.waitTime by adding frame times; a zero or negative wait skips the
				// loop.
				while(wait_time < route.waitTime)
				{
					wait_time += Time.deltaTime;						yield return null;
				}
				// 帰りはライトの点け忘れがあるので細工する
				if(reverse)
				{
					// !reverse is false here, so lighting is switched off before the reverse-mode
					// gimmick call.
					m_Decoparts.Lighting = !reverse;
				}
				// ギミック開始
				m_Decoparts.GimikEventCall(route.gimikType, route.waitTime, reverse);
				// ギミック終了まで待つ
				yield return new WaitForSeconds(m_Decoparts.waitTimeOnTop * 2f);
				break;
			case Halloween15House2.ActionType.WAIT	:// 待機
				animeManager.PlayLoop(CharaAnime.Wait);
				// 現在位置の座標を保存しおかないとギミックで設定した待ちの間に歩行の誤差調整で移動してしまう為一瞬ずれてしまう
				SetPosition(toPosition);
				// 指定時間停止させる
				WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(m_Decoparts.minPlayTime, m_Decoparts.maxPlayTime));
				yield return null;
				yield return null;
				break;
			case Halloween15House2.ActionType.SLEEP	:// 寝る
				// Sleeping faces the opposite way to walking: Left when moving right, Front when
				// the target is above from.y minus 0.3. The slide to the target takes actionTime
				// seconds, then SetPosition snaps onto it.
				Character.DIRECTION	sitDirection = ((fromPosition.x < toPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) | ((fromPosition.y < toPosition.y + 0.3f) ? Character.DIRECTION.Front : Character.DIRECTION.Back);
				character.Direction = sitDirection;
				animeManager.Play(CharaAnime.SleepBegin);
				float	t = 0f;
				float	time = route.actionTime;
				while(t < time)
				{
					t += Time.deltaTime;
					SetPosition(Vector3.Lerp(fromPosition, toPosition, t / time));
					yield return null;
				}
				animeManager.PlayLoop(CharaAnime.Sleeping);
				// 現在位置の座標を保存しおかないとギミックで設定した待ちの間に歩行の誤差調整で移動してしまう為一瞬ずれてしまう
				SetPosition(toPosition);
				// 指定時間停止させる
				WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(m_Decoparts.minPlayTime, m_Decoparts.maxPlayTime));
				yield return null;
				yield return null;
				break;
			}
			
			// ギミック終了後で待機になるので待機アニメーションで前後ターンをして違和感を減らす
			if(animeType == CharaAnime.Wait)
			{
				// 振り返り動作
				character.SetLeft();
				yield return null;
				character.SetRight();
				yield return null;
			}
			
			if(route.reversePoint)
			{
				goReversePath	= true;
				break;
			}
			if(route.end)
			{
				exit			= true;
				break;
			}

			// Only updated when the loop was not broken by a reverse or end point.
			beforeActionType = moveType;
		}
	}

	/// <summary>
	/// Right when the target is further along x, else Left; Back when from.y is below to.y plus
	/// 0.3. So from.y 1 and to.y 0.8 still counts as Back because 1 &lt; 1.1.
	/// </summary>
	Character.DIRECTION _GetDirection(Vector3 from, Vector3 to)
	{
		Character.DIRECTION direction = ((from.x < to.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | ((from.y < to.y + 0.3f) ? Character.DIRECTION.Back : Character.DIRECTION.Front);
		
		return direction;
	}
}
