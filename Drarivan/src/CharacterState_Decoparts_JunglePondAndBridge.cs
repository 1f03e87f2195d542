/*
 * Takes a character through one use of a pond-and-bridge decoration. It runs to the entry point,
 * then takes one of four paths chosen by actionType: crossing the bridge, hopping across two
 * alligators in either order, or standing to look at the pond. DecopartsRoutine stores the routine
 * parameter, its routeParam and the decoration's JunglePondAndBridge component in fields. The
 * sub-routines read route points from routeParam.path through TransformPoint, and OnFinished later
 * passes useFlag, the character and index back to the decoration's Finish. Most facings come in
 * pairs chosen by IsTurned.
 */
using System.Collections;

using UnityEngine;

#pragma warning disable 168

/// <summary>
/// 沼や橋
/// </summary>
public class CharacterState_Decoparts_JunglePondAndBridge : CharacterState_DecopartsBase
{
	/// <summary>
	/// ワニオブジェの参照
	/// </summary>
	private JunglePondAndBridge nyankoStatue = null;

	/// <summary>
	/// 各実体の参照
	/// </summary>
	private JunglePondAndBridge.RoutineParam routineParam = null;
	private JunglePondAndBridge.RouteParam routeParam = null;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="chara"></param>
	/// <param name="anime"></param>
	/// <param name="param"></param>
	/// <param name="resume"></param>
	public CharacterState_Decoparts_JunglePondAndBridge(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_JunglePondAndBridge)
	{
	}

	/// <summary>
	/// 終了
	/// </summary>
	public override void OnFinished()
	{
		// Restoring the shadow and releasing the decoration both come before base.OnFinished. The
		// release is skipped if DecopartsRoutine never stored a parameter.
		RestoreShadow();

		// 使い終わったから、アクション終了
		if (decoparts != null && routineParam != null)
		{
			((JunglePondAndBridge)decoparts).Finish(routineParam.useFlag, character, routineParam.index);
		}

		base.OnFinished();
	}

	/// <summary>
	/// 移動開始
	/// </summary>
	/// <returns></returns>
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();

		// 初期姿勢に戻す
		if (decoparts != null)
		{
			// Resets the decoration to unit scale and to Quaternion.Euler(Vector3.zero), which is
			// the identity rotation, before the base moving routine starts.
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		// ベースの停止処理を実行するとこまで進んだら、
		// ベースの実行よりこちらを先に終了させる必要がある
		RunAsyncAndBlockedResume(base.OnDecopartsMoving(), null);

		yield return null;
	}

	/// <summary>
	/// ルーチン
	/// </summary>
	/// <param name="param_"></param>
	/// <param name="resumed"></param>
	/// <returns></returns>
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		routineParam = (JunglePondAndBridge.RoutineParam)param_;
		nyankoStatue = decoparts.GetComponent<JunglePondAndBridge>();
		// Bridge crossing reads path[0] to path[4], each jump routine reads path[0] to path[2],
		// and looking reads only path[0], so the route must hold that many points for the chosen
		// action.
		routeParam = routineParam.routeParam;

		// 元情報を正規化しない
		GotoRunningLinerNoNormalize(routineParam.entryPoint);
		yield return null;

		// An actionType outside the listed cases runs nothing further, leaving the character at
		// the entry point when the routine ends.
		switch (routineParam.actionType)
		{
			case JunglePondAndBridge.ActionType.BRIDGE1:
			case JunglePondAndBridge.ActionType.BRIDGE2:
				RunAsyncAndBlockedResume(BridgeRoutine(routineParam, resumed));
				yield return null;
				break;

			case JunglePondAndBridge.ActionType.JUMP1:
				RunAsyncAndBlockedResume(Jump1Routine(routineParam, resumed));
				yield return null;
				break;

			case JunglePondAndBridge.ActionType.JUMP2:
				RunAsyncAndBlockedResume(Jump2Routine(routineParam, resumed));
				yield return null;
				break;

			case JunglePondAndBridge.ActionType.LOOK1:
			case JunglePondAndBridge.ActionType.LOOK2:
			case JunglePondAndBridge.ActionType.LOOK3:
				RunAsyncAndBlockedResume(LookRoutine(routineParam, resumed));
				yield return null;
				break;
		}
	}

	/// <summary>
	/// 橋渡る系
	/// </summary>
	/// <param name="param"></param>
	/// <param name="resumed"></param>
	/// <returns></returns>
	private IEnumerator BridgeRoutine(JunglePondAndBridge.RoutineParam param, bool resumed)
	{
		// 橋へ歩いていく
		GotoWalkLinerNoNormalize(TransformPoint(routeParam.path[0]));
		yield return null;

		// ジャンプする
		PlayJumpMotionAsync(TransformPoint(routeParam.path[1]), DEFAULT_JUMP_SPEED, 1.2f);
		yield return null;

		// ジャンプ中はジャンプする方向に体を向けるよう見栄えを整える
		if (param.index == 0)
		{
			// While airborne after the first jump, index 0 gets Back (BackRight when IsTurned) and
			// index 1 gets Right (Left when IsTurned). Any other index keeps the facing the jump
			// left.
			if (decoparts.IsTurned())
			{
				character.Direction = Character.DIRECTION.BackRight;
			}
			else
			{
				character.Direction = Character.DIRECTION.Back;
			}

			yield return null;
		}
		if (param.index == 1)
		{
			if (decoparts.IsTurned())
			{
				character.Direction = Character.DIRECTION.Left;
			}
			else
			{
				character.Direction = Character.DIRECTION.Right;
			}

			yield return null;
		}

		// After reaching path[2], the character turns toward the far end of the bridge and plays
		// Glad twice, then walks to path[3] and jumps down to path[4].
		GotoWalkLinerNoNormalize(TransformPoint(routeParam.path[2]));
		yield return null;

		// キャラクターが橋から外を見る仕草なので、橋の先に顔を向かせる
		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}

		yield return null;

		// 景色を楽しむモード
		PlayAnimeAsync(CharaAnime.Glad);
		yield return null;
		PlayAnimeAsync(CharaAnime.Glad);
		yield return null;

		// 橋を渡る仕草になる
		GotoWalkLinerNoNormalize(TransformPoint(routeParam.path[3]));
		yield return null;

		PlayJumpMotionAsync(TransformPoint(routeParam.path[4]), DEFAULT_JUMP_SPEED, 1.2f);
		yield return null;
	}

	/// <summary>
	/// ジャンプ１
	/// </summary>
	/// <param name="param"></param>
	/// <param name="resumed"></param>
	/// <returns></returns>
	private IEnumerator Jump1Routine(JunglePondAndBridge.RoutineParam param, bool resumed)
	{
		// 右向きにする（現状、この方向でアクションを開始するため）
		if (decoparts.IsTurned())
		{
			// The starting facing is Right, or Left when IsTurned, and the same pair is restored
			// after each alligator jump.
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}

		yield return null;

		// オブジェが動いてる場合は待つ
		while (nyankoStatue.allligator1Anim.isPlaying && nyankoStatue.allligator1Anim["JunglePond"].speed >= 1f)
		{
			// The character keeps waiting while alligator 1's animation plays with its JunglePond
			// clip speed at 1 or above. A clip at a lower speed, such as a negative one, does not
			// hold the character back.
			PlayAnimeAsync(CharaAnime.Wait);
			yield return null;
		}

		// 体感だけど、飛ぶ場所が浅いと思ったので
		// モーションの最初でＺ座標を深めに寄せておく
		var pos = GetPosition();
		// The depth is set from the decoration's z plus path[0].z directly, without
		// TransformPoint, before the first jump toward path[0].
		pos.z = decoparts.transform.localPosition.z + routeParam.path[0].z;
		SetPosition(pos);

		// ワニ１を反応させておく（飛ぶタイミングで当たり判定が消えるので）
		nyankoStatue.SetAlligator1Flag(true);

		// ワニジャンプオジェに飛びかかる
		PlayJumpMotionAsync(TransformPoint(routeParam.path[0]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		// Alligator 1's flag, set before this jump, is cleared only after the wait for alligator 2
		// ends; alligator 2's flag then spans the second jump.
		yield return null;

		// ワニ２が動いてる場合は待つ
		while (nyankoStatue.allligator2Anim.isPlaying && nyankoStatue.allligator2Anim["JunglePond"].speed >= 1f)
		{
			PlayAnimeAsync(CharaAnime.Wait);
			yield return null;
		}

		// ワニ１を反応無しに戻しておく（飛ぶタイミングで当たり判定作成したので）
		nyankoStatue.SetAlligator1Flag(false);

		// ＵＩの方向にキャラの向きを戻す
		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		yield return null;

		// ワニ２を反応させておく（飛ぶタイミングで当たり判定が消えるので）
		nyankoStatue.SetAlligator2Flag(true);

		// ワニジャンプオジェに飛びかかる
		PlayJumpMotionAsync(TransformPoint(routeParam.path[1]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		// ワニ２を反応無しに戻しておく（飛ぶタイミングで当たり判定作成したので）
		nyankoStatue.SetAlligator2Flag(false);

		// ＵＩの方向にキャラの向きを戻す
		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Left;
		}
		else
		{
			character.Direction = Character.DIRECTION.Right;
		}
		yield return null;

		// 地面に降りる
		PlayJumpMotionAsync(TransformPoint(routeParam.path[2]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		// ＵＩと逆の方向にキャラの向きを戻す
		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		yield return null;

		// rnd is an integer from 0 to 99. Values 0 to 20 (21 values) play Sing, 21 to 40 (20
		// values) play Dance, and the remaining 59 values play Glad.
		int rnd = Random.Range(0, 100);

		if (rnd <= 20)
		{ 
			// 上機嫌に歌いながら歩く
			PlayAnimeAsync(CharaAnime.Sing);
			yield return null;
		}
		else if (rnd <= 40)
		{
			// 上機嫌に踊る
			PlayAnimeAsync(CharaAnime.Dance);
			yield return null;
		}
		else
		{
			// ちょっと笑いたくなった
			PlayAnimeAsync(CharaAnime.Glad);
			yield return null;
		}
	}

	/// <summary>
	/// ジャンプ２
	/// </summary>
	/// <param name="param"></param>
	/// <param name="resumed"></param>
	/// <returns></returns>
	private IEnumerator Jump2Routine(JunglePondAndBridge.RoutineParam param, bool resumed)
	{
		// 奥向きにする（現状、この方向でアクションを開始するため）
		if (decoparts.IsTurned())
		{
			// Jump2 mirrors Jump1 with the alligators in the opposite order, 2 then 1. Between
			// jumps the character faces Back, or BackRight when IsTurned.
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}
		yield return null;

		// オブジェが動いてる場合は待つ
		while (nyankoStatue.allligator2Anim.isPlaying && nyankoStatue.allligator2Anim["JunglePond"].speed >= 1f)
		{
			PlayAnimeAsync(CharaAnime.Wait);
			yield return null;
		}

		// ワニ２を反応させておく（飛ぶタイミングで当たり判定が消えるので）
		nyankoStatue.SetAlligator2Flag(true);

		// ワニジャンプオジェに飛びかかる
		PlayJumpMotionAsync(TransformPoint(routeParam.path[0]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		// オブジェが動いてる場合は待つ
		while (nyankoStatue.allligator1Anim.isPlaying && nyankoStatue.allligator1Anim["JunglePond"].speed >= 1f)
		{
			PlayAnimeAsync(CharaAnime.Wait);
			yield return null;
		}

		// ワニ２を反応無しに戻しておく（飛ぶタイミングで当たり判定作成したので）
		nyankoStatue.SetAlligator2Flag(false);

		// ＵＩの方向にキャラの向きを戻す
		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}
		yield return null;

		// ワニ１を反応させておく（飛ぶタイミングで当たり判定が消えるので）
		nyankoStatue.SetAlligator1Flag(true);

		// ワニジャンプオジェに飛びかかる
		PlayJumpMotionAsync(TransformPoint(routeParam.path[1]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		// ワニ１を反応無しに戻しておく（飛ぶタイミングで当たり判定作成したので）
		nyankoStatue.SetAlligator1Flag(false);

		// ＵＩの方向にキャラの向きを戻す
		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		else
		{
			character.Direction = Character.DIRECTION.Back;
		}

		yield return null;

		// 地面に降りる
		PlayJumpMotionAsync(TransformPoint(routeParam.path[2]), DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
		yield return null;

		// ＵＩと逆の方向にキャラの向きを戻す
		if (decoparts.IsTurned())
		{
			character.Direction = Character.DIRECTION.Right;
		}
		else
		{
			character.Direction = Character.DIRECTION.Left;
		}
		yield return null;

		// Same split as in Jump1: 21% Sing, 20% Dance, 59% Glad.
		int rnd = Random.Range(0, 100);

		if (rnd <= 20)
		{ 
			// 上機嫌に歌いながら歩く
			PlayAnimeAsync(CharaAnime.Sing);
			yield return null;
		}
		else if (rnd <= 40)
		{
			// 上機嫌に踊る
			PlayAnimeAsync(CharaAnime.Dance);
			yield return null;
		}
		else
		{
			// ちょっと笑いたくなった
			PlayAnimeAsync(CharaAnime.Glad);
			yield return null;
		}
	}


	/// <summary>
	/// 見渡す系
	/// </summary>
	/// <param name="param"></param>
	/// <param name="resumed"></param>
	/// <returns></returns>
	private IEnumerator LookRoutine(JunglePondAndBridge.RoutineParam param, bool resumed)
	{
		GotoWalkLinerNoNormalize(TransformPoint(routeParam.path[0]));
		yield return null;

		// キャラクターが沼を見る仕草なので、沼に顔を向かせる
		if (decoparts.IsTurned())
		{
			// Facing the pond is Back when IsTurned and BackRight otherwise, the reverse of the
			// pairing used on the bridge and in Jump2.
			character.Direction = Character.DIRECTION.Back;
		}
		else
		{
			character.Direction = Character.DIRECTION.BackRight;
		}
		yield return null;

		PlayLoop(CharaAnime.Wait);
		yield return null;

		// 5～10秒眺める
		{
			// The look lasts a random 5 to 10 seconds, counted down by frame delta; this wait does
			// not call RequestingAbort.
			float   t =  UnityEngine.Random.Range(5f, 10f);
			while (0f < t)
			{
				t -= Time.deltaTime;
				yield return null;
			}
		}

		// The walk back uses routineParam.entryPoint as given, the same point the routine ran to
		// at its start.
		GotoWalkLinerNoNormalize(routineParam.entryPoint);
		yield return null;
	}
}
