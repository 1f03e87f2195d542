/*
 * Maps an ItemList value to its name and to the event facility ID with the same name, all resolved
 * once in the constructor.
 */
using System;

public class GetEventFacilityInfoInItemList {
	
	public EVENT_FACILITY_ID eventFacilityId;
	public string eventFacilityName;
	public ItemList eventFacilityItemList;
	
	public GetEventFacilityInfoInItemList(ItemList itemlist){
		
		eventFacilityItemList = itemlist;
		eventFacilityName   = itemlist.ToString();
		// The parse throws ArgumentException when EVENT_FACILITY_ID has no member spelled exactly
		// like the ItemList member.
		eventFacilityId = (EVENT_FACILITY_ID) Enum.Parse(typeof(EVENT_FACILITY_ID), eventFacilityName);
	}
	
	public EVENT_FACILITY_ID GetEventFacilityId(){
		return eventFacilityId;
	}
	
	public string GetName(){
		return eventFacilityName;
	}
}
