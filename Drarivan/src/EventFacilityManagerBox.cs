/*
 * Keeps a set of EventFacilityManager instances through FieldItemBox's registration methods.
 */
using UnityEngine;

public class EventFacilityManagerBox : FieldItemBox<EventFacilityManager>
{
}
