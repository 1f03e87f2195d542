using UnityEngine;

public class Halloween15ClockTower : DecopartsManager
{
}
