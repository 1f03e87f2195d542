using UnityEngine;

public class GhostPond : DecopartsManager
{
}
