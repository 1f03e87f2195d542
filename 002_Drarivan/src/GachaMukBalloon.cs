using UnityEngine;

public class GachaMukBalloon : DecopartsManager
{
}
