/*
 * Toggles the assigned label object, which must be set in the Inspector.
 */
using UnityEngine;

public class CoordinateShelf : MonoBehaviour
{
    [SerializeField]
    private GameObject m_Label;

    public void ShowLabel()
    {
        m_Label.SetActive(true);
    }

    public void HideLabel()
    {
        m_Label.SetActive(false);
    }
}
