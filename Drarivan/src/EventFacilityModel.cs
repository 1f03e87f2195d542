/*
 * Wraps an optional EventFacilityData so callers can ask about activity and id without null
 * checks, and adds extensions over sequences of these wrappers. GetTargetEvent first narrows to
 * active events, then returns the first whose data id matches, or null.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Drarivan;
using UnityEngine;

public class EventFacilityModel
{
    public EventFacilityModel()
    {
        
    }
    
    public EventFacilityModel(EventFacilityResModel resModel)
    {
        eventData = new EventFacilityData(resModel);
    }
    
    public EventFacilityData eventData { get; protected set; }
    
    public void SetEventData(EventFacilityData data)
    {
        eventData = data;
    }

    public void Resume(int id)
    {

    }
    
    public bool IsActiveEvent()
    {
        // A wrapper without data reports inactive rather than throwing.
        return eventData != null && eventData.IsActiveEvent();
    }
    
    public bool IsTarget(int target)
    {
        return eventData != null && eventData.IsTarget(target);
    }
}

public static class EventFacilityModelExtentions
{
    public static bool IsEnableEvent(this IEnumerable<EventFacilityModel> model)
    {
        return model.Any(x => x.IsActiveEvent());
    }
    
    public static IEnumerable<EventFacilityModel> GetCurrentEvent(this IEnumerable<EventFacilityModel> model)
    {
        return model.Where(x => x.IsActiveEvent());
    }
    
    /// <summary>
    /// An inactive event with a matching id is skipped, so null is returned unless an active match
    /// exists.
    /// </summary>
    public static EventFacilityModel GetTargetEvent(this IEnumerable<EventFacilityModel> model, int targetId)
    {
        var data = model.GetCurrentEvent();
        return data.FirstOrDefault(x => x.IsTarget(targetId));
    }
}
