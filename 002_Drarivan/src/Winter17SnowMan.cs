using UnityEngine;

public class Winter17SnowMan : DecopartsManager
{
}
