/*
 * Shows a red memory and FPS readout, with a "Change" button that toggles it. Update counts
 * frames. Once at least m_UpdateTime seconds of real time have passed while the readout is shown,
 * it computes FPS over that window and reads used memory through a static Android Java call. OnGUI
 * only draws the stored values.
 */
using System;
using UnityEngine;

public class DebugState : MonoBehaviour
{
    private bool m_IsShow = true;
    private int m_FrameCount;
    private float m_PrevTime;
    private float m_UpdateTime = 1f;
    private float m_Fps;
    private float m_Memory;

    private void Update()
    {
        this.m_FrameCount++;
        var elapsed = Time.realtimeSinceStartup - this.m_PrevTime;
        // While the readout is hidden, frames keep accumulating and m_PrevTime is not reset, so
        // the first sample after showing it again averages over the whole hidden period.
        if (this.m_IsShow && this.m_UpdateTime <= elapsed)
        {
            // For example, 58 frames over 1.02 seconds gives about 56.86 FPS.
            this.m_Fps = (float)this.m_FrameCount / elapsed;
            this.m_FrameCount = 0;
            this.m_PrevTime = Time.realtimeSinceStartup;
            using (var memoryChecker = new AndroidJavaClass("com.veniegames.memorychecker.Main"))
            {
                this.m_Memory = (float)memoryChecker.CallStatic<long>("getUsedMemorySize", new object[0]);
            }
        }
    }

    private void OnGUI()
    {
        var scale = Screen.height / 320f;
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(scale, scale, 1f));
        if (GUI.Button(new Rect(20f, 0f, 50f, 20f), "Change"))
        {
            this.m_IsShow = !this.m_IsShow;
        }

        if (this.m_IsShow)
        {
            float aspect = (float)Camera.main.pixelWidth / Camera.main.pixelHeight;
            float margin = 10f;
            float width = 420f * aspect - margin - margin;
            float height = 270f;
            GUI.color = Color.red;
            // The stored memory value is divided by 1024 and printed with two decimals.
            GUI.Label(new Rect(margin, 30f, width, height), "MEM:" + string.Format("{0:f2}", this.m_Memory / 1024f));
            GUI.Label(new Rect(margin, 42f, width, height), "FPS:" + string.Format("{0:f2}", Math.Round((double)this.m_Fps, 2, MidpointRounding.AwayFromZero)));
        }
    }
}
