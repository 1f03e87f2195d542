/*
 * Holds one event facility's id, remaining time, button name and scale, and point id, copied field
 * by field from a response model. An event counts as active while its remaining end time is
 * positive, and the extension methods test or filter sequences of these records by that same rule.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EventFacilityData
{
    public int id;
    public long remainingEndTime;
    public string buttonName;
    public Vector2 buttonScale;
    public int pointId;
    
    public EventFacilityData()
    {
    }
    
    public EventFacilityData(EventFacilityResModel res)
    {
        id = res.eventFacilityId;
        remainingEndTime = res.remainingEndTime;
        buttonName = res.buttonName;
        buttonScale = res.buttonScale;
        pointId = res.pointId;
    }

    /// <summary>
    /// Any holding period other than FINISH counts as active, so this result follows
    /// remainingEndTime alone.
    /// </summary>
    public bool IsActiveEvent()
    {
        if (GetEventFacilityHoldingPeriod() == EventFacilityHoldingPeriod.FINISH)
        {
            return false;
        }
        return true;
    }

    public EventFacilityHoldingPeriod GetEventFacilityHoldingPeriod()
    {
        // Zero or negative remaining time counts as finished; for example 1 is CURRENT and 0 is
        // FINISH.
        return remainingEndTime > 0L ? 
            EventFacilityHoldingPeriod.CURRENT : EventFacilityHoldingPeriod.FINISH;
    }
    
    public bool IsTarget(int target)
    {
        return target == id;
    }
}

public static class EventFacilityDataExtentions
{
    /// <summary>
    /// A null sequence yields false instead of throwing, and an empty one also yields false.
    /// </summary>
    public static bool IsEnableEvent(this IEnumerable<EventFacilityData> data)
    {
        return (data != null && data.Any(x => x.IsActiveEvent()));
    }
    
    public static IEnumerable<EventFacilityData> GetActiveEvent(this IEnumerable<EventFacilityData> data)
    {
        return data.Where(x => x.IsActiveEvent());
    }
}
