using UnityEngine;

public class CruiseShip : MonoBehaviour
{
}
