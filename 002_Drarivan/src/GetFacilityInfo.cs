using System;


public class GetFacilityInfoInFacilityId {

	public int facilityId;
	public string facilityName;
	public ItemList facilityItemList;
	
	public GetFacilityInfoInFacilityId(int id){

		facilityId       = id;
		FACILITY_ID idEnum = (FACILITY_ID) id;
		facilityName     = idEnum.ToString();
		facilityItemList = (ItemList) Enum.Parse(typeof(ItemList), facilityName);
	}

	public ItemList GetItemList(){
		return facilityItemList;
	}

	public string GetName(){
		return facilityName;
	}
}

public class GetFacilityInfoInItemList {

	public int facilityId;
	public string facilityName;
	public ItemList facilityItemList;
	
	public GetFacilityInfoInItemList(ItemList itemlist){

		facilityItemList = itemlist;
		facilityName   = itemlist.ToString();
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

public class GetFacilityInfoInName {

	public int facilityId;
	public string facilityName;
	public ItemList facilityItemList;
	
	public GetFacilityInfoInName(string name){

		facilityName   = name;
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
