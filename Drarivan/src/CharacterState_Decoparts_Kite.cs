using System.Collections;

using UnityEngine;
#pragma warning disable 168
/// <summary>
/// たこ揚げ
/// </summary>
public class CharacterState_Decoparts_Kite : CharacterState_DecopartsBase
{
	/// <summary>
	/// ＵＩの参照
	/// </summary>
	private Kite Kite = null;

	/// <summary>
	/// ＵＩの初期化パラメータ
	/// </summary>
	private Kite.RoutineParam param = null;
	
	// 凧のタイプ
	private Kite.KiteType type;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="chara"></param>
	/// <param name="anime"></param>
	/// <param name="param"></param>
	/// <param name="resume"></param>
	public CharacterState_Decoparts_Kite(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Kite)
	{
	}

	/// <summary>
	/// 終了
	/// </summary>
	public override void OnFinished()
	{
		base.OnFinished();

		// 使い終わったから、たこ揚げのアクション終了
		if (decoparts != null && param != null)
		{
			((Kite)decoparts).Finish(param.useMask);
		}
	}

	/// <summary>
	/// 移動開始
	/// </summary>
	/// <returns></returns>
	protected override IEnumerator OnDecopartsMoving()
	{
		if ((decoparts != null) && (param != null))
		{
			((Kite)decoparts).PlayDisappearAnimation();
		}
		// Not an iterator, so the kite's disappear animation starts when this is called. It plays
		// only once the routine has set param.
		return base.OnDecopartsMoving();
	}

	/// <summary>
	/// ルーチン
	/// </summary>
	/// <param name="_param"></param>
	/// <param name="resumed"></param>
	/// <returns></returns>
	protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{
		// This is the same object as decoparts, reached through GetComponent.
		this.Kite = decoparts.GetComponent<Kite>();
		param = (Kite.RoutineParam)_param;

		// 初期位置
		var basePosition = decoparts.transform.localPosition;
		var entryPoint = basePosition + param.entryPoint;
		var actionPoint = basePosition + param.actionPoint;
		type = param.bowlType;

		// 背景より手前に表示する
		character.SetFront();
		// 凧に近づくとき
		SetDirection(false);
		// 凧の近くへ移動する
		GotoWalkLinerNoNormalize(actionPoint);
		yield return null;

		// 凧を出現させる
		this.Kite.PlayAppearAnimation();
		// 背景より手前に出ておく
		character.SetFront();
		// 目線の方向を凧のほうへ向ける
		SetDirection(true);
		// 凧が上がるまで待機する
		animeManager.PlayLoop(CharaAnime.Wait);
		// This real-time wait for the kite to rise does not check for abort.
		yield return new WaitForSeconds(2f);
		// 凧を飛ばす
		this.Kite.PlayFlyingAnimation();
		// たこ揚げモーション
		animeManager.PlayLoop(CharaAnime.FishingSuccessWait);

		// ランダムな時間が経過したら終了する
		WaitForSecondWithRequestingAbort(Random.Range(param.minActionTime, param.maxActionTime));
		// Abort only shortens the flying time. The kite still disappears and the character still
		// walks back to the entry.
		yield return null;
		
		this.Kite.PlayDisappearAnimation();

		// 入口まで歩いて戻る
		GotoWalkLiner(entryPoint);
		yield return null;
	}
}
