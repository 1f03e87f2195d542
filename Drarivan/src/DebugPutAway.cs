/*
 * Draws an IMGUI "Away" button that opens a scroll panel holding one Enable/Disable toggle for the
 * static m_IsEnable flag. It uses the same 320-unit scaled GUI matrix and panel geometry as the
 * other debug menus, but it sizes the panel from Camera.main on every draw rather than from a
 * cached camera.
 */
using UnityEngine;

public class DebugPutAway : MonoBehaviour
{
    [SerializeField]
    private Rect menuButtonRect = new Rect(414f, 0f, 50f, 20f);
    /// <summary>
    /// Because this field is static, one value is shared by every instance and outlives any single
    /// component; it starts false.
    /// </summary>
    public static bool m_IsEnable;
    private bool m_IsOpeningDebugInfo;
    private Vector2 m_DebugMenuScroll;

    static DebugPutAway()
    {
    }

    private void OnGUI()
    {
        float scale = Screen.height / 320f;
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(scale, scale, 1f));
        if (m_IsOpeningDebugInfo)
        {
            if (GUI.Button(this.menuButtonRect, "Close"))
            {
                this.m_IsOpeningDebugInfo = false;
            }

            float aspect = (float)Camera.main.pixelWidth / (float)Camera.main.pixelHeight;
            int margin = 10;
            Rect rect = new Rect((float)margin, 30f, 420f * aspect - (float)margin - (float)margin, 270f);
            Rect position = new Rect(rect.x - 10f, rect.y - 10f, rect.width + 20f, rect.height + 20f);
            GUI.Box(position, string.Empty);
            GUI.Box(position, string.Empty);
            GUILayout.BeginArea(rect);
            this.m_DebugMenuScroll = GUILayout.BeginScrollView(this.m_DebugMenuScroll, new GUILayoutOption[]
            {
                GUILayout.Width(rect.width),
                GUILayout.Height(rect.height)
            });
            this.OnGUIInfos();
            GUILayout.EndScrollView();
            GUILayout.EndArea();
        }
        else if (GUI.Button(this.menuButtonRect, "Away"))
        {
            this.m_IsOpeningDebugInfo = true;
        }
    }

    private void OnGUIInfos()
    {
        this.PutAwayConsole();
    }

    private void PutAwayConsole()
    {
        // Only one of the two buttons is drawn per pass, labelled with the action that flips the
        // current state; unlike ButtonAndCloseMenu, a press leaves the panel open.
        if (m_IsEnable)
        {
            if (GUILayout.Button("Disable", new GUILayoutOption[]
            {
                GUILayout.Width(200f),
                GUILayout.Height(30f)
            }))
            {
                m_IsEnable = false;
            }
        }
        else if (GUILayout.Button("Enable", new GUILayoutOption[]
        {
            GUILayout.Width(200f),
            GUILayout.Height(30f)
        }))
        {
            m_IsEnable = true;
        }
    }
}
