/*
 * Sends one character through the decoration's goal post routine. The four points are offsets from
 * the decoration's local position: entry, threshold, stay and exit. The character runs in a
 * straight line from the entry point to the threshold over a set time, then tumbles to the stay
 * point. It faces the decoration, plays a care motion, calls Finish on the goal post and walks
 * out. The position the character held when the routine began is remembered so that OnFinished can
 * walk it back there.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// GoalPost.Finish takes no argument, so this state keeps no routine parameters in fields.
/// </summary>
public class CharacterState_Decoparts_GoalPost : CharacterState_DecopartsBase
{
	//==============================================================================
	// 変数群
	//==============================================================================
	//----------------------------------------------------------------
	// [MARK] 内部変数
	//----------------------------------------------------------------
	Vector3 defaultPosition = Vector3.zero;

	//==============================================================================
	// 関数群
	//==============================================================================
	//----------------------------------------------------------------
	// インスタンス生成のみ行い初期化は行ってないため
	// 呼び出し側で引数をセットし、Initialize()を呼び出してインスタンスを初期化する必要がある
	//----------------------------------------------------------------
	public CharacterState_Decoparts_GoalPost (Character chara, CharacterAnimeManager anime, System.Object param, bool resume)
	:base (chara, anime, CharacterState.Decoparts_GoalPost)
	{
	}

	//----------------------------------------------------------------
	// ステートを終了する
	//----------------------------------------------------------------
	public override void OnFinished ()
	{
		// キャラクターを元のいた位置に戻して頃合いよく切り上げる
		GotoWalkLiner (defaultPosition);

		// The walk back to defaultPosition is requested before the base class's finish. Until
		// DecopartsRoutine runs, defaultPosition stays at Vector3.zero.
		base.OnFinished ();
	}

	//----------------------------------------------------------------
	// デコパーツから範囲外に移動した（デコパーツから移動してる関数）
	//----------------------------------------------------------------
	protected override IEnumerator OnDecopartsMoving ()
	{
		// The base leaving routine is run through RunAsyncAndBlockedResume. playing is then
		// cleared and the goal post finished, with the same null check as the routine's own
		// ending.
		RunAsyncAndBlockedResume (base.OnDecopartsMoving ());
		
		playing = false;
		if (decoparts != null)
		{
			((GoalPost)decoparts).Finish ();
		}
		yield return null;
	}

	//----------------------------------------------------------------
	// ルーチン
	// param = 決められた順番の配列を渡すこと
	//----------------------------------------------------------------
	protected override IEnumerator DecopartsRoutine (System.Object param_, bool resumed)
	{
		GoalPost.RoutineParam routineParam = (GoalPost.RoutineParam)param_;

		// The starting position is captured before any movement, so OnFinished can return the
		// character here.
		defaultPosition = GetPosition ();

		// All four points are the decoration's local position plus an offset from the parameters.
		Vector3 entryPosition = decoparts.transform.localPosition + routineParam.entryPoint;
		Vector3 thresholdPosition = decoparts.transform.localPosition + routineParam.thresholdPoint;
		Vector3 stayPosition = decoparts.transform.localPosition + routineParam.stayPoint;
		Vector3 exitPosition = decoparts.transform.localPosition + routineParam.exitPoint;
		
		playing = true;
		
		UpdateCharacterDivision (true);
		animeManager.Play (CharaAnime.Run);

		// しきい値まで突き進む
		float timeManager = 0;
		float timeLimit = routineParam.thresholdPointReachTime;
		// The run lasts thresholdPointReachTime seconds. Lerp clamps t, so the last frame stays on
		// thresholdPosition. A zero or negative time skips the loop.
		while (timeManager < timeLimit)
		{
			timeManager += Time.deltaTime;
			Vector3 position = Vector3.Lerp( entryPosition, thresholdPosition, timeManager / timeLimit );
			SetPosition (position);

			yield return null;
		}
		yield return null;
		
		// 待機位置まで転がる
		GotoTumbleLiner (stayPosition);
		// Moves from wherever the run ended to the stay point using the tumble movement.
		yield return null;
		
		// デコパーツの方向を向く
		SetLookDirectionLR (decoparts.transform.localPosition);

		// お世話モーション
		PlayAnimeAsync (CharaAnime.FarmCare);
		yield return null;

		playing = false;

		if (decoparts != null)
		{
			((GoalPost)decoparts).Finish ();
		}

		// 退場
		GotoWalkLinerNoNormalize (exitPosition);
		yield return null;
	}

	//----------------------------------------------------------------
	// キャラクターの見た目を補正
	//----------------------------------------------------------------
	void UpdateCharacterDivision (bool IsEnteringRoom)
	{
		// Only called with true here: the character faces Back, then Right when
		// objManager.HasTurned, otherwise Left. The false branch uses Front and the opposite side.
		if (IsEnteringRoom)
		{
			character.SetBack ();
		
			if (objManager.HasTurned)
			{
				character.SetRight ();
			}
			else
			{
				character.SetLeft ();
			}
		}
		else
		{
			character.SetFront ();
		
			if (objManager.HasTurned)
			{
				character.SetLeft ();
			}
			else
			{
				character.SetRight ();
			}
		}
	}
}
