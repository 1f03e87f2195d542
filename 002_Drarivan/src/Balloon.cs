using UnityEngine;

public class Balloon : DecopartsManager
{
}
