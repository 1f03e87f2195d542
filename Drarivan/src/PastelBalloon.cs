/*
 * Sets up a one-cell parade decoration and mirrors a car's x position when that car is turned. It
 * shows the m_disabledWhenMoving objects on entering the ready state and hides them when sit-wait
 * runs, in both cases before the base handler.
 */
using UnityEngine;

public class PastelBalloon : ParadeBase {
	public float AnimeTime = 1.0f;

	[SerializeField]
	protected GameObject[] m_disabledWhenMoving;

	void Start () {

		SetGridSize(1);
		SetAnimeTime(AnimeTime);
		SetCharacterState(CharacterState.Decoparts_PastelBalloon);

		// i runs on across all cars, so every seat gets its own slot: two cars with three
		// nyankoPos each clear slots 0 to 5.
		int i = 0;
		for (int a = 0; a < paradeCars.Length; ++a) {
			for (int b = 0; b < paradeCars [a].nyankoPos.Length; ++b) {
				paradeCars [a].SetRideCharaList (null, i, b);
				++i;

			}

		}

	}

	protected override Vector3 GetCarsPosition(ParadeCarBase parade, Vector3 pos){
		if( parade.IsHTurn() ){
			pos.x = -pos.x;
		}
		return pos;
	}

	protected override void ExecStateReady(){
		if (m_disabledWhenMoving.Length > 0) {
			for( int l=0; l<m_disabledWhenMoving.Length; l++ ){
				m_disabledWhenMoving[l].SetActive( true );
			}
		}
		
		base.ExecStateReady();

	}

	protected override void ExecStateSitWait(){
		if (m_disabledWhenMoving.Length > 0) {
			for( int l=0; l<m_disabledWhenMoving.Length; l++ ){
				m_disabledWhenMoving[l].SetActive( false );
			}
		}

		base.ExecStateSitWait();
	}

}
