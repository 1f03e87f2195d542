/*
 * Clock tower that acts as a DecoHouse but hands out its own RoutineParam subtype: IsUsable takes
 * the base result, copies its fields into the new type and keeps the base state. CloseDoor(bool)
 * also plays the tower animation when a cat leaves, and DecoPartsMove resets the door.
 */
using UnityEngine;

/// <summary>
/// ハロウィンの時計塔: 中に入れる家(DecoHouse)として振る舞う。専用の RoutineParam で家の入り方を区別する
/// </summary>
public class Halloween15ClockTower : DecoHouse
{
    public new class RoutineParam : DecoHouse.RoutineParam
    {
    }

    protected override Param IsUsable(Character chara)
    {
        Param param = base.IsUsable(chara);
        if (param == null)
        {
            return null;
        }
        // This cast requires the base result to carry a DecoHouse.RoutineParam; any other type
        // throws InvalidCastException.
        var src = (DecoHouse.RoutineParam)param.param;
        // Only the fields listed here are copied; any other field of the new object keeps its
        // default.
        var request = new RoutineParam()
        {
            entryPoint = src.entryPoint,
            thresholdPoint = src.thresholdPoint,
            stayPoint = src.stayPoint,
            thresholdPointReachTime = src.thresholdPointReachTime,
            stayPointReachTime = src.stayPointReachTime,
            stayAnimTime = src.stayAnimTime,
            isAutoDirection = src.isAutoDirection,
            minStayCount = src.minStayCount,
            maxStayCount = src.maxStayCount,
        };
        return CreateParam(param.state, request);
    }

    /// <summary>
    /// 扉を閉じる。猫が出て行った時(isExit)は時計塔のアニメーションを鳴らす
    /// </summary>
    public void CloseDoor(bool isExit)
    {
        CloseDoor();
        if (isExit)
        {
            PlayAnimation();
        }
    }

    /// <summary>
    /// 配置が動かされた時: 扉を閉じて明かりを消す
    /// </summary>
    public void DecoPartsMove()
    {
        ResetDoor();
    }
}
