using UnityEngine;

public class GachapinMockFountain : DecopartsManager
{
}
