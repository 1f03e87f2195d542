/*
 * At Start, copies the game camera's orthographic size to this object's camera so both share one
 * scale; it does nothing if either camera is missing.
 */
using UnityEngine;

public class TouchAssist : MonoBehaviour
{		
    void Start()
    {
        Camera mainCamera = null;
        Camera menuCamera = null;
        if(TouchController.sInstance != null) mainCamera = TouchController.sInstance.m_GameCamera;
        menuCamera = GetComponent<Camera>();
        if (mainCamera != null && menuCamera != null) {
            menuCamera.orthographicSize = mainCamera.orthographicSize;
        }
    }
}
