/*
 * Sets up the event giraffe: on every frame it moves the character to the reward's entry point and
 * switches to the Work state, passing along the same parameter. The constructor casts that
 * parameter to a GameObject and reads the EventBreedManager and GiraffeEventReward from it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using STATE = CharacterState;

/// <summary>
/// 初期化ステート
/// </summary>
public class CharacterState_EventBreedGiraffe_Init : CharacterStateBase
{
	// ----------------------------------------
	// ### メンバ変数 ###
	// ----------------------------------------

	private GiraffeEventReward	m_Decoparts		= null;
	private EventBreedManager	m_EventBreed	= null;

	
	// ----------------------------------------
	// ### メソッド ###
	// ----------------------------------------

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_EventBreedGiraffe_Init( Character chara , CharacterAnimeManager anime , object param , bool resume )
				: base( chara , anime , STATE.EventBreedGiraffe_Init , CharacterStateType.Work )
	{
		m_EventBreed	= ( (GameObject)param ).GetComponent<EventBreedManager>() ;
		// If there is no EventBreedManager, m_Decoparts stays null, and the GetEntryPoint call in
		// Routine then dereferences null.
		if( m_EventBreed != null ) {
			m_Decoparts		= m_EventBreed.GetComponent<GiraffeEventReward>() ;
		}
	}

	/// <summary>
	/// ルーティン
	/// </summary>
	public override IEnumerator Routine( object param , bool resumed )
	{
		// ==============================================
		// 初期位置を待機位置に移動させる
		// ==============================================

		while( true ) {

			// 現在位置初期化
			SetPosition( m_Decoparts.GetEntryPoint() ) ;

			// Workにセット
			ChangeState( STATE.EventBreedGiraffe_Work , param ) ;

			yield return null ;
		}
	}
}
