using UnityEngine;

public class WaterMelonBust : DecopartsManager
{
}
