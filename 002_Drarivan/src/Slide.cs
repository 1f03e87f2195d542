using UnityEngine;

public class Slide : DecopartsManager
{
}
