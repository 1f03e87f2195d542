using UnityEngine;

public class WaterFallBath : DecopartsManager
{
}
