using UnityEngine;
using System.Collections;

/// <summary>
/// Toy train: hop onto the train at the boarding point, ride it to the end point while the train
/// animation and music play, then hop off.
/// </summary>
public class CharacterState_Decoparts_ToyTrain : CharacterState_DecopartsBase {

	private ToyTrain m_deco;
	private ToyTrain.RoutineParam m_param;

	public CharacterState_Decoparts_ToyTrain( Character chara, CharacterAnimeManager anime, object param, bool resume )
		: base( chara, anime, CharacterState.Decoparts_ToyTrain ) {
	}

	public override void OnFinished() {
		base.OnFinished();
		RestoreShadow();
		if( m_deco != null && m_param != null ) {
			// Finish takes the slot index, not the bit.
			m_deco.Finish( m_param.index );
		}
	}

	protected override IEnumerator OnDecopartsMoving() {
		RestoreShadow();
		RunAsyncAndBlockedResume( base.OnDecopartsMoving() );
		yield return null;
	}

	protected override IEnumerator DecopartsRoutine( object param_, bool resumed ) {
		m_deco = (ToyTrain)decoparts;
		m_param = (ToyTrain.RoutineParam)param_;

		GotoWalkLinerNoNormalize( m_param.entryPoint );
		yield return null;

		// 汽車に飛び乗る
		SetLookDirectionLR( m_param.movePoint );
		PlayJumpMotionAsync( m_param.movePoint );
		yield return null;
		HideShadow();

		playing = true;
		m_deco.PlayAnime();
		m_deco.playBGM();
		SetLookDirectionLR( m_param.endPoint );
		PlayAnimeAsync( CharaAnime.Sitdown2 );
		yield return null;
		PlayLoop( CharaAnime.Sit2 );
		MoveLinearAsyncWithTime( m_param.endPoint, Random.Range( 10f, 20f ) );
		yield return null;
		playing = false;

		PlayAnimeAsync( CharaAnime.Situp2 );
		yield return null;
		RestoreShadow();
		PlayJumpMotionAsync( NormalizePosition( m_param.endPoint ) );
		yield return null;
		PlayAnimeAsync( CharaAnime.Glad );
		yield return null;
	}
}
