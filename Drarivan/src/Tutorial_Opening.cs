/*
 * A single-step tutorial that plays the cat's speech 1.
 */
using UnityEngine;

public class Tutorial_Opening : TutorialBase2<Tutorial_Opening>
{
	enum StateList
	{
		MSG0,
	}
	
	public void MSG0()
	{
		Speech( Tutorial.SpeechCatType.CAT, 1 );
	}
}
