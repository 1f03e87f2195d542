/*
 * A single-step tutorial that only shows cat speech 5.
 */
using UnityEngine;


public class Tutorial_Speech5 : TutorialBase2<Tutorial_Speech5> {

	private enum StateList {
		MSG0,
	};


	public void MSG0()
	{
        Speech(SpeechCatType.CAT,5);
	}

}
