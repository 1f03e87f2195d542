/*
 * Serializable age record: an agreement value and a birthday given as a date, a timezone type and
 * a timezone.
 */
using System;


[System.Serializable]
public class UserAgeModel  {

	public int agreement;
	public DateTimeModel birthday;

}

[System.Serializable]
public class DateTimeModel {
	public string date;
	public int timezone_type;
	public string timezone;
}
