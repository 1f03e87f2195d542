/*
 * Moves a character from the decoparts' entry to its wait point, starts the decoparts' animation,
 * and waits a random time facing the look point. It then plays Glad or Turn, ends the animation
 * and walks back to the entry point. OnFinished calls Finish only when the routine had started.
 */
using System.Collections;
using UnityEngine;

//	 連続ドラム用――キャラ
//	 入口で止まったら、ドラムの方へ誘導し、音が止まったら入口まで捌け直す
//
public class CharacterState_Decoparts_WaitWithAnimation : CharacterState_DecopartsBase
{

	//	ルーチン用
	private WaitWithAnimation m_Decoparts;
	private WaitWithAnimation.RoutineParam m_Param;

	//	コンストラクタ
	public CharacterState_Decoparts_WaitWithAnimation (Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_WaitWithAnimation)
	{

	}
	
	
	//	終了通知
	public override void OnFinished()
	{
		base.OnFinished();
		
		//	オブジェクト開放通知
		if(m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.Finish();
		}
	}
	
	//	ルーチン開始
	protected override IEnumerator DecopartsRoutine(object _param, bool resumed)
	{
		m_Decoparts = (WaitWithAnimation)decoparts;
		m_Param = (WaitWithAnimation.RoutineParam)_param;
		
		// RoutineParam points are offsets from the decoparts' localPosition; for example, (3,0,1)
		// + (−1,0,0) gives (2,0,1).
		Vector3 entryPoint  = decoparts.transform.localPosition + m_Param.entryPoint;
		Vector3 waitPoint   = decoparts.transform.localPosition + m_Param.waitPoint;
		Vector3 lookPoint = decoparts.transform.localPosition + m_Param.lookPoint;
		
		SetLookDirection(waitPoint);
		KeepGotoNoNormalize(waitPoint);
		yield return null;		//	ここで衝突判定が生じるためポーズが入る
		
		//	演技開始
		m_Decoparts.StartPlayAnimation();
		SetLookDirection(lookPoint);
		animeManager.PlayLoop(CharaAnime.Wait);
		
		
		//	演奏が終わるまで待つ
		WaitForSecondWithRequestingAbort(UnityEngine.Random.Range(m_Param.minWaitTime, m_Param.maxWaitTime));
		yield return null;		//	ここで衝突判定が生じるためポーズが入る
		
		
		// The integer roll covers 0..99, so values 0..49 give an even split.
		if(Random.Range(0, 100) < 50.0f)
		{
			PlayAnimeAsync(CharaAnime.Glad, 3);
			yield return null;	//	ここで衝突判定が生じるためポーズが入る
		}
		else
		{
			PlayAnimeAsync(CharaAnime.Turn, 2);
			yield return null;	//	ここで衝突判定が生じるためポーズが入る
		}
		
		//	演奏終了通知
		m_Decoparts.EndPlayAnimation();
		
		//	入口へ
		SetLookDirection(entryPoint);
		GotoWalkLiner(entryPoint);
		yield return null;		//	ここで衝突判定が生じるためポーズが入る
	}
}
