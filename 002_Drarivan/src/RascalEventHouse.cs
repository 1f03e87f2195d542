using UnityEngine;

public class RascalEventHouse : DecopartsManager
{
}
