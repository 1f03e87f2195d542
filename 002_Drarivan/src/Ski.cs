using UnityEngine;

public class Ski : DecopartsManager
{
}
