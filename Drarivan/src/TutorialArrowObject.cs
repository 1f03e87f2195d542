/*
 * Each frame the renderer follows the static Show flag and, for arrows marked OnShopButton, also
 * ShowOnShopButton.
 */
using UnityEngine;

public class TutorialArrowObject : MonoBehaviour
{
    public static bool Show = true;
    public static bool ShowOnShopButton = true;

    public bool OnShopButton = false;

    public TutorialArrowObject()
    {
    }

    public void Reset()
    {
        OnShopButton = false;
    }

    private void Update()
    {
        bool show = Show;
        if (OnShopButton) show &= ShowOnShopButton;
        GetComponent<Renderer>().enabled = show;
    }
}
