using UnityEngine;

public class Slope : DecopartsManager
{
}
