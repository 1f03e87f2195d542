using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_KotatsuSingle : CharacterState_DecopartsBase
{
	/// <summary>
	/// Sits at a single-seat kotatsu; the kotatsu shows its "on" look while someone is in it.
	/// </summary>
	KotatsuSingle kotatsu;
	KotatsuSingle.RoutineParam param;

	public CharacterState_Decoparts_KotatsuSingle(Character chara, CharacterAnimeManager anime, object param, bool resume)
	: base(chara, anime, CharacterState.Decoparts_KotatsuSingle)
	{
	}

	public override void OnFinished()
	{
		// param is null until the routine starts, so Finish is only called once a seat was taken.
		if(kotatsu != null && param != null)
			kotatsu.Finish(param);
		base.OnFinished();
	}

	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		param = (KotatsuSingle.RoutineParam)param_;
		kotatsu = (KotatsuSingle)decoparts;

		KeepGotoNoNormalize(param.entryPoint);
		yield return null;
		KeepGotoNoNormalize(param.sitStartPoint);
		yield return null;

		SetLookDirection(param.lookPoint);
		PlayAnimeAndMoveAsync(CharaAnime.Sitdown2, param.sitPoint, kotatsu.sittingTime);
		yield return null;

		// こたつのスイッチを入れる
		kotatsu.ChangeSprite(true);
		SetLookDirection(param.lookPoint);
		PlayLoop(CharaAnime.Sit2);

		float sitTime = UnityEngine.Random.Range(kotatsu.minSitTime, kotatsu.maxSitTime);
		WaitForSecondWithRequestingAbort(sitTime);
		yield return null;

		SetLookDirection(param.lookPoint);
		PlayAnimeAndMoveAsync(CharaAnime.Situp2, param.sitEndPoint, kotatsu.sittingTime);
		yield return null;
		SetPosition(param.entryPoint);

		GotoRunningOrWalkNoNormalizeIfAbort(param.entryPoint);
		yield return null;
	}
}
