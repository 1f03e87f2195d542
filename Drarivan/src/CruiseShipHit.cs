/*
 * Component that only holds a reference to a cruise ship object.
 */
using UnityEngine;

public class CruiseShipHit : MonoBehaviour {

    public CruiseShip cruiseShip;

};
