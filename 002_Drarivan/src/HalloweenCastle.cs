using UnityEngine;

public class HalloweenCastle : DecopartsManager
{
}
