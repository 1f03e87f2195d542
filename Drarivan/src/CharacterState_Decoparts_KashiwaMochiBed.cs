using System.Collections;

using UnityEngine;
#pragma warning disable 168
/// <summary>
/// かしわもちベッドの状態
/// </summary>
public class CharacterState_Decoparts_KashiwaMochiBed : CharacterState_DecopartsBase
{
	/// <summary>
	/// ＵＩの参照
	/// </summary>
	private KashiwaMochiBed mochi = null;

	/// <summary>
	/// ＵＩの初期化パラメータ
	/// </summary>
	private KashiwaMochiBed.RoutineParam param = null;
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="chara"></param>
	/// <param name="anime"></param>
	/// <param name="param"></param>
	/// <param name="resume"></param>
	public CharacterState_Decoparts_KashiwaMochiBed(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_KashiwaMochiBed)
	{
	}

	/// <summary>
	/// 終了
	/// </summary>
	public override void OnFinished()
	{
		// ベッドの使用終了
		if (mochi != null)
		{
			mochi.Finish();
		}

		base.OnFinished();
	}

	/// <summary>
	/// 移動開始
	/// </summary>
	/// <returns></returns>
	protected override IEnumerator OnDecopartsMoving()
	{
		// ふとんを二つ折りにしておく
		if (mochi != null)
		{
			// Finish can also be reached from the routine's end and from OnFinished, so it may run
			// more than once per use.
			mochi.CloseBed();
			// ベッドの使用終了
			mochi.Finish();
		}

		// This is not an iterator, so CloseBed and Finish run as soon as this method is called,
		// before the base enumerator is iterated.
		return base.OnDecopartsMoving();
	}

	/// <summary>
	/// ルーチン
	/// </summary>
	/// <param name="param_"></param>
	/// <param name="resumed"></param>
	/// <returns></returns>
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		param = (KashiwaMochiBed.RoutineParam)param_;
		mochi = (KashiwaMochiBed)decoparts;

		// 寝る前に、寝ころんだ方向を向きながら待機する
		GotoRunningLinerNoNormalize(param.layStartPoint);
		yield return null;

		// 座布団を見せる
		mochi.OpenBed();

		// 眠る体勢（※ 進むより向く優先）
		SetLookDirection(param.layPoint);
		// The facing is set before the move so the character turns first.
		PlayAnimeAndMoveAsync(
			CharaAnime.Sleeping,				// 座って座布団に移動
			param.layPoint,						// 座り場所
			mochi.sittingTime);					// 待機時間
		yield return null;

		// 眠るモーションを繰り返す
		PlayLoop(CharaAnime.Sleeping);

		// 眠る
		float layTime = UnityEngine.Random.Range(mochi.minLayTime, mochi.maxLayTime);
		// Abort only shortens the lay time. Getting up and closing the bed still run.
		WaitForSecondWithRequestingAbort(layTime);
		yield return null;

		// 起き上がる
		PlayAnimeAndMoveAsync(
			CharaAnime.Sleeping,				// 座って座布団から移動
			param.layEndPoint,					// 立ち上がり場所
			mochi.sittingTime);					// 待機時間
		yield return null;

		// 座布団を畳む
		mochi.CloseBed();

		// 戻りポイントまで移動する
		GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);

		// ベッドの使用終了
		mochi.Finish();
	}
}
