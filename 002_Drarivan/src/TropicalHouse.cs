using UnityEngine;

public class TropicalHouse : DecopartsManager
{
}
