/*
 * Persists the list of event facility response models as one JSON string under a single
 * PlayerPrefs key and reads it back. SaveMaster serializes and stores the list, LoadMaster returns
 * it deserialized or null, and ClearSave deletes the key so the next load returns null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Drarivan;

[Serializable]
public class EventFacilityResModel : BaseModel<EventFacilityResModel>
{
	public int eventFacilityId;
	public long remainingEndTime;
	public int pointId;
	public string buttonName;
	public Vector2 buttonScale;
	public EventFacilityResModel()
	{

	}

	public EventFacilityResModel(int _eventFacilityId , long _remainingEndTime , int _pointId , string _buttonName , Vector2 _buttonScale)
	{
		eventFacilityId = _eventFacilityId;
		remainingEndTime = _remainingEndTime;
		pointId = _pointId;
		buttonName = _buttonName;
		buttonScale = _buttonScale;
	}
}

public static class EventFacilityLocalSaveManager
{
	private const string EVENT_FACILITY_MASTER_KEY = "EVENT_FACILITY_MASTER_KEY";

	/// <summary>
	/// Save
	/// </summary>
	/// <param name="master"></param>
	/// <returns></returns>
	public static bool SaveMaster(List<EventFacilityResModel> master)
	{
	    // When FriendIslandController.In() is true, nothing is written and any stored list is left
	    // as it was.
	    if (FriendIslandController.In())
	    {
	        return false;
	    }
	    
		// genarage json string
		string json = JSONSerializer.Serialize(master);
		// An empty serialization result is not stored, so a previous save survives and false is
		// returned.
		if( string.IsNullOrEmpty(json) == false )
		{
			PlayerPrefs.SetString(EVENT_FACILITY_MASTER_KEY, json);
			return true;
		}
		return false;
	}

	public static List<EventFacilityResModel> LoadMaster()
	{
		var key_exists = PlayerPrefs.HasKey(EVENT_FACILITY_MASTER_KEY);
		if(key_exists)
		{
			var json = PlayerPrefs.GetString(EVENT_FACILITY_MASTER_KEY);
			if(string.IsNullOrEmpty(json) == false)
			{
				return JSONSerializer.Deserialize<List<EventFacilityResModel>>(json);
			}
		}

		// Null covers both a missing key and an empty stored string.
		return null;
	}

	public static void ClearSave()
	{
		PlayerPrefs.DeleteKey(EVENT_FACILITY_MASTER_KEY);
	}
}
