/*
 * Takes a character across an iceberg: it jumps from point to point, walks to the slide start,
 * slides down sitting with its shadow hidden, and jumps off to the end point. DecopartsRoutine
 * stores the iceberg and its RoutineParam first; OnFinished and OnDecopartsMoving use them to call
 * Finish with the param's index after restoring shadow and rotation, and skip that call if the
 * routine never ran.
 */
using UnityEngine;
using System.Collections;

public class CharacterState_Decoparts_Iceberg : CharacterState_DecopartsBase
{
    /**
     コンストラクタです。
     状態を初期化します。
     */
	public CharacterState_Decoparts_Iceberg(Character chara, CharacterAnimeManager anime, object param, bool resume)
		: base(chara, anime, CharacterState.Decoparts_Iceberg)
	{
	}

	/**
	 @see CharacterState::OnFinished()
	 */
	override public void OnFinished()
	{
		RestoreShadow();

		base.OnFinished();
		SetRotate(0f);

		if(m_deco != null && m_param != null)
		{
			m_deco.Finish(m_param.index);
		}
	}

	/**
	 @see CharacterState_DecopartsBase::OnDecopartsMoving()
	 */
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		SetRotate(0f);
		animeManager.SetActiveShadow(true);

		if(m_deco != null && m_param != null)
		{
			m_deco.Finish(m_param.index);
		}
		return base.OnDecopartsMoving();
	}

 	/**
 	 氷山のルーチン処理です。
 	 @see CharacterState_DecopartsBase::OnApear()
 	 @see Decoparts_Iceberg
 	 */
	protected override IEnumerator DecopartsRoutine(object param_, bool resumed)
	{
		m_deco	= (IceBerg)decoparts;
		m_param = (IceBerg.RoutineParam)param_;

		// Each jump faces along its own segment: the first from entryPoint, later ones from the
		// previous jump point.
		for(int i = 0; i < m_param.jumpPoints.Length; ++i)
		{
			Vector3 p = m_param.jumpPoints[i];

			if(i == 0)
			{
				character.SetDirectionByVector(p - m_param.entryPoint);
			}
			else
			{
				character.SetDirectionByVector(p - m_param.jumpPoints[i - 1]);
			}
   			PlayJumpMotionAsync(p, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);
			yield return null;
		}

		Vector3 jumpEndPos = m_param.jumpPoints[m_param.jumpPoints.Length - 1];

		GotoWalkLinerNoNormalize(m_param.slideStartPos);
		
		yield return null;

		// The shadow stays off only while sitting and sliding, and is turned back on for the final
		// jump.
		animeManager.SetActiveShadow(false);
		PlayAnimeAndTransformAsync(CharaAnime.Sitdown, m_param.slideEndPos, 0f, 1.0f);
		yield return null;	
		
		animeManager.SetActiveShadow(true);
		PlayAnimeAndTransformAsync (CharaAnime.Jump2, m_param.endPoint, 0.0f, 0.8f);		
		yield return null;

		PlayAnimeAsync (CharaAnime.Jump3);
		yield return null;
	}

	/// <summary>
	/// Both stay null until DecopartsRoutine runs, which the finish and move handlers test before
	/// calling Finish.
	/// </summary>
	private IceBerg							m_deco;		//! 氷山デコパーツ
	private IceBerg.RoutineParam			m_param;	//! ルーチンパラメータ
}
