using UnityEngine;

public class SkyTree : DecopartsManager
{
}
