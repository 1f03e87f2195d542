/*
 * Runs a character's ride on a parade train. The character runs to the entry and any move points,
 * jumps onto the action point and takes the car at its index. It waits until the parade plays
 * music or finishes. It then follows its car's position and facing each frame until the parade
 * reports FINISH. An abort asks the parade to finish.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Decoparts内 電車コンテンツ
/// </summary>
public class CharacterState_Decoparts_ConstellationTrain : CharacterState_DecopartsBase 
{
    #region メンバ

	/// <summary> 乗り物本体 </summary>
	private ParadeBase          m_deco          = null;
	/// <summary> ルーチンパラメータ </summary>
	private RoutineParam        m_param         = null;
	/// <summary> 待機位置 </summary>
	private Vector3             m_entryPos;

    #endregion

    #region コンストラクタ

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CharacterState_Decoparts_ConstellationTrain(Character chara, CharacterAnimeManager anime, object param, bool resume)
		 : base(chara, anime, CharacterState.Decoparts_ConstellationTrain)
	{
	}

    #endregion

    #region オーバーライドメソッド

	/// <summary>
	/// 移動中終了処理
	/// </summary>
	protected override IEnumerator OnDecopartsMoving()
	{
		RestoreShadow();
		
		// Undoes any scale or rotation left on the decoration before the base handles the move.
		if ( decoparts != null ) {
			decoparts.transform.localScale = Vector3.one;
			decoparts.transform.localRotation = Quaternion.Euler( Vector3.zero );
		}
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		yield return null;
	}
	
	/// <summary>
	/// 終了処理
	/// </summary>
	public override void OnFinished()
	{
		RestoreShadow();
		// m_deco is set in DecopartsRoutine alongside m_param. A non-null m_param therefore means
		// the parade was found.
		if( decoparts != null && m_param != null ) {
			m_deco.Finish( m_param.useFlag );
		}
		base.OnFinished();
	}

	/// <summary>
    /// ルーチンメソッド
    /// </summary>
	protected override IEnumerator DecopartsRoutine( object param_, bool resumed )
	{
		m_deco			= decoparts.GetComponent<ParadeBase>();
		m_param			= param_ as RoutineParam;
		
		Vector3 fromPosition = m_param.entryPoint;
		Vector3 toPosition = m_param.actionPoint;

		GotoRunningLinerNoNormalize( fromPosition );									yield return null;
		// The extra move points are optional; null skips them.
		if ( m_param.movePoints != null )
		{
			foreach (Vector3 p in m_param.movePoints)
			{
				GotoRunningLinerNoNormalize( p );										yield return null;
			}
		}

		character.SetFront();
		// Faces the train before the jump, then turns the other way after landing. Which way
		// depends on whether the decoration is turned.
		if (m_deco.IsTurned())
		{
			character.SetLeft();
		}
		else
		{
			character.SetRight();
		}
		PlayJumpMotionAsync(toPosition, DEFAULT_JUMP_SPEED, DEFAULT_JUMP_HEIGHT);	yield return null;
		if (m_deco.IsTurned())
		{
			character.SetRight();
		}
		else
		{
			character.SetLeft();
		}

        var pos = m_deco.UpdatePosition(character.gameObject, m_param.index);
		PlayAnimeAsync(CharaAnime.Wait, false);										yield return null;

		m_deco.SetSitDown(m_param.index, true, character);
		PlayLoop(CharaAnime.Wait);													yield return null;

		// Waits, seated, until the parade reaches BGMPLAYING or FINISH.
		while (true)
		{
			if (m_deco.IsState(ParadeBase.State.BGMPLAYING) || m_deco.IsState(ParadeBase.State.FINISH))
			{
				break;
			}
			yield return null;
		}

		while (!m_deco.IsState(ParadeBase.State.FINISH))
		{
			// An abort asks the whole parade to finish instead of only leaving this car.
			if (RequestingAbort())
			{
				m_deco.ReqFinish();
				break;
			}
			// The position comes from the parade every frame. Facing and the Sit2 loop are applied
			// only while a car is assigned to this index.
			character.transform.localPosition = m_deco.UpdatePosition(character.gameObject, m_param.index);
			ParadeCarBase.RideCharacter ride = m_deco.GetRideCar(m_param.index);
			ParadeCarBase car = null;
			if (ride != null)
			{
				car = ride.car;
				if (car != null)
				{
					character.Direction = car.GetNowDirection();
					PlayLoop(CharaAnime.Sit2);
				}
			}
			yield return null;
		}
	}

    #endregion

    #region デリゲート

    /// <summary>
	/// ルーチンパラメータクラス
	/// </summary>
    public class RoutineParam 
    {
		public Vector3		entryPoint;
		public Vector3[]	movePoints;
		public Vector3		actionPoint;
		public int			index;
		public int			useFlag;
    }

    #endregion

}
