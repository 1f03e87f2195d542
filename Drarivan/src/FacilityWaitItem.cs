/*
 * Holds one item with a float time coefficient, both set by the constructor.
 */
using UnityEngine;

public class FacilityWaitItem
{
  public ItemList item = ItemList.NONE;
  public float timeCoefficient = 1;

  public FacilityWaitItem( ItemList item, float timeCoefficient )
  {
    this.item = item;
    this.timeCoefficient = timeCoefficient;
  }
}
