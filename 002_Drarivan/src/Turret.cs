using UnityEngine;

public class Turret : DecopartsManager
{
}
