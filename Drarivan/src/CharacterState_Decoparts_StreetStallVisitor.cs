/*
 * Plays a customer at a street stall. It runs to the stall's offset, moves to the action point and
 * idles there while the stall is playing: each pass is 80% Wait and 20% Glad, followed by a random
 * left or right glance. If the stall disappears on arrival, it gets angry and quits. After the
 * loop it leaves happily and records its use time, or on failure it usually leaves angrily. It
 * derives from CharacterStateBase rather than the decoparts base, and gets the stall from the
 * param.
 */
using UnityEngine;
using System.Collections;

//--------------------------------------------
//屋台 KS08_190 キッズステージ
//---------------------------------------------

public class CharacterState_Decoparts_StreetStallVisitor : CharacterStateBase
{
	//遊具
	private StreetStall m_Decoparts;
	private StreetStall.RoutineParam m_Params;
	
	public CharacterState_Decoparts_StreetStallVisitor(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.Decoparts_StreetStallVisitor, CharacterStateType.Play)
	{
		RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
	}

	/// <summary>
	/// Looping stops once the stall is gone, stops playing, or an abort is requested.
	/// </summary>
	bool _IsContinued()
	{
		return m_Decoparts != null && m_Decoparts.Playing && !RequestingAbort();
	}
	public override IEnumerator Routine(object param_, bool resumed)
	{	// これは中継地点を通らない

		StreetStall.VisitorParam m_Param = (StreetStall.VisitorParam)param_;
		m_Decoparts = m_Param.m_Instance;

		//屋台の場所
		Vector3 basePosition = m_Decoparts.transform.localPosition;
		
		//加味する事
		//遊具交点
		Vector3 entryPosition = basePosition + m_Param.m_Offset;
		//遊具の開始点	＋評価した一番近い地点
		Vector3 actionPosition = basePosition + m_Param.m_ActionPoint;
		//遊具終了点
		Vector3 exitPosition = basePosition + m_Param.m_ExitPoint;

		//正面ランニング立ち
		GotoRunning(m_Decoparts.GetComponent<ObjectManager>(), m_Param.m_Offset, false);
		
		yield return null;
		
		//方向の指定
		character.Direction = ((entryPosition.x > actionPosition.x) ? Character.DIRECTION.Left : Character.DIRECTION.Right) | Character.DIRECTION.Front;
		
		//アクションレンジまで直線移動
		KeepGotoNoNormalize(actionPosition);
		
		yield return null;
		// Handles the stall being removed while the character was still walking.
		if (m_Decoparts == null)
		{	//待っている間屋台がなくなった

			PlayAnimeAsync(CharaAnime.Angry, false);
			yield return null;
			
			QuitCurrentState();
			yield return null;
		}
		
		//アクション確率
		int action = 80;
		
		bool played = false;
		
		while (_IsContinued())
		{
			// Integer range 0 to 99, so values below 80 give Wait 80% of the time.
			int random = Random.Range(0, 100);
			played = true;
			if(random < action)
			{
				PlayAnimeAsync(CharaAnime.Wait, 2, false);
			}
			else
			{
				PlayAnimeAsync(CharaAnime.Glad, 2, false);
			}
			yield return null;
			
			//左右の視線の振り
			character.SetFront();
			
			//ランダムで「左・右」の振り向き方をする
			if (Random.Range(0, 2) == 0)
			{	// 左
				character.SetLeft();
			}
			else
			{	// 右
				character.SetRight();
			}
		}

		//miss又は、中断している場合は速やかに退場。
		bool abort = (RequestingAbort() || !played);
		
		
		//目的の遊具がまだある場合は喜んで退場する
		if (m_Decoparts != null && !abort)
		{
			//うれしさの成功アニメ
			PlayAnimeAsync(CharaAnime.Glad, false);
			yield return null;
			
			//方向修正
			character.Direction = (entryPosition.x > actionPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left;
			//退場地点までランニング移動
			KeepGotoNoNormalize(exitPosition);
			yield return null;
			
			//使用時間を登録
			character.LastUseDecopartsTime = GameController.GetNowTime();
		}
		else
		{
			//失敗した場合のリアクション(70:30)
			if (Random.Range(0, 100) < 70)
			{
				PlayAnimeAsync(CharaAnime.Angry, false);
				yield return null;
				
				character.Direction = (entryPosition.x > actionPosition.x) ? Character.DIRECTION.Right : Character.DIRECTION.Left;
				PlayJumpMotionAsync(exitPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
				yield return null;
			}
		}
		
		QuitCurrentState();
		
		yield return null;
	}
}
