/*
 * Sends a character into a decoparts, through its pass points, and through each configured action,
 * then waits and walks back out to the entry. RoutineParam points are local to the decoparts and
 * are converted with TransformPoint before each move. One upgrade item swaps this for a short
 * arrive, shudder and escape sequence. On finish, the shadow comes back and the decoparts is
 * released with useFlag before the base runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//	ドリチゲキョンを観に来る———キャラ
public class CharacterState_Decoparts_WalkAndAction : CharacterState_DecopartsBase
{
	WalkAndAction m_Decoparts;
	WalkAndAction.RoutineParam m_Param;
	
	public CharacterState_Decoparts_WalkAndAction(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_WalkAndAction)
	{
	}

	
	//	終了通知
	public override void OnFinished()
	{
		RestoreShadow();

		//	オブジェクト開放通知
		if(m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.Finish(m_Param.useFlag);
		}

		base.OnFinished();
	}

	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow ();
		
		//	再開したとき変な角度になっていたら恥ずかしいので補正
		if(m_Decoparts != null)
		{
			// On resume, the decoparts' scale and rotation are reset to identity.
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;		//	ここで衝突判定が生じるためポーズが入る
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = (WalkAndAction)decoparts;
		m_Param     = (WalkAndAction.RoutineParam)param_;

		// This item takes the alternate sequence; every other item runs CommonAction.
		if(objManager.m_Item == ItemList.UPGRADE_HW17DRACULA_4)
		{
			RunAsyncAndBlockedResume(Dracula4Action());
			yield return null;
		}
		else
		{
			RunAsyncAndBlockedResume(CommonAction());
			yield return null;
		}
	}
	private IEnumerator CommonAction()
	{
		//	対象オブジェクトのローカル座標での移動
		
		//	入口から移動
		GotoRunningLinerNoNormalize(m_Decoparts.TransformPoint(m_Param.entryPoint), false);
		yield return null;		//	ここで衝突判定が生じるためポーズが入る
		
		
		//	前半移動
		for(int i=0; i < m_Param.passPoint.Count; i++)
		{
			// The walk-or-run choice for pass point i is read from action[i], so the action list
			// needs at least as many entries as there are pass points.
			if(m_Param.action[i].isNextMoveWalk)
			{
				GotoWalkLinerNoNormalize(m_Decoparts.TransformPoint(m_Param.passPoint[i]));
			}
			else
			{
				GotoRunningLinerNoNormalize(m_Decoparts.TransformPoint(m_Param.passPoint[i]), false);
			}
			yield return null;		//	ここで衝突判定が生じるためポーズが入る
		}
		
		
		//	アクションを実行しつづける
		for(int i=0; i < m_Param.action.Count; i++)
		{
			if(m_Param.action[i].isNextMoveWalk)
			{
				// Only the first point of each action is used as its stand position.
				GotoWalkLinerNoNormalize(m_Decoparts.TransformPoint(m_Param.action[i].point[0]));
			}
			else
			{
				GotoRunningLinerNoNormalize(m_Decoparts.TransformPoint(m_Param.action[i].point[0]), false);
			}
			yield return null;		//	ここで衝突判定が生じるためポーズが入る
			
			//	移動後しばらく待ってからアクション
			SetLookDirection(m_Decoparts.TransformPoint(m_Param.action[i].lookPoint));
			// Waits a random time in [waitMin, waitMax] after facing the look point, then plays
			// the action's animation with a random parameter.
			WaitAsync(UnityEngine.Random.Range(m_Param.action[i].waitMin, m_Param.action[i].waitMax));
			yield return null;
			
			PlayAnimeAsync(m_Param.action[i].anime, UnityEngine.Random.Range(m_Param.action[i].paramMin, m_Param.action[i].paramMax));
			yield return null;		//	ここで衝突判定が生じるためポーズが入る
		}
		
		
		//	数秒待ってから
		WaitAsync(UnityEngine.Random.Range(4.0f, 10.0f));
		yield return null;		//	ここで衝突判定が生じるためポーズが入る
		
		// The loop stops at index 1, so pass point 0 is not revisited; with three points it visits
		// 2 and then 1 before heading to the entry.
		for(int i=m_Param.passPoint.Count-1; i > 0; i--)
		{
			GotoWalkLinerNoNormalize(m_Decoparts.TransformPoint(m_Param.passPoint[i]));
			yield return null;		//	ここで衝突判定が生じるためポーズが入る
		}
		
		//	後半移動
		GotoWalkLinerNoNormalize(m_Decoparts.TransformPoint(m_Param.entryPoint));
		yield return null;		//	ここで衝突判定が生じるためポーズが入る
	}

	/// <summary>
	/// DRACULA4アイテム専用の演出
	/// </summary>
	private IEnumerator Dracula4Action()
	{
		// 通常の動作ではなく、逃げ出しモーションに入る
		GotoRunningLinerNoNormalize(m_Decoparts.TransformPoint(m_Param.entryPoint), false);
		yield return null;

		// Needs at least one action entry with a point; only action[0] is used.
		GotoWalkLinerNoNormalize(m_Decoparts.TransformPoint(m_Param.action[0].point[0]));
		SetLookDirection(m_Decoparts.TransformPoint(m_Param.action[0].lookPoint));
		WaitAsync(UnityEngine.Random.Range(1.0f, 3.0f));
		yield return null;

		// 落ち着かない様子で、手を前に上下する
		Shudder(1.6f, 0.07f, 0.08f);
		yield return null;

		Escape(m_Decoparts.TransformPoint(m_Param.entryPoint), 3);
		yield return null;
	}
}
