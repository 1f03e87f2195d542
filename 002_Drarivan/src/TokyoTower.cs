using UnityEngine;

public class TokyoTower : DecopartsManager
{
}
