/// <summary>
/// Plays a scripted meteorite scene. After a cat speech, it locks touch input and moves the camera
/// to map coordinate (18, 41). Update waits until the camera stops, then a meteorite animation is
/// spawned and tracked by the camera. When the animation ends, input is restored and the animation
/// is removed. Update compares Progress with StateList, so the enum order is the step order.
/// </summary>
public class Tutorial_FallOfMeteorite : TutorialBase2<Tutorial_FallOfMeteorite> {

	private enum StateList {
		DELAY,
		MSG,
		START_MOVE_CAMERA,
		WAIT_MOVE_CAMERA,
		FALL_OF_METEORITE,
		FINISH_ANIMATION,
	};

	private UnityEngine.GameObject m_animeMeteorite;

	//======================================
	// State
	//======================================

	public void DELAY() {
		NextTutorial(0f);
	}

	public void MSG() {
		SaveProgress();
		Speech( SpeechCatType.CAT, 27 );
	}

	public void START_MOVE_CAMERA() {
		UnityEngine.Vector3 pos = MapController.sInstance.GetPositionByCoord( 18, 41 );
		// Touch stays off until FINISH_ANIMATION sets it back to true, so the player cannot
		// interrupt the camera move or the animation.
		TouchController.m_TouchableFlag = false;
		GameCamera.MoveHighSpeed( pos, GameCamera.DEFAULT_SIZE );
		NextTutorial( 0.1f );
	}

	/// <summary>
	/// Does nothing here; Update advances from this step once GameCamera.IsMoved() returns false.
	/// </summary>
	public void WAIT_MOVE_CAMERA() {
	}

	public void FALL_OF_METEORITE() {
		m_animeMeteorite = (UnityEngine.GameObject)UnityEngine.Object.Instantiate( UnityEngine.Resources.Load( "TutorialAnime_Meteorite" ) );
		// Strips the suffix Unity adds to instantiated copies so the object keeps the prefab's
		// name.
		m_animeMeteorite.transform.name = m_animeMeteorite.transform.name.Replace( "(Clone)", string.Empty );
		m_animeMeteorite.transform.parent = UnityEngine.GameObject.Find( "Game" ).transform;
		// Viewport point (1, 1) is the top-right corner of the camera view, so the animation
		// starts from that corner.
		m_animeMeteorite.transform.localPosition = GameCamera.Get().ViewportToWorldPoint( new UnityEngine.Vector3( 1f, 1f ) );
		GameCamera.StartTrackingHighSpeed( m_animeMeteorite.transform, UnityEngine.Vector2.zero, -1f );
		TutorialMeteorite met = m_animeMeteorite.GetComponent<TutorialMeteorite>();
		met.StartAnimation();
		// The delay is the animation's own length, so FINISH_ANIMATION runs when the meteorite
		// animation ends.
		NextTutorial( met.GetAnimationTime() );
	}

	public void FINISH_ANIMATION() {
		SaveProgress();

		GameCamera.StopTracking();
		TouchController.m_TouchableFlag = true;

		// Only FALL_OF_METEORITE sets this field, so it can still be null if this step is reached
		// without that step running first.
		if( m_animeMeteorite != null ) {
			UnityEngine.Object.Destroy( m_animeMeteorite );
		}

		if( PlayerController.sInstance.GetMapType() == MAP_TYPE.FIRST_MAP ) {
			// Iterating a Transform walks its direct children. On the first map only, every child
			// sprite of the broken staircase is set to opaque white.
			foreach( UnityEngine.Transform trans in MapController.sInstance.GetFirstMapManager().GetBrokenStaircase().transform ) {
				exSprite sp = trans.GetComponent<exSprite>();
				if( sp != null ) {
					sp.color = new UnityEngine.Color( 1f, 1f, 1f, 1f );
				}
			}
		}

		NextTutorial(0f);
	}

	private void Update() {
		base.Update();

		if( Progress == (int)StateList.WAIT_MOVE_CAMERA ) {
			if( !GameCamera.IsMoved() ) {
				NextTutorial(0f);
			}
		}
	}
}
