/*
 * Draws an IMGUI "DebugMenu" button that toggles a scrollable panel with a single row for skipping
 * the first download. OnGUI rescales the GUI matrix to a virtual screen 320 units high. It finds a
 * camera named "Camera" once and caches it to size the panel, then hands the panel contents to
 * OnGUIInfos, which calls SkipFirstDownload. SkipFirstDownload reads a PlayerPrefs flag once, then
 * shows either "Applied" or a button that writes two PlayerPrefs flags and closes the menu through
 * ButtonAndCloseMenu.
 */
using UnityEngine;

public class DebugMenuBoot : MonoBehaviour
{
    [SerializeField]
    private Rect menuButtonRect = new Rect(116.666f, 0f, 100f, 20f);
    private bool m_IsOpeningDebugInfo;
    private Vector2 m_DebugMenuScroll;
    private Camera m_Camera;
    private bool m_IsChecked;
    private bool m_IsApplied;
    private void OnGUI()
    {
        // The uniform scale maps the virtual height of 320 units onto the real screen height; for
        // example, a 1080-pixel-tall screen gives 3.375, so the 20-unit button is about 67 pixels
        // tall.
        var scale = Screen.height / 320f;
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(scale, scale, 1f));
        if (m_IsOpeningDebugInfo)
        {
            if (GUI.Button(this.menuButtonRect, "Close"))
            {
                this.m_IsOpeningDebugInfo = false;
            }

            // The camera is looked up only while the cache is empty; until one is found the panel
            // is skipped, but the Close button above still draws.
            if (this.m_Camera == null)
            {
                if (GameObject.Find("Camera") != null)
                {
                    if (GameObject.Find("Camera").GetComponent<Camera>() != null)
                    {
                        this.m_Camera = GameObject.Find("Camera").GetComponent<Camera>();
                    }
                }
            }

            if (this.m_Camera != null)
            {
                var aspect = (float)this.m_Camera.pixelWidth / this.m_Camera.pixelHeight;
                var margin = 10;
                // The width is 420 times the camera aspect minus both margins; for example, a 16:9
                // camera gives 420 × 1.778 − 20 ≈ 726.7 units.
                var rect = new Rect((float)margin, 30f, 420f * aspect - (float)margin - (float)margin, 270f);
                // The framing box extends 10 units beyond the layout area on every side.
                var position = new Rect(rect.x - 10f, rect.y - 10f, rect.width + 20f, rect.height + 20f);
                GUI.Box(position, string.Empty);
                GUI.Box(position, string.Empty);
                GUILayout.BeginArea(rect);
                this.m_DebugMenuScroll = GUILayout.BeginScrollView(this.m_DebugMenuScroll, new GUILayoutOption[]
                {
                    GUILayout.Width(rect.width),
                    GUILayout.Height(rect.height)
                });
                OnGUIInfos();
                GUILayout.EndScrollView();
                GUILayout.EndArea();
            }
        }
        else if (GUI.Button(this.menuButtonRect, "DebugMenu"))
        {
            this.m_IsOpeningDebugInfo = true;
        }
    }

    private void OnGUIInfos()
    {
        this.SkipFirstDownload();
    }

    /// <summary>
    /// Clearing the open flag on a press means the next OnGUI pass draws only the "DebugMenu"
    /// button again.
    /// </summary>
    private bool ButtonAndCloseMenu(string label, GUILayoutOption width, GUILayoutOption height)
    {
        var pressed = GUILayout.Button(label, new GUILayoutOption[]
        {
            width,
            height
        });
        if (pressed)
        {
            this.m_IsOpeningDebugInfo = false;
        }

        return pressed;
    }

    private void SkipFirstDownload()
    {
        // The preference is read only on the first draw, so later PlayerPrefs changes made outside
        // this component are not reflected here.
        if (!m_IsChecked)
        {
            m_IsChecked = true;
            m_IsApplied = (PlayerPrefs.GetInt("GameIsFirstLoading_v524") == 1);
        }

        GUILayout.BeginHorizontal(new GUILayoutOption[0]);
        GUILayout.Label("First Download", new GUILayoutOption[0]);
        if (this.m_IsApplied)
        {
            GUILayout.Label("Applied", new GUILayoutOption[0]);
        }
        else if (this.ButtonAndCloseMenu("Apply skip", GUILayout.Width(200f), GUILayout.Height(30f)))
        {
            // Both flags are set to 1 together, but only the first one is read back when deciding
            // whether to show "Applied".
            PlayerPrefs.SetInt("GameIsFirstLoading_v524", 1);
            PlayerPrefs.SetInt("GameIsFirstAccessoryLoading_v524", 1);
            this.m_IsApplied = true;
        }

        GUILayout.EndHorizontal();
    }
}
