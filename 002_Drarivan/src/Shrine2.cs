using UnityEngine;

public class Shrine2 : DecopartsManager
{
}
