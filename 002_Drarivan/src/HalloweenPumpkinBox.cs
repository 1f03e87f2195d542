using UnityEngine;

public class HalloweenPumpkinBox : DecopartsManager
{
}
