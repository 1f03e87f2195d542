using UnityEngine;

public class SecondFacilityShop : DecopartsManager
{
}
