/*
 * Maps an event facility ID to its name and to the ItemList member with the same name, all
 * resolved once in the constructor.
 */
using System;

public class GetEventFacilityInfoInEventFacilityId {
	
	public EVENT_FACILITY_ID eventFacilityId;
	public string eventFacilityName;
	public ItemList eventFacilityItemList;
	
	public GetEventFacilityInfoInEventFacilityId(EVENT_FACILITY_ID id){
		
		eventFacilityId       = id;
		eventFacilityName     = id.ToString();
		// Enum.Parse is case-sensitive and throws ArgumentException when ItemList has no member
		// with this name.
		eventFacilityItemList = (ItemList) Enum.Parse(typeof(ItemList), eventFacilityName);
	}
	
	public ItemList GetItemList(){
		return eventFacilityItemList;
	}
	
	public string GetName(){
		return eventFacilityName;
	}
}
