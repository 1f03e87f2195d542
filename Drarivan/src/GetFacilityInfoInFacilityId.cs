/*
 * Maps an integer facility ID to its FACILITY_ID name and to the ItemList member of that name.
 */
using System;


public class GetFacilityInfoInFacilityId {

	public int facilityId;
	public string facilityName;
	public ItemList facilityItemList;
	
	public GetFacilityInfoInFacilityId(int id){

		facilityId       = id;
		FACILITY_ID idEnum = (FACILITY_ID) id;
		facilityName     = idEnum.ToString();
		// Throws ArgumentException when ItemList has no member with that exact name.
		facilityItemList = (ItemList) Enum.Parse(typeof(ItemList), facilityName);
	}

	public ItemList GetItemList(){
		return facilityItemList;
	}

	public string GetName(){
		return facilityName;
	}
}
