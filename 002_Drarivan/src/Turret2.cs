using UnityEngine;

public class Turret2 : DecopartsManager
{
}
