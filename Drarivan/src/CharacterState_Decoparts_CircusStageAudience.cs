/*
 * Runs one audience member for a circus stage: it walks from an entry offset to its viewing spot,
 * watches and claps while the stage reports Playing, then leaves. CircusStage.AudienceParam
 * supplies the stage and the entry, action and exit offsets, each added to the stage's local
 * position. A normal ending cheers and records the time of use on the character. If an abort is
 * requested or the stage stopped before watching began, there is a 70% chance of an angry exit;
 * otherwise the state simply quits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// サーカスステージでのお客さん
public class CharacterState_Decoparts_CircusStageAudience : CharacterStateBase
{
	// ステージ
	private CircusStage m_Decoparts;
	
	// 情報
	private CircusStage.RoutineParam m_Params;

	// コンストラクタ
	public CharacterState_Decoparts_CircusStageAudience(Character chara, CharacterAnimeManager anime, object param, bool resume)
	: base(chara, anime, CharacterState.Decoparts_CircusStageAudience, CharacterStateType.Play) {
		RoutineTraits = Character.ROUTINE_TRAITS.DelayMovedState;
	}

	// 継続判定
	private bool _IsContinued() {
		// Watching goes on only while the stage exists, is still playing and no abort is
		// requested.
		return ((m_Decoparts != null) && m_Decoparts.Playing && !RequestingAbort());
	}

	// ルーチン
	override public IEnumerator Routine(object param_, bool resumed) {
	
		// パラメータを設定
		CircusStage.AudienceParam m_Param = (CircusStage.AudienceParam)param_;
		m_Decoparts = m_Param.m_Instance;

		// 基準座標
		Vector3 basePosition = m_Decoparts.transform.localPosition;
		Vector3 entryPosition = basePosition + m_Param.m_Offset;
		Vector3 actionPosition = basePosition + m_Param.m_ActionPoint;
		Vector3 exitPosition = basePosition + m_Param.m_ExitPoint;

		//入る位置に向かう
		GotoRunning(m_Decoparts.GetComponent<ObjectManager>(), m_Param.m_Offset);
		yield return null;

		//方向の設定
		character.Direction = ((entryPosition.x > actionPosition.x) ?
		                                Character.DIRECTION.FrontLeft :
		                                Character.DIRECTION.BackRight) | Character.DIRECTION.Back;
		//演技位置に向かう
		GotoRunningLinerNoNormalize(actionPosition);
		yield return null;

		if (m_Decoparts == null) {
			// 怒る
			PlayAnimeAsync(CharaAnime.Angry, false);
			yield return null;
			// ちい終了
			QuitCurrentState();
			yield return null;
		}

		// ルーチン
		bool played = false;
		// Each pass has a 10% chance of a cheer sound, then a watch (80%) or clap (20%) animation,
		// and ends by facing the stage centre.
		while (_IsContinued()) {
			// 歓声
			if (UnityEngine.Random.value > 0.9f) {
				m_Decoparts.PlayCheerSE();
			}
			// 次の行動
			int random = UnityEngine.Random.Range(0, 100);
			// プレイ済み
			played = true;
			// 見ている
			if (random < 80) {
				PlayAnimeAsync(CharaAnime.Wait, 2, false);
			}
			// 拍手
			else {
				PlayAnimeAsync(CharaAnime.GladMute2, 2, false);
			}
			yield return null;
		
			if(m_Decoparts != null)
			{
				SetLookDirection(m_Decoparts.GetCenter());
			}
		}
		
		// played stays false if the stage stopped before the first pass, and that case is treated
		// like an abort.
		bool abort = RequestingAbort() || !played;

		//拍手して出口に向かう
		if ((m_Decoparts != null) && !abort) {
			m_Decoparts.PlayCheerSE();
			PlayAnimeAsync(CharaAnime.Glad, false);
			yield return null;
			SetLookDirection(exitPosition);
			GotoRunningLinerNoNormalize(exitPosition);
			yield return null;
			// The time is stamped only after a completed show.
			character.LastUseDecopartsTime = GameController.GetNowTime();
		}
		//中断させられた場合です。ステージが退場しました、ブーイング
		else if (UnityEngine.Random.Range(0, 100) < 70) {
			PlayAnimeAsync(CharaAnime.Angry, false);
			yield return null;
			SetLookDirection(exitPosition);
			GotoRunningLinerNoNormalize(exitPosition);
			yield return null;
		}

		//終了
		QuitCurrentState();
		yield return null;
	}
}
