/*
 * Sends one character to the goldfish bowl decoration's sit point, facing front. There it either
 * crouches or falls asleep for a random time, then walks back to the entry point. The parameters
 * are kept in a field so that OnFinished can pass useMask to the bowl's Finish.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_GoldFishBowl : CharacterState_DecopartsBase
{
	/// <summary>
	/// Stays null until DecopartsRoutine runs. OnFinished skips Finish while it is null.
	/// </summary>
	GoldFishBowl.RoutineParam param = null;
	GoldFishBowl.BowlType type;
	
	//----------------------------------------------------------------
	// インスタンス生成のみ行い初期化は行ってないため
	// 呼び出し側で引数をセットし、Initialize()を呼び出してインスタンスを初期化する必要がある
	//----------------------------------------------------------------
	public CharacterState_Decoparts_GoldFishBowl(Character chara, CharacterAnimeManager anime, object param, bool resume)
	: base(chara, anime, CharacterState.Decoparts_GoldFishBowl)
	{
	}
	
	public override void OnFinished()
	{
		//--------
		// 基底クラスのステート終了
        
		base.OnFinished();
		// The bowl is finished after the base class's finish, with the mask from the routine
		// parameters.
		if((decoparts != null) && (param != null))
		{
			((GoldFishBowl)decoparts).Finish(param.useMask);
		}	
	}

	protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{
		param = (GoldFishBowl.RoutineParam)_param;

		var basePosition = decoparts.transform.localPosition;
		var entryPoint = basePosition + param.entryPoint;
		var sitEndPoint = basePosition + param.sitPoint;
		// Kept in a field. In this class it is read only by the crouch-or-sleep check below.
		type = param.bowlType;
		
		character.SetFront();
		SetDirection(false);
		GotoWalkLinerNoNormalize(sitEndPoint);
		yield return null;
		
		int random = param.sleepPro;
		// sleepPro acts as a percentage threshold. With sleepPro 30, draws of 31 to 99 crouch
		// (69%) and 0 to 30 sleep (31%). A GRASSFLOAT bowl always crouches.
		if( Random.Range( 0, 100) > random || type == GoldFishBowl.BowlType.GRASSFLOAT )
		{
			// しゃがんで待機
			animeManager.PlayLoop(CharaAnime.Crouch);
			
			WaitForSecondWithRequestingAbort(Random.Range(param.minActionTime, param.maxActionTime));
			yield return null;
		}
		else
		{
			// デコパーツの方向を向いて眠る
			SetLookDirectionLR(decoparts.transform.localPosition, true);
			
			PlayAnimeAsync(CharaAnime.SleepBegin);
			yield return null;
			
			animeManager.PlayLoop( CharaAnime.SleepingOpenEye );
			
			WaitForSecondWithRequestingAbort( Random.Range( param.minActionTime, param.maxActionTime ) );
			yield return null;
		}
		
		// Both branches end by walking back to the entry point.
		GotoWalkLiner(entryPoint);
		yield return null;
	}
}
