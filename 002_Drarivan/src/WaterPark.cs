using UnityEngine;

public class WaterPark : DecopartsManager
{
}
