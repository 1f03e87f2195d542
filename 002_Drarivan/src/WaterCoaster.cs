using UnityEngine;

public class WaterCoaster : DecopartsManager
{
}
