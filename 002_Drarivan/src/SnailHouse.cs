using UnityEngine;

public class SnailHouse : DecopartsManager
{
}
