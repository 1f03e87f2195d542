using UnityEngine;

public class RyuguSeatreasureBox : DecopartsManager
{
}
