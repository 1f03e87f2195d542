using UnityEngine;

public class WhiteBench : DecopartsManager
{
}
