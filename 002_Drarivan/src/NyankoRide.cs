using UnityEngine;

public class NyankoRide : DecopartsManager
{
}
