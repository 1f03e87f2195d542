/*
 * Each frame, turns a fully transparent bridge sprite back to opaque white once the meteorite
 * tutorial is recorded as finished.
 */
using UnityEngine;

public class BrokenSlope : MonoBehaviour
{
	[SerializeField] private exSprite m_SlopeSprite		= null;   // 橋のスプライト

	//全てのフレームで実行される関数
	void Update()
	{
		//橋が透明のままで、隕石落下のチュートリアルをクリアしていたら、橋をイベント終了時と同じ状態にする
		if ( m_SlopeSprite.color.a == 0.0f && TutorialController.IsTutorialEnd( "FallOfMeteorite" ) == true )
		{
			// 橋のスプライト色を白にする
			m_SlopeSprite.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		}
	}
}
