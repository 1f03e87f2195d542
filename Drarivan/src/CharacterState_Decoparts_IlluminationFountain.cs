/*
 * Moves a character to its place at the illumination fountain, registers it there and waits until
 * the fountain's show is over. The param's index picks the entry and action points; the character
 * walks to the entry point, then to the action point, registers with RegisterCat, and waits while
 * the fountain's state is NONE, then in one-second steps while it is WAIT_CAT, OPENING or ACTION.
 * Afterwards it may show gladness, walks back to the entry point and unregisters. OnFinished also
 * unregisters and calls Finish with usemask; OnDecopartsMoving resets the fountain's scale and
 * rotation.
 */
using UnityEngine;
using System.Collections;

/**
 イルミネーションファウンテンで動作するためのステートです。

 ## 役割
 
 * デコパーツ.
 
 ## 参加について
 
 * ステージに一定の数のキャラクターがいれば演目が実行されるため、
  一匹だけなら、他のキャラクターが来るまでひたすら待機します。
 
 ## サウンド
 
 * なし
	
 */
public class CharacterState_Decoparts_IlluminationFountain : CharacterState_DecopartsBase
{
	private IlluminationFountain				m_Decoparts;	//! イルミネーションファウンテン
	private IlluminationFountain.RoutineParam	m_Param;		//! ルーチンパラメータ

	/**
	 コンストラクタです。
	 状態を初期化します。
	 */
	public CharacterState_Decoparts_IlluminationFountain(Character chara, CharacterAnimeManager anime, object param, bool resume)
	: base(chara, anime, CharacterState.Decoparts_IlluminationFountain)
	{
	}
	
	
	/**
	 状態が終了したときの処理.
	 */
	override public void OnFinished()
	{
		RestoreShadow();

		base.OnFinished();
		if (m_Decoparts != null && m_Param != null)
		{
			m_Decoparts.UnregisterCat(this);
			m_Decoparts.Finish(m_Param.usemask);
		}	
	}

	/**
	 移動状態になった時の処理.
	 */
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		if (m_Decoparts != null)
		{
			m_Decoparts.transform.localScale = Vector3.one;
			m_Decoparts.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		RunAsyncAndBlockedResume(base.OnDecopartsMoving());
		yield return null;
	}
	
	/**
	 イルミネーションファウンテンのルーチン処理です。

	 @see DecopartsStateHandler
	 @see CharacterState_DecopartsBase::OnApear()
	 @see Decoparts_IlluminationFountain
	 */
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_Decoparts = decoparts.GetComponent<IlluminationFountain>();
		m_Param		= (IlluminationFountain.RoutineParam)param_;
		
		playing = true;
		GotoWalkLinerNoNormalize(m_Decoparts.EntryPointList[m_Param.index]);
		yield return null;	// Entrypointに向かう。
		
		GotoWalkLinerNoNormalize(m_Decoparts.ActionPointList[m_Param.index]);
		yield return null;	// Actionpointに向かう。
		
		m_Decoparts.RegisterCat(this);
		while (m_Decoparts.GetState() == IlluminationFountain.DecoState.NONE) yield return null;
		
		while (m_Decoparts.GetState() == IlluminationFountain.DecoState.WAIT_CAT   ||
		       m_Decoparts.GetState() == IlluminationFountain.DecoState.OPENING    ||
		       m_Decoparts.GetState() == IlluminationFountain.DecoState.ACTION)
		{
			WaitAsync(1, true);
			yield return null;
		}
		
		SometimeGlad(3f);	// 演目が終了したら喜ぶ
		yield return null;	// 演目終了
		
		GotoWalkLinerNoNormalize(m_Decoparts.EntryPointList[m_Param.index]);
		yield return null;	// Entrypointに戻る
		
		playing = false;
		
		m_Decoparts.UnregisterCat(this);
	}
}
