/// <summary>
/// Teaches planting wheat on the starting fields. After a cat speech and a dialog, it moves the
/// camera to the first field and points at an empty field until the harvest popup opens. It then
/// points at wheat inside that popup. Each wheat sowing on those fields loops back through
/// GOTO_FIELD to FIELD until no empty field remains. It then leaves through WAIT_AND_QUIT, which
/// advances to the twice-crop dialog. The fields array is loaded on both start and resume.
/// </summary>
public class Tutorial_Seed : TutorialBase2<Tutorial_Seed> { 
	private enum StateList {
		MSG0,
		ANIME0,
		MOVE,
		POPUP0,
		POPUP1,
		FIELD,
		GOTO_FIELD,
		WAIT_AND_QUIT,
        MSG_TWICE_CROP,
    };

	FieldManager[] fields;

	private void _Initialize() {
		// Field order follows INIT_FIELD_ID, so index 0 is the first ID listed there.
		fields = TutorialUtility.GetFieldsByID( TutorialBase.INIT_FIELD_ID );
	}

	public override void OnTutorialStart() {
		_Initialize();
	}

	public override void OnTutorialResume(int progress) {
		_Initialize();
	}

	//==============================
	#region  State関数	                 
	//==============================
	//======================================
	// State
	//======================================

	public void MSG0() {
		Speech( SpeechCatType.CAT, 2 );
	}

	public void ANIME0() {
		OpenDialog( "SEEDTUTORIALTITLE1","SEEDTUTORIALCOMMENT1","TutorialAnime_Seed","Tutorial_Seed" );
	}

	public void MOVE() {
		// A missing first field ends the tutorial through WAIT_AND_QUIT instead of moving the
		// camera.
		if( fields[0] == null ) {
			_Quit();
			return;
		}
		MoveCamera( fields[ 0 ].transform.position );
		NextTutorial(0f);
	}


	public void POPUP0() {
		for( int i = 0; i < TutorialBase.INIT_FIELD_ID.Length; i++ ) {
			// Fields that are not in the NONE state are skipped; the first empty one gets both the
			// arrow and the tap hint.
			if( fields[i].m_State != FieldManager.FieldState.NONE ) continue;
			ActiveArrowAndWaitPopupOpen( Tutorial.PopupType.HARVEST, fields[ i ].transform );
			ActiveGhostHand( fields[ i ].transform.position, "GhostTap" );
			return;
		}
		// No empty field was found, so the tutorial winds down and the hint is hidden.
		_Quit();
		DeactiveGhostHand();
	}

	public void POPUP1() {
		ActiveArrowOnPopupItemAndWait( Tutorial.PopupType.HARVEST, ItemList.WHEAT );
		// The seed hint is shown on field 0 only while that field is still empty.
		if( fields[ 0 ].m_State != FieldManager.FieldState.NONE ) {
			DeactiveGhostHand();
		} else {
			ActiveGhostHand( fields[ 0 ].transform.position, "GhostHandSeed" );
		}

	}

	public void FIELD() {
		_ShowArrowOnField();
	}

	public void GOTO_FIELD() {
		// Reached when wheat is sown during FIELD; jumping back to FIELD lets _ShowArrowOnField
		// point at the next empty field.
		MoveTutorial((int)StateList.FIELD,0f);
	}

	public void WAIT_AND_QUIT() {
		SaveProgress();
		// Passes 2f as the delay before MSG_TWICE_CROP.
		NextTutorial(2f);
	}

    public void MSG_TWICE_CROP()
    {
      OpenDialog( "TWICECROPTUTORIALTITLE1","TWICECROPTUTORIALCOMMENT1","Tutorial_TwiceCrop",string.Empty,true );
    }

    //==============================
    #endregion
    //==============================

    private void _Quit() {
		MoveTutorial((int)StateList.WAIT_AND_QUIT,0f);
	}

	private void _ShowArrowOnField() {
		for( int i = 0; i < fields.Length; i++ ) {
			FieldManager field = fields[ i ];	
			// If every field is non-empty the loop finishes without returning, and the tutorial
			// moves to WAIT_AND_QUIT.
			if( field.m_State != FieldManager.FieldState.NONE ) continue;
			ActiveArrowOnField( field.transform );
			DeactiveGhostHand();
			return;
		}
		MoveTutorial((int)StateList.WAIT_AND_QUIT,0f);
	}

	public override void OnPopUpOpen( Tutorial.PopupType type, string name ) {
		base.OnPopUpOpen( type, name );
		// Opening the harvest popup while in FIELD jumps to POPUP1, which points at wheat inside
		// that popup.
		if( type == Tutorial.PopupType.HARVEST && Progress == (int)StateList.FIELD ) {
			MoveTutorial((int)StateList.POPUP1,0f);
		}
	}

	public override void OnSeed(FieldManager field,ItemList item ){
		int id = field.m_FieldId;
		// Only wheat sown on one of the INIT_FIELD_ID fields counts; IndexOf returns -1 for any
		// other ID.
		if( item != ItemList.WHEAT ) return;
		if( System.Array.IndexOf( TutorialBase.INIT_FIELD_ID, id ) == -1 ) return;
		if( Progress == (int)StateList.FIELD ) {
			NextTutorial( 0 );
		}
	}

	public static void DebugSkip() {
		// Removes 4 wheat from the player's stock.
		PlayerController.AddItemCount( ItemList.WHEAT, -4 );
	}

	public override bool IsAbort() {
		// Aborts once the player holds 3 or more eggs.
		return ( PlayerController.GetItemCount( ItemList.EGG ) >= 3 );
	}
}
