using System;

public class GetEventFacilityInfoInEventFacilityId {
	
	public EVENT_FACILITY_ID eventFacilityId;
	public string eventFacilityName;
	public ItemList eventFacilityItemList;
	
	public GetEventFacilityInfoInEventFacilityId(EVENT_FACILITY_ID id){
		
		eventFacilityId       = id;
		eventFacilityName     = id.ToString();
		eventFacilityItemList = (ItemList) Enum.Parse(typeof(ItemList), eventFacilityName);
	}
	
	public ItemList GetItemList(){
		return eventFacilityItemList;
	}
	
	public string GetName(){
		return eventFacilityName;
	}
}

public class GetEventFacilityInfoInItemList {
	
	public EVENT_FACILITY_ID eventFacilityId;
	public string eventFacilityName;
	public ItemList eventFacilityItemList;
	
	public GetEventFacilityInfoInItemList(ItemList itemlist){
		
		eventFacilityItemList = itemlist;
		eventFacilityName   = itemlist.ToString();
		eventFacilityId = (EVENT_FACILITY_ID) Enum.Parse(typeof(EVENT_FACILITY_ID), eventFacilityName);
	}
	
	public EVENT_FACILITY_ID GetEventFacilityId(){
		return eventFacilityId;
	}
	
	public string GetName(){
		return eventFacilityName;
	}
}

public class GetEventFacilityInfoInName {
	
	public EVENT_FACILITY_ID eventFacilityId;
	public string eventFacilityName;
	public ItemList eventFacilityItemList;
	
	public GetEventFacilityInfoInName(string name){
		
		eventFacilityName   = name;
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
