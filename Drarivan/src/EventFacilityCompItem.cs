/*
 * Holds an item paired with a flag marking it as fever.
 */
using UnityEngine;

public class EventFacilityCompItem {
	public ItemList item = 0;
	public bool isFeverItem;

	public EventFacilityCompItem (ItemList item, bool fever) {
		this.item = item;
		this.isFeverItem = fever;
	}
}
