/*
 * Holds one item together with a flag marking it as rare.
 */
using UnityEngine;

public class FacilityCompItem
{
  public ItemList item = ItemList.NONE;
  public bool isRareItem = false;

  public FacilityCompItem( ItemList item, bool isRareItem )
  {
    this.item = item;
    this.isRareItem = isRareItem;
  }
}
