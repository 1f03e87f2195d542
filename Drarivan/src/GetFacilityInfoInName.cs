/*
 * Resolves a name to both its ItemList member and the integer value of its FACILITY_ID member.
 */
using System;

public class GetFacilityInfoInName {

	public int facilityId;
	public string facilityName;
	public ItemList facilityItemList;
	
	public GetFacilityInfoInName(string name){

		facilityName   = name;
		// The name must exactly match a member of both enums; otherwise Enum.Parse throws
		// ArgumentException.
		FACILITY_ID idEnum = (FACILITY_ID) Enum.Parse(typeof(FACILITY_ID), facilityName);
		facilityItemList = (ItemList) Enum.Parse(typeof(ItemList), facilityName);
		facilityId = ((int) idEnum);
	}

	public int GetFacilityId(){
		return facilityId;
	}
	
	public ItemList GetItemList(){
		return facilityItemList;
	}
}
