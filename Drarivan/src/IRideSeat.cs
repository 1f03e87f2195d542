/*
 * Defines one seat unit of a rotating ride, typed by the rider parameter it assigns, releases and
 * positions.
 */
using UnityEngine;

/// <summary>
/// 回る乗り物(RoundRide)の座席ユニット: カップ、ライド、列車の車両
/// </summary>
public interface IRideSeat<TParam>
{
    bool Full { get; }
    bool Assign(TParam param);
    void Release(TParam param);
    void ResetSitParam();
    void StartWork();
    void StopWork();
    void UpdateTransform(float angle);
    Vector3 GetSitPoint(TParam param);
}
