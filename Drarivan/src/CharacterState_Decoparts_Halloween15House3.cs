/*
 * Walks a character along route points on a house decoration part in the same way as the second
 * house state, with an added sit action and fixed facing for forward gimmick points. Sit and sleep
 * routes mark themselves as reverse points, so finishing one breaks the walk and sends the
 * character back along the exit routes. DecopartsRoutine, OnDecopartsMoving and OnFinished follow
 * the same order: cache and set playing, walk, wait waitTimeOnTop, then reverse or leave unless an
 * abort is requested. The exit, goReversePath and beforeActionType fields carry results between
 * the route walks and the routine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterState_Decoparts_Halloween15House3 : CharacterState_DecopartsBase
{
	Halloween15House3.RoutineParam 	m_Param	    = null;
	Halloween15House3				m_Decoparts	= null;
	/// <summary>
	/// NONE until a route step finishes without breaking the loop; a jump while NONE gets no
	/// offset.
	/// </summary>
	Halloween15House3.ActionType	beforeActionType	= Halloween15House3.ActionType.NONE;
	public bool exit				= false;	//	ルーム脱出フラグ
	public bool goReversePath		= false;	// 帰り道経路フラグ
	
	public CharacterState_Decoparts_Halloween15House3(Character chara, CharacterAnimeManager anime, object param, bool resume)
	    : base(chara, anime, CharacterState.Decoparts_Halloween15House3)
	{}
    
	public override void OnFinished()
	{
		base.OnFinished();
		if (decoparts != null && m_Param != null)
		{
			((Halloween15House3)decoparts).Finish(m_Param.useFlag);
		}
	}
	
	protected override IEnumerator OnDecopartsMoving()
	{
		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		playing = false;
		RestoreShadow();
		if (m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.StopAllGimik();
		}
		yield return null;
	}
	
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = (Halloween15House3)decoparts;
		m_Param		= (Halloween15House3.RoutineParam)param_;
		playing = true;
		
		// ここから移動処理
		RunAsyncAndBlockedResume(_GoRoutes(m_Param.routes));			yield return null;
		
		// 停止待ち
		animeManager.PlayLoop(CharaAnime.Wait);
		// Pause at the end of the outbound routes before choosing how to leave.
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
				// No end point was reached, so the character switches to the GotoDecoparts state
				// and exits the room.
				character.ChangeState(CharacterState.GotoDecoparts, new CharacterState_GotoDecoparts.Param(objManager));		yield return null;
				Exit();																								yield return null;
			}
			// ランダムでアニメーション
			switch(UnityEngine.Random.Range(0, 3))
			{
			// Each of the three reactions is picked with equal chance from Random.Range(0, 3).
			case 0:	PlayAnimeAsync(CharaAnime.Glad);		yield return null;			break;
			case 1:	PlayAnimeAsync(CharaAnime.FarmCare);	yield return null;			break;
			case 2:	PlayAnimeAsync(CharaAnime.Surprise);	yield return null;			break;
			}
			// 最後に完璧になる
			if(exit)
			{
				// After an end point, the character walks back to the entry point.
				SetLookDirection(m_Param.entryPoint);
				GotoWalkLinerNoNormalize(m_Param.entryPoint);						yield return null;
			}
			
		}
	}
	
	/// <summary>
	/// Targets are route points plus the part's base offset. A reverse point breaks the loop and
	/// sets goReversePath; an end point breaks it and sets exit. The reverse point is checked
	/// first.
	/// </summary>
	IEnumerator _GoRoutes(Halloween15House3.Route[] routes, bool reverse = false)
	{
		for(int index = 0; index < routes.Length; index++)
		{
			Halloween15House3.Route	route = routes[index];
			var fromPosition	= GetPosition();
			var toPosition		= route.p + m_Decoparts.baseOffset;
			var animeType		= CharaAnime.Walk;
			character.Direction = _GetDirection(fromPosition, toPosition);
			
			var moveType		= route.actionType;
			if(moveType == Halloween15House3.ActionType.ACTION && !reverse)
			{
				// On the forward walk, a gimmick point overrides the movement facing: Left if the
				// part is turned, otherwise Right and Back.
				character.Direction = m_Decoparts.IsTurned() ? Character.DIRECTION.Left : (Character.DIRECTION.Right | Character.DIRECTION.Back);
			}
			switch(moveType)
			{
			case Halloween15House3.ActionType.WALK:	// 歩く
				animeManager.PlayLoop(animeType);
				GotoWalkLinerNoNormalize(toPosition);				yield return null;
				break;
			case Halloween15House3.ActionType.RUN	:// 走る
				animeType = CharaAnime.Run;
				animeManager.PlayLoop(animeType);
				GotoRunningLiner(toPosition);						yield return null;
				break;
			case Halloween15House3.ActionType.JUMP	:// ジャンプ
				// First move jumps with no offset; later jumps add jumpOffset adjusted for the
				// part's turn.
				var	jOffset	= (beforeActionType == Halloween15House3.ActionType.NONE) ? Vector3.zero : m_Decoparts.RevisionTurn(m_Decoparts.jumpOffset);
				PlayJumpMotionAsync(toPosition + jOffset, m_Decoparts.jumpSpeed);
				yield return null;
				break;
			case Halloween15House3.ActionType.ACTION:	// ギミック発動
				animeManager.PlayLoop(CharaAnime.Wait);
				// アクション前の待ち時間
				var wait_time	= 0f;
				while(wait_time < route.waitTime)
				{
					wait_time += Time.deltaTime;						yield return null;
				}
				// 帰りはライトの点け忘れがあるので細工する
				if(reverse)
				{
					// In reverse mode this sets Lighting to false, since !reverse is false, before
					// the gimmick is called.
					m_Decoparts.Lighting = !reverse;
				}
				// ギミック開始
				m_Decoparts.GimikEventCall(route.gimikType, route.waitTime, reverse);
				// ギミック終了まで待つ
				yield return new WaitForSeconds(m_Decoparts.waitTimeOnTop * 2f);
				break;
			case Halloween15House3.ActionType.WAIT	:// 待機
				animeManager.PlayLoop(CharaAnime.Wait);
				// 指定時間停止させる
				WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(m_Decoparts.minPlayTime, m_Decoparts.maxPlayTime));
				yield return null;
				yield return null;
				break;
			case Halloween15House3.ActionType.SIT:		// 座る
			case Halloween15House3.ActionType.SLEEP	:	// 寝る
				// Sit and sleep face opposite to walking: Left when moving right, Front when the
				// target is above from.y minus 0.3. The start animation is SleepBegin or Sitdown
				// to match the action.
				Character.DIRECTION	sitDirection = ((fromPosition.x < toPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) | ((fromPosition.y < toPosition.y + 0.3f) ? Character.DIRECTION.Front : Character.DIRECTION.Back);
				character.Direction = sitDirection;
				animeManager.Play(moveType == Halloween15House3.ActionType.SLEEP ? CharaAnime.SleepBegin : CharaAnime.Sitdown);
				float	t = 0f;
				// The slide lasts actionTime seconds; if it is zero or less the loop is skipped
				// and the SetPosition below places the character.
				float	time = route.actionTime;
				while(t < time)
				{
					t += Time.deltaTime;
					SetPosition(Vector3.Lerp(fromPosition, toPosition, t / time));
					yield return null;
				}
				animeManager.PlayLoop(moveType == Halloween15House3.ActionType.SLEEP ? CharaAnime.Sleeping : CharaAnime.Sit);			yield return null;
				// 現在位置の座標を保存しおかないとギミックで設定した待ちの間に歩行の誤差調整で移動してしまう為一瞬ずれてしまう
				SetPosition(toPosition);
				// 指定時間停止させる
				WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(m_Decoparts.minPlayTime, m_Decoparts.maxPlayTime));
				yield return null;
				yield return null;
				if(moveType == Halloween15House3.ActionType.SIT)
				{
					// Only sitting has a stand-up animation; a sleeping character leaves without
					// one.
					animeManager.Play(CharaAnime.Situp);		yield return null;
				}
				// 座ったら逆経路徘徊
				route.reversePoint = true;
				break;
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
			
			beforeActionType = moveType;
		}
	}
	
	Character.DIRECTION _GetDirection(Vector3 from, Vector3 to)
	{
		// Right when the target is further along x; Back when from.y is below to.y plus 0.3, so
		// from.y 2 and to.y 1.8 gives Back.
		Character.DIRECTION direction = ((from.x < to.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left) | ((from.y < to.y + 0.3f) ? Character.DIRECTION.Back : Character.DIRECTION.Front);
		
		return direction;
	}
}
