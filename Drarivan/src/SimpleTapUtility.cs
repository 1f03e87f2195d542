/*
 * Turns the first screen touch into per-object callbacks. Each CheckTouch call casts a ray from
 * every registered camera through the touch point and gathers the distinct SimpleTapObject
 * components it hits. It then compares that set with the one kept from the previous call. Objects
 * new to the set get TouchStart and are remembered, objects still in it get Touching, and objects
 * that dropped out get TouchEnd and are forgotten. With no cameras added, nothing is ever hit, so
 * no object is ever touched.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Must be polled every frame through CheckTouch, and touch state is kept between calls.
/// </summary>
public class SimpleTapUtility
{
    public delegate void TapDelegate(GameObject obj);

    public event TapDelegate OnTapBegin;
    public event TapDelegate OnTapEnd;

    List<Camera> cameras = new List<Camera>();

    public bool EnabledTap = true;
    List<SimpleTapObject> touchingObject = new List<SimpleTapObject>();
    
    Vector3         prevPosition = new Vector3( float.MaxValue , float.MaxValue , float.MaxValue );
    TouchPhase      prevPhase = TouchPhase.Ended;


    public void AddCamera( Camera camera )
    {
        // A null camera is dropped here. A camera destroyed after being added stays in the list
        // and is skipped at raycast time instead.
        if( camera == null ){
            return;
        }

        cameras.Add(camera);

    }


    bool _Tap( out Vector3 outPos , out TouchPhase outPhase )
    {
        
        // These defaults reach the caller only when no finger is down, and then the false return
        // already keeps CheckTouch from casting any ray.
        TouchPhase phase = TouchPhase.Canceled;
        Vector3 position = Vector3.zero;

        bool outValue = true;

        // touch
        if (Input.touchCount > 0)
        {
            // Only the first finger is tracked.
            Touch t = Input.GetTouch(0);

            phase = t.phase;
            position = Input.GetTouch(0).position;

        }
        else
        {
            outValue = false;
        }

        outPos = position;
        outPhase = phase;
        prevPhase = phase;

        return outValue;
        
    }

    public void CheckTouch()
    {
        // Returning before the comparison leaves touchingObject unchanged, so held objects get no
        // TouchEnd and count as still held once tapping is enabled again.
        if( ! EnabledTap ){
            return;
        }

        Vector3 pos;
        TouchPhase phase;
        List<SimpleTapObject> currentTouchingObject = new List<SimpleTapObject>();

        // 押したとき
        if (_Tap(out pos, out phase))
        {
            // On Ended or Canceled the current list stays empty, so every held object gets
            // TouchEnd during this call.
            if (phase != TouchPhase.Ended && phase != TouchPhase.Canceled)
            {
                // 各カメラに対してレイを発射
                foreach (Camera camera in cameras)
                {
                    if (camera == null)
                    {
                        continue;
                    }

                    // Touch.position is in screen pixels, which is the space ScreenPointToRay
                    // expects.
                    Ray ray = camera.ScreenPointToRay(pos);

                    // RaycastAll hits every collider along the ray, so overlapping objects and
                    // several cameras can all report the same object.
                    foreach (RaycastHit hit in Physics.RaycastAll(ray))
                    {
                        // Collider に当たった GameObject を取得する
                        GameObject go = hit.collider.gameObject;
                        SimpleTapObject tapObject = go.GetComponent<SimpleTapObject>();
                        
                        if (tapObject == null)
                        {
                            continue;
                        }


                        // 目標を捉えた
                        if (!currentTouchingObject.Contains(tapObject))
                        {
                            currentTouchingObject.Add(tapObject);
                        }
                    }
                }
            }
        }

        //
        // 二回目以降の処理
        //
        {
            List<SimpleTapObject> removeIndex = new List<SimpleTapObject>();

            // 前回触れているオブジェクトのみを対象にして走査
            foreach (SimpleTapObject tapObject in touchingObject)
            {
                if (tapObject == null)
                {
                    continue;
                }

                // A matched entry is removed from the current list, so only objects touched for
                // the first time are left for the TouchStart loop below.
                int index = currentTouchingObject.IndexOf(tapObject);

                // オブジェクトがcurrent内に残っている
                if (index != -1)
                {
                    // 触り続けている
                    tapObject.Touching();

                    // 残っていた分currentからは削除しておく
                    currentTouchingObject.RemoveAt(index);
                }
                else
                {
                    // 帰宅
                    tapObject.TouchEnd();
                    // Removal is deferred to the next loop because changing touchingObject while
                    // it is being enumerated would throw.
                    removeIndex.Add(tapObject);
                }
            }

            // もう触っていないので、
            // 触りリストから削除(Nullは終端Nullなのでぶち込む)
            removeIndex.Add(null);
            // Remove takes out only the first match, so the one appended null removes at most one
            // null entry per call.
            foreach (var tapObject in removeIndex)
            {
                touchingObject.Remove(tapObject);
            }
            
            // 残りは新規で触れたオブジェクト
            foreach (var tapObject in currentTouchingObject)
            {
                if (tapObject == null)
                {
                    continue;
                }

                // An object gets TouchStart on the first call it is hit, then Touching on each
                // later call for as long as it stays hit.
                tapObject.TouchStart();
                touchingObject.Add(tapObject);
            }
        }
    }


}
