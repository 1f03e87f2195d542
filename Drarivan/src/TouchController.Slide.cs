/*
 * Pans the game camera with a single-finger or mouse drag and keeps it gliding after release.
 * CheckSlide turns each frame's touch or mouse state into a Began, Moved or Ended phase. Began
 * records the drag's start point in world space and the camera's position. Moved sets the camera
 * to that position plus the world-space drag, clamped to the map's bounds, and Ended turns the
 * drag into a per-frame velocity in m_Reverb_X/Y. UpdateReverb then adds that velocity to the
 * camera, applies the same bounds and scales the velocity by m_ReverbRate, so it depends on
 * CheckSlide having set those values.
 */
using UnityEngine;

public partial class TouchController : MonoBehaviour {

    /// <summary>
    /// Reads one pointer per call, with touches taking priority over the mouse; nothing is changed
    /// while two or more fingers are down.
    /// </summary>
    public void CheckSlide()
    {
        // pinch game のため、タップ数を限定する
        if( Input.touchCount > 1 ) return;

        Vector3 _InputPosition1 = Vector3.zero;
        Vector3 _InputPosition2 = Vector3.zero;
        // Canceled works as "no phase": if it survives the checks below, none of the three
        // branches runs.
        TouchPhase _phase = TouchPhase.Canceled;

        if( Input.touchCount > 0 )
        {
        	// A touch seen while m_state is not Slide is treated as Began whatever its real phase,
        	// so the start point is recorded before any Moved frame is handled.
        	_phase = ( m_state == TouchState.Slide )? Input.GetTouch(0).phase : TouchPhase.Began;

            Touch _touch = Input.GetTouch(0);
            _InputPosition1 = _touch.position;
            if( Input.touchCount == 2 )
                _InputPosition2 = Input.GetTouch(1).position;

        }
        else
        {
            // The mouse follows the same rule: while m_state is not Slide, Began is chosen even if
            // no button is pressed, and the start point is read from Input.mousePosition.
            if( Input.GetMouseButtonDown( 0 ) ||
                m_state != TouchState.Slide )
            {
                _phase = TouchPhase.Began; // Mouse Down Flame
            }
            else if( Input.GetMouseButton( 0 ) )
            {
                _phase = TouchPhase.Moved;
                _InputPosition1 = Input.mousePosition;
            }
            else if( Input.GetMouseButtonUp( 0 ) )
            {
                // Ended does not read the pointer; it uses m_SlideTouchNowPos as stored by the
                // last Moved frame.
                _phase = TouchPhase.Ended; // Mouse Up Flame
            }
        }

        if( _phase == TouchPhase.Began )
        {
            // スライド開始
            if( Input.touchCount > 0 )
                m_PrevInputPosition = _InputPosition1;
            else
                m_PrevInputPosition = Input.mousePosition;

            // Each Moved frame measures the drag against this fixed start point rather than the
            // previous frame, so the camera offset is always start minus current.
            m_SlideTouchBeganPos = m_TouchAssistCamera.ScreenToWorldPoint( m_PrevInputPosition );

            // Lets Moved compute an absolute target, and gives the z that both methods keep for
            // the camera.
            m_CameraTouchBeganPos = m_GameCamera.transform.position;

            // A press that began on UI leaves the popups and the focus marker as they are.
            if( !m_UITouchFlag )
            {
                UIController.AllPopUpClose();
                if( m_HitObj != null )
                {
                    Transform _focus = m_HitObj.transform.FindChild( "Focus" );
                    if( _focus != null && !m_MovingModeFlag ) _focus.gameObject.SetActive( false );
                }
            }

            // The gesture counts as a tap until a Moved frame travels more than 1.0 world units;
            // while this stays true, Ended discards the release velocity.
            m_OthersTouchFlag = true;
            m_TouchMoveCount = 0;
            m_TouchStayCount = 0;

            // Zeroing the reverb stops any glide left from the previous release as soon as a new
            // drag starts.
            m_Reverb_X = 0.0f;
            m_Reverb_Y = 0.0f;
            m_state = TouchState.Slide;
        }
        else if( _phase == TouchPhase.Moved )
        {
            // スライド中
            Vector2 _CameraMovenemtRate;

            m_SlideTouchNowPos = m_TouchAssistCamera.ScreenToWorldPoint( _InputPosition1 );

            // Start minus current: dragging right gives a negative x, so the camera moves left and
            // the scene follows the finger.
            _CameraMovenemtRate = m_SlideTouchBeganPos - m_SlideTouchNowPos;

            float _newPositionX = 0.0f;
            float _newPositionY = 0.0f;
            
            _newPositionX = _CameraMovenemtRate.x + m_CameraTouchBeganPos.x;
            _newPositionY = _CameraMovenemtRate.y + m_CameraTouchBeganPos.y;

            float _mapSizeX = 0.0f;
            float _mapSizeY = 0.0f;
            
            // Half-width of the allowed camera area, which shrinks as the view zooms out. Example:
            // a GetCameraLimitX() of 20 with orthographicSize 5 gives 20 - 8 = 12, so in the plain
            // case x stays within ±12 of m_CameraCenterPos, and y uses half of its value (±6 for
            // the same numbers).
            _mapSizeX = GetCameraLimitX() - 1.6f * m_GameCamera.orthographicSize;
            _mapSizeY = GetCameraLimitY() - 1.6f * m_GameCamera.orthographicSize;

            // The branch is chosen from the unclamped target: SECOND_MAP with x > 0, then x > 0
            // with y < 0, then x < 0 with y > 0, then x > 0 with y > 0, and finally everything
            // else, including any coordinate exactly 0.
            if( _newPositionX > 0.0f && PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP )
            {
                float _tempPositionX;

                // The unclamped x is kept because the bounds are rebuilt from scratch once y turns
                // out to be non-negative.
                _tempPositionX = _newPositionX;
                // The two sizes are turned into a sloped limit that depends on the target: the
                // floor for y is a line in x, and the ceiling for x is derived from that floor and
                // the target y.
                _mapSizeY = (_mapSizeY / ( _mapSizeX + GetCameraOffsetX() ) + START_LIFTUP_TIME_SEC) * _newPositionX - _mapSizeY;
                _mapSizeX = (_mapSizeX + GetCameraOffsetX()) / _mapSizeY * (_newPositionY + _mapSizeY);

                if( _newPositionX > _mapSizeX + m_CameraCenterPos )
                    _newPositionX = _mapSizeX + m_CameraCenterPos;
                if( _newPositionY < _mapSizeY / 2.0f )
                    _newPositionY = _mapSizeY / 2.0f;

                // Only a non-negative y replaces the sloped result with the offset rectangle and
                // corner cut; with a negative y the sloped clamp above stands.
                if( _newPositionY >= 0.0f )
                {
                    _mapSizeX = GetCameraLimitX() - 1.6f * m_GameCamera.orthographicSize;
                    _mapSizeY = GetCameraLimitY() - 1.6f * m_GameCamera.orthographicSize;

                    // x
                    _newPositionX = Mathf.Clamp( _tempPositionX, -_mapSizeX + GetCameraOffsetX() + m_CameraCenterPos, _mapSizeX + GetCameraOffsetX() + m_CameraCenterPos );

                    // y
                    if( _newPositionY > GetCameraOffsetY() ) _newPositionY =
                            Mathf.Clamp( _newPositionY, -_mapSizeY / 2.0f + GetCameraOffsetY(), _mapSizeY / 2.0f + GetCameraOffsetY() );

                    // Cuts the upper-right corner. Example with both sizes 12, zero offsets and
                    // centre, and m_camLimitRightUp = (4, 2): the cut starts at x ≥ 8 and y ≥ 4
                    // with rate -0.5, so at x = 10 the y ceiling is -0.5·2 + 6 = 5 and at x = 12
                    // it is 4, a line from (8, 6) to (12, 4).
                    if( _newPositionX >= _mapSizeX + GetCameraOffsetX() - m_camLimitRightUp.x &&
                            _newPositionY >= _mapSizeY / 2.0f + GetCameraOffsetY() - m_camLimitRightUp.y )
                    {
                        float _mapSizeRate = -m_camLimitRightUp.y / m_camLimitRightUp.x;

                        float _CameraMoveLimitX = _newPositionX - ( _mapSizeX + GetCameraOffsetX() - m_camLimitRightUp.x );
                        float _CameraMoveLimitY = _mapSizeY / 2.0f + GetCameraOffsetY();

                        _newPositionY = Mathf.Clamp( _newPositionY, -_mapSizeY / 2.0f + GetCameraOffsetY(), ( _mapSizeRate * _CameraMoveLimitX + _CameraMoveLimitY ) );
                        _newPositionX = Mathf.Clamp( _newPositionX, -_mapSizeX + m_CameraCenterPos + GetCameraOffsetX(), _mapSizeX + m_CameraCenterPos + GetCameraOffsetX() );
                    }
                }

                // z comes from the drag start, so panning never changes the camera's depth.
                m_GameCamera.transform.position = new Vector3( _newPositionX, _newPositionY, m_CameraTouchBeganPos.z );
            }
            else if( _newPositionX > 0.0f && _newPositionY < 0.0f )
            {
                // The floor for y is half of a line running from -mapSizeY at x = 0 up to 0 at x =
                // mapSizeX + offset. With sizes 12, zero offsets and x = 6, the line gives 6 - 12
                // = -6 and the floor is -3.
                _mapSizeY = _mapSizeY / ( _mapSizeX + GetCameraOffsetX() ) * _newPositionX - _mapSizeY;
                _mapSizeX = (_mapSizeX + GetCameraOffsetX()) / _mapSizeY * (_newPositionY + _mapSizeY);

                if( _newPositionX > _mapSizeX + m_CameraCenterPos )
                    _newPositionX = _mapSizeX + m_CameraCenterPos;
                if( _newPositionY < _mapSizeY / 2.0f )
                    _newPositionY = _mapSizeY / 2.0f;

                // If the floor lifted y to 0 or above, the call returns without moving the camera,
                // which also skips the move-assist update and the tap/drag counters for this
                // frame.
                if( _newPositionY >= 0.0f ) return;
                m_GameCamera.transform.position = new Vector3(_newPositionX, _newPositionY, m_CameraTouchBeganPos.z);
            }
            else if( _newPositionX < 0.0f && _newPositionY > 0.0f )
            {
                // Mirror of the case above: the ceiling for y is half of a line from mapSizeY +
                // offsetY at x = 0 down to 0 at x = -mapSizeX. With sizes 12, zero offsets and x =
                // -6, the line gives 6 and the ceiling is 3.
                _mapSizeY = (_mapSizeY + GetCameraOffsetY()) * _newPositionX / _mapSizeX + (_mapSizeY + GetCameraOffsetY());
                
                // Once y reaches that line, the denominator of the formula below would be zero or
                // negative, so the plain left limit is used instead.
                if( 1.0f - (_newPositionY + GetCameraOffsetY()) / ( _mapSizeY + GetCameraOffsetY() ) <= 0.0f )
                {
                    _mapSizeX = -(GetCameraLimitX() - 1.6f * m_GameCamera.orthographicSize);
                }
                else
                {
                    // Continuing the example with y = 2: 1 - 2/6 = 2/3, so the left limit is -6 /
                    // (2/3) = -9, plus m_CameraCenterPos.
                    _mapSizeX = _newPositionX / ( 1.0f - ( _newPositionY + GetCameraOffsetY() ) / ( _mapSizeY + GetCameraOffsetY() ) );
                }

                if( _newPositionX < _mapSizeX + m_CameraCenterPos )
                    _newPositionX = _mapSizeX + m_CameraCenterPos;
                if( _newPositionY > ( _mapSizeY + GetCameraOffsetY() ) / 2.0f )
                    _newPositionY = (_mapSizeY + GetCameraOffsetY()) / 2.0f;

                // Same early return as the lower-right case, here when y was pulled to 0 or below.
                if( _newPositionY <= 0.0f ) return;
                m_GameCamera.transform.position = new Vector3(_newPositionX, _newPositionY, m_CameraTouchBeganPos.z);
            }
            else if( _newPositionX > 0.0f && _newPositionY > 0.0f )
            {
                // The rectangle is shifted by the camera offsets; y is clamped only when it is
                // above GetCameraOffsetY(), so values between 0 and that offset pass through
                // unclamped.
                _newPositionX = Mathf.Clamp( _newPositionX, -_mapSizeX + GetCameraOffsetX() + m_CameraCenterPos, _mapSizeX + GetCameraOffsetX() + m_CameraCenterPos );

                if( _newPositionY > GetCameraOffsetY() ) _newPositionY =
                        Mathf.Clamp( _newPositionY, -_mapSizeY / 2.0f + GetCameraOffsetY(), _mapSizeY / 2.0f + GetCameraOffsetY() );

                if( PlayerController.sInstance != null &&
                    PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP &&
                    _newPositionX >= _mapSizeX + GetCameraOffsetX() - m_camLimitRightUp.x &&
                    _newPositionY >= _mapSizeY / 2.0f + GetCameraOffsetY() - m_camLimitRightUp.y )
                {
                    float _mapSizeRate = -m_camLimitRightUp.y / m_camLimitRightUp.x;

                    float _CameraMoveLimitX = _newPositionX - ( _mapSizeX + GetCameraOffsetX() - m_camLimitRightUp.x );
                    float _CameraMoveLimitY = _mapSizeY / 2.0f + GetCameraOffsetY();

                    _newPositionY = Mathf.Clamp( _newPositionY, -_mapSizeY / 2.0f + GetCameraOffsetY(), ( _mapSizeRate * _CameraMoveLimitX + _CameraMoveLimitY ) );
                    _newPositionX = Mathf.Clamp( _newPositionX, -_mapSizeX + m_CameraCenterPos + GetCameraOffsetX(), _mapSizeX + m_CameraCenterPos + GetCameraOffsetX() );
                }

                m_GameCamera.transform.position = new Vector3( _newPositionX, _newPositionY, m_CameraTouchBeganPos.z );
            }
            else
            {

                // The remaining targets use a rectangle centred on m_CameraCenterPos with no
                // offsets.
                if( PlayerController.sInstance != null &&
                    PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP )
                {
                    // Cuts the lower-left corner. With both sizes 12 and m_camLimitLeftDown = (4,
                    // 2), the cut applies for x < -8 and y < -4 with slope -0.5, so at x = -10 the
                    // y floor is -0.5·-2 - 6 = -5, a line from (-8, -6) to (-12, -4).
                    if( _newPositionX < -_mapSizeX + m_camLimitLeftDown.x &&
                        _newPositionY < -_mapSizeY / 2.0f + m_camLimitLeftDown.y )
                    {
                        float _CameraMoveLimitY = m_camLimitLeftDown.y / -m_camLimitLeftDown.x;
                        float _CameraMoveLimitX = _newPositionX - ( -_mapSizeX + m_camLimitLeftDown.x );
                        float _CameraMinMapSizeY = -_mapSizeY / 2.0f;

                        _newPositionY = Mathf.Clamp( _newPositionY, _CameraMoveLimitY * _CameraMoveLimitX + _CameraMinMapSizeY, _mapSizeY / 2.0f );

                        _newPositionX = Mathf.Clamp( _newPositionX, -_mapSizeX + m_CameraCenterPos, _mapSizeX + m_CameraCenterPos );
                    }
                    else
                    {
                        _newPositionX = Mathf.Clamp( _newPositionX,  -_mapSizeX + m_CameraCenterPos, _mapSizeX + m_CameraCenterPos );
                        _newPositionY = Mathf.Clamp( _newPositionY, -_mapSizeY / 2.0f, _mapSizeY / 2.0f );
                    }

                    m_GameCamera.transform.position = new Vector3( _newPositionX, _newPositionY, m_CameraTouchBeganPos.z );

                }
                else
                {
                    _newPositionX = Mathf.Clamp( _newPositionX, -_mapSizeX + m_CameraCenterPos, _mapSizeX + m_CameraCenterPos );
                    _newPositionY = Mathf.Clamp( _newPositionY, -_mapSizeY / 2.0f, _mapSizeY / 2.0f);

                    m_GameCamera.transform.position = new Vector3( _newPositionX, _newPositionY, m_CameraTouchBeganPos.z );
                }
            }

            // ムーブモードなら
            if( m_MovingObjInfo != null ) UIController.MoveObjectMoveAssistButtons( m_MovingObjInfo.transform.position );

            // Each Moved frame adds one; the total later divides the drag into a release velocity.
            m_TouchMoveCount++;
            // A frame moving less than 0.3 world units adds 1000, which makes the release velocity
            // near zero unless a fast frame follows.
            if( Vector2.Distance( m_SlideTouchOldNowPos, m_SlideTouchNowPos ) < 0.3f )
            {
                m_TouchMoveCount += 1000;
                m_TouchStayCount++;
            }
            // A frame moving more than 1.0 marks the gesture as a drag and, if a slow frame
            // inflated the count, replaces the count with the number of slow frames. Trace for
            // fast, slow, fast: 1, 1002, 1003, then 1.
            if( Vector2.Distance( m_SlideTouchOldNowPos, m_SlideTouchNowPos ) > 1.0f )
            {
                m_OthersTouchFlag = false;
                if( m_TouchMoveCount > 1000 ) m_TouchMoveCount = m_TouchStayCount;
            }

            // Kept for the next frame's distance check; Began does not reset it, so the first
            // Moved frame compares against the value left from the previous slide.
            m_SlideTouchOldNowPos = m_SlideTouchNowPos;
        }
        else if( _phase == TouchPhase.Ended )
        {
            // スライド終了
            if( m_TouchMoveCount != 0 )
            {
                // Average world displacement per counted frame, signed like the camera's pan.
                // Example: a 6-unit drag over a count of 3 gives 2 per UpdateReverb call. With a
                // count of 0, the zeros set in Began remain.
                m_Reverb_X = ( m_SlideTouchBeganPos.x - m_SlideTouchNowPos.x ) / m_TouchMoveCount;
                m_Reverb_Y = ( m_SlideTouchBeganPos.y - m_SlideTouchNowPos.y ) / m_TouchMoveCount;
            }

            // Records the drag direction on each axis; a zero displacement counts as not positive.
            if( m_SlideTouchBeganPos.x - m_SlideTouchNowPos.x > 0.0f )
                m_ReverbPositiveFlag_X = true;
            else
                m_ReverbPositiveFlag_X = false;

            if( m_SlideTouchBeganPos.y - m_SlideTouchNowPos.y > 0.0f )
                m_ReverbPositiveFlag_Y = true;
            else
                m_ReverbPositiveFlag_Y = false;
            
            // No frame moved more than 1.0, so the gesture is handled as a tap and no glide
            // follows.
            if( m_OthersTouchFlag )
            {
                m_Reverb_X = 0.0f;
                m_Reverb_Y = 0.0f;
            }
        }
    }

    /// <summary>
    /// Moves the camera by the release velocity, re-applies the bounds and decays the velocity;
    /// with zero reverb it only re-clamps the current position.
    /// </summary>
    public void UpdateReverb()
    {
        float _newPositionx = 0.0f;
        float _newPositiony = 0.0f;
        float _mapSizeX = 0.0f;
        float _mapSizeY = 0.0f;

        // Starts from the camera's current localPosition rather than the drag start, so each call
        // adds one step of glide.
        _newPositionx = m_GameCamera.transform.localPosition.x + m_Reverb_X;
        _newPositiony = m_GameCamera.transform.localPosition.y + m_Reverb_Y;
        
        _mapSizeX = GetCameraLimitX() - 1.6f * m_GameCamera.orthographicSize;
        _mapSizeY = GetCameraLimitY() - 1.6f * m_GameCamera.orthographicSize;

        // Repeats the bounds of CheckSlide's Moved phase, with the glide target in place of the
        // drag target.
        if( _newPositionx > 0.0f && PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP )
        {
            float _tempPositionX;

            _tempPositionX = _newPositionx;
            _mapSizeY = (_mapSizeY / ( _mapSizeX + GetCameraOffsetX() ) + START_LIFTUP_TIME_SEC) * _newPositionx - _mapSizeY;
            _mapSizeX = (_mapSizeX + GetCameraOffsetX()) / _mapSizeY * (_newPositiony + _mapSizeY);

            if( _newPositionx > _mapSizeX + m_CameraCenterPos )
                _newPositionx = _mapSizeX + m_CameraCenterPos;
            if( _newPositiony < _mapSizeY / 2.0f )
                _newPositiony = _mapSizeY / 2.0f;

            if( _newPositiony >= 0.0f )
            {
                _mapSizeX = GetCameraLimitX() - 1.6f * m_GameCamera.orthographicSize;
                _mapSizeY = GetCameraLimitY() - 1.6f * m_GameCamera.orthographicSize;

                // x
                _newPositionx = Mathf.Clamp( _tempPositionX, -_mapSizeX + GetCameraOffsetX() + m_CameraCenterPos, _mapSizeX + GetCameraOffsetX() + m_CameraCenterPos );

                // y
                if( _newPositiony > GetCameraOffsetY() ) _newPositiony =
                        Mathf.Clamp( _newPositiony, -_mapSizeY / 2.0f + GetCameraOffsetY(), _mapSizeY / 2.0f + GetCameraOffsetY() );

                if( _newPositionx >= _mapSizeX + GetCameraOffsetX() - m_camLimitRightUp.x &&
                        _newPositiony >= _mapSizeY / 2.0f + GetCameraOffsetY() - m_camLimitRightUp.y )
                {
                    float _mapSizeRate = -m_camLimitRightUp.y / m_camLimitRightUp.x;

                    float _CameraMoveLimitX = _newPositionx - ( _mapSizeX + GetCameraOffsetX() - m_camLimitRightUp.x );
                    float _CameraMoveLimitY = _mapSizeY / 2.0f + GetCameraOffsetY();

                    _newPositiony = Mathf.Clamp( _newPositiony, -_mapSizeY / 2.0f + GetCameraOffsetY(), ( _mapSizeRate * _CameraMoveLimitX + _CameraMoveLimitY ) );
                    _newPositionx = Mathf.Clamp( _newPositionx, -_mapSizeX + m_CameraCenterPos + GetCameraOffsetX(), _mapSizeX + m_CameraCenterPos + GetCameraOffsetX() );
                }
            }

            m_GameCamera.transform.position = new Vector3( _newPositionx, _newPositiony, m_CameraTouchBeganPos.z );
        }
        else if( _newPositionx > 0.0f && _newPositiony < 0.0f )
        {
            _mapSizeY = _mapSizeY / ( _mapSizeX + GetCameraOffsetX() ) * _newPositionx - _mapSizeY;
            _mapSizeX = (_mapSizeX + GetCameraOffsetX()) / _mapSizeY * (_newPositiony + _mapSizeY);

            if( _newPositionx > _mapSizeX + m_CameraCenterPos )
                _newPositionx = _mapSizeX + m_CameraCenterPos;
            if( _newPositiony < _mapSizeY / 2.0f )
                _newPositiony = _mapSizeY / 2.0f;

            // Returning here or at the y ≤ 0 check below skips the decay at the end, so the reverb
            // keeps its value for the next call.
            if( _newPositiony >= 0.0f ) return;
            m_GameCamera.transform.position = new Vector3(_newPositionx, _newPositiony, m_CameraTouchBeganPos.z);
        }
        else if( _newPositionx < 0.0f && _newPositiony > 0.0f )
        {
            // Same line as in CheckSlide, from mapSizeY + offsetY at x = 0 down to 0 at x =
            // -mapSizeX, written with the division first.
            _mapSizeY = (_mapSizeY + GetCameraOffsetY()) / _mapSizeX * _newPositionx + (_mapSizeY + GetCameraOffsetY());
            
            if( 1.0f - (_newPositiony + GetCameraOffsetY()) / ( _mapSizeY + GetCameraOffsetY() ) <= 0.0f )
            {
                _mapSizeX = -(GetCameraLimitX() - 1.6f * m_GameCamera.orthographicSize);
            }
            else
            {
                _mapSizeX = _newPositionx / ( 1.0f - ( _newPositiony + GetCameraOffsetY() ) / ( _mapSizeY + GetCameraOffsetY() ) );
            }

            if( _newPositionx < _mapSizeX + m_CameraCenterPos )
                _newPositionx = _mapSizeX + m_CameraCenterPos;
            if( _newPositiony > ( _mapSizeY + GetCameraOffsetY() ) / 2.0f )
                _newPositiony = (_mapSizeY + GetCameraOffsetY()) / 2.0f;

            if( _newPositiony <= 0.0f ) return;
            m_GameCamera.transform.position = new Vector3(_newPositionx, _newPositiony, m_CameraTouchBeganPos.z);
        }
        else if( _newPositionx > 0.0f && _newPositiony > 0.0f )
        {
            _newPositionx = Mathf.Clamp( _newPositionx, -_mapSizeX + GetCameraOffsetX() + m_CameraCenterPos, _mapSizeX + GetCameraOffsetX() + m_CameraCenterPos );

            if( _newPositiony > GetCameraOffsetY() ) _newPositiony =
                    Mathf.Clamp( _newPositiony, -_mapSizeY / 2.0f + GetCameraOffsetY(), _mapSizeY / 2.0f + GetCameraOffsetY() );

            if( PlayerController.sInstance != null &&
                    PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP &&
                    _newPositionx >= _mapSizeX + GetCameraOffsetX() - m_camLimitRightUp.x &&
                    _newPositiony >= _mapSizeY / 2.0f + GetCameraOffsetY() - m_camLimitRightUp.y )
            {
                float _mapSizeRate = -m_camLimitRightUp.y / m_camLimitRightUp.x;

                float _CameraMoveLimitX = _newPositionx - ( _mapSizeX + GetCameraOffsetX() - m_camLimitRightUp.x );
                float _CameraMoveLimitY = _mapSizeY / 2.0f + GetCameraOffsetY();

                _newPositiony = Mathf.Clamp( _newPositiony, -_mapSizeY / 2.0f + GetCameraOffsetY(), ( _mapSizeRate * _CameraMoveLimitX + _CameraMoveLimitY ) );
                _newPositionx = Mathf.Clamp( _newPositionx, -_mapSizeX + m_CameraCenterPos + GetCameraOffsetX(), _mapSizeX + m_CameraCenterPos + GetCameraOffsetX() );
            }

            m_GameCamera.transform.position = new Vector3( _newPositionx, _newPositiony, m_CameraTouchBeganPos.z );
        }
        else
        {
            if( PlayerController.sInstance != null &&
                PlayerController.sInstance.GetMapType() == MAP_TYPE.SECOND_MAP )
            {
                if( _newPositionx < -_mapSizeX + m_camLimitLeftDown.x &&
                    _newPositiony < -_mapSizeY / 2.0f + m_camLimitLeftDown.y )
                {
                    float _CameraMoveLimitY = m_camLimitLeftDown.y / -m_camLimitLeftDown.x;
                    float _CameraMoveLimitX = _newPositionx - ( -_mapSizeX + m_camLimitLeftDown.x );
                    float _CameraMinMapSizeY = -_mapSizeY / 2.0f;

                    _newPositiony = Mathf.Clamp( _newPositiony, _CameraMoveLimitY * _CameraMoveLimitX + _CameraMinMapSizeY, _mapSizeY / 2.0f );

                    _newPositionx = Mathf.Clamp( _newPositionx, -_mapSizeX + m_CameraCenterPos, _mapSizeX + m_CameraCenterPos );
                }
                else
                {
                    // x
                    _newPositionx = Mathf.Clamp( _newPositionx,  -_mapSizeX + m_CameraCenterPos, _mapSizeX + m_CameraCenterPos );
                    // y
                    _newPositiony = Mathf.Clamp( _newPositiony, -_mapSizeY / 2.0f, _mapSizeY / 2.0f );                    
                }

                // z is still the value saved when the last drag began.
                m_GameCamera.transform.position = new Vector3( _newPositionx, _newPositiony, m_CameraTouchBeganPos.z );
            }
            else
            {
                _newPositionx = Mathf.Clamp( _newPositionx, -_mapSizeX + m_CameraCenterPos, _mapSizeX + m_CameraCenterPos );
                _newPositiony = Mathf.Clamp( _newPositiony, -_mapSizeY / 2.0f, _mapSizeY / 2.0f);

                m_GameCamera.transform.position = new Vector3( _newPositionx, _newPositiony, m_CameraTouchBeganPos.z );
            }
        }

        // ムーブモードなら
        if( m_MovingObjInfo != null ) UIController.MoveObjectMoveAssistButtons( m_MovingObjInfo.transform.position );

        // Geometric decay: with m_ReverbRate at 0.9, a step of 2 becomes 1.8 and then 1.62. With a
        // rate of 1 or more the step never shrinks.
        m_Reverb_X *= m_ReverbRate;
        m_Reverb_Y *= m_ReverbRate;
    }
}
