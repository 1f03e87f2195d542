/*
 * Slides a panel up into place. Start stores its current local position as open and a point 180
 * units lower as closed, and after StartOpen, Update moves it from closed to open until it
 * arrives.
 */
using UnityEngine;

public class EventFacilityReserveAnimation : MonoBehaviour {

    public enum UIState {
        NONE = -1,
        OPENING,
        OPENED
    }
    
    UIState m_UIState = UIState.NONE;
    
    Vector3 m_ClosedPosition;
    Vector3 m_OpenedPosition;
    
    float m_DeltaTime;

    void Start() {
        m_OpenedPosition = transform.localPosition;
        m_ClosedPosition = new Vector3( m_OpenedPosition.x, m_OpenedPosition.y - 180.0f, m_OpenedPosition.z );
    }

    void Update() {
        // オープンアニメーション
        if( m_UIState == UIState.OPENING ) {
            OpenUIAnimation();
        }
    }
    
    // オープンアニメを開始する
    public void StartOpen() {
        m_UIState = UIState.OPENING;
    }
    
    // 開いている時のアニメーション
    public void OpenUIAnimation() {
        // Progress rises by 4 per second, so the slide takes about a quarter second. Lerp clamps
        // any overshoot past 1, and the reset to 0 lets StartOpen replay the slide.
        m_DeltaTime += Time.deltaTime * 4.0f;

        transform.localPosition = Vector3.Lerp( m_ClosedPosition, m_OpenedPosition, m_DeltaTime );

        if( m_DeltaTime >= 1.0f ) {
            m_DeltaTime = 0;
            m_UIState = UIState.OPENED;
        }
    }
    
    public void Close() {
        transform.localPosition = m_ClosedPosition;
    }
}
