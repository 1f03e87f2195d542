using UnityEngine;

public class GhostWell : DecopartsManager
{
}
