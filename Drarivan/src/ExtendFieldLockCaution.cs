using UnityEngine;

public class ExtendFieldLockCaution : MonoBehaviour
{
    [SerializeField]
    private int m_UnlockLevel;

    /// <summary>
    /// Once the player's level reaches m_UnlockLevel the other caution text is shown; before that
    /// the level is formatted into the text.
    /// </summary>
    public string GetCautionText()
    {
        if (m_UnlockLevel <= PlayerController.sInstance.m_Level)
        {
            return GameString.GetString("FIELDCAUTION2", false, true);
        }

        return string.Format(GameString.GetString("FIELDCAUTION0", false, true), m_UnlockLevel);
    }

    /// <summary>
    /// Returns -1 once unlocked and 1 while locked.
    /// </summary>
    public int GetCautionIconCount()
    {
        if( m_UnlockLevel <= PlayerController.sInstance.m_Level )
        {
            return -1;
        }

        return 1;
    }
}
