using UnityEngine;

public class HalloweenChairs : DecopartsManager
{
}
