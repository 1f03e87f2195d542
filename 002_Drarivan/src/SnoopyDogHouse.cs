using UnityEngine;

public class SnoopyDogHouse : DecopartsManager
{
}
