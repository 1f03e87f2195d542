using UnityEngine;

public class MikeStand : DecopartsManager
{
}
