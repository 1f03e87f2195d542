/*
 * Maps an ItemList value to its name and to the integer value of the FACILITY_ID with the same
 * name.
 */
using System;

public class GetFacilityInfoInItemList {

	public int facilityId;
	public string facilityName;
	public ItemList facilityItemList;
	
	public GetFacilityInfoInItemList(ItemList itemlist){

		facilityItemList = itemlist;
		facilityName   = itemlist.ToString();
		// Throws ArgumentException when FACILITY_ID has no member spelled like the ItemList
		// member.
		FACILITY_ID idEnum = (FACILITY_ID) Enum.Parse(typeof(FACILITY_ID), facilityName);
		facilityId = ((int) idEnum);
	}

	public int GetFacilityId(){
		return facilityId;
	}
	
	public string GetName(){
		return facilityName;
	}
}
