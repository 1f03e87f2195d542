/*
 * Draws a tiny top-left button, scaled to a 320-unit-tall virtual screen, that snaps the game
 * camera back to its default position and size.
 */
using UnityEngine;


public class DebugCamera : MonoBehaviour
{
    void OnGUI()
    {
        float ratio = Screen.height / (320f);
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(ratio, ratio, 1f));
        if (GUI.Button(new Rect(0f, 0f, 10f, 10f), string.Empty))
        {
            GameCamera.InstantMove(GameCamera.POSITION_DEFAULT, GameCamera.DEFAULT_SIZE);
        }
    }
}
