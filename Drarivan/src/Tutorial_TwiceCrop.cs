/// <summary>
/// A single-step tutorial that opens the twice-crop dialog with the same keys and final true
/// argument as Tutorial_Seed's MSG_TWICE_CROP step.
/// </summary>
public class Tutorial_TwiceCrop : TutorialBase2<Tutorial_TwiceCrop>
{
    //======================================
    // enum
    //======================================
    private enum StateList
    {
        MSG0,
    };



    public void MSG0()
    {
        OpenDialog("TWICECROPTUTORIALTITLE1", "TWICECROPTUTORIALCOMMENT1", "Tutorial_TwiceCrop", string.Empty, true);
    }
}
