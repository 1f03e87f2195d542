using UnityEngine;

public class Tire : DecopartsManager
{
}
