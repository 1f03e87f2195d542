using UnityEngine;

public class Balanco : DecopartsManager
{
}
