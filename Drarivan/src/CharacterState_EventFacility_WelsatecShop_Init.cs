/*
 * Places the character at the shop's entry point facing LEFT_DOWN and switches it to the
 * WelsatecShop work state with the same param, repeating every frame while this routine runs;
 * param must be a GameObject carrying a WelsatecShop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 初期化用：コンビニ
public class CharacterState_EventFacility_WelsatecShop_Init : CharacterStateBase
{
	// 擬似クラス化
	private WelsatecShop m_deco; // 店の実体

	// コンストラクタ
	public CharacterState_EventFacility_WelsatecShop_Init(Character chara, CharacterAnimeManager anime, object param, bool resume) : base(chara, anime, CharacterState.EventFacility_WelsatecShop_Init, CharacterStateType.Work)
	{
		// 飾りもの取得
		m_deco = (param as GameObject).GetComponent<WelsatecShop>();
	}

	// ルーチン処理
	public override IEnumerator Routine(object param, bool resumed)
	{
		while (true)
		{
			// 店の入口に配置
			SetPosition(m_deco.GetEventFacilityEntryPoint());

			// 向きは左下に
			SetLookDirection(m_deco.LEFT_DOWN);

			// 状態遷移
			ChangeState(CharacterState.EventFacility_WelsatecShop_Work, param);
			
			// 1フレーム終了
			yield return null;
		}
	}
}
