/// <summary>
/// Teaches sowing astragalus on eight fields. After a dialog and a camera move, it points at the
/// first empty field, then at astragalus in the harvest popup. Each sowing advances the step, and
/// GOTO_FIELD jumps back to FIELD so the cycle repeats. POPUP0 and _ShowArrowOnField both end the
/// tutorial through WAIT_AND_QUIT once four astragalus fields are counted or no empty field
/// remains.
/// </summary>
public class Tutorial_Seed2 : TutorialBase2<Tutorial_Seed2> {
	private enum StateList {
		ANIME0,
		MOVE,
		POPUP0,
		POPUP1,

		FIELD,
		GOTO_FIELD,
		WAIT_AND_QUIT,
	};
	/// <summary>
	/// DebugSkip grants this many astragalus; the field count checks use the same threshold of 4.
	/// </summary>
	private const int FEEDS = 4;
	FieldManager[] fields;
	//==============================
	#region  State関数	                 
	//==============================
	//======================================
	// State
	//======================================

	public void ANIME0() {
		OpenDialog( "ASTRAGALUSSEEDTUTORIALTITLE1","ASTRAGALUSSEEDTUTORIALCOMMENT1","TutorialAnime_Seed2","Tutorial_Seed2" );
	}

	public void MOVE() {
		// Centers on field ID 6, the first entry in the load order.
		MoveCamera( fields[ 0 ].transform.position );
		NextTutorial(0f);
	}

	public void POPUP0() {
		SaveProgress();
		// Four counted astragalus fields means the goal is met, so the tutorial goes straight to
		// WAIT_AND_QUIT.
		if( _GetAstragalusOnField() >= 4 ) {
			_Quit();
			return;
		}
        
        for( int i = 0; i < fields.Length; i++ ) {
            FieldManager field = fields[ i ];	
            if( field.m_State != FieldManager.FieldState.NONE ) continue;

            // Only the first empty field in load order gets the arrow.
            ActiveArrowAndWaitPopupOpen( Tutorial.PopupType.HARVEST, field.transform );
            return;
        }
        _Quit();
    }

	public void POPUP1() {
		ActiveArrowOnPopupItemAndWait( Tutorial.PopupType.HARVEST, ItemList.ASTRAGALUS );
	}

	public void FIELD() {
		_ShowArrowOnField();
	}

	public void GOTO_FIELD() {
		MoveTutorial((int)StateList.FIELD,0f);
	}

	public void WAIT_AND_QUIT() {
		SaveProgress();
		NextTutorial(2f);
	}

	//==============================
	#endregion
	//==============================

	private void _Quit() {
		MoveTutorial((int)StateList.WAIT_AND_QUIT,0f);
	}

	private void _ShowArrowOnField() {
		if( _GetAstragalusOnField() >= 4 ) {
			_Quit();
			return;
		}

		for( int i = 0; i < fields.Length; i++ ) {
			FieldManager field = fields[ i ];
			if( field.m_State != FieldManager.FieldState.NONE ) continue;
			ActiveArrowOnField( field.transform );
			return;
		}
		_Quit();
	}

	public override void OnPopUpOpen( Tutorial.PopupType type, string name ) {
		base.OnPopUpOpen( type, name );
		if( type == Tutorial.PopupType.HARVEST && Progress == (int)StateList.FIELD ) {
			MoveTutorial((int)StateList.POPUP1,0 );
		}
	}

	public override void OnSeed(FieldManager field,ItemList item ){
		// Any sowing, of any item on any field, advances the step while Progress is from POPUP0 up
		// to but not including WAIT_AND_QUIT. This range check depends on the enum order. For
		// example, sowing during FIELD moves to GOTO_FIELD, which jumps back to FIELD.
		if( (int)StateList.POPUP0 <= Progress && Progress < (int)StateList.WAIT_AND_QUIT ) {
			NextTutorial( 0 );
		}
	}

	private int _GetAstragalusOnField() {
		int count = 0;
		foreach( FieldManager field in fields ) {
			if( field.m_GrowItem == ItemList.ASTRAGALUS ) {
				// Counts astragalus fields in the NONE or FINISH state. For example, five
				// astragalus fields with two in FINISH and three growing count as 2.
				if( field.m_State == FieldManager.FieldState.NONE ||
					field.m_State == FieldManager.FieldState.FINISH ) {
					count++;
				}
			}
		}
		return count;
	}

	public static void DebugSkip() {
		PlayerController.AddItemCount( ItemList.ASTRAGALUS, FEEDS );
	}
	private void _Initialized () {
		// Fields are looked up by ID in this order, so the loops and fields[0] begin with ID 6.
		fields = TutorialUtility.GetFieldsByID( new int[] {6, 7, 5, 4, 2, 3, 1, 0} );
	}

	public override void OnTutorialStart() {
		_Initialized();
	}

	public override void OnTutorialResume(int progress) {
		_Initialized();
	}

	public override bool IsAbort() {
		// Aborts whenever the player's move mode is active.
		return PlayerController.IsMoveModeActived();
	}
}
