/*
 * A one-step tutorial whose empty DUMMY step is paired with an IsAbort that always returns true.
 */
using UnityEngine;

public class Tutorial_BeeComplete : TutorialBase2<Tutorial_BeeComplete>
{
    private enum StateList
    {
        DUMMY,
    }

    public void DUMMY()
    {

    }

    public override bool IsAbort()
    {
        return true;
    }
}
