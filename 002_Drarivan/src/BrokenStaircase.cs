using UnityEngine;

public class BrokenStaircase : DecopartsManager
{
}
