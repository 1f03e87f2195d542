using UnityEngine;

public class SumoRing : DecopartsManager
{
}
