using UnityEngine;

public class WaterSideViking : DecopartsManager
{
}
