/// <summary>
/// A single-step tutorial that only shows cat speech 10.
/// </summary>
public class Tutorial_Speech6 : TutorialBase2<Tutorial_Speech6> {
  private enum StateList 
  {
    MSG0,
  };

	public void MSG0()
	{
        Speech(SpeechCatType.CAT,10);
	}


}
