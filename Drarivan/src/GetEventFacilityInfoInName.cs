/*
 * Resolves a name string to both the event facility ID and the ItemList member that share that
 * name.
 */
using System;

public class GetEventFacilityInfoInName {
	
	public EVENT_FACILITY_ID eventFacilityId;
	public string eventFacilityName;
	public ItemList eventFacilityItemList;
	
	public GetEventFacilityInfoInName(string name){
		
		eventFacilityName   = name;
		// The name must match a member of both enums exactly, with case; if either has no match,
		// Enum.Parse throws ArgumentException.
		eventFacilityId = (EVENT_FACILITY_ID) Enum.Parse(typeof(EVENT_FACILITY_ID), eventFacilityName);
		eventFacilityItemList = (ItemList) Enum.Parse(typeof(ItemList), eventFacilityName);
	}
	
	public EVENT_FACILITY_ID GetEventFacilityId(){
		return eventFacilityId;
	}
	
	public ItemList GetItemList(){
		return eventFacilityItemList;
	}
}
